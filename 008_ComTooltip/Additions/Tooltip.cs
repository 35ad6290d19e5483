// Stand-in for the tooltip library's Java class com.tooltip.Tooltip, the type the listeners receive (nothing else of the library is used).
namespace Com.Tooltip
{
    public class Tooltip : Java.Lang.Object { }
}
