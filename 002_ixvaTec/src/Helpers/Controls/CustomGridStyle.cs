/*
 * Data grid style that always asks for both horizontal and vertical grid lines.
 */
using Syncfusion.SfDataGrid.XForms;

namespace ixvaTec.Helpers.Controls
{
    public class CustomGridStyle : DataGridStyle
    {
        public override GridLinesVisibility GetGridLinesVisibility()
        {
           
            return GridLinesVisibility.Both;
        }
    }
}
