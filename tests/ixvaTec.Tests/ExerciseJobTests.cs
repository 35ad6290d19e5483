/*
 * Drives the signed-in app through its exercise screens, each test on a fresh phone set up by the
 * base class: the category list, the search page with its filters and favourites, the detail page
 * with its charts, rating and header buttons, the muscle map, and custom exercises from creation
 * to deletion. Each test reaches its screen the way a user does, through the menu, page-model
 * commands or taps on views, and reads the result from the page model on screen, the local store
 * or the server's saved data. Steps must run in order because each tap changes which page is on
 * screen and so what Model returns next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AndroidHost;
using Fitness.Shared.Database;
using Fitness.Shared.Database.Akavache;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Resx;
using Rg.Plugins.Popup.Services;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;
using Xunit;

namespace ixvaTec.Tests
{
    public class ExerciseJobTests : AppTest
    {
        /// <summary>
        /// Names in list order, so asserts check both the members and their ordering.
        /// </summary>
        static string[] Names(IEnumerable<Exercise> exercises) => exercises.Select(e => e.name).ToArray();

        // Signed in, the exercise search page reached from the Exercises menu, its help popup closed.
        static ExerciseSearchPageModel OpenSearch(string email)
        {
            RegisterAndSignIn(email);
            Tap(OpenMenu<ExerciseCategoryPageModel>(AppRes.Exercises).SearchClick);
            var search = Model<ExerciseSearchPageModel>();
            // The list loads asynchronously. Waiting for the load to end and the list to be
            // non-empty hands callers the full catalogue before any filtering. Only then are the
            // open popups cleared.
            Until(() => !search.IsLoading && search.Exercises?.Count > 0);
            OnMainThread(() => PopupNavigation.Instance.PopAllAsync());
            return search;
        }

        [Fact]
        public void TheCategoriesComeFromTheCatalogue_BigMusclesFirst_AndACategoryListsItsExercises()
        {
            RegisterAndSignIn("j6@example.com");
            var categories = OpenMenu<ExerciseCategoryPageModel>(AppRes.Exercises);

            // The order is not alphabetical, so it comes from the catalogue's own ordering of
            // categories.
            Assert.Equal(new[] { "Chest", "Legs", "Biceps", "Cardio" }, categories.ExerciseCategories.Select(c => c.name));
            // The image URL is an embedded resource path, so an SVG shipped in the app resolves
            // it.
            Assert.Equal("resource://ixvaTec.Images.Categories.chest.svg", categories.ExerciseCategories[0].imageurl);

            // Selecting a category navigates, so the model on screen afterwards is the exercise
            // list of Chest.
            OnMainThread(() => categories.SelectedItem = categories.ExerciseCategories[0]);
            var exercises = Model<ExercisePageModel>();
            Until(() => exercises.Exercises != null);
            Assert.Equal(new[] { "Bench press", "Push-up" }, Names(exercises.Exercises));
        }

        [Fact]
        public async Task SearchRanksByMatchedWords_ShortTextIsRefused_AndFavouritesAreKeptAcrossARestart()
        {
            var search = OpenSearch("j7@example.com");
            // Unsearched, the search page lists the whole catalogue of five, sorted by name.
            Assert.Equal(new[] { "Bench press", "Dumbbell curl", "Push-up", "Running", "Squat" }, Names(search.Exercises));

            search.SearchText = "pre";
            // Three letters are too short, so the command refuses to run. The two-word text below
            // is accepted.
            Assert.False(search.SearchCommand.CanExecute(null));
            search.SearchText = "chest press";
            Assert.True(search.SearchCommand.CanExecute(null));
            Tap(search.SearchCommand);
            // Push-up is found for "chest press" although its name holds neither word, so matching
            // goes beyond the name.
            Assert.Equal(new[] { "Bench press", "Push-up" }, Names(search.Exercises));

            // Clearing the text and searching again restores the full list, so both favourites can
            // be picked from it.
            search.SearchText = null;
            Tap(search.FindExercises);
            Tap(search.OnFavoriteClick, search.Exercises.Single(e => e.name == "Push-up"));
            Tap(search.OnFavoriteClick, search.Exercises.Single(e => e.name == "Squat"));
            // Favourites are stored by exercise id: Push-up is 102 and Squat is 104.
            Assert.Equal(new[] { 102, 104 }, await new AkavacheDB().Get<List<int>>("CacheExerciseFavs"));

            Assert.True(Launcher.Close(Timeout));
            // Clears the in-memory catalogue, so after the restart the favourites must come back
            // from the store rather than from objects left in memory.
            AkavacheDB.CacheExercises = null; // the app's process ends with it
            Assert.True(Launcher.Start(Timeout));
            Tap(OpenMenu<ExerciseCategoryPageModel>(AppRes.Exercises).SearchClick);
            search = Model<ExerciseSearchPageModel>();
            Until(() => !search.IsLoading && search.Exercises?.Count > 0);
            // Setting the flag filters at once, with no search tap needed.
            search.OnlyFavorites = true;
            Assert.Equal(new[] { "Push-up", "Squat" }, Names(search.Exercises));
        }

        [Fact]
        public async Task DetailShowsStepsTipsMuscles_ChartsTheUsersLogs_AndHandsTheYouTubeSearchToTheWebPage()
        {
            // The logs are written to the store before the app starts, so the detail page finds
            // them as the user's own history of exercise 101.
            var db = new AkavacheDB();
            var set = (Func<double, int, WorkoutLogSetMapping>)((w, r) => new WorkoutLogSetMapping { Weight = w, AmountExec = r });
            // Log day 1 has sets of 60 kg × 10 and 70 kg × 8, and log day 8 has one set of 80 kg ×
            // 6. They are keyed "log1" and "log8".
            foreach (var (day, sets) in new[] { (1, new[] { set(60, 10), set(70, 8) }), (8, new[] { set(80, 6) }) })
                Assert.True(await db.SaveAsync(new WorkoutLog
                {
                    name = "Push day",
                    DateCreated = new DateTime(2026, 11, day, 18, 0, 0),
                    workoutLogExerciseMappings = new List<WorkoutLogExerciseMapping> { new() { Exerciseid = 101, IsCompleted = true, WorkoutLogSetMappings = sets.ToList() } }
                }, "log" + day));
            var search = OpenSearch("j8@example.com");

            OnMainThread(() => search.SelectedExercise = search.Exercises.Single(e => e.id == 101));
            var detail = Model<ExerciseDetailPageModel>();
            // Steps and muscle images load separately, so both are waited for.
            Until(() => detail.Steps != null && detail.MainMusclesFrontPath != null);

            Assert.Equal("Bench press", detail.Exercise.name);
            Assert.Equal(new[] { "Lie on the bench and grip the bar a little wider than the shoulders.", "Lower the bar to the chest, then press it up." }, detail.Steps.Select(s => s.Name));
            Assert.Contains("Keep the feet flat on the floor.", detail.Comments.Select(c => c.Name));
            Assert.Equal(("muscle_main_1.png", "muscle_sec_2.png"), (detail.MainMusclesFrontPath, detail.SecMusclesBackPath));
            // This 4.5 is the catalogue's average for exercise 101. The rating test below builds
            // on it.
            Assert.Equal(4.5, detail.Rating);

            OnMainThread(() => detail.SelectedChartCategory = detail.ChartCategories[0]);
            // The first chart category plots one point per log, the heaviest weight lifted: 70
            // from the first log (70 beats 60) and 80 from the second.
            Until(() => detail.NumericMonthStats?.Count == 2);
            Assert.Equal(new[] { 70d, 80d }, detail.NumericMonthStats.Select(p => p.YValue));
            // Switching to one-rep max recomputes the same two logs as estimates, 87 and 93,
            // higher than the weights lifted.
            OnMainThread(() => detail.SelectedChartCategory = AppRes.OneRepMax);
            Until(() => detail.NumericMonthStats?.Count == 2);
            Assert.Equal(new[] { 87d, 93d }, detail.NumericMonthStats.Select(p => p.YValue));

            Tap(detail.YoutubeCommand);
            var web = Model<WebPageModel>();
            Assert.Equal("Bench press", web.Title);
            Assert.StartsWith("https://www.youtube.com/results?search_query=Bench press", web.UrlRedirect);
            // The web view on the page is given the same URL the model holds, so the search really
            // loads.
            Assert.Equal(web.UrlRedirect, ((UrlWebViewSource)Descendants(Launcher.PageOnScreen).OfType<WebView>().Single().Source).Url);
        }

        [Fact]
        public async Task TheDetailsHeaderImageAndRatingWork_AndCloseAndDeleteCloseThePageTheWayItWasOpened()
        {
            var db = new AkavacheDB();
            // A custom exercise in category 1 (Chest), saved before sign-in, so the chest list has
            // one custom entry for the Edit/Delete half.
            Assert.True(await db.SaveAsync(new Exercise { id = 10000, Key = "10000", name = "Cable fly", IsCustom = true, ExerciseCategoryid = 1 }, "10000"));
            RegisterAndSignIn("j8views@example.com");
            var categories = OpenMenu<ExerciseCategoryPageModel>(AppRes.Exercises);
            OnMainThread(() => categories.SelectedItem = categories.ExerciseCategories[0]);
            var chest = Model<ExercisePageModel>();
            Until(() => chest.Exercises != null);
            var bench = chest.Exercises.Single(e => e.id == 101);
            // Gives Bench press an image, so the detail panel's image view has something to show.
            bench.ExerciseImages.Add(new ExerciseImage { image = "bench_press.png" });
            // The detail page on screen: an icon of its header, a view of its image and rating panel, a tap on one.
            View Header(string name) => Descendants(Launcher.PageOnScreen).OfType<Pages.ContentViews.Shared._exerciseDetailHeader>().Single().FindByName<View>(name);
            T Panel<T>() => Launcher.PageOnScreen.FindByName<StackLayout>("SlImgRating").Children.OfType<T>().Single();
            // Opening waits for the detail model to hold its exercise, because the detail page
            // loads after navigation.
            void Open(Exercise exercise)
            {
                OnMainThread(() => chest.SelectedItem = exercise);
                Until(() => Model<ExerciseDetailPageModel>().Exercise != null);
            }

            Open(bench);
            // The header's favourite icon stores the same id list the search page uses.
            TapOn(Header("BtnFavorite"));
            Assert.Equal(new[] { 101 }, await db.Get<List<int>>("CacheExerciseFavs"));
            TapOn(Header("BtnYoutube"));
            Assert.StartsWith("https://www.youtube.com/results?search_query=Bench press", Model<WebPageModel>().UrlRedirect);
            // Pops the web page to return to the detail page before the panel is used.
            OnMainThread(() => Launcher.PageOnScreen.Navigation.PopAsync());
            TapOn(Panel<Syncfusion.SfRating.XForms.SfRating>());
            // The rating panel's tap opens a rate popup on top of the popup stack.
            var popup = Assert.IsType<RateUsPopupPage>(PopupNavigation.Instance.PopupStack.Last());
            popup.FindByName<Syncfusion.SfRating.XForms.SfRating>("rating").Value = 5;
            // The popup's last button submits the stars set on its rating control.
            OnMainThread(() => Descendants(popup).OfType<Button>().Last().SendClicked());
            Assert.Equal((101, 5), (await db.Get<List<EntityRating>>("UserExercisesRated")).Select(r => (r.EntityId, r.Rating)).Single());
            var image = Panel<FFImageLoading.Svg.Forms.SvgCachedImage>();
            Assert.True(image.IsVisible);
            // The image source is built from the image name added above, as a resource URI.
            Assert.Equal("resource://ixvaTec.Images.Exercises.bench_press.png", ((UriImageSource)image.Source).Uri.OriginalString);
            TapOn(Header("BtnClose"));
            // Close returns to the category list the detail was opened from.
            Assert.Same(chest, Model<ExercisePageModel>());

            Open(chest.Exercises.Single(e => e.IsCustom));
            // Answers are queued in the order the dialogs ask: here the Edit choice of the action
            // sheet the Edit icon opens.
            Forms.DialogAnswers.Enqueue(AppRes.Edit.ToUpper());
            TapOn(Header("BtnEdit"));
            Assert.Equal(10000, Model<CreateExercisePageModel>().Exercise.id);
            OnMainThread(() => Launcher.PageOnScreen.Navigation.PopModalAsync());
            Forms.DialogAnswers.Enqueue(AppRes.Delete.ToUpper());
            // Delete needs a second, confirming answer. After deletion the page closes back to the
            // chest list.
            Forms.DialogAnswers.Enqueue(true);
            TapOn(Header("BtnEdit"));
            Assert.Same(chest, Model<ExercisePageModel>());

            Tap(OpenMenu<MainPageModel>(AppRes.Dashboard).ShowMoreWorkouts);
            var templates = Model<WorkoutTemplatesPageModel>();
            // Template 201 comes from the seeded catalogue. Its first exercise opens the same
            // detail page from a different stack.
            OnMainThread(() => templates.SelectedItem = templates.WorkoutTemplates.Single(w => w.id == 201));
            var template = Model<WorkoutTemplatePageModel>();
            Tap(template.OnEditSets, template.WorkoutExercises[0]);
            Until(() => Model<ExerciseDetailPageModel>().Exercise != null);
            TapOn(Header("BtnClose"));
            // Here Close returns to the template page, not to an exercise list.
            Assert.Same(template, Model<WorkoutTemplatePageModel>());
        }

        [Fact]
        public void TheMuscleMapListsTheExercisesOfTheChosenMuscle()
        {
            RegisterAndSignIn("j9@example.com");
            var map = OpenMenu<MuscleExerciseMapPageModel>(AppRes.MuscleMap);

            // Muscles are listed by name, and the first one is preselected, so Dumbbell curl shows
            // before any choice.
            Assert.Equal(new[] { "Biceps", "Chest", "Quadriceps", "Triceps" }, map.Muscles.Select(m => m.name));
            Assert.Equal(new[] { "Dumbbell curl" }, Names(map.Exercises));

            OnMainThread(() => map.Selectedmuscle = map.Muscles[2]);
            Assert.Equal(new[] { "Running", "Squat" }, Names(map.Exercises));
            // Quadriceps is drawn on the front map.
            Assert.Equal(("muscular_system_front.png", "muscle_main_4.png"), (map.MuscleMapPath, map.MainMusclesPath));

            OnMainThread(() => map.Selectedmuscle = map.Muscles[3]);
            Assert.Empty(map.Exercises);
            // Triceps has no exercises here but still switches the map to the back view.
            Assert.Equal("muscular_system_back.png", map.MuscleMapPath);

            OnMainThread(() => map.Selectedmuscle = map.Muscles[1]);
            // Muscles[1] is Chest, whose list is Bench press then Push-up, so index 1 opens
            // Push-up.
            OnMainThread(() => map.SelectedExercise = map.Exercises[1]);
            Until(() => Model<ExerciseDetailPageModel>().Exercise != null);
            Assert.Equal("Push-up", Model<ExerciseDetailPageModel>().Exercise.name);
        }

        [Fact]
        public async Task ACustomExerciseIsCreated_FoundInSearchAndDetail_Edited_AndDeletedOnlyWhenConfirmed()
        {
            RegisterAndSignIn("j10@example.com");
            var categories = OpenMenu<ExerciseCategoryPageModel>(AppRes.Exercises);
            OnMainThread(() => categories.SelectedItem = categories.ExerciseCategories.Single(c => c.id == 8));
            var biceps = Model<ExercisePageModel>();
            ExerciseSearchPageModel search = null;

            // From the category page (which preselects its category), then from the search page.
            foreach (var (name, category, muscle, equipment) in new[] { ("Cable curl", 8, 3, 3), ("Wall sit", 12, 4, 7) })
            {
                // The page model before creating, so the test can check that saving returns to it.
                var back = Model<FreshMvvm.FreshBasePageModel>();
                Tap(search?.CreateExerciseCommand ?? biceps.CreateExerciseCommand);
                var create = Model<CreateExercisePageModel>();
                Until(() => create.Exercise != null);
                // Opened from the biceps category, the form preselects category 8. Opened from
                // search, it preselects the first category.
                Assert.Same(search == null ? create.ExerciseCategorys.Single(c => c.id == 8) : create.ExerciseCategorys[0], create.SelectedExerciseCategory);
                create.Exercise.name = name;
                create.SelectedExerciseCategory = create.ExerciseCategorys.Single(c => c.id == category);
                create.SelectedMuscle = create.Muscles.Single(m => m.id == muscle);
                create.SelectedEquipment = create.Equipments.Single(m => m.id == equipment);
                Tap(create.SaveCommand);
                Assert.Same(back, Model<FreshMvvm.FreshBasePageModel>());
                // After the first exercise the search page is opened once. The second exercise is
                // created from it.
                if (search == null)
                {
                    Tap(biceps.SearchClick);
                    search = Model<ExerciseSearchPageModel>();
                    Until(() => !search.IsLoading && search.Exercises?.Count > 0);
                    OnMainThread(() => PopupNavigation.Instance.PopAllAsync());
                }
            }
            var stored = await new ixvaTec.Database.ixvaTecDB().GetExercisesAsync(true);
            // Custom ids start at 10000 and count up, and each Key is the id as text. Ordering by
            // id keeps the check independent of store order.
            Assert.Equal(new[] { (10000, "Cable curl", "10000", 8), (10001, "Wall sit", "10001", 12) }, stored.Select(e => (e.id, e.name, e.Key, e.ExerciseCategoryid)).OrderBy(e => e.id));
            Assert.All(stored, e => Assert.True(e.IsCustom));

            search.SearchText = "cable";
            Tap(search.FindExercises);
            Assert.Equal(new[] { "Cable curl" }, Names(search.Exercises));

            OnMainThread(() => search.SelectedExercise = search.Exercises[0]);
            var detail = Model<ExerciseDetailPageModel>();
            Until(() => detail.MainMusclesFrontPath != null);
            Assert.Equal(("Cable curl", "muscle_main_3.png"), (detail.Exercise.name, detail.MainMusclesFrontPath));

            Forms.DialogAnswers.Enqueue(AppRes.Edit.ToUpper());
            Tap(detail.EditCommand);
            var edit = Model<CreateExercisePageModel>();
            Until(() => edit.Muscles != null);
            // The edit form reuses the create page with the Edit header and reselects the stored
            // muscle 3.
            Assert.Equal((AppRes.Edit, 3), (edit.ModalHeader, edit.SelectedMuscle.id));
            edit.Exercise.name = "Cable biceps curl";
            Tap(edit.SaveCommand);
            Assert.Equal("Cable biceps curl", (await new AkavacheDB().Get<Exercise>("10000")).name);

            Forms.DialogAnswers.Enqueue(AppRes.Delete.ToUpper());
            // Declining the confirmation keeps both custom exercises.
            Forms.DialogAnswers.Enqueue(false);
            Tap(detail.EditCommand);
            Assert.Equal(2, (await new ixvaTec.Database.ixvaTecDB().GetExercisesAsync(true)).Count);

            Forms.DialogAnswers.Enqueue(AppRes.Delete.ToUpper());
            Forms.DialogAnswers.Enqueue(true);
            Tap(detail.EditCommand);
            Assert.Equal(new[] { "Wall sit" }, Names(await new ixvaTec.Database.ixvaTecDB().GetExercisesAsync(true)));
            // Deletion also removes the exercise from the in-memory catalogue, so a new search no
            // longer finds "cable".
            Assert.DoesNotContain(AkavacheDB.CacheExercises, e => e.id == 10000);
            Tap(search.FindExercises);
            Assert.Empty(search.Exercises);

            // A catalogue refresh from the backend (a new language in Settings) keeps the custom exercise.
            var settings = OpenMenu<SettingsPageModel>(AppRes.Settings);
            Forms.DialogAnswers.Enqueue(true);
            // Two confirmations are queued for the language change, which reloads the catalogue
            // from the backend.
            Forms.DialogAnswers.Enqueue(true);
            OnMainThread(() => settings.SelectedLanguage = settings.Languages.Single(l => l.Code == "de"));
            Assert.Equal(AppRes.AppLanguageInfo, Forms.LastAlert.Message);
            // The Exercises menu returns to its own navigation stack, whose top is still the
            // earlier search page. Popping it reaches the category page to open a fresh search.
            Assert.Same(search, OpenMenu<ExerciseSearchPageModel>(AppRes.Exercises));
            OnMainThread(() => Launcher.PageOnScreen.Navigation.PopAsync());
            Tap(Model<ExercisePageModel>().SearchClick);
            search = Model<ExerciseSearchPageModel>();
            Until(() => !search.IsLoading && search.Exercises?.Count > 0);
            search.SearchText = "wall";
            Tap(search.FindExercises);
            Assert.Equal(new[] { "Wall sit" }, Names(search.Exercises));
        }

        [Fact]
        public void SearchFilters_EachNarrows_InThePopup_AndItsResetRestoresTheList()
        {
            var search = OpenSearch("filters@example.com");
            Tap(search.FilterExercisesCmd);
            var popup = Assert.IsType<FilterExercisesPopupPage>(PopupNavigation.Instance.PopupStack.Last());
            // Picks set SelectedItem directly, so each assert checks that the popup filters the
            // list live.
            var combos = Descendants(popup).OfType<SfComboBox>().ToArray(); // category, equipment, force, mechanic
            // The item is looked up by name in the combo's own data source, so the exact catalogue
            // object is selected.
            void Pick(int combo, string name) => OnMainThread(() => combos[combo].SelectedItem = combos[combo].DataSource.Cast<BaseStatic>().Single(i => i.name == name));
            var reset = Descendants(popup).OfType<XFNumericUpDownEntry.Shared.ImageButton>().Single();

            Pick(0, "Chest");
            Assert.Equal(new[] { "Bench press", "Push-up" }, Names(search.Exercises));
            Pick(1, "Barbell");
            // Filters combine: Chest and Barbell leave only Bench press.
            Assert.Equal(new[] { "Bench press" }, Names(search.Exercises));
            TapOn(reset);
            // Reset clears the category and equipment, so the count is back to all five.
            Assert.Equal(5, search.TotalExerciseCount);

            Pick(2, "Push");
            Assert.Equal(new[] { "Bench press", "Push-up", "Squat" }, Names(search.Exercises));
            Pick(3, "Compound");
            // Push force, Compound mechanic and Body weight together leave only Push-up. Switching
            // the mechanic to Cardio next leaves nothing.
            Pick(1, "Body weight");
            Assert.Equal(new[] { "Push-up" }, Names(search.Exercises));
            Pick(3, "Cardio");
            Assert.Empty(search.Exercises);
            TapOn(reset);
            Assert.Equal(new[] { "Bench press", "Dumbbell curl", "Push-up", "Running", "Squat" }, Names(search.Exercises));

            // The rating range is not live: it applies only on the next search, which leaves the
            // two exercises rated 4 or more.
            search.RatingFrom = 4;
            Tap(search.FindExercises);
            Assert.Equal(new[] { "Bench press", "Squat" }, Names(search.Exercises));
            TapOn(reset);
            // Reset also restores the full rating range of 0 to 5.
            Assert.Equal((0f, 5f, 5), (search.RatingFrom, search.RatingTo, search.TotalExerciseCount));
        }

        [Fact]
        public async Task FavouriteToggle_MarksAndUnmarks_AndTheStoreFollows()
        {
            var search = OpenSearch("fav@example.com");
            var curl = search.Exercises.Single(e => e.name == "Dumbbell curl");
            var running = search.Exercises.Single(e => e.name == "Running");

            Tap(search.OnFavoriteClick, curl);
            Tap(search.OnFavoriteClick, running);
            // A second tap on the curl unmarks it, so only Running's id 105 stays stored.
            Tap(search.OnFavoriteClick, curl);

            Assert.False(curl.IsFavorite);
            Assert.True(running.IsFavorite);
            Assert.Equal(new[] { 105 }, await new AkavacheDB().Get<List<int>>("CacheExerciseFavs"));
            search.OnlyFavorites = true;
            Assert.Equal(new[] { "Running" }, Names(search.Exercises));
        }

        [Fact]
        public async Task ExerciseRating_AddsAUserOnce_ARerateReplacesTheScore_AndIsPostedToTheServer()
        {
            var search = OpenSearch("rating@example.com");
            OnMainThread(() => search.SelectedExercise = search.Exercises.Single(e => e.id == 101));
            var detail = Model<ExerciseDetailPageModel>();
            Until(() => detail.Exercise != null);

            foreach (var stars in new[] { 4, 5 })
            {
                Tap(detail.AddNewRatingCommand);
                var popup = Assert.IsType<RateUsPopupPage>(PopupNavigation.Instance.PopupStack.Last());
                popup.FindByName<Syncfusion.SfRating.XForms.SfRating>("rating").Value = stars;
                OnMainThread(() => Descendants(popup).OfType<Button>().Last().SendClicked());
                Assert.Empty(PopupNavigation.Instance.PopupStack);
            }

            var db = new AkavacheDB();
            // Only one rating is kept locally per exercise, so the second replaces the first.
            var mine = Assert.Single(await db.Get<List<EntityRating>>("UserExercisesRated"));
            Assert.Equal((101, 5), (mine.EntityId, mine.Rating));
            var shared = Assert.Single((await db.Get<List<EntityRating>>("CacheEntityRatings")).Where(r => r.EntityId == 101));
            // The shared totals count this user once: the catalogue's 4.5 over 2 users is a sum of
            // 9, and adding the final 5 gives 14 over 3. The replaced 4 is not counted.
            Assert.Equal((14, 3), (shared.Rating, shared.TotalUsers));
            var rated = AkavacheDB.CacheExercises.Single(e => e.id == 101);
            // The in-memory exercise carries the same totals, so its rating is 14 / 3, about 4.67.
            Assert.Equal((3, 14 / 3.0), (rated.TotalUsers, rated.Rating));
            // Posted with Basic auth, which goes to the service API.
            Until(() => ServerData()["Ratings"].AsArray().Count == 2);
            Assert.Equal(new[] { (101, 4), (101, 5) }, ServerData()["Ratings"].AsArray().Select(r => ((int)r["EntityId"], (int)r["Rating"])));
        }
    }
}
