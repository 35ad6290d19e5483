/*
 * License details for a user: names and email, app, platform and license-type ids, admin and
 * never-expires flags, a language code and a notification user id.
 */
namespace Fitness.Shared.Database.Model
{
    public class UserLicense
    {
        public string NotificationUserId { get; set; }
        public int AppId { get; set; }
        public string Email { get; set; }
        public string Name { get; set; }
        public string Lastname { get; set; }
        public int LicenceTypeId { get; set; }
        public int PlatformId { get; set; }
        public bool IsAdmin { get; set; }
        public bool IsNeverExpires { get; set; }

        public string LangCode { get; set; }
    }
}
