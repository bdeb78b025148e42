// Replacement for the carriers' tracking sites and the vendor's server, not the real sites: one HTTP
// server on 127.0.0.1 that answers every address setting of the add-in. Tracking requests are looked up
// in shipments.tsv (carrier, number, date, status, place; one line per event, oldest first) and answered
// with a page in the shape the add-in parses; ver.txt is served from its file; the licence check always
// refuses. Run: mono Sites.exe [port] (default 8931).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

public class SitesServer
{
    private const string NotFound = "お問い合わせ番号が見つかりません。";
    private readonly HttpListener listener = new HttpListener();
    private readonly string folder;
    public readonly List<string> Log = new List<string>();

    public SitesServer(int port, string folder)
    {
        this.folder = folder;
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        new Thread(() => { while (true) Serve(listener.GetContext()); }) { IsBackground = true }.Start();
    }

    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8931;
        var server = new SitesServer(port, AppDomain.CurrentDomain.BaseDirectory);
        Console.WriteLine("Sites: http://127.0.0.1:" + port + "/");
        while (true)
        {
            Thread.Sleep(1000);
            lock (server.Log) { server.Log.ForEach(Console.WriteLine); server.Log.Clear(); }
        }
    }

    private void Serve(HttpListenerContext context)
    {
        var request = context.Request;
        NameValueCollection form = request.HttpMethod == "POST" ? HttpUtility.ParseQueryString(new StreamReader(request.InputStream).ReadToEnd()) : request.QueryString;
        string[] path = request.Url.AbsolutePath.Trim('/').Split('/');
        lock (Log) Log.Add(request.HttpMethod + " " + request.Url.AbsolutePath + " " + string.Join("&", form.AllKeys.Select(k => k + "=" + form[k])));
        string page;
        switch (path[0])
        {
            case "yamato": page = Pages("yamato", "number", form, Yamato); break;
            case "japanpost": page = "<table><tr><th>お問い合わせ番号</th><th>商品種別</th><th>最新年月日</th><th>最新状態</th><th>取扱局</th></tr>" + Pages("japanpost", "requestNo", form, JapanPost) + "</table>"; break;
            case "daiichi": page = Pages("daiichi", "KEY", form, Daiichi); break;
            case "sagawa": page = Pages("sagawa", "okurijoNo", form, Sagawa); break;
            case "fukuyama": page = "<ul>" + Pages("fukuyama", "tracking_no", form, Fukuyama) + "</ul>"; break;
            case "seino": page = "<table>" + Pages("seino", "GNPNO", form, Row) + "</table>"; break;
            case "askul": page = "<table>" + Pages("askul", "toiNo", form, Row) + "</table>"; break;
            case "ver.txt": page = File.ReadAllText(Path.Combine(folder, "ver.txt")); break;
            case "license": page = "NG"; break;
            case "watch": page = "<html><head><title>サンプル動画 " + form["v"] + " - YouTube</title></head><body>動画</body></html>"; break;
            case "summary": page = "<html>\n<a href=\"/summaries?lang=ja&id=" + form["id"] + "&size=l alt=summary img>サンプル要約 " + form["id"] + "\n</html>"; break;
            // Any path under /vi/ or /summaries/ gets the same blank 32×32 PNG, whatever id or
            // file name is asked for. The real YouTube thumbnail host answers a maxresdefault.jpg
            // path with a JPEG image of that video.
            case "vi":
            case "summaries": Send(context, BlankPng(), "image/png"); return;
            default: context.Response.StatusCode = 404; page = "not found"; break;
        }
        Send(context, Encoding.UTF8.GetBytes(page), "text/html; charset=utf-8");
    }

    private static void Send(HttpListenerContext context, byte[] body, string type)
    {
        context.Response.ContentType = type;
        context.Response.ContentLength64 = body.Length;
        context.Response.OutputStream.Write(body, 0, body.Length);
        context.Response.Close();
    }

    private static byte[] BlankPng()
    {
        using (var image = new Bitmap(32, 32))
        using (var stream = new MemoryStream())
        {
            image.Save(stream, ImageFormat.Png);
            return stream.ToArray();
        }
    }

    // The numbers sent under prefix1, prefix2 … (in request order; text that is no number gets no result), each with its history.
    private string Pages(string carrier, string prefix, NameValueCollection form, Func<string, string[][], string> render)
    {
        var numbers = form.AllKeys.Where(k => k != null && k.StartsWith(prefix) && k.Substring(prefix.Length).All(char.IsDigit)).Select(k => form[k])
            .Where(no => System.Text.RegularExpressions.Regex.IsMatch(no, "^[0-9A-Za-z]+$"));
        return string.Concat(numbers.Select(no => render(no, History(carrier, no))));
    }

    private string[][] History(string carrier, string number)
    {
        return File.ReadAllLines(Path.Combine(folder, "shipments.tsv")).Select(line => line.Split('\t'))
            .Where(f => f.Length == 5 && f[0] == carrier && f[1] == number).ToArray();
    }

    private static string Hyphen(string no) => no.Length == 12 ? no.Substring(0, 4) + "-" + no.Substring(4, 4) + "-" + no.Substring(8) : no;

    private static string Yamato(string no, string[][] h) =>
        "<div class=\"parts-tracking-invoice-block\"><h3 class=\"tracking-invoice-block-title\">伝票番号：" + Hyphen(no) + "</h3>"
        + "<h4 class=\"tracking-invoice-block-state-title\">" + (h.LastOrDefault()?[3] ?? NotFound) + "</h4><ul>"
        + string.Concat(h.Select(e => "<li><div class=\"date\">" + e[2] + "</div><div class=\"name\">" + e[4] + "</div></li>")) + "</ul></div>";

    private static string JapanPost(string no, string[][] h) => h.Length == 0
        ? "<tr><td>" + no + "</td><td>" + NotFound + "</td></tr>"
        : "<tr><td>" + Hyphen(no) + "</td><td>ゆうパック</td><td>" + h.Last()[2].Replace(" ", "<br>\n") + "</td><td>" + h.Last()[3] + "</td><td>" + h.Last()[4] + "</td></tr>";

    private static string Daiichi(string no, string[][] h) =>
        "<div><span>お問合せ番号</span><span>" + (h.LastOrDefault()?[3] ?? NotFound) + "</span></div><div><table class=\"tblChase\"><tr><td>" + no + "</td></tr>"
        + string.Concat(h.Select(e => "<tr><td>" + e[2] + "</td><td>" + e[4] + "</td></tr>")) + "</table></div>";

    private static string Sagawa(string no, string[][] h) =>
        "<table><tr><th>お問い合せ送り状：" + Hyphen(no) + "</th></tr><tr><th>お届け状況：" + (h.LastOrDefault()?[3] ?? NotFound) + "</th></tr>"
        + string.Concat(h.Select(e => "<tr><td>" + e[2] + "</td><td>" + e[4] + "</td><td>" + e[3] + "</td></tr>")) + "</table>";

    private static string Fukuyama(string no, string[][] h) =>
        "<li><p class=\"status\"><span class=\"title\"><b>状況</b>" + (h.LastOrDefault()?[3] ?? NotFound) + "</span></p>"
        + (h.Length == 0 ? "" : "<table><tr><td>日時</td><td>" + h.Last()[2] + "</td><td>担当店</td><td>" + h.Last()[4] + "</td></tr></table>") + "</li>";

    // Number, shipped date, delivery date (once there is a later event), status, detail link.
    private static string Row(string no, string[][] h) => h.Length == 0
            ? "<tr><td>" + no + "</td><td></td><td></td><td>" + NotFound + "</td><td></td></tr>"
            : "<tr><td>" + Hyphen(no) + "</td><td>" + h[0][2] + "</td><td>" + (h.Length > 1 ? h.Last()[2] : "") + "</td><td>" + h.Last()[3] + "</td><td>詳細</td></tr>";
}
