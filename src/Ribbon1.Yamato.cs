/*
 * Handles a ribbon button that looks up the tracking status of the parcel numbers in the selected
 * cells and writes each result next to its number. A selection of whole columns is first cut down
 * to the used rows. Cells are then read lazily, capped by the license state, and sent to the
 * tracking site in batches of up to ten form fields. Each HTML reply is parsed into number, date,
 * status and branch, and the line is written into the fourth cell of the number's row. Excel is
 * made non-interactive for the whole run and made interactive again in the finally block, whether
 * the run ends normally or with an error.
 */
using Microsoft.Office.Tools.Ribbon;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Windows.Forms;
using ExcelAddInIkkatsu.Properties;
using AngleSharp;
using AngleSharp.Html.Parser;
using AngleSharp.Dom;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using System.Diagnostics;


namespace ExcelAddInIkkatsu
{
    public partial class Ribbon1
    {

        /// <summary>
        /// The handler is async void, so any exception from the awaited calls is caught here and
        /// shown as a message rather than passed back to the ribbon.
        /// </summary>
        private async void ShipSearch_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                Worksheet activeSheet = Globals.ThisAddIn.Application.ActiveSheet;
                Microsoft.Office.Interop.Excel.Range controlRange = Globals.ThisAddIn.Application.Selection;



                // The used range can start below row 1. For example, used rows 3 to 12 give maxrow
                // 10 and startrow 2, so the resize below keeps rows 1 to 12 and stops at the last
                // used row.
                var maxrow = activeSheet.UsedRange.Rows.Count;
                var startrow = activeSheet.UsedRange.Row - 1;
                var selectedAddress = controlRange.Address;
                var columnAddress = controlRange.EntireColumn.Address; //列まるごと判定用

                // Address matches the EntireColumn address only when whole columns are selected.
                // Without the resize, all rows of the sheet would be read one by one.
                if (selectedAddress == columnAddress)
                {
                    if (controlRange.Areas.Count > 1)
                    {
                        List<string> areaAddresses = new List<string>();
                        // Each area is resized on its own and the addresses are joined back into
                        // one range, so every selected column is cut to the same height.
                        foreach (Range area in controlRange.Areas)
                        {
                            areaAddresses.Add(area.Resize[maxrow + startrow].Address);
                        }
                        string combinedAddress = string.Join(",", areaAddresses);
                        controlRange = activeSheet.Range[combinedAddress];
                    }
                    else
                    {
                        controlRange = controlRange.Resize[maxrow + startrow];
                    }
                }


                // This query is lazy. The Take(15) calls below and the ToList call later decide
                // how many rows are actually read. Rows are taken area by area, as Rows of a
                // range with several areas gives only the first area's rows.
                var SelShipNoList = controlRange.Areas.Cast<Microsoft.Office.Interop.Excel.Range>().SelectMany(a => a.Rows.Cast<Microsoft.Office.Interop.Excel.Range>())
                    .Where(y => y.Value2 != null)
                    .Select(y => new { No = y.Value2.ToString(), Row = y });

                //無料版の制限チェック
                if (this.c.CheckLicense() == "無料版上限")
                {
                    // With either capped state, nothing is read or sent, and the handler returns
                    // after the offer to open the purchase page.
                    DialogResult res = MessageBox.Show("1日、15件の追跡上限に達しました。" + "\r\n" + "\r\n" + "※件数無制限のPRO版ライセンスを入手しますか？", "確認", MessageBoxButtons.YesNo);
                    if (res == DialogResult.Yes)
                    {
                        OpenPage("https://license-shop.example/pro/?ref=limit15");
                    }
                    return;
                }
                else if (this.c.CheckLicense() == "無料版上限期限切れ")
                {
                    DialogResult res = MessageBox.Show("1日、15件の追跡上限に達しました。" + "\r\n" + "\r\n" + "（ライセンスキーの有効期限が終了しました。）" + "\r\n" + "\r\n" + "件数無制限のPRO版ライセンスを入手しますか？", "確認", MessageBoxButtons.YesNo);
                    if (res == DialogResult.Yes)
                    {
                        OpenPage("https://license-shop.example/pro/?ref=limit15");
                    }
                    return;
                }
                else if (this.c.CheckLicense() == "無料版")
                {
                    // Take(15) counts cells before the empty strings are removed further down, so
                    // fewer than 15 numbers may be sent.
                    SelShipNoList = SelShipNoList.Take(15);
                    MessageBox.Show("無料版としてチェックします。" + "\r\n" + "\r\n" + "※チェック上限：1日15件", "確認", MessageBoxButtons.OK);
                }
                else if (this.c.CheckLicense() == "無料版期限切れ")
                {
                    SelShipNoList = SelShipNoList.Take(15);
                    MessageBox.Show("無料版としてチェックします。" + "\r\n" + "\r\n" + "（ライセンスキーの有効期限が終了しました。）" + "\r\n" + "\r\n" + "※チェック上限：1日15件", "確認", MessageBoxButtons.OK);
                }


