/*
 * Holds settings for the prompt popup: layout, entry behavior, and per-element styles. The main
 * background is stored as a hex string rather than a Color.
 */
using PopupEssentials.Models;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms;

namespace PopupEssentials.Settings
{
    public class PromptSettings
    {
        /// <summary>
        /// Kept as a hex string, unlike the Color-typed properties below.
        /// </summary>
        public string MainBackgroundColor { get; set; } = "#FFFFFF";

        /// <summary>
        /// Width and height stay 0 unless set.
        /// </summary>
        public int MainWidthRequest { get; set; }

        public int MainHeightRequest { get; set; }

        public int MainSpacing { get; set; } = 3;

        public string EntryPlaceHolder { get; set; }

        public bool EntryIsPassword { get; set; }

        public ContainerType EntryContainerType { get; set; }

        public Thickness MainMargin { get; set; } = new Thickness(5);

        /// <summary>
        /// The style properties are null unless the caller assigns them.
        /// </summary>
        public ButtonStyle SaveButtonStyle { get; set; }

        public ButtonStyle CancelButtonStyle { get; set; }

        public LabelStyle TitleStyle { get; set; }

        public EditorStyle EditorStyle { get; set; }

        /// <summary>
        /// Same half-transparent white as the action sheet background.
        /// </summary>
        public Color EntryFocusedColor { get; set; } = Color.FromHex("#8FFF");

        public Keyboard Keyboard { get; set; } = Keyboard.Default;

        public LayoutOptions MainVerticalOptions { get; set; } = LayoutOptions.CenterAndExpand;

        public LayoutOptions MainHorizontalOptions { get; set; } = LayoutOptions.FillAndExpand;
    }
}
