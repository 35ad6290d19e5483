// Stand-in for Plugin.myToolTip: the tooltip attached properties the app's XAML sets on views (held only; no tooltip is shown).
using Plugin.myToolTip.Core;
using Xamarin.Forms;

namespace Plugin.myToolTip.Core
{
    public enum TooltipPosition { Top, Bottom, Left, Right }
}

namespace Plugin.myToolTip
{
    public static class ToolTipEffect
    {
        public static readonly BindableProperty TextProperty = BindableProperty.CreateAttached("Text", typeof(string), typeof(ToolTipEffect), null);
        public static readonly BindableProperty PositionProperty = BindableProperty.CreateAttached("Position", typeof(TooltipPosition), typeof(ToolTipEffect), TooltipPosition.Top);
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.CreateAttached("BackgroundColor", typeof(Color), typeof(ToolTipEffect), Color.Default);
        public static readonly BindableProperty TextColorProperty = BindableProperty.CreateAttached("TextColor", typeof(Color), typeof(ToolTipEffect), Color.Default);
        public static readonly BindableProperty TextSizeProperty = BindableProperty.CreateAttached("TextSize", typeof(double), typeof(ToolTipEffect), 0d);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.CreateAttached("CornerRadius", typeof(double), typeof(ToolTipEffect), 0d);
        public static readonly BindableProperty PaddingProperty = BindableProperty.CreateAttached("Padding", typeof(Thickness), typeof(ToolTipEffect), default(Thickness));
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.CreateAttached("IsVisible", typeof(bool), typeof(ToolTipEffect), false);

        public static string GetText(BindableObject view) => (string)view.GetValue(TextProperty);
        public static void SetText(BindableObject view, string value) => view.SetValue(TextProperty, value);
        public static TooltipPosition GetPosition(BindableObject view) => (TooltipPosition)view.GetValue(PositionProperty);
        public static void SetPosition(BindableObject view, TooltipPosition value) => view.SetValue(PositionProperty, value);
        public static Color GetBackgroundColor(BindableObject view) => (Color)view.GetValue(BackgroundColorProperty);
        public static void SetBackgroundColor(BindableObject view, Color value) => view.SetValue(BackgroundColorProperty, value);
        public static Color GetTextColor(BindableObject view) => (Color)view.GetValue(TextColorProperty);
        public static void SetTextColor(BindableObject view, Color value) => view.SetValue(TextColorProperty, value);
        public static double GetTextSize(BindableObject view) => (double)view.GetValue(TextSizeProperty);
        public static void SetTextSize(BindableObject view, double value) => view.SetValue(TextSizeProperty, value);
        public static double GetCornerRadius(BindableObject view) => (double)view.GetValue(CornerRadiusProperty);
        public static void SetCornerRadius(BindableObject view, double value) => view.SetValue(CornerRadiusProperty, value);
        public static Thickness GetPadding(BindableObject view) => (Thickness)view.GetValue(PaddingProperty);
        public static void SetPadding(BindableObject view, Thickness value) => view.SetValue(PaddingProperty, value);
        public static bool GetIsVisible(BindableObject view) => (bool)view.GetValue(IsVisibleProperty);
        public static void SetIsVisible(BindableObject view, bool value) => view.SetValue(IsVisibleProperty, value);
    }
}
