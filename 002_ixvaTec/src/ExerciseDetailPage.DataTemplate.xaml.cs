/*
 * Builds in code a row view with a small rounded badge showing the bound DisplayOrder beside the
 * bound Name, and a thin silver divider underneath. The bindings resolve against whatever
 * BindingContext the returned grid is given.
 */
using Xamarin.Forms;

namespace ixvaTec
{
	public partial class ExerciseDetailPage : TabbedPage
	{
		private static View LoadDataTemplate()
		{
			#region HeaderTemplate

			// Column 0 is fixed at 20 units to fit the 20x20 badge, and row 1 is 1 unit high so it
			// holds only the divider.
			Grid grid = new Grid()
			{
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = new GridLength(20, GridUnitType.Absolute) },
					new ColumnDefinition { Width = GridLength.Star }
				},
				RowDefinitions =
				{
					new RowDefinition { Height = GridLength.Auto},
					new RowDefinition { Height = 1 }
				}
			};

			Label lblDisplayOrder = new Label
			{
				BackgroundColor = Color.Transparent,
				FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
				HorizontalOptions = LayoutOptions.Center,
				TextColor = Color.White,
				VerticalOptions = LayoutOptions.Center
			};
			lblDisplayOrder.SetBinding(Label.TextProperty, "DisplayOrder");

			Frame frame = new Frame()
			{
				BorderColor = Color.Transparent,
				CornerRadius = 10,
				HeightRequest = 20,
				WidthRequest = 20,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				Padding = new Thickness(5),
				Content = lblDisplayOrder
			};
			// A dynamic resource lookup means that replacing "backgroundColor" later also recolors
			// badges that already exist.
			frame.SetDynamicResource(VisualElement.BackgroundColorProperty, "backgroundColor");

			// Phones get Micro text and other idioms get Small.
			Label lblTabName = new Label()
			{
				FontSize = Device.Idiom == TargetIdiom.Phone ? Device.GetNamedSize(NamedSize.Micro, typeof(Label)) : Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				LineBreakMode = LineBreakMode.WordWrap,
				TextColor = Color.Black,
				VerticalOptions = LayoutOptions.FillAndExpand,
				VerticalTextAlignment = TextAlignment.Start
			};
			lblTabName.SetBinding(Label.TextProperty, "Name");

			BoxView boxView = new BoxView() { BackgroundColor = Color.Silver, HeightRequest = 1, HorizontalOptions = LayoutOptions.FillAndExpand };

			grid.Children.Add(frame, 0, 0);
			grid.Children.Add(lblTabName, 1, 0);
			grid.Children.Add(boxView, 0, 1);
			// Spanning both columns runs the divider under the badge and the name.
			Grid.SetColumnSpan(boxView, 2);

			#endregion

			return grid;
		}
	}
}
