// Stand-in for Syncfusion.SfDataGrid.XForms: a plain Xamarin.Forms view (no drawing) with the properties, columns and events the app's XAML and code use.
using System;
using System.Collections.ObjectModel;
using Syncfusion.Data;
using Syncfusion.GridCommon.ScrollAxis;
using Xamarin.Forms;

namespace Syncfusion.SfDataGrid.XForms
{
    public class SfDataGrid : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(object), typeof(SfDataGrid), null);
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfDataGrid), null, BindingMode.TwoWay);
        public object ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }

        public bool AllowDraggingColumn { get; set; }
        public bool AllowDraggingRow { get; set; }
        public bool AllowGroupExpandCollapse { get; set; }
        public bool AllowSorting { get; set; }
        public bool AllowSwiping { get; set; }
        public bool AutoGenerateColumns { get; set; }
        public ColumnSizer ColumnSizer { get; set; }
        public ScrollingMode ScrollingMode { get; set; }
        public SelectionMode SelectionMode { get; set; }
        public double HeaderRowHeight { get; set; }
        public double RowHeight { get; set; } = 50;
        public string GroupCaptionTextFormat { get; set; }
        public DataGridStyle GridStyle { get; set; } = new DataGridStyle();
        public ObservableCollection<GridColumn> Columns { get; } = new ObservableCollection<GridColumn>();
        public ObservableCollection<GroupColumnDescription> GroupColumnDescriptions { get; } = new ObservableCollection<GroupColumnDescription>();
        public ObservableCollection<object> SortColumnDescriptions { get; } = new ObservableCollection<object>();
        /// <summary>
        /// BeginInit and EndInit do nothing here, so no refresh is deferred or run, unlike the real
        /// grid's view.
        /// </summary>
        public ICollectionViewAdv View { get; } = new GridView();

        /// <summary>
        /// Nothing in this stub raises these events; the real grid raises them from touches and
        /// drags.
        /// </summary>
        public event EventHandler<GridTappedEventArgs> GridTapped;
        public event EventHandler<GridLongPressedEventArgs> GridLongPressed;
        public event EventHandler<QueryRowDraggingEventArgs> QueryRowDragging;

        /// <summary>
        /// Only the row index counts here, times RowHeight, with x always 0; the real grid works
        /// the point out from its laid-out, scrolled rows and columns.
        /// </summary>
        public Point RowColumnIndexToPoint(RowColumnIndex rowColumnIndex) => new Point(0, rowColumnIndex.RowIndex * RowHeight);

        class GridView : ICollectionViewAdv
        {
            public void BeginInit() { }
            public void EndInit() { }
        }
    }

    public abstract class GridColumn : BindableObject
    {
        public static readonly BindableProperty HeaderTextProperty = BindableProperty.Create(nameof(HeaderText), typeof(string), typeof(GridColumn), null);
        public string HeaderText { get => (string)GetValue(HeaderTextProperty); set => SetValue(HeaderTextProperty, value); }
        public string MappingName { get; set; }
        public bool IsHidden { get; set; }
        public LineBreakMode LineBreakMode { get; set; }
        public double HeaderCellTextSize { get; set; }
        public FontAttributes HeaderFontAttribute { get; set; }
    }

    public class GridTextColumn : GridColumn { }

    public class GridTemplateColumn : GridColumn
    {
        public DataTemplate CellTemplate { get; set; }
    }

    public class GroupColumnDescription : BindableObject
    {
        public string ColumnName { get; set; }
    }

    public enum GridLinesVisibility { Horizontal, Both }

    public class DataGridStyle
    {
        public virtual GridLinesVisibility GetGridLinesVisibility() => GridLinesVisibility.Horizontal;
    }

    public enum ColumnSizer { Star, SizeToHeader, Auto }
    public enum ScrollingMode { Pixel, PixelLine }
    public enum SelectionMode { None, SingleDeselect }
    public enum QueryRowDraggingReason { DragEnded }

    public class GridTappedEventArgs : EventArgs { }

    public class GridLongPressedEventArgs : EventArgs
    {
        public object RowData { get; set; }
    }

    public class GridViewCreatedEventArgs : EventArgs { }

    public class QueryRowDraggingEventArgs : EventArgs
    {
        public QueryRowDraggingReason Reason { get; set; }
        public int From { get; set; }
        public int To { get; set; }
        public object RowData { get; set; }
        public object CurrentRowData { get; set; }
        public Point Position { get; set; }
    }
}
