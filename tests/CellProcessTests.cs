/*
 * Checks the tracking commands end to end, and Ribbon1's parsing helpers on their own. A carrier
 * test resets the profile with Host.Fresh and opens a sheet built from the text split at |. It
 * clicks the carrier's button so the add-in queries the local sites server, then reads back the
 * cells, dialogs, label, check count and last log line. The parser tests give AngleSharp elements
 * of hand-written HTML straight to the helpers.
 */
using System;
using System.Linq;
using AngleSharp.Dom;
using AngleSharp.Html.Parser;
using ExcelAddInIkkatsu;
using Xunit;

public class CellProcessTests
{
    private const string NotFound = "お問い合わせ番号が見つかりません。";

    /// <summary>
    /// Every case has a known number in B2, nothing in B3, full-width digits in B4 and a number
    /// with no history in B5. C3 must stay null and the count must be 3, so blank cells are skipped
    /// while full-width digits are still looked up.
    /// </summary>
    [Theory]
    [InlineData("佐川急便", "sagawa", "400011112222|B,|C,４０００３３３３４４４４|D,400099999999", "配達完了", "配達完了 横浜営業所", "輸送中", "輸送中 名古屋営業所", NotFound, " ")]
    [InlineData("福山通運", "fukuyama", "12345678901|B,|C,２３４５６７８９０１２|D,34567890123", "2026/12/10 12:00 配達完了", "東京支店", "{0} 輸送中", "広島支店", " " + NotFound, null)]
    [InlineData("西濃運輸", "seino", "11223344556|B,|C,６６５５４４３３２２１|D,99887766554", "12/11", "配達完了", "12/10", "輸送中 ※発送日を表示しています", null, NotFound)]
    [InlineData("アスクルロジスト", "askul", "112233445566|B,|C,６６５５４４３３２２１１|D,999999999999", "12/10", "配達完了", "12/11", "出荷 ※発送日を表示しています", null, NotFound)]
    public void Carrier_WritesResultsBesideEachNumber(string carrier, string tag, string rows, string c2, string d2, string c4, string d4, string c5, string d5)
    {
        Host.Fresh();
        using (var host = new Host("品名,送り状番号|A," + rows, "B2:B5"))
        {
            host.Click(carrier);
            var lastYear = new DateTime(2026, 12, 31, 23, 59, 0);
            // Only the Fukuyama case has a {0}; it becomes 12/31 23:59 of the latest year not
            // after now, so a run in June 2026 expects "2025/12/31 23:59 輸送中".
            c4 = string.Format(c4, (lastYear > DateTime.Now ? lastYear.AddYears(-1) : lastYear).ToString("yyyy/MM/dd HH:mm"));
            Assert.Equal(new object[] { c2, d2, null, c4, d4, c5, d5 }, new[] { host["C2"], host["D2"], host["C3"], host["C4"], host["D4"], host["C5"], host["D5"] });
            Assert.Equal(carrier + "で、3件の追跡を始めます。よろしいですか？\r\n\r\n※編集中データは保存をおすすめします。", host.Dialogs[1]);
            Assert.Equal("完了しました", host.Label("label1"));
            Assert.Equal(3, Settings1.Default.checkcount);
            Assert.Contains(tag + ":3 完了", Host.LastLog());
        }
    }

    [Fact]
    public void Carrier_LeavesTheSheetAloneWithoutADataRow()
    {
        Host.Fresh();
        using (var host = new Host("品名,送り状番号", "B1:B3"))
        {
            host.Click("佐川急便");
            Assert.Empty(host.Dialogs);
            Assert.Null(host["C1"]);
            // Fresh cleared the server log, so an empty string shows that no request was sent.
            Assert.Equal("", Host.Requests());
        }
    }

    [Fact]
    public void CellReaders_KeepTwelveElevenOrThirteenCharacterCodes()
    {
        // A1 should lose its hyphens and keep its first 12 digits, A2's full-width digits should
        // become 11 ASCII digits, and A3's 14 characters should be cut to 13. A4 (6 characters)
        // and A6 (10 digits) should give an empty code.
        using (var host = new Host("1234-5678-9012-34|１２３４５６７８９０１|AB1234CD5678EF|12AB34|ＮＯ：１２３４５６７８９０１２|1234567890", "A1:A6"))
        {
            var sheet = (Microsoft.Office.Interop.Excel.Worksheet)host.App.ActiveSheet;
            var reader = new Ribbon1.CellCodeReader();
            Assert.Equal(Tuple.Create<object, string>("123456789012", "$A$1"), reader.ReadCode(sheet.Range["A1"]));
            Assert.Equal("12345678901", reader.ReadCode(sheet.Range["A2"]).Item1);
            Assert.Equal("AB1234CD5678E", reader.ReadCode(sheet.Range["A3"]).Item1);
            Assert.Equal("", reader.ReadCode(sheet.Range["A4"]).Item1);
            // GetCellIds is expected to read "ＮＯ：" and 12 full-width digits as the 11 digits
            // 12345678901, unlike ReadCode on A1.
            dynamic id = Ribbon1.GetCellIds(sheet.Range["A5"]).Single();
            Assert.Equal("12345678901", (string)id.Id);
            Assert.Equal("$A$5", (string)id.Address);
            Assert.Equal("", (string)((dynamic)Ribbon1.GetCellIds(sheet.Range["A6"]).Single()).Id);
        }
    }

    [Fact]
    public void TrackingRow_FallsBackToTheShippedDateWithANote()
    {
        var rows = Elements("<table><tr><td>1122-3344-556</td><td>12/09</td><td></td><td>輸送中</td><td>詳細</td></tr>"
            + "<tr><td>66554433221</td><td>12/09</td><td>12/11</td><td>配達完了</td><td>持戻り</td></tr></table>", "tr");
        // Hyphens leave the number, and an empty delivery cell falls back to the shipped date plus
        // the note. The detail text 持戻り is appended to the status, while 詳細 is not.
        var shipped = Ribbon1.ParseTrackingRow(rows[0]);
        Assert.Equal(("11223344556", "12/09", "輸送中 ※発送日を表示しています"), (shipped.No, shipped.Date, shipped.Status));
        var delivered = Ribbon1.ParseTrackingRow(rows[1]);
        Assert.Equal(("12/11", "配達完了持戻り"), (delivered.Date, delivered.Status));
    }

    [Fact]
    public void TrackingTable_TakesTheLatestStatusWithText()
    {
        var table = Elements("<table><tr><th>お問い合せ送り状：4000-1111-2222</th></tr><tr><th>お届け状況：配達完了</th></tr>"
            + "<tr><td>1</td><td>東京</td><td>集荷</td></tr><tr><td>2</td><td>横浜</td><td>配達完了</td></tr><tr><td>3</td><td>備考</td><td> </td></tr></table>", "table")[0];
        // The third value is the newest status that is not blank, but the fourth is the place in
        // the last row, even though that row's status is blank.
        Assert.Equal(("400011112222", "配達完了", "配達完了", "備考"), Ribbon1.ParseTrackingTable(table));
    }

    private static IHtmlCollection<IElement> Elements(string html, string selector) => new HtmlParser().ParseDocument(html).QuerySelectorAll(selector);
}
