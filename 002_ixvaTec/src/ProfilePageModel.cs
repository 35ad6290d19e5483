/*
 * Manages the signed-in account: changing the password, updating the display name, deleting the
 * account and logging out, each behind a confirmation dialog. ViewIsAppearing loads the stored
 * user through UserAuthComponent and exposes its Firebase user as UserFireBase, which
 * UpdateProfileAsync later reads and writes back. Remote calls use a FirebaseAuthProvider built
 * for each call with the token from App.CurrentUser. Firebase errors show their Reason as a toast
 * and other errors show a generic one; both are reported along with the current user.
 */
using System;
using ixvaTec.Authentication;
using Fitness.Shared.Helpers;
using FreshMvvm;
using System.Threading.Tasks;
using Fitness.Shared.Resx;
using ixvaTec.ResDics;
using Xamarin.Forms;
using PopupEssentials;
using ixvaTec.Components;
using Rg.Plugins.Popup.Services;
using Fitness.Shared.Components;
using Firebase.Auth;

namespace ixvaTec
{
    public class ProfilePageModel : BasePageModel
    {
        public string lblStatusText { get; set; }

        public User UserFireBase { get; set; }

        public string Email { get; set; }
        public string Password { get; set; }

        public string FirstName { get; set; }
        public string SurName { get; set; }

        #region Commands

        public Command ChangePasswordClick
        {
            get
            {
                return new Command(async () =>
                {
                    var settings = PopupStyles.GetPromptSettings(AppRes.Password, isPassword: false, keyboard: null);
                    var passwordResult = await PromptDialogs.ShowAsync<string>(AppRes.ChangePassword, AppRes.Cancel, AppRes.ChangePassword, settings);

                    // A blank or whitespace result shows an error toast. Any other text goes on to
                    // ChangePasswordAsync, which asks for confirmation again.
                    if (!string.IsNullOrWhiteSpace(passwordResult))
                    {
                        await ChangePasswordAsync(passwordResult);
                    }
                    else
                    {
                        NotificationComponent.ShowToast(AppRes.Error);
                    }
                });
            }
        }

        public Command DeleteAccountClick
        {
            get
            {
                return new Command(async () =>
                {
                    await DeleteAccountAsync();
                });
            }
        }

        public Command UpdateProfileClick
        {
            get
            {
                return new Command(async () =>
                {
                    await UpdateProfileAsync();
                });
            }
        }

        public Command LogOutClick
        {
            get
            {
                return new Command(async () =>
                {
                    try
                    {
                        if (await CoreMethods.DisplayAlert("", AppRes.Logout + " ?", AppRes.OK, AppRes.Cancel))
                        {
                            // IsLoggedIn becomes the opposite of the logout result, yet the page
                            // pops to the root either way. An exception skips the pop entirely.
                            Settings.IsLoggedIn = !(await FireBaseAuthService.LogoutAsync());
                            await CoreMethods.PopPageModel(animate: true, rootSetting: true);
                        }
                    }
                    catch (Exception)
                    {
                        //can not throw or catch further! anyway not logged in already
                    }

                });
            }
        }

        #endregion

        #region Methods

        public async Task ChangePasswordAsync(string newPassword)
        {
            try
            {
                // A second confirmation follows the prompt, so cancelling here leaves the password
                // unchanged and shows no message.
                if (await CoreMethods.DisplayAlert("", AppRes.ChangePassword + "?",
                                                      AppRes.OK, AppRes.Cancel))
                {

                    // A new provider is built on each call from the API key and AppBundle; nothing
                    // keeps it between operations.
                    var authProvider = new FirebaseAuthProvider(
                        new FirebaseConfig(FireBaseAuthService.FirebaseApiKey, ixvaTec.Authentication.FireBaseAuthService.AppBundle));

                    // Uses the token held by App.CurrentUser, not the UserAuth loaded when the
                    // view appeared.
                    await authProvider.ChangePasswordAsync(App.CurrentUser.FirebaseAuth.FirebaseToken, newPassword);

                    // The success alert is reached only when the provider call returned without
                    // throwing.
                    await CoreMethods.DisplayAlert(AppRes.ChangePassword, AppRes.PasswordChanged, AppRes.OK);

                }
            }
            catch (Firebase.Auth.FirebaseAuthException fbEx)
            {
                fbEx.Report(nameof(App.CurrentUser), App.CurrentUser);
                NotificationComponent.ShowToast(fbEx.Reason.ToString());

            }
            catch (Exception ex)
            {
                ex.Report(nameof(App.CurrentUser), App.CurrentUser);
                NotificationComponent.ShowToast(AppRes.Error);

            }

        }

