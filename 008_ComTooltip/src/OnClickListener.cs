using Android.Runtime;
using Android.Widget;
using Com.Tooltip;

namespace Com.Tooltip
{
    // Metadata.xml XPath interface reference: path="/api/package[@name='com.tooltip']/interface[@name='OnClickListener']"
    [Register("com/tooltip/OnClickListener", "", "Com.Tooltip.IOnClickListenerInvoker")]
    public interface IOnClickListener : IJavaObject
    {

        // Metadata.xml XPath method reference: path="/api/package[@name='com.tooltip']/interface[@name='OnClickListener']/method[@name='onClick' and count(parameter)=1 and parameter[1][@type='com.tooltip.Tooltip']]"
        [Register("onClick", "(Lcom/tooltip/Tooltip;)V", "GetOnClick_Lcom_tooltip_Tooltip_Handler:Com.Tooltip.IOnClickListenerInvoker, XamarinToolTip")]
        void OnClick(global::Com.Tooltip.Tooltip p0);

    }
}
