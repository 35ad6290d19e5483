/*
 * Backs an exercise search screen. It keeps every exercise loaded from the local database in
 * AllExercises and rebuilds the visible Exercises list from a copy of it whenever a search or
 * filter runs. Most filter setters call FindExercise themselves, so assigning a filter also runs a
 * search. The equipment, force and mechanic lookup lists are fetched only while they are empty,
 * and each gets a leading "All" entry with id 0 that the filter treats as no restriction. A
 * favorite toggle is applied to the exercise first and undone if the database write reports
 * failure.
 */
using Fitness.Shared.Database;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Helpers;
using Fitness.Shared.Resx;
using ixvaTec.Database;
using PopupEssentials;
using Rg.Plugins.Popup.Pages;
using Syncfusion.ListView.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using static Fitness.Shared.Components.NotificationComponent;
using Command = Xamarin.Forms.Command;
using SelectionMode = Syncfusion.ListView.XForms.SelectionMode;
using Severity = Fitness.Shared.Components.Severity;

namespace ixvaTec
{
    public class BaseExerciseSearchPageModel : BasePageModel
    {
        #region Attribute

        bool isSuperSet;
        SelectionMode listSelectionMode;
        ObservableCollection<Exercise> superSetExercises;
        private bool onlyFavorites;
        private bool onlyCustoms;
        private Equipment selectedEquipment;
        private ForceType selectedForce;
        private MechanicType selectedMechanicType;
        /// <summary>
        /// Created lazily by SearchCommand, so every read of that property returns the same
        /// instance.
        /// </summary>
        private Command<Exercise> searchCommand;

        #endregion

        public bool IsAlternativeSearch { get; set; }
        /// <summary>
        /// Set by LoadInitialFilters to true whenever the preferred language code is anything other
        /// than "en".
        /// </summary>
        public bool NameEnVisible { get; set; }

        public bool IsSuperSet
        {
            get => isSuperSet;
            set => SetProperty(ref isSuperSet, value);
        }

        /// <summary>
        /// A plain auto-property with no change notification, so every writer raises
        /// PropertyChanged for it by hand after assigning.
        /// </summary>
        public int TotalExerciseCount { get; set; }

        public SelectionMode ListSelectionMode
        {
            get => listSelectionMode;
            set => SetProperty(ref listSelectionMode, value);
        }

        /// <summary>
        /// RatingFrom and RatingTo bound an inclusive range. The defaults of 0 and 5 let any rating
        /// from 0 to 5 through.
        /// </summary>
        public float RatingFrom { get; set; }
        public float RatingTo { get; set; } = 5;

        
        #region Override Methods

        public override void Init(object initData)
        {
            base.Init(initData);

            // Assigned after base.Init, so this placeholder replaces any value the base class sets
            // there.
            SearchPlaceHolder = AppRes.SearchExercises;
        }

        /// <summary>
        /// A new Command is built on every read of this property. It flips IsFilterOpen, hides the
        /// label only when the filter is opening, then pushes the filter popup with this page model
        /// as its argument. Failures are reported together with both flags.
        /// </summary>
        public Command FilterExercisesCmd => new Command(async () =>
        {
            try
            {
                IsFilterOpen = !IsFilterOpen;
                if (IsLabelVisible && IsFilterOpen)
                {
                    IsLabelVisible = false;
                }
                await PromptDialogs.PushNewPopup(new FilterExercisesPopupPage(this));
            }
            catch (Exception e)
            {
                Fitness.Shared.Components.ExceptionComponent.Report(e, new Dictionary<string, object>() {
                    {nameof(IsFilterOpen),IsFilterOpen },
                    {nameof(IsLabelVisible),IsLabelVisible }
                });
            }
        });

