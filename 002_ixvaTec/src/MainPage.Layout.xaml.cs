/*
 * Builds the dashboard page in code: a black header bar, then a scrolling column with an image
 * overlaid by four tap targets, followed by goal, workout, program and log sections. Commands and
 * visibility bind by path to the page's BindingContext.
 */
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;
using ixvaTec.Pages.ContentViews.Shared;
using ixvaTec.ResDics;
using Fitness.Shared.Convertors;
using Fitness.Shared.Resx;

namespace ixvaTec
{
    public partial class MainPage : ContentPage
    {
        #region Properties

        private SvgCachedImage btnMenu;
        private SvgCachedImage BadgeIcon;
        private SvgCachedImage btnToolbars;
        private CachedImage imgMain;
        private cwGoals cwGoals;
        private cwWorkoutHighlights cwWorkoutHighlights;
        private cwProgramHighlights cwProgramHighlights;
        private cwWorkoutLogsHighlights cwWorkoutLogsHighlights;

        #endregion

        /// <summary>
        /// Resources is replaced and filled first, because every later Style lookup reads it.
        /// </summary>
        private void InitializeComponent()
        {
            Title = AppRes.Dashboard;
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
            NavigationPage.SetHasNavigationBar(this, false);
            this.Resources = new ResourceDictionary();
            Resources.MergedDictionaries.Add(new MainPageStyles());
            Resources.Add("ListVisibilityConverter", new ListVisibilityConverter());
            Resources.Add("InverseBooleanConverter", new InverseBooleanConvertor());

            TapGestureRecognizer _menuTapGesture = new TapGestureRecognizer();
            _menuTapGesture.Tapped += Menu_Tapped;

            StackLayout _mainStackLayout = new StackLayout()
            {
                BackgroundColor = Color.Black,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Start,
                Children =
                {
                    (btnMenu = new SvgCachedImage
                    {
                        StyleId = "btnMenu",
                        HorizontalOptions = LayoutOptions.Start,
                        IsVisible = Device.RuntimePlatform != Device.UWP,
                        Source = $"resource://ixvaTec.Images.Icons.menu-light.svg",
                        Style = Resources["IconStyleSmall"] as Style,
                        GestureRecognizers =
                        {
                            _menuTapGesture,
                        },
                    }),
                    new Label
                    {
                        FontAttributes = FontAttributes.Italic,
                        Style = Resources["AppNameStyle"] as Style,
                        Text = "ixvaTec Fitness & Training"
                    },
                    (BadgeIcon = new SvgCachedImage
                    {
                        StyleId = "BadgeIcon",
                        Source = $"resource://ixvaTec.Images.Icons.bell.svg",
                        Style = Resources["NotifyBadgeStyle"] as Style,
                        GestureRecognizers =
                        {
                            CreateTapGesture("IconCommand"),
                        },
                    }),
                    (btnToolbars = new SvgCachedImage
                    {
                        StyleId = "btnToolbars",
                        AutomationId = "AutBtnToolBars",
                        HorizontalOptions = LayoutOptions.EndAndExpand,
                        Source = $"resource://ixvaTec.Images.Icons.settings.svg",
                        Style = Resources["IconStyleSmall"] as Style,
                        GestureRecognizers =
                        {
                            CreateTapGesture("ShowOptions"),
                        },
                    }),
                },
            };

            BadgeIcon.SetBinding(VisualElement.IsVisibleProperty, "IsBageVisible");

            AbsoluteLayout _absoluteLayout = new AbsoluteLayout()
            {
                BackgroundColor = Color.Black,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
            };

            imgMain = new CachedImage
            {
                StyleId = "imgMain",
                Style = Resources["MainImageStyle"] as Style,
            };

            _absoluteLayout.Children.Add(imgMain, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

            Grid _main = new Grid()
            {
                Style = Resources["MainGridStyle"] as Style,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                },
            };

            _main.Children.Add(
                new SvgCachedImage
                {
                    HorizontalOptions = LayoutOptions.Center,
                    Source = $"resource://ixvaTec.Images.Icons.main_dumbbell.svg",
                    Style = Resources["IconStyle"] as Style,
                    GestureRecognizers =
                    {
                        CreateTapGesture("TrackWorkout"),
                    },
                }, 0, 3, 0, 1);
            _main.Children.Add(
                new Label
                {
                    Style = Resources["LblMainButtonsStyle"] as Style,
                    Text = AppRes.TrackWorkout,
                }, 0, 3, 1, 2);
            _main.Children.Add(
                new SvgCachedImage
                {
                    HorizontalOptions = LayoutOptions.Center,
                    Source = $"resource://Fitness.Shared.Images.Icons.progress.svg?assembly=Fitness.Shared",
                    Style = Resources["IconStyle"] as Style,
                    GestureRecognizers =
                    {
                        CreateTapGesture("ShowUserPage"),
                    },
                }, 1, 2);
            _main.Children.Add(
                new Label
                {
                    Style = Resources["LblMainButtonsStyle"] as Style,
                    Text = AppRes.Progress,
                }, 1, 3);
            _main.Children.Add(
                new SvgCachedImage
                {
                    Source = $"resource://ixvaTec.Images.Icons.main_map.svg",
                    Style = Resources["IconStyle"] as Style,
                    GestureRecognizers =
                    {
                        CreateTapGesture("ShowMuscleMap"),
                    },
                }, 0, 2);
            _main.Children.Add(
                new Label
                {
                    Style = Resources["LblMainButtonsStyle"] as Style,
                    Text = AppRes.MuscleMap,
                }, 0, 3);
            _main.Children.Add(
                new SvgCachedImage
                {
                    Source = $"resource://ixvaTec.Images.Icons.main_wizard.svg",
                    Style = Resources["IconStyle"] as Style,
                    GestureRecognizers =
                    {
                        CreateTapGesture("CreateWorkout"),
                    },
                }, 2, 2);
            _main.Children.Add(
                new Label
                {
                    Style = Resources["LblMainButtonsStyle"] as Style,
                    Text = AppRes.WorkoutWizard,
                }, 2, 3);

            _absoluteLayout.Children.Add(_main, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

            StackLayout _contentStackLayout = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 5,
                VerticalOptions = LayoutOptions.StartAndExpand
            };

            _contentStackLayout.Children.Add(_absoluteLayout);

            _contentStackLayout.Children.Add(
               new Label
               {
                   Style = Resources["TitleStyle"] as Style,
                   Text = AppRes.GoalText
               });

            ActivityIndicator _goalsActivityIndicator = new ActivityIndicator()
            {
                Style = Resources["ActivityIndicatorStyle"] as Style,
            };
            _goalsActivityIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsGoalBusy");
            _goalsActivityIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsGoalBusy");

            _emptyListView _goalsEmptyListView = new _emptyListView
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
            };
            _goalsEmptyListView.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("IsGoalsVisible", converter: Resources["InverseBooleanConverter"] as IValueConverter));

