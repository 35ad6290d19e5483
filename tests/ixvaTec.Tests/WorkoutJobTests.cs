/*
 * Walks the workout features end to end through page models and popups. It covers template
 * filtering by goal, place, level and gender; template totals and locking with an in-app purchase;
 * the wizard; building, editing, reordering and deleting one's own workouts and what survives a
 * restart; other users' shared workouts pushed to the sync server over HTTP; and the PDF export.
 * Dialog answers are queued in Forms.DialogAnswers, and popup answers are armed with Answer, both
 * before the tap that shows them. The helpers at the end pick exercises by id, search the element
 * tree and answer popups from a background task that polls the popup stack.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AndroidHost;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Resx;
using Plugin.XFInAppBilling;
using PopupEssentials.Pages;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Syncfusion.ListView.XForms;
using Xunit;

namespace ixvaTec.Tests
{
    // Workouts: templates, the wizard, my workouts, other users' workouts and the PDF export.
    public class WorkoutJobTests : AppTest
    {
        [Fact]
        public void TemplateWorkouts_ByGoalPlaceLevelAndGender_AndTheGoalHub()
        {
            RegisterAndSignIn("j11@example.com");
            var goals = OpenMenu<WorkoutGoalMappingPageModel>(AppRes.TemplateWorkouts);
            // The goal list begins with AppRes.All, followed by the goals in the order checked.
            Assert.Equal(new[] { AppRes.All, "Build muscle", "Lose weight" }, goals.Goals.Select(g => g.name));

            // Picking a goal opens its templates. Each filter after that narrows the same list:
            // place index 2 leaves one template, and level index 1 on top of it leaves none.
            OnMainThread(() => goals.SelectedGoal = goals.Goals[1]);
            var templates = Model<WorkoutTemplatesPageModel>();
            Assert.Equal(new[] { "Full body starter", "Home upper body" }, templates.WorkoutTemplates.Select(w => w.name));
            OnMainThread(() => templates.SelectedPlace = templates.Places[2]);
            Assert.Equal(new[] { "Home upper body" }, templates.WorkoutTemplates.Select(w => w.name));
            OnMainThread(() => templates.SelectedLevel = templates.Levels[1]);
            Assert.Empty(templates.WorkoutTemplates);
            // Reset clears the filters before gender is chosen, so gender index 2 alone still
            // leaves both templates.
            Tap(templates.ResetCommand);
            OnMainThread(() => templates.SelectedGender = templates.Genders[2]);
            Assert.Equal(2, templates.TotalCount);

            OnMainThread(() => goals.CurrentPage.Navigation.PopAsync());
            OnMainThread(() => goals.SelectedGoal = goals.Goals[2]);
            // Back on the goals page, the third goal has no templates. WorkoutTemplates may then
            // be null, which the ?? new() covers.
            Assert.Empty(Model<WorkoutTemplatesPageModel>().WorkoutTemplates ?? new());

            var dashboard = OpenMenu<MainPageModel>(AppRes.Dashboard);
            // Goal id 1 on the dashboard opens a hub that mixes templates and programs;
            // ProgramsOnly keeps only the program.
            OnMainThread(() => dashboard.SelectedGoal = dashboard.Goals.First(g => g.id == 1));
            var hub = Model<GoalWorkoutProgramPageModel>();
            Assert.Equal(new[] { "Full body starter", "Two-week starter", "Home upper body" }, hub.GoalWorkoutPrograms.Select(p => p.name));
            OnMainThread(() => hub.ProgramsOnly = true);
            Assert.Equal(new[] { "Two-week starter" }, hub.GoalWorkoutPrograms.Select(p => p.name));
        }

        [Fact]
        public void ATemplateShowsItsExercisesAndTotals_AndAPaidOneStaysLockedForAFreeUser()
        {
            RegisterAndSignIn("j12@example.com");
            var templates = OpenTemplates();
            OnMainThread(() => templates.SelectedItem = templates.WorkoutTemplates[0]);
            var free = Model<WorkoutTemplatePageModel>();
            Assert.Equal("Full body starter", free.WorkoutName);
            Assert.Equal(new[] { 101, 104, 105 }, free.WorkoutExercises.Select(m => m.Exerciseid));
            // Totals for the first template: 3 exercises, 5 sets, 28 reps from 10 + 8 + 10, and 30
            // as its total time.
            Assert.Equal((3, 5, 10 + 8 + 10, 30), (free.TotalExercises, free.TotalSets, free.TotalReps, free.TotalTime));
            Assert.False(free.isLocked);

            OnMainThread(() => free.CurrentPage.Navigation.PopAsync());
            OnMainThread(() => templates.SelectedItem = templates.WorkoutTemplates[1]);
            var paid = Model<WorkoutTemplatePageModel>();
            Assert.Equal("Home upper body", paid.WorkoutName);
            // The second template is paid, so it is locked for a user without a purchase.
            Assert.True(paid.isLocked);
        }

        [Fact]
        public async Task TemplateLock_HoldsForAFreeUser_UntilTheStoreOwnsThatWorkout()
        {
            RegisterAndSignIn("lock@example.com");
            var templates = OpenTemplates();
            // isLocked is nullable: the free template reads false and the paid one true.
            Assert.Equal(new bool?[] { false, true }, templates.WorkoutTemplates.Select(w => w.isLocked));
            OnMainThread(() => templates.SelectedItem = templates.WorkoutTemplates[1]);
            var paid = Model<WorkoutTemplatePageModel>();
            Tap(paid.BuyWorkoutClick);
            var buy = Model<BuyProPageModel>();
            Assert.Equal("workout.homeupperbody", buy.IapPurchase.ProductId);
            // Without ownership the buy leaves the template locked, and no purchase of workout 202
            // is stored.
            Tap(buy.BuyIapCommand);
            Assert.True(paid.isLocked);
            Assert.False(await new Fitness.Shared.Database.AkavacheDB().GetWorkoutPurchase(202));

            // Marks the product as owned in the billing plugin. The finally clears it even if the
            // tap throws, so no other test sees it owned.
            CrossXFInAppBilling.TestOwnedProducts["workout.homeupperbody"] = Plugin.XFInAppBilling.ItemType.InAppPurchase;
            try
            {
                Tap(Model<BuyProPageModel>().BuyIapCommand);
            }
            finally
            {
                CrossXFInAppBilling.TestOwnedProducts.Clear();
            }
            // After the second buy, the same page model unlocks and the purchase of 202 is stored.
            Assert.False(paid.isLocked);
            Assert.True(await new Fitness.Shared.Database.AkavacheDB().GetWorkoutPurchase(202));
        }

        [Fact]
        public async Task TheWizardTurnsTheAnswersIntoAWorkoutSavedAmongMyWorkouts()
        {
            RegisterAndSignIn("j13@example.com");
            Tap(OpenMenu<MainPageModel>(AppRes.Dashboard).CreateWorkout);
            Tap(Model<WizardPageModel>().StartCommand);
            var info = Model<PersonalinfoPageModel>();
            OnMainThread(() => (info.SelectedTotalTime, info.SelectedLevel) = (info.TotalTimes.Single(t => t.value == 45), info.Levels[2]));
            // Save stays disabled after time and level are set, until an age is given.
            Assert.False(info.SaveClick.CanExecute(null));
            OnMainThread(() => info.Age = 30);
            Tap(info.SaveClick);
            Tap(Model<GoalPageModel>().BuildMuscleCommand);
            var categories = Model<ExerciseCategoriesPageModel>();
            categories.SelectedExerciseCategories = categories.ExerciseCategories.Where(c => c.id == 1 || c.id == 12).ToList();
            Tap(categories.SaveClick);
            var equipments = Model<EquipmentsPageModel>();
            OnMainThread(() => equipments.SelectedEquipments = new List<Equipment> { equipments.Equipments[0] });
            Tap(equipments.SaveClick);

            var generated = Model<WorkoutPageModel>();
            Assert.NotEmpty(generated.WorkoutExercises);
            // The generated exercises come only from 101, 102 and 104, and every set is type 1
            // with 8 reps.
            Assert.All(generated.WorkoutExercises, m => Assert.Contains(m.Exerciseid, new[] { 101, 102, 104 }));
            Assert.All(generated.WorkoutExercises.SelectMany(m => m.WorkoutSetMappings), set => Assert.Equal((1, 8), (set.SetTypeId, set.AmountExec)));
            // The workout is stored at once: the local store holds exactly this one, with the same
            // number of exercises.
            var saved = Assert.Single(await new ixvaTec.Database.ixvaTecDB().GetAllLocalWorkouts());
            Assert.Equal(generated.Workout.Key, saved.Key);
            Assert.Equal(generated.WorkoutExercises.Count, saved.workoutExerciseMappings.Count);
        }

        [Fact]
        public async Task BuildACustomWorkout_AndItIsKeptAfterARestart()
        {
            RegisterAndSignIn("j14@example.com");
            var list = OpenMenu<WorkoutListPageModel>(AppRes.IxvaTecs);
            Tap(list.NewWorkoutCommand);
            var form = Assert.IsType<NewWorkoutPageModel>(PopupNavigation.Instance.PopupStack.Last().BindingContext);
            OnMainThread(() => (form.SelectedTotalTime, form.SelectedLevel) = (form.TotalTimes.Single(t => t.value == 45), form.Levels[2]));
            // Save also needs a name, not just time and level.
            Assert.False(form.SaveClick.CanExecute(null));
            form.Name = "Push day";
            Assert.True(form.SaveClick.CanExecute(null));
            Tap(form.SaveClick);
            var workout = Model<WorkoutPageModel>();
            Assert.Equal("Push day", workout.WorkoutName);

            // 101 gets three reps sets numbered 1 to 3.
            AddExercise(workout, 101, AppRes.RepsLong.ToUpper(), 3);
            var sets = Model<SetsPageModel>();
            Assert.Equal(new[] { 1, 2, 3 }, sets.WorkoutSetMappings.Select(s => s.SetNumber));
            Tap(sets.NewSet);
            // Adding a set and then removing the first renumbers the rest, so the numbers stay 1
            // to 3.
            Tap(sets.RemoveSetCmd, sets.WorkoutSetMappings[0]);
            Assert.Equal(new[] { 1, 2, 3 }, sets.WorkoutSetMappings.Select(s => s.SetNumber));
            Tap(sets.SaveClick);
            Tap(Model<WorkoutExercisePageModel>().CancelClick);

            // A superset of 102 and 103 with reps and 2 sets each gives 4 set rows, and the sets
            // page reports IsSuperSet.
            Tap(workout.AddExerciseCmd);
            var picker = Model<WorkoutExercisePageModel>();
            Tap(picker.SuperSetClick);
            var exercises = Find<cwExerciseSearch>(Launcher.PageOnScreen).FindByName<SfListView>("listExercises");
            OnMainThread(() => { exercises.SelectedItems.Add(Exercise(picker, 102)); exercises.SelectedItems.Add(Exercise(picker, 103)); });
            Forms.DialogAnswers.Enqueue(AppRes.RepsLong.ToUpper());
            AnswerPrompt(2);
            Tap(picker.SuperSetClick);
            var superset = Model<SetsPageModel>();
            Assert.True(superset.IsSuperSet);
            Assert.Equal(4, superset.WorkoutSetMappings.Count);
            Tap(superset.SaveClick);
            Tap(picker.CancelClick);

            AddExercise(workout, 105, AppRes.Time.ToUpper(), 20);
            Tap(Model<SetsPageModel>().SaveClick);
            Tap(Model<WorkoutExercisePageModel>().CancelClick);
            // Totals after the three additions: 4 exercises, 8 sets and 60 reps, with the superset
            // adding 2 exercises × 2 sets × 10.
            Assert.Equal((4, 8, 10 + 10 + 0 + 2 * 2 * 10), (workout.TotalExercises, workout.TotalSets, workout.TotalReps));
            // Both superset exercises share display order 2, and 105 comes third.
            Assert.Equal(new[] { (101, 1), (102, 2), (103, 2), (105, 3) }, workout.WorkoutExercises.Select(m => (m.Exerciseid, m.DisplayOrder)));

            Tap(workout.OrderExercisesClick);
            var reorder = Model<ReorderWorkoutExercisesPageModel>();
            // Moves the last exercise. Deleting it further down still leaves the orders counted
            // from 1.
            OnMainThread(() => reorder.OrderExercise(true, 3, 1, reorder.WorkoutExercises.Last()));
            Tap(reorder.CloseCommand);

            // The name and place set here are stored as "Push day B" and LocationTypeId 2, as read
            // back after the restart.
            Tap(workout.EditWorkoutCommand);
            var edit = Model<EditWorkoutPageModel>();
            (edit.WorkoutName, edit.SelectedPlace) = ("Push day B", edit.Places[1]);
            Tap(edit.SaveCommand);

            // Replacing 101 with 104 keeps order 1 for the replacement.
            Tap(workout.OnReplaceExercise, workout.WorkoutExercises.Single(m => m.Exerciseid == 101));
            var alternatives = Model<ExerciseSearchPageModel>();
            OnMainThread(() => alternatives.SelectedExercise = alternatives.AllExercises.Single(e => e.id == 104));
            // The yes queued here answers the confirmation for deleting 105.
            Forms.DialogAnswers.Enqueue(true);
            Tap(workout.OnDeleteClick, workout.WorkoutExercises.Single(m => m.Exerciseid == 105));
            Assert.Equal(new[] { (104, 1), (102, 2), (103, 2) }, workout.WorkoutExercises.Select(m => (m.Exerciseid, m.DisplayOrder)));

            // A description typed in its prompt and saved; the prompt opened again and cancelled leaves it.
            Answer<PromptStringPopupPage>(prompt => { prompt.FindByName<Entry>("EntryInput").Text = "Chest first"; prompt.FindByName<Button>("BtnSave").SendClicked(); });
            // The answer task is started before the tap and acts once the prompt shows. Cancelling
            // the second prompt leaves the description as it was.
            Tap(workout.WorkoutDescCmd);
            Assert.Equal("Chest first", workout.WorkoutDescription);
            Answer<PromptStringPopupPage>(prompt => prompt.FindByName<Button>("BtnCancel").SendClicked());
            Tap(workout.WorkoutDescCmd);
            Assert.Equal("Chest first", workout.WorkoutDescription);

            // Closing and starting the launcher again means everything below is read back from
            // storage.
            Assert.True(Launcher.Close(Timeout));
            Assert.True(Launcher.Start(Timeout));
            var mine = OpenMenu<WorkoutListPageModel>(AppRes.IxvaTecs);
            var kept = Assert.Single(mine.WorkoutTemplates);
            Assert.Equal(("Push day B", 2, 45, 2, "Chest first"), (kept.name, kept.LocationTypeId, kept.totalTime, kept.LevelId, kept.description));
            Assert.Equal(new[] { (104, 1, 3), (102, 2, 2), (103, 2, 2) }, kept.workoutExerciseMappings.OrderBy(m => m.DisplayOrder).Select(m => (m.Exerciseid, m.DisplayOrder, m.WorkoutSetMappings.Count)));
            // The superset's two exercises have 0 and 60 as the rest time of their first set.
            Assert.Equal(new int?[] { 0, 60 }, kept.workoutExerciseMappings.Where(m => m.DisplayOrder == 2).Select(m => m.WorkoutSetMappings[0].RestTimeInSecs));
            Assert.Equal(kept.Key, (await new ixvaTec.Database.ixvaTecDB().GetAllLocalWorkouts()).Single().Key);
        }

        [Fact]
        public async Task Reorder_MovesASupersetWhole_AndKeepsDisplayOrdersOnePerGroupFromOne()
        {
            RegisterAndSignIn("reorder@example.com");
            Tap(OpenMenu<WorkoutListPageModel>(AppRes.IxvaTecs).NewWorkoutCommand);
            var form = Assert.IsType<NewWorkoutPageModel>(PopupNavigation.Instance.PopupStack.Last().BindingContext);
            OnMainThread(() => (form.Name, form.SelectedTotalTime, form.SelectedLevel) = ("Mix", form.TotalTimes[5], form.Levels[1]));
            Tap(form.SaveClick);
            var workout = Model<WorkoutPageModel>();
            // Four single exercises, each with one until-failure set, get orders 1 to 4.
            foreach (var id in new[] { 101, 102, 104, 105 })
            {
                AddExercise(workout, id, AppRes.UntilFailure.ToUpper(), 1);
                Tap(Model<SetsPageModel>().SaveClick);
                Tap(Model<WorkoutExercisePageModel>().CancelClick);
            }
            Tap(workout.AddExerciseCmd);
            var picker = Model<WorkoutExercisePageModel>();
            Tap(picker.SuperSetClick);
            var exercises = Find<cwExerciseSearch>(Launcher.PageOnScreen).FindByName<SfListView>("listExercises");
            // A superset of 103 then 101 shares order 5, so 101 appears twice.
            OnMainThread(() => { exercises.SelectedItems.Add(Exercise(picker, 103)); exercises.SelectedItems.Add(Exercise(picker, 101)); });
            Forms.DialogAnswers.Enqueue(AppRes.RepsLong.ToUpper());
            AnswerPrompt(1);
            Tap(picker.SuperSetClick);
            Tap(Model<SetsPageModel>().SaveClick);
            Tap(picker.CancelClick);
            Assert.Equal(new[] { (101, 1), (102, 2), (104, 3), (105, 4), (103, 5), (101, 5) }, workout.WorkoutExercises.Select(m => (m.Exerciseid, m.DisplayOrder)));

            Tap(workout.OrderExercisesClick);
            var reorder = Model<ReorderWorkoutExercisesPageModel>();
            // Traced: the superset at 5 moves whole to 2 (101 1, superset 2, 102 3, 104 4, 105 5).
            // Then 101 at 1 moves to 4, giving the expected list.
            OnMainThread(() => reorder.OrderExercise(true, 5, 2, reorder.WorkoutExercises.Last()));
            OnMainThread(() => reorder.OrderExercise(true, 1, 4, reorder.WorkoutExercises.First()));
            Tap(reorder.CloseCommand);
            var expected = new[] { (103, 1), (101, 1), (102, 2), (104, 3), (101, 4), (105, 5) };
            // OrderBy is stable, so the superset's 103 before 101 comes from the model's own
            // order.
            Assert.Equal(expected, workout.WorkoutExercises.Select(m => (m.Exerciseid, m.DisplayOrder)).OrderBy(m => m.DisplayOrder));

            Forms.DialogAnswers.Enqueue(true);
            // Deleting 102 at order 2 closes the gap: every later group moves down by one in
            // storage.
            Tap(workout.OnDeleteClick, workout.WorkoutExercises.Single(m => m.DisplayOrder == 2));
            var kept = (await new ixvaTec.Database.ixvaTecDB().GetAllLocalWorkouts()).Single().workoutExerciseMappings;
            Assert.Equal(new[] { (103, 1), (101, 1), (104, 2), (101, 3), (105, 4) }, kept.OrderBy(m => m.DisplayOrder).Select(m => (m.Exerciseid, m.DisplayOrder)));
        }

        [Fact]
        public async Task MyWorkouts_ListsThemNewestFirst_AndDeletesOne()
        {
            RegisterAndSignIn("j15@example.com");
            var list = OpenMenu<WorkoutListPageModel>(AppRes.IxvaTecs);
            // The label is visible while the list is empty.
            Assert.True(list.IsLabelVisible);
            foreach (var name in new[] { "Legs", "Back", "Arms" })
            {
                Tap(list.NewWorkoutCommand);
                var form = Assert.IsType<NewWorkoutPageModel>(PopupNavigation.Instance.PopupStack.Last().BindingContext);
                OnMainThread(() => (form.Name, form.SelectedTotalTime, form.SelectedLevel) = (name, form.TotalTimes[5], form.Levels[1]));
                Tap(form.SaveClick);
                // Each new workout opens its own page. The popups and that page are popped so the
                // loop returns to the same list model.
                OnMainThread(() => PopupNavigation.Instance.PopAllAsync());
                OnMainThread(() => Launcher.PageOnScreen.Navigation.PopAsync());
            }
            Assert.Same(list, Model<WorkoutListPageModel>());
            // Newest first: the last one created heads the list.
            Assert.Equal(new[] { "Arms", "Back", "Legs" }, list.WorkoutTemplates.Select(w => w.name));

            // With no answer queued, the delete does not go through and the count stays 3.
            Tap(list.OnDeleteClick, list.WorkoutTemplates[1]);
            Assert.Equal(3, list.TotalCount);
            Forms.DialogAnswers.Enqueue(true);
            Tap(list.OnDeleteClick, list.WorkoutTemplates[1]);
            Assert.Equal(new[] { "Arms", "Legs" }, list.WorkoutTemplates.Select(w => w.name));
            Assert.Equal(new[] { "Arms", "Legs" }, (await new ixvaTec.Database.ixvaTecDB().GetAllLocalWorkouts()).Select(w => w.name));
        }

        [Fact]
        public async Task OtherUsersSharedWorkouts_AndACopyIntoMyWorkouts()
        {
            // Pushes three shared workouts for another account straight to the sync server, with
            // that account's bearer token, before this test's user is registered.
            using (var http = new System.Net.Http.HttpClient())
            {
                http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", "bob.token");
                // DateCreated rises by one day per index, and each exercise gets one 12-rep set.
                // The third workout has no exercises.
                var shared = new[] { ("Bob's legs", new[] { 104 }), ("Bob's chest", new[] { 101, 102 }), ("Bob's empty", new int[0]) }.Select((w, i) => new ixvaTec.Models.Sync.SyncObj
                {
                    LogKey = w.Item1, UserName = "bob", LangCode = "en", IsShared = true,
                    JsonData = Newtonsoft.Json.JsonConvert.SerializeObject(new Workout
                    {
                        name = w.Item1, Key = w.Item1, IsShared = true, DateCreated = new DateTime(2025, 1, 1 + i),
                        workoutExerciseMappings = w.Item2.Select((id, order) => new WorkoutExerciseMapping { Exerciseid = id, DisplayOrder = order + 1, WorkoutSetMappings = new List<WorkoutSetMapping> { new WorkoutSetMapping { SetNumber = 1, SetTypeId = 1, AmountExec = 12 } } }).ToList()
                    })
                });
                var body = new System.Net.Http.StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(shared), System.Text.Encoding.UTF8, "application/json");
                Assert.True((await http.PostAsync(server.Urls.First() + "/sync/api/Workouts/Push", body)).IsSuccessStatusCode);
            }
            RegisterAndSignIn("j16@example.com");
            Assert.True(Launcher.Close(Timeout));
            Assert.True(Launcher.Start(Timeout));

            var others = OpenMenu<WorkoutListPageModel>(AppRes.WorkoutsOthers);
            // The workout without exercises is not listed, and the other two come with the later
            // DateCreated first.
            Assert.Equal(new[] { "Bob's chest", "Bob's legs" }, others.WorkoutTemplates.Select(w => w.name));
            Assert.All(others.WorkoutTemplates, w => Assert.True(w.IsOthers));
            OnMainThread(() => others.SelectedItem = others.WorkoutTemplates[0]);
            var chest = Model<WorkoutPageModel>();
            // Another user's workout opens read-only. The copy becomes this user's own, unshared,
            // with UserId set to the signed-in UserAuthId.
            Assert.False(chest.IsEditable);
            Assert.Equal(new[] { 101, 102 }, chest.WorkoutExercises.Select(m => m.Exerciseid));
            Tap(chest.CopyToIxvaTecsCommand);

            var mine = OpenMenu<WorkoutListPageModel>(AppRes.IxvaTecs);
            var copy = Assert.Single(mine.WorkoutTemplates);
            Assert.Equal(("Bob's chest", false, 2), (copy.name, copy.IsShared, copy.workoutExerciseMappings.Count));
            Assert.Equal(Fitness.Shared.Helpers.Settings.UserAuthId, copy.UserId);
        }

        [Fact]
        public void OthersWorkouts_SignInFromTheirLoginButton_ReturnsToTheListSignedIn()
        {
            // Starts without RegisterAndSignIn: the account is created on the register page, and
            // the app is then entered as a guest.
            Assert.True(Launcher.Start(Timeout));
            Tap(Model<OnBoardingPageModel>().LeftButtonCmd);
            Tap(Model<LoginPageModel>().OnCreateCredentials);
            var register = Model<RegisterPageModel>();
            (register.Email, register.Password, register.FirstName, register.SurName) = ("j16login@example.com", "secret12", "Ada", "Lovelace");
            Tap(register.CreateAccountClick);
            Tap(Model<LoginPageModel>().OnLoginGuestClicked);

            var others = OpenMenu<WorkoutListPageModel>(AppRes.WorkoutsOthers);
            // A guest sees the login button. Signing in from it returns to the same list model
            // with the button hidden.
            Assert.True(others.IsLoginButtonVisible);
            Tap(others.LoginCommand);
            var login = Model<LoginPageModel>();
            (login.Email, login.Password) = ("j16login@example.com", "secret12");
            Tap(login.OnLoginCredentials);
            Assert.True(Fitness.Shared.Helpers.Settings.IsLoggedIn);
            Assert.Same(others, Model<WorkoutListPageModel>());
            Assert.False(others.IsLoginButtonVisible);
        }

        [Fact]
        public void AWorkoutExportsAsAPdf_WrittenByTheHead_AndHandedToAViewer()
        {
            RegisterAndSignIn("j17@example.com");
            var templates = OpenTemplates();
            OnMainThread(() => templates.SelectedItem = templates.WorkoutTemplates[0]);
            var log = new StringWriter();
            var stderr = Console.Error;
            // Standard error is captured during the export and restored in the finally. The
            // chooser intent's action is then looked for in what was written there.
            Console.SetError(log);
            try
            {
                Tap(Model<WorkoutTemplatePageModel>().CreatePDFClick);
            }
            finally
            {
                Console.SetError(stderr);
            }

            // Exactly one PDF exists under XDG_DATA_HOME, and its name starts with the workout
            // name, with spaces turned into underscores.
            var pdf = Assert.Single(Directory.GetFiles(Environment.GetEnvironmentVariable("XDG_DATA_HOME"), "*.pdf", SearchOption.AllDirectories));
            Assert.StartsWith("Full_body_starter_", Path.GetFileName(pdf).Replace(' ', '_'));
            // Strings collects the text from every page's content stream into one string for the
            // name checks.
            var text = string.Concat(PdfSharp.Pdf.IO.PdfReader.Open(pdf, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import).Pages.Cast<PdfSharp.Pdf.PdfPage>()
                .SelectMany(page => Strings(PdfSharp.Pdf.Content.ContentReader.ReadContent(page))));
            Assert.All(new[] { "FULL BODY STARTER", "Bench press", "Squat", "Running" }, name => Assert.Contains(name, text));
            Assert.Contains("android.intent.action.CHOOSER", log.ToString());
        }

        /// <summary>
        /// Walks a content object tree and yields each string literal. Sequences and operator
        /// operands are searched recursively; any other object yields nothing.
        /// </summary>
        static IEnumerable<string> Strings(PdfSharp.Pdf.Content.Objects.CObject content) => content switch
        {
            PdfSharp.Pdf.Content.Objects.CString s => new[] { s.Value },
            PdfSharp.Pdf.Content.Objects.CSequence seq => seq.SelectMany(Strings),
            PdfSharp.Pdf.Content.Objects.COperator op => op.Operands.SelectMany(Strings),
            _ => new string[0],
        };

        /// <summary>
        /// Opens the full template list through the goals page's command rather than through one
        /// goal.
        /// </summary>
        WorkoutTemplatesPageModel OpenTemplates()
        {
            var goals = OpenMenu<WorkoutGoalMappingPageModel>(AppRes.TemplateWorkouts);
            Tap(goals.WorkoutTemplatesCommand);
            return Model<WorkoutTemplatesPageModel>();
        }

        /// <summary>
        /// Queues the unit answer and arms the count prompt before selecting the exercise, which
        /// then shows them. The caller saves the sets page that follows.
        /// </summary>
        static void AddExercise(WorkoutPageModel workout, int exerciseId, string unit, int count)
        {
            Tap(workout.AddExerciseCmd);
            var picker = Model<WorkoutExercisePageModel>();
            Forms.DialogAnswers.Enqueue(unit);
            AnswerPrompt(count);
            OnMainThread(() => picker.SelectedExercise = Exercise(picker, exerciseId));
        }

        /// <summary>
        /// Single throws unless exactly one exercise has the id.
        /// </summary>
        static Exercise Exercise(BaseExerciseSearchPageModel page, int id) => page.AllExercises.Single(e => e.id == id);

        /// <summary>
        /// Depth-first: returns the element itself if it is a T, otherwise the first match among
        /// its logical children, or null if none matches.
        /// </summary>
        static T Find<T>(Element element) where T : Element =>
            element as T ?? element.LogicalChildren.Select(Find<T>).FirstOrDefault(found => found != null);

        // Answers the next number popup (PromptPopupPage) once it shows, as the user does: a number, then Save.
        static void AnswerPrompt(int number) => Answer<PromptPopupPage>(prompt =>
        {
            // Runs on the main thread once the prompt shows. The value is set as text in the
            // numeric entry.
            prompt.FindByName<XFNumericUpDownEntry.NumericUpDownEntry>("sfNumericValue").Value = number.ToString();
            prompt.FindByName<Button>("btnSave").SendClicked();
        });

        // Answers the next popup of type T once it shows, as the user does.
        static void Answer<T>(Action<T> answer) where T : PopupPage => Task.Run(async () =>
        {
            T prompt;
            // Polls every 20 ms for the topmost popup of type T. After Timeout it gives up without
            // answering. The task is not awaited, so the caller goes on to the tap that opens the
            // popup.
            for (var until = DateTime.UtcNow + Timeout; (prompt = PopupNavigation.Instance.PopupStack.OfType<T>().LastOrDefault()) == null; await Task.Delay(20))
                if (DateTime.UtcNow > until)
                    return;
            await Task.Delay(100);
            // The answer runs on the main thread after a further 100 ms wait.
            Device.BeginInvokeOnMainThread(() => answer(prompt));
        });
    }
}
