/*
 * Binds the Java interface com/tooltip/OnLongClickListener to C#, so a managed object can receive
 * a long-click callback carrying the Tooltip, dispatched through the registered invoker type.
 */
using Android.Runtime;
using Android.Widget;
using Com.Tooltip;

namespace Com.Tooltip
{
    // Metadata.xml XPath interface reference: path="/api/package[@name='com.tooltip']/interface[@name='OnLongClickListener']"
    [Register("com/tooltip/OnLongClickListener", "", "Com.Tooltip.IOnLongClickListenerInvoker")]
    public interface IOnLongClickListener : IJavaObject
    {
        /// <summary>
        /// The JNI signature takes one com.tooltip.Tooltip and returns Z, a Java boolean, which the
        /// C# bool return must match.
        /// </summary>
        [Register("onLongClick", "(Lcom/tooltip/Tooltip;)Z", "GetOnLongClick_Lcom_tooltip_Tooltip_Handler:Com.Tooltip.IOnLongClickListenerInvoker, XamarinToolTip")]
        bool OnLongClick(global::Com.Tooltip.Tooltip p0);
    }
}
