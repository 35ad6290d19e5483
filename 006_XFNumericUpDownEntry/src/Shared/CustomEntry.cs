/*
 * Keeps an entry's text a number within a range. Every text change is checked, and a rejected
 * change is replaced by the text that was there before. Parsing uses the culture from Settings and
 * removes FormatString first. A decimal part is allowed only when IsDouble is set, and then only
 * up to MaxDecimalDigits digits. The border, radius and padding properties are only stored as
 * bindable values; nothing in this file reads them.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace XFNumericUpDownEntry.Shared
{
    /// <summary>
    /// A numeric entry: text that is not a number within MinValue and MaxValue (whole when IsDouble
    /// is false, with at most MaxDecimalDigits decimals) is refused and the previous text kept.
    /// FormatString is the suffix shown after the number.
    /// </summary>
    public class CustomEntry : Entry
    {
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(CustomEntry), Color.Default);

        public static readonly BindableProperty BorderRadiusProperty =
            BindableProperty.Create(nameof(BorderRadius), typeof(float), typeof(CustomEntry), 0f);

        public static readonly BindableProperty BorderWidthProperty =
            BindableProperty.Create(nameof(BorderWidth), typeof(float), typeof(CustomEntry), 0f);

        public static readonly BindableProperty LeftPaddingProperty =
            BindableProperty.Create(nameof(LeftPadding), typeof(int), typeof(CustomEntry), 0);

        public static readonly BindableProperty RightPaddingProperty =
            BindableProperty.Create(nameof(RightPadding), typeof(int), typeof(CustomEntry), 0);

        public static readonly BindableProperty MinValueProperty =
            BindableProperty.Create(nameof(MinValue), typeof(double?), typeof(CustomEntry), null);

        public static readonly BindableProperty MaxValueProperty =
            BindableProperty.Create(nameof(MaxValue), typeof(double?), typeof(CustomEntry), null);

        public Color BorderColor { get { return (Color)GetValue(BorderColorProperty); } set { SetValue(BorderColorProperty, value); } }

        public float BorderRadius { get { return (float)GetValue(BorderRadiusProperty); } set { SetValue(BorderRadiusProperty, value); } }

        public float BorderWidth { get { return (float)GetValue(BorderWidthProperty); } set { SetValue(BorderWidthProperty, value); } }

        public int LeftPadding { get { return (int)GetValue(LeftPaddingProperty); } set { SetValue(LeftPaddingProperty, value); } }

        public int RightPadding { get { return (int)GetValue(RightPaddingProperty); } set { SetValue(RightPaddingProperty, value); } }

        public double? MinValue { get { return (double?)GetValue(MinValueProperty); } set { SetValue(MinValueProperty, value); } }

        public double? MaxValue { get { return (double?)GetValue(MaxValueProperty); } set { SetValue(MaxValueProperty, value); } }

        /// <summary>
        /// A plain property, not a bindable one: changing it does not recheck the current text,
        /// only the next change.
        /// </summary>
        public bool IsDouble { get; set; } = true;

        public int MaxDecimalDigits { get; set; } = 2;

        /// <summary>
        /// Every occurrence of this text is removed before parsing, so a suffix such as " kg" typed
        /// along with the number still passes.
        /// </summary>
        public string FormatString { get; set; }

        public CustomEntry()
        {
            TextChanged += (sender, e) =>
            {
                if (!IsValid(e.NewTextValue))
                {
                    // Reassigning Text raises TextChanged again, this time with the previous text,
                    // which goes through the same check.
                    Text = e.OldTextValue;
                }
            };
        }

        bool IsValid(string text)
        {
            if (!string.IsNullOrEmpty(FormatString))
            {
                text = text?.Replace(FormatString, "");
            }
            // Trimming after the suffix is removed lets a space between the number and the suffix
            // pass.
            text = text?.Trim();
            var culture = Settings.CurrentCultureInfo;
            // An empty field or a lone sign is a number still being typed.
            if (string.IsNullOrEmpty(text) || text == culture.NumberFormat.NegativeSign)
            {
                return true;
            }
            // Thousands separators are accepted, so with an en-US culture "1,234" parses to 1234;
            // without IsDouble, a decimal point makes TryParse fail.
            var styles = NumberStyles.AllowLeadingSign | NumberStyles.AllowThousands | (IsDouble ? NumberStyles.AllowDecimalPoint : NumberStyles.None);
            if (!double.TryParse(text, styles, culture, out double number))
            {
                return false;
            }
            var separator = text.IndexOf(culture.NumberFormat.NumberDecimalSeparator, StringComparison.Ordinal);
            // With "." as the separator and MaxDecimalDigits 2, "3.456" has the separator at index
            // 1, so 5 - 1 - 1 = 3 digits follow it and the text is refused; "3.45" gives 2 and
            // passes.
            if (separator >= 0 && text.Length - separator - culture.NumberFormat.NumberDecimalSeparator.Length > MaxDecimalDigits)
            {
                return false;
            }
            // A null bound leaves that side open; with MinValue 0 and MaxValue 10, "10" passes and
            // "10.5" fails.
            return (MinValue == null || number >= MinValue) && (MaxValue == null || number <= MaxValue);
        }
    }
}
