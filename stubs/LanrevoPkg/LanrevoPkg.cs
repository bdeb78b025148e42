// Stand-in for the LanrevoPkg library (touch UI fields of a sheet), not the real package: TouchUI writes
// its company and each linkage's company into the row below the sheet's used range.
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;

namespace LanrevoPkg
{
    public class BaseLinkage
    {
        public string Company { get; set; }
    }

    public class LanrevoLinkage : BaseLinkage { }

    public class TouchUI
    {
        private readonly _Worksheet sheet;
        public TouchUI(_Worksheet sheet) { this.sheet = sheet; }
        public string Company { get; set; }
        public List<BaseLinkage> Linkages { get; set; }

        public Task SetFieldAsync()
        {
            var used = sheet.UsedRange;
            int row = used.Row + used.Rows.Count;
            sheet.Cells[row, 1].Value2 = Company;
            for (int i = 0; i < Linkages.Count; i++) sheet.Cells[row, i + 2].Value2 = Linkages[i].Company;
            return Task.CompletedTask;
        }
    }
}
