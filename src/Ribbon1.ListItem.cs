/*
 * Pulls the status, date, alert and detail text out of one HTML list row parsed by AngleSharp and
 * returns them as an anonymous object. Dates written with Japanese year, month and day markers are
 * rewritten as "yyyy/MM/dd HH:mm", and a date that cannot be parsed becomes empty.
 */
using System;
using System.Collections.Concurrent;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Windows.Forms;
using AngleSharp.Dom;
using AngleSharp.Html.Parser;
using AngleSharp.Text;
using Microsoft.Office.Tools.Ribbon;
using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelAddInIkkatsu
{
    public partial class Ribbon1
    {
        internal static dynamic ParseListItem(IElement item)
        {
            string status = "";
            string date = "";
            string alert = "";
            string detail = "";

            IElement title = item.QuerySelector("p.status > span.title");
            // Status is the trimmed text of the title span's last child node, or null when the
            // span or that child is absent.
            status = title != null ? title.LastChild?.TextContent.Trim() : null;
            // A missing cell leaves date or detail null rather than empty.
            date = item.QuerySelector("td:nth-child(2)")?.TextContent.Trim();
            alert = item.QuerySelector("div.alertBox")?.TextContent.Trim();
            detail = item.QuerySelector("td:nth-child(4)")?.TextContent.Trim();

            if (date != "" && date != null)
            {
                string normalized = date.Replace("年", "/").Replace("月", "/").Replace("日", "");
                DateTime parsedDate = DateTime.Parse("2000/01/01");
                DateTime probe;
                bool valid = DateTime.TryParse(normalized, out probe);
                if (valid)
                {
                    // A string with no year is parsed in the current year, so with a time present
                    // a result later than now is moved back one year; for example "12月31日 10:00"
                    // read in January becomes December 31 of the previous year.
                    if (date.Contains(":"))
                    {
                        parsedDate = DateTime.Parse(date.Replace("年", "/").Replace("月", "/").Replace("日", ""));
                        if (parsedDate > DateTime.Now)
                        {
                            parsedDate = parsedDate.AddYears(-1);
                        }
                    }
                    else
                    {
                        parsedDate = DateTime.Parse(date.Replace("年", "/").Replace("月", "/").Replace("日", ""));
                    }
                    // A date without a time is formatted with 00:00.
                    date = parsedDate.ToString("yyyy/MM/dd HH:mm");
                }
                else
                {
                    date = "";
                }
            }

            return new { Status = status, Date = date, Alert = alert, Detail = detail };
        }
    }
}
