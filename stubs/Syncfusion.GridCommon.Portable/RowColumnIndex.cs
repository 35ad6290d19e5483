// Stand-in for Syncfusion.GridCommon.Portable: the row/column index the app passes to the data grid.
namespace Syncfusion.GridCommon.ScrollAxis
{
    public struct RowColumnIndex
    {
        public RowColumnIndex(int rowIndex, int columnIndex) { RowIndex = rowIndex; ColumnIndex = columnIndex; }
        public int RowIndex { get; }
        public int ColumnIndex { get; }
    }
}
