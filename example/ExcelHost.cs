// Host example: plays Excel's part and no more. Loads SHEET.csv into the stand-in's active sheet, selects
// RANGE (its first cell is the active cell, with COMMENT as its comment), starts the add-in (ThisAddIn, so
// Ribbon1 and its Load run), clicks the ribbon control labelled LABEL, then prints the ribbon's labels and
// the sheet. With ANSWER=Yes (or No) each message box is printed and answered with that button (OK where it has one button);
// without it a person answers. Run: mono ExcelHost.exe SHEET.csv RANGE "LABEL" [COMMENT]  (\n: new line)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ExcelAddInIkkatsu;
using Microsoft.Office.Tools.Excel;
using Microsoft.Office.Tools.Ribbon;
using Excel = Microsoft.Office.Interop.Excel;

public static class ExcelHost
{
    [STAThread]
    public static void Main(string[] args)
    {
        var app = Open(Path.GetFullPath(args[0]), File.ReadAllLines(args[0]), args[1], args.Length > 3 ? args[3].Replace("\\n", "\n") : null);
        string answer = Environment.GetEnvironmentVariable("ANSWER");
        if (!string.IsNullOrEmpty(answer)) Answer((DialogResult)Enum.Parse(typeof(DialogResult), answer), text => Console.WriteLine("[ダイアログ] " + text.Replace("\r\n", " ")));
        var addIn = new ThisAddIn(app, new ApplicationFactory());
        Click(addIn, args[2]);
        foreach (var label in Controls(addIn).OfType<RibbonLabel>()) Console.WriteLine(label.Name + ": " + label.Label);
        Excel.Worksheet sheet = app.ActiveSheet;
        foreach (var cell in sheet.Data.OrderBy(d => d.Key.Row).ThenBy(d => d.Key.Column))
        {
            Console.WriteLine(sheet.Cells[cell.Key.Row, cell.Key.Column].Address + "\t" + cell.Value.Value
                + (cell.Value.Comment == null ? "" : "\t[コメント] " + cell.Value.Comment.Text().Replace("\r", "").Replace("\n", " | "))
                + (cell.Value.Link == null ? "" : "\t[リンク] " + cell.Value.Link)
                + (cell.Value.Color == null ? "" : "\t[色] " + cell.Value.Color));
        }
    }

    public static Excel.Application Open(string fullName, string[] csv, string selection, string comment)
    {
        var app = new Excel.Application();
        Excel.Worksheet sheet = new Excel.Workbook(app, fullName).ActiveSheet;
        for (int r = 0; r < csv.Length; r++)
        {
            var fields = csv[r].Split(',');
            for (int c = 0; c < fields.Length; c++) sheet.Cells[r + 1, c + 1].Value2 = fields[c];
        }
        app.Selection = sheet.Range[selection];
        app.ActiveCell = sheet.Range[selection.Split(':', ',')[0]];
        if (comment != null) app.ActiveCell.AddComment(comment);
        return app;
    }

    public static IEnumerable<RibbonControl> Controls(ThisAddIn addIn) => addIn.Ribbon.Tabs.SelectMany(t => t.Groups).SelectMany(g => g.Items);

    public static void Click(ThisAddIn addIn, string label) => ((RibbonButton)Controls(addIn).First(c => c.Label == label)).PerformClick();

    // Answers each message box that opens with the given button (OK where it has none), telling its text first.
    public static Timer Answer(DialogResult answer, Action<string> tell)
    {
        var seen = new HashSet<Form>();
        var timer = new Timer { Interval = 100 };
        timer.Tick += (s, e) =>
        {
            foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm" && seen.Add(f)).ToList())
            {
                tell(form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(form) as string ?? form.Text);
                form.DialogResult = form.Controls.OfType<Button>().Count() > 1 ? answer : DialogResult.OK;
            }
        };
        timer.Start();
        return timer;
    }
}
