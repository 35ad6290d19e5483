/*
 * Shows a help popup the first time the exercise reordering page appears, remembering in a saved
 * InfoPopup record that it was shown. OnAppearing calls ShowHelp unless PopupIsActive is set.
 * ShowHelp loads the record and, when its WorkoutReorder flag is false, sets the flag, saves the
 * record and pushes the popup.
 */
using Fitness.Shared.Components;
using Fitness.Shared.Database;
using Fitness.Shared.Database.Akavache;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Resx;
using PopupEssentials;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReorderWorkoutExercisesPage : ContentPage
    {
        #region Member Variables

        #endregion

        #region Properties

        public bool PopupIsActive { get; private set; }

        #endregion

        #region Constructor

        public ReorderWorkoutExercisesPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
        }

        #endregion

        #region Override Methods

        protected async override void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                // After Appearing
                if (!PopupIsActive)
                {
                    await ShowHelp();
                }
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex);
            }
        }

        #endregion

        #region Member Functions

        /// <summary>
        /// Passing Show as true displays the help even after it was seen before.
        /// </summary>
        async Task ShowHelp(bool Show = false)
        {
            AkavacheDB db = new AkavacheDB();
            InfoPopup infoPopup = await db.GetInfoPopupAsync();

            // First Time
            if (!infoPopup.WorkoutReorder || Show)
            {
                // Set before the awaits and never cleared here, so OnAppearing firing again, for
                // example after the popup closes, skips ShowHelp.
                PopupIsActive = true;

                // The flag is saved before the popup is pushed, so the help is not repeated even
                // if showing it fails.
                infoPopup.WorkoutReorder = true;

                // Save Info Popup
                await db.Save<InfoPopup>(infoPopup, "InfoPopup", true);

                // Help Text
                string HelpText = "* " + AppRes.InfoReOrderExercises + Environment.NewLine;

                // Using Help Popup
                await PromptDialogs.PushNewPopup(new InfoPopupPage(
                    middleText: HelpText),
                    this.Navigation);
            }
        }

        #endregion
    }
}