        /// <summary>
        /// OnlyFavorites is cleared first, and that setter runs a search if the flag was true. Each
        /// later selection assignment can also trigger a search, through the setter rules below.
        /// </summary>
        public override void LoadInitialFilters(SelectedFilters selectedFilters = null, bool reset = false)
        {
            OnlyFavorites = false;
            
            if (ExerciseCategories != null)
            {
                // Category and equipment take selectedFilters first, then the current selection,
                // then the first entry. For example, with reset false, selectedFilters null and no
                // current category, the result is ExerciseCategories[0]. With reset true it is
                // always index 0.
                SelectedExerciseCategory = reset ? ExerciseCategories[0] : selectedFilters?.ExerciseCategory ?? SelectedExerciseCategory ?? ExerciseCategories[0];
                RaisePropertyChanged(nameof(SelectedExerciseCategory));
            }

            if (ExerciseEquipments != null)
            {
                SelectedEquipment = reset ? ExerciseEquipments[0] : selectedFilters?.Equipment ?? SelectedEquipment ?? ExerciseEquipments[0];
                RaisePropertyChanged(nameof(SelectedEquipment));
            }
            if (Forces != null)
            {
                // Unlike category and equipment, force and mechanic type ignore selectedFilters;
                // they keep the current selection or fall back to index 0.
                SelectedForce = reset ? Forces[0] : SelectedForce ?? Forces[0];
                RaisePropertyChanged(nameof(SelectedForce));
            }
            if (MechanicTypes != null)
            {
                SelectedMechanicType = reset ? MechanicTypes[0] : SelectedMechanicType ?? MechanicTypes[0];
                RaisePropertyChanged(nameof(SelectedMechanicType));
            }
            
            RaisePropertyChanged(nameof(OnlyFavorites));
            NameEnVisible = Settings.PreferredLanguageCode != "en";
            RaisePropertyChanged(nameof(NameEnVisible));
        }


        #endregion

        public List<ForceType> Forces { get; set; }

        public List<MechanicType> MechanicTypes { get; set; }

        internal void RemoveSuperSetExercise(Exercise selectedItem)
        {
            SuperSetExercises?.Remove(selectedItem);
        }

        public List<Equipment> ExerciseEquipments { get; set; }
        public ObservableCollection<Exercise> Exercises { get; set; }
        public List<Exercise> AllExercises { get; set; }
        /// <summary>
        /// Assignments are silently dropped unless ListSelectionMode is already Multiple, so set
        /// the mode before assigning this collection.
        /// </summary>
        public ObservableCollection<Exercise> SuperSetExercises
        {
            get => superSetExercises;
            set
            {
                if (ListSelectionMode == SelectionMode.Multiple)
                    SetProperty(ref superSetExercises, value);
            }
        }
        public bool OnlyFavorites
        {
            get => onlyFavorites;
            // A search runs only when the value actually changes. The else branch stores the same
            // value again.
            set
            {
                if (onlyFavorites != value)
                {
                    onlyFavorites = value;
                    FindExercise(true);
                }
                else
                    onlyFavorites = value;
            }
        }

        public bool OnlyCustoms
        {
            get => onlyCustoms;
            set
            {
                if (onlyCustoms != value)
                {
                    onlyCustoms = value;
                    FindExercise(true);
                }
                else
                    onlyCustoms = value;
            }
        }

        public Equipment SelectedEquipment
        {
            get => selectedEquipment;
            // Values are compared by id, so a different instance with the same id does not search.
            // The first assignment, from null, never searches. Clearing a set equipment to null
            // does search, because value?.id is then null.
            set
            {
                if (selectedEquipment != null && selectedEquipment.id != value?.id)
                {
                    selectedEquipment = value;
                    FindExercise(true);
                }
                else
                    selectedEquipment = value;
            }
        }

        public ForceType SelectedForce
        {
            get => selectedForce;
            // Follows the same rule as SelectedEquipment: a search runs only when a previous force
            // was set and the id differs.
            set
            {
                if (selectedForce != null && selectedForce?.id != value?.id)
                {
                    selectedForce = value;
                    FindExercise(true);
                }
                else
                    selectedForce = value;
            }
        }

