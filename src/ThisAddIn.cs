/*
 * The constructor stores the application and factory in Globals before it builds Ribbon1, so code
 * run by the ribbon's PerformLoad can already reach them.
 */
using Microsoft.Office.Tools.Excel;
using Microsoft.Office.Tools.Ribbon;
using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelAddInIkkatsu
{
    // ホスト（Excel）が作るアドイン本体：リボンを作り、その Load を起こす
    public sealed partial class ThisAddIn
    {
        public ThisAddIn(Excel.Application application, ApplicationFactory factory)
        {
            Application = application;
            Globals.ThisAddIn = this;
            Globals.Factory = factory;
            Ribbon = new Ribbon1();
            Ribbon.PerformLoad();
        }

        internal Excel.Application Application { get; }
        public RibbonBase Ribbon { get; }
    }
}
