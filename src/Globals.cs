/*
 * ThisAddIn's constructor fills ThisAddIn and Factory, so g.wb and these properties give values
 * only after an add-in is created.
 */
using Microsoft.Office.Tools.Excel;
using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelAddInIkkatsu
{
    internal static partial class Globals
    {
        internal static ThisAddIn ThisAddIn { get; set; }
        internal static ApplicationFactory Factory { get; set; }
    }

    // アクティブなブック
    internal static class g
    {
        internal static Excel.Workbook wb => Globals.ThisAddIn.Application.ActiveWorkbook;
    }
}
