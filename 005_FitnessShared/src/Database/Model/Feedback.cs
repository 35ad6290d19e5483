/*
 * Feedback record with text, optional rating, app id, email and player id.
 */
namespace Fitness.Shared.Database.Model
{
    public class Feedback : BaseDevice
    {
        public string Text { get; set; }
        public string PlayerId { get; set; }
        public int? Rating { get; set; }
        public int AppId { get; set; }
        public string Email { get; set; }
    }
}
