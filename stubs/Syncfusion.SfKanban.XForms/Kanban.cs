// Stand-in for Syncfusion.SfKanban.XForms: a plain Xamarin.Forms view (no drawing) with the columns, cards and events the app's XAML and page models use.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Syncfusion.SfKanban.XForms
{
    public class SfKanban : View
    {
        public static readonly BindableProperty ColumnsProperty = BindableProperty.Create(nameof(Columns), typeof(KanbanColumnCollection), typeof(SfKanban), null);
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(object), typeof(SfKanban), null);
        public KanbanColumnCollection Columns { get => (KanbanColumnCollection)GetValue(ColumnsProperty); set => SetValue(ColumnsProperty, value); }
        public object ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public bool AutoGenerateColumns { get; set; }
        public DataTemplate CardTemplate { get; set; }

        public event EventHandler<KanbanTappedEventArgs> ItemTapped;
        public event EventHandler<KanbanDragEndEventArgs> DragEnd;

        // Test hooks: the user taps a card, or drags it from one place in its column to another.
        public void TapCard(object data) => ItemTapped?.Invoke(this, new KanbanTappedEventArgs { Data = data });
        public void DragCard(object data, int sourceIndex, int targetIndex) => DragEnd?.Invoke(this, new KanbanDragEndEventArgs { Data = data, SourceIndex = sourceIndex, TargetIndex = targetIndex });
    }

    public class KanbanColumn : View
    {
        public string Title { get; set; }
        public IList<object> Categories { get; set; }
        public bool AllowDrag { get; set; }
        public bool AllowDrop { get; set; }
    }

    public class KanbanColumnCollection : ObservableCollection<KanbanColumn> { }

    public class KanbanModel
    {
        public long ID { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string ImageURL { get; set; }
        public object Category { get; set; }
        public object ColorKey { get; set; }
        public string[] Tags { get; set; }
    }

    public class KanbanTappedEventArgs : EventArgs
    {
        public object Data { get; set; }
    }

    public class KanbanDragEndEventArgs : EventArgs
    {
        public object Data { get; set; }
        public int SourceIndex { get; set; }
        public int TargetIndex { get; set; }
    }
}

namespace Syncfusion.XForms.Kanban
{
    // Only imported by the app (nothing used); the namespace must exist.
    internal class NamespaceMarker { }
}
