// Stand-in for Xamarin.Forms.PancakeView: a plain ContentView with the border, corner and gradient properties the app's XAML sets (no drawing).
using System.Collections.Generic;

namespace Xamarin.Forms.PancakeView
{
    public class PancakeView : ContentView
    {
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(PancakeView), Color.Default);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(CornerRadius), typeof(PancakeView), default(CornerRadius));
        public static readonly BindableProperty BackgroundGradientStopsProperty = BindableProperty.Create(nameof(BackgroundGradientStops), typeof(GradientStopCollection), typeof(PancakeView));
        public static readonly BindableProperty BackgroundGradientStartPointProperty = BindableProperty.Create(nameof(BackgroundGradientStartPoint), typeof(Point), typeof(PancakeView), default(Point));
        public static readonly BindableProperty BackgroundGradientEndPointProperty = BindableProperty.Create(nameof(BackgroundGradientEndPoint), typeof(Point), typeof(PancakeView), default(Point));

        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public CornerRadius CornerRadius { get => (CornerRadius)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public GradientStopCollection BackgroundGradientStops { get => (GradientStopCollection)GetValue(BackgroundGradientStopsProperty); set => SetValue(BackgroundGradientStopsProperty, value); }
        public Point BackgroundGradientStartPoint { get => (Point)GetValue(BackgroundGradientStartPointProperty); set => SetValue(BackgroundGradientStartPointProperty, value); }
        public Point BackgroundGradientEndPoint { get => (Point)GetValue(BackgroundGradientEndPointProperty); set => SetValue(BackgroundGradientEndPointProperty, value); }
    }

    public class GradientStop : BindableObject
    {
        public Color Color { get; set; }
        public float Offset { get; set; }
    }

    public class GradientStopCollection : List<GradientStop> { }
}
