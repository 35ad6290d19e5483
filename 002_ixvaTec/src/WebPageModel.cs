/*
 * Page model for a titled web page: Init unpacks a tuple into UrlRedirect, Title and IsModal,
 * ViewIsAppearing re-announces Title and UrlRedirect to bindings and adds a Close toolbar item at
 * most once, and NavigateBackButton pops the page or switches the master.
 */
using FreshMvvm;
using Fitness.Shared.Components;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Fitness.Shared.Resx;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class WebPageModel : FreshBasePageModel
    {
        public string Title { get; set; }

        public async Task NavigateBackButton()
        {
            // With no previous page model there is nothing to pop, so the master switches to
            // MainPageModel instead.
            if (PreviousPageModel == null)
                await CoreMethods.SwitchSelectedMaster<MainPageModel>();
            else
                await CoreMethods.PopPageModel();
        }

        public bool IsModal { get; set; }
        private bool _exitButtonAdded;
        public override void Init(object initData)
        {
            if (initData != null)
            {
                // initData must be a Tuple<string, string, bool>, or the cast throws; null leaves
                // all three properties at their defaults.
                var initTuple = (Tuple<string, string,bool>)initData;
                UrlRedirect = initTuple.Item1;
                Title = initTuple.Item2;
                IsModal = initTuple.Item3;
            }
        }
        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            // These auto-properties raise no notification when Init sets them, so bindings get the
            // values here.
            RaisePropertyChanged(nameof(Title));
            RaisePropertyChanged(nameof(UrlRedirect));
            try
            {

                if (!_exitButtonAdded && IsModalAndHasPreviousNavigationStack())
                {

                    // ViewIsAppearing runs on every appearance, so the Close item is added only once.
                    var exitButton = new ToolbarItem(AppRes.Close, "", () => { CoreMethods.PopModalNavigationService(); });
                    ToolbarItems.Add(exitButton);
                    _exitButtonAdded = true;
                }
            }
            catch (Exception ex) { ExceptionComponent.Report(ex, $"ToolbarItems:", ToolbarItems); }
        }
        public string UrlRedirect { get; set; }
    }
}
