/*
 * Looks up shipment numbers from the selected cells on a carrier's tracking web page and writes
 * each result into the two cells to the right of that number. setCellProcess maps the key to a URL
 * and a query parameter, collects codes through Ribbon1's helpers, and gets the state from
 * CheckLicense, which may call the license server. It then confirms with message boxes, queries in
 * batches of 10 and parses each HTML reply with AngleSharp. Settings1's checkdate and checkcount
 * hold the day's usage: CheckLicense reads them, and setCellProcess raises them only after every
 * batch has succeeded.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Windows.Forms;
using AngleSharp.Html.Parser;
using Microsoft.Office.Interop.Excel;

namespace ExcelAddInIkkatsu
{
    public class Class1
    {
        /// <summary>
        /// One client serves every license and tracking request of all instances.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();

        // 使用履歴（ユーザーのアプリケーションデータフォルダーのログに1行追記）
        public void setLog(string tag, string book)
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ExcelAddInIkkatsu");
            Directory.CreateDirectory(dir);
            // Each call adds one tab-separated line with the local time, the tag and the book
            // name; the file is created on first use.
            File.AppendAllText(Path.Combine(dir, "log.txt"), DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + "\t" + tag + "\t" + book + Environment.NewLine);
        }

        // 無料版 / 無料版上限 / 無料版期限切れ / 無料版上限期限切れ / PRO版
        public string CheckLicense()
        {
            // The saved count applies only when checkdate falls on today's date, compared as
            // yyyyMMdd text; a count of 20 saved yesterday gives 0 today.
            int count = Settings1.Default.checkdate.ToString("yyyyMMdd") == DateTime.Now.ToString("yyyyMMdd") ? Settings1.Default.checkcount : 0;
            // 15 or more uses today marks the limit: 15 gives the suffix and 14 does not.
            string limit = count >= 15 ? "上限" : "";
            // Without a key the state is free, and the server is not called.
            if (Settings1.Default.licensekey == "") return "無料版" + limit;
            try
            {
                var query = new FormUrlEncodedContent(new Dictionary<string, string> { { "mail", Settings1.Default.mail }, { "key", Settings1.Default.licensekey } });
                // This blocks until the server answers; an HTTP error status or a network failure
                // throws, and the empty catch turns it into the expired state.
                string answer = client.GetStringAsync(Settings1.Default.LicenseUrl + "?" + query.ReadAsStringAsync().Result).Result;
                // Only a body of exactly OK, apart from surrounding whitespace, gives the PRO
                // state, which never carries the limit suffix.
                if (answer.Trim() == "OK") return "PRO版";
            }
            catch { }
            // Any other reply lands here; with 15 uses today the text holds the free, limit and
            // expired parts together.
            return "無料版" + limit + "期限切れ";
        }

        public string CheckLicenseLabel()
        {
            return CheckLicense();
        }

        // 佐川・福山・西濃・アスクルの一括追跡：選択セルの送り状NOを10件ずつ問い合わせ、右隣の2セルに結果を書く
        public void setCellProcess(Worksheet ws, Range selection, string key, List<string> nameVals, List<string> dateVals)
        {
            string name, tag, url, param;
            // An unknown key returns before the try, so no message is shown and the finally block
            // does not run.
            switch (key)
            {
                case "Eid": name = "佐川急便"; tag = "sagawa"; url = Settings1.Default.SagawaUrl; param = "okurijoNo"; break;
                case "Fuku": name = "福山通運"; tag = "fukuyama"; url = Settings1.Default.FukuyamaUrl; param = "tracking_no"; break;
                case "Seino": name = "西濃運輸"; tag = "seino"; url = Settings1.Default.SeinoUrl; param = "GNPNO"; break;
                case "Askul": name = "アスクルロジスト"; tag = "askul"; url = Settings1.Default.AskulUrl; param = "toiNo"; break;
                default: return;
            }
            try
            {
                // 送り状NOとセル番地（見出しなど番号にならないセルは除く）
                var codes = selection.Cells.Cast<Range>().Where(Ribbon1.HasValue).SelectMany(cell => key == "Fuku"
                        ? Ribbon1.GetCellIds(cell).Select(id => Tuple.Create((string)((dynamic)id).Id, (string)((dynamic)id).Address))
                        : new[] { new Ribbon1.CellCodeReader().ReadCode(cell) }.Select(code => Tuple.Create((string)code.Item1, code.Item2)))
                    .Where(code => code.Item1 != "");

                string state = CheckLicense();
                string expired = state.EndsWith("期限切れ") ? "（ライセンスキーの有効期限が終了しました。）\r\n\r\n" : "";
                // Reaching the limit stops the run whatever the answer; Yes only opens the
                // purchase page.
                if (state.Contains("上限"))
                {
                    DialogResult res = MessageBox.Show("1日、15件の追跡上限に達しました。\r\n\r\n" + (expired == "" ? "※" : expired) + "件数無制限のPRO版ライセンスを入手しますか？", "確認", MessageBoxButtons.YesNo);
                    if (res == DialogResult.Yes)
                    {
                        Ribbon1.OpenPage("https://license-shop.example/pro/?ref=limit15");
                    }
                    return;
                }
                // This also covers the expired states. Take keeps the first 15 codes in selection
                // order, whatever today's count is: with 14 already used, 15 more can run and the
                // count becomes 29.
                if (state.StartsWith("無料版"))
                {
                    codes = codes.Take(15);  // 無料版は最大15件
                    MessageBox.Show("無料版としてチェックします。\r\n\r\n" + expired + "※チェック上限：1日15件", "確認", MessageBoxButtons.OK);
                }
                // The deferred query runs here and reads the cells; for Fuku one cell may give
                // several codes.
                var list = codes.ToList();
                if (list.Count == 0)
                {
                    MessageBox.Show("対象の送り状NOが記載されたセルを選択してから\r\nアドインのボタンをクリックしてください。", "確認", MessageBoxButtons.OK);
                    return;
                }
                // Above 100 codes, the prompt warns that Excel stays locked until the run is done.
                string locked = list.Count > 100 ? "（チェックが完了するまでExcelの画面は操作できなくなります）\r\n\r\n" : "";
                if (MessageBox.Show(name + "で、" + list.Count + "件の追跡を始めます。よろしいですか？\r\n\r\n" + locked + "※編集中データは保存をおすすめします。", "確認", MessageBoxButtons.YesNo) != DialogResult.Yes) return;

                // This blocks user input during the queries; the finally block sets it back.
                Globals.ThisAddIn.Application.Interactive = false;
                var parser = new HtmlParser();
                // 23 codes give k = 0, 10 and 20, with batches of 10, 10 and 3.
                for (int k = 0; k < list.Count; k += 10) // 10件ずつ回す
                {
                    var batch = list.Skip(k).Take(10).ToList();
                    // Parameter names are numbered from 1 within each batch, so three codes give
                    // param1, param2 and param3.
                    var query = new FormUrlEncodedContent(batch.Select((code, j) => new KeyValuePair<string, string>(param + (j + 1), code.Item1)));
                    // A failure here jumps to the catch: cells from earlier batches keep their
                    // results, and the count is not saved.
                    string html = client.GetStringAsync(url + "?" + query.ReadAsStringAsync().Result).Result;
                    var document = parser.ParseDocument(html);
                    if (key == "Fuku")
                    {
                        // 結果は問い合わせた順に1件ずつ並ぶ
                        var items = document.QuerySelectorAll("li").Select(item => Ribbon1.ParseListItem(item)).ToList<dynamic>();
                        // Fuku results are paired with codes by position; if fewer li items come
                        // back than codes were sent, the later codes stay unwritten.
                        for (int j = 0; j < batch.Count && j < items.Count; j++)
                        {
                            Write(ws, batch[j].Item2, items[j].Date + " " + items[j].Status, items[j].Detail);
                        }
                    }
                    else if (key == "Eid")
                    {
                        // Tables are matched to codes by number; a code with no matching table is
                        // left blank, and a code selected twice is written twice.
                        foreach (var table in document.QuerySelectorAll("table").Select(Ribbon1.ParseTrackingTable))
                        {
                            foreach (var code in batch.Where(code => code.Item1 == table.No))
                            {
                                Write(ws, code.Item2, table.DeliveryStatus, table.LatestStatus + " " + table.LastDetail);
                            }
                        }
                    }
                    else
                    {
                        // The same matching by number is done here with table rows.
                        foreach (var row in document.QuerySelectorAll("tr").Select(Ribbon1.ParseTrackingRow))
                        {
                            foreach (var code in batch.Where(code => code.Item1 == row.No))
                            {
                                Write(ws, code.Item2, row.Date, row.Status);
                            }
                        }
                    }
                }

                // Every queried code counts, found or not: 10 saved today plus 5 now gives 15, and
                // on a new day the count restarts at 5.
                if (Settings1.Default.checkdate.ToString("yyyyMMdd") == DateTime.Now.ToString("yyyyMMdd"))
                {
                    Settings1.Default.checkcount = Settings1.Default.checkcount + list.Count;
                }
                else
                {
                    Settings1.Default.checkcount = list.Count;
                }
                Settings1.Default.checkdate = DateTime.Now;
                // Saving the user-scoped settings lets the next CheckLicense see the new count.
                Settings1.Default.Save();
                // ws.Parent is the workbook, so the line holds tag:count with the completion word
                // and the book's full path.
                setLog(tag + ":" + list.Count + " 完了", ws.Parent.FullName);
                MessageBox.Show("完了しました！", "確認", MessageBoxButtons.OK);
            }
            catch
            {
                // Any exception in the try, whether from the network, from parsing or from cells,
                // ends here with the same message.
                MessageBox.Show("処理中にエラーが発生しました。\r\n\r\n※ネットワーク接続を確認いただくか、\r\n　しばらくたってから再度お試しください。", "エラー", MessageBoxButtons.OK);
            }
            finally
            {
                // This also runs after every return inside the try, so input is re-enabled even on
                // paths that never disabled it.
                Globals.ThisAddIn.Application.Interactive = true;
            }
        }

        /// <summary>
        /// address is the code's own cell, and results go into the next two columns of that row:
        /// $B$3 fills C3 and D3, overwriting what is there.
        /// </summary>
        private static void Write(Worksheet ws, string address, object first, object second)
        {
            var cell = ws.Range[address, Type.Missing];
            cell.Offset[0, 1].Value2 = first;
            cell.Offset[0, 2].Value2 = second;
        }
    }
}
