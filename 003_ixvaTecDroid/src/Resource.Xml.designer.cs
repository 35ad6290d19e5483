namespace ixvaTec.Droid
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.0.99")]
    public partial class Resource
    {
        public partial class Styleable
        {
            private Styleable()
            {
            }
        }

        public class Xml
        {
            public const int accessoryservices = 2131951616;
            public const int image_share_filepaths = 2131951617;
            public const int my_backup_rules = 2131951618;
            public const int provider_paths = 2131951619;
            public const int xamarin_essentials_fileprovider_file_paths = 2131951620;

            static Xml()
            {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }

            private Xml()
            {
            }
        }
    }
}
