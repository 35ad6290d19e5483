// The ids of the app's own resources in Resources/values/strings.xml and Resources/drawable, as the Android build
// generates them into Resource; the attribute names the app's Resource class.
[assembly: Android.Runtime.ResourceDesigner("ixvaTec.Droid.Resource", IsApplication = true)]

namespace ixvaTec.Droid
{
    public partial class Resource
    {
        public partial class Drawable
        {
            public const int done = 0x7f070000;
            public const int minus = 0x7f070001;
            public const int plus = 0x7f070002;
            public const int sec30 = 0x7f070003;
        }

        public partial class String
        {
            public const int ConnectionLost = 0x7f120000;
            public const int ConnectionSuccessful = 0x7f120001;
            public const int DeviceIsNotSupported = 0x7f120002;
            public const int PleaseInstallAccessoryLibrary = 0x7f120003;
            public const int PleaseUpgradeTheLibrary = 0x7f120004;
        }
    }
}
