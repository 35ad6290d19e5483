/*
 * Builds the drawer menu from the pages registered with the container. Each AddPageWithIcon call
 * registers a page under its title and adds a matching menu entry. CreateMenuPage shows those
 * entries in a list grouped by their Menu value. Selecting an entry swaps Detail to the page
 * registered under that title and closes the drawer.
 */
using System.Collections.ObjectModel;
using FreshMvvm;
using Syncfusion.DataSource;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;

namespace ixvaTec.Helpers.Controls
{
    // The app's menu: the drawer page lists the pages grouped by menu, each with its icon and
    // description, under the profile header; picking one shows its page.
    public class ThemedMasterDetailNavigationContainer : FreshMasterDetailNavigationContainer
    {
        public class MenuEntry
        {
            public string Title { get; set; }
            public string IconSource { get; set; }
            public string Detail { get; set; }
            public string Menu { get; set; }
        }

        public ObservableCollection<MenuEntry> MenuEntries { get; } = new ObservableCollection<MenuEntry>();

        public ThemedMasterDetailNavigationContainer(string navigationServiceName) : base(navigationServiceName)
        {
        }

        /// <summary>
        /// The title links the entry to its page, because selection looks the page up by it; it
        /// must equal the title passed to AddPage.
        /// </summary>
        public void AddPageWithIcon<T>(string title, string icon, object data = null, string bubbleImgDescription = null, string menu = null) where T : FreshBasePageModel
        {
            AddPage<T>(title, data);
            MenuEntries.Add(new MenuEntry { Title = title, IconSource = icon, Detail = bubbleImgDescription, Menu = menu });
        }

        protected override void CreateMenuPage(string menuPageTitle, string menuIcon = null)
        {
            var listView = new SfListView
            {
                ItemsSource = MenuEntries,
                HeaderTemplate = new DataTemplate(typeof(MasterPageHeader)),
                GroupHeaderTemplate = new DataTemplate(typeof(MasterPageGroupHeaderTemplate)),
                ItemTemplate = new DataTemplate(typeof(MasterPageViewCell))
            };
            // Entries with the same Menu value share one group header, in the order they were
            // added.
            listView.DataSource.GroupDescriptors.Add(new GroupDescriptor { PropertyName = nameof(MenuEntry.Menu) });
            listView.PropertyChanged += (sender, e) =>
            {
                // Only MenuEntry selections react. A title with no registered page makes the Pages
                // lookup throw.
                if (e.PropertyName == nameof(SfListView.SelectedItem) && listView.SelectedItem is MenuEntry entry)
                {
                    Detail = Pages[entry.Title];
                    IsPresented = false;
                }
            };
            Master = new MasterDrawerPage(menuPageTitle, listView) { IconImageSource = menuIcon };
        }
    }
}
