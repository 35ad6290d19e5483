/*
 * Backs the login screen, covering email and password sign-in through Firebase Auth, password
 * reset by email, guest entry, the privacy policy page and Sign in with Apple on iOS. The
 * constructor resolves the Apple manager only on iOS, and Init reads it to set
 * IsAppleSignInAvailable. Email sign-in checks connectivity, authenticates, reloads the user to
 * read email verification, and then either completes login through UpdateUserLoginAndExit or
 * offers to resend the verification mail. Failed sign-ins clear Settings.IsLoggedIn and show a
 * toast.
 */
using System;
using System.Windows.Input;
using Firebase.Auth;
using Fitness.Shared.Components;
using Fitness.Shared.Helpers;
using Fitness.Shared.Resx;
using PopupEssentials;
using PopupEssentials.Settings;
using Xamarin.Forms;
using ixvaTec.Authentication;
using ixvaTec.ResDics;

namespace ixvaTec
{
    public class LoginPageModel : BaseSettingsModel
    {
        /// <summary>
        /// Stays null off iOS, or when DependencyService finds no implementation; Init checks for
        /// null before reading IsAvailable.
        /// </summary>
        IAppleManager appleManager;
        bool isAppleSignInAvailable;

        public ICommand SignInWithAppleCommand { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }

        public LoginPageModel()
        {
            // Apple login
            if (Device.RuntimePlatform == Device.iOS)
            {
                appleManager = DependencyService.Get<IAppleManager>();
                // Off iOS this command stays null, so nothing is bound to Apple sign-in there.
                SignInWithAppleCommand = new Command(SingInWithApple);
            }
        }
        public override void Init(object initData)
        {
            base.Init(initData);
            // Only a bool initData sets IsFirstPage; any other value leaves it as it was.
            if (initData != null && initData is bool)
            {
                bool isFirstPage = (bool)initData;
                IsFirstPage = isFirstPage;
            }
            IsAppleSignInAvailable = Device.RuntimePlatform == Device.iOS && appleManager != null && appleManager.IsAvailable;
        }
        public bool IsAppleSignInAvailable
        {
            get => isAppleSignInAvailable;
            set => SetProperty(ref isAppleSignInAvailable, value);
        }

        public Command PrivacyCommand => new Command(async () =>
        {
            var privacyUrl = "https://www.sample-host.example/PrivacyPolicy";
            // The tuple carries the page address, its title and a flag for WebPageModel.
            await CoreMethods.PushPageModel<WebPageModel>(new Tuple<string, string, bool>(privacyUrl, AppRes.PrivacyPolicy, true));
        });
        public Command OnLoginGuestClicked => new Command(async () =>
        {
            // If the login page sits on top of another page, guest login pops it and returns true.
            // As the first page it switches root navigation to the service named
            // DefaultNavigationServiceName.
            if(!IsFirstPage)
                await CoreMethods.PopPageModel(true, true);
            else
                CoreMethods.SwitchOutRootNavigation("DefaultNavigationServiceName");
        });
        public Command OnLoginCredentials => new Command(async () => { await LoginWithEmailAsync(); });
        public Command OnCreateCredentials => new Command(async () => { await CoreMethods.PushPageModel<RegisterPageModel>(); });

        public Command ResetPasswordClick => new Command(async () =>
        {
            var email = await PromptDialogs.ShowAsync<string>(AppRes.ResetPasswordConfirm,
                    AppRes.Cancel, AppRes.ResetPassword, ResDics.PopupStyles.GetPromptSettings(AppRes.Email, false, Keyboard.Email));
            // A cancelled or blank prompt sends no reset mail.
            if (!string.IsNullOrWhiteSpace(email))
                await ResetPasswordAsync(email);

        });

        public override void ReverseInit(object returnedData)
        {
            base.ReverseInit(returnedData);
        }

        public async System.Threading.Tasks.Task LoginWithEmailAsync()
        {
            try
            {
                if (Settings.IsOnline())
                {
                    using (await Dialogs.Create(AppRes.Loading, _navigation))
                    {
                        // A new provider is built for each attempt from the configured API key and
                        // app bundle.
                        var authProvider = new FirebaseAuthProvider(new FirebaseConfig(FireBaseAuthService.FirebaseApiKey, FireBaseAuthService.AppBundle));
                        var fbAuth = await authProvider.SignInWithEmailAndPasswordAsync(Email, Password);
                        if (fbAuth != null)
                        {
                            // The user is fetched again so IsEmailVerified reflects the account's
                            // current state before login is allowed.
                            fbAuth.User = await authProvider.GetUserAsync(fbAuth);
                            if (fbAuth.User.IsEmailVerified)
                                await UpdateUserLoginAndExit(fbAuth.User.PhotoUrl, fbAuth, Provider.ActiveDirectory);
                            else if (await CoreMethods.DisplayAlert(AppRes.EmailNotVerified, AppRes.ReSendVerifyEmail, AppRes.Send, AppRes.Cancel))
                            {
                                // resend verification email
                                if (await authProvider.SendEmailVerificationAsync(fbAuth, Settings.PreferredLanguageCode))
                                    await CoreMethods.DisplayAlert(AppRes.VerifyEmail, AppRes.VerifyEmailInfo, AppRes.OK);
                            }
                        }
                        else
                        {
                            // A null sign-in result is treated like a failed login.
                            Settings.IsLoggedIn = false;
                            NotificationComponent.ShowToast(AppRes.Error);
                        }
                    }
                }
                else
                    NotificationComponent.ShowToast(AppRes.NoInternet, true);
            }
            catch (FirebaseAuthException fbEx)
            {
                Settings.IsLoggedIn = false;
                // Shows the name of the Firebase error reason, or the generic error text when the
                // reason is Undefined.
                NotificationComponent.ShowToast((fbEx.Reason != AuthErrorReason.Undefined ? fbEx.Reason.ToString() : AppRes.Error));
            }
            catch (Exception ex)
            {
                Settings.IsLoggedIn = false;
                NotificationComponent.ShowToast(AppRes.Error);
                ExceptionComponent.Report(ex);
            }
        }

        public async System.Threading.Tasks.Task ResetPasswordAsync(string resetEmail)
        {
            try
            {
                var authProvider = new FirebaseAuthProvider(new FirebaseConfig(FireBaseAuthService.FirebaseApiKey, FireBaseAuthService.AppBundle));
                // The preferred language code is passed so the reset mail matches the app
                // language.
                if (await authProvider.SendPasswordResetEmailAsync(resetEmail, Settings.PreferredLanguageCode))
                    await CoreMethods.DisplayAlert(AppRes.ResetPassword, AppRes.ResetPasswordSent, AppRes.OK);
                else
                    NotificationComponent.ShowToast(AppRes.Error);
            }
            catch (FirebaseAuthException fbEx)
            {
                // Unlike the login path, this shows the reason name even when it is Undefined.
                NotificationComponent.ShowToast(fbEx.Reason.ToString());
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex);
                NotificationComponent.ShowToast(AppRes.Error);
            }
        }

        /// <summary>
        /// async void because it is the command's action, so exceptions are caught here since
        /// nothing awaits it. Login completion is handled by OnLoginComplete, which is passed to
        /// the Apple manager as a callback.
        /// </summary>
        async void SingInWithApple()
        {
            try
            {
                if (Settings.IsOnline())
                    await appleManager.LoginAsync(OnLoginComplete);
                else
                    NotificationComponent.ShowToast(AppRes.NoInternet, true);
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex);
            }
        }
    }
}
