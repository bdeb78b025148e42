/*
 * Tests the three tracking buttons end to end through Host. The sheet text gives rows split by "|"
 * and cells split by ",", starting at row 1, and the second argument is the selection. After each
 * click the tests check the cells written beside the numbers, the "done / total" label, the day's
 * checkcount, the request log and the action log. They also cover the free-tier cap, numbers held
 * as doubles, repeated numbers, several areas and whole-column selections.
 */
using System.Linq;
using ExcelAddInIkkatsu;
using Xunit;

public class TrackingTests
{
    /// <summary>
    /// Written verbatim: with a space on each side for Yamato, alone for Japan Post, and followed
    /// by a comma for Daiichi.
    /// </summary>
    private const string NotFound = "お問い合わせ番号が見つかりません。";

    [Fact]
    public void Yamato_WritesEachResultInItsOwnRow()
    {
        Host.Fresh();
        using (var host = new Host("品名,送り状番号|りんご,111122223333|みかん,|ぶどう,444455556666|なし,999988887777", "B2:B5"))
        {
            host.Click("ヤマト運輸");
            // Yamato writes one combined "date status centre" string three columns to the right of
            // the number, so B2 maps to E2; the blank B3 gets nothing.
            Assert.Equal(Host.Dated(12, 11, 14, 20).ToString("yyyy/MM/dd HH:mm") + " 配達完了 新宿センター", host["E2"]);
            Assert.Null(host["E3"]);
            Assert.Equal(Host.Dated(12, 31, 23, 59).ToString("yyyy/MM/dd HH:mm") + " 配達予定 大阪センター", host["E4"]);
            Assert.Equal(" " + NotFound + " ", host["E5"]);
            // Three non-blank numbers were checked and two were found, which gives 2 / 3 while
            // checkcount still rises by 3.
            Assert.Equal("2 / 3 完了", host.Label("label1"));
            Assert.Equal(3, Settings1.Default.checkcount);
            // The log line ends with the carrier tag and the label, then a tab and the active
            // workbook's full path.
            Assert.EndsWith("yamato:2 / 3 完了\t" + host.App.ActiveWorkbook.FullName, Host.LastLog());
        }
    }

    [Fact]
    public void Yamato_ReadsANumberCellAndADateWithItsYear()
    {
        Host.Fresh();
        using (var host = new Host("番号|x", "A2"))
        {
            // A 12-digit double must be read as the same digits, not in exponent form, for the
            // lookup to find it.
            host["A2"] = 777788889999d;
            host.Click("ヤマト運輸");
            Assert.Equal("2025/12/10 12:00 配達完了 品川センター", host["D2"]);
        }
    }

    [Fact]
    public void JapanPost_WritesDateThenStatus()
    {
        Host.Fresh();
        using (var host = new Host(",お問い合わせ番号|,123456789012|,|,987654321098|,111111111111", "B2:B5"))
        {
            host.Click("日本郵便");
            // Japan Post writes the date one column right and the status two columns right; a
            // number that isn't found gets only the text in the date column.
            Assert.Equal(new object[] { "2026/12/10 14:20", "お届け済み", "2026/12/11 09:00", "到着", NotFound }, new[] { host["C2"], host["D2"], host["C4"], host["D4"], host["C5"] });
            Assert.Null(host["C3"]);
            Assert.Equal("3 / 3 完了", host.Label("label1"));
            Assert.Equal(3, Settings1.Default.checkcount);
            Assert.Contains("yupack:3 / 3 完了", Host.LastLog());
        }
        // Number cells in the first column and in a second area.
        Host.Fresh();
        // Each area of a multi-area selection gets its own two result columns: A2 fills B2 and C2,
        // and E2 fills F2 and G2.
        using (var host = new Host("番号,,,,番号|x,,,,y", "A2,E2"))
        {
            (host["A2"], host["E2"]) = (123456789012d, 987654321098d);
            host.Click("日本郵便");
            Assert.Equal(new object[] { "2026/12/10 14:20", "お届け済み", "2026/12/11 09:00", "到着" }, new[] { host["B2"], host["C2"], host["F2"], host["G2"] });
        }
        // A number next to a number cell, with the date column set.
        Host.Fresh();
        // With the date column set to the full-width "Ｅ", the date goes to E2 while the status
        // still lands beside the number, replacing the 5 in C2.
        Settings1.Default.chkkeisrowcolumn = "Ｅ";
        using (var host = new Host(",番号,数|,123456789012,x", "B2"))
        {
            host["C2"] = 5d;
            host.Click("日本郵便");
            Assert.Equal(new object[] { "お届け済み", "2026/12/10 14:20" }, new[] { host["C2"], host["E2"] });
        }
    }

