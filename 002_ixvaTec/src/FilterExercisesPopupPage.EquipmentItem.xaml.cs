/*
 * Builds one equipment row for the filter popup: a horizontal layout with an SVG image bound to
 * imageurl and a label bound to name, styling the image from resources found on parent elements
 * or, failing that, the application.
 */
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;

namespace ixvaTec
{
    public partial class FilterExercisesPopupPage : global::Rg.Plugins.Popup.Pages.PopupPage
    {
		private sealed partial class EquipmentItemTemplate
		{
			internal object[] parentValues;
			internal object root;

			internal object LoadDataTemplate ()
			{
				// InputTransparent makes the row and its children ignore touch, so taps reach the
				// element hosting the row.
				var root = new StackLayout
				{
					InputTransparent = true,
					Orientation = StackOrientation.Horizontal
				};

				var image = new SvgCachedImage
				{
					Aspect = Aspect.AspectFill
				};
				image.SetBinding (FFImageLoading.Forms.CachedImage.SourceProperty, new Binding ("imageurl"));
				// If no resource matches, FindResource returns null and the image keeps no style.
				image.Style = (Style)FindResource ("FilterImgStyle");
				root.Children.Add (image);

				var label = new Label
				{
					Margin = new Thickness (20, 0, 0, 0),
					FontSize = Device.GetNamedSize (NamedSize.Small, typeof(Label)),
					HorizontalOptions = LayoutOptions.FillAndExpand,
					HorizontalTextAlignment = TextAlignment.Start
				};
				label.SetBinding (Label.TextProperty, new Binding ("name"));
				label.TextColor = Color.Black;
				label.VerticalTextAlignment = TextAlignment.Center;
				root.Children.Add (label);

				return root;
			}

			private object FindResource (string key)
			{
				if (parentValues != null)
				{
					// Parents are searched in array order, so the first holding the key wins over
					// later parents and application resources.
					foreach (var parent in parentValues)
					{
						if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue (key, out var value))
							return value;
					}
				}

				if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue (key, out var appValue))
					return appValue;

				return null;
			}
		}

    }
}
