/*
 * Builds the group header template for a list view. Each header is a two-column grid: a 30-unit
 * icon whose source is bound to IsExpand through a converter looked up by key, and a
 * _workoutGroupHeader view filling the rest of the width. The icon is registered by name in a name
 * scope owned by its cell.
 */
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using Fitness.Shared;
using ixvaTec.Pages.ContentViews.Shared;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace ixvaTec {
    public partial class cwSetsManual : ContentView {
        private DataTemplate CreateGroupHeaderTemplate() {
            return new DataTemplate(() => {
                var grid = new Grid();
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var normalImage = new SvgCachedImage {
                    StyleId = "NormalImage",
                    HeightRequest = 30,
                    WidthRequest = 30,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(normalImage, 0);
                normalImage.SetBinding(CachedImage.SourceProperty,
                    new Binding("IsExpand", converter: FindConverter("BoolToImageConverter")));
                grid.Children.Add(normalImage);

                var header = new _workoutGroupHeader();
                Grid.SetColumn(header, 1);
                grid.Children.Add(header);

                var cell = new ViewCell { View = grid };
                // Each cell gets its own scope, so every header can register "NormalImage" without
                // the names colliding.
                var scope = new NameScope();
                NameScope.SetNameScope(cell, scope);
                ((INameScope)scope).RegisterName("NormalImage", normalImage);
                return cell;
            });
        }

        /// <summary>
        /// Searches the view's resources before the application's; a key found locally wins, and a
        /// non-converter value yields null rather than falling through.
        /// </summary>
        private IValueConverter FindConverter(string key) {
            if (Resources != null && Resources.TryGetValue(key, out var local))
                return local as IValueConverter;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var global))
                return global as IValueConverter;
            // A null converter leaves the binding to pass IsExpand unconverted.
            return null;
        }
    }
}