                // ToList runs the lazy query here, reading each cell's Value2 through Excel once.
                var selList = SelShipNoList.ToList();
                selList.RemoveAll(s => s.No == "");

                if (selList.Count == 0)
                {
                    MessageBox.Show("対象の送り状NOが記載されたセルを選択してから" + "\r\n" + "アドインのボタンをクリックしてください。", "確認", MessageBoxButtons.OK);
                    return;
                }

                DialogResult result;

                if (selList.Count > 100)
                    result = MessageBox.Show("ヤマト運輸で、" + selList.Count + "件の追跡を始めます。よろしいですか？" + "\r\n" + "\r\n" + "（チェックが完了するまでExcelの画面は操作できなくなります）" + "\r\n" + "\r\n" + "※編集中データは保存をおすすめします。", "確認", MessageBoxButtons.YesNo);
                else
                    result = MessageBox.Show("ヤマト運輸で、" + selList.Count + "件の追跡を始めます。よろしいですか？" + "\r\n" + "\r\n" + "※編集中データは保存をおすすめします。", "確認", MessageBoxButtons.YesNo);

                if (result == DialogResult.Yes)
                {
                    // Interactive stays false across the awaits below, so the user cannot edit the
                    // sheet while batches are being written into it.
                    Globals.ThisAddIn.Application.Interactive = false;

                    //ステータスバー

                    var statusBarVisible = Globals.ThisAddIn.Application.DisplayStatusBar;
                    Globals.ThisAddIn.Application.DisplayStatusBar = true;



                    // m counts returned results that have a branch, and nowCount is the index of
                    // the next entry of selList to consider. nSlipNo holds every number sent so
                    // far, each followed by a comma.
                    int m = 0;
                    var nowCount = 0;
                    var nSlipNo = "";
                    // The outer loop runs ceil(Count/10) times. For example, 23 numbers give
                    // batches of 10, 10 and 3.
                    for (int k = 0; k < Math.Ceiling(selList.Count / 10d); k++)
                    {
                        var values = new Dictionary<string, string>();
                        // j advances even when a duplicate is skipped, so a batch may be smaller
                        // than ten and its keys may have gaps. A repeat at j = 2 gives number01,
                        // number02 and number04.
                        for (int j = 0; j < 10 && nowCount < selList.Count; j++)
                        {
                            // This duplicate check looks for the whole number among every number
                            // sent so far, joined with commas.
                            if (("," + nSlipNo).Contains("," + selList[nowCount]?.No + ","))
                            {
                                nowCount++;
                            }
                            else
                            {
                                nSlipNo += selList[nowCount].No + ",";
                                // Keys are zero-padded two-digit indexes: j = 0 gives number01 and
                                // j = 9 gives number10.
                                values.Add("number" + (j + 1).ToString("D2"), selList[nowCount].No);
                                nowCount++;
                            }
                        }

                        var formContent = new FormUrlEncodedContent(values);

                        var response = await client.PostAsync(Settings1.Default.YamatoUrl, formContent);
                        var html = await response.Content.ReadAsStringAsync();
                        var parser = new HtmlParser();
                        var document = await parser.ParseDocumentAsync(html);
                        // Each invoice block in the reply becomes one result. The number is taken
                        // from the last 14 characters of the block title, with hyphens, full-width
                        // colons and spaces removed.
                        var results = document.QuerySelectorAll(".parts-tracking-invoice-block")
                            .Select(item =>
                            {
                                var title = item?.QuerySelector("h3.tracking-invoice-block-title")?.TextContent;
                                var number = title.Substring(title.Length - 14).Replace("-", "").Replace("：", "").Trim();
                                var date = item?.QuerySelector("li:last-child > div.date")?.TextContent;
                                var status = item?.QuerySelector("h4.tracking-invoice-block-state-title")?.TextContent;
                                var branch = item?.QuerySelector("li:last-child > div.name")?.TextContent;

                                // A date without a year is first tried with the current year put
                                // in front.
                                if (date != "" && date != null)
                                {
                                    var maybeDate = System.DateTime.Now.ToString("yyyy/") + date.Replace("年", "/").Replace("月", "/").Replace("日", "");
                                    var dt = DateTime.Parse("2000/01/01");
                                    DateTime parsed;
                                    var isDate = System.DateTime.TryParse(maybeDate, out parsed);
                                    if (isDate == true) {
                                        // A time with a colon is given the current year. If that
                                        // lands in the future, one year is taken off. For example,
                                        // a late-December time read in January would otherwise be
                                        // placed almost a year ahead.
                                        if (date.Contains(":"))
                                        {
                                            dt = DateTime.Parse(System.DateTime.Now.ToString("yyyy/") + date.Replace("年", "/").Replace("月", "/").Replace("日", ""));
                                            if (dt > DateTime.Now)
                                            {
                                                dt = dt.AddYears(-1);
                                            }
                                        }
                                        else
                                        {
                                            dt = DateTime.Parse(date.Replace("年", "/").Replace("月", "/").Replace("日", ""));
                                        }
                                        // Any date that parses is rewritten as yyyy/MM/dd HH:mm,
                                        // so all the written cells share one format.
                                        date = dt.ToString("yyyy/MM/dd HH:mm");
                                    } else
                                    {
                                        // A date that already has its year is read as it stands.
                                        date = DateTime.TryParse(date.Replace("年", "/").Replace("月", "/").Replace("日", ""), out parsed) ? parsed.ToString("yyyy/MM/dd HH:mm") : "";
                                    }
                                    
                                }

                                return new { slip = number, date = date, status = status, branch = branch };
                            });

                        results.ToList().ForEach(item =>
                        {
                            // FindIndex returns the first row with this number. When a number
                            // appears in several cells, only that first row receives the result.
                            int currentRow = selList.FindIndex(0, row => row.No == item.slip);


                            // The result goes into the fourth cell of the matched number's own row.
                            if (currentRow >= 0)
                                selList[currentRow].Row.Cells[1, 4].Value2 = item.date + " " + item.status + " " + item.branch;

                            if (!(item.branch == "" | item.branch == null))
                                m++;
                            return;
                        });


                        values = null;
                        formContent = null;
                        response = null;
                        html = null;
                        parser = null;
                        document = null;
                        results = null;

                    }
                    // Interactivity is restored here before the label and settings are updated.
                    // The finally block sets it again for the paths that return early or throw.
                    Globals.ThisAddIn.Application.Interactive = true;
                    //更新ステータス
                    this.label1.Label = m.ToString() + " / " + selList.Count.ToString() + " 完了";

                    //ステータスバー表示設定を戻す
                    Globals.ThisAddIn.Application.StatusBar = false;
                    // Setting StatusBar to false hands the status bar text back to Excel. The
                    // saved visibility is then restored.
                    Globals.ThisAddIn.Application.DisplayStatusBar = statusBarVisible;

                    // The running count is kept per calendar day. Its first use on a new day
                    // starts again from this run's count, which includes duplicates and numbers
                    // with no result.
                    if (Settings1.Default.checkdate.ToString("yyyyMMdd") == DateTime.Now.ToString("yyyyMMdd"))
                    {
                        Settings1.Default.checkcount = Settings1.Default.checkcount + selList.Count;
                    }
                    else
                    {
                        Settings1.Default.checkcount = selList.Count;
                    }



                    //最終利用日を保存
                    Settings1.Default.checkdate = DateTime.Now;
                    // Save writes the count and date to the user settings, so they carry over to
                    // later sessions.
                    Settings1.Default.Save();

                    //使用履歴を保存
                    Workbook wb = Globals.ThisAddIn.Application.ActiveWorkbook;
                    var FileName = wb.FullName;
                    // The log entry combines the finished-count label with the workbook's full
                    // path.
                    this.c.setLog("yamato:" + this.label1.Label, FileName);


                    MessageBox.Show("完了しました！", "確認", MessageBoxButtons.OK);
                }
            }
            catch
            {
                // Any failure, whether network, parsing or Excel, ends the whole run here. Batches
                // already written stay in the sheet, and the daily count is left unchanged.
                Globals.ThisAddIn.Application.Interactive = true;
                MessageBox.Show("処理中にエラーが発生しました。" + "\r\n" + "\r\n" + "※ネットワーク接続を確認いただくか、" + "\r\n" + "　しばらくたってから再度お試しください。", "エラー", MessageBoxButtons.OK);
                this.label1.Label = "エラー";
            }
            finally
            {
                Globals.ThisAddIn.Application.Interactive = true;
            }

        }
    }
}
