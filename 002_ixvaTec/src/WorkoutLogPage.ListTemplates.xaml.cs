/*
 * Builds the workout log list's templates in code: a swipe view with edit-sets and
 * alternative-exercise actions, a delete swipe template, and a group header template. Each
 * action's tap binds its command to a path under the BindingContext of `list` and its parameter to
 * the swiped item, so the command receives the row it was invoked on. Every style is looked up by
 * key through FindStyle, which searches page resources first, then application resources, and
 * yields null when neither has the key.
 */
using FFImageLoading.Svg.Forms;
using Fitness.Shared.Resx;
using FreshMvvm;
using ixvaTec.Models;
using ixvaTec.Pages.ContentViews.Shared;
using Xamarin.Forms;
using XFNumericUpDownEntry.Shared;

namespace ixvaTec
{
    public partial class WorkoutLogPage : ContentPage
    {
        #region Templates

        /// <summary>
        /// The left swipe view (it was WorkoutLogPage.xaml): edit sets and alternative exercise,
        /// each icon over its caption, the commands read from the list's BindingContext.
        /// </summary>
        private object LoadSwipeWorkoutTemplate()
        {
            // Two equal columns hold one action each, and the 2:1 star rows give each icon two
            // thirds of the height above its caption.
            var grid = new Grid { Style = FindStyle("GrdSwapStyle") };
            grid.SetDynamicResource(VisualElement.BackgroundColorProperty, "backgroundColor");
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var editSets = CreateSwipeIcon("resource://Fitness.Shared.Images.Icons.info.svg?assembly=Fitness.Shared", "BindingContext.OnEditSets");
            // The icon's string replacement map is converted from IsCompleteButtonVisible, so its
            // colours follow that flag on the list's view model.
            editSets.SetBinding(SvgCachedImage.ReplaceStringMapProperty, new Binding("BindingContext.IsCompleteButtonVisible",
                converter: (IValueConverter)Resources["AppColorToButtonConverter"], converterParameter: "#d0d0d0;#FFFFFF", source: list));
            // The arguments are column then row, so each caption sits in row 1 below its icon.
            grid.Children.Add(editSets, 0, 0);
            grid.Children.Add(new Label { Style = FindStyle("LblSwapStyle"), Text = Localize("EditSets") }, 0, 1);
            grid.Children.Add(CreateSwipeIcon("resource://ixvaTec.Images.Icons.swap.svg", "BindingContext.OnReplaceExercise"), 1, 0);
            grid.Children.Add(new Label { Style = FindStyle("LblSwapStyle"), Text = Localize("Alternative") }, 1, 1);
            return grid;
        }

        /// <summary>
        /// Turns the resource string into an ImageSource with FFImageLoading's converter. The
        /// command is resolved from commandPath against `list`. The "." parameter binding is the
        /// image's own BindingContext, meaning the item of the swiped row.
        /// </summary>
        private SvgCachedImage CreateSwipeIcon(string source, string commandPath)
        {
            var image = new SvgCachedImage
            {
                Margin = new Thickness(0, 2),
                Source = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString(source),
                Style = FindStyle("ImgSwapStyle")
            };
            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(commandPath, source: list));
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            image.GestureRecognizers.Add(tap);
            return image;
        }

        private DataTemplate CreateDeleteSwipeTemplate()
        {
            // Returns a DataTemplate rather than a view, so a new grid is built each time the
            // template is instantiated.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    BackgroundColor = Color.FromRgb(220, 89, 95),
                    Style = FindStyle("GrdSwapStyle")
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

                var deleteImage = new SvgCachedImage
                {
                    Source = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("resource://ixvaTec.Images.Icons.delete.svg"),
                    Style = FindStyle("ImgSwapStyle")
                };
                // No column definitions are added, so the image and label share a single column
                // and differ only in row.
                Grid.SetRow(deleteImage, 0);

                var deleteTap = new TapGestureRecognizer();
                deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OnDeleteClick", source: list));
                deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                deleteImage.GestureRecognizers.Add(deleteTap);
                grid.Children.Add(deleteImage);

                var deleteLabel = new Label
                {
                    Style = FindStyle("LblSwapStyle"),
                    Text = (string)new TranslateExtension { Text = "Delete", IsUpper = true }.ProvideValue(null)
                };
                Grid.SetRow(deleteLabel, 1);
                grid.Children.Add(deleteLabel);

                return grid;
            });
        }

        private DataTemplate CreateGroupHeaderTemplate()
        {
            // Each group header is a ViewCell wrapping a newly created _workoutGroupHeader.
            return new DataTemplate(() => new ViewCell { View = new _workoutGroupHeader() });
        }

        private Style FindStyle(string key)
        {
            // If the page entry exists but is not a Style, the cast gives null. That null is
            // returned without falling back to application resources.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as Style;
            // A null Application.Current skips this lookup, and the method returns null.
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as Style;
            return null;
        }

        #endregion
    }
}
