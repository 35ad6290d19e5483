/*
 * View model for the popup that creates a custom program. The constructor builds the week choices
 * and levels, hides sharing, and sets up SaveClick, which is enabled only once a name, a level and
 * a week count are chosen. Saving writes the new program to the local database, then pushes its
 * kanban page through the default FreshMvvm navigation service.
 */
using Fitness.Shared.Components;
using Fitness.Shared.Database;
using Fitness.Shared.Database.Akavache;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Database.Model.Shared;
using Fitness.Shared.Helpers;
using Fitness.Shared.Resx;
using FreshMvvm;
using ixvaTec.Database;
using PopupEssentials;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Forms;
using Settings = Fitness.Shared.Helpers.Settings;

namespace ixvaTec
{
    public class NewProgramPopupPageModel : BaseNewPageModel
    {
        /// <summary>
        /// The setter calls ChangeCanExecute so the Save button's enabled state is re-evaluated
        /// whenever a week count is chosen. Until SaveClick is assigned in the constructor, setting
        /// this would fail.
        /// </summary>
        Week _totalWeeks;
        public Week totalWeeks
        {
            get
            {
                return _totalWeeks;
            }
            set
            {
                _totalWeeks = value;
                RaisePropertyChanged(nameof(totalWeeks));
                SaveClick.ChangeCanExecute();
            }
        }
        public List<Week> Weeks { get; set; }

        public NewProgramPopupPageModel():base()
        {
            GetWeeks();
            GetLevels(true);
            IsShareVisible = false;
            RaisePropertyChanged(nameof(IsShareVisible));
            SaveClick = new Command(async () =>
            {
                // Navigation happens only when a program was saved; SaveDataAsync returns null
                // otherwise.
                Program program = await SaveDataAsync();
                if (program != null)
                {
                    await FreshIOC.Container.Resolve<IFreshNavigationService>(FreshMvvm.Constants.DefaultNavigationServiceName).PushPage(FreshPageModelResolver.ResolvePageModel<ProgramKanbanPageModel>(program));
                }
            },
            () =>
            {
                return !string.IsNullOrWhiteSpace(Name) && SelectedLevel != null && totalWeeks != null;
            });
        }

        void GetWeeks()
        {
            Weeks = new List<Week>();
            // Runs while i < 52, so it yields 51 entries, 1 through 51, each with the number as
            // both id and name.
            for (int i = 1; i< 52; i++)
            {
                Weeks.Add(new Week { id = i, name = i.ToString() });
            }
            RaisePropertyChanged(nameof(Weeks));
        }

        /// <summary>
        /// Without a week count, shows a warning toast and returns null. Otherwise it builds a
        /// custom program with no workouts mapped yet.
        /// </summary>
        protected async Task<Program> SaveDataAsync()
        {
            if(totalWeeks != null)
            {
                var db = new ixvaTecDB(false);
                Program program = new Program
                {
                    UserId = Settings.UserAuthId,
                    DateModified = DateTime.Now,
                    DateCreated = DateTime.Now,
                    description = Description,
                    isCustom = true, 
                    totalWeeks = totalWeeks.id,
                    ProgramWorkoutTypeId = 1,
                    programWorkoutMappings = new List<ProgramWorkoutMapping>(),
                    imageurl = "icon.png",
                    deleted = false
                };
                program.name = string.IsNullOrWhiteSpace(Name) ? "Program" : Name;
                // The key joins the raw Name, not the "Program" fallback, with the current time
                // formatted in the current culture. Two saves with the same name therefore differ
                // only by their timestamp text.
                program.Key = Name + "_" + DateTime.Now.ToString(CultureInfo.CurrentCulture);
                program.level = SelectedLevel.name;
                await db.SaveAsync(program, program.Key);
                return program;
            }
            else
            {
                NotificationComponent.ShowToast(AppRes.TotatlWeeksWarning);
                return null;
            }
        }
    }
}