        public MechanicType SelectedMechanicType
        {
            get => selectedMechanicType;
            // Follows the same rule as SelectedEquipment for mechanic types.
            set
            {
                if (selectedMechanicType != null && selectedMechanicType?.id != value?.id)
                {
                    selectedMechanicType = value;
                    FindExercise(true);
                }
                else
                    selectedMechanicType = value;
            }
        }


        /// <summary>
        /// Navigates to the detail page, passing only the exercise id as init data.
        /// </summary>
        public Command OnDetailsClick => new Command<Exercise>(async (exercise) => await CoreMethods.PushPageModel<ExerciseDetailPageModel>(exercise.id));

        /// <summary>
        /// Passes applyFilter true, so this search runs even while IsLoading is set.
        /// </summary>
        public Command FindExercises => new Command(() => FindExercise(true));
        public Command<Exercise> SearchCommand
        {
            get
            {
                // Can execute only when SearchText has more than three characters: "push"
                // qualifies, "pus" does not. It calls FindExercise with applyFilter false, so it
                // does nothing while IsLoading is true.
                return searchCommand ?? (searchCommand = new Command<Exercise>((obj) => FindExercise(), (obj) => !string.IsNullOrEmpty(SearchText) && SearchText.Length > 3));
            }
        }

        public async Task GetExerciseForceTypes()
        {
            var db = new ixvaTecDB();
            // The database is queried only while Forces is null or empty. If the query returns
            // nothing, Forces is left unchanged.
            if (Forces == null || Forces.Count == 0)
            {
                var list = await db.GetAllForceTypesAsync();
                if (list?.Count > 0)
                {
                    // The id 0 entry is the "All" choice. FindExercise applies the force filter
                    // only for ids greater than 0.
                    var v = new ForceType { id = 0, name = AppRes.All };

                    Forces = list.ToList();
                    Forces?.Insert(0, v);
                    RaisePropertyChanged(nameof(Forces));
                }
            }
        }

        public async Task GetExerciseMechanicTypes()
        {
            var db = new ixvaTecDB();
            // Mirrors GetExerciseForceTypes: it loads once while empty and prepends an id 0 "All"
            // entry.
            if (MechanicTypes == null || MechanicTypes.Count == 0)
            {
                var list = await db.GetAllMechanicTypesAsync();
                if (list?.Count > 0)
                {
                    var v = new MechanicType { id = 0, name = AppRes.All };

                    MechanicTypes = list.ToList();
                    MechanicTypes?.Insert(0, v);
                    RaisePropertyChanged(nameof(MechanicTypes));
                }
            }
        }

        public async Task GetExerciseEquipments()
        {
            using var db = new ixvaTecDB();
            if (ExerciseEquipments == null || ExerciseEquipments.Count == 0)
            {
                var list = await db.GetAllEquipmentsAsync();
                if (list?.Count > 0)
                {
                    var v = new Equipment { id = 0, name = AppRes.All };

                    ExerciseEquipments = list.ToList();
                    ExerciseEquipments?.Insert(0, v);
                    // Turns each stored image name into an embedded-resource path. The "All" entry
                    // has no imageurl and is skipped. Because this block runs only when the list
                    // was empty, the prefix is added once per load.
                    ExerciseEquipments = ExerciseEquipments?.Select(e =>
                    {
                        if (e.imageurl != null)
                        {
                            e.imageurl = "resource://ixvaTec.Images.Equipments." + e.imageurl;
                        }

                        return e;
                    })?.ToList();
                    RaisePropertyChanged(nameof(ExerciseEquipments));
                }
            }
        }

        public override Task FindAsync()
        {
            // Always searches with filters applied, bypassing the IsLoading guard.
            return FindExercise(true);
        }

