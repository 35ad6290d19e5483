using Syncfusion.ListView.XForms;
using Xamarin.Forms;

namespace ixvaTec
{
    public partial class cwWorkoutLogs : ContentView
    {
        public cwWorkoutLogs()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the swipe panel for one row; each call creates fresh views so rows never share a
        /// gesture recognizer.
        /// </summary>
        View LoadDataTemplate()
        {
            var deleteTap = new TapGestureRecognizer();
            // The command is resolved against the list's BindingContext, not the row's, because
            // each row's BindingContext is its own item; the parameter then passes that row item.
            deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OnDeleteClick", source: list));
            deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

            var deleteIcon = new FFImageLoading.Svg.Forms.SvgCachedImage
            {
                Style = (Style)Application.Current.Resources["ImgSwapStyle"],
                Source = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("resource://ixvaTec.Images.Icons.delete.svg"),
                GestureRecognizers =
                {
                    deleteTap
                }
            };
            Grid.SetRow(deleteIcon, 0);

            var deleteLabel = new Label
            {
                Style = (Style)Application.Current.Resources["LblSwapStyle"],
                Text = new Fitness.Shared.Resx.TranslateExtension() { Text = "Delete", IsUpper = true }.ProvideValue(null)?.ToString()
            };
            Grid.SetRow(deleteLabel, 1);

            // Rows split 2*:*, so the icon gets two thirds of the height and the caption one
            // third.
            var grid = new Grid
            {
                BackgroundColor = Color.FromRgb(220, 89, 95),
                Style = (Style)Application.Current.Resources["GrdSwapStyle"],
                RowDefinitions =
                {
                    new RowDefinition{ Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("2*") },
                    new RowDefinition{ Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") }
                },

                Children =
                {
                    deleteIcon,
                    deleteLabel
                }
            };
            return grid;
        }
    }
}
