// Stand-in for Syncfusion.SfChart.XForms: a plain Xamarin.Forms view (no drawing) with the parts the app's XAML sets and the data types its page models fill.
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    public class SfChart : View
    {
        public ChartTitle Title { get; set; }
        public ChartLegend Legend { get; set; }
        public ChartAxis PrimaryAxis { get; set; }
        public ChartAxis SecondaryAxis { get; set; }
        public ObservableCollection<ChartSeries> Series { get; } = new ObservableCollection<ChartSeries>();
        public ObservableCollection<ChartBehavior> ChartBehaviors { get; } = new ObservableCollection<ChartBehavior>();
        /// <summary>
        /// Never raised in this stub; in Syncfusion's chart a user's tap on a data point raises it
        /// when the series enables data point selection.
        /// </summary>
        public event EventHandler<ChartSelectionEventArgs> SelectionChanged;
    }

    public class ChartSelectionEventArgs : EventArgs
    {
        public int SelectedDataPointIndex { get; set; }
        public ChartSeries SelectedSeries { get; set; }
    }

    public class ChartDataPoint
    {
        public ChartDataPoint(object xValue, double yValue) { XValue = xValue; YValue = yValue; }
        public object XValue { get; set; }
        public double YValue { get; set; }
    }

    public class ChartTitle : BindableObject
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(ChartTitle), null);
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
    }

    public class ChartAxisTitle : ChartTitle { }

    public enum LegendPlacement { Left, Right }
    public enum ChartOrientation { Vertical }
    public enum ChartLegendOverflowMode { Scroll }

    public class ChartLegend : BindableObject
    {
        public static readonly BindableProperty DockPositionProperty = BindableProperty.Create(nameof(DockPosition), typeof(LegendPlacement), typeof(ChartLegend), default(LegendPlacement));
        public LegendPlacement DockPosition { get => (LegendPlacement)GetValue(DockPositionProperty); set => SetValue(DockPositionProperty, value); }
        public ChartOrientation Orientation { get; set; }
        public ChartLegendOverflowMode OverflowMode { get; set; }
        public ChartLegendLabelStyle LabelStyle { get; set; }
    }

    public class ChartLegendLabelStyle : BindableObject
    {
        public FontAttributes FontAttributes { get; set; }
        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize { get; set; }
        public Thickness Margin { get; set; }
        public Color TextColor { get; set; }
    }

    public abstract class ChartAxis : BindableObject
    {
        public ChartAxisTitle Title { get; set; }
    }

    public enum ChartAutoScrollingMode { End }

    public class DateTimeCategoryAxis : ChartAxis
    {
        public double AutoScrollingDelta { get; set; }
        public ChartAutoScrollingMode AutoScrollingMode { get; set; }
    }

    public class NumericalAxis : ChartAxis
    {
        public static readonly BindableProperty IntervalProperty = BindableProperty.Create(nameof(Interval), typeof(double?), typeof(NumericalAxis), null);
        public static readonly BindableProperty MaximumProperty = BindableProperty.Create(nameof(Maximum), typeof(double?), typeof(NumericalAxis), null);
        public double? Interval { get => (double?)GetValue(IntervalProperty); set => SetValue(IntervalProperty, value); }
        public double? Maximum { get => (double?)GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }
        public double? Minimum { get; set; }
    }

    public abstract class ChartSeries : BindableObject
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(object), typeof(ChartSeries), null);
        public static readonly BindableProperty EnableDataPointSelectionProperty = BindableProperty.Create(nameof(EnableDataPointSelection), typeof(bool), typeof(ChartSeries), false);
        public object ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public bool EnableDataPointSelection { get => (bool)GetValue(EnableDataPointSelectionProperty); set => SetValue(EnableDataPointSelectionProperty, value); }
        public string XBindingPath { get; set; }
        public string YBindingPath { get; set; }
        public bool EnableAnimation { get; set; }
        public double AnimationDuration { get; set; }
        public Color SelectedDataPointColor { get; set; }
        public bool EnableTooltip { get; set; }
        public DataTemplate TooltipTemplate { get; set; }
        public ChartDataMarker DataMarker { get; set; }
    }

    public class LineSeries : ChartSeries { }

    public enum ConnectorLineType { StraightLine }
    public enum CircularSeriesDataMarkerPosition { OutsideExtended }

    public class PieSeries : ChartSeries
    {
        public double CircularCoefficient { get; set; }
        public ConnectorLineType ConnectorLineType { get; set; }
        public CircularSeriesDataMarkerPosition DataMarkerPosition { get; set; }
        public bool EnableSmartLabels { get; set; }
        public double StartAngle { get; set; }
        public double EndAngle { get; set; }
        public bool ExplodeAll { get; set; }
    }

    public enum LabelContent { Percentage }

    public class ChartDataMarker : BindableObject
    {
        public LabelContent LabelContent { get; set; }
        public bool ShowLabel { get; set; }
    }

    public abstract class ChartBehavior : BindableObject { }

    public class ChartTooltipBehavior : ChartBehavior
    {
        public int Duration { get; set; }
        public FontAttributes FontAttributes { get; set; }
        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize { get; set; }
        public Color TextColor { get; set; }
    }

    public enum ZoomMode { X }

    public class ChartZoomPanBehavior : ChartBehavior
    {
        public bool EnableSelectionZooming { get; set; }
        public ZoomMode ZoomMode { get; set; }
    }
}
