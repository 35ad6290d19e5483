// Stand-in for Syncfusion.SfRating.XForms: a plain Xamarin.Forms view (no drawing) holding the value and settings the app's XAML, styles and code set.
using Xamarin.Forms;

namespace Syncfusion.SfRating.XForms
{
    public enum Precision { Standard, Exact }
    public enum TooltipPlacement { TopLeft, BottomRight }

    public class SfRating : View
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(double), typeof(SfRating), 0d, BindingMode.TwoWay);
        public static readonly BindableProperty ItemCountProperty = BindableProperty.Create(nameof(ItemCount), typeof(int), typeof(SfRating), 5);
        public static readonly BindableProperty ItemSizeProperty = BindableProperty.Create(nameof(ItemSize), typeof(double), typeof(SfRating), 50d);
        public static readonly BindableProperty ReadOnlyProperty = BindableProperty.Create(nameof(ReadOnly), typeof(bool), typeof(SfRating), false);
        public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public int ItemCount { get => (int)GetValue(ItemCountProperty); set => SetValue(ItemCountProperty, value); }
        public double ItemSize { get => (double)GetValue(ItemSizeProperty); set => SetValue(ItemSizeProperty, value); }
        public bool ReadOnly { get => (bool)GetValue(ReadOnlyProperty); set => SetValue(ReadOnlyProperty, value); }
        /// <summary>
        /// These four are plain properties here, not bindable ones as in the real control, so
        /// bindings and style setters cannot target them.
        /// </summary>
        public Precision Precision { get; set; }
        public TooltipPlacement TooltipPlacement { get; set; }
        public int TooltipPrecision { get; set; }
        public SfRatingSettings RatingSettings { get; set; }
    }

    // A VisualElement so that the app's Style (with DynamicResource setters) applies to it.
    public class SfRatingSettings : View
    {
        public static readonly BindableProperty RatedFillProperty = BindableProperty.Create(nameof(RatedFill), typeof(Color), typeof(SfRatingSettings), Color.Default);
        public static readonly BindableProperty RatedStrokeProperty = BindableProperty.Create(nameof(RatedStroke), typeof(Color), typeof(SfRatingSettings), Color.Default);
        public static readonly BindableProperty UnRatedFillProperty = BindableProperty.Create(nameof(UnRatedFill), typeof(Color), typeof(SfRatingSettings), Color.Default);
        public static readonly BindableProperty UnRatedStrokeProperty = BindableProperty.Create(nameof(UnRatedStroke), typeof(Color), typeof(SfRatingSettings), Color.Default);
        public Color RatedFill { get => (Color)GetValue(RatedFillProperty); set => SetValue(RatedFillProperty, value); }
        public Color RatedStroke { get => (Color)GetValue(RatedStrokeProperty); set => SetValue(RatedStrokeProperty, value); }
        public Color UnRatedFill { get => (Color)GetValue(UnRatedFillProperty); set => SetValue(UnRatedFillProperty, value); }
        public Color UnRatedStroke { get => (Color)GetValue(UnRatedStrokeProperty); set => SetValue(UnRatedStrokeProperty, value); }
    }
}
