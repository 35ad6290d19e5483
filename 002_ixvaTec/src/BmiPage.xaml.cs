/*
 * Xamarin.Forms page code-behind that frees FFImageLoading's memory cache when the page disappears
 * and opens a body-fat popup from an event handler.
 */
using System;
using Fitness.Shared.Components;
using FFImageLoading;
using FFImageLoading.Cache;
using PopupEssentials;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BmiPage : ContentPage
	{
		public BmiPage ()
		{
			InitializeComponent ();
		}

		protected override async void OnDisappearing()
		{
			try
			{
				// Only the memory cache is cleared, so other cache types stay untouched.
				await ImageService.Instance.InvalidateCacheAsync (CacheType.Memory);
			}
			catch (Exception ex)
			{
				// The async void override cannot pass exceptions to a caller, so failures are
				// reported here.
				ExceptionComponent.Report<object>(ex);
			}
		}

		async void ShowBodyFatInfo(object sender, EventArgs e)
		{
			// The popup is pushed onto this page's own navigation stack.
			await PromptDialogs.PushNewPopup(new BodyFatPopupPage(), this.Navigation);
		}

	}
}
