/*
 * Builds the page's XAML on its first appearance instead of in the constructor, and reports the
 * error and pops the page if that build throws. Each appearance also clears the supplements list's
 * selection. The hardware back button is handled by the bound SupplementsPageModel's
 * NavigateBackButton on the main thread.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Fitness.Shared;
using Syncfusion.ListView.XForms.Control.Helpers;
using Fitness.Shared.Components;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SupplementsPage : ContentPage
    {
        #region Constructor
        public bool PopupIsActive { get; set; }
        public SupplementsPage()
        {
        }
        #endregion

        #region Methods
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Content stays null until InitializeComponent succeeds, so the build runs only on the
            // first appearance.
            if (Content == null)
            {
                getContent();
            }
            if (listSupplements?.SelectedItems?.Count > 0)
            {
                listSupplements?.SelectedItems?.Clear();
            }
        }

        void getContent()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, "SupplementsPage", "InitializeComponent");
                Navigation.PopAsync();
            }
        }

        protected override bool OnBackButtonPressed()
        {
            try
            {
                // A BindingContext of another type throws here and falls to the catch, which
                // returns false so the platform handles back itself.
                SupplementsPageModel vm = (SupplementsPageModel)BindingContext;

                if (vm != null)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await vm?.NavigateBackButton();
                    });
                }

                // True consumes the back press even when no view model is bound.
                return true;
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report<string>(ex);
                return false;
            }
        }
        #endregion
    }
}