        public Task<bool> FindExercise(bool applyFilter = false)
        {
            Fitness.Shared.Components.EventComponent.TrackEvent(nameof(FindExercise));

            using var db = new ixvaTecDB();
            // The search runs only if exercises are loaded and either loading is finished or
            // applyFilter is true. Otherwise nothing changes and the method still returns a
            // completed true.
            if (AllExercises?.Count > 0 && (!IsLoading | applyFilter))
            {
                try
                {
                    var orderByName = true;
                    // Works on a copy, so AllExercises itself is never reordered or reduced.
                    var filteredList = AllExercises.ToList();

                    if (!string.IsNullOrWhiteSpace(SearchText))
                    {
                        filteredList = FullTextSearch(filteredList);

                        // Keeps the relevance order produced by FullTextSearch instead of the
                        // alphabetical sort applied later.
                        orderByName = false;

                    }

                    //Filter by additional items
                    if (SelectedEquipment?.id > 0)
                    {
                        // Each remaining filter applies only for ids above 0, so an "All"
                        // selection skips it. An exercise whose Equipments is null would throw
                        // here; the catch reports it and leaves Exercises as it was.
                        filteredList = filteredList?.Where(i => i.Equipments.Any(e => e.id == SelectedEquipment.id))?.ToList();
                    }
                    if (SelectedExerciseCategory?.id > 0)
                    {
                        filteredList = filteredList?.Where(i => i.ExerciseCategoryid == SelectedExerciseCategory.id).ToList();
                    }
                    if (selectedForce?.id > 0)
                    {
                        filteredList = filteredList?.Where(i => i.ForceTypeId == selectedForce.id).ToList();
                    }
                    if (selectedMechanicType?.id > 0)
                    {
                        filteredList = filteredList?.Where(i => i.MechanicTypeId == selectedMechanicType.id).ToList();
                    }
                    if (OnlyCustoms)
                    {
                        filteredList = filteredList?.Where(i => i.IsCustom == true).ToList();
                    }
                    if (OnlyFavorites)
                    {
                        filteredList = filteredList?.Where(i => i.IsFavorite == true).ToList();
                    }

                    if (filteredList != null)
                    {
                        //Rating filter
                        filteredList = filteredList.Where(f => f.Rating >= RatingFrom  && f.Rating <= RatingTo).ToList();

                        if (orderByName)
                            filteredList = filteredList.OrderBy(e => e.name).ToList();

                        // Replaces the whole collection instead of editing it, so bindings are
                        // refreshed through the PropertyChanged that follows.
                        Exercises = new ObservableCollection<Exercise>(filteredList);
                        RaisePropertyChanged(nameof(Exercises));

                        TotalExerciseCount = Exercises.Count();
                        RaisePropertyChanged(nameof(TotalExerciseCount));
                    }
                }
                catch (Exception e)
                {
                    Fitness.Shared.Components.ExceptionComponent.Report(e, new Dictionary<string, object>
                    { {nameof(SearchText),SearchText },
                    {nameof(selectedForce),selectedForce?.id },
                    {nameof(selectedMechanicType),selectedMechanicType?.id },
                    {nameof(SelectedExerciseCategory),SelectedExerciseCategory?.id },
                    {nameof(SelectedEquipment),SelectedEquipment?.id },
                    { nameof(OnlyFavorites),OnlyFavorites },
                    { nameof(OnlyCustoms),OnlyCustoms }
                });
                }
            }
            return Task.FromResult(true);
        }

