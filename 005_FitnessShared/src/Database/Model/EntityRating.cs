/*
 * Rating for an entity identified by id and type id, with user count and update flag.
 */
namespace Fitness.Shared.Database.Model
{
    public class EntityRating : BaseDynamic
    {
        public int EntityId { get; set; }
        public int EntityTypeId { get; set; }
        public int Rating { get; set; }
        public int TotalUsers { get; set; }
        public bool UserRatingUpdate { get; set; }
    }
}
