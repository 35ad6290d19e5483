using System.CodeDom.Compiler;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using Rg.Plugins.Popup.Pages;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;

namespace ixvaTec
{
	public partial class FilterExercisesPopupPage : PopupPage
	{
		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private Grid GridMain;
		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private Grid HeaderLayout;
		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private Label Header;
		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private XFNumericUpDownEntry.Shared.ImageButton BtnReset;
		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private Label TotalExercises;
		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private StackLayout SlFiltersMain;
		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private StackLayout slFilters;
		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private SfComboBox PcrCategories;
		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private SfComboBox PcrEquipments;
		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private SfComboBox pcrForce;
		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private SfComboBox pcrMechanic;
		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private Syncfusion.SfRangeSlider.XForms.SfRangeSlider RangeSlider;

		private View CreateCategoryItemView()
		{
			var layout = new StackLayout
			{
				InputTransparent = true,
				Orientation = StackOrientation.Horizontal
			};

			var image = new SvgCachedImage
			{
				Aspect = Aspect.AspectFit,
				ErrorPlaceholder = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("resource://ixvaTec.Images.Categories.core.svg")
			};
			image.SetBinding(CachedImage.SourceProperty, "imageurl");
			object imageStyle;
			if (!Resources.TryGetValue("FilterImgStyle", out imageStyle) && Application.Current != null)
				Application.Current.Resources.TryGetValue("FilterImgStyle", out imageStyle);
			image.Style = imageStyle as Style;
			layout.Children.Add(image);

			var label = new Label
			{
				Margin = new Thickness(20, 0, 0, 0),
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.Start,
				TextColor = Color.Black,
				VerticalTextAlignment = TextAlignment.Center
			};
			label.SetBinding(Label.TextProperty, "name");
			layout.Children.Add(label);

			return layout;
		}
	}
}
