/*
 * Builds styling for the popup library's prompt and action-sheet dialogs, sized by device idiom
 * and tinted with the preferred color. Each call creates a new settings object, so the current
 * preferred color is read every time.
 */
using Fitness.Shared.Helpers;
using ixvaTec.Helpers;
using PopupEssentials.Models;
using PopupEssentials.Settings;
using Xamarin.Forms;

namespace ixvaTec.ResDics
{
    public class PopupStyles
    {
        /// <summary>
        /// On non-phone idioms the prompt is 400 wide and centered, while phones get width 0 and
        /// default layout options. A null keyboard falls back to Keyboard.Default, so callers can
        /// omit it for plain text entry.
        /// </summary>
        public static PromptSettings GetPromptSettings(string placeholder, bool isPassword = false, Keyboard keyboard = null)
        {
            return new PromptSettings()
            {
                MainWidthRequest = Device.Idiom != TargetIdiom.Phone ? 400 : 0,
                MainHorizontalOptions = Device.Idiom == TargetIdiom.Phone ? default(LayoutOptions) : LayoutOptions.CenterAndExpand,
                EntryPlaceHolder = placeholder,
                EntryFocusedColor = Color.FromHex(Fitness.Shared.Helpers.Settings.PreferredColor),
                EntryIsPassword = isPassword,
                Keyboard = keyboard ?? Keyboard.Default,
                // Style Settings
                CancelButtonStyle = new ButtonStyle
                {
                    Height = AppSettings.GetButtonHeight(),
                    FontFamily = "FontRegular",
                    BackgroundColor = Color.LightGray,
                    TextColor = Color.Red
                },
                SaveButtonStyle = new ButtonStyle
                {
                    Height = AppSettings.GetButtonHeight(),
                    FontFamily = "FontRegular",
                    BackgroundColor = Color.Blue,
                    TextColor = Color.White
                }
            };
        }
        /// <summary>
        /// Uses the same idiom split as the prompt, so on a tablet the buttons are 400 wide inside
        /// a centered panel, while on a phone both width and panel placement keep their defaults.
        /// </summary>
        public static ActionSheetSettings GetActionSheetSettings()
        {
            return new ActionSheetSettings()
            {
                ButtonWidthRequest = Device.Idiom != TargetIdiom.Phone ? 400 : 0,
                ButtonBackgroundColor = Color.FromHex(Fitness.Shared.Helpers.Settings.PreferredColor),
                ButtonHorizontalOptions = LayoutOptions.Center,
                MainHorizontalOptions = Device.Idiom == TargetIdiom.Phone ? default(LayoutOptions) : LayoutOptions.CenterAndExpand
            };
        }
    }
}