    [Fact]
    public void JapanPost_KeepsTheNumbersAndTheirNeighboursWhereTheLeftCellIsFilled()
    {
        Host.Fresh();
        using (var host = new Host("品名,番号,メモ|A,123456789012,x|B,987654321098,y", "B2:B3"))
        {
            host.Click("日本郵便");
            // When the cell left of the number holds a value, the results go into C and D and the
            // memo that was in C moves to E, so columns are added instead of overwritten.
            Assert.Equal(new object[] { "123456789012", "2026/12/10 14:20", "お届け済み", "x" }, new[] { host["B2"], host["C2"], host["D2"], host["E2"] });
            Assert.Equal(new object[] { "987654321098", "2026/12/11 09:00", "到着", "y" }, new[] { host["B3"], host["C3"], host["D3"], host["E3"] });
        }
    }

    [Fact]
    public void JapanPost_SendsALoneNumberAfterARepeatWithTheFiller()
    {
        Host.Fresh();
        // A2:A11 hold 100000000001 to 100000000010, A12 repeats the first of them and A13 holds a
        // new number.
        var numbers = string.Join("|", Enumerable.Range(1, 10).Select(i => (100000000000 + i).ToString()));
        using (var host = new Host("番号|" + numbers + "|100000000001|123456789012", "A2:A13"))
        {
            host.Click("日本郵便");
            Assert.Equal("2026/12/10 14:20", host["B13"]);
            // The asserted request carries A13's number as requestNo2, paired with a twelve-zero
            // requestNo1.
            Assert.Contains("requestNo2=123456789012&requestNo1=000000000000", Host.Requests());
        }
    }

    [Fact]
    public void Daiichi_WritesDateBranchAndInquiry()
    {
        Host.Fresh();
        using (var host = new Host("品名,問合せ番号|A,5001234567|B,|C,5007654321|D,5009999999", "B2:B5"))
        {
            host.Click("第一貨物");
            // Daiichi writes "date time branch" one column right and the status, with a trailing
            // comma, two columns right.
            Assert.Equal(new object[] { "12月10日 10:00 東京支店", "配達完了,", "12月11日 11:30 札幌支店", "輸送中,", NotFound + "," }, new[] { host["C2"], host["D2"], host["C4"], host["D4"], host["D5"] });
            Assert.Equal("3 / 3 完了", host.Label("label1"));
            Assert.Equal(3, Settings1.Default.checkcount);
            Assert.Contains("daiichi:3 / 3 完了", Host.LastLog());
        }
    }

    [Fact]
    public void FreeTier_StopsAtTheDaysLimitAndCapsARunAtFifteen()
    {
        Host.Fresh(count: 15);
        using (var host = new Host("番号|111122223333", "A2"))
        {
            host.Click("ヤマト運輸");
            Assert.StartsWith("1日、15件の追跡上限に達しました。", host.Dialogs[0]);
            Assert.Null(host["D2"]);
            // With 15 already counted today, a dialog is shown, no cell is written and no request
            // is sent.
            Assert.Equal("", Host.Requests());
        }

        Host.Fresh(count: 15, daysAgo: 1);
        // Sixteen numbers with yesterday's count: the run starts with 15, none is found, giving 0
        // / 15, and the sixteenth number is never requested.
        var numbers = string.Join("|", Enumerable.Range(0, 16).Select(i => (900000000000 + i).ToString()));
        using (var host = new Host("番号|" + numbers, "A2:A17"))
        {
            host.Click("ヤマト運輸");
            Assert.Contains("で、15件の追跡を始めます。", host.Dialogs[1]);
            Assert.Equal("0 / 15 完了", host.Label("label1"));
            Assert.Equal(15, Settings1.Default.checkcount);
            Assert.DoesNotContain("900000000015", Host.Requests());
        }
    }

    [Fact]
    public void Daiichi_SendsARepeatedNumberOnceAndWritesEveryCellOfIt()
    {
        Host.Fresh();
        using (var host = new Host("番号|5001234567|5001234567|1234567", "A2:A4"))
        {
            host.Click("第一貨物");
            // The repeated number is sent once as KEY1 and the 7-digit one as KEY3, yet both rows
            // of the repeat get its status.
            Assert.Equal("GET /daiichi KEY1=5001234567&KEY3=1234567", Host.Requests());
            Assert.Equal(NotFound + ",", host["C4"]);
            Assert.Equal("配達完了,", host["C2"]);
            Assert.Equal("配達完了,", host["C3"]);
        }
    }

    [Fact]
    public void WholeColumns_AreCutToTheUsedRowsBelowBlankTopRows()
    {
        Host.Fresh();
        // Rows 1–3 are empty and row 4 holds the numbers, so B:B and F:F must be cut to the used
        // rows to reach them and count 2 / 2.
        using (var host = new Host("|||,5001234567,,,,5007654321", "B:B,F:F"))
        {
            host.Click("第一貨物");
            Assert.Equal("12月10日 10:00 東京支店", host["C4"]);
            Assert.Equal("12月11日 11:30 札幌支店", host["G4"]);
            Assert.Equal("2 / 2 完了", host.Label("label1"));
        }
    }
}
