/*
 * Holds the editable fields of a new-item form in a modal page model: a name, a description, a
 * chosen level and a save command. Setting Name or SelectedLevel raises its change notification
 * and then asks SaveClick to re-evaluate whether it can run, so a bound save button updates as the
 * form is filled. GetLevels supplies the level choices.
 */
using System.Collections.Generic;
using Fitness.Shared.Database;
using Fitness.Shared.Resx;
using FreshMvvm;
using ixvaTec.Components;
using Xamarin.Forms;
using static FreshMvvm.FreshBasePageModel;

namespace ixvaTec
{
    public class BaseNewPageModel : BaseModalPageModel
    {
        public bool IsShareVisible { get; set; }

        bool assignButton;
        public bool AssignButton
        {
            get { return assignButton; }
            set
            {
                assignButton = value;
                this.RaisePropertyChanged("AssignButton");
            }
        }

        Level selectedLevel;
        public Level SelectedLevel
        {
            get { return selectedLevel; }
            set
            {
                selectedLevel = value;
                this.RaisePropertyChanged("SelectedLevel");
                // SaveClick is called without a null check, so it must be assigned before this
                // setter or the Name setter first runs.
                SaveClick.ChangeCanExecute();
            }
        }

        public List<Level> Levels { get; set; }

        public string Description { get; set; }

        string name;
        public string Name
        {
            get => name;
            set
            {
                name = value;
                this.RaisePropertyChanged("Name");
                SaveClick.ChangeCanExecute();
            }
        }


        public Command SaveClick { get; set; }

        /// <summary>
        /// Rebuilds Levels from scratch on each call, with ids 1 to 3 and an id 0 "all levels"
        /// entry first when withAll is true. For example, GetLevels(false) yields three entries
        /// starting at id 1.
        /// </summary>
        public void GetLevels(bool withAll = true)
        {
            Levels = new List<Level>();

            if (withAll)
            {
                Levels.Add(new Level { id = 0, name = AppRes.AllLevels });
            }
            Levels.Add(new Level { id = 1, name = AppRes.Beginner });
            Levels.Add(new Level { id = 2, name = AppRes.Intermediate });
            Levels.Add(new Level { id = 3, name = AppRes.Advanced });

            // Levels has a plain auto-property setter, so the notification is raised here, after
            // the list is filled.
            this.RaisePropertyChanged("Levels");
        }



    }
}
