/*
 * Builds list templates in code for this tabbed page. A swipe panel calls a delete command with
 * its item, and a group header cell wraps a header view. Styles come from FindStyle, which checks
 * page resources before application ones.
 */
using Fitness.Shared;
using ixvaTec.Pages.ContentViews.Shared;
using ixvaTec.Helpers.Controls;
using Plugin.myToolTip.Core;
using Syncfusion.ListView.XForms;
using System.Net.Http;
using XFNumericUpDownEntry.Shared;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace ixvaTec {
	public partial class WorkoutPage : Xamarin.Forms.TabbedPage {
		private DataTemplate CreateDeleteSwipeTemplate() {
			return new DataTemplate(() => {
				// Star heights give the icon two thirds of the panel and the caption one third.
				var grid = new Grid {
					BackgroundColor = Color.FromRgb(220, 89, 95),
					RowDefinitions = {
						new RowDefinition { Height = new GridLength(2, GridUnitType.Star) },
						new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
					}
				};

				var image = new FFImageLoading.Svg.Forms.SvgCachedImage {
					Source = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("resource://ixvaTec.Images.Icons.delete.svg"),
					Style = FindStyle("ImgSwapStyle")
				};
				Grid.SetRow(image, 0);

				var deleteTap = new TapGestureRecognizer();
				// The command comes from the binding context of list, not of the row, so every row
				// shares it.
				deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OnDeleteClick", source: list));
				// "." passes the row's item, telling the command which entry to delete.
				deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
				image.GestureRecognizers.Add(deleteTap);
				grid.Children.Add(image);

				var label = new Label {
					Style = FindStyle("LblSwapStyle"),
					Text = (string)((IMarkupExtension)new Fitness.Shared.Resx.TranslateExtension { Text = "Delete", IsUpper = true }).ProvideValue(null)
				};
				Grid.SetRow(label, 1);
				grid.Children.Add(label);

				return grid;
			});
		}

		private DataTemplate CreateGroupHeaderTemplate() {
			return new DataTemplate(() => new ViewCell { View = new _workoutGroupHeader() });
		}

		private Style FindStyle(string key) {
			object value;
			// A non-Style value under the key returns null without checking application resources.
			if (Resources != null && Resources.TryGetValue(key, out value))
				return value as Style;
			if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
				return value as Style;
			return null;
		}
	}
}
