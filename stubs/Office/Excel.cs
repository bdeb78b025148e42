// Stand-in for Excel's object model (Microsoft.Office.Interop.Excel), not Excel itself: an in-memory
// workbook with one sheet and only the members the add-in calls. Members that Excel gives as object
// are dynamic; Excel's indexed properties (Address, Resize, Offset, Range) are small indexer objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlReferenceStyle { xlA1 = 1, xlR1C1 = -4150 }

    public class Application
    {
        public Workbook ActiveWorkbook { get; set; }
        public dynamic ActiveSheet => ActiveWorkbook.ActiveSheet;
        public Range ActiveCell { get; set; }
        public dynamic Selection { get; set; }
        /// <summary>
        /// Only stored in this stub; Excel blocks keyboard and mouse input while it is false.
        /// </summary>
        public bool Interactive { get; set; } = true;
        public bool DisplayStatusBar { get; set; } = true;
        public object StatusBar { get; set; } = false;
        public Range get_Range(object cell1, object cell2 = null) => ((Worksheet)ActiveSheet).Range[cell1, cell2];
    }

    public class Workbook
    {
        public Workbook(Application application, string fullName)
        {
            Application = application;
            FullName = fullName;
            ActiveSheet = new Worksheet(this);
            application.ActiveWorkbook = this;
        }

        public Application Application { get; }
        public string FullName { get; }
        public dynamic ActiveSheet { get; set; }
    }

    public interface _Worksheet
    {
        Range UsedRange { get; }
        Range Cells { get; }
    }

    public class Cell
    {
        public object Value;
        public Comment Comment;
        public object Color;
        public string Link;
    }

    public class Worksheet : _Worksheet
    {
        internal const int MaxRow = 1048576, MaxColumn = 16384;
        public readonly Dictionary<(int Row, int Column), Cell> Data = new Dictionary<(int, int), Cell>();

        public Worksheet(Workbook parent) { Parent = parent; }

        public dynamic Parent { get; }
        public Application Application => ((Workbook)Parent).Application;
        public Range Cells => new Range(this, new[] { new Area(1, 1, MaxRow, MaxColumn) });
        /// <summary>
        /// Only the first argument is read: Range["A1", "C3"] gives A1 here, where Excel gives the
        /// block spanning both.
        /// </summary>
        public Indexer Range => new Indexer((cell1, cell2) => Microsoft.Office.Interop.Excel.Range.Parse(this, cell1.ToString()));

        public Range UsedRange
        {
            get
            {
                // Only cells holding a value count here; Excel's UsedRange also takes in cells
                // that carry only formatting.
                var used = Data.Where(d => d.Value.Value != null).Select(d => d.Key).ToList();
                return used.Count == 0 ? Range["A1"] : new Range(this, new[] { new Area(used.Min(k => k.Row), used.Min(k => k.Column), used.Max(k => k.Row), used.Max(k => k.Column)) });
            }
        }

        internal Cell At(int row, int column, bool create)
        {
            if (row < 1 || column < 1 || row > MaxRow || column > MaxColumn) throw new ArgumentOutOfRangeException(nameof(row), "セル番地が範囲外です");
            if (!Data.TryGetValue((row, column), out var cell) && create) Data[(row, column)] = cell = new Cell();
            return cell;
        }
    }

    internal struct Area
    {
        public readonly int R1, C1, R2, C2;
        public Area(int r1, int c1, int r2, int c2) { R1 = r1; C1 = c1; R2 = r2; C2 = c2; }
        public Area Move(int rows, int columns) => new Area(R1 + rows, C1 + columns, R2 + rows, C2 + columns);
    }

    // Excel's indexed properties, which C# can't declare: x[a] and x[a, b].
    public class Indexer
    {
        private readonly Func<object, object, Range> get;
        public Indexer(Func<object, object, Range> get) { this.get = get; }
        public Range this[object first, object second = null] => get(first, Given(second) ? second : null);
        internal static bool Given(object value) => value != null && !(value is Missing);
    }

    public class Address
    {
        private readonly string text;
        public Address(string text) { this.text = text; }
        /// <summary>
        /// Every argument is ignored and the text stays absolute A1, such as $B$3; Excel gives B3
        /// for relative arguments and R1C1 text for xlR1C1.
        /// </summary>
        public string this[object rowAbsolute, object columnAbsolute = null, object referenceStyle = null, object external = null, object relativeTo = null] => text;
        public static implicit operator string(Address address) => address.text;
        public static bool operator ==(Address a, Address b) => a?.text == b?.text;
        public static bool operator !=(Address a, Address b) => !(a == b);
        public override string ToString() => text;
    }

    public class Range : IEnumerable
    {
        private readonly Worksheet sheet;
        private readonly Area[] areas;
        private readonly char kind;  // 'c' cells, 'r' rows, 'k' columns

        internal Range(Worksheet sheet, Area[] areas, char kind = 'c')
        {
            this.sheet = sheet;
            this.areas = areas;
            this.kind = kind;
        }

        private Area First => areas[0];
        public Worksheet Worksheet => sheet;
        public Application Application => sheet.Application;
        public int Row => First.R1;
        public int Column => First.C1;
        // As in Excel, Rows and Columns of a range with several areas cover only its first area.
        public Range Rows => new Range(sheet, new[] { First }, 'r');
        public Range Columns => new Range(sheet, new[] { First }, 'k');
        public Range Cells => new Range(sheet, areas);
        public Range EntireColumn => new Range(sheet, areas.Select(a => new Area(1, a.C1, Worksheet.MaxRow, a.C2)).ToArray());
        public List<Range> Areas => areas.Select(a => new Range(sheet, new[] { a })).ToList();
        public int Count => areas.Sum(a => kind == 'r' ? a.R2 - a.R1 + 1 : kind == 'k' ? a.C2 - a.C1 + 1 : (a.R2 - a.R1 + 1) * (a.C2 - a.C1 + 1));

        public Indexer Resize => new Indexer((rows, columns) => get_Resize(rows, columns));
        public Indexer Offset => new Indexer((rows, columns) => new Range(sheet, areas.Select(a => a.Move(Convert.ToInt32(rows), Convert.ToInt32(columns ?? 0))).ToArray()));

        public Range get_Resize(object rows, object columns = null)
        {
            int r = Indexer.Given(rows) ? Convert.ToInt32(rows) : First.R2 - First.R1 + 1;
            int c = Indexer.Given(columns) ? Convert.ToInt32(columns) : First.C2 - First.C1 + 1;
            return new Range(sheet, new[] { new Area(First.R1, First.C1, First.R1 + r - 1, First.C1 + c - 1) });
        }

        public Address Address => new Address(string.Join(",", areas.Select(Format)));
        public string get_Address(object rowAbsolute = null, object columnAbsolute = null, object referenceStyle = null, object external = null, object relativeTo = null) => Address;

        // Rows[i], Columns[i] and Cells[i] count within the range; Cells[row, column] is relative to its first cell.
        public dynamic this[object row, object column = null]
        {
            get
            {
                int i = Convert.ToInt32(row) - 1;
                if (Indexer.Given(column)) return Single(First.R1 + i, First.C1 + ColumnNumber(column) - 1);
                if (kind == 'r') return new Range(sheet, new[] { new Area(First.R1 + i, First.C1, First.R1 + i, First.C2) });
                if (kind == 'k') return new Range(sheet, new[] { new Area(First.R1, First.C1 + i, First.R2, First.C1 + i) });
                int width = First.C2 - First.C1 + 1;
                return Single(First.R1 + i / width, First.C1 + i % width);
            }
        }

        public dynamic Value2
        {
            get
            {
                if (areas.Length == 1 && First.R1 == First.R2 && First.C1 == First.C2) return sheet.At(First.R1, First.C1, false)?.Value;
                var array = (object[,])Array.CreateInstance(typeof(object), new[] { First.R2 - First.R1 + 1, First.C2 - First.C1 + 1 }, new[] { 1, 1 });
                foreach (var (r, c) in Positions(First)) array[r - First.R1 + 1, c - First.C1 + 1] = sheet.At(r, c, false)?.Value;
                return array;
            }
            set
            {
                var array = value as object[,];
                foreach (var area in areas)
                    foreach (var (r, c) in Positions(area))
                    {
                        object v = array == null ? (object)value : array[r - area.R1 + array.GetLowerBound(0), c - area.C1 + array.GetLowerBound(1)];
                        sheet.At(r, c, true).Value = v as string == "" ? null : v;
                    }
            }
        }

        /// <summary>
        /// Value equals Value2 in this stub; in Excel, Value gives dates and currency as Date and
        /// Currency where Value2 gives doubles.
        /// </summary>
        public dynamic Value { get => Value2; set => Value2 = value; }
        public object get_Value(object rangeValueDataType = null) => Value2;
        public void set_Value(object rangeValueDataType, object value) => Value2 = value;

        public Comment Comment => sheet.At(Row, Column, false)?.Comment;

        /// <summary>
        /// An existing comment is replaced here; Excel raises an error when the cell already has
        /// one.
        /// </summary>
        public Comment AddComment(object text = null)
        {
            var cell = sheet.At(Row, Column, true);
            return cell.Comment = new Comment(cell, text?.ToString() ?? "");
        }

        public Hyperlinks Hyperlinks => new Hyperlinks();
        public Interior Interior => new Interior(this);

        // Inserts whole columns at this range, moving every cell from its first column one width to the right.
        public object Insert(object shift = null, object copyOrigin = null)
        {
            int width = First.C2 - First.C1 + 1;
            foreach (var key in sheet.Data.Keys.Where(k => k.Column >= First.C1).OrderByDescending(k => k.Column).ToList())
            {
                sheet.Data[(key.Row, key.Column + width)] = sheet.Data[key];
                sheet.Data.Remove(key);
            }
            return true;
        }

        public IEnumerator GetEnumerator()
        {
            foreach (var a in areas)
            {
                if (kind == 'r')
                    for (int r = a.R1; r <= a.R2; r++) yield return new Range(sheet, new[] { new Area(r, a.C1, r, a.C2) });
                else if (kind == 'k')
                    for (int c = a.C1; c <= a.C2; c++) yield return new Range(sheet, new[] { new Area(a.R1, c, a.R2, c) });
                else
                    foreach (var (r, c) in Positions(a)) yield return Single(r, c);
            }
        }

        internal IEnumerable<Cell> CellsIn(bool create) => areas.SelectMany(Positions).Select(p => sheet.At(p.Row, p.Column, create)).Where(c => c != null);

        private Range Single(int row, int column)
        {
            sheet.At(row, column, false);
            return new Range(sheet, new[] { new Area(row, column, row, column) });
        }

        private static IEnumerable<(int Row, int Column)> Positions(Area a)
        {
            for (int r = a.R1; r <= a.R2; r++)
                for (int c = a.C1; c <= a.C2; c++) yield return (r, c);
        }

        private static int ColumnNumber(object column)
        {
            string text = column.ToString();
            return Regex.IsMatch(text, "^[0-9]+$") ? int.Parse(text) : text.ToUpperInvariant().Aggregate(0, (n, ch) => n * 26 + ch - 'A' + 1);
        }

        private static string Letters(int column) => column < 1 ? "" : Letters((column - 1) / 26) + (char)('A' + (column - 1) % 26);

        private static string Format(Area a)
        {
            // Whole rows come out as $A$1:$XFD$1 here, where Excel writes $1:$1.
            if (a.R1 == 1 && a.R2 == Worksheet.MaxRow) return "$" + Letters(a.C1) + ":$" + Letters(a.C2);
            string first = "$" + Letters(a.C1) + "$" + a.R1;
            return a.R1 == a.R2 && a.C1 == a.C2 ? first : first + ":$" + Letters(a.C2) + "$" + a.R2;
        }

        // A1 addresses: cells, blocks, whole columns and several areas joined with commas.
        internal static Range Parse(Worksheet sheet, string address)
        {
            var areas = address.Split(',').Select(part =>
            {
                var ends = part.Split(':').Select(end => Regex.Match(end.Replace("$", "").Trim(), "^([A-Za-z]*)([0-9]*)$")).ToArray();
                if (!ends[0].Success || !ends[ends.Length - 1].Success) throw new ArgumentException("セル番地が正しくありません: " + address);
                var (first, last) = (ends[0], ends[ends.Length - 1]);
                int c1 = first.Groups[1].Value == "" ? 1 : ColumnNumber(first.Groups[1].Value);
                int c2 = last.Groups[1].Value == "" ? Worksheet.MaxColumn : ColumnNumber(last.Groups[1].Value);
                int r1 = first.Groups[2].Value == "" ? 1 : int.Parse(first.Groups[2].Value);
                int r2 = last.Groups[2].Value == "" ? Worksheet.MaxRow : int.Parse(last.Groups[2].Value);
                return new Area(r1, c1, r2, c2);
            }).ToArray();
            return new Range(sheet, areas);
        }
    }

    public class Comment
    {
        private readonly Cell cell;
        private readonly string text;
        internal Comment(Cell cell, string text) { this.cell = cell; this.text = text; }
        public Shape Shape { get; } = new Shape();
        /// <summary>
        /// The arguments are ignored and nothing is set; Excel's Comment.Text writes given text.
        /// </summary>
        public string Text(object text = null, object start = null, object overwrite = null) => this.text;
        public void Delete() => cell.Comment = null;
    }

    public class Shape
    {
        public TextFrame TextFrame { get; } = new TextFrame();
    }

    public class TextFrame
    {
        public bool AutoSize { get; set; }
    }

    public class Hyperlinks
    {
        /// <summary>
        /// This stores one text per cell and returns the address; Excel adds a Hyperlink object and
        /// returns it.
        /// </summary>
        public object Add(object anchor, string address, object subAddress = null, object screenTip = null, object textToDisplay = null)
        {
            foreach (var cell in ((Range)anchor).CellsIn(true)) cell.Link = textToDisplay + " -> " + address;
            return address;
        }
    }

    public class Interior
    {
        private readonly Range range;
        internal Interior(Range range) { this.range = range; }

        public object Color
        {
            // An unfilled cell gives null here, where Excel gives a colour number.
            get => range.CellsIn(false).FirstOrDefault()?.Color;
            set { foreach (var cell in range.CellsIn(true)) cell.Color = value; }
        }
    }
}
