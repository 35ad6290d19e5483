namespace PopupEssentials.Models
{
    /// <summary>
    /// One button of an action sheet popup: its text, left icon and UI automation id.
    /// </summary>
    public class Actions
    {
        /// <summary>
        /// AutomationId of the button for UI Automation
        /// </summary>
        public string AutomationId { get; set; }

        /// <summary>
        /// Button text on the popup action sheet page
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Icon to be displayed on the left of the button text
        /// </summary>
        public string Icon { get; set; }
    }
}
