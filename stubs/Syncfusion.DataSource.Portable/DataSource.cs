// Stand-in for Syncfusion.DataSource.Portable: a DataSource that really groups and sorts its Source into DisplayItems (group headers followed by their items).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;
using Syncfusion.DataSource.Extensions;

[assembly: InternalsVisibleTo("Syncfusion.SfListView.XForms")]

namespace Syncfusion.DataSource
{
    public enum ListSortDirection { Ascending, Descending }

    public class GroupDescriptor
    {
        public string PropertyName { get; set; }
    }

    public class SortDescriptor
    {
        public string PropertyName { get; set; }
        public ListSortDirection Direction { get; set; }
    }

    public class DisplayItems : ReadOnlyCollection<object>
    {
        internal DisplayItems() : base(new List<object>())
        {
        }

        internal void Reset(IEnumerable<object> rows)
        {
            Items.Clear();
            foreach (var row in rows)
                Items.Add(row);
        }
    }

    public class DataSource
    {
        private static readonly IComparer<object> KeyComparer = Comparer<object>.Create(Compare);
        private IEnumerable source;

        public DataSource()
        {
            GroupDescriptors.CollectionChanged += (s, e) => Refresh();
            SortDescriptors.CollectionChanged += (s, e) => Refresh();
        }

        public ObservableCollection<GroupDescriptor> GroupDescriptors { get; } = new ObservableCollection<GroupDescriptor>();
        public ObservableCollection<SortDescriptor> SortDescriptors { get; } = new ObservableCollection<SortDescriptor>();
        public DisplayItems DisplayItems { get; } = new DisplayItems();

        public IEnumerable Source
        {
            get => source;
            set
            {
                if (source is INotifyCollectionChanged oldSource)
                    oldSource.CollectionChanged -= OnSourceChanged;
                source = value;
                if (source is INotifyCollectionChanged newSource)
                    newSource.CollectionChanged += OnSourceChanged;
                Refresh();
            }
        }

        private void OnSourceChanged(object sender, NotifyCollectionChangedEventArgs e) => Refresh();

        private void Refresh()
        {
            IEnumerable<object> items = source?.Cast<object>().ToList() ?? new List<object>();
            IOrderedEnumerable<object> sorted = null;
            foreach (var sort in SortDescriptors)
            {
                Func<object, object> key = item => GetValue(item, sort.PropertyName);
                var descending = sort.Direction == ListSortDirection.Descending;
                sorted = sorted == null
                    ? (descending ? items.OrderByDescending(key, KeyComparer) : items.OrderBy(key, KeyComparer))
                    : (descending ? sorted.ThenByDescending(key, KeyComparer) : sorted.ThenBy(key, KeyComparer));
            }
            var rows = new List<object>();
            AddRows(rows, (sorted ?? items).ToList(), 0);
            DisplayItems.Reset(rows);
        }

        // Groups the items by the descriptor at this level (keys ascending, or descending when a sort descriptor on the same property says so), each header followed by its rows.
        private void AddRows(List<object> rows, List<object> items, int level)
        {
            if (level == GroupDescriptors.Count)
            {
                rows.AddRange(items);
                return;
            }
            var name = GroupDescriptors[level].PropertyName;
            var groups = items.GroupBy(item => GetValue(item, name));
            var descending = SortDescriptors.Any(s => s.PropertyName == name && s.Direction == ListSortDirection.Descending);
            foreach (var group in descending ? groups.OrderByDescending(g => g.Key, KeyComparer) : groups.OrderBy(g => g.Key, KeyComparer))
            {
                var groupItems = group.ToList();
                rows.Add(new GroupResult(group.Key, groupItems.Count, level + 1));
                AddRows(rows, groupItems, level + 1);
            }
        }

        private static object GetValue(object item, string path)
        {
            foreach (var part in path.Split('.'))
                item = item?.GetType().GetProperty(part)?.GetValue(item);
            return item;
        }

        private static int Compare(object a, object b)
        {
            if (a == null || b == null)
                return a == null ? (b == null ? 0 : -1) : 1;
            return a is IComparable comparable ? comparable.CompareTo(b) : 0;
        }
    }
}

namespace Syncfusion.DataSource.Extensions
{
    public class GroupResult
    {
        internal GroupResult(object key, int count, int level)
        {
            Key = key;
            Count = count;
            Level = level;
        }

        public object Key { get; }
        public int Count { get; }
        public int Level { get; }
        /// <summary>
        /// IsExpand is never read here, so a collapsed group keeps its items in DisplayItems,
        /// unlike Syncfusion's DataSource, which drops them from the display.
        /// </summary>
        public bool IsExpand { get; set; } = true;
    }
}
