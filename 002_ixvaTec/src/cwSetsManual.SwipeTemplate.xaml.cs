/*
 * Builds the swipe item for the sets list: a red two-row grid with a delete icon above a
 * translated "Delete" label. Tapping the icon runs the list's RemoveSetCmd with the swiped item as
 * its parameter. Each element's style is looked up by key, first in this view's resources and then
 * in the application's.
 */
namespace ixvaTec {
    
    
    /// <summary>
    /// cwSetsManual
    /// </summary>
    public partial class cwSetsManual : global::Xamarin.Forms.ContentView {
        
        private global::Xamarin.Forms.DataTemplate CreateSwipeTemplate() {
            // The factory lambda runs once for each templated item, so every swipe gets its own
            // grid, icon and gesture recognizer.
            return new global::Xamarin.Forms.DataTemplate(() => {
                var grid = new global::Xamarin.Forms.Grid();
                grid.BackgroundColor = global::Xamarin.Forms.Color.FromRgb(220, 89, 95);
                grid.Style = FindStyle("GrdSwapStyle");
                // The 2* and * rows split the height 2:1; a 90-unit-tall grid gives the icon 60
                // and the label 30.
                grid.RowDefinitions.Add(new global::Xamarin.Forms.RowDefinition {
                    Height = (global::Xamarin.Forms.GridLength)new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("2*")
                });
                grid.RowDefinitions.Add(new global::Xamarin.Forms.RowDefinition {
                    Height = (global::Xamarin.Forms.GridLength)new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("*")
                });
                
                var image = new global::FFImageLoading.Svg.Forms.SvgCachedImage();
                global::Xamarin.Forms.Grid.SetRow(image, 0);
                image.Source = (global::Xamarin.Forms.ImageSource)new global::FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("resource://ixvaTec.Images.Icons.delete.svg");
                image.Style = FindStyle("ImgSwapStyle");
                var tap = new global::Xamarin.Forms.TapGestureRecognizer();
                // The source is listSets, so the command comes from the list's BindingContext
                // rather than the item's; the "." parameter binding passes the item itself.
                tap.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandProperty, new global::Xamarin.Forms.Binding("BindingContext.RemoveSetCmd", source: listSets));
                tap.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandParameterProperty, new global::Xamarin.Forms.Binding("."));
                image.GestureRecognizers.Add(tap);
                grid.Children.Add(image);
                
                var label = new global::Xamarin.Forms.Label();
                global::Xamarin.Forms.Grid.SetRow(label, 1);
                label.Style = FindStyle("LblSwapStyle");
                var translate = new global::Fitness.Shared.Resx.TranslateExtension();
                translate.IsUpper = true;
                translate.Text = "Delete";
                // The result is assigned as a plain string, so the label text is fixed when the
                // grid is built and is not bound.
                label.Text = (string)((global::Xamarin.Forms.Xaml.IMarkupExtension)translate).ProvideValue(null);
                grid.Children.Add(label);
                
                return grid;
            });
        }
        
        /// <summary>
        /// A key found in this view's resources takes precedence over the application's. The result
        /// is null when the key is absent everywhere or the value is not a Style.
        /// </summary>
        private global::Xamarin.Forms.Style FindStyle(string key) {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value)) {
                return value as global::Xamarin.Forms.Style;
            }
            if (global::Xamarin.Forms.Application.Current != null && global::Xamarin.Forms.Application.Current.Resources != null
                && global::Xamarin.Forms.Application.Current.Resources.TryGetValue(key, out value)) {
                return value as global::Xamarin.Forms.Style;
            }
            return null;
        }
    }
}
