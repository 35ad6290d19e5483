/*
 * Keeps one timestamp per kind of synced data, stored through AkavacheDB under the key "SyncInfo"
 * together with a SyncFreqId. UpdateAsync<T> loads that record, or starts a default one if none
 * exists, and writes lastModified into the field chosen by T. It then saves the whole record back
 * and returns the save result. WorkoutLogs, Workouts, Programs and ApVersion are never written by
 * this method.
 */
using System;
using System.Threading.Tasks;
using Fitness.Shared.Resx;

namespace Fitness.Shared.Database.Model
{
    public class SyncInfo
    {
        /// <summary>
        /// Defaults to 1 when a record is created because none was stored.
        /// </summary>
        public int SyncFreqId { get; set; } = 1;

        public DateTimeOffset? WorkoutLogs { get; set; }

        public DateTimeOffset? Workouts { get; set; }

        public DateTimeOffset? Programs { get; set; }

        public DateTimeOffset? Bodystats { get; set; }

        public DateTimeOffset? Exercises { get; set; }

        public DateTimeOffset? ExerciseSteps { get; set; }

        public DateTimeOffset? ExerciseComments { get; set; }

        public DateTimeOffset? Equipments { get; set; }

        public DateTimeOffset? ApVersion { get; set; }

        public DateTimeOffset? SetTypes { get; set; }

        public DateTimeOffset? Supplements { get; set; }

        public DateTimeOffset? ExerciseCategories { get; set; }
        public DateTimeOffset? Goals { get; set; }

        public DateTimeOffset? WorkoutTemplates { get; set; }

        public DateTimeOffset? ProgramTemplates { get; set; }
        public DateTimeOffset? ForceTypes { get; set; }
        public DateTimeOffset? MechanicTypes { get; set; }


        public DateTimeOffset? Muscles { get; set; }
        public DateTimeOffset? EntityRatings { get; set; }


        public DateTimeOffset? ExerciseMets { get; set; }




        /// <summary>
        /// T may be the entity type or a List of it, so one call serves both single and bulk
        /// fetches, and a null lastModified clears the stored stamp. The record is read, changed
        /// and saved as a whole, so when calls for different types overlap, the last save can drop
        /// the other changes.
        /// </summary>
        public static async Task<bool> UpdateAsync<T>(DateTimeOffset? lastModified)

        {
            var db = new AkavacheDB();
                      SyncInfo m = await db.Get<SyncInfo>("SyncInfo", true);

            // With nothing stored, a fresh record is used, so its other stamps start null and
            // SyncFreqId starts at 1.
            if (m == null)
                m = new SyncInfo();
            // Checks run top to bottom and stop at the first match. Each one compares exact types,
            // so a subclass of a listed type matches no branch.
            if (typeof(T) == typeof(BodyStats) || typeof(T) == typeof(System.Collections.Generic.List<BodyStats>))
            {
                m.Bodystats = lastModified;
            }
            else if (typeof(T) == typeof(Equipment) || typeof(T) == typeof(System.Collections.Generic.List<Equipment>))
            {
                m.Equipments = lastModified;
            }
            else if (typeof(T) == typeof(Exercise) || typeof(T) == typeof(System.Collections.Generic.List<Exercise>))
            {
                m.Exercises = lastModified;
            }
            else if (typeof(T) == typeof(SetType) || typeof(T) == typeof(System.Collections.Generic.List<SetType>))
            {
                m.SetTypes = lastModified;
            }
            else if (typeof(T) == typeof(MechanicType) || typeof(T) == typeof(System.Collections.Generic.List<MechanicType>))
            {
                m.MechanicTypes = lastModified;
            }
            else if (typeof(T) == typeof(ExerciseCategory) || typeof(T) == typeof(System.Collections.Generic.List<ExerciseCategory>))
            {
                m.ExerciseCategories = lastModified;
            }
            else if (typeof(T) == typeof(ExerciseComment) || typeof(T) == typeof(System.Collections.Generic.List<ExerciseComment>))
            {
                m.ExerciseComments = lastModified;
            }
            else if (typeof(T) == typeof(ExerciseStep) || typeof(T) == typeof(System.Collections.Generic.List<ExerciseStep>))
            {
                m.ExerciseSteps = lastModified;
            }
            else if (typeof(T) == typeof(Goal) || typeof(T) == typeof(System.Collections.Generic.List<Goal>))
            {
                m.Goals = lastModified;
            }
            else if (typeof(T) == typeof(Muscle) || typeof(T) == typeof(System.Collections.Generic.List<Muscle>))
            {
                m.Muscles = lastModified;
            }
            else if (typeof(T) == typeof(Workout) || typeof(T) == typeof(System.Collections.Generic.List<Workout>))
            {
                // Workout maps to WorkoutTemplates, and Program below maps to ProgramTemplates,
                // not to the Workouts or Programs fields.
                m.WorkoutTemplates = lastModified;
            }
            else if (typeof(T) == typeof(Program) || typeof(T) == typeof(System.Collections.Generic.List<Program>))
            {
                m.ProgramTemplates = lastModified;
            }
            else if (typeof(T) == typeof(Supplement) || typeof(T) == typeof(System.Collections.Generic.List<Supplement>))
            {
                m.Supplements = lastModified;
            }
            else if (typeof(T) == typeof(ForceType) || typeof(T) == typeof(System.Collections.Generic.List<ForceType>))
            {
                m.ForceTypes = lastModified;
            }
           else if (typeof(T) == typeof(EntityRating) || typeof(T) == typeof(System.Collections.Generic.List<EntityRating>))
            {
                m.EntityRatings = lastModified;
            }
            else if (typeof(T) == typeof(Sqlite.Exercise.ExerciseMet) || typeof(T) == typeof(System.Collections.Generic.List<Sqlite.Exercise.ExerciseMet>))
            {
                m.ExerciseMets = lastModified;
            }
            // The save runs even when T matched no branch, so an unknown type rewrites the record
            // unchanged, or stores a default one if none existed.
            var done = await db.Save<SyncInfo>(m, "SyncInfo", true);

            return done;
        }
    }
}
