using System;
using System.Threading.Tasks;

namespace ixvaTec.Authentication
{
    // Platform sign-in; each ends in onLoginComplete(user, token, statusMessage), user null on failure.
    public interface IGoogleManager
    {
        void Login(Action<UserAuth, string, string> onLoginComplete);
        Task LoginAsync(Action<UserAuth, string, string> onLoginComplete);
    }

    public interface IAppleManager
    {
        bool IsAvailable { get; }
        Task LoginAsync(Action<UserAuth, string, string> onLoginComplete);
    }
}
