/*
 * Pulls four values from a tracking result HTML table parsed with AngleSharp: the number from the
 * first header cell, the last non-empty third-column status, the delivery state from the second
 * row's header, and the last row's second cell. HasStatusText filters rows and CleanText strips
 * line breaks and tabs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using AngleSharp.Dom;
using Microsoft.Office.Tools.Ribbon;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using Application = Microsoft.Office.Interop.Excel.Application;
using Path = System.IO.Path;

namespace ExcelAddInIkkatsu
{
    public partial class Ribbon1
    {
        // Reads one tracking result table: number, latest status, delivery state and last detail.
        internal static (string No, string LatestStatus, string DeliveryStatus, string LastDetail) ParseTrackingTable(IElement table)
        {
            string header = CleanText(table.QuerySelector("tbody > tr:nth-child(1) > th:nth-child(1)")?.TextContent);
            // The number starts after the first nine header characters, with hyphens dropped, so a
            // tail of 1234-5678 becomes 12345678.
            string no = header.Substring(9).Replace("-", "");

            // Skip(1) leaves out the header row, and rows whose third cell is blank are dropped.
            IEnumerable<string> statuses = table.QuerySelectorAll("tbody > tr")
                .Skip(1)
                .Where(row => HasStatusText(row))
                .Select(row => CleanText(row.QuerySelector("td:nth-child(3)")?.TextContent));
            // LastOrDefault gives null when no row has status text.
            string latestStatus = statuses.LastOrDefault();

            // The label becomes a space that Trim then removes, and a missing cell stays null.
            string deliveryStatus = CleanText(table.QuerySelector("tbody > tr:nth-child(2) > th:nth-child(1)")?.TextContent)
                ?.Replace("お届け状況：", " ").Trim();
            string lastDetail = CleanText(table.QuerySelector("tbody > tr:last-child > td:nth-child(2)")?.TextContent);

            return (no, latestStatus, deliveryStatus, lastDetail);
        }

        // True when the third cell of the row holds text.
        private static bool HasStatusText(IElement row)
        {
            string text = row.QuerySelector("td:nth-child(3)")?.TextContent.Trim();
            // Text is null when the row has no third cell.
            return text != "" && text != null;
        }

        private static string CleanText(string text)
        {
            // Null input returns null, and literal "<br>" markers become spaces.
            return text?.Replace("\t", "").Replace("\r\n", "").Replace("\r", "").Replace("\n", "").Replace("<br>", " ").Trim();
        }
    }
}