            StackLayout _goalsStackLayout = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    _goalsActivityIndicator,
                    _goalsEmptyListView,
                }
            };

            _goalsStackLayout.Children.Add(
                            cwGoals = new cwGoals
                            {
                                StyleId = "cwGoals",
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                IsLinearLayout = true,
                                Orientation = Syncfusion.ListView.XForms.Orientation.Horizontal,
                                Style = Resources["GeneralSmallViewStyle"] as Style,
                            });
            cwGoals.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("Goals", converter: Resources["ListVisibilityConverter"] as IValueConverter));

            _contentStackLayout.Children.Add(_goalsStackLayout);

            StackLayout recomendWorkoutStackLayout = new StackLayout()
            {
                Children =
                {
                    new Label
                    {
                        Style = Resources["TitleStyle"] as Style,
                        Text = AppRes.RecomendedWorkouts,
                    },
                    new Label()
                    {
                        Style = Resources["ViewAllStyle"] as Style,
                        GestureRecognizers =
                        {
                            CreateTapGesture("ShowMoreWorkouts"),
                        },
                    }
                },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal
            };

            _contentStackLayout.Children.Add(recomendWorkoutStackLayout);

            _contentStackLayout.Children.Add(
               cwWorkoutHighlights = new cwWorkoutHighlights
               {
                   StyleId = "cwWorkoutHighlights",
                   Style = Resources["GeneralViewStyle"] as Style
               });

            StackLayout _programsStackLayout = new StackLayout()
            {
                Children =
                {
                    new Label
                    {
                        Style = Resources["TitleStyle"] as Style,
                        Text = AppRes.Programs,
                    },
                    new Label()
                    {
                        Style = Resources["ViewAllStyle"] as Style,
                        GestureRecognizers =
                        {
                            CreateTapGesture("ShowMorePrograms"),
                        },
                    }
                },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal
            };

            _contentStackLayout.Children.Add(_programsStackLayout);

            _contentStackLayout.Children.Add(
               cwProgramHighlights = new cwProgramHighlights
               {
                   StyleId = "cwProgramHighlights",
                   Style = Resources["GeneralViewStyle"] as Style,
               });

            StackLayout _LogsStackLayout = new StackLayout()
            {
                Children =
                {
                    new Label
                    {
                        Style = Resources["TitleStyle"] as Style,
                        Text = AppRes.CompletedWorkoutLogs,
                    },
                    new Label()
                    {
                        Style = Resources["ViewAllStyle"] as Style,
                        GestureRecognizers =
                        {
                            CreateTapGesture("ShowMoreWorkoutLogs"),
                        },
                    }
                },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
            };
            _LogsStackLayout.SetBinding(VisualElement.IsVisibleProperty, "IsWorkoutLogsVisible");

            _contentStackLayout.Children.Add(_LogsStackLayout);

            _contentStackLayout.Children.Add(
               cwWorkoutLogsHighlights = new cwWorkoutLogsHighlights
               {
                   StyleId = "cwWorkoutLogsHighlights",
                   Style = Resources["GeneralSmallViewStyle"] as Style,
               });
            cwWorkoutLogsHighlights.SetBinding(VisualElement.IsVisibleProperty, "IsWorkoutLogsVisible");

            ScrollView scrollView = new ScrollView()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = _contentStackLayout
            };

            StackLayout _mainstack = new StackLayout()
            {
                Children =
                {
                    _mainStackLayout,
                    scrollView,
                },
                Spacing = 0,
            };

            this.Content = _mainstack;
        }

        private static TapGestureRecognizer CreateTapGesture(string commandPath)
        {
            TapGestureRecognizer tapGesture = new TapGestureRecognizer();
            // Binding by path lets the command resolve whenever BindingContext is set.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            return tapGesture;
        }
    }
}
