/*
 * When the page appears, it takes its WebPageModel from the binding context and, for a modal
 * model, adds one Close toolbar item that pops the page model. Back presses are passed to the
 * model's NavigateBackButton on the main thread. Exceptions in both handlers are reported instead
 * of thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ixvaTec.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebPage : ContentPage
    {
        public WebPageModel vm { get; set; }

        public WebPage()
        {
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                vm = BindingContext as WebPageModel;

                // Matching on the localized Close text stops repeated appearances from adding a
                // second button.
                if (vm != null && vm.IsModal && ToolbarItems != null && ToolbarItems.Where(t => t.Text ==
                                Fitness.Shared.Resx.AppRes.Close).SingleOrDefault() == null)
                {
                    // Only UWP gets an icon file; elsewhere the text shows.
                    ToolbarItem toolBarItem = new ToolbarItem(Fitness.Shared.Resx.AppRes.Close,
                        Device.RuntimePlatform == "UWP" ? "close.png" : "",
                        () =>
                        {
                            vm.CoreMethods.PopPageModel(true, true);
                        },
                        ToolbarItemOrder.Default, 0);
                    ToolbarItems.Add(toolBarItem);
                }
            }
            catch (Exception ex)
            {
                var properties = new Dictionary<string, object>
                    {
                        { "ToolbarItems", ToolbarItems }
                    };
                Fitness.Shared.Components.ExceptionComponent.Report(ex, properties);
            }
        }

        protected override bool OnBackButtonPressed()
        {
            try
            {
                // This hard cast throws on a binding context of another type, so the catch returns
                // false and the default back handling runs.
                vm = (WebPageModel)BindingContext;
                if (vm != null)
                    Device.BeginInvokeOnMainThread(async () =>
                     {
                         await vm?.NavigateBackButton();
                     });
                // True marks the press as handled before the async navigation finishes.
                return true;
            }
            catch (Exception ex)
            {
                Fitness.Shared.Components.ExceptionComponent.Report(ex);
                return false;
            }
        }
    }
}
