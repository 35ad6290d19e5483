/*
 * Holds optional style overrides in which every member starts null. The popup page copies only the
 * members that hold a value onto its controls, so unset members keep the values declared in XAML.
 */
using Xamarin.Forms;

namespace PopupEssentials.Models
{
    public class BaseStyle
    {
        private int? _fontSize;
        private LayoutOptions? _horizontalOptions;
        private LayoutOptions? _verticalOptions;
        private FontAttributes? _fontAttributes;

        public Color? BackgroundColor { get; set; }
        public Color? TextColor { get; set; }
        // Returns the value if it's been set or null.
        public int? FontSize { get => this._fontSize; set => this._fontSize = value; }
        public LayoutOptions? HorizontalOptions { get => this._horizontalOptions; set => this._horizontalOptions = value; }
        public LayoutOptions? VerticalOptions { get => this._verticalOptions; set => this._verticalOptions = value; }
        public int? Height { get; set; }
        /// <summary>
        /// FontFamily is a string, so the page treats null or whitespace as unset instead of
        /// checking HasValue.
        /// </summary>
        public string FontFamily { get; set; }
        public FontAttributes? FontAttributes { get => this._fontAttributes; set => this._fontAttributes = value; }
    }


}
