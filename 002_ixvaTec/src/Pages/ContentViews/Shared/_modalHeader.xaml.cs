/*
 * A reusable modal header view with a title text and a save button's visibility as bindable
 * properties; when layout assigns it a size, this code-behind copies both into the XAML-defined
 * label and button.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec.Pages.ContentViews.Shared
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class _modalHeader : ContentView
	{
		/// <summary>
		/// Unless a value is set or bound, the header shows the Edit resource string, and bindings
		/// default to two-way.
		/// </summary>
		public static readonly BindableProperty HeaderTextProperty = BindableProperty.Create(
			propertyName:"HeaderText",
			returnType:typeof(string),
			declaringType:typeof(_modalHeader),
			defaultValue: Fitness.Shared.Resx.AppRes.Edit,
			defaultBindingMode: BindingMode.TwoWay);

		public string HeaderText
		{
			get { return (string)GetValue(HeaderTextProperty); }
			set { SetValue(HeaderTextProperty, value); }
		}


		public static readonly BindableProperty IsButtonSaveVisibleProperty = BindableProperty.Create(
			propertyName:"IsButtonSaveVisible",
			returnType:typeof(bool),
			declaringType:typeof(_modalHeader),
			defaultValue:true,
			defaultBindingMode: BindingMode.TwoWay);

		public bool IsButtonSaveVisible
		{
			get { return (bool)GetValue(IsButtonSaveVisibleProperty); }
			set { SetValue(IsButtonSaveVisibleProperty, value); }
		}

		/// <summary>
		/// A value set after the last size allocation reaches the label and button here on the next
		/// allocation.
		/// </summary>
		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);
			lblHeader.Text = HeaderText;
			this.BtnSave.IsVisible = IsButtonSaveVisible;
		}

		public _modalHeader()
		{
			// This creates lblHeader and BtnSave, which OnSizeAllocated uses.
			InitializeComponent();
		}
}
}
