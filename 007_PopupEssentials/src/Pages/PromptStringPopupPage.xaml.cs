/*
 * A popup page that asks the user for one line of text. The constructor sets the title and button
 * captions and applies the layout and input options from PromptSettings. It then copies each set
 * member of the optional style objects onto the save button, cancel button, title label and entry.
 * Typing enables the save button only while the text is not blank. Save with text raises
 * CallbackEvent and then closes the popup, while cancel just closes it. Both paths pop every popup
 * of this type without animation and clear Parent.
 */
using Rg.Plugins.Popup.Pages;
using System;
using System.Threading.Tasks;
using System.CodeDom.Compiler;
using PopupEssentials.Models;
using Syncfusion.XForms.TextInputLayout;
using PopupEssentials.Settings;
using Xamarin.Forms.Xaml;

namespace PopupEssentials.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PromptStringPopupPage : PopupPage
   
    {
        /// <summary>
        /// Raised only from Save_Clicked, carrying the non-blank entered text; cancelling raises
        /// nothing.
        /// </summary>
        public event EventHandler<string> CallbackEvent;

        public PromptStringPopupPage(string title, string cancelText, string okText, PromptSettings promptSettings)
        {

            InitializeComponent();
            // MainBackgroundColor must be a hex string that Color.FromHex can parse.
            MainLayout.BackgroundColor = Xamarin.Forms.Color.FromHex(promptSettings.MainBackgroundColor);
            // A width of zero or less leaves the layout's own sizing in place.
            if(promptSettings.MainWidthRequest > 0)
            {
                MainLayout.WidthRequest = promptSettings.MainWidthRequest;
            }
            MainLayout.HorizontalOptions = promptSettings.MainHorizontalOptions;
            LblTitle.Text = title;
            BtnCancel.Text = cancelText;
            BtnSave.Text = okText;
            EntryInput.Keyboard = promptSettings.Keyboard;
            EntryInput.IsPassword = promptSettings.EntryIsPassword;
            // The visibility toggle is tied to the same flag, so it appears only on password
            // entries.
            inputLayout.EnablePasswordVisibilityToggle = promptSettings.EntryIsPassword;
            inputLayout.Hint = promptSettings.EntryPlaceHolder;
            inputLayout.ContainerType = promptSettings.EntryContainerType;
            inputLayout.FocusedColor = promptSettings.EntryFocusedColor;
            // Each button gets its own style object, and a null style leaves that button exactly
            // as declared in XAML.
            this.GetButtonStyled(ref BtnSave,promptSettings.SaveButtonStyle);
            this.GetButtonStyled(ref BtnCancel, promptSettings.CancelButtonStyle);
            // The title and entry styles are applied after the settings above, so their
            // BackgroundColor, HeightRequest and similar values are the last ones set.
            this.GetTextStyles(promptSettings.TitleStyle);
            this.GetEditorStyles(promptSettings.EditorStyle);
        }

        /// <summary>
        /// Copies onto the title label only the style members that hold a value, and a null style
        /// does nothing. FontSize is an int widened to the label's double size. Height becomes
        /// HeightRequest, which is a layout request rather than a fixed height.
        /// </summary>
        private void GetTextStyles(LabelStyle titleStyle) 
        {

            if(titleStyle != null)
            {
                //If values test corresponding property
                if (titleStyle.FontAttributes.HasValue)
                    this.LblTitle.FontAttributes = titleStyle.FontAttributes.Value;
                //If values test corresponding property
                if(!string.IsNullOrWhiteSpace(titleStyle.FontFamily))
                    this.LblTitle.FontFamily = titleStyle.FontFamily;
                //If values test corresponding property
                if (titleStyle.BackgroundColor.HasValue)
                    this.LblTitle.BackgroundColor = titleStyle.BackgroundColor.Value;
                //If values test corresponding property
                if (titleStyle.TextColor.HasValue)
                    this.LblTitle.TextColor = titleStyle.TextColor.Value;
                //If values test corresponding property
                if (titleStyle.FontSize.HasValue)
                    this.LblTitle.FontSize = titleStyle.FontSize.Value;
                //If values test corresponding property
                if (titleStyle.HorizontalOptions.HasValue)
                    this.LblTitle.HorizontalOptions = titleStyle.HorizontalOptions.Value;
                //If values test corresponding property
                if (titleStyle.VerticalOptions.HasValue)
                    this.LblTitle.VerticalOptions = titleStyle.VerticalOptions.Value;
                //If values test corresponding property
                if (titleStyle.Height.HasValue)
                    this.LblTitle.HeightRequest = titleStyle.Height.Value;
            }
        }

        /// <summary>
        /// Same member-by-member copy as for the title, applied to the entry. A null editor style
        /// leaves the entry's XAML values untouched.
        /// </summary>
        private void GetEditorStyles(EditorStyle editorStyle)
        {
            if (editorStyle != null)
            {
                //If values test corresponding property
                if (editorStyle.FontAttributes.HasValue)
                    this.EntryInput.FontAttributes = editorStyle.FontAttributes.Value;
                //If values test corresponding property
                if (!string.IsNullOrWhiteSpace(editorStyle.FontFamily))
                    this.EntryInput.FontFamily = editorStyle.FontFamily;
                //If values test corresponding property
                if (editorStyle.BackgroundColor.HasValue)
                    this.EntryInput.BackgroundColor = editorStyle.BackgroundColor.Value;
                //If values test corresponding property
                if (editorStyle.TextColor.HasValue)
                    this.EntryInput.TextColor = editorStyle.TextColor.Value;
                //If values test corresponding property
                if (editorStyle.FontSize.HasValue)
                    this.EntryInput.FontSize = editorStyle.FontSize.Value;
                //If values test corresponding property
                if (editorStyle.HorizontalOptions.HasValue)
                    this.EntryInput.HorizontalOptions = editorStyle.HorizontalOptions.Value;
                //If values test corresponding property
                if (editorStyle.VerticalOptions.HasValue)
                    this.EntryInput.VerticalOptions = editorStyle.VerticalOptions.Value;
                //If values test corresponding property
                if (editorStyle.Height.HasValue)
                    this.EntryInput.HeightRequest = editorStyle.Height.Value;
               
            }

        }

        /// <summary>
        /// Copies the set members of buttonStyle onto the given button, leaving unset members as
        /// they were. The properties are independent, so the order of the checks does not change
        /// the result.
        /// </summary>
        private void GetButtonStyled(ref Xamarin.Forms.Button button,ButtonStyle buttonStyle)
        {
            if (buttonStyle != null)
            {
                //If values test corresponding property
                if (buttonStyle.BackgroundColor.HasValue)
                    button.BackgroundColor = buttonStyle.BackgroundColor.Value;
                //If values test corresponding property
                if(!string.IsNullOrWhiteSpace(buttonStyle.FontFamily))
                button.FontFamily = buttonStyle.FontFamily;
                //If values test corresponding property
                if (buttonStyle.FontAttributes.HasValue)
                    button.FontAttributes = buttonStyle.FontAttributes.Value;
                //If values test corresponding property
                if (buttonStyle.TextColor.HasValue)
                    button.TextColor = buttonStyle.TextColor.Value;
                //If values test corresponding property
                if (buttonStyle.FontSize.HasValue)
                    button.FontSize = buttonStyle.FontSize.Value;
                //If values test corresponding property
                if (buttonStyle.HorizontalOptions.HasValue)
                    button.HorizontalOptions = buttonStyle.HorizontalOptions.Value;
                //If values test corresponding property
                if (buttonStyle.VerticalOptions.HasValue)
                    button.VerticalOptions = buttonStyle.VerticalOptions.Value;
                //If values test corresponding property
                if (buttonStyle.Height.HasValue)
                    button.HeightRequest = buttonStyle.Height.Value;
            }
         
        }

        /// <summary>
        /// Text that is blank or only whitespace shows the input layout's error state and keeps the
        /// popup open. This guard holds even if the save button happens to be enabled with empty
        /// text. Otherwise the handlers run before the popup is removed.
        /// </summary>
        private async void Save_Clicked(object sender, EventArgs e)

        {
            string value = EntryInput.Text;
            if (string.IsNullOrWhiteSpace(value))
            {
                inputLayout.HasError = true;
            }
            else
            {
               // Do something with the value after validation passes.
                CallbackEvent?.Invoke(this, value);
                // Closing waits until subscribers have received the value.
                await PopPopUp();
            }
        }

        #region Overrided Methods

        

        /// <summary>
        /// Clears Parent after the base call, so the page is detached even when it is dismissed
        /// some other way than its own buttons.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            /// workaround for double content issue
            this.Parent = null;
        }

        #endregion

        #region Events

        /// <summary>
        /// Cancel closes the popup without validating the text and without raising CallbackEvent.
        /// </summary>
        private async void Close_Clicked(object sender, EventArgs e)
        {
            await PopPopUp();
        }

        /// <summary>
        /// Shared closing step for save and cancel. It awaits the removal of popups through
        /// PromptDialogs, typed on this page, before detaching the page.
        /// </summary>
        private async Task PopPopUp()
        {
            /// PopAllPopupAsync for clearing nested popup
            await PromptDialogs.PopAllPopupAsync<PromptStringPopupPage>(this.Navigation,animate:false);
            /// workaround for double content issue
            this.Parent = null;
        }
        #endregion

        /// <summary>
        /// Flips IsEnabled only when it disagrees with the current text. For example, a disabled
        /// button with text "a" becomes enabled, and an enabled button with text "  " becomes
        /// disabled. Any other combination is left as it is. The handler reads EntryInput.Text
        /// rather than the event arguments.
        /// </summary>
        private void EntryInput_TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            if(this.BtnSave.IsEnabled == false && !string.IsNullOrWhiteSpace(this.EntryInput.Text))
            {
                this.BtnSave.IsEnabled = true;
            }else if(this.BtnSave.IsEnabled == true && string.IsNullOrWhiteSpace(this.EntryInput.Text))
            {
                this.BtnSave.IsEnabled = false;
            }
        }
    }
}
