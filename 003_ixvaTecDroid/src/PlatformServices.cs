// The head's side of the platform services the shared code asks DependencyService for.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Fitness.Shared.Helpers;
using ixvaTec.Authentication;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Dependency(typeof(ixvaTec.Droid.Localize))]
[assembly: Dependency(typeof(ixvaTec.Droid.ProxyInfoProvider))]
[assembly: Dependency(typeof(ixvaTec.Droid.NavigationBarColor))]
[assembly: Dependency(typeof(ixvaTec.Droid.AppNavigation))]
[assembly: Dependency(typeof(ixvaTec.Droid.InAppReview))]
[assembly: Dependency(typeof(ixvaTec.Droid.UpdateManager))]
[assembly: Dependency(typeof(ixvaTec.Droid.LocationFetcher))]
[assembly: Dependency(typeof(ixvaTec.Droid.TextToSpeechRenderer))]
[assembly: Dependency(typeof(ixvaTec.Droid.GoogleManager))]
[assembly: Dependency(typeof(ixvaTec.Droid.AppleManager))]

namespace ixvaTec.Droid
{
    // The phone's language (en-US when the system reports none), and the language the app's threads run in.
    public class Localize : ILocalize
    {
        public CultureInfo GetCurrentCultureInfo() =>
            CultureInfo.CurrentUICulture.Name != "" ? CultureInfo.CurrentUICulture : new CultureInfo("en-US");

        public void SetLocale(CultureInfo ci)
        {
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
        }
    }

    // The proxy the system is set to use.
    public class ProxyInfoProvider : IProxyInfoProvider
    {
        public IWebProxy GetProxySettings() => HttpClient.DefaultProxy;
    }

    public class NavigationBarColor : INavigationBarColor
    {
        public void SetStatusBarColor(Xamarin.Forms.Color color) => Platform.CurrentActivity?.Window.SetStatusBarColor(color.ToAndroid());
    }

    // The navigation of the page on screen.
    public class AppNavigation : INavigation
    {
        static INavigation Current => Xamarin.Forms.Application.Current.MainPage.Navigation;

        public IReadOnlyList<Page> ModalStack => Current.ModalStack;
        public IReadOnlyList<Page> NavigationStack => Current.NavigationStack;
        public void InsertPageBefore(Page page, Page before) => Current.InsertPageBefore(page, before);
        public Task<Page> PopAsync() => Current.PopAsync();
        public Task<Page> PopAsync(bool animated) => Current.PopAsync(animated);
        public Task<Page> PopModalAsync() => Current.PopModalAsync();
        public Task<Page> PopModalAsync(bool animated) => Current.PopModalAsync(animated);
        public Task PopToRootAsync() => Current.PopToRootAsync();
        public Task PopToRootAsync(bool animated) => Current.PopToRootAsync(animated);
        public Task PushAsync(Page page) => Current.PushAsync(page);
        public Task PushAsync(Page page, bool animated) => Current.PushAsync(page, animated);
        public Task PushModalAsync(Page page) => Current.PushModalAsync(page);
        public Task PushModalAsync(Page page, bool animated) => Current.PushModalAsync(page, animated);
        public void RemovePage(Page page) => Current.RemovePage(page);
    }

    // Opens the app's page in the store.
    public class InAppReview : IInAppReview
    {
        public void LaunchReview() => Platform.AppContext.StartActivity(new Intent(Intent.ActionView)
            .SetData(Android.Net.Uri.Parse("market://details?id=" + Platform.AppContext.PackageName)).AddFlags(ActivityFlags.NewTask));
    }

    // The store offers no in-app update here: the app compares its version with the backend's instead.
    public class UpdateManager : IUpdateManager
    {
        public Task<bool> CheckUpdateAsync() => Task.FromResult(false);
    }

    // Where the view is laid out on the page.
    public class LocationFetcher : ILocationFetcher
    {
        public PointF GetCoordinates(Xamarin.Forms.View view)
        {
            double x = 0, y = 0;
            for (var element = (VisualElement)view; element != null; element = element.Parent as VisualElement)
                (x, y) = (x + element.X + element.TranslationX, y + element.Y + element.TranslationY);
            return new PointF((float)x, (float)y);
        }
    }

    // Android speaks on the media stream already; nothing to set.
    public class TextToSpeechRenderer : ITextToSpeechRenderer
    {
        public void SetAudioSettings() { }
    }

    // Google sign-in needs Google Play services, which this phone does not have: it ends unsigned.
    public class GoogleManager : IGoogleManager
    {
        public void Login(Action<UserAuth, string, string> onLoginComplete) =>
            onLoginComplete(null, null, "Google Play services are not available");

        public Task LoginAsync(Action<UserAuth, string, string> onLoginComplete)
        {
            Login(onLoginComplete);
            return Task.CompletedTask;
        }
    }

    // Sign in with Apple is an iOS service.
    public class AppleManager : IAppleManager
    {
        public bool IsAvailable => false;

        public Task LoginAsync(Action<UserAuth, string, string> onLoginComplete)
        {
            onLoginComplete(null, null, "Sign in with Apple is not available");
            return Task.CompletedTask;
        }
    }
}
