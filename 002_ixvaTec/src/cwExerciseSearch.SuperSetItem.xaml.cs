/*
 * Builds in code the visual tree for one exercise item. The tree is an absolute layout holding a
 * full-size grid, which carries a bound SVG thumbnail and a bound name label, plus a close icon
 * pinned to the top-right corner. Styles and the thumbnail converter are fetched by key through
 * FindResource, which searches this view and its ancestors before the application's resources.
 */
using System.Linq;
using FFImageLoading.Svg.Forms;
using Fitness.Shared.Convertors;
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    public partial class cwExerciseSearch : ContentView
    {
        private View CreateExerciseTemplate()
        {
            var layoutMain = new AbsoluteLayout
            {
                StyleId = "layoutMain",
                Style = (Style)FindResource("AbsoluteLayoutTemplateStyle")
            };

            var gridMain = new Grid
            {
                Style = (Style)FindResource("GridMainTemplateStyle")
            };
            // Proportional bounds (0, 0, 1, 1) with the All flag make the grid fill the whole
            // layout.
            AbsoluteLayout.SetLayoutBounds(gridMain, new Rectangle(0d, 0d, 1d, 1d));
            AbsoluteLayout.SetLayoutFlags(gridMain, AbsoluteLayoutFlags.All);

            var exerciseImage = new SvgCachedImage
            {
                ErrorPlaceholder = (Xamarin.Forms.ImageSource)new FFImageLoading.Forms.ImageSourceConverter()
                    .ConvertFromInvariantString("resource://Fitness.Shared.Images.Icons.dumbbell_dark.svg?assembly=Fitness.Shared"),
                Style = (Style)FindResource("ImageTemplateStyle")
            };
            // The source comes from the item's ExerciseImages through the converter found by key,
            // and the dumbbell SVG shows if loading fails.
            exerciseImage.SetBinding(SvgCachedImage.SourceProperty,
                new Binding("ExerciseImages", converter: (IValueConverter)FindResource("ThumbnailConvertor")));
            gridMain.Children.Add(exerciseImage);

            var gridName = new Grid
            {
                Style = (Style)FindResource("GridTemplateStyle")
            };

            var labelName = new Label
            {
                FontFamily = "FontMedium",
                Style = (Style)FindResource("LabelNameTemplateStyle")
            };
            labelName.SetBinding(Label.TextProperty, new Binding("name"));
            gridName.Children.Add(labelName);
            gridMain.Children.Add(gridName);
            // The grid is added before the close view, so the close icon is drawn on top of it.
            layoutMain.Children.Add(gridMain);

            var closeView = new ContentView();
            // Proportional position (1, 0) puts the view at the top-right corner, and -1 for width
            // and height sizes it to its content, here the 15x15 image.
            AbsoluteLayout.SetLayoutBounds(closeView, new Rectangle(1d, 0d, -1d, -1d));
            AbsoluteLayout.SetLayoutFlags(closeView, AbsoluteLayoutFlags.PositionProportional);

            var closeImage = new Image
            {
                StyleId = "CloseImage",
                HeightRequest = 15d,
                Source = (Xamarin.Forms.ImageSource)new Xamarin.Forms.ImageSourceConverter().ConvertFromInvariantString("close_circle_button.png"),
                WidthRequest = 15d
            };
            closeView.Content = closeImage;
            layoutMain.Children.Add(closeView);

            return layoutMain;
        }

        private object FindResource(string key)
        {
            // The nearest element whose dictionary defines the key wins over its ancestors and the
            // application.
            for (Element element = this; element != null; element = element.Parent)
            {
                if (element is VisualElement visual && visual.Resources != null && visual.Resources.TryGetValue(key, out var value))
                    return value;
            }
            return Application.Current.Resources[key];
        }
    }
}
