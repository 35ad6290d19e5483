// Stand-in for Syncfusion.SfRangeSlider.XForms: a plain Xamarin.Forms view (no drawing) with the properties the app sets; RangeChanging comes only from a user's drag, so never here.
using System;
using Xamarin.Forms;

namespace Syncfusion.SfRangeSlider.XForms
{
    public enum Orientation { Horizontal }
    public enum SnapsTo { StepValues }
    public enum TickPlacement { BottomRight }
    public enum ToolTipPlacement { BottomRight }
    public enum ValuePlacement { BottomRight }

    public class SfRangeSlider : View
    {
        /// <summary>
        /// Only RangeStart and RangeEnd get CLR properties here. The real slider has CLR properties
        /// for all these settings, which here can be read or set only through GetValue and
        /// SetValue.
        /// </summary>
        public static readonly BindableProperty MinimumProperty = Create("Minimum", 0d);
        public static readonly BindableProperty MaximumProperty = Create("Maximum", 100d);
        public static readonly BindableProperty RangeStartProperty = Create(nameof(RangeStart), 0d, BindingMode.TwoWay);
        public static readonly BindableProperty RangeEndProperty = Create(nameof(RangeEnd), 100d, BindingMode.TwoWay);
        public static readonly BindableProperty TickFrequencyProperty = Create("TickFrequency", 1d);
        public static readonly BindableProperty ToolTipPrecisionProperty = Create("ToolTipPrecision", 0);
        public static readonly BindableProperty ShowRangeProperty = Create("ShowRange", false);
        public static readonly BindableProperty ShowValueLabelProperty = Create("ShowValueLabel", false);
        public static readonly BindableProperty OrientationProperty = Create("Orientation", Orientation.Horizontal);
        public static readonly BindableProperty SnapsToProperty = Create("SnapsTo", SnapsTo.StepValues);
        public static readonly BindableProperty TickPlacementProperty = Create("TickPlacement", TickPlacement.BottomRight);
        public static readonly BindableProperty ToolTipPlacementProperty = Create("ToolTipPlacement", ToolTipPlacement.BottomRight);
        public static readonly BindableProperty ValuePlacementProperty = Create("ValuePlacement", ValuePlacement.BottomRight);
        public static readonly BindableProperty KnobColorProperty = Create("KnobColor", Color.Default);
        public static readonly BindableProperty LabelColorProperty = Create("LabelColor", Color.Default);
        public static readonly BindableProperty TrackColorProperty = Create("TrackColor", Color.Default);
        public static readonly BindableProperty TrackSelectionColorProperty = Create("TrackSelectionColor", Color.Default);

        public event EventHandler<RangeEventArgs> RangeChanging;

        public double RangeStart { get => (double)GetValue(RangeStartProperty); set => SetValue(RangeStartProperty, value); }
        public double RangeEnd { get => (double)GetValue(RangeEndProperty); set => SetValue(RangeEndProperty, value); }

        private static BindableProperty Create<T>(string name, T defaultValue, BindingMode mode = BindingMode.OneWay)
            => BindableProperty.Create(name, typeof(T), typeof(SfRangeSlider), defaultValue, mode);
    }

    public class RangeEventArgs : EventArgs
    {
        public float Start { get; internal set; }
        public float End { get; internal set; }
    }
}
