/*
 * Holds appearance settings for the action sheet. Most values have defaults, and the icon size is
 * chosen from the device idiom when the object is created.
 */
using Xamarin.Forms;

namespace PopupEssentials.Settings
{
    public class ActionSheetSettings
    {
        public Color BorderColor { get; set; } = Color.Silver;

        /// <summary>
        /// Left at 0 unless the caller sets it.
        /// </summary>
        public int ButtonWidthRequest { get; set; }

        public int ButtonHeightRequest { get; set; }

        public int Spacing { get; set; } = 3;

        /// <summary>
        /// Phone gives 32, Tablet 48, and any other idiom 64; on a tablet, for example, icons are
        /// 48 by 48.
        /// </summary>
        public int IconWidth { get; set; } = Device.Idiom == TargetIdiom.Phone ? 32 : Device.Idiom == TargetIdiom.Tablet ? 48 : 64;

        public int IconHeight { get; set; } = Device.Idiom == TargetIdiom.Phone ? 32 : Device.Idiom == TargetIdiom.Tablet ? 48 : 64;

        public bool ShowIcon { get; set; } = true;

        public bool HasShadow { get; set; } = true;

        /// <summary>
        /// Resolved per platform when the settings object is constructed, from the Small named size
        /// for Label.
        /// </summary>
        public double FontSize { get; set; } = Device.GetNamedSize(NamedSize.Small, typeof(Label));

        /// <summary>
        /// Two-value Thickness: 5 left and right, 10 top and bottom.
        /// </summary>
        public Thickness MainMargin { get; set; } = new Thickness(5, 10);

        public Thickness Padding { get; set; } = new Thickness(5);

        /// <summary>
        /// 10 left and right, 0 top and bottom.
        /// </summary>
        public Thickness ButtonMargin { get; set; } = new Thickness(10, 0);

        public float CornerRadius { get; set; } = 5;

        public Color TextColor { get; set; } = Color.White;

        /// <summary>
        /// Four-digit hex is ARGB shorthand, giving a half-transparent white.
        /// </summary>
        public Color MainBackgroundColor { get; set; } = Color.FromHex("#8FFF");

        public Color ButtonBackgroundColor { get; set; } = Color.Silver;

        public LayoutOptions MainVerticalOptions { get; set; } = LayoutOptions.CenterAndExpand;

        public LayoutOptions MainHorizontalOptions { get; set; } = LayoutOptions.FillAndExpand;

        public LayoutOptions ButtonHorizontalOptions { get; set; } = LayoutOptions.FillAndExpand;

        public LayoutOptions ButtonVerticalOptions { get; set; } = LayoutOptions.Fill;

        public LayoutOptions IconVerticalOptions { get; set; } = LayoutOptions.CenterAndExpand;

        public LayoutOptions IconHorizontalOptions { get; set; } = LayoutOptions.StartAndExpand;

        public LayoutOptions TextVerticalOptions { get; set; } = LayoutOptions.CenterAndExpand;

        public LayoutOptions TextHorizontalOptions { get; set; } = LayoutOptions.CenterAndExpand;
    }
}
