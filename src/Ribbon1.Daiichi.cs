/*
 * Reads tracking numbers from the selected cells, queries the configured tracking page in batches
 * of ten, and writes each parsed result into the two cells to the right of every matching number.
 * The click handler first turns a whole-column selection into one that ends at the last used row,
 * then checks the license state to decide whether to stop or to cap the list at 15 numbers. Each
 * batch is logged, sent as a GET query string, and parsed with AngleSharp. Afterwards a per-day
 * check counter in Settings1 is updated and saved, and Excel input is re-enabled whatever the
 * outcome.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Windows.Forms;
using AngleSharp;
using AngleSharp.Html.Parser;
using AngleSharp.Html;
using AngleSharp.Text;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools.Ribbon;

namespace ExcelAddInIkkatsu
{
    public partial class Ribbon1
    {
        /// <summary>
        /// The handler is async void, so an exception from any await lands in the catch below, and
        /// Excel input is turned back on in finally.
        /// </summary>
        private async void checkBtn_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                Worksheet sh = Globals.ThisAddIn.Application.ActiveSheet;
                Microsoft.Office.Interop.Excel.Range range = Globals.ThisAddIn.Application.Selection;
                // UseRows and UseOffset give the last used row. For a used range of B5:D20, Row is
                // 5 and Rows.Count is 16, so the offset is 4 and the resize to 20 rows reaches
                // exactly row 20.
                int UseRows = sh.UsedRange.Rows.Count;
                int UseOffset = sh.UsedRange.Row - 1;
                string selectedAddress = range.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1, Type.Missing, Type.Missing];
                string columnAddress = range.EntireColumn.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1, Type.Missing, Type.Missing];
                // The selection address equals its EntireColumn address only when whole columns
                // are selected. Only then is it shortened to the used rows, so an ordinary cell
                // selection is kept as it stands.
                if (selectedAddress == columnAddress)
                {
                    if (range.Areas.Count > 1)  // 2023.3.31 複数離れた列選択の場合の判定を追加
                    {
                        var areaAddresses = new List<string>();
                        foreach (Microsoft.Office.Interop.Excel.Range rg in range.Areas)
                        {
                            // Each area is resized on its own, and the addresses are joined with
                            // commas so that sh.Range can rebuild one multi-area range from them.
                            areaAddresses.Add(rg.Resize[UseRows + UseOffset, Type.Missing].Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1, Type.Missing, Type.Missing]);
                        }
                        string joinedAddress = String.Join(",", areaAddresses);
                        range = sh.Range[joinedAddress, Type.Missing];
                    }
                    else
                    {
                        range = range.Resize[UseRows + UseOffset, Type.Missing];
                    }
                }
                // This query is lazy. The Take(15) below limits it before ToList, and empty-string
                // cells still count toward those 15 because they are removed only after the cap.
                // Rows of a range with several areas gives only the first area's rows.
                var rangeRows = range.Areas.Cast<Microsoft.Office.Interop.Excel.Range>().SelectMany(a => a.Rows.Cast<Microsoft.Office.Interop.Excel.Range>())
                    .Where(y => y.Value2 != null)
                    .Select(item => new { No = item.Value2.ToString(), Address = item.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1, Type.Missing, Type.Missing] });
                // チェック
                if (this.c.CheckLicense() == "無料版上限")
                {
                    // In this state and the next one, no tracking runs. The user only gets a
                    // dialog, and answering Yes opens the purchase page.
                    DialogResult dialogResult = MessageBox.Show("1日、15件の追跡上限に達しました。\r\n\r\n※件数無制限のPRO版ライセンスを入手しますか？", "確認", MessageBoxButtons.YesNo);
                    if (dialogResult == DialogResult.Yes)
                    {
                        OpenPage("https://vendor.example/pro/?ref=limit15");
                    }
                }
                else if (this.c.CheckLicense() == "無料版上限期限切れ")
                {
                    DialogResult dialogResult = MessageBox.Show("1日、15件の追跡上限に達しました。\r\n\r\n（ライセンスキーの有効期限が終了しました。）\r\n\r\n件数無制限のPRO版ライセンスを入手しますか？", "確認", MessageBoxButtons.YesNo);
                    if (dialogResult == DialogResult.Yes)
                    {
                        OpenPage("https://vendor.example/pro/?ref=limit15");
                    }
                }
                else
                {
                    if (this.c.CheckLicense() == "無料版")
                    {
                        // Take is applied to the lazy query before ToList, so only the first 15
                        // non-null rows are read from Excel.
                        rangeRows = rangeRows.Take(15);  // 無料版は最大15件
                        MessageBox.Show("無料版としてチェックします。\r\n\r\n※チェック上限：1日15件", "確認", MessageBoxButtons.OK);
                    }
                    else if (this.c.CheckLicense() == "無料版期限切れ")
                    {
                        rangeRows = rangeRows.Take(15);  // 無料版は最大15件
                        MessageBox.Show("無料版としてチェックします。\r\n\r\n（ライセンスキーの有効期限が終了しました。）\r\n\r\n※チェック上限：1日15件", "確認", MessageBoxButtons.OK);
                    }
                    // 追跡NOリスト作成
                    var SelShipNoList = rangeRows.ToList();
                    // Cells whose text is empty are dropped here. If none are left, the handler
                    // returns before any dialog or request.
                    SelShipNoList.RemoveAll(s => s.No == "");
                    if (SelShipNoList.Count == 0)
                    {
                        MessageBox.Show("対象の送り状NOが記載されたセルを選択してから\r\nアドインのボタンをクリックしてください。", "確認", MessageBoxButtons.OK);
                        return;
                    }
                    DialogResult result;
                    // The count over 100 only adds a notice to the confirmation text. The
                    // processing is the same either way.
                    if (SelShipNoList.Count > 100)
                    {
                        result = MessageBox.Show("第一貨物で、" + SelShipNoList.Count + "件の追跡を始めます。よろしいですか？\r\n\r\n（チェックが完了するまでExcelの画面は操作できなくなります）\r\n\r\n※編集中データは保存をおすすめします。", "確認", MessageBoxButtons.YesNo);
                    }
                    else
                    {
                        result = MessageBox.Show("第一貨物で、" + SelShipNoList.Count + "件の追跡を始めます。よろしいですか？\r\n\r\n※編集中データは保存をおすすめします。", "確認", MessageBoxButtons.YesNo);
                    }

                    if (result == DialogResult.Yes)
                    {
                        // Interactive stays false for the whole run. The catch and finally blocks
                        // set it back to true, so the user is not left locked out of Excel after
                        // an error.
                        Globals.ThisAddIn.Application.Interactive = false;

                        // The user's status bar setting is saved here and put back after all
                        // batches finish.
                        Boolean StayDisplayStatusBar = Globals.ThisAddIn.Application.DisplayStatusBar;
                        Globals.ThisAddIn.Application.DisplayStatusBar = true;

                        int i = 0;
                        int n = 0;
                        string query = "";
                        // The number of batches is the list size divided by 10, rounded up. For
                        // example, 23 numbers give 3 batches.
                        for (int k = 0; k < Math.Ceiling((double)SelShipNoList.Count / 10); k++) // 10件ずつ回す
                        {
                            int j = 0;
                            Dictionary<string, string> data = new Dictionary<string, string>();
                            string sStr = "";
                            // j counts slots, not sent keys. A skipped duplicate still uses up one
                            // slot, so that batch sends fewer than ten keys.
                            for (;  j < 10 && n < SelShipNoList.Count; j++)
                            {
                                // A number is skipped when it is already in the comma-separated
                                // list of every number taken so far.
                                if (("," + query).Contains("," + SelShipNoList[n]?.No + ","))
                                {
                                    n++;
                                }
                                else
                                {
                                    query += SelShipNoList[n].No + ",";
                                    // Slots 0 to 8 become KEY1 to KEY9, and slot 9 becomes KEY0. A
                                    // full batch therefore sends KEY1 to KEY9 followed by KEY0.
                                    if (j == 9)
                                    {
                                        data.Add("KEY0", SelShipNoList[n].No);
                                        sStr += "," + SelShipNoList[n].No;
                                        n++;
                                    }
                                    else
                                    {
                                        data.Add("KEY" + (j + 1), SelShipNoList[n].No);
                                        sStr += "," + SelShipNoList[n].No;
                                        n++;
                                    }
                                }
                            }
                            // メルマガ用ログ
                            Workbook ThisWorkBook = Globals.ThisAddIn.Application.ActiveWorkbook;
                            string SavedBookFullName = ThisWorkBook.FullName;
                            // sStr holds this batch's numbers, each with a comma in front, for
                            // example ",A,B".
                            this.c.setLog("daiichi:track:" + sStr, SavedBookFullName);

                            // FormUrlEncodedContent is used only to URL-encode the KEY pairs. Its
                            // string form is added to the URL as the query of a GET request.
                            FormUrlEncodedContent encodedContent = new FormUrlEncodedContent(data);
                            string content = await encodedContent.ReadAsStringAsync();
                            HttpResponseMessage responseMessage = await client.GetAsync(Settings1.Default.DaiichiUrl + "?" + content);
                            var body = responseMessage.Content;
                            var html = await body.ReadAsStringAsync();
                            // AngleSharpの手続き
                            HtmlParser parser = new HtmlParser();
                            var document = await parser.ParseDocumentAsync(html);
                            // .tblChase要素を全取得して、追跡結果を配列に格納
                            var results = document.QuerySelectorAll(".tblChase").Select(item =>
                            {
                                // The shipment number is read from the first row's td. The inquiry
                                // value comes from the last span in the previous sibling of the
                                // table's parent element.
                                var shipNo = item.QuerySelector("tr:nth-child(1) > td")?.TextContent.Trim();
                                var toiawase = item.ParentElement.PreviousElementSibling.QuerySelector("span:last-child")?.TextContent.Trim();
                                // Both fields use the last td whose text contains the given
                                // character. When no td matches, the value is null and is written
                                // as an empty part of the cell text.
                                var hiduke = item.QuerySelectorAll("td").LastOrDefault(td => td.TextContent.Contains("月"))?.TextContent.Trim();
                                var ten = item.QuerySelectorAll("td").LastOrDefault(td => td.TextContent.Contains("店"))?.TextContent.Trim();
                                return new { n = shipNo, hiduke, toiawase, ten };
                            }).ToList();
                            results.ForEach(tableItem =>
                            {
                                try
                                {
                                    // i counts parsed result tables, not cells written, so the
                                    // final label can differ from the number of cells that were
                                    // updated.
                                    i++;
                                    // Every selected cell holding this number is updated, so a
                                    // number that appears in several cells gets the result in each
                                    // of those rows. Errors on a single result are swallowed so
                                    // the other results are still written.
                                    var selected = SelShipNoList.Where(r => r.No == tableItem.n).ToList();
                                    foreach (var rangeItem in selected)
                                    {
                                        var cell = sh.Range[rangeItem.Address, Type.Missing];
                                        cell.Offset[0, 1].Value2 = tableItem.hiduke + " " + tableItem.ten;
                                        cell.Offset[0, 2].Value2 = tableItem.toiawase + ",";
                                    }

                                }
                                catch { }
                            });
                        }
                        Globals.ThisAddIn.Application.Interactive = true;
                        this.label1.Label = i + " / " + SelShipNoList.Count + " 完了";
                        Globals.ThisAddIn.Application.StatusBar = false;
                        Globals.ThisAddIn.Application.DisplayStatusBar = StayDisplayStatusBar;

                        // checkcount is added to when the last check was on the same calendar day,
                        // and reset to this run's count otherwise. checkdate is then moved to now
                        // and saved.
                        if (Settings1.Default.checkdate.ToString("yyyyMMdd") == DateTime.Now.ToString("yyyyMMdd"))
                        {
                            Settings1.Default.checkcount = Settings1.Default.checkcount + SelShipNoList.Count;
                        }
                        else
                        {
                            Settings1.Default.checkcount = SelShipNoList.Count;
                        }
                        Settings1.Default.checkdate = DateTime.Now;
                        Settings1.Default.Save();


                        // メルマガ用ログ
                        Workbook ActiveBook = Globals.ThisAddIn.Application.ActiveWorkbook;
                        string BookFullName = ActiveBook.FullName;
                        // A second log entry records the final "done / total" label text for the
                        // whole run.
                        this.c.setLog("daiichi:" + this.label1.Label, BookFullName);
                        MessageBox.Show("完了しました！", "確認", MessageBoxButtons.OK);
                    }

                }
            }
            catch
            {
                // Any failure, including network or parsing errors, ends the whole run here. Cells
                // already written in earlier batches stay as they are.
                Globals.ThisAddIn.Application.Interactive = true;
                MessageBox.Show("処理中にエラーが発生しました。\r\n\r\n※ネットワーク接続を確認いただくか、\r\n　しばらくたってから再度お試しください。", "エラー", MessageBoxButtons.OK);
                this.label1.Label = "エラー";
            }
            finally
            {
                // This runs after a return, a success or an error, so Excel input is always given
                // back to the user.
                Globals.ThisAddIn.Application.Interactive = true;
            }

        }

    }
}
