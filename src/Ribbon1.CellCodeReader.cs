/*
 * Extracts a code from the first column of a cell range and returns it paired with the range's A1
 * address. Full-width digits are converted to ASCII first. A digit-only code of 11 or 12
 * characters is kept, and a longer one is cut to 12. A shorter one falls back to the first 13
 * alphanumeric characters, or to an empty string.
 */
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
                string address = cell.Address[Type.Missing, Type.Missing, Microsoft.Office.Interop.Excel.XlReferenceStyle.xlA1, Type.Missing, Type.Missing];
                // An empty cell yields an empty string rather than null.
                string code = cell.Columns[1, Type.Missing].Value2?.ToString().Replace("０", "0").Replace("１", "1").Replace("２", "2").Replace("３", "3").Replace("４", "4").Replace("５", "5").Replace("６", "6").Replace("７", "7").Replace("８", "8").Replace("９", "9") ?? "";
                string alnum = code;
                code = Regex.Replace(code, @"[^0-9]", "");
                code = code.Trim();
                alnum = Regex.Replace(alnum, @"[^0-9A-Za-z]", "");
                // Exactly 12 digits matches no branch and is kept whole; 15 digits become their
                // first 12.
                if (code.Length > 12)
                    code = code.Substring(0, 12);
                else if (code.Length == 11)
                    code = code.Substring(0, 11);
                else if (code.Length < 11)
                {
                    // Example: "AB-1234-5678-90X" has only 10 digits, but its 13 alphanumerics
                    // "AB1234567890X" are returned.
                    if (alnum.Length > 12)
                        code = alnum.Substring(0, 13);
                    else
                        code = "";
                }
                return new Tuple<object, string>(code, address);
            }
        }
    }
}
