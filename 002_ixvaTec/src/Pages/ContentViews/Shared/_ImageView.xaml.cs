/*
 * Wraps a piece of XAML-defined content in a reusable view that exposes an image path, an
 * animation flag and a width and height as bindable properties. Each value lives in the view's
 * bindable property store, so bindings and styles can set it as well as code can.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec.Pages.ContentViews.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class _ImageView : ContentView
    {
        #region Bindable Properties
        /// <summary>
        /// Defaults to an empty string and flows one way from source to view; the static
        /// OnPathChanged callback runs whenever the value changes.
        /// </summary>
        public static readonly BindableProperty ImagePathProperty =
           BindableProperty.Create(
               "ImagePath",
               typeof(string),
               typeof(_ImageView),
               "",
               BindingMode.OneWay,
               propertyChanged: OnPathChanged);

        /// <summary>
        /// The animation flag starts off false until a binding or caller sets it.
        /// </summary>
        public static readonly BindableProperty IsAnimationPlayingProperty =
            BindableProperty.Create(
                "IsAnimationPlaying",
                typeof(bool),
                typeof(_ImageView),
                false,
                BindingMode.OneWay);


        /// <summary>
        /// Width and height each default to 300.0 device-independent units.
        /// </summary>
        public static readonly BindableProperty ImageWidthProperty =
            BindableProperty.Create(
                "ImageWidth",
                typeof(double),
                typeof(_ImageView),
                300.0,
                BindingMode.OneWay);

        public static readonly BindableProperty ImageHeightProperty =
            BindableProperty.Create(
                "ImageHeight",
                typeof(double),
                typeof(_ImageView),
                300.0,
                BindingMode.OneWay);
        #endregion


        #region Bindable Methods
        // handle path changed
        static void OnPathChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// Each wrapper routes through SetValue and GetValue, so direct assignments and bindings
        /// share one stored value; the casts match the registered types.
        /// </summary>
        public bool IsAnimationPlaying
        {
            set { SetValue(IsAnimationPlayingProperty, value); }
            get { return (bool)GetValue(IsAnimationPlayingProperty); }
        }

        public string ImagePath
        {
            set { SetValue(ImagePathProperty, value); }
            get { return (string)GetValue(ImagePathProperty); }
        }

        public double ImageWidth
        {
            set { SetValue(ImageWidthProperty, value); }
            get { return (double)GetValue(ImageWidthProperty); }
        }

        public double ImageHeight
        {
            set { SetValue(ImageHeightProperty, value); }
            get { return (double)GetValue(ImageHeightProperty); }
        }
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public _ImageView()
        {
            // Loads the compiled XAML, which must happen before any element declared there can be
            // used.
            InitializeComponent();
        }
    }
}
