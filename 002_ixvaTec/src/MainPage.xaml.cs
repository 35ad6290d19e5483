/*
 * Serves as the app's home page. When the platform is UWP and Settings.IsXbox is true, the
 * constructor appends an XboxInfo view below the XAML content and hides the back button. Each time
 * the page appears it resets the flyout on UWP and WPF, clears the highlight lists' selections,
 * and, except on iOS, removes every other page from the navigation stack and pops all modals. It
 * then starts a repeating wobble on the badge icon. Disappearing clears the image memory cache,
 * and the menu tap toggles the flyout.
 */
using System;
using FFImageLoading.Svg.Forms;
using FreshMvvm;
using Xamarin.Forms;
using ixvaTec.Helpers;
using System.Linq;
using Fitness.Shared.Models;
using System.Collections.Generic;
using Xamarin.Essentials;
using ixvaTec.Helpers.Controls;
using Fitness.Shared.Helpers;
using Fitness.Shared.Components;
using XamFormsAnimations;
namespace ixvaTec
{
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Reset to false on every appearance; nothing else in this class reads it.
        /// </summary>
        public bool PopupIsActive { get; set; }
        public MainPage()
        {
            InitializeComponent();


            if (Device.RuntimePlatform == "UWP")
            {
                if (Settings.IsXbox == true)
                {
                    XboxInfo xbox = new XboxInfo();
                    StackLayout stack = new StackLayout() { Orientation = StackOrientation.Vertical };
                    // The XAML-built content is moved into the new stack before the stack replaces
                    // it, so the stack wraps the original tree above the XboxInfo view.
                    stack.Children.Add(this.Content);
                    stack.Children.Add(xbox);
                    this.Content = stack;

                    NavigationPage.SetHasBackButton(this, false);
                }
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (Device.RuntimePlatform == "UWP" || Device.RuntimePlatform == "WPF")
            {
                // Setting true before false makes the property really change even when it was
                // already false; the final state is a hidden bar.
                NavigationPage.SetHasNavigationBar(this, true);
                NavigationPage.SetHasNavigationBar(this, false);

                var masterPage = Application.Current.MainPage as ThemedMasterDetailNavigationContainer;
                if (masterPage != null)
                {
                    //Setting to Default is required when you are in uwp 
                    masterPage.FlyoutLayoutBehavior = FlyoutLayoutBehavior.Default;
                    masterPage.FlyoutLayoutBehavior = FlyoutLayoutBehavior.Popover;

                    // Closes the flyout so the page appears with its menu hidden.
                    masterPage.IsPresented = false;
                }

            }

            PopupIsActive = false;
            // Off desktop, the main image is stretched to the screen width stored on App.
            if (Device.Idiom != TargetIdiom.Desktop)
                imgMain.WidthRequest = App.ScreenWidth;


            if (this.Content != null)
            {
                try
                {

                    // Clearing each list's selection lets the same entry be picked again after
                    // returning to this page.
                    if (this.cwWorkoutLogsHighlights.ListWorkouts != null)
                        cwWorkoutLogsHighlights.ListWorkouts.SelectedItem = null;
                    if (this.cwWorkoutHighlights.ListWorkouts != null)
                        cwWorkoutHighlights.ListWorkouts.SelectedItem = null;
                    if (this.cwGoals.ListGoals != null)
                        cwGoals.ListGoals.SelectedItem = null;
                    if (this.cwProgramHighlights.ListPrograms != null)
                        cwProgramHighlights.ListPrograms.SelectedItem = null;
                }
                catch (Exception ex)
                {
                    ExceptionComponent.Report(ex);
                }


                try
                {
                    if (Device.RuntimePlatform != "iOS")
                    {
                        // ToList takes a snapshot, because RemovePage changes NavigationStack
                        // while the loop runs.
                        var pages = Navigation.NavigationStack.Where(p => !(p is MainPage)).ToList();

                        if (pages?.Count > 0)
                        {

                            foreach (var page in pages)
                            {
                                // The binding context is dropped before the page leaves the stack,
                                // releasing its view model.
                                page.BindingContext = null;
                                Navigation.RemovePage(page);
                            }
                        }


                        // One non-animated PopModalAsync per snapshotted entry. Each call pops the
                        // top modal, so the count matches, though not necessarily the page whose
                        // context was just cleared.
                        var models = Navigation.ModalStack.ToList();
                        if (models?.Count > 0)
                        {
                            foreach (var model in models)
                            {
                                model.BindingContext = null;
                                await Navigation.PopModalAsync(false);
                            }
                        }

                    }
                }
                catch (Exception ex)
                {
                    ExceptionComponent.Report(ex, "Navigation.NavigationStack", Navigation.NavigationStack);
                }



            }


            // Four 100 ms rotations: to -60, back to 0, to 60 and back to 0, giving a short shake.
            var points = new List<AnimationBase>()
                        {
                            new RotateToAnimation{Rotation=-60,Duration="100",RepeatForever= false, Delay=0},
                            new RotateToAnimation{Rotation=0,Duration="100",RepeatForever= false, Delay=0},
                            new RotateToAnimation{Rotation=60,Duration="100",RepeatForever= false, Delay=0},
                            new RotateToAnimation{Rotation=0,Duration="100",RepeatForever= false, Delay=0}
                        };

            // After a 3000 ms delay the 400 ms storyboard repeats forever. The await comes last,
            // so nothing after it in OnAppearing waits on it.
            await BadgeIcon.Animate(new StoryBoard(points)
            {
                Delay = 3000,
                Duration = "400",
                RepeatForever = true
            });

        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Frees decoded images from FFImageLoading's memory cache whenever the page is hidden.
            FFImageLoading.ImageService.Instance.InvalidateMemoryCache();
        }


        void Menu_Tapped(object sender, EventArgs e)
        {
            var masterPage = Application.Current.MainPage as ThemedMasterDetailNavigationContainer;

            // Flips the flyout between shown and hidden on each tap.
            masterPage.IsPresented = !masterPage.IsPresented;
        }

    }
}
