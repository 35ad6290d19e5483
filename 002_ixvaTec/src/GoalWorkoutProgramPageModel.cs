/*
 * Shows the workouts and programs linked to one goal as a single list, and opens the entry the
 * user picks. Init takes SelectedFilters from the navigation data, and GetData loads cached
 * workouts and programs from ixvaTecDB. GetData keeps the ones tagged with that goal, maps them to
 * GoalWorkoutProgram rows in GoalWorkoutProgramsList, and publishes them through RaiseResult.
 * FindAsync later narrows that stored list by search text, level, gender and the programs-only
 * switch, then republishes it, so GetData must have run first. Selecting a row looks up the full
 * Workout or Program by Id in the lists GetData kept, and pushes its page.
 */
using FreshMvvm;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Models;
using Fitness.Shared.Resx;
using Fitness.Shared.Components;
using Fitness.Shared.Database;
using Fitness.Shared.Controls;
using ixvaTec.Database;
using ixvaTec.Models;
using ixvaTec.Pages;
using Syncfusion.SfDataGrid.XForms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace ixvaTec
{
    public class GoalWorkoutProgramPageModel : BasePageModel
    {
        GoalWorkoutProgram selectedItem;
        bool programsOnly;
        public bool ProgramsOnly
        {
            get { return programsOnly; }
            // The filters run again only when the value actually changes; assigning the same value
            // does nothing else.
            set { if (programsOnly != value) { programsOnly = value; FindAsync(); } else programsOnly = value; }
        }

        public ObservableCollection<GoalWorkoutProgram> GoalWorkoutPrograms { get; set; }
        public SelectedFilters SelectedFilters { get; set; }
        /// <summary>
        /// Kept from the last GetData so that a selected row's Id can be resolved back to its full
        /// workout or program.
        /// </summary>
        public List<Fitness.Shared.Database.Model.Workout> Workouts { get; set; }
        public List<Fitness.Shared.Database.Model.Program> Programs { get; set; }
        public GoalWorkoutProgram SelectedItem
        {
            get { return selectedItem; }
            set
            {
                selectedItem = value;

                // Setting a non-null item runs the selection command at once; setting null opens
                // nothing.
                if (selectedItem != null)
                    SelectedWorkoutCommand.Execute(selectedItem);
            }
        }

        public Command<GoalWorkoutProgram> SelectedWorkoutCommand
        {
            get
            {
                return new Command<GoalWorkoutProgram>(async selected =>
                {
                    try
                    {
                        // The lookup uses SelectedItem's IsProgram and Id. Single throws if no
                        // entry or more than one entry has that Id, and the catch below then
                        // reports the error instead of navigating.
                        if (SelectedItem.IsProgram)
                        {
                            // If GetData has not loaded the list yet, selecting a row does
                            // nothing.
                            if (Programs != null)
                            {
                                var program = Programs.Where(w => w.id == SelectedItem.Id).Single();

                                await CoreMethods.PushPageModel<ProgramKanbanPageModel>(program, false, true);

                            }
                        }
                        else
                        {
                            if (Workouts != null)
                            {
                                var workout = Workouts.Where(w => w.id == SelectedItem.Id).Single();

                                await CoreMethods.PushPageModel<WorkoutTemplatePageModel>(workout, false, true);
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        ExceptionComponent.Report<object>(ex, new Dictionary<string, object>() { { nameof(SelectedItem), SelectedItem } }, Severity.Regular);
                    }
                });
            }
        }

        public GoalWorkoutProgramPageModel(Xamarin.Forms.INavigation navigation)
        {
            _navigation = navigation;
        }
        public override async void Init(object initData)
        {
            base.Init(initData);

            SearchPlaceHolder = AppRes.SearchWorkouts;
            IsTagVisible = true;

            if (initData != null)
            {
                // The cast uses as, so init data of any other type leaves SelectedFilters null,
                // and GetData then yields an empty list.
                SelectedFilters = initData as SelectedFilters;
            }

            try
            {
                await GetData();

            }
            catch (Exception ex)
            {
                ExceptionComponent.Report<string>(ex, "init Workouttemplates crash");
            }
        }

        protected async override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            try
            {
                await GetDataAndFilters(false, false);
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report<string>(ex, "init GoalWorkoutProgramPageModel crash");
            }
        }

        /// <summary>
        /// Holds the unfiltered rows for the current goal. FindAsync always starts from this list,
        /// not from the displayed collection, so clearing a filter brings hidden rows back.
        /// </summary>
        List<GoalWorkoutProgram> GoalWorkoutProgramsList { get; set; }
        public override async Task GetData()
        {
            // Reset first, so a failed load below still publishes an empty or partial list rather
            // than earlier rows.
            GoalWorkoutProgramsList = new List<GoalWorkoutProgram>();
            var db = new ixvaTecDB(true);

            try
            {
                Workouts = await db.GetAllCacheWorkoutsAsync();

                if (Workouts?.Count > 0)
                {
                    // Rows are built only when a goal id above zero is set; otherwise the list
                    // stays empty. Workouts flagged IsProgramOnly are left out, and missing set or
                    // exercise counts and lock flags default to 0 and false.
                    if (SelectedFilters?.GoalId > 0)
                        GoalWorkoutProgramsList = Workouts.Where(w => !w.IsProgramOnly && w.Goals != null &&
                        w.Goals.Any(g => g.id == SelectedFilters.GoalId)).
                            Select(w =>
                            {
                            return new GoalWorkoutProgram()
                            {
                            GoalId = SelectedFilters.GoalId,
                            Id = w.id,
                            IsProgram = false,
                            name = w.name,
                            totalSets = w.totalSets ?? 0,
                            LevelId = w.LevelId,
                            imageurl = w.imageurl,
                            totalExercises = w.totalExercises ?? 0,
                            totalTime = w.totalTime,
                            isLocked = w.isLocked ?? false,
                            GenderId = w.GenderId,
                            };
                            }).ToList();
                }

                Programs = await db.GetAllCacheProgramsWithChildrenAsync();

                if (Programs?.Count > 0)
                {
                    if (SelectedFilters?.GoalId > 0)
                    {
                        // Program goals are compared directly with the goal id, while workout
                        // goals are compared through each goal's id. Matching programs are
                        // appended after the workouts.
                        var progs = Programs.Where(w => w.Goals != null && w.Goals.Any(g => g == SelectedFilters.GoalId)).Select(w =>
                          new GoalWorkoutProgram()
                          {
                              GoalId = SelectedFilters.GoalId,
                              Id = w.id,
                              IsProgram = true,
                              name = w.name,
                              isLocked = w.isLocked ?? false,
                              LevelId = w.LevelId,
                              imageurl = w.imageurl,
                              totalWeeks = w.totalWeeks,
                              GenderId = w.GenderId

                          }).ToList();

                        if (progs?.Count > 0)
                        {
                            GoalWorkoutProgramsList.AddRange(progs);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // The displayed collection is attached as context. Execution then continues, so
                // any rows gathered before the failure are still published.
                ExceptionComponent.Report(ex, $"{nameof(GoalWorkoutPrograms)}:", GoalWorkoutPrograms);
            }

            RaiseResult(GoalWorkoutProgramsList);
        }

        public override Task FindAsync()
        {
            try
            {
                // Does nothing until GetData has published a first result, and does nothing while
                // IsLoading is set.
                if (GoalWorkoutPrograms != null && !IsLoading)
                {
                    var goalWorkoutPrograms = new List<GoalWorkoutProgram>();

                    var search = FullTextSearch().ToList();

                    if (search?.Count > 0)
                    {
                        goalWorkoutPrograms.AddRange(search);
                    }

                    // Rows with LevelId 0 pass every level filter, and rows with GenderId 0
                    // likewise pass the gender filter below.
                    if (SelectedLevel?.id > 0 && goalWorkoutPrograms != null)
                    {
                        goalWorkoutPrograms = goalWorkoutPrograms.Where(p => p.LevelId == SelectedLevel.id || p.LevelId == 0).ToList();
                    }

                    if (SelectedGender?.id > 0 && goalWorkoutPrograms != null)
                    {
                        goalWorkoutPrograms = goalWorkoutPrograms.Where(p => p.GenderId == SelectedGender.id || p.GenderId == 0).ToList();
                    }

                    // Applied last, this keeps only the program rows.
                    if (ProgramsOnly)
                    {
                        goalWorkoutPrograms = goalWorkoutPrograms.Where(p => p.IsProgram).ToList();
                    }

                    RaiseResult(goalWorkoutPrograms);
                }

            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex);
            }
            // All the work above is synchronous, so a completed task is returned.
            return Task.FromResult(true);
        }

        void RaiseResult(List<GoalWorkoutProgram> goalWorkoutPrograms)
        {
            // OrderBy is stable, so unlocked rows (false) come before locked ones, and each group
            // keeps its incoming order, such as search relevance.
            GoalWorkoutPrograms = new ObservableCollection<GoalWorkoutProgram>(goalWorkoutPrograms?.OrderBy(e => e.isLocked));
            RaisePropertyChanged(nameof(GoalWorkoutPrograms));

            // TotalCount mirrors the number of published rows, and is 0 when there are none.
            TotalCount = GoalWorkoutPrograms?.Count > 0 ? GoalWorkoutPrograms.Count() : 0;
            RaisePropertyChanged(nameof(TotalCount));
        }

        IEnumerable<GoalWorkoutProgram> FullTextSearch()
        {
            var BaseItems = GoalWorkoutProgramsList;
            IEnumerable<GoalWorkoutProgram> goalWorkoutPrograms = BaseItems;

            // With blank search text, the full stored list is returned unchanged.
            if (!string.IsNullOrWhiteSpace(SearchText))
            {
                // Split breaks on whitespace and drops the empty terms that runs of spaces would
                // give, since an empty term matches every name; the whole-text match ignores the
                // outer spaces.
                string[] seeds = SearchText.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);

                // Rows whose name contains the whole trimmed phrase, ignoring case, come first,
                // sorted by name.
                var result = BaseItems?.Where(i => i.name.ToLower().Contains(SearchText.Trim().ToLower()))
                     .OrderBy(e => e.name).ToList();

                // With several terms, each row is collected once for every term it matches, so the
                // number of its copies counts its hits.
                if (seeds.Length > 1)
                {
                    List<GoalWorkoutProgram> newResult = new List<GoalWorkoutProgram>();
                    foreach (var searchTerm in seeds)
                    {
                        var find = BaseItems?.Where(i => i.name.ToLower().Contains(searchTerm.ToLower()))
                                      .OrderBy(e => e.name).ToList();
                        if (find.Any())
                        {
                            newResult.AddRange(find);
                        }
                    }
                    if (newResult?.Count > 0)
                    {
                        // Grouping by item and sorting by group size puts rows that match more
                        // terms first, and the stable sort keeps first-seen order on ties.
                        // Example: "full body" over Full Body Blast, Body Pump and Full Stretch
                        // gives the phrase match Full Body Blast, then the term rows Full Body
                        // Blast (2 hits), Full Stretch and Body Pump (1 each).
                        newResult = newResult.GroupBy(e => e)
                        .Select(g => new { item = g, count = g.Count() })
                        .OrderByDescending(result => result.count)
                        .Select(result => result.item)
                        .SelectMany(e => e).Distinct().ToList();

                        result.AddRange(newResult);
                    }
                }

                // Distinct keeps each row at its first position, so phrase matches stay ahead of
                // rows that only match terms; the example ends as Full Body Blast, Full Stretch,
                // Body Pump.
                goalWorkoutPrograms = result.Distinct();
            }

            return goalWorkoutPrograms;
        }

        /// <summary>
        /// Same test as the workout query in GetData. It reads SelectedFilters.GoalId without a
        /// null check, so SelectedFilters must be set.
        /// </summary>
        bool GetWorkout(Fitness.Shared.Database.Model.Workout w)
        {
            return !w.IsProgramOnly && w.Goals != null && w.Goals.Any(g => g.id == SelectedFilters.GoalId);
        }

        /// <summary>
        /// Same mapping as the workout query in GetData, with missing counts and lock flag
        /// defaulting to 0 and false.
        /// </summary>
        GoalWorkoutProgram ToGoalWorkoutProgram(Fitness.Shared.Database.Model.Workout w)
        {
            return new GoalWorkoutProgram()
            {
                GoalId = SelectedFilters.GoalId,
                Id = w.id,
                IsProgram = false,
                name = w.name,
                totalSets = w.totalSets ?? 0,
                LevelId = w.LevelId,
                imageurl = w.imageurl,
                totalExercises = w.totalExercises ?? 0,
                totalTime = w.totalTime,
                isLocked = w.isLocked ?? false,
                GenderId = w.GenderId
            };
        }

        /// <summary>
        /// Same test as the program query in GetData, and it likewise needs SelectedFilters to be
        /// set.
        /// </summary>
        bool GetProgram(Fitness.Shared.Database.Model.Program w)
        {
            return w.Goals != null && w.Goals.Any(g => g == SelectedFilters.GoalId);
        }
        GoalWorkoutProgram ToGoalWorkoutProgram(Fitness.Shared.Database.Model.Program w)
        {
            return new GoalWorkoutProgram()
            {
                GoalId = SelectedFilters.GoalId,
                Id = w.id,
                IsProgram = true,
                name = w.name,
                isLocked = w.isLocked ?? false,
                LevelId = w.LevelId,
                imageurl = w.imageurl,
                totalWeeks = w.totalWeeks,
                GenderId = w.GenderId
            };
        }
    }
}
