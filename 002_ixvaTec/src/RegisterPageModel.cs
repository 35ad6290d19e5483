/*
 * Creates an email-and-password Firebase account from the four entered fields, with verification
 * requested and the preferred language code passed along. On a non-null result the user is told to
 * verify the address and navigation returns to the root page. A null result or any exception shows
 * a long toast instead.
 */
using System;
using System.Threading.Tasks;
using Fitness.Shared.Components;
using Fitness.Shared.Helpers;
using Fitness.Shared.Resx;
using Firebase.Auth;
using FreshMvvm;
using Xamarin.Forms;

namespace ixvaTec
{
    public class RegisterPageModel : FreshBasePageModel
    {
        public string Email { get; set; }
        public string Password { get; set; }

        public string FirstName { get; set; }
        public string SurName { get; set; }


        public RegisterPageModel()
        {
        }

        public Command CreateAccountClick
         => new Command(async () =>
         {
             await RegisterFirebaseAsync();
         });


        async Task RegisterFirebaseAsync()
        {
            try
            {
                // Tracked before the attempt, so failed registrations are counted too.
                EventComponent.TrackEvent("RegisterFirebaseWithEmail");

                var authProvider = new FirebaseAuthProvider(
                    new FirebaseConfig(ixvaTec.Authentication.FireBaseAuthService.FirebaseApiKey, ixvaTec.Authentication.FireBaseAuthService.AppBundle));

                // Fields are passed as entered; FirstName and SurName are joined with one space to
                // form the display name.
                var result = await authProvider.CreateUserWithEmailAndPasswordAsync(Email,
                                                                                    Password,
                                                                                    FirstName + " " + SurName,
                                                                                    verify: true,
                                                                                    Settings.PreferredLanguageCode);

                if (result != null)
                {
                    await CoreMethods.DisplayAlert(AppRes.VerifyEmail, AppRes.VerifyEmailInfo, AppRes.OK);
                    await CoreMethods.PopPageModel(animate: true, rootSetting: true);

                }
                else
                {
                    NotificationComponent.ShowToast(AppRes.Error, isLongToast:true);

                }
            }
            catch (FirebaseAuthException fbEx)
            {
                // Errors here are only shown as toasts and are not reported.
                NotificationComponent.ShowToast(fbEx.Reason.ToString(), isLongToast: true);

            }
            catch (Exception)
            {
                NotificationComponent.ShowToast(AppRes.Error, isLongToast: true);

            }
        }
    }
}
