namespace Fitness.Shared.Models
{
    /// <summary>
    /// The store the app was installed from.
    /// </summary>
    public enum Store
    {
        GooglePlay,
        AppStore,
        WindowsStore,
        Amazon,
        Soltetix,

        // Other names the callers use for the same stores.
        Google = GooglePlay,
        Ios = AppStore,
        Uwp = WindowsStore
    }
}
