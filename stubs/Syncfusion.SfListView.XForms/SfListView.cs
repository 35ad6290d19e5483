// Stand-in for Syncfusion.SfListView.XForms: a plain Xamarin.Forms view (no drawing) whose DataSource groups and sorts ItemsSource; a change of SelectedItems raises SelectionChanged, as a touch that selects an item does; other events are raised only by a user's touch, so never here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Syncfusion.DataSource.Extensions;
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
    public enum SelectionMode { None, Single, SingleDeselect, Multiple }
    public enum Orientation { Vertical, Horizontal }
    public enum AutoFitMode { Height, DynamicHeight }
    public enum LoadMoreOption { None, Auto }
    public enum LoadMorePosition { End }
    public enum TouchGesture { Tap }
    public enum ScrollState { Idle, Fling }
    public enum SwipeDirection { Left, Right }
    public enum ItemType { Footer }

    public class SfListView : View
    {
        /// <summary>
        /// Every change to SelectedItems here raises SelectionChanged, including changes made by
        /// code; the real list view raises it only for selections made through its UI. A Clear
        /// resets the collection with no old or new items, so both lists come out empty.
        /// SelectedItem is not kept in step with SelectedItems.
        /// </summary>
        public SfListView() => SelectedItems.CollectionChanged += (s, e) => SelectionChanged?.Invoke(this, new ItemSelectionChangedEventArgs
        { AddedItems = e.NewItems?.Cast<object>().ToList() ?? new List<object>(), RemovedItems = e.OldItems?.Cast<object>().ToList() ?? new List<object>() });

        public static readonly BindableProperty ItemsSourceProperty = Create<object>(nameof(ItemsSource),
            changed: (b, o, n) => { if (((SfListView)b).DataSource is DataSource.DataSource dataSource) dataSource.Source = n as IEnumerable; });
        public static readonly BindableProperty DataSourceProperty = BindableProperty.Create(nameof(DataSource), typeof(DataSource.DataSource), typeof(SfListView),
            defaultValueCreator: b => new DataSource.DataSource { Source = ((SfListView)b).ItemsSource as IEnumerable },
            propertyChanged: (b, o, n) => { if (n is DataSource.DataSource dataSource) dataSource.Source = ((SfListView)b).ItemsSource as IEnumerable; });
        public static readonly BindableProperty LayoutManagerProperty = BindableProperty.Create(nameof(LayoutManager), typeof(LayoutBase), typeof(SfListView),
            defaultValueCreator: b => new LinearLayout());
        public static readonly BindableProperty SelectedItemProperty = Create<object>(nameof(SelectedItem), mode: BindingMode.TwoWay);
        public static readonly BindableProperty SelectionModeProperty = Create(nameof(SelectionMode), SelectionMode.Single);
        public static readonly BindableProperty SelectionGestureProperty = Create<TouchGesture>(nameof(SelectionGesture));
        public static readonly BindableProperty SelectionBackgroundColorProperty = Create<Color>(nameof(SelectionBackgroundColor));
        public static readonly BindableProperty ItemTemplateProperty = Create<DataTemplate>(nameof(ItemTemplate));
        public static readonly BindableProperty HeaderTemplateProperty = Create<DataTemplate>(nameof(HeaderTemplate));
        public static readonly BindableProperty FooterTemplateProperty = Create<DataTemplate>(nameof(FooterTemplate));
        public static readonly BindableProperty GroupHeaderTemplateProperty = Create<DataTemplate>(nameof(GroupHeaderTemplate));
        public static readonly BindableProperty LeftSwipeTemplateProperty = Create<DataTemplate>(nameof(LeftSwipeTemplate));
        public static readonly BindableProperty RightSwipeTemplateProperty = Create<DataTemplate>(nameof(RightSwipeTemplate));
        public static readonly BindableProperty LoadMoreTemplateProperty = Create<DataTemplate>(nameof(LoadMoreTemplate));
        public static readonly BindableProperty LoadMoreCommandProperty = Create<ICommand>(nameof(LoadMoreCommand));
        public static readonly BindableProperty LoadMoreCommandParameterProperty = Create<object>(nameof(LoadMoreCommandParameter));
        public static readonly BindableProperty LoadMoreOptionProperty = Create<LoadMoreOption>(nameof(LoadMoreOption));
        public static readonly BindableProperty LoadMorePositionProperty = Create<LoadMorePosition>(nameof(LoadMorePosition));
        public static readonly BindableProperty IsBusyProperty = Create<bool>(nameof(IsBusy));
        public static readonly BindableProperty AllowSwipingProperty = Create<bool>(nameof(AllowSwiping));
        public static readonly BindableProperty AllowGroupExpandCollapseProperty = Create<bool>(nameof(AllowGroupExpandCollapse));
        public static readonly BindableProperty AllowKeyboardNavigationProperty = Create<bool>(nameof(AllowKeyboardNavigation));
        public static readonly BindableProperty AutoFitModeProperty = Create<AutoFitMode>(nameof(AutoFitMode));
        public static readonly BindableProperty OrientationProperty = Create<Orientation>(nameof(Orientation));
        public static readonly BindableProperty IsScrollBarVisibleProperty = Create(nameof(IsScrollBarVisible), true);
        public static readonly BindableProperty IsStickyHeaderProperty = Create<bool>(nameof(IsStickyHeader));
        public static readonly BindableProperty IsStickyFooterProperty = Create<bool>(nameof(IsStickyFooter));
        public static readonly BindableProperty ItemSizeProperty = Create(nameof(ItemSize), 40d);
        public static readonly BindableProperty FooterSizeProperty = Create(nameof(FooterSize), 40d);
        public static readonly BindableProperty ItemSpacingProperty = Create<Thickness>(nameof(ItemSpacing));
        public static readonly BindableProperty SwipeOffsetProperty = Create(nameof(SwipeOffset), 100d);
        public static readonly BindableProperty SwipeThresholdProperty = Create(nameof(SwipeThreshold), 100d);
        public static readonly BindableProperty LeftSwipeOffsetProperty = Create<double>("LeftSwipeOffset");
        public static readonly BindableProperty RightSwipeOffsetProperty = Create<double>("RightSwipeOffset");

        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler<ItemDoubleTappedEventArgs> ItemDoubleTapped;
        public event EventHandler<ItemHoldingEventArgs> ItemHolding;
        public event EventHandler<ItemSelectionChangedEventArgs> SelectionChanged;
        public event EventHandler<SwipingEventArgs> Swiping;
        public event EventHandler<SwipeEndedEventArgs> SwipeEnded;
        public event EventHandler<ScrollStateChangedEventArgs> ScrollStateChanged;

        public object ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataSource.DataSource DataSource { get => (DataSource.DataSource)GetValue(DataSourceProperty); set => SetValue(DataSourceProperty, value); }
        public LayoutBase LayoutManager { get => (LayoutBase)GetValue(LayoutManagerProperty); set => SetValue(LayoutManagerProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public ObservableCollection<object> SelectedItems { get; } = new ObservableCollection<object>();
        public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public TouchGesture SelectionGesture { get => (TouchGesture)GetValue(SelectionGestureProperty); set => SetValue(SelectionGestureProperty, value); }
        public Color SelectionBackgroundColor { get => (Color)GetValue(SelectionBackgroundColorProperty); set => SetValue(SelectionBackgroundColorProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public DataTemplate HeaderTemplate { get => (DataTemplate)GetValue(HeaderTemplateProperty); set => SetValue(HeaderTemplateProperty, value); }
        public DataTemplate FooterTemplate { get => (DataTemplate)GetValue(FooterTemplateProperty); set => SetValue(FooterTemplateProperty, value); }
        public DataTemplate GroupHeaderTemplate { get => (DataTemplate)GetValue(GroupHeaderTemplateProperty); set => SetValue(GroupHeaderTemplateProperty, value); }
        public DataTemplate LeftSwipeTemplate { get => (DataTemplate)GetValue(LeftSwipeTemplateProperty); set => SetValue(LeftSwipeTemplateProperty, value); }
        public DataTemplate RightSwipeTemplate { get => (DataTemplate)GetValue(RightSwipeTemplateProperty); set => SetValue(RightSwipeTemplateProperty, value); }
        public DataTemplate LoadMoreTemplate { get => (DataTemplate)GetValue(LoadMoreTemplateProperty); set => SetValue(LoadMoreTemplateProperty, value); }
        public ICommand LoadMoreCommand { get => (ICommand)GetValue(LoadMoreCommandProperty); set => SetValue(LoadMoreCommandProperty, value); }
        public object LoadMoreCommandParameter { get => GetValue(LoadMoreCommandParameterProperty); set => SetValue(LoadMoreCommandParameterProperty, value); }
        public LoadMoreOption LoadMoreOption { get => (LoadMoreOption)GetValue(LoadMoreOptionProperty); set => SetValue(LoadMoreOptionProperty, value); }
        public LoadMorePosition LoadMorePosition { get => (LoadMorePosition)GetValue(LoadMorePositionProperty); set => SetValue(LoadMorePositionProperty, value); }
        public bool IsBusy { get => (bool)GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }
        public bool AllowSwiping { get => (bool)GetValue(AllowSwipingProperty); set => SetValue(AllowSwipingProperty, value); }
        public bool AllowGroupExpandCollapse { get => (bool)GetValue(AllowGroupExpandCollapseProperty); set => SetValue(AllowGroupExpandCollapseProperty, value); }
        public bool AllowKeyboardNavigation { get => (bool)GetValue(AllowKeyboardNavigationProperty); set => SetValue(AllowKeyboardNavigationProperty, value); }
        public AutoFitMode AutoFitMode { get => (AutoFitMode)GetValue(AutoFitModeProperty); set => SetValue(AutoFitModeProperty, value); }
        public Orientation Orientation { get => (Orientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public bool IsScrollBarVisible { get => (bool)GetValue(IsScrollBarVisibleProperty); set => SetValue(IsScrollBarVisibleProperty, value); }
        public bool IsStickyHeader { get => (bool)GetValue(IsStickyHeaderProperty); set => SetValue(IsStickyHeaderProperty, value); }
        public bool IsStickyFooter { get => (bool)GetValue(IsStickyFooterProperty); set => SetValue(IsStickyFooterProperty, value); }
        public double ItemSize { get => (double)GetValue(ItemSizeProperty); set => SetValue(ItemSizeProperty, value); }
        public double FooterSize { get => (double)GetValue(FooterSizeProperty); set => SetValue(FooterSizeProperty, value); }
        public Thickness ItemSpacing { get => (Thickness)GetValue(ItemSpacingProperty); set => SetValue(ItemSpacingProperty, value); }
        public double SwipeOffset { get => (double)GetValue(SwipeOffsetProperty); set => SetValue(SwipeOffsetProperty, value); }
        public double SwipeThreshold { get => (double)GetValue(SwipeThresholdProperty); set => SetValue(SwipeThresholdProperty, value); }

        public int ItemCount => DataSource.DisplayItems.Count;
        public IEnumerable<GroupResult> DisplayGroups => DataSource.DisplayItems.OfType<GroupResult>();
        internal VisualContainer VisualContainer { get; } = new VisualContainer();

        /// <summary>
        /// Empty here, so no swiped item is reset; the real list view closes the open swipe view.
        /// </summary>
        public void ResetSwipe(bool canAnimate = true)
        {
        }

        public void ExpandAll()
        {
            foreach (var group in DisplayGroups)
                group.IsExpand = true;
        }

        /// <summary>
        /// Empty here, so nothing scrolls; the real list view scrolls the item into view.
        /// </summary>
        public void BringIntoView(object item)
        {
        }

        private static BindableProperty Create<T>(string name, T defaultValue = default, BindingMode mode = BindingMode.OneWay, BindableProperty.BindingPropertyChangedDelegate changed = null)
            => BindableProperty.Create(name, typeof(T), typeof(SfListView), defaultValue, mode, propertyChanged: changed);
    }

    public abstract class LayoutBase : BindableObject
    {
    }

    public class LinearLayout : LayoutBase
    {
        /// <summary>
        /// Empty here, so nothing scrolls; the real layout scrolls to the given row.
        /// </summary>
        public void ScrollToRowIndex(int rowIndex, bool disableAnimation = false)
        {
        }
    }

    public class GridLayout : LayoutBase
    {
        public static readonly BindableProperty SpanCountProperty = BindableProperty.Create(nameof(SpanCount), typeof(int), typeof(GridLayout), 2);

        public int SpanCount { get => (int)GetValue(SpanCountProperty); set => SetValue(SpanCountProperty, value); }
    }

    public class LoadMoreIndicator : View
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(LoadMoreIndicator), Color.Default);
        public static readonly BindableProperty IsRunningProperty = BindableProperty.Create(nameof(IsRunning), typeof(bool), typeof(LoadMoreIndicator), false);

        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public bool IsRunning { get => (bool)GetValue(IsRunningProperty); set => SetValue(IsRunningProperty, value); }
    }

    public class ListViewItem : Grid
    {
        /// <summary>
        /// Nothing in this stub sets IsSelected, so it stays false; the real list view sets it as
        /// items are selected.
        /// </summary>
        public bool IsSelected { get; internal set; }
    }

    public class VisualContainer : View
    {
        internal double ScrollOffset { get; set; }
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public object ItemData { get; internal set; }
    }

    public class ItemDoubleTappedEventArgs : EventArgs
    {
        public object ItemData { get; internal set; }
    }

    public class ItemHoldingEventArgs : EventArgs
    {
        public object ItemData { get; internal set; }
        public ItemType ItemType { get; internal set; }
        public int RowIndex { get; internal set; }
    }

    public class ItemSelectionChangedEventArgs : EventArgs
    {
        public IList<object> AddedItems { get; internal set; }
        public IList<object> RemovedItems { get; internal set; }
    }

    public class SwipingEventArgs : EventArgs
    {
        public int ItemIndex { get; internal set; }
        public double SwipeOffSet { get; internal set; }
        public double SwipeOffset => SwipeOffSet;
        public bool Handled { get; set; }
        public bool Cancel { get; set; }
    }

    public class SwipeEndedEventArgs : EventArgs
    {
        public object ItemData { get; internal set; }
        public SwipeDirection SwipeDirection { get; internal set; }
        public double SwipeOffset { get; internal set; }
        public double SwipeOffSet => SwipeOffset;
        public View SwipeContent { get; set; }
    }

    public class ScrollStateChangedEventArgs : EventArgs
    {
        public ScrollState ScrollState { get; internal set; }
        public int FirstVisibleIndex { get; internal set; }
        public int VisibleItemsCount { get; internal set; }
        public object OldItems { get; internal set; }
    }
}

namespace Syncfusion.ListView.XForms.Control.Helpers
{
    public static class SfListViewHelper
    {
        public static VisualContainer GetVisualContainer(this SfListView listView) => listView.VisualContainer;
    }
}
