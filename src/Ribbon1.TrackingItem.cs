/*
 * Turns one tracking-result element of an AngleSharp-parsed page into a tuple of tracking number,
 * date, state and place. Date text written with 年/月/日 markers is given a year when it lacks one
 * and normalised to "yyyy/MM/dd HH:mm".
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;
using Office = Microsoft.Office.Core;
using Microsoft.Office.Tools.Ribbon;
using System.Net.Http;
using AngleSharp;
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using static System.Net.WebRequestMethods;

namespace ExcelAddInIkkatsu
{
    public partial class Ribbon1
    {
        private static (string No, string Date, string State, string Place) ParseTrackingItem(IElement item)
        {
            string title = item.QuerySelector("h3.tracking-invoice-block-title")?.TextContent;
            // Keeps only the last 14 characters of the title and strips hyphens and full-width
            // colons, so a missing or shorter title throws here.
            string no = title.Substring(title.Length - 14).Replace("-", "").Replace("：", "").Trim();
            string date = item.QuerySelector("li:last-child > div.date")?.TextContent;
            string state = item.QuerySelector("h4.tracking-invoice-block-state-title")?.TextContent;
            string place = item.QuerySelector("li:last-child > div.name")?.TextContent;

            if (date != "" && date != null)
            {
                // The current year is prepended only to test whether the text is a month-and-day
                // date without its own year.
                string withYear = DateTime.Now.ToString("yyyy/") + date.Replace("年", "/").Replace("月", "/").Replace("日", "");
                DateTime parsed = DateTime.Parse("2000/01/01");
                DateTime check;
                bool ok = DateTime.TryParse(withYear, out check);
                if (ok)
                {
                    if (date.Contains(":"))
                    {
                        parsed = DateTime.Parse(DateTime.Now.ToString("yyyy/") + date.Replace("年", "/").Replace("月", "/").Replace("日", ""));
                        // A time-stamped date later than now must belong to last year; for example
                        // "12月31日 10:00" read in January becomes the previous December 31.
                        if (parsed > DateTime.Now)
                        {
                            parsed = parsed.AddYears(-1);
                        }
                    }
                    else
                    {
                        // Without a time, the text is parsed without the prefix, leaving the year
                        // to DateTime.Parse and skipping the future check.
                        parsed = DateTime.Parse(date.Replace("年", "/").Replace("月", "/").Replace("日", ""));
                    }
                    date = parsed.ToString("yyyy/MM/dd HH:mm");
                }
                else
                {
                    // A date that already has its year is read as it stands; an unparseable date
                    // becomes empty, so the cell shows nothing rather than raw text.
                    date = DateTime.TryParse(date.Replace("年", "/").Replace("月", "/").Replace("日", ""), out check) ? check.ToString("yyyy/MM/dd HH:mm") : "";
                }
            }

            return (no, date, state, place);
        }
    }
}
