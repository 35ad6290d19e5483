// Stand-in for Syncfusion.Buttons.XForms: plain Xamarin.Forms views (no drawing); a radio button raises StateChanged and a segmented control SelectionChanged when their value changes.
using System;
using System.Collections;
using Syncfusion.XForms.Border;
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    public enum SegmentDisplayMode { Text }
    public enum SelectionIndicatorPosition { Fill }

    public class SfButton : SfBorder
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(SfButton), null);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(SfButton), Color.Default);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(SfButton), 14d);
        public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create(nameof(ImageSource), typeof(ImageSource), typeof(SfButton), null);
        public static readonly BindableProperty ShowIconProperty = BindableProperty.Create(nameof(ShowIcon), typeof(bool), typeof(SfButton), false);

        public event EventHandler Clicked;

        // Test hook: a tap on the button.
        public void SendClicked() => Clicked?.Invoke(this, EventArgs.Empty);

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public ImageSource ImageSource { get => (ImageSource)GetValue(ImageSourceProperty); set => SetValue(ImageSourceProperty, value); }
        public bool ShowIcon { get => (bool)GetValue(ShowIconProperty); set => SetValue(ShowIconProperty, value); }
    }

    public class SfRadioButton : SfButton
    {
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool?), typeof(SfRadioButton), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SfRadioButton)b).StateChanged?.Invoke(b, new StateChangedEventArgs { IsChecked = (bool?)n }));

        public event EventHandler<StateChangedEventArgs> StateChanged;

        public bool? IsChecked { get => (bool?)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
    }

    /// <summary>
    /// Checking one radio button here leaves the others unchanged, whereas Syncfusion's
    /// SfRadioGroup unchecks the rest so that only one stays checked.
    /// </summary>
    public class SfRadioGroup : StackLayout
    {
    }

    public class StateChangedEventArgs : EventArgs
    {
        public bool? IsChecked { get; internal set; }
    }

    public class SfSegmentedControl : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfSegmentedControl), null);
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(SfSegmentedControl), -1, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SfSegmentedControl)b).SelectionChanged?.Invoke(b, new SelectionChangedEventArgs { Index = (int)n }));
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(SfSegmentedControl), Color.Default);
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(SfSegmentedControl), Color.Default);
        public static readonly BindableProperty FontColorProperty = BindableProperty.Create(nameof(FontColor), typeof(Color), typeof(SfSegmentedControl), Color.Default);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(SfSegmentedControl), 14d);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(double), typeof(SfSegmentedControl), 0d);
        public static readonly BindableProperty DisplayModeProperty = BindableProperty.Create(nameof(DisplayMode), typeof(SegmentDisplayMode), typeof(SfSegmentedControl), SegmentDisplayMode.Text);
        public static readonly BindableProperty SegmentHeightProperty = BindableProperty.Create(nameof(SegmentHeight), typeof(double), typeof(SfSegmentedControl), 40d);
        public static readonly BindableProperty SegmentWidthProperty = BindableProperty.Create(nameof(SegmentWidth), typeof(double), typeof(SfSegmentedControl), 100d);
        public static readonly BindableProperty VisibleSegmentsCountProperty = BindableProperty.Create(nameof(VisibleSegmentsCount), typeof(int), typeof(SfSegmentedControl), 0);

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public Color FontColor { get => (Color)GetValue(FontColorProperty); set => SetValue(FontColorProperty, value); }
        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public double CornerRadius { get => (double)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public SegmentDisplayMode DisplayMode { get => (SegmentDisplayMode)GetValue(DisplayModeProperty); set => SetValue(DisplayModeProperty, value); }
        public double SegmentHeight { get => (double)GetValue(SegmentHeightProperty); set => SetValue(SegmentHeightProperty, value); }
        public double SegmentWidth { get => (double)GetValue(SegmentWidthProperty); set => SetValue(SegmentWidthProperty, value); }
        public int VisibleSegmentsCount { get => (int)GetValue(VisibleSegmentsCountProperty); set => SetValue(VisibleSegmentsCountProperty, value); }
        public Color SelectionTextColor { get; set; }
        public SelectionIndicatorSettings SelectionIndicatorSettings { get; set; }
    }

    public class SfSegmentItem
    {
        public string Text { get; set; }
        public string IconFont { get; set; }
        public string FontIconFontFamily { get; set; }
        public Color FontColor { get; set; }
        public Color BackgroundColor { get; set; }
    }

    public class SelectionIndicatorSettings
    {
        public SelectionIndicatorPosition Position { get; set; }
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        public int Index { get; internal set; }
    }
}
