/*
 * Shows a confirmation popup with the given text or the shared saved message, plays a heart
 * animation, then closes itself after two seconds unless already dismissed.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Fitness.Shared.Components;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamFormsAnimations;

namespace ixvaTec
{

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SuccessPopupPage : PopupPage
	{

		public SuccessPopupPage( string Title = null )
		{
			try
			{

				InitializeComponent();
				CloseWhenBackgroundIsClicked = true;
				// A null title falls back to the resource string; an empty title is shown as is.
				lblMessage.Text = Title ?? Fitness.Shared.Resx.AppRes.Saved;

			}
			catch( Exception ex )
			{
				ExceptionComponent.Report( ex, nameof( Title ), Title );
			}
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			Parent = null;
		}


		protected override async void OnAppearing()
		{
			base.OnAppearing();
			await img.Animate( new HeartAnimation() );
			await Task.Delay( 2000 );
			// A background tap during the delay may already have removed the popup.
			if( PopupNavigation.Instance.PopupStack.Contains( this ) )
				await Navigation.RemovePopupPageAsync( this );
		}
    }
}
