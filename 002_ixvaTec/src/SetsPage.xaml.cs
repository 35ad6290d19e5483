using System;
using System.Collections.Generic;
using System.Linq;
using FreshMvvm;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Syncfusion.ListView.XForms;
using FFImageLoading.Transformations;
using Fitness.Shared.Resx;
using Fitness.Shared.Classes;
using Fitness.Shared.Constants;
using Fitness.Shared.Convertors;
using PopupEssentials.Abstractions;
using ixvaTec.StaticData;
using Xamarin.Essentials;
using SkiaSharp;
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
        /// Each call casts BindingContext to SetsPageModel. It is null until the context is set,
        /// which IsLocked depends on.
        /// </summary>
        private SetsPage vm => BindingContext as SetsPageModel;
        private bool IsLocked => vm.Workout.IsLocked;
        public SetsPage()
		{
            InitializeComponent();

            On<iOS>().SetUseSafeArea(true);
		}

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
            listSets.SetValue(Grid.RowSpacingProperty, 5d);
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

        void ScrollRows_Changed(System.Object sender, Syncfusion.ListView.XForms.ScrollStateChangedEventArgs e)
        {
            InvokeAction(() =>
            {
                // Off Android, selection is reset to the scroll event's OldItems on the main
                // thread after the scroll state changes. Android skips this step.
                if (Device.RuntimePlatform != "Android") Device.BeginInvokeOnMainThread(() => listSets.SelectedItem = e.OldItems);
                // The add button shows only once the last visible row reaches the item count, e.g.
                // first index 8 plus 5 visible against 13 items. This keeps the floating button
                // from covering rows while scrolling.
                if ((e.FirstVisibleIndex + e.VisibleItemsCount) >= listSets.ItemCount) btnAdd.IsVisible = true;
                else btnAdd.IsVisible = false;
            });
        }
        void listSets_ItemHolding(System.Object sender, Syncfusion.ListView.XForms.ItemHoldingEventArgs e)
        {
            InvokeAction(() =>
            {
                // Holding a set does nothing while the workout is locked.
                if (IsLocked) return;
                Color collection;

                collection = Color.Transparent;
                (listSets.Parent as AbsoluteLayout).BackgroundColor = collection;

                var myData = (e.ItemData as MyEntities.WorkoutSetMapping);

                PopupViewModel content;
                PopupUserControl popup;


                // The first row gets only Remove and Repeat; every other row also gets Up Set and
                // Down Set.
                if (e.RowIndex == 0)
                {
                    content = new PopupViewModel
                    {
                        Key = 1,
                        AllChoises = new List<PopupChoise>
                            { new PopupChoise { Text = "Remove", Key = "remove", Color = "#F44336" },
                              new PopupChoise { Text = "Repeat", Key = "done", Color = "#03A9F4" }
                            },
                    };
                }
                else
                {
                    content = new PopupViewModel
                    {
                        Key = 1,
                        AllChoises = new List<PopupChoise>
                            { new PopupChoise { Text = "Remove", Key = "remove", Color = "#F44336" },
                              new PopupChoise { Text = "Repeat", Key = "done", Color = "#03A9F4" },
                              new PopupChoise { Text = "Up Set", Key = "up", Color = "#228B22" },
                              new PopupChoise { Text = "Down Set", Key = "down", Color = "#FF8C00" }
                            },
                    };
                }

                popup = new PopupUserControl(@"Would you like to ...?        ", content);
                StackLayout contentLayer = null;
                
                // The popup reports the user's choice by raising PropertyChanged for "Key". The
                // handler runs the matching command and then clears the layout background again.
                popup.PropertyChanged += (senders, eventss) =>
                {
                    if (eventss.PropertyName == "Key")
                    {
                        if (contentLayer != null)
                        {
                            contentLayer.ClearValue(StackLayout.BackgroundColorProperty);
                            contentLayer.SetValue(StackLayout.BackgroundColorProperty, Color.FromRgba(255, 255, 255, 0.8));
                        }

                        switch (popup.Key)
                        {
                            case "remove":
                                vm.SetSwipedCommand.Execute(myData);
                                break;
                            case "done":
                                // Repeat needs an item to copy, so a hold on something other than
                                // a WorkoutSetMapping does nothing.
                                if (myData == null) return;
                                vm.ReuseSetCommand.Execute(myData);
                                break;
                            case "down":
                                // Moving a set down is ignored when it is already set number 1.
                                if (myData.SetNumber == 1) return;
                                vm.SetDownCommand.Execute(myData);
                                break;
                            case "up":
                                // Moving a set up is ignored once its set number reaches the count
                                // of the workout's set mappings, so it cannot pass the last set.
                                if (myData.SetNumber >= vm.Workout.WorkoutSetMappings.Count) return;
                                vm.SetUpCommand.Execute(myData);
                                break;
                        }

                        Color collectionss = Color.Transparent;

                        (listSets.Parent as AbsoluteLayout).BackgroundColor = collectionss;

                        return;
                    }
                };

                // The template's ContentLayer exists only once the popup is shown, so the lookup
                // is queued on the main thread from Appearing. The captured contentLayer stays
                // null until then, and the choice handler checks for that.
                popup.Appearing += (senders, eventss) =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        contentLayer = (popup.ControlTemplate.FindTemplateChild("ContentLayer") as StackLayout);
                        if (contentLayer != null)
                        {
                            contentLayer.ClearValue(StackLayout.BackgroundColorProperty);
                            contentLayer.SetValue(StackLayout.BackgroundColorProperty, Color.FromRgba(255, 255, 255, 0.8));
                        }
                    });
                };
                

                // Popup width by idiom: tablet 420, Default, Unsupported or TV 320, anything else
                // (phones, desktop, watch) 380.
                if (Device.Idiom == TargetIdiom.Tablet) Popup.WidthRequest = 420;
                else if (Device.Idiom == TargetIdiom.Default || Device.Idiom == TargetIdiom.Unsupported || Device.Idiom == TargetIdiom.TV) Popup.WidthRequest = 320;
                else Popup.WidthRequest = 380;

                // The popup is added on top of the list inside the same AbsoluteLayout that holds
                // listSets and the add button.
                Popup.Children.Add(popup);
            });
        }


        private void Setting_ButtonClicked(object sender, EventArgs e)
        {
            Navigation.PushPopupAsync(new DateTimePopup(), true);
        }

        
        private void listSets_SwipeEnded(Object sender, SwipeEndedEventArgs e)
        {
            // Swipes are ignored while the workout is locked, though the list itself still allows
            // swiping.
            if (IsLocked) return;

            try
            {
                // A left swipe removes the set and a right swipe repeats it, matching the Remove
                // and Repeat choices of the hold popup.
                if (e.SwipeDirection == Syncfusion.ListView.XForms.SwipeDirection.Left)
                {
                    var myData = (e.ItemData as MyEntities.WorkoutSetMapping);

                    vm.SetSwipedCommand.Execute(myData);
                }
                else if (e.SwipeDirection == Syncfusion.ListView.XForms.SwipeDirection.Right)
                {
                    var myData = (e.ItemData as MyEntities.WorkoutSetMapping);
                    if (myData == null) return;
                    (sender as SfListView).SelectedItem = null;

                    vm.ReuseSetCommand.Execute(myData);
                }
                
            }
            catch (Exception ex)
            {
                // Errors from the swipe commands are logged without ending the page.
                MyStaticMethods.ErrLog(ex.Message, this, false);
            }
        }

        private void btnCollapseAll_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Every display group is collapsed; any error while collapsing is ignored.
                foreach (var group in listSets.DisplayGroups)
                {
                    group.IsExpanded = false;
                }
            }
            catch
            {
            }
        }
    }
}
