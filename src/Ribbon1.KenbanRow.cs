namespace ExcelAddInIkkatsu
{
    public partial class Ribbon1 : Microsoft.Office.Tools.Ribbon.RibbonBase
    {
        private static bool IsIkkatsuNoEmpty(dynamic s) => s.No == "";

        /// <summary>
        /// True when the element holds at least two td cells.
        /// </summary>
        private static bool HasKenbanCells(AngleSharp.Dom.IElement td) => ((AngleSharp.Dom.IParentNode)td).QuerySelectorAll("td").Length >= 2;

        /// <summary>
        /// Rows with more than two cells read columns 1, 3, 4 and 5. Shorter rows read columns 1
        /// and 2, and lengths and mount stay empty. The first cell is returned only as type, with
        /// hyphens and spaces removed.
        /// </summary>
        private static (string, string, string, string) ParseKenbanRow(AngleSharp.Dom.IElement item)
        {
            string no = "";
            string type = "";
            string lengths = "";
            string num = "";
            string mount = "";
            if (((AngleSharp.Dom.IParentNode)item).QuerySelectorAll("td").Length > 2)
            {
                no = ((AngleSharp.Dom.INode)((AngleSharp.Dom.IParentNode)item).QuerySelector("td:nth-child(1)"))?.TextContent;
                type = no.Replace("-", "").Replace(" ", "").Trim();
                // Line breaks and tabs are dropped and each br becomes a space, so
                // "1200<br>\n1500" gives "1200 1500".
                lengths = ((AngleSharp.Dom.IParentNode)item).QuerySelector("td:nth-child(3)")?.InnerHtml.Replace("\t", "").Replace("\r\n", "").Replace("\r", "").Replace("\n", "").Replace("<br>", " ").Trim();
                num = ((AngleSharp.Dom.INode)((AngleSharp.Dom.IParentNode)item).QuerySelector("td:nth-child(4)"))?.TextContent;
                mount = ((AngleSharp.Dom.INode)((AngleSharp.Dom.IParentNode)item).QuerySelector("td:nth-child(5)"))?.TextContent;
            }
            else
            {
                no = ((AngleSharp.Dom.INode)((AngleSharp.Dom.IParentNode)item).QuerySelector("td:nth-child(1)")).TextContent;
                type = no.Replace("-", "").Replace(" ", "").Trim();
                lengths = "";
                num = ((AngleSharp.Dom.INode)((AngleSharp.Dom.IParentNode)item).QuerySelector("td:nth-child(2)"))?.TextContent;
                mount = "";
            }

            return (type, lengths, num, mount);
        }

        private static bool HasPapereqValue(Microsoft.Office.Interop.Excel.Range y) => y.Value2 != null;
    }
}
