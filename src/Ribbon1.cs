/*
 * Adds an Excel ribbon tab whose carrier buttons run a batch delivery check over the selected
 * columns, next to option and notification groups. The carrier click handlers share one path: log
 * through the shared Class1 instance, return if that carrier's setting flag is off, show a
 * progress message in label1, read rows 1 and 2 of each selected column with ReadMidashi, and pass
 * both lists with a carrier code to setCellProcess. The notification labels are filled on load.
 * The update button compares a version string fetched from a configured URL with the add-in's
 * ProductVersion.
 */
using AngleSharp;
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using Microsoft.Office.Tools.Ribbon;
using System;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using System.Net.Http;
using System.ComponentModel;
using System.Diagnostics;
using System.Collections.Generic;
using System.Threading.Tasks;

// https://social.msdn.microsoft.com/Forums/vstudio/en-US/16d14ea0-f70e-4a39-8354-7878e57243c6/hi-want-to-compare-web-page-with-data-from-excel-and-insert-result-into-excel?forum=vsto

/*　メモ
 *　セルの状態（データ型）
 　汎用 = 0
 文字列 = 2
 日付 = 14
 時刻 = 21
 TRUE / FALSE = 4
 */


namespace ExcelAddInIkkatsu
{
    public partial class Ribbon1 : RibbonBase
    {
        /// <summary>
        /// The designer fields below are assigned only in InitializeComponent, so they are null
        /// until the constructor has finished; Label1UpdateText and the click handlers rely on
        /// label1, label2 and label3 being set by then.
        /// </summary>
        private Microsoft.Office.Tools.Ribbon.RibbonTab tab1;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup group1;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup group2;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup group3;
        internal Microsoft.Office.Tools.Ribbon.RibbonLabel label1;
        internal Microsoft.Office.Tools.Ribbon.RibbonLabel label3;
        internal Microsoft.Office.Tools.Ribbon.RibbonLabel label2;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton button1;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton button2;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton button3;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton button4;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton button5;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton button6;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton button7;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton button8;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton button9;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton button10;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup group4;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton CommentImageButton;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton SummaryImageButton;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton BtnSelection;

        /// <summary>
        /// One Class1 instance serves the whole ribbon: the click handlers log through setLog,
        /// Label1UpdateText takes the license text from CheckLicenseLabel, and the carrier handlers
        /// hand their work to setCellProcess.
        /// </summary>
        private readonly Class1 c = new Class1();
        /// <summary>
        /// InitializeComponent never assigns this container, so it stays null unless other code
        /// sets it, which is why Dispose checks for null first.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The ribbon factory from Globals must reach the base before InitializeComponent runs,
        /// because every control below is created through this.Factory.
        /// </summary>
        public Ribbon1()
            : base(Globals.Factory.GetRibbonFactory())
        {
            InitializeComponent();
        }

