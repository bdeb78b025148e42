using Microsoft.Office.Tools.Ribbon;

namespace ExcelAddInIkkatsu
{
    partial class Ribbon1 : RibbonBase
    {
        #region コンポーネント デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        public Ribbon1()
            : base(Globals.Factory.GetRibbonFactory())
        {
            InitializeComponent();
        }
        #endregion
    }
}
