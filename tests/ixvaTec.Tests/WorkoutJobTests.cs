using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AndroidHost;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Resx;
using Plugin.XFInAppBilling;
using Xunit;

namespace ixvaTec.Tests
{
    // Workouts (J11-J17): templates, the wizard, my workouts, other users' workouts and the PDF export.
    public class WorkoutJobTests : AppTest
    {
        [Fact]
        public void J11_TemplateWorkouts_ByGoalPlaceLevelAndGender_AndTheGoalHub()
        {
            RegisterAndSignIn("j11@example.com");
            var goals = OpenMenu<WorkoutGoalMappingPageModel>(AppRes.TemplateWorkouts);
            Assert.Equal(new[] { AppRes.All, "Build muscle", "Lose weight" }, goals.Goals.Select(g => g.name));

            OnMainThread(() => goals.SelectedGoal = goals.Goals[1]);
            var templates = Model<WorkoutTemplatesPageModel>();
            Assert.Equal(new[] { "Full body starter", "Home upper body" }, templates.WorkoutTemplates.Select(w => w.name));
            OnMainThread(() => templates.SelectedPlace = templates.Places[2]);
            Assert.Equal(new[] { "Home upper body" }, templates.WorkoutTemplates.Select(w => w.name));
            OnMainThread(() => templates.SelectedLevel = templates.Levels[1]);
            Assert.Empty(templates.WorkoutTemplates);
            Tap(templates.ResetCommand);
            OnMainThread(() => templates.SelectedGender = templates.Genders[2]);
            Assert.Equal(2, templates.TotalCount);

            OnMainThread(() => goals.CurrentPage.Navigation.PopAsync());
            OnMainThread(() => goals.SelectedGoal = goals.Goals[2]);
            Assert.Empty(Model<WorkoutTemplatesPageModel>().WorkoutTemplates ?? new());

            var dashboard = OpenMenu<MainPageModel>(AppRes.Dashboard);
            OnMainThread(() => dashboard.SelectedGoal = dashboard.Goals.First(g => g.id == 1));
            var hub = Model<GoalWorkoutProgramPageModel>();
            Assert.Equal(new[] { "Full body starter", "Two-week starter", "Home upper body" }, hub.GoalWorkoutPrograms.Select(p => p.name));
            OnMainThread(() => hub.ProgramsOnly = true);
            Assert.Equal(new[] { "Two-week starter" }, hub.GoalWorkoutPrograms.Select(p => p.name));
        }
    }
}