        /// <summary>
        /// Owned components are released only when disposing is true; the base call runs in both
        /// cases so the ribbon's own resources are freed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates every control through the ribbon factory, suspends layout on the tab, its four
        /// groups and the ribbon while items, labels, images and click handlers are attached, then
        /// resumes layout on each; RibbonType ties the ribbon to Excel workbooks and Load is hooked
        /// to Ribbon1_Load.
        /// </summary>
        private void InitializeComponent()
        {
            this.tab1 = this.Factory.CreateRibbonTab();
            this.group1 = this.Factory.CreateRibbonGroup();
            this.button1 = this.Factory.CreateRibbonButton();
            this.button2 = this.Factory.CreateRibbonButton();
            this.button3 = this.Factory.CreateRibbonButton();
            this.button7 = this.Factory.CreateRibbonButton();
            this.button8 = this.Factory.CreateRibbonButton();
            this.button9 = this.Factory.CreateRibbonButton();
            this.button10 = this.Factory.CreateRibbonButton();
            this.group2 = this.Factory.CreateRibbonGroup();
            this.button4 = this.Factory.CreateRibbonButton();
            this.button5 = this.Factory.CreateRibbonButton();
            this.button6 = this.Factory.CreateRibbonButton();
            this.group3 = this.Factory.CreateRibbonGroup();
            this.label2 = this.Factory.CreateRibbonLabel();
            this.label3 = this.Factory.CreateRibbonLabel();
            this.label1 = this.Factory.CreateRibbonLabel();
            this.group4 = this.Factory.CreateRibbonGroup();
            this.CommentImageButton = this.Factory.CreateRibbonButton();
            this.SummaryImageButton = this.Factory.CreateRibbonButton();
            this.BtnSelection = this.Factory.CreateRibbonButton();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.tab1.SuspendLayout();
            this.group1.SuspendLayout();
            this.group2.SuspendLayout();
            this.group3.SuspendLayout();
            this.group4.SuspendLayout();
            this.SuspendLayout();
            // 
            // tab1
            // 
            this.tab1.Groups.Add(this.group1);
            this.tab1.Groups.Add(this.group2);
            this.tab1.Groups.Add(this.group3);
            this.tab1.Groups.Add(this.group4);
            this.tab1.Label = "一括追跡";
            this.tab1.Name = "tab1";
            // 
            // group1
            // 
            this.group1.Items.Add(this.button1);
            this.group1.Items.Add(this.button2);
            this.group1.Items.Add(this.button3);
            this.group1.Items.Add(this.button7);
            this.group1.Items.Add(this.button8);
            this.group1.Items.Add(this.button9);
            this.group1.Items.Add(this.button10);
            this.group1.Label = "配送チェック";
            this.group1.Name = "group1";
            // 
            // button1
            // 
            this.button1.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.button1.Image = global::ExcelAddInIkkatsu.Properties.Resources.yamato_large;
            this.button1.Label = "ヤマト運輸";
            this.button1.Name = "button1";
            this.button1.ScreenTip = "ヤマト運輸";
            this.button1.ShowImage = true;
            this.button1.SuperTip = "選択セルの送り状NOで一括配送チェックをおこないます";
            this.button1.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.ShipSearch_Click);
            // 
            // button2
            // 
            this.button2.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.button2.Image = global::ExcelAddInIkkatsu.Properties.Resources.sagawa_large;
            this.button2.Label = "佐川急便";
            this.button2.Name = "button2";
            this.button2.ScreenTip = "佐川急便";
            this.button2.ShowImage = true;
            this.button2.SuperTip = "選択セルの送り状NOで一括配送チェックをおこないます";
            this.button2.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.button2_Click_1);
            // 
            // button3
            // 
            this.button3.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.button3.Image = global::ExcelAddInIkkatsu.Properties.Resources.yupack_large;
            this.button3.Label = "日本郵便";
            this.button3.Name = "button3";
            this.button3.ScreenTip = "日本郵便/ゆうパック";
            this.button3.ShowImage = true;
            this.button3.SuperTip = "選択セルの送り状NOで一括配送チェックをおこないます";
            this.button3.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.button3_Click_1);
            // 
            // button7
            // 
            this.button7.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.button7.Image = global::ExcelAddInIkkatsu.Properties.Resources.fukutsu_large;
            this.button7.Label = "福山通運";
            this.button7.Name = "button7";
            this.button7.ScreenTip = "福山通運";
            this.button7.ShowImage = true;
            this.button7.SuperTip = "選択セルの送り状NOで一括配送チェックをおこないます";
            this.button7.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.button7_Click);
            // 
            // button8
            // 
            this.button8.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.button8.Image = global::ExcelAddInIkkatsu.Properties.Resources.seino_large;
            this.button8.Label = "西濃運輸";
            this.button8.Name = "button8";
            this.button8.ScreenTip = "西濃運輸";
            this.button8.ShowImage = true;
            this.button8.SuperTip = "選択セルの送り状NOで一括配送チェックをおこないます";
            this.button8.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.button8_Click);
            // 
            // button9
            // 
            this.button9.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.button9.Image = global::ExcelAddInIkkatsu.Properties.Resources.askul_large;
            this.button9.Label = "アスクルロジスト";
            this.button9.Name = "button9";
            this.button9.ScreenTip = "アスクルロジスト";
            this.button9.ShowImage = true;
            this.button9.SuperTip = "選択セルの送り状NOで一括配送チェックをおこないます";
            this.button9.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.button9_Click);
            // 
            // button10
            // 
            this.button10.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.button10.Image = global::ExcelAddInIkkatsu.Properties.Resources.daiichi_large;
            this.button10.Label = "第一貨物";
            this.button10.Name = "button10";
            this.button10.ScreenTip = "第一貨物";
            this.button10.ShowImage = true;
            this.button10.SuperTip = "選択セルの送り状NOで一括配送チェックをおこないます";
            this.button10.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.checkBtn_Click);
            // 
            // group2
            // 
            this.group2.Items.Add(this.button4);
            this.group2.Items.Add(this.button5);
            this.group2.Items.Add(this.button6);
            this.group2.Label = "オプション";
            this.group2.Name = "group2";
            // 
            // button4
            // 
            this.button4.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.button4.Image = global::ExcelAddInIkkatsu.Properties.Resources.license;
            this.button4.Label = "ライセンス登録";
            this.button4.Name = "button4";
            this.button4.ScreenTip = "ライセンス登録";
            this.button4.ShowImage = true;
            this.button4.SuperTip = "ライセンスキーの登録フォームを表示します";
            this.button4.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.button4_Click);
            // 
            // button5
            // 
            this.button5.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.button5.Image = global::ExcelAddInIkkatsu.Properties.Resources.help;
            this.button5.Label = "Help";
            this.button5.Name = "button5";
            this.button5.ShowImage = true;
            this.button5.SuperTip = "ヘルプページを表示します";
            this.button5.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.button5_Click);
            // 
            // button6
            // 
            this.button6.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.button6.Image = global::ExcelAddInIkkatsu.Properties.Resources.apple_touch_icon_180x180;
            this.button6.Label = "Update";
            this.button6.Name = "button6";
            this.button6.ShowImage = true;
            this.button6.SuperTip = "アップデートのチェックをおこないます";
            this.button6.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.button6_Click);
            // 
            // group3
            // 
            this.group3.Items.Add(this.label2);
            this.group3.Items.Add(this.label3);
            this.group3.Items.Add(this.label1);
            this.group3.Label = "通知";
            this.group3.Name = "group3";
            // 
            // label2
            // 
            this.label2.Label = "一括追跡";
            this.label2.Name = "label2";
            // 
            // label3
            // 
            this.label3.Label = "Ver.2.0.0";
            this.label3.Name = "label3";
            // 
            // label1
            // 
            this.label1.Label = "…";
            this.label1.Name = "label1";
            // 
            // group4
            // 
            this.group4.Items.Add(this.CommentImageButton);
            this.group4.Items.Add(this.SummaryImageButton);
            this.group4.Items.Add(this.BtnSelection);
            this.group4.Label = "コメント";
            this.group4.Name = "group4";
            // 
            // CommentImageButton
            // 
            this.CommentImageButton.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.CommentImageButton.Label = "サムネイル取得";
            this.CommentImageButton.Name = "CommentImageButton";
            this.CommentImageButton.SuperTip = "アクティブセルのコメントの動画ページからサムネイルとタイトルを取得します";
            this.CommentImageButton.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.CommentImageButton_Click);
            // 
            // SummaryImageButton
            // 
            this.SummaryImageButton.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.SummaryImageButton.Label = "要約画像取得";
            this.SummaryImageButton.Name = "SummaryImageButton";
            this.SummaryImageButton.SuperTip = "アクティブセルのコメントのページから要約画像を取得します";
            this.SummaryImageButton.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.SummaryImageButton_Click);
            // 
            // BtnSelection
            // 
            this.BtnSelection.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.BtnSelection.Label = "タッチUI設定";
            this.BtnSelection.Name = "BtnSelection";
            this.BtnSelection.SuperTip = "アクティブシートのタッチUIの項目を設定します";
            this.BtnSelection.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.BtnSelection_Click);
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker1_DoWork);
            // 
            // Ribbon1
            // 
            this.Name = "Ribbon1";
            this.RibbonType = "Microsoft.Excel.Workbook";
            this.Tabs.Add(this.tab1);
            this.Load += new Microsoft.Office.Tools.Ribbon.RibbonUIEventHandler(this.Ribbon1_Load);
            this.tab1.ResumeLayout(false);
            this.tab1.PerformLayout();
            this.group1.ResumeLayout(false);
            this.group1.PerformLayout();
            this.group2.ResumeLayout(false);
            this.group2.PerformLayout();
            this.group3.ResumeLayout(false);
            this.group3.PerformLayout();
            this.group4.ResumeLayout(false);
            this.group4.PerformLayout();
            this.ResumeLayout(false);
        }

        // 自PCのバージョン
        // -------------------------------------------------------------------------------------------------
        public void Label1UpdateText()
        {
            // label2 shows the fixed name followed by whatever CheckLicenseLabel returns, and
            // label3 replaces the designer's Ver.2.0.0 text with the running file's version.
            label2.Label = "一括追跡 " + c.CheckLicenseLabel();
            label3.Label = "Ver " + GetMyVersion();
        }
        // -------------------------------------------------------------------------------------------------
        public string GetMyVersion()
        {
            // The version is read from the file version resource of the add-in's own assembly
            // through its Location path, and ProductVersion is returned as written there, so the
            // update check compares it as a string.
            System.Diagnostics.FileVersionInfo aFileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
            return aFileVersionInfo.ProductVersion;
        }
        // 選択列の、シートの指定行（1行目=見出し、2行目=データ先頭）にある空でない値
        // -------------------------------------------------------------------------------
        internal Task<List<string>> ReadMidashi(Microsoft.Office.Interop.Excel.Range selection, Microsoft.Office.Interop.Excel.Worksheet ws, int row)
        {
            // Collects one value per selected column from the given row of ws, wherever the
            // selection itself lies; for a selection of C5:E20 with row 1 it reads C1, D1 and E1.
            var vals = new List<string>();
            // Each rectangular block of a multi-area selection is walked separately, so a column
            // that appears in two areas is read twice and its value is added twice.
            foreach (Microsoft.Office.Interop.Excel.Range area in selection.Areas)
            {
                foreach (Microsoft.Office.Interop.Excel.Range column in area.Columns)
                {
                    var value = ws.Cells[row, column.Column].Value2;
                    // Null and empty cells are skipped rather than added as blanks, so the list
                    // can be shorter than the column count and its indexes need not match column
                    // positions; dates and numbers arrive through Value2 and become text via
                    // ToString.
                    if (value != null && value.ToString() != "") vals.Add(value.ToString());
                }
            }
            // The work is done synchronously and wrapped in a completed task, so awaiting it in
            // the handlers does not leave the calling thread.
            return Task.FromResult(vals);
        }
        // -------------------------------------------------------------------------------
        private void Ribbon1_Load(object sender, RibbonUIEventArgs e)
        {
            // Fills the notification labels when the ribbon loads.
            Label1UpdateText();
            string key = Settings1.Default.licensekey;
            string mail = Settings1.Default.mail;
        }

        // ＷＥＢＴＲとＦＡＸつき送状のヤマト用
        // -------------------------------------------------------------------------------
        public async void button1_Click(Object sender, RibbonControlEventArgs e)
        {
            // The click is logged before the setting check, so it is recorded even when this
            // carrier is turned off and nothing else happens.
            c.setLog("btn_ker", "");
            // When the CommonKwbnT flag is false the handler returns silently, leaving label1
            // unchanged and showing no message.
            if (!Settings1.Default.CommonKwbnT) return;
            label1.Label = "配送状況を確認中です…どれくらいかかるの!?";
            OfflineFunction.ChkAppOnline(label1);
            // These fixed rows are read no matter which rows the user selected; only the selected
            // columns vary.
            var dateRow = 2;
            var nameRow = 1;

            // The workbook is reached through the active cell's sheet and its ActiveSheet is then
            // used, so rows 1 and 2 come from the sheet active at the moment of the click.
            Microsoft.Office.Interop.Excel.Workbook wk = Globals.ThisAddIn.Application.ActiveCell.Worksheet.Parent;
            Microsoft.Office.Interop.Excel.Worksheet ws = wk.ActiveSheet;
            // Application.Selection is taken as a Range; only its columns matter here, since
            // ReadMidashi looks up rows 1 and 2 itself.
            Microsoft.Office.Interop.Excel.Range app = Globals.ThisAddIn.Application.Selection;
            // 見出読み込み
            var nameVals = await ReadMidashi(app, ws, nameRow);
            // データ読み込み
            var dateVals = await ReadMidashi(app, ws, dateRow);
            // Both lists need at least one value; if either is empty, setCellProcess is skipped
            // and label1 keeps the checking message instead of 完了しました.
            if (nameVals.Count < 1 || dateVals.Count < 1)
            {
                OfflineFunction.ChkAppOnline(label1);
            }
            else
            {
                // The Ker code is the only argument that differs between the carrier handlers; the
                // sheet, the original selection and both lists are passed on as read.
                c.setCellProcess(ws, app, "Ker", nameVals, dateVals);
                label1.Label = "完了しました";
                // After a completed run label1 shows 完了しました and is then passed to ChkAppOffline,
                // the counterpart of the ChkAppOnline call made at the start.
                OfflineFunction.ChkAppOffline(label1);
            }
        }

        /// <summary>
        /// Same sequence as button1_Click with the CommonKwbnS flag, the btn_eid log key and the
        /// Eid code.
        /// </summary>
        private async void button2_Click_1(Object sender, RibbonControlEventArgs e)
        {
            c.setLog("btn_eid", "");
            if (!Settings1.Default.CommonKwbnS) return;
            label1.Label = "配送状況を確認中です…どれくらいかかるの!?";
            OfflineFunction.ChkAppOnline(label1);
            var dateRow = 2;
            var nameRow = 1;

            Microsoft.Office.Interop.Excel.Workbook objwk = Globals.ThisAddIn.Application.ActiveCell.Worksheet.Parent;
            Microsoft.Office.Interop.Excel.Worksheet ws = objwk.ActiveSheet;
            Microsoft.Office.Interop.Excel.Range app = Globals.ThisAddIn.Application.Selection;
            // 見出読み込み
            var nameVals = await ReadMidashi(app, ws, nameRow);
            // データ読み込み
            var dateVals = await ReadMidashi(app, ws, dateRow);
            if (nameVals.Count < 1 || dateVals.Count < 1)
            {
                OfflineFunction.ChkAppOnline(label1);
            }
            else
            {
                c.setCellProcess(ws, app, "Eid", nameVals, dateVals);
                label1.Label = "完了しました";
                OfflineFunction.ChkAppOffline(label1);
            }
        }
        // -------------------------------------------------------------------------------
        private async void button3_Click(Object sender, RibbonControlEventArgs e)
        {
            // Same sequence with the CommonYupa flag and the Yua code; the awaited reads complete
            // at once, so the sheet is read and processed on the calling thread.
            c.setLog("btn_yua", "");
            if (!Settings1.Default.CommonYupa) return;
            label1.Label = "配送状況を確認中です…どれくらいかかるの!?";
            OfflineFunction.ChkAppOnline(label1);
            var dateRow = 2;
            var nameRow = 1;

            Microsoft.Office.Interop.Excel.Workbook objwk = Globals.ThisAddIn.Application.ActiveCell.Worksheet.Parent;
            Microsoft.Office.Interop.Excel.Worksheet ws = objwk.ActiveSheet;
            Microsoft.Office.Interop.Excel.Range app = Globals.ThisAddIn.Application.Selection;
            // 見出読み込み
            var nameVals = await ReadMidashi(app, ws, nameRow);
            // データ読み込み
            var dateVals = await ReadMidashi(app, ws, dateRow);
            if (nameVals.Count < 1 || dateVals.Count < 1)
            {
                OfflineFunction.ChkAppOnline(label1);
            }
            else
            {
                c.setCellProcess(ws, app, "Yua", nameVals, dateVals);
                label1.Label = "完了しました";
                OfflineFunction.ChkAppOffline(label1);
            }
        }
        // -------------------------------------------------------------------------------
        private void button4_Click(object sender, RibbonControlEventArgs e)
        {
            // ShowDialog blocks until the license form is closed, so the btn_license log entry is
            // written only afterwards.
            var form = new Form1();
            form.ShowDialog();
            c.setLog("btn_license", "");
        }

        private void button5_Click(object sender, RibbonControlEventArgs e)
        {
            // The help page opens in the default browser through the shell. The log entry is
            // written only after OpenPage returns.
            OpenPage("https://tracker-tools.example/faq/?ref=addin_help");
            c.setLog("btn_help", "");
        }

        // 既定のブラウザーでページを開く（Mono は URL のシェル実行に失敗するので xdg-open に渡す）
        internal static void OpenPage(string url)
        {
            // Any exception other than Win32Exception from the first call, and any failure of the
            // xdg-open call, reaches the caller.
            try
            {
                Process.Start(url);
            }
            catch (Win32Exception)
            {
                Process.Start("xdg-open", url);
            }
        }

        /// <summary>
        /// A single static client is shared by every update check across all Ribbon1 instances, so
        /// repeated clicks reuse one connection pool.
        /// </summary>
        private static readonly HttpClient client = new HttpClient(); //クラス外に作る

        // 現在のVersionとの比較
        private async void button6_Click(Object sender, RibbonControlEventArgs e)
        {
            // Logged before the request, so the entry is written whether or not the version check
            // succeeds.
            c.setLog("btn_update", "");
            try
            {
                // WEB上のバージョンとの比較
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                // The TLS setting just above applies process-wide through ServicePointManager, not
                // only to this request; the status code is not examined, so whatever body the
                // server returns is read and then filtered by the length test below.
                HttpResponseMessage res = await client.GetAsync(Settings1.Default.VerUrl);
                string responseData = (await res.Content.ReadAsStringAsync()).Trim();
                if (responseData == "" || responseData.Length > 8)
                {
                    DialogResult YesNoGoPage = MessageBox.Show("最新バージョン情報を取得できないようです…。\r\n（ネットワークが利用できない等）\r\n\r\n最新バージョン公開ページにアクセスしますか？", "確認", MessageBoxButtons.YesNo);
                    if (YesNoGoPage == DialogResult.Yes)
                    {
                        OpenPage("https://tracker-tools.example/ikkatsu/?ref=addin_verup");
                    }
                }
                else
                {
                    string LastVer = responseData; // サーバー上のVer.
                    string MyVer = GetMyVersion();  // 自分のVer.
                    // This is an exact string comparison with the assembly's ProductVersion; the
                    // server file's surrounding spaces and newline were trimmed when it was read.
                    if (LastVer == MyVer)
                    {
                        MessageBox.Show("ご利用のツールは最新バージョンです！", "確認", MessageBoxButtons.OK);
                    }
                    else
                    {
                        // Yes opens the download page in the browser through OpenPage; the handler
                        // itself downloads and installs nothing.
                        DialogResult YesNoUpdate = MessageBox.Show("最新バージョン:" + LastVer + " がダウンロードできます。\r\nダウンロードページを今すぐ表示しますか？", "確認", MessageBoxButtons.YesNo);
                        if (YesNoUpdate == DialogResult.Yes)
                        {
                            OpenPage("https://tracker-tools.example/ikkatsu/download/");
                        }
                    }
                }
            }
            catch
            {
                // Any exception from the request, reading the body, the version lookup or an
                // OpenPage call inside the try ends here with the same prompt as an unusable
                // response.
                DialogResult YesNoGoPage = MessageBox.Show("最新バージョン情報を取得できないようです…。\r\n（ネットワークが利用できない等）\r\n\r\n最新バージョン公開ページにアクセスしますか？", "確認", MessageBoxButtons.YesNo);
                if (YesNoGoPage == DialogResult.Yes)
                {
                    OpenPage("https://tracker-tools.example/ikkatsu/?ref=addin_verup");
                }
            }
        }



        // 福山
        // -------------------------------------------------------------------------------
        public async void button7_Click(Object sender, RibbonControlEventArgs e)
        {
            // Same sequence with the CommonFUTSU flag, the btn_fuku log key and the Fuku code.
            c.setLog("btn_fuku", "");
            if (!Settings1.Default.CommonFUTSU) return;
            // ----------------------
            label1.Label = "配送状況を確認中です…どれくらいかかるの!?";
            OfflineFunction.ChkAppOnline(label1);
            var dateRow = 2;
            var nameRow = 1;

            Microsoft.Office.Interop.Excel.Workbook wk = Globals.ThisAddIn.Application.ActiveCell.Worksheet.Parent;
            Microsoft.Office.Interop.Excel.Worksheet ws = wk.ActiveSheet;
            Microsoft.Office.Interop.Excel.Range app = Globals.ThisAddIn.Application.Selection;
            // 見出読み込み
            var nameVals = await ReadMidashi(app, ws, nameRow);
            // データ読み込み
            var dateVals = await ReadMidashi(app, ws, dateRow);
            // For example if B1 and C1 hold headings but B2 and C2 are blank, dateVals is empty
            // and nothing is processed.
            if (nameVals.Count < 1 || dateVals.Count < 1)
            {
                OfflineFunction.ChkAppOnline(label1);
            }
            else
            {
                c.setCellProcess(ws, app, "Fuku", nameVals, dateVals);
                label1.Label = "完了しました";
                OfflineFunction.ChkAppOffline(label1);
            }
        }

        // 西濃
        // -------------------------------------------------------------------------------
        public async void button8_Click(Object sender, RibbonControlEventArgs e)
        {
            // Same sequence with the CommonSEINOH flag, the btn_seino log key and the Seino code.
            c.setLog("btn_seino", "");
            if (!Settings1.Default.CommonSEINOH) return;
            // ----------------------
            label1.Label = "配送状況を確認中です…どれくらいかかるの!?";
            OfflineFunction.ChkAppOnline(label1);
            var dateRow = 2;
            var nameRow = 1;

            Microsoft.Office.Interop.Excel.Workbook wk = Globals.ThisAddIn.Application.ActiveCell.Worksheet.Parent;
            Microsoft.Office.Interop.Excel.Worksheet ws = wk.ActiveSheet;
            Microsoft.Office.Interop.Excel.Range app = Globals.ThisAddIn.Application.Selection;
            // 見出読み込み
            var nameVals = await ReadMidashi(app, ws, nameRow);
            // データ読み込み
            var dateVals = await ReadMidashi(app, ws, dateRow);
            if (nameVals.Count < 1 || dateVals.Count < 1)
            {
                OfflineFunction.ChkAppOnline(label1);
            }
            else
            {
                c.setCellProcess(ws, app, "Seino", nameVals, dateVals);
                label1.Label = "完了しました";
                OfflineFunction.ChkAppOffline(label1);
            }
        }

        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
        }

        // アスクルロジ
        // -------------------------------------------------------------------------------
        private async void button9_Click(Object sender, RibbonControlEventArgs e)
        {
            // Same sequence with the CommonASKUL flag, the btn_askul log key and the Askul code.
            c.setLog("btn_askul", "");
            if (!Settings1.Default.CommonASKUL) return;
            // ----------------------
            label1.Label = "配送状況を確認中です…どれくらいかかるの!?";
            OfflineFunction.ChkAppOnline(label1);
            var dateRow = 2;
            var nameRow = 1;

            Microsoft.Office.Interop.Excel.Workbook wk = Globals.ThisAddIn.Application.ActiveCell.Worksheet.Parent;
            Microsoft.Office.Interop.Excel.Worksheet ws = wk.ActiveSheet;
            Microsoft.Office.Interop.Excel.Range app = Globals.ThisAddIn.Application.Selection;
            // 見出読み込み
            var nameVals = await ReadMidashi(app, ws, nameRow);
            // データ読み込み
            var dateVals = await ReadMidashi(app, ws, dateRow);
            if (nameVals.Count < 1 || dateVals.Count < 1)
            {
                OfflineFunction.ChkAppOnline(label1);
            }
            else
            {
                c.setCellProcess(ws, app, "Askul", nameVals, dateVals);
                label1.Label = "完了しました";
                OfflineFunction.ChkAppOffline(label1);
            }
        }

        // 第一貨物
        // -------------------------------------------------------------------------------
        private async void button10_Click(Object sender, RibbonControlEventArgs e)
        {
            // Same sequence with the CommonDAIICHI flag, the btn_daiich log key and the Daiichi
            // code.
            c.setLog("btn_daiich", "");
            if (!Settings1.Default.CommonDAIICHI) return;
            // ----------------------
            label1.Label = "配送状況を確認中です…どれくらいかかるの!?";
            OfflineFunction.ChkAppOnline(label1);
            var dateRow = 2;
            var nameRow = 1;

            Microsoft.Office.Interop.Excel.Workbook wk = Globals.ThisAddIn.Application.ActiveCell.Worksheet.Parent;
            Microsoft.Office.Interop.Excel.Worksheet ws = wk.ActiveSheet;
            Microsoft.Office.Interop.Excel.Range app = Globals.ThisAddIn.Application.Selection;
            // 見出読み込み
            var nameVals = await ReadMidashi(app, ws, nameRow);
            // データ読み込み
            var dateVals = await ReadMidashi(app, ws, dateRow);
            if (nameVals.Count < 1 || dateVals.Count < 1)
            {
                OfflineFunction.ChkAppOnline(label1);
            }
            else
            {
                // The Daiichi code travels with the same sheet, selection and lists that the other
                // carrier handlers pass.
                c.setCellProcess(ws, app, "Daiichi", nameVals, dateVals);
                label1.Label = "完了しました";
                OfflineFunction.ChkAppOffline(label1);
            }
        }
    }
}
