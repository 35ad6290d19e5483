using System.Security.Cryptography;
using Akavache;

namespace Fitness.Shared.Helpers
{
    public class PageType
    {
        public PageType()
        {
        }

        public enum pagename
        {
            dashboard,
            dropsets,
            exercisecategory,
            exercisedescription,
            exercisedetails,
            exercise,
            home,
            login,
            muscleexercisemap,
            programlist,
            workoutlist,
            settings,
            timer,
            video,
            workoutexercise,
            workoutlogexercise,
            workouthistory,
            workoutlogs,
            workoutlog,
            workout,
            workouttemplates,
            workouttracking,
            sets,
            setstracking,
            supersetexercises,
            program,
            schedule,
            workouttemplate,
            pdf,
            wizard,
            MainPage,
            bodystatslist,
            ProgramLogs,
            app,
            nutrition,
            createexercise,
            goalworkoutprogram
        }
    }
}
