using System;
using System.Threading.Tasks;
using Firebase.Auth;
using Fitness.Shared.Components;
using Fitness.Shared.Helpers;
using ixvaTec.Components;

namespace ixvaTec.Authentication
{
    public static class FireBaseAuthService
    {
        public const string FirebaseApiKey = "<firebase-api-key>";
        public const string AppBundle = "<firebase-app-bundle>";

        // Loads the cached user when none is in memory, refreshes its Firebase token and user record, and saves them. False when nobody is signed in or Firebase no longer knows the user.
        public static async Task<bool> VerifyIfUserExist()
        {
            try
            {
                if (App.CurrentUser?.FirebaseAuth == null)
                    await UserAuthComponent.GetUser();
                var auth = App.CurrentUser?.FirebaseAuth;
                if (auth == null)
                    return false;
                await auth.GetFreshAuthAsync();
                auth.User = await new FirebaseAuthProvider(new FirebaseConfig(FirebaseApiKey, AppBundle)).GetUserAsync(auth);
                Settings.LoginAccessToken = auth.FirebaseToken;
                await UserAuthComponent.SaveUser(App.CurrentUser);
                return true;
            }
            catch (FirebaseAuthException)
            {
                return false;
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report<object>(ex);
                return false;
            }
        }

        // Signs out: the cached user, tokens and purchases are removed. True when the user was removed.
        public static Task<bool> LogoutAsync() => UserAuthComponent.RemoveCurrentUser();
    }
}
