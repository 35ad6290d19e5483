/*
 * Popup page that, on each appearance, casts its binding context to a page model once, caches it
 * and asks it to load initial filters, then detaches from its parent when it disappears.
 */
using System;
using FreshMvvm;
using ixvaTec.Models;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FilterPopupPage : PopupPage
    {
        public BasePageModel ViewModel { get; private set; }

        public FilterPopupPage(object bindingContext)
        {
            InitializeComponent();
            BindingContext = bindingContext;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Later appearances reuse the cached model; a context of another type throws on the
            // cast.
            if (ViewModel == null)
                ViewModel = (BasePageModel)BindingContext;

            ViewModel.LoadInitialFilters(null, false);
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            Parent = null;
        }
            
        void FilterPopupPage_OnSizeChanged(object sender, EventArgs e)
        {
            // Keeps the main grid at two-thirds of the page width, so a width of 900 gives 600.
            GridMain.WidthRequest = Width * 2 / 3;
        }

    }
}
