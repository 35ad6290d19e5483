/*
 * Builds in code a page that lists a workout's sets, grouped by SetNumber, in a Syncfusion list
 * with a floating add button laid over it. Everything binds to the SetsPageModel held in
 * BindingContext. Long-press action sheets and swipes map to model commands that remove, repeat or
 * move a set, and locked workouts ignore both. Scrolling shows or hides the add button, and a
 * toolbar item collapses every group. InitializeComponent must run before any handler, since the
 * handlers use the list and button fields it creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FreshMvvm;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Syncfusion.ListView.XForms;
using FFImageLoading.Transformations;
using Fitness.Shared.Resx;
using Fitness.Shared.Convertors;
using Fitness.Shared.Components;
using Fitness.Shared.Database.Model;
using ixvaTec.Pages.ContentViews.Shared;
using PopupEssentials;
using PopupEssentials.Models;
using Xamarin.Essentials;
using Rg.Plugins.Popup.Extensions;

using DeviceInfo = Xamarin.Essentials.DeviceInfo;
using iOS = Xamarin.Forms.PlatformConfiguration.iOS;
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;
using Syncfusion.DataSource.Extensions;
using Xamarin.Forms.PancakeView;

namespace ixvaTec
{
	public partial class SetsPage : ContentPage
	{
        private SetsPage mySetsPage;
        private ToolbarItem btnDetails;
        private ToolbarItem btnCollapseAll;
        private DataTemplate GroupHeaderTemplate;
        private AbsoluteLayout Popup;
        private SfListView listSets;
        private XFNumericUpDownEntry.Shared.ImageButton btnAdd;

        /// <summary>
        /// Null until BindingContext is a SetsPageModel, so the handlers that read vm depend on the
        /// model being bound first.
        /// </summary>
        private SetsPageModel vm => BindingContext as SetsPageModel;
        /// <summary>
        /// Only a value equal to true locks the workout; anything else counts as unlocked.
        /// </summary>
        private bool IsLocked => vm.Workout.isLocked == true;
        public SetsPage()
		{
            InitializeComponent();

            // Keeps the page content inside the iOS safe area.
            On<iOS>().SetUseSafeArea(true);
		}

        /// <summary>
        /// Resources are registered before the templates that read them run, and GrdSwapStyle is
        /// not added here, so the swipe template relies on it coming from the merged SwapStyles
        /// dictionary.
        /// </summary>
        private void InitializeComponent()
        {
            mySetsPage = this;
            SetBinding(TitleProperty, new Binding("Title", BindingMode.OneWay));

            var resources = new ResourceDictionary();
            Resources = resources;
            resources.MergedDictionaries.Add(new ResDics.SwapStyles());

            var swipeSetTemplate = new DataTemplate(LoadSwipeSetTemplate);
            var inverseBooleanConvertor = new InverseBooleanConvertor();
            resources.Add("SwipeSetTemplate", swipeSetTemplate);
            resources.Add("RestTimeConverter", new RestTimeConverter());
            resources.Add("BoolToImageConverter", new BoolToImageConverter());
            resources.Add("SetCountConvertor", new SetCountConvertor());
            resources.Add("RepsOrTimeConvertor", new RepsOrTimeConvertor());
            resources.Add("InverseBooleanConvertor", inverseBooleanConvertor);

            var entryStyle = new Style(typeof(XFNumericUpDownEntry.Shared.CustomEntry));
            entryStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 50d });
            entryStyle.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = 50d });
            entryStyle.Setters.Add(new Setter { Property = InputView.KeyboardProperty, Value = Keyboard.Numeric });
            entryStyle.Setters.Add(new Setter { Property = Entry.TextColorProperty, Value = Color.Black });
            entryStyle.Setters.Add(new Setter { Property = Entry.FontAttributesProperty, Value = FontAttributes.Bold });
            entryStyle.Setters.Add(new Setter { Property = Entry.FontSizeProperty, Value = 30d });
            entryStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.White });
            entryStyle.Setters.Add(new Setter { Property = XFNumericUpDownEntry.Shared.CustomEntry.BorderRadiusProperty, Value = 5f });
            entryStyle.Setters.Add(new Setter { Property = XFNumericUpDownEntry.Shared.CustomEntry.BorderWidthProperty, Value = 2f });
            entryStyle.Setters.Add(new Setter { Property = XFNumericUpDownEntry.Shared.CustomEntry.BorderColorProperty, Value = Color.Silver });
            entryStyle.Setters.Add(new Setter { Property = XFNumericUpDownEntry.Shared.CustomEntry.LeftPaddingProperty, Value = 10 });
            entryStyle.Setters.Add(new Setter { Property = XFNumericUpDownEntry.Shared.CustomEntry.RightPaddingProperty, Value = 10 });
            entryStyle.Setters.Add(new Setter { Property = Entry.PlaceholderColorProperty, Value = Color.Gray });
            resources.Add("entryStyle", entryStyle);

            GroupHeaderTemplate = new DataTemplate(LoadGroupHeaderTemplate);
            resources.Add("GroupHeaderTemplate", GroupHeaderTemplate);

            btnDetails = new ToolbarItem
            {
                Icon = "info.png",
                Order = Device.RuntimePlatform == Device.iOS ? ToolbarItemOrder.Primary : ToolbarItemOrder.Secondary,
                Text = "Info"
            };
            btnDetails.SetBinding(MenuItem.CommandProperty, "ShowExercisesCommand");
            ToolbarItems.Add(btnDetails);

            btnCollapseAll = new ToolbarItem
            {
                Text = (string)((Xamarin.Forms.Xaml.IMarkupExtension)new TranslateExtension { Text = "Collapse" }).ProvideValue(null)
            };
            btnCollapseAll.Clicked += btnCollapseAll_Clicked;
            ToolbarItems.Add(btnCollapseAll);

            Popup = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            double swipeDistance = Device.Idiom == TargetIdiom.Phone ? 250 : Device.Idiom == TargetIdiom.Tablet ? 350 : 400;

            var dataSource = new Syncfusion.DataSource.DataSource();
            dataSource.GroupDescriptors.Add(new Syncfusion.DataSource.GroupDescriptor { PropertyName = "SetNumber" });

            listSets = new SfListView
            {
                AllowGroupExpandCollapse = true,
                AllowSwiping = true,
                AutoFitMode = AutoFitMode.Height,
                BackgroundColor = Color.White,
                GroupHeaderTemplate = GroupHeaderTemplate,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsEnabled = true,
                IsStickyFooter = false,
                IsStickyHeader = false,
                ItemSpacing = new Thickness(1),
                LeftSwipeTemplate = swipeSetTemplate,
                RightSwipeTemplate = swipeSetTemplate,
                SelectionMode = Syncfusion.ListView.XForms.SelectionMode.Multiple,
                SwipeOffset = swipeDistance,
                SwipeThreshold = swipeDistance,
                VerticalOptions = LayoutOptions.FillAndExpand,
                DataSource = dataSource,
                LayoutManager = new LinearLayout(),
                ItemTemplate = new DataTemplate(LoadSetItemTemplate)
            };
            AbsoluteLayout.SetLayoutBounds(listSets, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(listSets, AbsoluteLayoutFlags.All);
            listSets.SetBinding(SfListView.ItemsSourceProperty, "WorkoutSetMappings");
            listSets.SetBinding(SfListView.SelectedItemProperty, "SelectedItem");
            listSets.ItemHolding += listSets_ItemHolding;
            listSets.ScrollStateChanged += ScrollRows_Changed;
            listSets.SwipeEnded += listSets_SwipeEnded;
            Popup.Children.Add(listSets);

            btnAdd = new XFNumericUpDownEntry.Shared.ImageButton
            {
                Margin = new Thickness(10)
            };
            AbsoluteLayout.SetLayoutBounds(btnAdd, new Rectangle(1, 1, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(btnAdd, AbsoluteLayoutFlags.PositionProportional);
            btnAdd.SetBinding(XFNumericUpDownEntry.Shared.ImageButton.CommandProperty, "NewSet");
            btnAdd.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReadOnly", converter: inverseBooleanConvertor));
            btnAdd.SetValue(FFImageLoading.Forms.CachedImage.SourceProperty, new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("resource://Fitness.Shared.Images.Icons.addFab.svg?assembly=Fitness.Shared"));
            Popup.Children.Add(btnAdd);

            Content = Popup;
        }

        /// <summary>
        /// Both swipe directions share this one template.
        /// </summary>
        object LoadSwipeSetTemplate()
        {
            // The band behind a swiped set; SwipeEnded runs the remove or repeat command.
            var grid = new Grid { Style = (Style)Resources["GrdSwapStyle"] };
            // A dynamic resource, so the band follows later changes to backgroundColor.
            grid.SetDynamicResource(BackgroundColorProperty, "backgroundColor");
            return grid;
        }

        object LoadGroupHeaderTemplate() => new ViewCell { View = new _workoutGroupHeader() };

        object LoadSetItemTemplate() => new ajh { root = this }.LoadDataTemplate();

        public void entRepsCompleted(object sender, EventArgs e)
        {
        }

        void ScrollRows_Changed(System.Object sender, Syncfusion.ListView.XForms.ScrollStateChangedEventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (Device.RuntimePlatform != "Android") Device.BeginInvokeOnMainThread(() => listSets.SelectedItem = e.OldItems);
                // The add button shows only once the last visible row reaches the item count, e.g.
                // first index 8 plus 5 visible against 13 items, and never on a read-only workout.
                // This keeps the floating button from covering rows while scrolling.
                if ((e.FirstVisibleIndex + e.VisibleItemsCount) >= listSets.ItemCount) btnAdd.IsVisible = !vm.IsReadOnly;
                else btnAdd.IsVisible = false;
            });
        }
        /// <summary>
        /// A long press offers Remove and Repeat on every row, plus Up Set and Down Set on rows
        /// after the first.
        /// </summary>
        async void listSets_ItemHolding(System.Object sender, Syncfusion.ListView.XForms.ItemHoldingEventArgs e)
        {
            // Returns before the sheet is shown, so a locked workout gets no action sheet.
            if (IsLocked) return;
            var myData = e.ItemData as WorkoutSetMapping;
            if (myData == null) return;

            var actions = new List<Actions> { new Actions { Name = "Remove" }, new Actions { Name = "Repeat" } };
            // Row 0 cannot be moved, so it gets only the first two actions.
            if (e.RowIndex != 0)
            {
                actions.Add(new Actions { Name = "Up Set" });
                actions.Add(new Actions { Name = "Down Set" });
            }

            switch (await PromptDialogs.DisplayActionSheet(actions))
            {
                case "Remove":
                    vm.RemoveSetCmd.Execute(myData);
                    break;
                case "Repeat":
                    vm.ReuseSetCommand.Execute(myData);
                    break;
                case "Down Set":
                    // Set 1 is ignored here, e.g. SetNumber 1 fails the check and nothing runs.
                    if (myData.SetNumber > 1) vm.SetDownCommand.Execute(myData);
                    break;
                case "Up Set":
                    // Moving a set up is ignored once it is the last set.
                    if (myData.SetNumber < vm.WorkoutSetMappings.Count) vm.SetUpCommand.Execute(myData);
                    break;
            }
        }

        /// <summary>
        /// Left swipes remove the set and right swipes repeat it, using the same commands as the
        /// action sheet.
        /// </summary>
        private void listSets_SwipeEnded(Object sender, Syncfusion.ListView.XForms.SwipeEndedEventArgs e)
        {
            if (IsLocked) return;

            try
            {
                if (e.SwipeDirection == Syncfusion.ListView.XForms.SwipeDirection.Left)
                {
                    var myData = (e.ItemData as WorkoutSetMapping);

                    vm.RemoveSetCmd.Execute(myData);
                }
                else if (e.SwipeDirection == Syncfusion.ListView.XForms.SwipeDirection.Right)
                {
                    var myData = (e.ItemData as WorkoutSetMapping);
                    // Returns before the selection is cleared, so a right swipe with no set leaves
                    // everything unchanged.
                    if (myData == null) return;
                    (sender as SfListView).SelectedItem = null;

                    vm.ReuseSetCommand.Execute(myData);
                }
                
            }
            catch (Exception ex)
            {
                // Any failure from a command is reported rather than thrown out of the event.
                ExceptionComponent.Report(ex);
            }
        }

        private void btnCollapseAll_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Only the groups currently displayed are collapsed, and any exception in the loop
                // is ignored.
                foreach (var group in listSets.DisplayGroups)
                {
                    group.IsExpand = false;
                }
            }
            catch
            {
            }
        }
    }
}
