// Stand-in for Xamarin.Essentials Platform on Android: the activity in front and the application context, as the
// Android stand-in keeps them.
namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static global::Android.App.Activity CurrentActivity => global::Android.App.Activity.Current;

        public static global::Android.Content.Context AppContext => global::Android.App.Application.Context;
    }
}
