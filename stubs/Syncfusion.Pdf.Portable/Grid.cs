// Stand-in for Syncfusion.Pdf.Portable (Syncfusion.Pdf.Grid): a grid of header and body rows drawn as a simple bordered table (nested grids inside cells), breaking onto new pages.
using System;
using System.Collections.Generic;
using System.Linq;
using PdfSharp.Drawing;
using Syncfusion.Drawing;
using Syncfusion.Pdf.Graphics;

namespace Syncfusion.Pdf.Grid
{
    public enum PdfGridBuiltinStyle { PlainTable5 }

    public class PdfGrid
    {
        const double Padding = 2;
        static readonly XPen BorderPen = new XPen(XColors.Gray, 0.5);
        static PdfFont defaultFont;

        public PdfGrid()
        {
            Headers = new PdfGridHeaderCollection(this);
            Rows = new PdfGridRowCollection(this);
        }

        public PdfGridColumnCollection Columns { get; } = new PdfGridColumnCollection();
        public PdfGridHeaderCollection Headers { get; }
        public PdfGridRowCollection Rows { get; }
        public PdfGridStyle Style { get; set; }

        // The table is always drawn plain: thin borders, the rows' own fonts and backgrounds.
        public void ApplyBuiltinStyle(PdfGridBuiltinStyle gridStyle) { }

        public void Draw(PdfPage page, PointF location)
        {
            double width = page.GetClientSize().Width - location.X, y = location.Y;
            foreach (var row in Headers.List.Concat(Rows.List))
            {
                var height = RowHeight(row, width);
                if (y > 0 && y + height > page.GetClientSize().Height)
                {
                    page = page.Document.Pages.Add();
                    y = 0;
                }
                var top = y;
                page.Graphics.Ops.Add((g, n, c) => DrawRow(g, row, location.X, top, width));
                y += height;
            }
        }

        double Height(double width) => Headers.List.Concat(Rows.List).Sum(r => RowHeight(r, width));

        void DrawAt(XGraphics g, double x, double y, double width)
        {
            foreach (var row in Headers.List.Concat(Rows.List))
            {
                DrawRow(g, row, x, y, width);
                y += RowHeight(row, width);
            }
        }

        XFont FontOf(PdfGridRow row) => (row.Style?.Font ?? Style?.Font ?? (defaultFont ??= new PdfStandardFont(PdfFontFamily.Helvetica, 8))).XFont;

        IEnumerable<(PdfGridCell Cell, double X, double Width)> Layout(PdfGridRow row, double x, double width)
        {
            var columnWidth = width / Math.Max(1, Columns.Count);
            for (int i = 0, span; i < row.Cells.Count; i += span)
            {
                span = Math.Clamp(row.Cells[i].ColumnSpan, 1, row.Cells.Count - i);
                yield return (row.Cells[i], x, columnWidth * span);
                x += columnWidth * span;
            }
        }

        double RowHeight(PdfGridRow row, double width)
        {
            var text = FontOf(row).GetHeight() + 2 * Padding;
            return Layout(row, 0, width).Select(c => c.Cell.Value is PdfGrid inner ? inner.Height(c.Width) : text).DefaultIfEmpty(text).Max();
        }

        void DrawRow(XGraphics g, PdfGridRow row, double x, double y, double width)
        {
            var font = FontOf(row);
            var background = row.Style?.BackgroundBrush ?? Style?.BackgroundBrush;
            var height = RowHeight(row, width);
            foreach (var (cell, cellX, cellWidth) in Layout(row, x, width))
            {
                var bounds = new XRect(cellX, y, cellWidth, height);
                if (background != null && !(background is PdfSolidBrush { IsTransparent: true }))
                    g.DrawRectangle(background.XBrush, bounds);
                g.DrawRectangle(BorderPen, bounds);
                if (cell.Value is PdfGrid inner)
                    inner.DrawAt(g, cellX, y, cellWidth);
                else if (cell.Value != null)
                {
                    var state = g.Save();
                    g.IntersectClip(bounds);
                    g.DrawString(cell.Value.ToString(), font, XBrushes.Black, cellX + Padding, y + Padding, XStringFormats.TopLeft);
                    g.Restore(state);
                }
            }
        }
    }

    public class PdfGridColumnCollection
    {
        public int Count { get; private set; }
        /// <summary>
        /// Columns are only counted here. Every column gets an equal share of the width, with no
        /// per-column width, unlike Syncfusion's grid.
        /// </summary>
        public void Add(int count) => Count += count;
    }

    public class PdfGridHeaderCollection
    {
        readonly PdfGrid grid;
        internal readonly List<PdfGridRow> List = new List<PdfGridRow>();
        internal PdfGridHeaderCollection(PdfGrid grid) => this.grid = grid;

        public PdfGridRow this[int index] => List[index];

        public void Add(int count)
        {
            for (int i = 0; i < count; i++)
                List.Add(new PdfGridRow(grid.Columns.Count));
        }
    }

    public class PdfGridRowCollection
    {
        readonly PdfGrid grid;
        internal readonly List<PdfGridRow> List = new List<PdfGridRow>();
        internal PdfGridRowCollection(PdfGrid grid) => this.grid = grid;

        public PdfGridRow Add()
        {
            var row = new PdfGridRow(grid.Columns.Count);
            List.Add(row);
            return row;
        }
    }

    public class PdfGridRow
    {
        internal PdfGridRow(int columns) => Cells = Enumerable.Range(0, columns).Select(_ => new PdfGridCell()).ToList();
        public IReadOnlyList<PdfGridCell> Cells { get; }
        public PdfGridRowStyle Style { get; set; }
    }

    public class PdfGridCell
    {
        public object Value { get; set; }
        /// <summary>
        /// RowSpan is never read, so a cell covers one row whatever is set, unlike Syncfusion's
        /// grid.
        /// </summary>
        public int RowSpan { get; set; } = 1;
        public int ColumnSpan { get; set; } = 1;
    }

    public class PdfGridStyle
    {
        public PdfFont Font { get; set; }
        public PdfBrush BackgroundBrush { get; set; }
    }

    public class PdfGridRowStyle
    {
        public PdfFont Font { get; set; }
        public PdfBrush BackgroundBrush { get; set; }
    }

    public class PdfGridCellStyle
    {
        /// <summary>
        /// Nothing reads these borders. Cells always get the thin gray border.
        /// </summary>
        public PdfBorders Borders { get; } = new PdfBorders();
    }

    public class PdfBorders
    {
        public PdfPen All { get; set; }
    }
}
