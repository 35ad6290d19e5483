/*
 * Language table row; Fullcode is a public field, Code is capped at two characters.
 */
using Newtonsoft.Json;
using Akavache.Sqlite3.Internal;

namespace Fitness.Shared.Database.Model
{
    [Table(nameof(Language))]
    public class Language : BaseStatic
    {
        public string Fullcode;
        [MaxLength(2)]
        public string Code { get;set; }
        public bool? Isactive { get; set; }
        public string Image { get; set; }
    }
}
