using Fitness.Shared.Resx;

namespace Fitness.Shared.Components
{
    public static class WorkoutPropsComponent
    {
        /// <summary>
        /// The level text for a LevelId (1 beginner, 2 intermediate, 3 advanced); any other id
        /// stands for all levels.
        /// </summary>
        public static string GetLevelName(int levelId)
        {
            switch (levelId)
            {
                case 1:
                    return AppRes.Beginner;
                case 2:
                    return AppRes.Intermediate;
                case 3:
                    return AppRes.Advanced;
                default:
                    return AppRes.AllLevels;
            }
        }

        /// <summary>
        /// The place for a LocationTypeId (1 gym, 2 home); any other id stands for all places.
        /// </summary>
        public static string GetLocationName(this int locationTypeId)
        {
            switch (locationTypeId)
            {
                case 1:
                    return AppRes.Gym;
                case 2:
                    return AppRes.Home;
                default:
                    return AppRes.AllPlaces;
            }
        }
    }
}
