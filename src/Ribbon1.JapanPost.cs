/*
 * Reads parcel numbers from the selected cells, looks them up on the postal tracking page set in
 * the settings, and writes the results back next to each number. The sheet and selection are read
 * first, the rows are reduced to a list of numbers with their cell addresses, and that list is cut
 * down according to the licence state. The list is sent ten numbers per request, each response
 * table is parsed, and each result row is matched back to every selected cell with the same
 * number. The same results can also be copied into nodes of the shared xmlDocument, which
 * FindScrapinngNode searches by number. The day's running count is then saved to the settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Windows.Forms;
using System.Xml;
using AngleSharp.Html.Dom;
using AngleSharp.Html.Parser;
using Office = Microsoft.Office.Core;

namespace ExcelAddInIkkatsu
{
    public partial class Ribbon1 : Microsoft.Office.Tools.Ribbon.RibbonBase
    {
        /// <summary>
        /// Set from Settings1.Default.chkkeisrowcolumn just before use and passed to
        /// ToHankakuCharacter to pick the column for the name.
        /// </summary>
        private string chkkeisrowcolumn;
        /// <summary>
        /// Set from Settings1.Default.chkjyukyunichiji just before use and converted to the column
        /// that receives the status.
        /// </summary>
        private string chkjyukyunichiji;
        private string chkjyukyunichip;
        private string chkjyukyunichiptag;
        /// <summary>
        /// Searched by FindScrapinngNode; the optional XML updates below write into the nodes it
        /// returns.
        /// </summary>
        private XmlDocument xmlDocument = new XmlDocument();

        //リボンイベントコード
        private async void button3_Click_1(object sender,
            Microsoft.Office.Tools.Ribbon.RibbonControlEventArgs e)
        {
            // Any exception in the lookup or sheet writes ends up in the catch below, which turns
            // input back on and shows a network error message.
            try
            {
                // Both values come from the running Excel instance at click time, so the lookup
                // always works on whatever sheet and cells are active then.
                Microsoft.Office.Interop.Excel.Worksheet wsht = Globals.ThisAddIn.Application.ActiveSheet;
                Microsoft.Office.Interop.Excel.Range rng = Globals.ThisAddIn.Application.Selection;
                //リストの件数を使う
                var rowcount = wsht.UsedRange.Rows.Count;
                //アクティブシート上ですでに使っている範囲を取得
                var rowoffset = wsht.UsedRange.Row - 1;

                // Equal addresses mean whole columns are selected. They are cut to the used rows:
                // with UsedRange starting at row 3 and 10 rows tall, rowoffset is 2 and each
                // column is resized to 12 rows (rows 1 to 12).
                if (rng.Address == rng.EntireColumn.Address)
                {
                    //複数列を一つの範囲として選択している場合
                    if (rng.Areas.Count > 1)
                    {
                        var areaAddresses = new List<string>();

                        //それぞれの範囲をオフセットしたものを取る
                        foreach (Microsoft.Office.Interop.Excel.Range area in rng.Areas)
                        {
                            // Each area is resized on its own, because Resize on a multi-area
                            // range applies only to its first area.
                            areaAddresses.Add(area.Resize[rowcount + rowoffset].Address);
                        }

                        //取り直す
                        var joinedAddress = string.Join(",", areaAddresses);

                        // The areas are joined with commas and read back as one range; the rows
                        // below are then taken area by area.
                        rng = wsht.Range[joinedAddress];
                    }
                    else
                    {
                        // A single whole-column selection is cut to the same height, so the row
                        // enumeration below does not run to the bottom of the sheet.
                        rng = rng.Resize[rowcount + rowoffset];
                    }

                }

                //yyy.Valueがnullなら取り除く
                //すべての行を取る

                // Rows of a range with several areas gives only the first area's rows.
                var selshiplist = rng.Areas.Cast<Microsoft.Office.Interop.Excel.Range>().SelectMany(a => a.Rows.Cast<Microsoft.Office.Interop.Excel.Range>()).Where(y => y.Value2 != null)
                    .Select(ca => new
                    {
                        No = ca.Value2.ToString(),
                        Address = ca.Address[Type.Missing, Type.Missing, Microsoft.Office.Interop.Excel.XlReferenceStyle.xlA1, Type.Missing, Type.Missing]
                    });

                // The result of this.c.CheckLicense() picks the branch. The two capped states stop
                // before any request is sent, and the two free states keep only the first 15 rows.
                if (this.c.CheckLicense() == "無料版上限")
                {
                    var checkssag = MessageBox.Show("1日、15件の追跡上限に達しました。\r\n\r\n" +
                        "※件数無制限のPRO版ライセンスを入手しますか？" +
                         "", "確認",
                             MessageBoxButtons.YesNo);

                    if (checkssag == DialogResult.Yes)
                    {
                        // Only a Yes answer opens the page; either answer then ends the click
                        // without tracking.
                        OpenPage("https://addin-vendor.example/pro/?ref=limit15");
                    }

                    return;
                }
                else if (this.c.CheckLicense() == "無料版上限期限切れ")
                {
                    var checkssag = MessageBox.Show("1日、15件の追跡上限に達しました。\r\n\r\n" +
                        "（ライセンスキーの有効期限が終了しました。）\r\n\r\n" +
                        "件数無制限のPRO版ライセンスを入手しますか？" +
                        "", "確認",
                            MessageBoxButtons.YesNo);

                    if (checkssag == DialogResult.Yes)
                    {
                        OpenPage("https://addin-vendor.example/pro/?ref=limit15");
                    }

                    return;
                }
                else if (this.c.CheckLicense() == "無料版")
                {
                    // The cap is taken before empty numbers are removed, so fewer than 15 numbers
                    // can remain. For example, 15 non-null rows with 3 empty strings leave 12.
                    selshiplist = selshiplist.Take(15);
                    MessageBox.Show("無料版としてチェックします。\r\n\r\n" +
                        "※チェック上限：1日15件" +
                        "", "確認",
                            MessageBoxButtons.OK);
                }
                else if (this.c.CheckLicense() == "無料版期限切れ")
                {
                    selshiplist = selshiplist.Take(15);
                    MessageBox.Show("無料版としてチェックします。\r\n\r\n" +
                        "（ライセンスキーの有効期限が終了しました。）\r\n\r\n" +
                        "※チェック上限：1日15件" +
                        "", "確認",
                            MessageBoxButtons.OK);
                }

                // The list is built once here, so the lazy query, including any Take, runs a
                // single time; both the batch loop and the address lookup below use this fixed
                // list.
                var SelShipNoList = selshiplist.ToList();

                // NOが空っぽのものを取り除く
                SelShipNoList.RemoveAll(s => s.No == "");

                // This also catches a selection where every cell was empty or held an empty
                // string.
                if (SelShipNoList.Count == 0)
                {
                    //変数が空っぽの場合
                    MessageBox.Show("対象の送り状NOが記載されたセルを選択してから\r\n" +
                        "アドインのボタンをクリックしてください。" +
                    "", "確認",
                        MessageBoxButtons.OK);
                    return;
                }

                DialogResult checkms;

                // Above 100 numbers the prompt also warns that Excel stays locked until all
                // batches finish; otherwise the two prompts are the same.
                if (SelShipNoList.Count > 100)
                {
                    // メッセージ
                    checkms = MessageBox.Show("ゆうパックで、" + SelShipNoList.Count.ToString() + "件の追跡を始めます。よろしいですか？\r\n\r\n（チェックが完了するまでExcelの画面は操作できなくなります）\r\n\r\n" +
                    "※編集中データは保存をおすすめします。", "確認",
                        MessageBoxButtons.YesNo);
                }
                else
                {
                    // メッセージ
                    checkms = MessageBox.Show("ゆうパックで、" + SelShipNoList.Count.ToString() + "件の追跡を始めます。よろしいですか？\r\n\r\n" +
                    "※編集中データは保存をおすすめします。", "確認",
                        MessageBoxButtons.YesNo);
                }

                if (checkms == DialogResult.Yes)
                {
                    // m counts parsed result rows for the progress label, and j is the position in
                    // SelShipNoList, shared across all batches.
                    int m = 0;
                    int j = 0;
                    // Holds every number already sent as a comma-terminated list, so a repeat
                    // anywhere in the selection is sent only once.
                    var idnoList = "";

                    // Stops user input while requests are awaited and cells are written; it is
                    // turned back on after the loop, in catch and in finally.
                    Globals.ThisAddIn.Application.Interactive = false;
                    // The old status bar setting is saved here and restored after the loop.
                    var statusBarVisible = Globals.ThisAddIn.Application.DisplayStatusBar;
                    Globals.ThisAddIn.Application.DisplayStatusBar = true;

                    // One request per ten numbers: 23 numbers give Math.Ceiling(2.3) = 3 batches,
                    // with 10, 10 and 3 numbers.
                    for (int k = 0; k < Math.Ceiling(SelShipNoList.Count / 10d); k++)
                    {
                        int cr = 0;

                        var requestSearch = new Dictionary<string, string>();

                        // A skipped repeat still uses one of the ten slots, so a batch can hold
                        // fewer than ten numbers and its keys can have gaps, such as requestNo1
                        // followed by requestNo3.
                        for (int i = 0; i < 10 && j < SelShipNoList.Count; i++)
                        {
                            // Duplicates are found in the comma-separated list of the numbers sent
                            // so far, so only a whole number counts as a repeat.
                            if (("," + idnoList).Contains("," + SelShipNoList[j]?.No + ","))
                            {
                                // A repeat advances j without raising cr, so it is not sent again.
                                // The address lookup below still fills every cell that holds the
                                // same number.
                                j += 1;
                            }
                            else
                            {
                                idnoList += SelShipNoList[j].No + ",";

                                // data to be sent
                                requestSearch.Add("requestNo" + (i + 1).ToString("D1"), SelShipNoList[j].No);

                                j += 1;
                                cr += 1;
                            }
                        }

                        // A batch with exactly one number gets a second filler number in
                        // requestNo2 (requestNo1 when the number itself sits there); the filler
                        // row is then skipped because no selected cell matches it.
                        if (cr == 1)
                        {
                            requestSearch.Add(requestSearch.ContainsKey("requestNo2") ? "requestNo1" : "requestNo2", "000000000000");
                        }

                        //その他
                        requestSearch.Add("search.x", "115");
                        // These fixed form fields are sent with every batch together with the
                        // numbers.
                        requestSearch.Add("search.y", "23");
                        requestSearch.Add("startingUrlPatten", "");
                        requestSearch.Add("locale", "ja");

                        // FormUrlEncodedContent escapes each key and value and joins the pairs
                        // with '&', which becomes the query string of the GET below.
                        string content = await new FormUrlEncodedContent(requestSearch).ReadAsStringAsync();

                        // await response fromt the API
                        var response = await client.GetAsync(Settings1.Default.JapanPostUrl + "?" + content);

                        // The response is read as text whatever its status code; a failed page
                        // simply yields no matching rows.
                        var html = await response.Content.ReadAsStringAsync();

                        var parser = new AngleSharp.Html.Parser.HtmlParser();
                        IHtmlDocument document = await parser.ParseDocumentAsync(html);
                        // Every table row in the page is read; rows without at least two data
                        // cells, such as heading rows, are dropped next.
                        var tableElementCollection = document.QuerySelectorAll("tr");

                        // Rows with more than two cells are read as number, name, status and time
                        // in columns 1, 3, 4 and 5. Rows with exactly two cells give only a number
                        // and a status.
                        var resultdata = tableElementCollection.Where(td => td.QuerySelectorAll("td").Length >= 2)
                                         .Select(item =>
                                             {
                                                 string No = "";
                                                 string Name = "";
                                                 string Status = "";
                                                 string TimeST = "";
                                                 //メール便
                                                 if (item.QuerySelectorAll("td").Length > 2)
                                                 {
                                                     No = item.QuerySelector("td:nth-child(1)")?.TextContent;
                                                     //スペースの取得状態が変わった
                                                     No = No.Replace("-", "").Replace(" ", "").Trim();
                                                     // Line breaks and tabs are removed and each <br>
                                                     // becomes a space, so a multi-line cell becomes one
                                                     // line of text.
                                                     Name = item.QuerySelector("td:nth-child(3)")?.InnerHtml.Replace("\t", "").Replace("\r\n", "").Replace("\r", "").Replace("\n", "").Replace("<br>", " ").Trim();
                                                     Status = item.QuerySelector("td:nth-child(4)")?.TextContent;
                                                     TimeST = item.QuerySelector("td:nth-child(5)")?.TextContent;
                                                 }
                                                 else
                                                 {
                                                     No = item.QuerySelector("td:nth-child(1)").TextContent;
                                                     //スペースの取得状態が変わった
                                                     No = No.Replace("-", "").Replace(" ", "").Trim();
                                                     Name = "";
                                                     Status = item.QuerySelector("td:nth-child(2)")?.TextContent;
                                                     TimeST = "";
                                                 }

                                                 return new { No, Name, Status, TimeST };
                                             });

                        resultdata.ToList().ForEach((item) =>
                        {
                            // The counter goes up for every parsed row, including rows later
                            // skipped, so the label tracks rows read rather than cells filled.
                            label1.Label = (++m).ToString() + " / " + SelShipNoList.Count.ToString();

                            // Rows whose first cell is blank after trimming are counted but not
                            // written anywhere.
                            if (item.No.Trim() == "") return;

                            // Matching is exact string equality with the cell text, and every
                            // selected cell holding that number gets the result.
                            var addressArea = SelShipNoList.Where(ca => ca.No == item.No).Select(ca => new { ca.Address });
                            addressArea.ToList().ForEach(target =>
                            {
                                var rngAddress = wsht.Range[target.Address];

                                // With no column configured, the target depends on the cell to the
                                // left (none for the first column): if it is empty the result goes
                                // one column right, otherwise new columns are made right of the number.
                                if (string.IsNullOrWhiteSpace(Settings1.Default.chkkeisrowcolumn))
                                {
                                    //左の列を調べる場合
                                    var cValue = rngAddress.Column > 1 ? wsht.Cells[rngAddress.Row, rngAddress.Column - 1].Value : null;

                                    if (cValue == null)
                                    {
                                        //ない場合
                                        var cclmno = rngAddress.Column + 1;
                                        // The name goes into the cell right after the number,
                                        // overwriting whatever is there.
                                        var ccelltargert = wsht.Cells[rngAddress.Row, cclmno];

                                        ccelltargert.Value2 = item.Name;
                                    }
                                    else
                                    {
                                        //ある場合
                                        //新しく列を挿入して「配達完了」を入れる
                                        var cclmno = rngAddress.Column + 1;
                                        var ccelltargert = wsht.Cells[rngAddress.Row, cclmno];
                                        // Two columns, for the date and the status, are inserted right
                                        // of the number only while that cell is taken, so the numbers
                                        // keep their addresses and nothing is written over.
                                        if (ccelltargert.Value2 != null) ccelltargert.Resize[1, 2].EntireColumn.Insert();

                                        // After any insert this cell is the first of the new empty
                                        // columns, so the name does not overwrite old data.
                                        wsht.Cells[rngAddress.Row, cclmno].Value2 = item.Name;
                                    }
                                }
                                else
                                {
                                    //列に記載されている位置に書く
                                    chkkeisrowcolumn = Settings1.Default.chkkeisrowcolumn;
                                    // Settings may hold full-width letters; after conversion the
                                    // text is used as the Cells column argument, such as "C".
                                    var cclmno = ToHankakuCharacter(chkkeisrowcolumn);
                                    wsht.Cells[rngAddress.Row, cclmno].Value = item.Name;
                                }

                                // The status column comes from the settings when one is set;
                                // otherwise it depends on the cell right of the number.
                                if (string.IsNullOrWhiteSpace(Settings1.Default.chkjyukyunichiji))
                                {
                                    // With no name column set, the name step above has already
                                    // written Column+1, so this reads that new value.
                                    var cValue = wsht.Cells[rngAddress.Row, rngAddress.Column + 1].Value;

                                    // Text containing "202", or text that parses as a date, keeps
                                    // that cell and sends the status one column further right;
                                    // anything else is overwritten with the status.
                                    if (Convert.ToString((object)cValue).IndexOf("202") > -1 || System.DateTime.TryParse(Convert.ToString((object)cValue), out DateTime _))
                                    {
                                        wsht.Cells[rngAddress.Row, rngAddress.Column + 2].Value = item.Status;
                                    }
                                    else
                                    {
                                        wsht.Cells[rngAddress.Row, rngAddress.Column + 1].Value = item.Status;
                                    }
                                }
                                else
                                {
                                    //列に記載されている位置に書く
                                    chkjyukyunichiji = Settings1.Default.chkjyukyunichiji;
                                    var cclmno = ToHankakuCharacter(chkjyukyunichiji);
                                    // A configured status column is written directly, regardless
                                    // of what the cell held.
                                    wsht.Cells[rngAddress.Row, cclmno].Value = item.Status;
                                }

                                bool chkIchi;
                                // Each of the three settings flags turns on its own XML update,
                                // and they run in the same order for every matched cell.
                                chkIchi = Settings1.Default.rowchk01;

                                if (chkIchi == true)
                                {
                                    try
                                    {
                                        // Any failure in this block, such as FindScrapinngNode
                                        // returning null or the tag not existing, is swallowed so
                                        // the sheet writes go on.
                                        XmlNode xe = FindScrapinngNode(item.No);

                                        var chkIchitag = Settings1.Default.rowchk01tag;
                                        // The element named by the rowchk01tag setting, under the
                                        // node found for this number, receives the name.
                                        xe.SelectSingleNode(chkIchitag).InnerText = item.Name;

                                        if (string.IsNullOrWhiteSpace(chkjyukyunichip))
                                        {
                                            xe.SelectSingleNode("配達日").InnerText = item.Status;
                                        }
                                        else
                                        {
                                            chkjyukyunichiptag = Settings1.Default.rowchk01coun;
                                            xe.SelectSingleNode(chkjyukyunichiptag).InnerText = item.Status;
                                        }
                                    }
                                    catch { }

                                }

                                // Same steps as the first update but with the rowchk02 settings;
                                // the node is looked up again by number.
                                chkIchi = Settings1.Default.rowchk02;

                                if (chkIchi == true)
                                {

                                    try
                                    {
                                        XmlNode xe = FindScrapinngNode(item.No);
                                        var chkIchitag = Settings1.Default.rowchk02tag;
                                        xe.SelectSingleNode(chkIchitag).InnerText = item.Name;
                                        if (string.IsNullOrWhiteSpace(chkjyukyunichip))
                                        {
                                            xe.SelectSingleNode("配達日").InnerText = item.Status;
                                        }
                                        else
                                        {
                                            chkjyukyunichiptag = Settings1.Default.rowchk02coun;
                                            xe.SelectSingleNode(chkjyukyunichiptag).InnerText = item.Status;
                                        }
                                    }
                                    catch { }
                                }

                                // The third update uses the rowchk03 settings in the same way.
                                chkIchi = Settings1.Default.rowchk03;

                                if (chkIchi == true)
                                {
                                    try
                                    {
                                        XmlNode xe = FindScrapinngNode(item.No);
                                        var chkIchitag = Settings1.Default.rowchk03tag;
                                        xe.SelectSingleNode(chkIchitag).InnerText = item.Name;
                                        if (string.IsNullOrWhiteSpace(chkjyukyunichip))
                                        {
                                            xe.SelectSingleNode("配達日").InnerText = item.Status;
                                        }
                                        else
                                        {
                                            chkjyukyunichiptag = Settings1.Default.rowchk03coun;
                                            xe.SelectSingleNode(chkjyukyunichiptag).InnerText = item.Status;
                                        }
                                    }
                                    catch { }
                                }

                            });
                        });


                        // References to this batch's request and parsed page are cleared before
                        // the next batch starts.
                        requestSearch = null;

                        response = null;
                        html = null;
                        parser = null;
                        document = null;
                        tableElementCollection = null;
                        resultdata = null;
                    }

                    // The loop finished without an exception, so input is turned back on before
                    // the closing messages.
                    Globals.ThisAddIn.Application.Interactive = true;

                    // m is the number of result rows parsed, not the number of cells written.
                    this.label1.Label = m.ToString() + " / " + SelShipNoList.Count.ToString() + " 完了";

                    // Setting StatusBar to false hands the status bar text back to Excel before
                    // its visibility is restored.
                    Globals.ThisAddIn.Application.StatusBar = false;
                    Globals.ThisAddIn.Application.DisplayStatusBar = statusBarVisible;

                    // Dates are compared as yyyyMMdd text, so the count adds up within one day and
                    // restarts with the first run on a new day.
                    if (Settings1.Default.checkdate.ToString("yyyyMMdd") == DateTime.Now.ToString("yyyyMMdd"))
                    {
                        // The whole selection count is added, including repeats that were not
                        // sent.
                        Settings1.Default.checkcount += SelShipNoList.Count;
                    }
                    else
                    {
                        Settings1.Default.checkcount = SelShipNoList.Count;
                    }

                    Settings1.Default.checkdate = DateTime.Now;

                    // Saves the new count and date to the user's settings so they persist between
                    // sessions.
                    Settings1.Default.Save();

                    var appBook = Globals.ThisAddIn.Application.ActiveWorkbook;
                    var fullPath = appBook.FullName;

                    // The log entry pairs the final progress label with the workbook's full path.
                    this.c.setLog("yupack:" + label1.Label, fullPath);

                    MessageBox.Show("完了しました！",
                            "確認",
                            MessageBoxButtons.OK);
                }

            }
            catch
            {
                // The finally block does the same; turning input on here first lets the user work
                // with Excel while the error box is open.
                Globals.ThisAddIn.Application.Interactive = true;

                MessageBox.Show("処理中にエラーが発生しました。\r\n\r\n" +
                    "※ネットワーク接続を確認いただくか、\r\n" +
                    "　しばらくたってから再度お試しください。",
                     "エラー",
                     MessageBoxButtons.OK);

                // The label shows an error instead of a count, so a partial run is not shown as
                // complete.
                this.label1.Label = "エラー";
            }
            finally
            {
                // Runs on every exit, including the early returns before input was turned off.
                Globals.ThisAddIn.Application.Interactive = true;
            }
        }

        /// <summary>
        /// Looks through every Scrapinng element under NewDataSet and returns the first whose
        /// slipno child equals the given number; null when none matches.
        /// </summary>
        private XmlNode FindScrapinngNode(string slipno)
        {
            // Both sides drop spaces and hyphens, so "1234-5678" and "1234 5678" find the same
            // node; a null number is searched as empty text.
            var key = (slipno ?? "").Replace(" ", "").Replace("-", "");
            return xmlDocument.SelectNodes("/NewDataSet/Scrapinng").Cast<XmlNode>()
                .FirstOrDefault(x => (x.SelectSingleNode("slipno")?.InnerText ?? "").Replace(" ", "").Replace("-", "") == key);
        }

        // 全角英数字を半角にする（設定の列名用）
        private static string ToHankakuCharacter(string text)
        {
            // Full-width digits and Latin letters sit 0xFEE0 above their ASCII forms, so
            // subtracting it maps 'Ｃ' (U+FF23) to 'C' (U+0043) and '１' (U+FF11) to '1'; all other
            // characters pass through unchanged.
            return new string(text.Select(ch => (ch >= '０' && ch <= '９') || (ch >= 'Ａ' && ch <= 'Ｚ') || (ch >= 'ａ' && ch <= 'ｚ') ? (char)(ch - 0xFEE0) : ch).ToArray());
        }
    }
}
