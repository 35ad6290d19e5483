// Stand-in for Firebase.Auth: accounts registered through it live in this process's memory; only a registered email with its password signs in.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Firebase.Auth
{
    public class FirebaseConfig
    {
        /// <summary>
        /// Both arguments are ignored in this stub, while the real config keeps the API key that
        /// each request to the Firebase REST API carries.
        /// </summary>
        public FirebaseConfig(string apiKey, string appBundle) { }
    }

    public class FirebaseAuthProvider
    {
        public FirebaseAuthProvider(FirebaseConfig config) { }

        public async Task<FirebaseAuthLink> CreateUserWithEmailAndPasswordAsync(string email, string password, string displayName, bool verify, string languageCode)
        {
            lock (Accounts.Gate)
            {
                if (Accounts.ByKey.ContainsKey(email)) throw new FirebaseAuthException(AuthErrorReason.EmailExists);
                // A requested verification mail counts as opened at once.
                var account = new Accounts.Account(email, password, new User { LocalId = Guid.NewGuid().ToString("N"), Email = email, DisplayName = displayName, IsEmailVerified = verify });
                return account.SignIn(null);
            }
        }

        public async Task<FirebaseAuthLink> SignInWithEmailAndPasswordAsync(string email, string password)
        {
            lock (Accounts.Gate)
            {
                if (!Accounts.ByKey.TryGetValue(email, out var account)) throw new FirebaseAuthException(AuthErrorReason.UnknownEmailAddress);
                if (account.Password != password) throw new FirebaseAuthException(AuthErrorReason.WrongPassword);
                return account.SignIn(null);
            }
        }

        public Task<FirebaseAuthLink> SignInWithGoogleIdTokenAsync(string idToken) => SignInWithOAuthAsync(FirebaseAuthType.Google, idToken);

        // A provider token signs in the account made for it on its first use, as Firebase does for federated sign-in.
        public async Task<FirebaseAuthLink> SignInWithOAuthAsync(FirebaseAuthType authType, string oauthAccessToken)
        {
            // This stub accepts any token string and gives it an account of its own, while real
            // Firebase checks the token with the provider and rejects an invalid one.
            lock (Accounts.Gate)
            {
                var key = authType + ":" + oauthAccessToken;
                if (!Accounts.ByKey.TryGetValue(key, out var account))
                    account = new Accounts.Account(key, null, new User { LocalId = Guid.NewGuid().ToString("N"), FederatedId = oauthAccessToken, IsEmailVerified = true });
                return account.SignIn(oauthAccessToken);
            }
        }

        public async Task<User> GetUserAsync(string firebaseToken)
        {
            lock (Accounts.Gate) return Accounts.Find(firebaseToken).User.Copy();
        }

        public Task<User> GetUserAsync(FirebaseAuthLink auth) => GetUserAsync(auth.FirebaseToken);

        public async Task<bool> SendEmailVerificationAsync(FirebaseAuthLink auth, string languageCode)
        {
            // This stub sends no mail and marks the account verified at once, while real Firebase
            // only sends the link.
            lock (Accounts.Gate) Accounts.Find(auth.FirebaseToken).User.IsEmailVerified = true;
            return true;
        }

        public async Task<bool> SendPasswordResetEmailAsync(string email, string languageCode)
        {
            // This stub only checks that the address is registered and sends no reset mail.
            lock (Accounts.Gate)
                return Accounts.ByKey.ContainsKey(email) ? true : throw new FirebaseAuthException(AuthErrorReason.UnknownEmailAddress);
        }

        public async Task ChangePasswordAsync(string firebaseToken, string newPassword)
        {
            lock (Accounts.Gate) Accounts.Find(firebaseToken).Password = newPassword;
        }

        public async Task<bool> DeleteUserAsync(string firebaseToken)
        {
            lock (Accounts.Gate) Accounts.Find(firebaseToken).Delete();
            return true;
        }

        public async Task<FirebaseAuthLink> UpdateUserProfile(string firebaseToken, string displayName, string photoUrl, string languageCode)
        {
            lock (Accounts.Gate)
            {
                var account = Accounts.Find(firebaseToken);
                account.User.DisplayName = displayName ?? account.User.DisplayName;
                account.User.PhotoUrl = photoUrl ?? account.User.PhotoUrl;
                return account.SignIn(null);
            }
        }
    }

    public class FirebaseAuthLink
    {
        public string FirebaseToken { get; set; }
        public string OauthAccessToken { get; set; }
        public User User { get; set; }

        public async Task<FirebaseAuthLink> GetFreshAuthAsync()
        {
            // This stub mints a new token on every call and the old one stays valid, while the
            // real link refreshes only a token that has expired.
            lock (Accounts.Gate) FirebaseToken = Accounts.Find(FirebaseToken).SignIn(null).FirebaseToken;
            return this;
        }
    }

    public class User
    {
        public string LocalId { get; set; }
        public string FederatedId { get; set; }
        public string Email { get; set; }
        public string DisplayName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PhotoUrl { get; set; }
        public bool IsEmailVerified { get; set; }

        internal User Copy() => (User)MemberwiseClone();
    }

    public enum FirebaseAuthType { Unknown, Facebook, Google, Apple }

    public class FirebaseAuthException : Exception
    {
        internal FirebaseAuthException(AuthErrorReason reason) : base("Firebase authentication failed: " + reason) => Reason = reason;

        public AuthErrorReason Reason { get; }
    }

    public enum AuthErrorReason { Undefined, EmailExists, UnknownEmailAddress, WrongPassword, InvalidIDToken }

    static class Accounts
    {
        internal static readonly object Gate = new object();
        internal static readonly Dictionary<string, Account> ByKey = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, Account> byToken = new Dictionary<string, Account>();

        /// <summary>
        /// Tokens here never expire, unlike real Firebase id tokens, which last an hour.
        /// </summary>
        internal static Account Find(string firebaseToken) =>
            firebaseToken != null && byToken.TryGetValue(firebaseToken, out var account) && ByKey.GetValueOrDefault(account.Key) == account
                ? account : throw new FirebaseAuthException(AuthErrorReason.InvalidIDToken);

        internal class Account
        {
            internal Account(string key, string password, User user)
            {
                Key = key; Password = password; User = user;
                ByKey[key] = this;
            }

            internal string Key { get; }
            internal string Password { get; set; }
            internal User User { get; }

            internal FirebaseAuthLink SignIn(string oauthAccessToken)
            {
                // The id token starts with the account id, which the backend stand-in reads as the user.
                var token = User.LocalId + "." + Guid.NewGuid().ToString("N");
                byToken[token] = this;
                return new FirebaseAuthLink { FirebaseToken = token, OauthAccessToken = oauthAccessToken, User = User.Copy() };
            }

            internal void Delete() => ByKey.Remove(Key);
        }
    }
}
