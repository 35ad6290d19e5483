/*
 * Shows and hides a single loading popup through the Rg.Plugins.Popup stack. The Create factory or
 * the constructor runs Initialize, which calls LoadingAsync: it removes any earlier LoadingPage
 * popups, then ShowLoading builds a new page, pushes it and wires the optional callback. The page
 * is held in a static property, so all instances share it. Dispose hides the popups and clears
 * that property.
 */
namespace PopupEssentials
{
    using System;
    using System.Threading.Tasks;
    using PopupEssentials.Pages;
    using Rg.Plugins.Popup.Pages;
    using Rg.Plugins.Popup.Services;
    using Xamarin.Forms;

    public class Dialogs : IDisposable
    {
        #region Private members

        private bool _disposed;
        #endregion

        #region Properties

        /// <summary>
        /// Shared by all Dialogs instances: each ShowLoading overwrites it, and disposing any
        /// instance sets it to null.
        /// </summary>
        public static LoadingPage LoadingPage { get; set; }

        #endregion

        #region Constructors
        /// <summary>
        /// Awaits Initialize, so the popup has already been pushed when the returned object is
        /// handed back.
        /// </summary>
        public static async Task<Dialogs> Create(string message, INavigation navigation = null,
            EventHandler<bool> OnProgressStopped = null)
        {
            var myClass = new Dialogs();
            await myClass.Initialize(message, navigation, OnProgressStopped);

            return myClass;
        }

        private Dialogs()
        {

        }

        public Dialogs(string message, INavigation navigation = null)
        {
            // Initialize is started without being awaited, so the popup may not be on screen yet
            // when the constructor returns.
            _ = Initialize(message, navigation);
        }

        private async Task Initialize(string message, INavigation navigation = null, EventHandler<bool> OnProgressStopped = null)
        {

            await LoadingAsync(message, navigation, OnProgressStopped);
        }

        #endregion

        #region METHODS

        public static async Task HideLoading(INavigation navigation = null)
        {
            try
            {
                if (navigation == null)
                    navigation = DependencyService.Get<INavigation>();

                // Any exception from the lookup or the pop is caught and dropped, so this ends
                // quietly whether or not a loading popup is showing.
                await PromptDialogs.PopAllPopupAsync<LoadingPage>(navigation, false);

            }
            catch (Exception)
            {
            }
        }

        public static async Task ShowLoading(string message = null, INavigation navigation = null, EventHandler<bool> OnProgressStopped = null)
        {
            LoadingPage = new LoadingPage(message);
            // Detaching on Disappearing stops the callback from receiving events once the popup
            // has closed.
            if (OnProgressStopped != null)
                LoadingPage.Disappearing += (sender, e) =>
                {
                    LoadingPage.CallbackEvent -= OnProgressStopped;
                };
            await PromptDialogs.PushNewPopup(LoadingPage);

            // Subscribed only after the push has completed.
            if (OnProgressStopped != null)
                LoadingPage.CallbackEvent += OnProgressStopped;
        }

        public async Task LoadingAsync(string message = null, INavigation navigation = null, EventHandler<bool> OnProgressStopped = null)
        {
            if (navigation == null)
                navigation = DependencyService.Get<INavigation>();

            // Existing loading popups are removed first so the stack does not collect several of
            // them.
            await PopupNavigation.Instance.PopAllAsync<Pages.LoadingPage>(true);

            await ShowLoading(message, navigation, OnProgressStopped);
        }


        #endregion

        #region Dispose

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Because this is async void, Dispose() returns before the hide finishes, and LoadingPage
        /// is set to null only after it completes.
        /// </summary>
        protected virtual async void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            if (disposing)
            {
                //dispose managed state (managed objects).
                await HideLoading(DependencyService.Get<INavigation>());
                LoadingPage = null;
            }
            _disposed = true;
        }
        #endregion
    }
}
