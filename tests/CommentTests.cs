/*
 * Runs the comment-driven buttons against cell A2 and the local server. The thumbnail and summary
 * buttons read a URL from the cell comment, fetch its page and image, and write title, link,
 * colour and image text back into the comment, the hyperlink and column L. The touch UI button
 * writes two company names into row 3.
 */
using System.Drawing;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

public class CommentTests
{
    [Fact]
    public void Thumbnail_FillsTheCommentLinkColourAndL3ToL9()
    {
        Host.Fresh();
        string url = "http://127.0.0.1:" + Host.Port + "/watch?v=abc123&t=5", nl = System.Environment.NewLine;
        using (var host = new Host("動画|サンプル", "A2", "動画)" + url + "\nサンプル動画"))
        {
            host.Click("サムネイル取得");
            var cell = ((Excel.Worksheet)host.App.ActiveSheet).Data[(2, 1)];
            string png = (string)host["L5"];
            Assert.StartsWith("iVBORw0KGgo", png);
            // The page title gains the v parameter, and the image is stored as base64 PNG text,
            // which is why it starts with iVBORw0KGgo.
            Assert.Equal("動画)" + url + nl + "サンプル動画 abc123" + nl + nl + png + nl, cell.Comment.Text());
            Assert.Equal("サンプル動画 -> " + url, cell.Link);
            Assert.Equal(ColorTranslator.ToOle(Color.Pink), cell.Color);
            Assert.Equal(new object[] { "サンプル動画 abc123", url, "抜粋", null }, new[] { host["L3"], host["L4"], host["L6"], host["L7"] });
            Assert.Contains("GET /vi/abc123/maxresdefault.jpg", Host.Requests());
        }
        // A comment without the 動画) prefix should stop the command with exactly one failure
        // dialog.
        using (var host = new Host("動画|サンプル", "A2", "メモ\nサンプル"))
        {
            host.Click("サムネイル取得");
            Assert.Equal("抽出に失敗しました。\rセル選択をご確認ください", Assert.Single(host.Dialogs));
        }
    }

    [Fact]
    public void Summary_FillsTheCommentLinkL3ToL9AndS3()
    {
        Host.Fresh();
        string url = "http://127.0.0.1:" + Host.Port + "/summary?id=s01";
        using (var host = new Host("要約|サンプル", "A2", "要約)" + url + "\nサンプル"))
        {
            host.Click("要約画像取得");
            var cell = ((Excel.Worksheet)host.App.ActiveSheet).Data[(2, 1)];
            Assert.Equal("サンプル要約 -> " + url, cell.Link);
            Assert.NotNull(cell.Color);
            Assert.Equal(new object[] { "img>サンプル要約", url, "抜粋", "一括取得可能" }, new[] { host["L3"], host["L4"], host["L6"], host["S3"] });
            Assert.StartsWith("iVBORw0KGgo", (string)host["L5"]);
            Assert.Contains("GET /summaries/s01.png", Host.Requests());
        }
    }

    [Fact]
    public void TouchUI_WritesTheCompaniesIntoTheActiveSheet()
    {
        Host.Fresh();
        using (var host = new Host("品名,数|りんご,1", "A2"))
        {
            host.Click("タッチUI設定");
            Assert.Equal(new object[] { "サンプル社", "見本商会" }, new[] { host["A3"], host["B3"] });
        }
    }
}
