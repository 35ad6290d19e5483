/*
 * Builds this Xamarin.Forms page's XAML on its first appearance rather than in the constructor,
 * and gives the add button a larger bottom margin under certain settings. Each time the page
 * appears, any list selection is cleared. Hardware back presses are routed to the bound page
 * model.
 */
using Fitness.Shared.Components;
using Fitness.Shared.Helpers;
using System;
using FreshMvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgramLogsPage : ContentPage
    {
        public bool PopupIsActive { get; set; }
        public bool InitialLoad { get; set; }

        /// <summary>
        /// Left empty; OnAppearing builds the content while Content is null.
        /// </summary>
        public ProgramLogsPage()
        {

        }

        private void getContent()
        {
            try
            {
                InitializeComponent();

                if (Settings.IsSubscribed || !Settings.IsFreeVersion)
                {
                    btnAdd.Margin = new Thickness(10, 10, 10, 50);
                }
            }
            catch (Exception ex)
            {
                // Errors are reported, not rethrown, so Content may stay null and the build is
                // retried on the next appearance.
                ExceptionComponent.Report(ex, "XAML error", GetType().Name, Severity.Medium, nameof(getContent));
            }
        }

        protected override void OnAppearing()
        {
            if (Content == null)
            {
                getContent();
            }

            if (cwProgramLogs?.ListPrograms?.SelectedItems?.Count > 0)
            {
                cwProgramLogs?.ListPrograms?.SelectedItems?.Clear();
            }
        }

        public ProgramLogsPageModel vm { get; set; }
        protected override bool OnBackButtonPressed()
        {
            try
            {
                // A BindingContext of another type throws here and returns false; a null one still
                // returns true, swallowing the press.
                vm = (ProgramLogsPageModel)BindingContext;
                if (vm != null)
                {
                    // Returns true before this async navigation finishes.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await vm?.NavigateBackButton();
                    });
                }

                return true;
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex);
                return false;
            }
        }
    }
}