        public async Task DeleteAccountAsync()
        {

            try
            {
                if (await CoreMethods.DisplayAlert(AppRes.DeleteAccount,
                                AppRes.DeleteAccountConfirm + " " + AppRes.DeleteMessage + " ?", AppRes.OK, AppRes.Cancel))
                {
                    // delete firebase
                    var authProvider = new FirebaseAuthProvider(
                        new FirebaseConfig(FireBaseAuthService.FirebaseApiKey,null));

                    // Remote deletion comes first. The local user is removed only when it
                    // succeeds, and success must hold for both steps.
                    var success = (await authProvider.DeleteUserAsync(App.CurrentUser.FirebaseAuth.FirebaseToken));

                    // and delete from local database

                    if (success)
                    {
                        success = await UserAuthComponent.RemoveCurrentUser();

                    }

                    // If Firebase deletion succeeded but local removal failed, only the error
                    // toast appears and the page stays open, while the remote account is already
                    // removed.
                    if (success)
                    {

                        await CoreMethods.DisplayAlert(AppRes.Delete, AppRes.Deleted, AppRes.OK);
                        // Pops back to the root page once the deletion alert has been
                        // acknowledged.
                        await CoreMethods.PopPageModel(animate: true,rootSetting:true);
                    }
                    else
                    {
                        NotificationComponent.ShowToast(AppRes.Error);

                    }
                }
            }

            catch (Firebase.Auth.FirebaseAuthException fbEx)
            {
                fbEx.Report(nameof(App.CurrentUser), App.CurrentUser);
                NotificationComponent.ShowToast(fbEx.Reason.ToString());

            }
            catch (Exception ex)
            {
                ex.Report(nameof(App.CurrentUser), App.CurrentUser);
                NotificationComponent.ShowToast(AppRes.Error);

            }

        }

        public async Task UpdateProfileAsync()
        {

            try
            {
                // Cancelling the confirmation returns with no message and no changes.
                if (await CoreMethods.DisplayAlert("", AppRes.UpdateProfile + "?",
                                      AppRes.OK, AppRes.Cancel))
                {

                    var authProvider = new FirebaseAuthProvider(
                        new FirebaseConfig(FireBaseAuthService.FirebaseApiKey, ixvaTec.Authentication.FireBaseAuthService.AppBundle));

                    // The display name is built from UserFireBase, not from the FirstName and
                    // SurName properties. A null UserFireBase throws here and ends in the generic
                    // error toast.
                    var dispName = UserFireBase.FirstName + " " + UserFireBase.LastName;

                    var success = (await authProvider.UpdateUserProfile(App.CurrentUser.FirebaseAuth.FirebaseToken, dispName, null, null));

                    // A non-null result counts as success. Only then is the edited user copied
                    // into UserAuth and saved locally, so the stored profile changes only after
                    // Firebase accepted the update.
                    if (success != null)
                    {
                        UserAuth.FirebaseAuth.User = UserFireBase;

                        if (await UserAuthComponent.SaveUser(UserAuth))
                        {
                            await CoreMethods.DisplayAlert(AppRes.UpdateProfile, AppRes.ProfileUpdated, AppRes.OK);

                        }
                        else
                        {
                            NotificationComponent.ShowToast(AppRes.Error);
                        }

                    }
                    else
                    {
                        NotificationComponent.ShowToast(AppRes.Error);
                    }

                }
            }
            catch (Firebase.Auth.FirebaseAuthException fbEx)
            {
                fbEx.Report(nameof(App.CurrentUser), App.CurrentUser);
                NotificationComponent.ShowToast(fbEx.Reason.ToString());

            }
            catch (Exception ex)
            {
                ex.Report(nameof(App.CurrentUser), App.CurrentUser);
                NotificationComponent.ShowToast(AppRes.Error);

            }
            
        }

        #endregion

        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            UserAuth = await UserAuthComponent.GetUser();
            // UserFireBase keeps its earlier value when no stored user or nested Firebase user is
            // found.
            if(UserAuth?.FirebaseAuth?.User!=null)
            {
                UserFireBase = UserAuth?.FirebaseAuth?.User;
            RaisePropertyChanged(nameof(UserFireBase));
            }

        }
    }
}
