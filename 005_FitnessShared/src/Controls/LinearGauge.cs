/*
 * A gauge whose content is a single label showing IndicatorValue with its unit, in the indicator's
 * colour and font size. Every setting is a bindable property. Only IndicatorValue,
 * IndicatorValueUnit, IndicatorColor and IndicatorFontSize re-run the static Redraw, which
 * rewrites that label from the current values. The others hold scale, tick and indicator settings
 * without triggering a redraw.
 */
using Xamarin.Forms;

namespace Fitness.Shared.Controls
{
    /// <summary>
    /// A linear scale from MinimumValue to MaximumValue with an indicator at IndicatorValue; the
    /// indicator's text shows the value with its unit.
    /// </summary>
    public class LinearGauge : ContentView
    {
        /// <summary>
        /// Used by IndicatorDirection, which defaults to Right.
        /// </summary>
        public enum Directions { Left, Right }
        /// <summary>
        /// Triangle is the only shape and the default for IndicatorShape.
        /// </summary>
        public enum Shapes { Triangle }
        /// <summary>
        /// Used by IndicatorType, which defaults to Pointer.
        /// </summary>
        public enum IndicatorTypes { Pointer, LineAndText }

        /// <summary>
        /// Two-way by default, so a binding without a mode receives values set on the gauge. Each
        /// change redraws the label.
        /// </summary>
        public static readonly BindableProperty IndicatorValueProperty = BindableProperty.Create(nameof(IndicatorValue), typeof(double), typeof(LinearGauge), 0d, BindingMode.TwoWay,
            propertyChanged: Redraw);
        /// <summary>
        /// Defaults to null. Redraw trims the trailing space that a null or empty unit leaves.
        /// </summary>
        public static readonly BindableProperty IndicatorValueUnitProperty = BindableProperty.Create(nameof(IndicatorValueUnit), typeof(string), typeof(LinearGauge), null, propertyChanged: Redraw);
        /// <summary>
        /// Color.Default is handed to the label, which then keeps the platform's text colour.
        /// </summary>
        public static readonly BindableProperty IndicatorColorProperty = BindableProperty.Create(nameof(IndicatorColor), typeof(Color), typeof(LinearGauge), Color.Default, propertyChanged: Redraw);
        /// <summary>
        /// Changing the direction does not redraw.
        /// </summary>
        public static readonly BindableProperty IndicatorDirectionProperty = BindableProperty.Create(nameof(IndicatorDirection), typeof(Directions), typeof(LinearGauge), Directions.Right);
        /// <summary>
        /// The -1 default is passed as is to the label's FontSize.
        /// </summary>
        public static readonly BindableProperty IndicatorFontSizeProperty = BindableProperty.Create(nameof(IndicatorFontSize), typeof(double), typeof(LinearGauge), -1d, propertyChanged: Redraw);
        public static readonly BindableProperty IndicatorShapeProperty = BindableProperty.Create(nameof(IndicatorShape), typeof(Shapes), typeof(LinearGauge), Shapes.Triangle);
        /// <summary>
        /// Defaults to 0; changing it does not redraw.
        /// </summary>
        public static readonly BindableProperty IndicatorSizeProperty = BindableProperty.Create(nameof(IndicatorSize), typeof(double), typeof(LinearGauge), 0d);
        public static readonly BindableProperty IndicatorTypeProperty = BindableProperty.Create(nameof(IndicatorType), typeof(IndicatorTypes), typeof(LinearGauge), IndicatorTypes.Pointer);
        /// <summary>
        /// This and MajorTickFontSize hold tick settings without redrawing.
        /// </summary>
        public static readonly BindableProperty MajorTickColorProperty = BindableProperty.Create(nameof(MajorTickColor), typeof(Color), typeof(LinearGauge), Color.Default);
        public static readonly BindableProperty MajorTickFontSizeProperty = BindableProperty.Create(nameof(MajorTickFontSize), typeof(double), typeof(LinearGauge), -1d);
        /// <summary>
        /// The default range is 0 to 100. IndicatorValue is shown as given, whether or not it lies
        /// inside MinimumValue to MaximumValue.
        /// </summary>
        public static readonly BindableProperty MaximumValueProperty = BindableProperty.Create(nameof(MaximumValue), typeof(double), typeof(LinearGauge), 100d);
        public static readonly BindableProperty MinimumValueProperty = BindableProperty.Create(nameof(MinimumValue), typeof(double), typeof(LinearGauge), 0d);
        /// <summary>
        /// Defaults to 0 minor ticks; changing it does not redraw.
        /// </summary>
        public static readonly BindableProperty MinorTicksProperty = BindableProperty.Create(nameof(MinorTicks), typeof(int), typeof(LinearGauge), 0);
        /// <summary>
        /// Reuses StackOrientation, Horizontal by default, without redrawing.
        /// </summary>
        public static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation), typeof(StackOrientation), typeof(LinearGauge), StackOrientation.Horizontal);
        /// <summary>
        /// Defaults to 10; changing it does not redraw.
        /// </summary>
        public static readonly BindableProperty StepProperty = BindableProperty.Create(nameof(Step), typeof(double), typeof(LinearGauge), 10d);

        /// <summary>
        /// The same label stays the Content for the gauge's life. Redraw only changes its text,
        /// colour and size.
        /// </summary>
        readonly Label indicatorText = new Label();

        public LinearGauge()
        {
            Content = indicatorText;
            // Property-changed callbacks don't fire for defaults, so this call is what first shows
            // "0" in the default colour and size.
            Redraw(this, null, null);
        }

        /// <summary>
        /// Each wrapper reads and writes its bindable property, so XAML, bindings and code share
        /// one stored value.
        /// </summary>
        public double IndicatorValue { get => (double)GetValue(IndicatorValueProperty); set => SetValue(IndicatorValueProperty, value); }
        public string IndicatorValueUnit { get => (string)GetValue(IndicatorValueUnitProperty); set => SetValue(IndicatorValueUnitProperty, value); }
        public Color IndicatorColor { get => (Color)GetValue(IndicatorColorProperty); set => SetValue(IndicatorColorProperty, value); }
        public Directions IndicatorDirection { get => (Directions)GetValue(IndicatorDirectionProperty); set => SetValue(IndicatorDirectionProperty, value); }
        public double IndicatorFontSize { get => (double)GetValue(IndicatorFontSizeProperty); set => SetValue(IndicatorFontSizeProperty, value); }
        public Shapes IndicatorShape { get => (Shapes)GetValue(IndicatorShapeProperty); set => SetValue(IndicatorShapeProperty, value); }
        public double IndicatorSize { get => (double)GetValue(IndicatorSizeProperty); set => SetValue(IndicatorSizeProperty, value); }
        public IndicatorTypes IndicatorType { get => (IndicatorTypes)GetValue(IndicatorTypeProperty); set => SetValue(IndicatorTypeProperty, value); }
        public Color MajorTickColor { get => (Color)GetValue(MajorTickColorProperty); set => SetValue(MajorTickColorProperty, value); }
        public double MajorTickFontSize { get => (double)GetValue(MajorTickFontSizeProperty); set => SetValue(MajorTickFontSizeProperty, value); }
        public double MaximumValue { get => (double)GetValue(MaximumValueProperty); set => SetValue(MaximumValueProperty, value); }
        public double MinimumValue { get => (double)GetValue(MinimumValueProperty); set => SetValue(MinimumValueProperty, value); }
        public int MinorTicks { get => (int)GetValue(MinorTicksProperty); set => SetValue(MinorTicksProperty, value); }
        public StackOrientation Orientation { get => (StackOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public double Step { get => (double)GetValue(StepProperty); set => SetValue(StepProperty, value); }

        /// <summary>
        /// Matches the propertyChanged delegate, so all four redrawing properties share it. It
        /// reads the gauge's current values, not the changed one.
        /// </summary>
        static void Redraw(BindableObject bindable, object oldValue, object newValue)
        {
            var gauge = (LinearGauge)bindable;
            // 72.46 with unit "kg" gives "72.5 kg"; with a null unit, "72.5 " trims to "72.5".
            // Interpolation uses the current culture, so the decimal separator follows it.
            gauge.indicatorText.Text = $"{gauge.IndicatorValue:0.#} {gauge.IndicatorValueUnit}".TrimEnd();
            gauge.indicatorText.TextColor = gauge.IndicatorColor;
            // The -1 default reaches the label unchanged, like the colour above.
            gauge.indicatorText.FontSize = gauge.IndicatorFontSize;
        }
    }
}
