/*
 * Lists supplements with text search and a three-level rating filter. On each appearance it tracks
 * an event and calls the base GetInitialData, and GetData loads all supplements, shows them sorted
 * by descending rating and sets the total count. FindAsync runs the base full-text search over the
 * full list and falls back to substring matching on several text fields. It then applies the
 * selected rating and replaces the shown collection. Picking a rating through the green, yellow or
 * red commands runs FindAsync at once.
 */
using Fitness.Shared.Components;
using ixvaTec.Components;
using ixvaTec.Database;
using Fitness.Shared.Database;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Resx;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Common = Xamarin.Forms.Internals;

namespace ixvaTec
{
    public class SupplementsPageModel : BasePageModel
    {
        public SelectedFilters SelectedFilters { get; set; }
        public List<Supplement> AllSupplements { get; private set; }
        public ObservableCollection<Supplement> Supplements { get; private set; }
        private Supplement selectedItem;
        public Supplement SelectedItem
        {
            get
            {
                return selectedItem;
            }
            set
            {
                selectedItem = value;
            }
        }


        /// <summary>
        /// 0 means no rating filter. The setter ignores values of 0 or less, so the rating stays at
        /// the last picked color.
        /// </summary>
        private int selectedRating;
        /// <summary>
        /// Green maps to rating 3, yellow to 2 and red to 1; each getter builds a new Command.
        /// </summary>
        public Command GreenSelected
        {
            get
            {
                return new Command(() =>
                {
                    SelectedRating = 3;
                });
            }
        }
        public Command YellowSelected
        {
            get
            {
                return new Command(() =>
                {
                    SelectedRating = 2;
                });
            }
        }
        public Command RedSelected
        {
            get
            {
                return new Command(() =>
                {
                    SelectedRating = 1;
                });
            }
        }
        public int SelectedRating
        {
            get
            {
                return selectedRating;
            }
            set
            {
                if (value > 0)
                {
                    selectedRating = value;
                    // FindAsync is started without awaiting; its body runs synchronously and
                    // returns a completed task.
                    var ignored = FindAsync();
                }
            }
        }

        public SupplementsPageModel(INavigation navigation)
        {
            _navigation = navigation;
        }
        public SupplementsPageModel(bool isFreshmvvm = true)
        {
            // Resolves INavigation from the DependencyService instead of taking it as an argument.
            _navigation = Xamarin.Forms.DependencyService.Get<INavigation>();
        }

        public override void Init(object initData)
        {
            base.Init(initData);
            SearchPlaceHolder = AppRes.FindSupplement;
        }

        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            EventComponent.TrackEvent(nameof(SupplementsPageModel));
            await GetInitialData();

        }
        public override async Task GetData()
        {
            var db = new ixvaTecDB(true);
            AllSupplements = await db.GetAllSupplementsAsync();
            // If the database returns null or an empty list, Supplements and TotalCount keep their
            // earlier values.
            if (AllSupplements?.Count > 0)
            {
                Supplements = new ObservableCollection<Supplement>(AllSupplements.OrderByDescending(e => e.Rating));
                RaisePropertyChanged(nameof(Supplements));
                TotalCount = Supplements.Count();
                RaisePropertyChanged(nameof(TotalCount));
            }
        }

        public override Task FindAsync()
        {
            try
            {
                // Search does nothing until Supplements has been loaded, and it does nothing while
                // IsLoading is true.
                if (Supplements != null && IsLoading == false)
                {
                    var searchResults = FullTextSearch<Supplement>(AllSupplements);
                    // The fallback runs only when full-text search finds nothing for non-blank
                    // text. It is a case-insensitive substring match on benefits, common dose,
                    // category name and usage timing. A null field throws there, and the exception
                    // goes to the catch.
                    if (searchResults.Count() == 0 && !string.IsNullOrWhiteSpace(SearchText))
                    {
                        searchResults = AllSupplements.Where(p => p.Benefits.ToLower().Contains(SearchText.ToLower()) ||
                                   p.CommonDose.ToLower().Contains(SearchText.ToLower()) ||
                                   p.SupplementCategory.name.ToLower().Contains(SearchText.ToLower()) ||
                                   p.UsageTiming.ToLower().Contains(SearchText.ToLower()));
                    }
                    // The rating filter applies after both searches; for example, a rating of 2
                    // keeps only yellow entries.
                    if (SelectedRating > 0)
                    {
                        searchResults = searchResults.Where(s => s.Rating == SelectedRating);
                    }
                    if (searchResults != null)
                    {
                        // Unlike GetData, the results keep the search order and are not re-sorted
                        // by rating.
                        Supplements = new ObservableCollection<Supplement>(searchResults);
                        RaisePropertyChanged(nameof(Supplements));
                        TotalCount = Supplements.Count();
                        RaisePropertyChanged(nameof(TotalCount));
                    }
                }
            }
            catch (Exception ex)
            {
                Fitness.Shared.Components.ExceptionComponent.Report(ex);
            }

            // Always returns a completed task; errors are reported rather than thrown to the
            // caller.
            return Task.FromResult(true);
        }
    }
}
