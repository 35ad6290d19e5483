/*
 * Builds in code the visual tree for a "new item" tile: a gray dashed border holding a grid with a
 * centered add icon and a translated "New" label. Every style and the dash pattern come from
 * FindStaticResource, so parentValues must be filled before LoadDataTemplate runs.
 */
using System.Collections.Generic;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using Fitness.Shared.Resx;
using Syncfusion.XForms.Border;
using Xamarin.Forms;

namespace ixvaTec
{
    public partial class cwExerciseSearch : ContentView
    {
        private sealed partial class NewItemTemplate
        {
            /// <summary>
            /// Searched in array order by FindStaticResource, so the first element or dictionary
            /// holding a key wins; a null array makes the loop throw.
            /// </summary>
            internal object[] parentValues;
            internal cwExerciseSearch root;

            internal object LoadDataTemplate()
            {
                var border = new SfBorder();
                border.SetValue(SfBorder.BackgroundColorProperty, Color.LightGray);
                border.SetValue(SfBorder.BorderColorProperty, Color.Gray);
                // The resource must really be a double array, or this cast throws
                // InvalidCastException.
                border.DashArray = (double[])FindStaticResource("SfBorderArray");

                var mainGrid = new Grid();
                mainGrid.Style = (Style)FindStaticResource("GridMainTemplateStyle");

                // Phones and TVs get a 16-unit icon and every other idiom gets 32; the value sets
                // both width and height, so the icon stays square.
                double iconSize = Device.Idiom == TargetIdiom.Phone || Device.Idiom == TargetIdiom.TV ? 16 : 32;

                var addIcon = new SvgCachedImage();
                addIcon.SetValue(CachedImage.AspectProperty, Aspect.AspectFit);
                addIcon.HeightRequest = iconSize;
                addIcon.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Center);
                addIcon.SetValue(CachedImage.SourceProperty, new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("resource://Fitness.Shared.Images.Icons.add.svg?assembly=Fitness.Shared"));
                addIcon.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
                addIcon.WidthRequest = iconSize;
                mainGrid.Children.Add(addIcon);

                var labelGrid = new Grid();
                labelGrid.SetValue(VisualElement.BackgroundColorProperty, Color.Transparent);
                labelGrid.Style = (Style)FindStaticResource("GridTemplateStyle");

                var nameLabel = new Label();
                nameLabel.SetValue(Label.FontFamilyProperty, "FontLight");
                nameLabel.Style = (Style)FindStaticResource("LabelNameTemplateStyle");
                // The "New" key is translated with no service provider.
                nameLabel.Text = (string)new TranslateExtension { Text = "New" }.ProvideValue(null);
                labelGrid.Children.Add(nameLabel);

                mainGrid.Children.Add(labelGrid);
                border.SetValue(ContentView.ContentProperty, mainGrid);
                return border;
            }

            /// <summary>
            /// Looks in each parent's own resources or dictionary in order, then the application's
            /// resources, and throws if none has the key.
            /// </summary>
            private object FindStaticResource(string key)
            {
                foreach (var parent in parentValues)
                {
                    if (parent is VisualElement element && element.Resources.TryGetValue(key, out var elementValue))
                        return elementValue;
                    if (parent is ResourceDictionary dictionary && dictionary.TryGetValue(key, out var dictionaryValue))
                        return dictionaryValue;
                }

                // The null check lets the lookup fall through to the exception when no application
                // is running.
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var applicationValue))
                    return applicationValue;

                throw new KeyNotFoundException("StaticResource not found for key " + key);
            }
        }
    }
}
