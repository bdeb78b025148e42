/*
 * Turns one scraped HTML table row into an immutable TrackingRow by reading its first five cells
 * by position. Small helpers check whether a row's No is empty and whether an Excel cell holds a
 * value.
 */
using System;
using Microsoft.Office.Tools.Ribbon;
using System.Net.Http;
using AngleSharp;
using AngleSharp.Dom;

namespace ExcelAddInIkkatsu
{
    public partial class Ribbon1
    {
        internal sealed class TrackingRow
        {
            public TrackingRow(string no, string date, string status, string remarks)
            {
                No = no;
                Date = date;
                Status = status;
                Remarks = remarks;
            }

            public string No { get; }
            public string Date { get; }
            public string Status { get; }
            public string Remarks { get; }
        }

        internal static bool IsNoEmpty(dynamic row)
        {
            // Only an exact empty string counts, so a null No gives false.
            return row.No == "";
        }

        internal static TrackingRow ParseTrackingRow(IElement item)
        {
            string rawNo = item.QuerySelector("td:nth-child(1)")?.TextContent;
            // Hyphens and spaces are stripped, so "123-4567 89" becomes "123456789".
            string no = rawNo?.Replace("-", "").Replace(" ", "").Trim();
            string date = item.QuerySelector("td:nth-child(3)")?.TextContent.Replace("\t", "").Replace("\r\n", "").Replace("\r", "").Replace("\n", "").Replace("<br>", " ").Trim();
            string detail = item.QuerySelector("td:nth-child(5)")?.TextContent.Replace("\t", "").Replace("\r\n", "").Replace("\r", "").Replace("\n", "").Replace("<br>", " ").Trim();
            string status = "";
            // Column 5 is appended to the column 4 status unless it is exactly this literal.
            if (detail == "詳細")
            {
                status = item.QuerySelector("td:nth-child(4)")?.TextContent.Trim();
            }
            else
            {
                status = item.QuerySelector("td:nth-child(4)")?.TextContent.Trim() + detail;
            }
            string shippedDate = item.QuerySelector("td:nth-child(2)")?.TextContent.Replace("\t", "").Replace("\r\n", "").Replace("\r", "").Replace("\n", "").Replace("<br>", " ").Trim();
            // A missing date cell gives null rather than "", so the column 2 fallback is skipped
            // in that case.
            if (date == "" && shippedDate != "")
            {
                date = shippedDate;
                status += " ※発送日を表示しています";
            }
            string remarks = "";
            // Remarks is always empty here.
            return new TrackingRow(no, date, status, remarks);
        }

        internal static bool HasValue(Microsoft.Office.Interop.Excel.Range cell)
        {
            return cell.Value2 != null;
        }
    }
}