        /// <summary>
        /// The local FindbyTerm matches text case-insensitively as a substring of name, nameEN or
        /// the category name. It lists matches with shorter names first, so closer matches lead.
        /// </summary>
        private List<Exercise> FullTextSearch(List<Exercise> filteredList)
        {
            List<Exercise> FindbyTerm(List<Exercise> m, string text)
            {
                return m?.Where(o => o.name.ToLower().Contains(text.ToLower())
                                  || (o.nameEN != null && o.nameEN.ToLower().Contains(text.ToLower()))
                                  || (o.ExerciseCategory != null && o.ExerciseCategory.name?.ToLower().Contains(text.ToLower()) == true))
                                  .OrderBy(e => e.name.Length).ToList();
            }

            try
            {
                //Search Text
                var strings = SearchText.Trim().Split(new char[0], StringSplitOptions.RemoveEmptyEntries);
                // Matches for the whole phrase come first in the result, ahead of matches on
                // single words.
                var exactMatchFound = FindbyTerm(filteredList, SearchText);

                // Single-word searches skip this block, since the phrase match already covers
                // them.
                if (strings != null && strings.Length > 1)
                {
                    var multiMatchFound = new List<Exercise>();
                    foreach (var keyword in strings)
                    {
                        var exitedData = FindbyTerm(filteredList, keyword);
                        if (exitedData?.Count > 0)
                        {
                            multiMatchFound.AddRange(exitedData);
                        }
                    }

                    //Searched with items having most match count
                    if (multiMatchFound?.Count > 0)
                    {
                        // Each word adds its matches to the list, so an exercise appears once per
                        // matching word. Grouping counts those appearances and orders by count
                        // descending, and Distinct then keeps one copy. For "bench press", an
                        // exercise matching both words (count 2) comes ahead of one matching only
                        // "press" (count 1).
                        multiMatchFound = multiMatchFound.GroupBy(e => e).Select(g => new { exercise = g, count = g.Count() }).OrderByDescending(result => result.count).Select(result => result.exercise).SelectMany(e => e).Distinct()?.ToList();

                        if (exactMatchFound == null)
                            exactMatchFound = new List<Exercise>();

                        // Word matches are appended after the phrase matches. Distinct below keeps
                        // each exercise's first position, so phrase matches stay in front.
                        exactMatchFound.AddRange(multiMatchFound);
                    }
                }

                if (exactMatchFound != null)
                {
                    filteredList = exactMatchFound.Distinct().ToList();
                }
            }
            catch (Exception e)
            {
                // On an exception the input list is returned unchanged, so the search behaves as
                // if no text had been entered.
                Fitness.Shared.Components.ExceptionComponent.Report(e, nameof(SearchText), SearchText);
            }
            return filteredList;
        }


        /// <summary>
        /// Replaces AllExercises with a fresh database read and shows every exercise ordered by
        /// name, ignoring the current filters until FindExercise runs again.
        /// </summary>
        protected async Task<bool> GetAllExercises()
        {
            using var db = new ixvaTecDB();
            AllExercises = await db.GetExercisesAsync();

            //Order By Name
            Exercises = new ObservableCollection<Exercise>(AllExercises.OrderBy(e => e.name));
            RaisePropertyChanged(nameof(Exercises));

            TotalExerciseCount = Exercises != null ? Exercises.Count() : 0;
            RaisePropertyChanged(nameof(TotalExerciseCount));
            return true;
        }

        /// <summary>
        /// Like the other commands here, a new instance is built on each read.
        /// </summary>
        public Command OnFavoriteClick => new Command<Exercise>(async (exercise) => await FavoriteExercise(exercise));

        async Task FavoriteExercise(Exercise exercise)
        {
            try
            {
                // The flag is flipped before the database call, so the UI updates at once. It is
                // flipped back only when NewFavoriteExercise returns false.
                exercise.IsFavorite = !exercise.IsFavorite;

                using var db = new ixvaTecDB();
                if (!await db.NewFavoriteExercise(exercise.id))
                {
                    exercise.IsFavorite = !exercise.IsFavorite;

                    ShowToast(AppRes.Error);
                }

            }
            catch (Exception e)
            {
                // If the call throws instead, the toggled flag is kept and the exception is only
                // reported. The list is not re-filtered in either case, so an active OnlyFavorites
                // filter is not reapplied here.
                Fitness.Shared.Components.ExceptionComponent.Report(e);
            }
        }
    }
}
