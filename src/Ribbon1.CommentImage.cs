using AngleSharp;
using AngleSharp.Dom;
using AngleSharp.Io;
using Microsoft.Office.Tools.Ribbon;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using static System.Net.WebRequestMethods;
using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelAddInIkkatsu
{
    public partial class Ribbon1
    {
        /// <summary>
        /// Appended as the last line of the rebuilt comment in CommentImageButton_Click; if null,
        /// concatenation treats it as empty.
        /// </summary>
        public string Descript { get; set; }
        private void CommentImageButton_Click(object sender, RibbonControlEventArgs e)
        {
            // Any failure, such as a cell with no comment, a comment with fewer than two lines or
            // a first line without ')', lands in the catch and shows a message box.
            try
            {
                // 選択セル情報取得
                var activeCell = Globals.ThisAddIn.Application.ActiveCell;
                // コメント文と取得URL
                var commentText = activeCell.Comment.Text();

                string[] coment_head = commentText.Split(new char[] { '\n' });
                string[] url = coment_head[0].Split(new char[] { ')' });
                // タイトル　取得タイミングの都合上、まとめて取得してからを前に移動
                var title = coment_head[1];
                // サムネ画像取得済みであれば取得しない

                if (coment_head.Length > 3)
                {
                    // 2行目以降サムネイルは削除して取得し直す
                    coment_head[3] = "";
                }
                else
                {

                    using (HttpClient hc = new HttpClient())
                    {
                        // 非同期メソッド→同期メソッドへ
                        var pageTitle = new AngleSharp.Html.Parser.HtmlParser().ParseDocument(hc.GetAsync(url[1]).Result.Content.ReadAsStringAsync().Result).Title;
                        // 余計な要素からタイトル情報を除去する
                        pageTitle = pageTitle.Replace(" - YouTube", "");
                        coment_head[1] = pageTitle;

                        // サムネ用処理スタート
                        // URLから動画IDを抜き出す
                        var queryParts = url[1].Split(new char[] { '&' });
                        var thumbnailUrl = Settings1.Default.ThumbnailUrl + queryParts[0].Substring(queryParts[0].IndexOf("v=") + 2) + "/maxresdefault.jpg";
                        // サムネをセル内に挿入する
                        var thumbnail = Image.FromStream(new WebClient().OpenRead(thumbnailUrl));
                        Clipboard.SetImage(thumbnail);
                        // サムネイル挿入（クリップボードの画像は文字にならないので、画像をBase64にする）
                        var base64 = Convert.ToBase64String((byte[])new ImageConverter().ConvertTo(thumbnail, typeof(byte[])));
                        Array.Resize(ref coment_head, 4);
                        coment_head[3] = base64;
                        Clipboard.Clear();
                    }
                }



                // コメント文書き換え
                string descriptoin;
                // A null Descript passes this test too, and is then appended as empty text.
                if (Descript!="")
                {
                    descriptoin = Descript;
                }
                else
                {
                    descriptoin = "";
                }

                // The comment always has at least four joined lines, with Descript placed after
                // them.
                var comment = String.Join(Environment.NewLine, coment_head) + Environment.NewLine + descriptoin;
                //コメント削除
                activeCell.Comment.Delete();
                // コメントあてるセル指定してください
                var txtOut = activeCell.AddComment(comment);
                // AutoSize lets the comment box grow to fit the long Base64 line.
                txtOut.Shape.TextFrame.AutoSize = true;
                
                // ハイパーリンク挿入
                string[] uri_cell = url[1].Split(new char[] { '?' });
                // Only the parts before and after the first '?' are kept. A URL without '?' throws
                // here and reaches the catch.
                var adr = uri_cell[0] + "?" + uri_cell[1];
                // Adrを行き先に、g1セルの内容を表示文字列にしてハイパーリンクを挿入する

                activeCell.Hyperlinks.Add(activeCell, adr, System.Reflection.Missing.Value, System.Reflection.Missing.Value, title);

            
                var descript = new string[] { "抜粋", "", "", "" };
                for (var  i=0; i< descript.Length; i++)
                {
                    if(coment_head.Length > 6 + i)
                    {
                        descript[i] = coment_head[6 + i];
                    }
                    
                }

                var ikkatsu = new string[] { coment_head[1], adr, coment_head[3], descript[0], descript[1], descript[2], descript[3] };
                var rng = activeCell.Application.get_Range("L3");
                // A multi-cell get_Value returns a 1-based object[,], hence i + 1 below.
                var array = (object[,])rng.get_Resize(ikkatsu.Length, 1).get_Value(System.Reflection.Missing.Value);
                for (var i = 0; i < ikkatsu.Length; i++)
                {
                    array[i + 1, 1] = ikkatsu[i];
                }
                rng.get_Resize(ikkatsu.Length, 1).set_Value(System.Reflection.Missing.Value, array);

                if (title != "")
                {
                    activeCell.Interior.Color = ColorTranslator.ToOle(System.Drawing.Color.Pink); // 指定色
                }

            }
            catch
            {
                MessageBox.Show("抽出に失敗しました。\rセル選択をご確認ください");
            }

        }

        /// <summary>
        /// Colours the cell first, so it stays recoloured even if a later step returns or throws.
        /// Errors only go to debug output.
        /// </summary>
        private void SummaryImageButton_Click(object sender, RibbonControlEventArgs e)
        {

        try
{
    // 選択セル情報取得
    var activeCell = Globals.ThisAddIn.Application.ActiveCell;

            var work_list_colors = new List<Color> { Color.LightPink, Color.LightGreen, Color.LightYellow
        , Color.LightBlue, Color.OrangeRed, Color.NavajoWhite, Color.Orange, Color.MediumPurple, Color.LightGoldenrodYellow, Color.PaleVioletRed };
            Random random = new Random();
            // Picks one of the ten colours at random; the same Random instance is reused for S3.
            int index = random.Next(work_list_colors.Count);
            activeCell.Interior.Color = ColorTranslator.ToOle(work_list_colors[index]);


    // コメント文と取得URL
    var commentText = activeCell.Comment.Text();

    string[] coment_head = commentText.Split(new char[] { '\n' });
    string[] url = coment_head[0].Split(new char[] { ')' });
    // getAsync  >  getAsync() -> GetAwaiter() -> GetResult()
    var client = new HttpClient();
    // Only the second line of the page source, html_source[1], is parsed below.
    var html_source = client.GetAsync(url[1]).Result.Content.ReadAsStringAsync().Result.Split(new char[] { '\n' });
    // 画像URLの接頭辞
    var images_url_head = Settings1.Default.SummaryImageUrl;
    // ページ内の要素切り取り
    var 要素 = html_source[1].Split(new char[] { '?' });
    // Takes the text after the first '?' of that line and splits it into '&' pieces.
    var 要素1 = 要素[1].Split(new char[] { '&' });
    // 要素2[1], the value after '=' in the second '&' piece, names the image.
    var 要素2 = 要素1[1].Split(new char[] { '=' });
    // 要素3[2], the third space-separated token of the third '&' piece, is written to L3 and is the
    // source of the title.
    var 要素3 = 要素1[2].Split(new char[] { ' ' });
    var 要素4 = 要素3[2].Split(new char[] { ' ' });
    var 要素5 = 要素4[0].Split(new char[] { ';', '&' });
    // 要素6[1] is the text after the first '>' and before any ';' or '&'; for "x>Name;y" it is
    // "Name".
    var 要素6 = 要素5[0].Split(new char[] { '>' });
    var 画像URL = images_url_head + 要素2[1] + ".png";
    // C#公式 画像をファイルやURL等から取得
            WebRequest request = WebRequest.Create(画像URL);
            HttpWebResponse myHttpWebResponse;
            // A successful response breaks out. A WebException returns from the handler, leaving
            // the comment and L3:L9 untouched.
            while (true)
            {
                try
                {
                    myHttpWebResponse = (HttpWebResponse)request.GetResponse();
                    break;
                }
                catch(WebException)
                {
                    return;
                }
            }
            
            WebResponse response = myHttpWebResponse;
    Stream dataStream = response.GetResponseStream();
    Image image = Image.FromStream(dataStream);

    // クリップボードに挿入
    Clipboard.SetImage(image);
    // Always computed. The comment gets it only when it had at most three lines, but L5 always
    // receives it.
    var base64 = Convert.ToBase64String((byte[])new ImageConverter().ConvertTo(image, typeof(byte[])));

    // サムネ用処理スタート
    if (coment_head.Length <= 3)
    {
        // サムネイル挿入
        Array.Resize(ref coment_head, 4);
        coment_head[3] = base64;
    }
    else
    {
        // 2行目以降サムネイルは削除して取得し直す
        coment_head[3] = "";
    }
    Clipboard.Clear();

    // コメント文書き換え
    var descriptoin = "";
    // No Descript is used here, so the comment ends with an empty line.
    var comment = String.Join(Environment.NewLine, coment_head) + Environment.NewLine + descriptoin;
    activeCell.Comment.Delete();
    // コメントあてるセル指定してください
    var txtOut = activeCell.AddComment(comment);
    txtOut.Shape.TextFrame.AutoSize = true;

    // ハイパーリンク挿入
    string[] uri_cell = url[1].Split(new char[] { '?' });
    var adr = uri_cell[0] + "?" + uri_cell[1];
    var title = 要素6[1];
    // Adrを行き先に、g1セルの内容を表示文字列にしてハイパーリンクを挿入する

    activeCell.Hyperlinks.Add(activeCell, adr, System.Reflection.Missing.Value, System.Reflection.Missing.Value, title);

    var descript = new string[] { "抜粋", "", "", "" };
    for (var i = 0; i < descript.Length; i++)
    {
        if (coment_head.Length > 6 + i)
        {
            descript[i] = coment_head[6 + i];
        }

    }

    // The first value is the raw token 要素3[2], not the extracted title.
    var ikkatsu = new string[] { 要素3[2], adr, base64, descript[0], descript[1], descript[2], descript[3] };
    var rng = activeCell.Application.get_Range("L3");
    var array = (object[,])rng.get_Resize(ikkatsu.Length, 1).get_Value(System.Reflection.Missing.Value);

    for (var i = 0; i < ikkatsu.Length; i++)
    {
        array[i + 1, 1] = ikkatsu[i];
    }
    rng.get_Resize(ikkatsu.Length, 1).set_Value(System.Reflection.Missing.Value, array);

    //プロパティ
    Globals.ThisAddIn.Application.get_Range("S3").set_Value(System.Reflection.Missing.Value, "一括取得可能");
    // S3 is marked with fixed text and its own random colour, which may equal the active cell's.
    int index2 = random.Next(work_list_colors.Count);
    Globals.ThisAddIn.Application.get_Range("S3").Interior.Color = ColorTranslator.ToOle(work_list_colors[index2]);
    }
    catch(Exception ex)
    {
        Debug.WriteLine(ex.StackTrace);
    }
    }

        // セルの全角数字を半角へ変換し、11文字のIDとセル番地を取り出す
        internal static IEnumerable<object> GetCellIds(Excel.Range range)
        {
            // Select is deferred, so the cells are read only when the result is enumerated.
            return range.Cells.Cast<Excel.Range>().Select(cell =>
            {
                // With the arguments omitted, Excel returns an absolute A1 address such as "$B$2".
                string address = cell.get_Address(Type.Missing, Type.Missing, Excel.XlReferenceStyle.xlA1, Type.Missing, Type.Missing);
                var value = cell.Columns[1].Value2;
                //全角を半角へ変換対象は「0123456789」
                var id = value?.ToString().Replace("０", "0").Replace("１", "1").Replace("２", "2").Replace("３", "3").Replace("４", "4").Replace("５", "5").Replace("６", "6").Replace("７", "7").Replace("８", "8").Replace("９", "9") ?? "";
                // All non-digits, including full-width letters, are removed before the length
                // check.
                id = Regex.Replace(id, "[^0-9]", "");
                id = id.Trim();
                // Twelve digits such as "123456789012" are cut to "12345678901", while ten digits
                // give "".
                if (id.Length > 11)
                {
                    id = id.Substring(0, 11);
                }
                else if (id.Length < 11)
                {
                    //１１文字以外 条件と一致しない場合空白にする
                    id = "";
                }
                // Anonymous objects carry Id and Address, typed only as object by the return type.
                return new { Id = id, Address = address };
            });
        }
    }
    }
