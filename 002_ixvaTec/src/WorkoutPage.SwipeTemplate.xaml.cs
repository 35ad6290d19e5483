/*
 * Builds in code the view shown behind a swiped workout item: a two-column grid with a tappable
 * SVG icon on top and a translated caption below in each column. WorkoutPage creates a
 * SwipeWorkoutTemplate with its first child and itself as lookup scopes. LoadDataTemplate then
 * finds the element named "list" and the styles and converters through those scopes. If nothing is
 * found it falls back to the page's list field for the list and to application resources for the
 * rest. Each icon tap is bound to a command on the list's binding context and passes the swiped
 * item as its parameter.
 */
namespace ixvaTec {
	public partial class WorkoutPage {
		/// <summary>
		/// Children[0] comes before the page in parentValues, so its name scope and resources are
		/// searched first.
		/// </summary>
		object LoadSwipeWorkoutTemplate() => new SwipeWorkoutTemplate { parentValues = new object[] { Children[0], this }, root = this }.LoadDataTemplate();

		private sealed partial class SwipeWorkoutTemplate {
			/// <summary>
			/// The order of this array matters, because FindList and FindResource both return the
			/// first match.
			/// </summary>
			internal object[] parentValues;
			internal WorkoutPage root;

			internal object LoadDataTemplate() {
				// If no scope has an element named "list", the page's own list field is used as
				// the binding source.
				object list=FindList() ?? root.list;
				Xamarin.Forms.Grid grid=new Xamarin.Forms.Grid();
				grid.SetDynamicResource(Xamarin.Forms.VisualElement.BackgroundColorProperty, "backgroundColor");
				grid.ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition());
				grid.ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition());
				// The rows are sized 2:1 by star units, so the icons get two thirds of the height
				// and the captions one third.
				grid.RowDefinitions.Add(new Xamarin.Forms.RowDefinition { Height=new Xamarin.Forms.GridLength(2, Xamarin.Forms.GridUnitType.Star) });
				grid.RowDefinitions.Add(new Xamarin.Forms.RowDefinition { Height=new Xamarin.Forms.GridLength(1, Xamarin.Forms.GridUnitType.Star) });

				// Only the row is set here, so this icon stays in the default column 0, above
				// "Details".
				FFImageLoading.Svg.Forms.SvgCachedImage infoImage=new FFImageLoading.Svg.Forms.SvgCachedImage();
				Xamarin.Forms.Grid.SetRow(infoImage, 0);
				// The SVG colour replacement map follows IsLabelVisible on the list's context,
				// converted by AppColorToButtonConverter with both hex colours passed as one
				// semicolon-separated parameter.
				infoImage.SetBinding(FFImageLoading.Svg.Forms.SvgCachedImage.ReplaceStringMapProperty, new Xamarin.Forms.Binding("BindingContext.IsLabelVisible", Xamarin.Forms.BindingMode.Default, (Xamarin.Forms.IValueConverter)FindResource("AppColorToButtonConverter"), "#d0d0d0;#FFFFFF", null, list));
				infoImage.SetValue(FFImageLoading.Forms.CachedImage.SourceProperty, new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("resource://Fitness.Shared.Images.Icons.info.svg?assembly=Fitness.Shared"));
				infoImage.Style=(Xamarin.Forms.Style)FindResource("ImgSwapStyle");
				Xamarin.Forms.TapGestureRecognizer editSetsTap=new Xamarin.Forms.TapGestureRecognizer();
				editSetsTap.SetBinding(Xamarin.Forms.TapGestureRecognizer.CommandProperty, new Xamarin.Forms.Binding("BindingContext.OnEditSets", source: list));
				// The "." path binds to the template's own binding context, so the command
				// receives the swiped item rather than the list's context.
				editSetsTap.SetBinding(Xamarin.Forms.TapGestureRecognizer.CommandParameterProperty, new Xamarin.Forms.Binding("."));
				infoImage.GestureRecognizers.Add(editSetsTap);
				grid.Children.Add(infoImage);

				Xamarin.Forms.Label detailsLabel=new Xamarin.Forms.Label();
				Xamarin.Forms.Grid.SetRow(detailsLabel, 1);
				Xamarin.Forms.Grid.SetColumn(detailsLabel, 0);
				detailsLabel.Style=(Xamarin.Forms.Style)FindResource("LblSwapStyle");
				detailsLabel.Text=Translate("Details");
				grid.Children.Add(detailsLabel);

				FFImageLoading.Svg.Forms.SvgCachedImage swapImage=new FFImageLoading.Svg.Forms.SvgCachedImage();
				Xamarin.Forms.Grid.SetRow(swapImage, 0);
				Xamarin.Forms.Grid.SetColumn(swapImage, 1);
				swapImage.Margin=new Xamarin.Forms.Thickness(0, 2);
				swapImage.SetValue(FFImageLoading.Forms.CachedImage.SourceProperty, new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("resource://ixvaTec.Images.Icons.swap.svg"));
				swapImage.Style=(Xamarin.Forms.Style)FindResource("ImgSwapStyle");
				Xamarin.Forms.TapGestureRecognizer replaceTap=new Xamarin.Forms.TapGestureRecognizer();
				replaceTap.SetBinding(Xamarin.Forms.TapGestureRecognizer.CommandProperty, new Xamarin.Forms.Binding("BindingContext.OnReplaceExercise", source: list));
				replaceTap.SetBinding(Xamarin.Forms.TapGestureRecognizer.CommandParameterProperty, new Xamarin.Forms.Binding("."));
				swapImage.GestureRecognizers.Add(replaceTap);
				grid.Children.Add(swapImage);

				Xamarin.Forms.Label alternativeLabel=new Xamarin.Forms.Label();
				Xamarin.Forms.Grid.SetRow(alternativeLabel, 1);
				Xamarin.Forms.Grid.SetColumn(alternativeLabel, 1);
				alternativeLabel.Style=(Xamarin.Forms.Style)FindResource("LblSwapStyle");
				alternativeLabel.Text=Translate("Alternative");
				grid.Children.Add(alternativeLabel);
				return grid;
			}

			/// <summary>
			/// Objects that are not bindable or have no name scope are skipped, and null is
			/// returned when no scope holds "list".
			/// </summary>
			private object FindList() {
				foreach (object parent in parentValues) {
					Xamarin.Forms.BindableObject bindable=parent as Xamarin.Forms.BindableObject;
					if (bindable==null)
						continue;
					Xamarin.Forms.Internals.INameScope scope=Xamarin.Forms.Internals.NameScope.GetNameScope(bindable);
					object found=scope?.FindByName("list");
					if (found!=null)
						return found;
				}
				return null;
			}

			/// <summary>
			/// The first parent whose Resources contain the key wins, and only then are
			/// application-wide resources used.
			/// </summary>
			private object FindResource(string key) {
				foreach (object parent in parentValues) {
					Xamarin.Forms.VisualElement element=parent as Xamarin.Forms.VisualElement;
					if (element!=null&&element.Resources!=null&&element.Resources.TryGetValue(key, out object value))
						return value;
				}
				return Xamarin.Forms.Application.Current.Resources[key];
			}

			/// <summary>
			/// Runs the shared TranslateExtension directly with a null service provider and casts
			/// its result to a string.
			/// </summary>
			private static string Translate(string text) {
				Fitness.Shared.Resx.TranslateExtension translate=new Fitness.Shared.Resx.TranslateExtension();
				translate.Text=text;
				return (string)((Xamarin.Forms.Xaml.IMarkupExtension)translate).ProvideValue(null);
			}
		}
	}
}
