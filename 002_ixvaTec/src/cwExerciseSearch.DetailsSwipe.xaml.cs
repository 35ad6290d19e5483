/*
 * Builds the item template for a swipe action that opens an exercise's details: a two-row grid
 * with an info icon above a translated "Details" label. Tapping the grid runs the OnDetailsClick
 * command from listExercises's binding context and passes the tapped item as the parameter. The
 * icon's SVG string replacements are bound to that same context's NameEnVisible value.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Svg.Forms;
using Fitness.Shared.Resx;

namespace ixvaTec
{
    public partial class cwExerciseSearch : ContentView
    {
        private DataTemplate CreateDetailsSwipeTemplate ()
        {
            // The factory runs for each realized item, so each one gets its own grid, recognizer
            // and bindings.
            return new DataTemplate (() =>
            {
                // Star heights split the space 2:1, giving the icon two thirds and the label one
                // third.
                var grd = new Grid
                {
                    Style = (Style)Resources["GrdSwapStyle"],
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength (2, GridUnitType.Star) },
                        new RowDefinition { Height = new GridLength (1, GridUnitType.Star) },
                    },
                };
                // A dynamic resource lets the background follow later changes to
                // "backgroundColor".
                grd.SetDynamicResource (VisualElement.BackgroundColorProperty, "backgroundColor");

                var tap = new TapGestureRecognizer ();
                // The command is looked up on the list's context, because each item's own context
                // is the exercise.
                tap.SetBinding (TapGestureRecognizer.CommandProperty, new Binding ("BindingContext.OnDetailsClick", source: listExercises));
                tap.SetBinding (TapGestureRecognizer.CommandParameterProperty, new Binding ("."));
                grd.GestureRecognizers.Add (tap);

                var img = new SvgCachedImage {
                    Style = (Style)Resources["ImgSwapStyle"],
                    Source = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter ().ConvertFromInvariantString ("resource://Fitness.Shared.Images.Icons.info.svg?assembly=Fitness.Shared"),
                };
                // The converter gets NameEnVisible and the two colour strings, and its result
                // becomes the SVG's replacement map.
                img.SetBinding (SvgCachedImage.ReplaceStringMapProperty, new Binding ("BindingContext.NameEnVisible",
                    converter: (IValueConverter)Resources["AppColorToButtonConverter"],
                    converterParameter: "#d0d0d0;#FFFFFF",
                    source: listExercises));
                Grid.SetRow (img, 0);
                grd.Children.Add (img);

                var lbl = new Label {
                    Style = (Style)Resources["LblSwapStyle"],
                    Text = (string)((IMarkupExtension)new TranslateExtension { Text = "Details" }).ProvideValue (null),
                };
                Grid.SetRow (lbl, 1);
                grd.Children.Add (lbl);

                return grd;
            });
        }
    }
}
