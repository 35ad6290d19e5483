using Android.App;
using Android.Content.PM;
using Android.OS;
using Xamarin.Forms.Platform.Android;

namespace ixvaTec.Droid
{
    // The app's one activity: SplashActivity hands over to it, and it runs the shared app.
    [Activity(Theme = "@style/MainTheme", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Xamarin.Forms.Forms.Init(this, savedInstanceState);
            LoadApplication(new App());
            Com.Samsung.Android.Sdk.Accessory.SAAgentV2.RequestAgent(this, "ixvaTec.Droid.Watch.SAAgentService", new Watch.AgentCallback());
        }
    }
}
