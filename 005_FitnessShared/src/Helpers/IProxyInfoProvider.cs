using System.Net;

namespace Fitness.Shared.Helpers
{
    /// <summary>
    /// The proxy the phone is set to use, for the app's HTTP clients.
    /// </summary>
    public interface IProxyInfoProvider
    {
        IWebProxy GetProxySettings();
    }
}
