/*
 * Wizard step collecting age, training level, session length and gender. The constructor fills the
 * time options and levels and builds SaveClick, whose can-execute check needs a positive age, a
 * chosen time and a chosen level; the Age and SelectedTotalTime setters re-run that check. Init
 * takes the WizardModal from navigation data or the cache, creates a new one if neither exists,
 * and copies its age and level into the page. Saving writes the choices back, tracks events,
 * stores the model under "WizardModal" and pushes the goal page with it.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using Xamarin.Forms;
using Fitness.Shared.Database;
using Fitness.Shared.Resx;
using Fitness.Shared.Database.Akavache;
using Fitness.Shared.Components;
using ixvaTec.Database.Akavache;

namespace ixvaTec
{
    public class PersonalinfoPageModel : BaseNewPageModel
    {
        public WizardModal WizardModal { get; set; }
        public List<TotalTimes> TotalTimes { get; set; }
        int age;
        public int Age
        {
            get { return age; }
            set
            {
                age = value;
                RaisePropertyChanged("Age");
                // Re-evaluates the save command so the button enables as soon as all three
                // required values are present.
                SaveClick.ChangeCanExecute();
            }
        }

        public bool ManSelected { get; set; }
        public bool WomanSelected { get; set; }

        TotalTimes selectedTotalTime;
        public TotalTimes SelectedTotalTime
        {
            get
            {
                return selectedTotalTime;
            }
            set
            {
                selectedTotalTime = value;
                RaisePropertyChanged("SelectedTotalTime");
                SaveClick.ChangeCanExecute();
            }
        }
        public PersonalinfoPageModel()
        {
            GetTimes();
            GetLevels();
            SaveClick = new Command(async () =>
            {
                await SaveAndNextPage();
            }, () =>
            {
                // For example Age 0, or no time chosen, keeps the button disabled.
                return Age > 0 && SelectedTotalTime != null && SelectedLevel != null;
            });
        }

        public async override void Init(object initData)
        {
            base.Init(initData);
            if (initData != null && initData is WizardModal)
                WizardModal = (WizardModal)initData;
            else
            {
                var db = new AkavacheDB();
                var wzModel = await db.Get<WizardModal>("WizardModal");
                WizardModal = wzModel;
            }

            if (WizardModal == null)
                WizardModal = new WizardModal();

            Age = WizardModal.Age;
            SelectedLevel = WizardModal.Level;
            AssignButton = true;
            // Man is selected by default on every Init whatever GenderId was stored; the
            // auto-property does not notify, so the change is raised by hand.
            ManSelected = true;
            RaisePropertyChanged("ManSelected");
        }

        async Task SaveAndNextPage()
        {
            var db = new AkavacheDB();
            if (WizardModal != null)
            {
                WizardModal.Age = Age;
                WizardModal.Level = SelectedLevel;
                // The can-execute check requires a chosen time before the button can run this, so
                // selectedTotalTime is set here.
                WizardModal.TimeInMins = selectedTotalTime.value;
                // GenderId is 2 when the woman option is selected and 1 otherwise; GoalPageModel
                // shows male images for 1.
                WizardModal.GenderId = WomanSelected ? 2 : 1;
                EventComponent.TrackEvent("GenderSelection-Wizard", "GenderID", WizardModal.GenderId.ToString());
                var eventProperties = new Dictionary<string, string>
                {
                    { "Age", Age.ToString() },
                    { "Level", SelectedLevel.name }
                };
                EventComponent.TrackEvent("PersonalInfo-Wizard", eventProperties);
                if (await db.Save(WizardModal, "WizardModal"))
                    await CoreMethods.PushPageModel<GoalPageModel>(WizardModal);
                else
                    await CoreMethods.PopToRoot();
            }
            else
                await CoreMethods.PopToRoot();
        }

        /// <summary>
        /// Builds 35 options from 5 to 175 minutes in steps of 5, each with id and value equal to
        /// the minutes; labels show minutes below 60, whole hours alone at 60 or 120, and otherwise
        /// hours then minutes, e.g. 95 becomes "1", the hour sign, then "35" and the minute sign.
        /// </summary>
        public void GetTimes()
        {

            TotalTimes = new List<TotalTimes>();
            for (int i = 5; i < 180; i += 5)
            {
                int hours = i / 60;
                if (hours > 0)
                {
                    int remainings = i % 60;
                    if (remainings > 0)
                        TotalTimes.Add(new TotalTimes() { id = i, name = hours.ToString() + " " + AppRes.hourSignLong + remainings.ToString() + " " + AppRes.minSignLong, value = i });
                    else
                        TotalTimes.Add(new TotalTimes() { id = i, name = hours.ToString() + " " + AppRes.hourSignLong, value = i });
                }
                else
                    TotalTimes.Add(new TotalTimes() { id = i, name = i.ToString() + " " + AppRes.minSignLong, value = i });
            }
            RaisePropertyChanged("TotalTimes");
        }
    }
}
