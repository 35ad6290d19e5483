/*
 * A Xamarin.Forms view with a bindable IsTagVisible flag that, once its XAML is built, puts label
 * styles into its own Resources, choosing font sizes from App.PhoneSizeInInches.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec.Pages.ContentViews.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class _workoutTemplates : ContentView
    {
        /// <summary>
        /// Defaults to false and binds one way, from source to this view.
        /// </summary>
        public static readonly BindableProperty IsTagVisibleProperty =
            BindableProperty.Create("IsTagVisible", typeof(bool), typeof(_workoutTemplates), false, BindingMode.OneWay);

        public bool IsTagVisible
        {
            get => (bool)GetValue(IsTagVisibleProperty);
            set => SetValue(IsTagVisibleProperty, value);
        }

        public _workoutTemplates()
        {
            InitializeComponent();
            // InitializeComponent must run first so the XAML is built before these styles are
            // added to Resources.
            SizedLayout();
        }

        void SizedLayout()
        {
            var lblTxtSize = new Style(typeof(Label))
            {
                Setters = {
                    new Setter { Property = Label.TextColorProperty, Value = (Color)Color.Gray},
                }
            };


            // A 4.7-inch screen gets 10-point gray text plus a bold 14-point NameStyle; under 3 or
            // from 5 up gets 12-point text and no NameStyle.
            if (App.PhoneSizeInInches >= 3 && App.PhoneSizeInInches < 5)
            {
                lblTxtSize.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = (int)10 });

                var SetterName = new Style(typeof(Label))
                {
                    Setters = {
                    new Setter { Property = Label.FontSizeProperty, Value = (int)14 },
                    new Setter { Property = Label.FontAttributesProperty, Value =FontAttributes.Bold}
                }
                };
                this.Resources["NameStyle"] = SetterName;
            }
            else
                lblTxtSize.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = (int)12 });
            // lblStyle is stored on every path, always gray.
            this.Resources["lblStyle"] = lblTxtSize;
        }
    }
}
