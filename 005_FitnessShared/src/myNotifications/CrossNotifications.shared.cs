using Xamarin.Forms;

namespace myNotifications
{
    /// <summary>
    /// Resolved once through DependencyService when the class is first used; the setter lets
    /// callers replace it.
    /// </summary>
    public static class CrossNotifications
    {
        /// <summary>
        /// Current plugin implementation to use
        /// </summary>
        public static INotifications Current { get; set; } = DependencyService.Get<INotifications>();
    }

}
