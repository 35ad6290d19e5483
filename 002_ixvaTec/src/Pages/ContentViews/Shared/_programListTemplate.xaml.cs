/*
 * A reusable Xamarin.Forms view, with XAML compiled at build time, that exposes a bindable boolean
 * IsTagVisible (default false) which pages can set or bind.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec.Pages.ContentViews.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class _programListTemplate : ContentView
    {
        public static readonly BindableProperty IsTagVisibleProperty = BindableProperty.Create(nameof(IsTagVisible), typeof(bool), typeof(_workoutTemplates), default(bool), propertyChanged: null);
        public _programListTemplate()
        {
            // Builds the visual tree from the view's XAML.
            InitializeComponent();
        }

        public bool IsTagVisible
        {
            // The value lives in the bindable property store rather than a field, so bindings see
            // every change made through SetValue.
            get { return (bool)GetValue(IsTagVisibleProperty); }
            set { SetValue(IsTagVisibleProperty, value); }
        }
    }
}
