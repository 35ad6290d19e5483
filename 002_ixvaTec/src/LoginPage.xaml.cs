/*
 * Builds a login page whose credential form, separator and sign-in frames sit in one grid, which
 * is rebuilt when the page switches between portrait and landscape. The constructor localizes the
 * button labels and hides the Google frame for the Amazon build. OnSizeChanged compares Height
 * with Width and calls one of two layout builders. Each builder records the orientation in
 * IsVertical, so the grid is rebuilt only when the orientation changes, and each one clears all
 * rows, columns and children before adding the same views again.
 */
using System;
using Fitness.Shared.Helpers;
using Fitness.Shared.Resx;
using FreshMvvm;
using ixvaTec.Pages.ContentViews.Shared;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamFormsAnimations;
using AppleSignInButtonStyle = Fitness.Shared.Controls.AppleSignInButtonStyle;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
            // When the preferred language code is "tr", the provider name goes before the
            // localized phrase; any other code puts it after.
            lblGoogleLogin.Text = Settings.PreferredLanguageCode == "tr" ? $"Google {AppRes.LoginWith}" : $"{AppRes.LoginWith} Google";
            btnLoginEmail.Text = Settings.PreferredLanguageCode == "tr" ? $"Email {AppRes.LoginWith}" : $"{AppRes.LoginWith} Email";
            if (Settings.IsAmazonApp)
                frmGoogle.IsVisible = false;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            imgIcon.Animate(new HeartAnimation());
        }

        /// <summary>
        /// Null means no layout has been built yet. When Height equals Width, neither builder runs
        /// and the value stays as it was.
        /// </summary>
        public bool? IsVertical { set; get; }

        void OnSizeChanged(object sender, EventArgs e)
        {
            try
            {
                // The negated comparison is true for both null and false, so the first portrait
                // size change also builds the layout.
                if (Height > Width && !(this.IsVertical == true))
                {
                    GetVerticalUi();
                }
                if (Height < Width && !(this.IsVertical == false))
                {
                    GetHorizontalUi();
                }
            }
            catch (Exception ex)
            {
                // Layout failures are reported with the current orientation flag rather than
                // rethrown.
                Fitness.Shared.Components.ExceptionComponent.Report(ex, $"IsVertical:", this.IsVertical, Fitness.Shared.Components.Severity.Error);
            }
        }

        private void GetHorizontalUi()
        {
            this.IsVertical = false;
            // In landscape the separator's two boxes are 1 unit wide and stretch vertically,
            // forming a vertical divider between the columns.
            bx2.WidthRequest = bx1.WidthRequest = 1;
            bx2.HorizontalOptions = bx1.HorizontalOptions = LayoutOptions.Center;
            bx2.VerticalOptions = bx1.VerticalOptions = LayoutOptions.FillAndExpand;
            slSeparator.Orientation = StackOrientation.Horizontal;

            slLogins.RowDefinitions.Clear();
            slLogins.ColumnDefinitions.Clear();
            slLogins.Children.Clear();

            // Width left after the auto-sized separator is split 2:1; for example, 300 units gives
            // the credentials 200 and the providers 100.
            slLogins.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(2, GridUnitType.Star) });
            slLogins.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            slLogins.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

            slLogins.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            slLogins.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            // The credentials and separator span both rows (left, right, top, bottom).
            slLogins.Children.Add(frmCredentials, 0, 1, 0, 2);
            slLogins.Children.Add(slSeparator, 1, 2, 0, 2);
            if (Device.RuntimePlatform == "iOS") {
                // On iOS, Google and Apple stack in the right column; on other platforms, Google
                // alone spans both rows.
                slLogins.Children.Add(frmGoogle, 2, 0);
                slLogins.Children.Add(BtnAppleLogin, 2, 1);
            } else {
                slLogins.Children.Add(frmGoogle, 2, 3, 0, 2);
            }
        }

        private void GetVerticalUi()
        {
            // In portrait the boxes are 1 unit high and fill horizontally, forming a horizontal
            // rule.
            bx2.HeightRequest = bx1.HeightRequest = 1;
            bx2.HorizontalOptions = bx1.HorizontalOptions = LayoutOptions.FillAndExpand;
            bx2.VerticalOptions = bx1.VerticalOptions = LayoutOptions.Center;
            slSeparator.Orientation = StackOrientation.Vertical;
            this.IsVertical = true;

            slLogins.RowDefinitions.Clear();
            slLogins.ColumnDefinitions.Clear();
            slLogins.Children.Clear();

            slLogins.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            slLogins.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            slLogins.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

            slLogins.Children.Add(frmCredentials, 0, 0);
            slLogins.Children.Add(slSeparator, 0, 1);
            slLogins.Children.Add(frmGoogle, 0, 2);
            if (Device.RuntimePlatform == "iOS") {
                // The fourth row exists only on iOS, to hold the Apple button.
                slLogins.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                slLogins.Children.Add(BtnAppleLogin, 0, 3);
            }
        }
    }
}
