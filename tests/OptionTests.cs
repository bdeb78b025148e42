/*
 * Tests the add-in's option actions through Host: the labels shown on load, the licence form, the
 * free-tier verdicts of Class1.CheckLicense, the version check and the help link. Each test calls
 * Host.Fresh first, optionally with a saved key, a day's count and how many days ago it was
 * counted. It then builds a Host over a sheet and a selection, clicks a button by its caption and
 * checks labels, saved settings, recorded dialogs, the request log and the action log.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ExcelAddInIkkatsu;
using Xunit;

public class OptionTests
{
    [Fact]
    public void Load_ShowsTheLicenceStateAndVersion()
    {
        Host.Fresh();
        using (var host = new Host("A|1", "A1"))
        {
            Assert.Equal("一括追跡 無料版", host.Label("label2"));
            Assert.Equal("Ver 2.0.0", host.Label("label3"));
        }
    }

    [Fact]
    public void LicenceForm_SavesMailAndKey_ThenTheLoadShowsTheKeyRefused()
    {
        Host.Fresh();
        using (var host = new Host("A|1", "A1"))
        using (var filling = new System.Windows.Forms.Timer { Interval = 100 })
        {
            // The click below is expected to return only after the licence form closes, so this
            // timer is started first and fills the form's two text boxes and presses its button
            // from the UI message loop.
            filling.Tick += (s, e) =>
            {
                var form = Application.OpenForms.OfType<Form1>().FirstOrDefault();
                // Ticks that come before the form is open just wait for the next one; Stop runs
                // before the fields are filled, so the form is filled once.
                if (form == null) return;
                filling.Stop();
                form.Controls["textBox1"].Text = "user@example.com";
                form.Controls["textBox2"].Text = "KEY-1234";
                ((Button)form.Controls["button1"]).PerformClick();
            };
            filling.Start();
            host.Click("ライセンス登録");
            Assert.Equal(("user@example.com", "KEY-1234"), (Settings1.Default.mail, Settings1.Default.licensekey));
            Assert.Contains("btn_license", Host.LastLog());
        }
        // A second Host loads with the saved mail and key: the request log shows both being sent,
        // and the label shows the refused state.
        using (var host = new Host("A|1", "A1"))
        {
            Assert.Equal("一括追跡 無料版期限切れ", host.Label("label2"));
            Assert.Contains("GET /license mail=user@example.com&key=KEY-1234", Host.Requests());
        }
    }

    [Fact]
    public void CheckLicense_CountsTheDayAndNeverPassesARefusedKey()
    {
        var c = new Class1();
        Host.Fresh(count: 14);
        // 14 checks today stay free and 15 reach the limit, while 15 counted a day earlier count
        // as free again; with a saved key the same counts give the expired variants, so the
        // refused key never lifts the tier.
        Assert.Equal("無料版", c.CheckLicense());
        Host.Fresh(count: 15);
        Assert.Equal("無料版上限", c.CheckLicense());
        Host.Fresh(count: 15, daysAgo: 1);
        Assert.Equal("無料版", c.CheckLicense());
        Host.Fresh("KEY-1", count: 14);
        Assert.Equal("無料版期限切れ", c.CheckLicense());
        Host.Fresh("KEY-1", count: 15);
        Assert.Equal("無料版上限期限切れ", c.CheckLicense());
    }

    [Fact]
    public void Update_ComparesTheServersVersionWithThisOne()
    {
        Host.Fresh();
        // Answering No means none of the prompts opens a page; each click adds one dialog, in
        // order: same version 2.0.0, newer 2.0.1, then an address on port 1 that can't be reached.
        using (var host = new Host("A|1", "A1", answer: DialogResult.No))
        {
            File.WriteAllText(Path.Combine(Host.Folder, "ver.txt"), "2.0.0");
            host.Click("Update");
            File.WriteAllText(Path.Combine(Host.Folder, "ver.txt"), "2.0.1");
            host.Click("Update");
            Settings1.Default.VerUrl = "http://127.0.0.1:1/ver.txt";
            host.Click("Update");
            Assert.Equal("ご利用のツールは最新バージョンです！", host.Dialogs[0]);
            Assert.Equal("最新バージョン:2.0.1 がダウンロードできます。\r\nダウンロードページを今すぐ表示しますか？", host.Dialogs[1]);
            Assert.StartsWith("最新バージョン情報を取得できないようです…。", host.Dialogs[2]);
        }
    }

    [Fact]
    public void Help_OpensTheFaqThroughTheShellAndLogs()
    {
        Host.Fresh();
        string opened = Path.Combine(Host.Folder, "opened.txt"), browser = Path.Combine(Host.Folder, "browser.sh");
        // BROWSER points at this script, which writes its first argument to opened.txt, so the
        // address handed to the shell can be read back.
        File.WriteAllText(browser, "#!/bin/sh\necho \"$1\" > " + opened + "\n");
        Process.Start("chmod", "+x " + browser).WaitForExit();
        Environment.SetEnvironmentVariable("BROWSER", browser);
        using (var host = new Host("A|1", "A1")) host.Click("Help");
        Assert.Contains("btn_help", Host.LastLog());
        // Polls up to 100 times at 100 ms, about ten seconds, because the browser runs as a
        // separate process.
        for (int i = 0; i < 100 && !File.Exists(opened); i++) Thread.Sleep(100);
        Assert.Equal("https://tracker-tools.example/faq/?ref=addin_help", File.ReadAllText(opened).Trim());
    }
}
