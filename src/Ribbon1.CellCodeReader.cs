using Microsoft.Office.Tools.Ribbon;
using System;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;
using System.Reflection;
using AngleSharp.Dom;
using System.Security.Cryptography.X509Certificates;
using Office = Microsoft.Office.Core;

namespace ExcelAddInIkkatsu
{
    public partial class Ribbon1
    {
        internal sealed class CellCodeReader
        {
            internal Tuple<object, string> ReadCode(Range cell)
            {
                string data = cell.Address[Type.Missing, Type.Missing, Microsoft.Office.Interop.Excel.XlReferenceStyle.xlA1, Type.Missing, Type.Missing];
                // Full-width digits are mapped first so that the digit filter below keeps them.
                dynamic hash = (cell.Columns[1, Type.Missing]).Value2?.ToString().Replace("０", "0").Replace("１", "1").Replace("２", "2").Replace("３", "3").Replace("４", "4").Replace("５", "5").Replace("６", "6").Replace("７", "7").Replace("８", "8").Replace("９", "9") ?? "";
                dynamic alnum = hash;
                hash = Regex.Replace(hash, @"[^0-9]", "");
                hash = hash.Trim();
                alnum = Regex.Replace(alnum, @"[^0-9A-Za-z]", "");
                // Digit-only results of 13 or more are cut to 12, and 11 or 12 stay as they are.
                // Shorter codes fall back to the alphanumeric form.
                if (hash.Length > 12)
                    hash = hash.Substring(0, 12);
                else if (hash.Length == 11)
                    hash = hash.Substring(0, 11);
                else if (hash.Length < 11)
                {
                    // A 13-character alphanumeric code is taken whole, a 20-character one is cut
                    // to 13, and 12 or fewer give an empty code.
                    if (alnum.Length > 12)
                        hash = alnum.Substring(0, 13);
                    else
                        hash = "";
                }
                // Item1 is the code and Item2 is the A1 address of the cell.
                return new Tuple<object, string>(hash, data);
            }
        }
    }
}
