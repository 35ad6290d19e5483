/*
 * Lets the user pick a muscle and shows a front or back body map, a highlight image for that
 * muscle and the exercises that work it. When the view appears, default images are set and, if the
 * list is empty, muscles load from ixvaTecDB and the first is selected. Setting Selectedmuscle
 * runs the SelectedMuscle command, which calls GetMuscleImageAndExercises to swap both images and
 * rebuild Exercises. Choosing an exercise pushes its detail page with the exercise id.
 */
using Fitness.Shared.Components;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Database.Model.Shared;
using Fitness.Shared.Resx;
using ixvaTec.Database;
using ixvaTec.Pages;
using PopupEssentials;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ixvaTec
{
    public class MuscleExerciseMapPageModel : BaseExercisePageModel
    {
        #region "Properties"
        public ObservableCollection<Muscle> Muscles { get; set; }
        public ObservableCollection<Exercise> Exercises { get; set; }
        Muscle selectedmuscle;
        public Muscle Selectedmuscle
        {
            get { return selectedmuscle; }
            set
            {
                if (value != null)
                {
                    selectedmuscle = value;
                    // The command ignores its argument and reads the selectedmuscle field, so the
                    // field has to be assigned first, as here.
                    SelectedMuscle.Execute(selectedmuscle);
                }
            }

        }
        Exercise selectedExercise;
        public Exercise SelectedExercise
        {
            get
            {
                return selectedExercise;
            }
            set
            {
                if (value != null)
                {
                    selectedExercise = value;
                    CoreMethods.PushPageModel<ExerciseDetailPageModel>(selectedExercise.id);
                    RaisePropertyChanged("selectedExercise");
                }

            }
        }

        string muscleMapPath;
        public string MuscleMapPath
        {
            get
            {

                return muscleMapPath;
            }
            set
            {
                // Null is ignored, so once a map path is set it can't be cleared.
                if (value != null)
                {
                    muscleMapPath = value;

                }
            }
        }
        public string MainMusclesPath { get; set; }
        #endregion "Properties"

        #region Methods

        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            // Defaults apply only while no image was set, so later appearances keep the images of
            // the current muscle.
            if (MuscleMapPath == null)
            {
                this.MuscleMapPath = "muscular_system_front.png";
                RaisePropertyChanged("MuscleMapPath");
            }
            if (MainMusclesPath == null)
            {
                this.MainMusclesPath = "muscle_main_2.png";
                RaisePropertyChanged("MainMusclesPath");
            }
            // Muscles load once; later appearances reuse the list.
            if (Muscles == null || Muscles.Count == 0)
            {
                await this.GetMuscles();
            }
        }
        public Command<Muscle> SelectedMuscle
        {
            get
            {
                return new Command<Muscle>(async (selected) =>
                {
                    await GetMuscleImageAndExercises();
                    RaisePropertyChanged("Selectedmuscle");
                });
            }
        }
        protected async Task<bool> GetMuscles()
        {
            // The loading dialog is disposed at the end of the using block, so it closes even when
            // the query throws and the catch reports it.
            using (await Dialogs.Create(AppRes.Loading))
            {

                try
                {
                    using (var db = new ixvaTecDB(true))
                    {
                        var result = await db.GetAllMusclesAsync();
                        if (result?.Count > 0)
                        {
                            // The second OrderBy re-sorts by name; because LINQ ordering is
                            // stable, muscles with equal names stay in is_front order.
                            this.Muscles = new ObservableCollection<Muscle>(result.OrderBy(i => i.is_front).OrderBy(i => i.name));
                            // Assigning through the property runs the command, which loads this
                            // muscle's images and exercises.
                            this.Selectedmuscle = this.Muscles[0];
                            RaisePropertyChanged("Muscles");
                            RaisePropertyChanged("Selectedmuscle");
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionComponent.Report(ex);
                }
            }
            return true;
        }

        public async Task GetMuscleImageAndExercises()
        {
            if (selectedmuscle != null)
            {
                if (selectedmuscle.is_front == true)
                {
                    this.MuscleMapPath = "muscular_system_front.png";
                }
                else if (selectedmuscle.is_front == false)
                {
                    this.MuscleMapPath = "muscular_system_back.png";
                }
                // The highlight image is named after the muscle id: id 7 gives muscle_main_7.png.
                MainMusclesPath = "muscle_main_" + selectedmuscle.id.ToString() + ".png";
                var db = new ixvaTecDB();
                var data = await db.GetExercisesAsync();
                // Every exercise is read and filtered in memory, matching muscles by name rather
                // than by id, then sorted by name.
                Exercises = new ObservableCollection<Exercise>(data.Where(e => e.Muscles.Any(m => m.name == Selectedmuscle.name)).OrderBy(e => e.name));
                RaisePropertyChanged("Exercises");
                RaisePropertyChanged("MainMusclesPath");
                RaisePropertyChanged("MuscleMapPath");

            }
        }
        #endregion
    }


}
