/*
 * Join row linking one exercise to one equipment item. Its id is a required, unique primary key.
 */
using Akavache.Sqlite3.Internal;
using Fitness.Shared.Database.Model;

namespace Fitness.Shared.Database.Model
{
    public class ExerciseEquipmentMapping 
    {
        [PrimaryKey]
        [NotNull]
        [Unique]        
        public int id { get; set; }
        public int Exerciseid { get; set; }
        public int Equipmentid { get; set; }
    }
}
