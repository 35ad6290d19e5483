/*
 * Shows a popup for editing the age, gender, height, weight and unit system of a BodyStats object,
 * and passes the edited object to CallbackEvent subscribers when the user saves. The height and
 * weight entries keep their unit suffix (the entry's Placeholder) inside their text. The focus
 * handlers remove that suffix while the user edits and add it back afterwards, and SaveClick
 * removes it again before parsing. Choosing a unit radio button sets UnitSystemId and rewrites
 * both entries through GetEntry. Saving and cancelling both close the popup through PopPopUp.
 */
using System;
using System.Threading.Tasks;
using Fitness.Shared.Components;
using Fitness.Shared.Database;
using Fitness.Shared.Database.Model;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserInfoPopupPage : BasePopupPage
    {
        public BodyStats BodyStats { get; set; }

        /// <summary>
        /// Raised only on a valid save, with the edited BodyStats, after the chosen unit system has
        /// been copied into AkavacheDB.UserPreferences.
        /// </summary>
        public event EventHandler<BodyStats> CallbackEvent;

        public UserInfoPopupPage(BodyStats bodyStats)
        {
            InitializeComponent();

            CloseWhenBackgroundIsClicked = false;

            BodyStats = bodyStats;

            MainView = MainLayout;

            // With no stats passed in, a new object takes the unit system stored in the
            // preferences, so the suffixes shown match that setting.
            if (BodyStats is null)
            {
                BodyStats = new BodyStats();

                if (AkavacheDB.UserPreferences != null)
                    BodyStats.UnitSystemId = AkavacheDB.UserPreferences.UnitSystemId;
            }

            entAge.Text = BodyStats.Age.ToString();
            GetEntry();

            // GenderId 1 checks rbMan and 0 checks rbWoman; UnitSystemId 1 is metric and 2 is
            // imperial, the same mapping SaveClick writes back.
            rbMan.IsChecked = BodyStats.GenderId == 1;
            rbWoman.IsChecked = BodyStats.GenderId == 0;
            rbImperial.IsChecked = BodyStats.UnitSystemId == 2;
            rbMetric.IsChecked = BodyStats.UnitSystemId == 1;
        }

        private void GetEntry()
        {
            // The suffix depends on UnitSystemId, and the text is the stored value rounded to one
            // decimal plus the suffix, so a metric height of 175.46 shows as "175.5 cm"; the
            // number is relabeled, not converted.
            entHeight.Placeholder = BodyStats != null && BodyStats.UnitSystemId == 1 ? " cm" : " feet";
            entWeight.Placeholder = BodyStats != null && BodyStats.UnitSystemId == 1 ? " kg" : " lbs";
            entHeight.Text = BodyStats != null ? Math.Round(BodyStats.height, 1).ToString() + entHeight.Placeholder : "0 " + entHeight.Placeholder;
            entWeight.Text = BodyStats != null ? Math.Round(BodyStats.Weight, 1).ToString() + entWeight.Placeholder : "0 " + entWeight.Placeholder;
        }

        private async void SaveClick(object sender, EventArgs e)
        {
            try
            {
                if (BodyStats != null)
                {
                    // Any text that is not a number makes Convert throw, and the catch then marks
                    // all three fields as errors.
                    BodyStats.Age = Convert.ToInt32(entAge.Text);
                    BodyStats.height = Convert.ToDouble(entHeight.Text.Replace(entHeight.Placeholder, ""));
                    BodyStats.Weight = Convert.ToDouble(entWeight.Text.Replace(entWeight.Placeholder, ""));

                    inpAge.HasError = BodyStats.Age == 0;
                    inpWeight.HasError = BodyStats.Weight < 1;
                    inpHeight.HasError = BodyStats.height < 1;

                    // Invalid values return early, so the popup stays open with the failing fields
                    // marked.
                    if (BodyStats.Age == 0 || BodyStats.Weight < 1 || BodyStats.height < 1)
                        return;

                    // IsChecked is nullable, so a null or unchecked woman or metric button gives
                    // GenderId 1 or UnitSystemId 2.
                    BodyStats.GenderId = rbWoman.IsChecked.HasValue && rbWoman.IsChecked.Value ? 0 : 1;
                    BodyStats.UnitSystemId = rbMetric.IsChecked.HasValue && rbMetric.IsChecked.Value ? 1 : 2;

                    if (AkavacheDB.UserPreferences != null)
                        AkavacheDB.UserPreferences.UnitSystemId = BodyStats.UnitSystemId;

                    CallbackEvent?.Invoke(this, BodyStats);
                }

                await PopPopUp();

            }
            catch (Exception ex)
            {
                inpAge.HasError = inpWeight.HasError = inpHeight.HasError = true;
                ExceptionComponent.Report(ex, "UserInfoPopupPage.xaml.cs", "OnClose");
            }
        }

        private async void CancelClick(object sender, EventArgs e)
        {
            await PopPopUp();
        }

        private async Task PopPopUp()
        {
            await PopupEssentials.PromptDialogs.PopAllPopupAsync<UserInfoPopupPage>(Navigation,false);
            Parent = null;
        }


        private void RbMetric_StateChanged(object sender, Syncfusion.XForms.Buttons.StateChangedEventArgs e)
        {
            // Switching units also raises this event for the button that becomes unchecked, and
            // only the newly checked button should act.
            if (e.IsChecked != true)
                return;

            if (BodyStats != null)
                BodyStats.UnitSystemId = 1;

            GetEntry();
        }

        private void RbImperial_StateChanged(object sender, Syncfusion.XForms.Buttons.StateChangedEventArgs e)
        {
            if (e.IsChecked != true)
                return;

            if (BodyStats != null)
                BodyStats.UnitSystemId = 2;

            GetEntry();
        }

        private void EntWeight_Focused(object sender, FocusEventArgs e)
        {
            // Leaves only the number to edit; the matching Unfocused handler appends the suffix
            // again.
            entWeight.Text = entWeight.Text.Replace(entWeight.Placeholder, "");
        }

        private void EntHeight_Focused(object sender, FocusEventArgs e)
        {
            entHeight.Text = entHeight.Text.Replace(entHeight.Placeholder, "");
        }

        private void EntHeight_Unfocused(object sender, FocusEventArgs e)
        {
            entHeight.Text += entHeight.Placeholder;
        }

        private void EntWeight_Unfocused(object sender, FocusEventArgs e)
        {
            entWeight.Text += entWeight.Placeholder;
        }
    }
}
