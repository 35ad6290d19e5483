/*
 * Filters a loaded list of programs for display. FindAsync starts from the inherited full-text
 * search over ListPrograms. It narrows that result by the selected level, then by the selected
 * gender and, when ShowOnlyOfflineData is set, to programs whose IsInRemote is false. It then
 * publishes the result as AllPrograms together with TotalCount. Init sets the search placeholder
 * text for programs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Fitness.Shared.Components;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Resx;

namespace ixvaTec
{
    public class BaseProgramsPageModel : BasePageModel
    {
        public ObservableCollection<Program> AllPrograms { get; set; }
        public List<Program> ListPrograms { get; set; }

        bool dataGridIsEnabled;
        public bool IsSchedule { get; set; }
        public bool DataGridIsEnabled
        {
            get { return dataGridIsEnabled; }
            set
            {
                dataGridIsEnabled = value;
                RaisePropertyChanged(nameof(DataGridIsEnabled));
            }
        }



        public override void Init(object initData)
        {
            base.Init(initData);
            SearchPlaceHolder = AppRes.SearchProgram;
        }

        public override Task FindAsync()
        {
            try
            {
                // While loading, or before ListPrograms is set, nothing changes, and the previous
                // AllPrograms and TotalCount stay as they were.
                if (ListPrograms != null && !IsLoading)
                {
                    IEnumerable<Program> list = FullTextSearch(ListPrograms);

                    if (SelectedLevel?.id > 0 && ListPrograms != null)
                    {
                        // Id 1 maps to Beginner, 2 to Intermediate and any other positive id to
                        // Advanced. Id 0 or no selection skips this filter. Matching ignores case,
                        // and programs with a null level never match.
                        var levelName = SelectedLevel.id == 1 ? "Beginner" : SelectedLevel.id == 2 ? "Intermediate" : "Advanced";
                        list = list.Where(p => p.level?.ToLower() == levelName.ToLower());
                    }

                    if (SelectedGender?.id > 0 && ListPrograms != null)
                    {
                        // Id 1 selects Man and any other positive id selects Woman. Programs
                        // marked manwoman pass either choice.
                        var genderName = SelectedGender.id == 1 ? "Man" : "Woman";
                        list = list.Where(p => p.gender.ToLower() == genderName.ToLower() || p.gender.ToLower() == "manwoman");
                    }
                    
                    if (ShowOnlyOfflineData)
                    {
                        list = list?.Where(p => p.IsInRemote is false).ToList();
                    }

                    if(list is null)
                        list = new List<Program>();

                    // A new collection replaces the old one instead of being edited in place, so
                    // the explicit notification is what makes bindings reload it.
                    AllPrograms = new ObservableCollection<Program>(list);
                    RaisePropertyChanged(nameof(AllPrograms));
                    TotalCount = AllPrograms.Count();
                    RaisePropertyChanged(nameof(TotalCount));
                }
            }
            catch (Exception e)
            {
                // Errors are reported and swallowed, and the method still returns a completed
                // task.
                ExceptionComponent.Report<object>(e);
            }
            // The filtering runs synchronously, so an already completed task is returned.
            return Task.FromResult(true);


        }
    }
}
