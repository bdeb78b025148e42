/*
 * Gives each test a workbook and an add-in instance, and the whole run one shared sites server.
 * The static fields start that server once, in a new temp folder on a free port. A test calls
 * Fresh to point the settings at it and clear its request log, then builds a Host for its sheet,
 * clicks buttons by label, and reads cells, dialogs, the add-in log and the server's requests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using ExcelAddInIkkatsu;
using Microsoft.Office.Tools.Excel;
using Microsoft.Office.Tools.Ribbon;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The add-in as the example host starts it, against the sites' server on a free port.
public sealed class Host : IDisposable
{
    /// <summary>
    /// Static initializers run in textual order, so Folder and Port must stay above Server, which
    /// StartServer builds from both.
    /// </summary>
    public static readonly string Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ikkatsu-sites-" + Guid.NewGuid().ToString("N"))).FullName;
    public static readonly int Port = FreePort();
    public static readonly SitesServer Server = StartServer();
    public readonly Excel.Application App;
    public readonly ThisAddIn AddIn;
    public readonly List<string> Dialogs = new List<string>();
    private readonly Timer answering;

    public Host(string csv, string selection, string comment = null, DialogResult answer = DialogResult.Yes)
    {
        App = ExcelHost.Open(Path.Combine(Folder, "book.csv"), csv.Split('|'), selection, comment);
        // Dialogs.Add is the callback, so whatever Answer reports lands in Dialogs in order; the
        // timer is kept only so Dispose can stop it.
        answering = ExcelHost.Answer(answer, Dialogs.Add);
        AddIn = new ThisAddIn(App, new ApplicationFactory());
    }

    // A fresh profile: no key, nothing checked today, every address at the server.
    public static void Fresh(string key = "", int count = 0, int daysAgo = 0)
    {
        var s = Settings1.Default;
        s.licensekey = key;
        s.checkcount = count;
        s.checkdate = DateTime.Now.AddDays(-daysAgo);
        s.chkkeisrowcolumn = "";
        string url = "http://127.0.0.1:" + Port + "/";
        (s.YamatoUrl, s.JapanPostUrl, s.DaiichiUrl, s.SagawaUrl) = (url + "yamato", url + "japanpost", url + "daiichi", url + "sagawa");
        (s.FukuyamaUrl, s.SeinoUrl, s.AskulUrl, s.VerUrl) = (url + "fukuyama", url + "seino", url + "askul", url + "ver.txt");
        (s.LicenseUrl, s.ThumbnailUrl, s.SummaryImageUrl) = (url + "license", url + "vi/", url + "summaries/");
        // The server thread adds to Log, hence the lock; clearing it lets Requests show only this
        // test's traffic.
        lock (Server.Log) Server.Log.Clear();
    }

    public void Click(string label) => ExcelHost.Click(AddIn, label);
    public string Label(string name) => ExcelHost.Controls(AddIn).First(c => c.Name == name).Label;
    public object this[string address]
    {
        get => ((Excel.Worksheet)App.ActiveSheet).Range[address].Value2;
        set => ((Excel.Worksheet)App.ActiveSheet).Range[address].Value2 = value;
    }
    public static string LastLog() => File.ReadAllLines(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ExcelAddInIkkatsu", "log.txt")).Last();
    public static string Requests() { lock (Server.Log) return string.Join("\n", Server.Log); }

    // A date the sites give without a year, in the year the handlers must give it.
    public static DateTime Dated(int month, int day, int hour, int minute)
    {
        // Run on 2026-03-15, Dated(12, 31, 23, 59) would land in the future, so it gives
        // 2025-12-31 23:59, while Dated(3, 1, 0, 0) stays 2026-03-01.
        var date = new DateTime(DateTime.Now.Year, month, day, hour, minute, 0);
        return date > DateTime.Now ? date.AddYears(-1) : date;
    }

    public void Dispose() => answering.Dispose();

    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    // Mono sets up its web stack on the first request; a test thread that blocks on that first request hangs.
    private static SitesServer StartServer()
    {
        foreach (var file in new[] { "shipments.tsv", "ver.txt" }) File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(Folder, file));
        var server = new SitesServer(Port, Folder);
        // Makes that first request here, while the type initializer runs, before any test thread
        // needs the server.
        new System.Net.WebClient().DownloadString("http://127.0.0.1:" + Port + "/ver.txt");
        return server;
    }
}
