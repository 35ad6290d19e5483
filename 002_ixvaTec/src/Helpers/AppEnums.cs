namespace ixvaTec
{
    // The ids of the lookup tables (unit systems, weight units, sync frequencies, set types, exercise
    // categories, rated entities) under the names the code compares them by.
    public static class Enums
    {
        public enum UnitSystem { Metric = 1, Imperial = 2 }
        public enum WeightUnit { Kilograms = 1, Pounds = 2 }
        public enum SyncFreq { Off = 1, Wifi = 2 }
    }

    public static class AppConstantEnums
    {
        public enum ExerciseCategory { cardio = 70 }
    }

    public enum SetTypes { Normal = 1, Time = 2, AMRAP = 3 }

    public enum Metric { kg = 1 }

    public enum RatingEntityType { Exercise = 1 }

    // UserProgressPage's radio buttons: ChartBy and ReportBy.
    public enum ChartFilter { Weight, Best1Rm, BestSet, TotalTime }
    public enum ReportFilter { Exercise, ExerciseCategory, Workout }
}

namespace ixvaTec.Pages.ContentViews.Shared
{
    public enum LinkType { PrivacyPolicy, TermsCondition }
}
