/*
 * The label shows Value and its suffix as two spans. Every change to Value, Suffix or
 * SuffixFontSize rebuilds the whole FormattedString through the static Redraw. MinValue and
 * MaxValue are stored without affecting the text.
 */
using Xamarin.Forms;

namespace Fitness.Shared.Controls
{
    /// <summary>
    /// A label showing a value with its suffix in a smaller font; MinValue and MaxValue bound the
    /// values it is given.
    /// </summary>
    public class EditableLabel : Label
    {
        /// <summary>
        /// Two-way by default, so a binding without a mode also writes changes back.
        /// </summary>
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(double), typeof(EditableLabel), 0d, BindingMode.TwoWay,
            propertyChanged: Redraw);
        /// <summary>
        /// Default 0; changing this or MaxValue does not redraw.
        /// </summary>
        public static readonly BindableProperty MinValueProperty = BindableProperty.Create(nameof(MinValue), typeof(double), typeof(EditableLabel), 0d);
        public static readonly BindableProperty MaxValueProperty = BindableProperty.Create(nameof(MaxValue), typeof(double), typeof(EditableLabel), 0d);
        public static readonly BindableProperty SuffixProperty = BindableProperty.Create(nameof(Suffix), typeof(string), typeof(EditableLabel), null, propertyChanged: Redraw);
        /// <summary>
        /// The -1 default goes straight to the suffix span's FontSize.
        /// </summary>
        public static readonly BindableProperty SuffixFontSizeProperty = BindableProperty.Create(nameof(SuffixFontSize), typeof(double), typeof(EditableLabel), -1d, propertyChanged: Redraw);

        public EditableLabel()
        {
            // Callbacks don't fire for default values, so without this the label would start
            // blank; here it shows "0" and " ".
            Redraw(this, null, null);
        }

        public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public double MinValue { get => (double)GetValue(MinValueProperty); set => SetValue(MinValueProperty, value); }
        public double MaxValue { get => (double)GetValue(MaxValueProperty); set => SetValue(MaxValueProperty, value); }
        public string Suffix { get => (string)GetValue(SuffixProperty); set => SetValue(SuffixProperty, value); }
        public double SuffixFontSize { get => (double)GetValue(SuffixFontSizeProperty); set => SetValue(SuffixFontSizeProperty, value); }

        /// <summary>
        /// It ignores the old and new values and rebuilds from the current properties.
        /// </summary>
        static void Redraw(BindableObject bindable, object oldValue, object newValue)
        {
            var label = (EditableLabel)bindable;
            // Value 12.34 with Suffix "kg" gives "12.3" and " kg". A null Suffix leaves a lone
            // space.
            label.FormattedText = new FormattedString
            {
                Spans =
                {
                    new Span { Text = label.Value.ToString("0.#") },
                    new Span { Text = " " + label.Suffix, FontSize = label.SuffixFontSize }
                }
            };
        }
    }
}
