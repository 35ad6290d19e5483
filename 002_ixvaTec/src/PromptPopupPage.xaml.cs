/*
 * Asks the user for a number in a popup, with an optional metric/imperial choice. The constructor
 * fills in the labels, sets the starting value and suffix of the numeric entry, and picks a
 * maximum by comparing the title with resource strings. Save reads the entered text, stores the
 * unit choice when the radio group is shown, raises CallbackEvent with the text, then closes every
 * PromptPopupPage. Cancel only closes. Selecting a radio button updates the unit system in memory
 * and switches the suffix between kg and lbs.
 */
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Fitness.Shared.Helpers;
using Fitness.Shared.Resx;
using ixvaTec.Components;
using Fitness.Shared.Components;
using Fitness.Shared.Database;

namespace ixvaTec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PromptPopupPage : BasePopupPage
    {
        public PromptPopupPage(string title, string cancelText, string okText, string subtitle = null, double placeHolder = 0, bool isDecimal = false, string formatString = null, bool isUnitsVisible = false)
        {
            // Any exception during setup is reported with placeHolder and then swallowed, so the
            // page can still open partly configured.
            try
            {
                InitializeComponent();

                BindingContext = new BasePageModel
                {
                    AssignButton = true
                };

                // With background taps ignored, the popup closes only through the buttons.
                CloseWhenBackgroundIsClicked = false;

                lblTitle.Text = title;
                lblSubTitle.Text = subtitle;
                lblSubTitle.IsVisible = !string.IsNullOrEmpty(subtitle);
                // In unit mode the cancel button shows Skip instead of cancelText.
                btnCancel.Text = isUnitsVisible ? AppRes.Skip : cancelText;
                btnSave.Text = okText;
                imgCaloriesInfo.IsVisible = isUnitsVisible;
                SfRadioGroup.IsVisible = isUnitsVisible;
                lblUnits.IsVisible = isUnitsVisible;

                MainView = MainLayout;

                if (isUnitsVisible)
                {
                    // UnitSystemId 1 checks metric and 2 checks imperial; any other value leaves
                    // both unchecked.
                    rbMetric.IsChecked = AkavacheDB.UserPreferences.UnitSystemId == 1;
                    rbImperial.IsChecked = AkavacheDB.UserPreferences.UnitSystemId == 2;
                }

                // Only a culture whose DisplayName equals "tr-TR" gets both percent patterns set
                // to 0.
                if (Settings.CurrentCultureInfo.DisplayName == "tr-TR")
                {
                    Settings.CurrentCultureInfo.NumberFormat.PercentNegativePattern = 0;
                    Settings.CurrentCultureInfo.NumberFormat.PercentPositivePattern = 0;
                }

                var xPart = "";

                if (formatString != null)
                    sfNumericValue.SuffixString = xPart + formatString;
                // The placeholder is turned into a string and parsed back through
                // Operations.GetDouble before it is shown as the starting value.
                var placeHolderValue = Operations.GetDouble(placeHolder.ToString(), 0);
                sfNumericValue.IsDouble = true;
                sfNumericValue.Value = placeHolderValue.ToString();
                sfNumericValue.StepValue = 1;

                // The maximum depends on the title: 100000 for Calories, 100 for BodyFat, 500 for
                // anything else.
                if (title == AppRes.Calories)
                    sfNumericValue.MaxValue = 100000;
                else if (title == AppRes.BodyFat)
                    sfNumericValue.MaxValue = 100;
                else
                    sfNumericValue.MaxValue = 500;
            }
            catch (Exception exception)
            {
                ExceptionComponent.Report(exception, "value", placeHolder);
            }
        }

        public event EventHandler<string> CallbackEvent;

        private async void Save_Clicked(object sender, EventArgs e)
        {
            var text = sfNumericValue.Value.ToString();

            // Blank input ends the handler with no callback, and the popup stays open.
            if (string.IsNullOrWhiteSpace(text))
            {
                text = "0";
                return;
            }

            if (SfRadioGroup.IsVisible)
            {
                // A null or false metric state counts as imperial (2).
                AkavacheDB.UserPreferences.UnitSystemId = rbMetric.IsChecked.HasValue && rbMetric.IsChecked.Value ? 1 : 2;
                await UserComponent.SaveUser(AkavacheDB.UserPreferences);
            }

            CallbackEvent?.Invoke(this, text);

            await PopPopUp();
        }

        private async void Close_Clicked(object sender, EventArgs e)
        {
            await PopPopUp();
        }

        private async Task PopPopUp()
        {
            await PopupEssentials.PromptDialogs.PopAllPopupAsync<PromptPopupPage>(Navigation, false);
            // The page's Parent is cleared after the pop finishes.
            Parent = null;
        }

        private void RbMetric_StateChanged(object sender, StateChangedEventArgs e)
        {
            // Null and unchecked states are ignored, so only the newly selected button updates the
            // preference.
            if (e.IsChecked == null) return;

            if (!e.IsChecked.Value) return;
            
            // The new value is saved to storage only if Save is clicked afterwards; Close does not
            // save it.
            AkavacheDB.UserPreferences.UnitSystemId = 1;
            GetEntry();
        }

        private void RbImperial_StateChanged(object sender, StateChangedEventArgs e)
        {
            if (e.IsChecked == null) return;

            if (!e.IsChecked.Value) return;

            AkavacheDB.UserPreferences.UnitSystemId = 2;
            GetEntry();
        }

        private void GetEntry()
        {
            // This replaces any suffix set from formatString in the constructor.
            sfNumericValue.SuffixString = AkavacheDB.UserPreferences.UnitSystemId == 1 ? " kg" : " lbs";
        }
        private async void CaloriesInfo_OnTapped(object sender, EventArgs e)
        {
            await DisplayAlert(AppRes.Calories, AppRes.ProCaloriesCalc, AppRes.OK);
        }
    }
}
