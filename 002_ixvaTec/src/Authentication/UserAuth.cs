using Firebase.Auth;

namespace ixvaTec.Authentication
{
    public enum Provider { ActiveDirectory, Google, Facebook, Apple }

    // The signed-in user as the app keeps it (cached under "UserAuth"): the Firebase session and the profile fields the provider gave.
    public class UserAuth
    {
        public FirebaseAuthLink FirebaseAuth { get; set; }
        public Provider AuthProvider { get; set; }
        public string ProviderUserId { get; set; }
        public string NotificationUserId { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Name { get; set; }
        public string PictureUrl { get; set; }
    }
}
