/*
 * Handles a ribbon button click by wrapping the active worksheet in a TouchUI with one linkage
 * attached, then awaiting its asynchronous field setup.
 */
using System;
using System.Collections.Generic;
using AngleSharp.Html.Dom;
using AngleSharp.Html.Parser;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools.Ribbon;
using Microsoft.Win32;
using System.Net.Http;
using System.Windows.Forms;
using LanrevoPkg;

namespace ExcelAddInIkkatsu
{
    public partial class Ribbon1
    {
        private async void BtnSelection_Click(object sender, RibbonControlEventArgs e)
        {
            // The cast throws if the active sheet is not a worksheet, such as a chart sheet.
            var tui = new TouchUI((_Worksheet)g.wb.ActiveSheet) { Company = "サンプル社", Linkages = new List<BaseLinkage>() };
            tui.Linkages.Add(new LanrevoLinkage() { Company = "見本商会" });
            // Runs only after the linkage is added, so the setup sees the full list.
            await tui.SetFieldAsync();
        }

        
    }
}
