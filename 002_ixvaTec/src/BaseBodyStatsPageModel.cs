/*
 * Collects one body measurement at a time through a prompt popup and stores it in the shared
 * BodyStats record. GetPrompt records the prompt title, opens the popup with a matching unit
 * label, and listens for its result. OnCallback parses the entered text, and SaveMeasure writes it
 * into the field chosen by that same title. SaveBodyStats then persists the record under its name.
 * When the popup disappears, the listener is removed and the overridable ContinueWithWorkoutLog
 * hook runs.
 */
using System;
using System.Threading.Tasks;
using Fitness.Shared.Database;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Resx;
using Fitness.Shared.Helpers;
using Xamarin.Forms;
using ixvaTec.Database;
using ixvaTec.Components;
using Fitness.Shared.Components;
using Rg.Plugins.Popup.Extensions;

namespace ixvaTec
{
    public class BaseBodyStatsPageModel:BasePageModel
    {
		private BodyStats bodyStat;
		public BodyStats BodyStat
		{
			get { return bodyStat; }
			set
			{
				SetProperty(ref bodyStat, value);
			}
		}

		public string PopupTitle { get; set; }
		public bool ExistingBodyStat { get; set; }

		protected async Task GetPrompt(string title, string subtitle, double placeHolder, bool isUnitsVisible)
        {
			// Also sets Title and PopupTitle; OnCallback later reads PopupTitle to decide which
			// field receives the value.
			var unitString = GetFormatString(title);

			var popupPage = new PromptPopupPage(title, AppRes.Cancel, AppRes.Save, subtitle, placeHolder, true, unitString, isUnitsVisible);
			popupPage.Disappearing += async (sender, e) =>
			{
				popupPage.CallbackEvent -= OnCallback;
				await ContinueWithWorkoutLog();
			};
			await PopupEssentials.PromptDialogs.PushNewPopup(popupPage);
			popupPage.CallbackEvent += OnCallback;
		}

		private string GetFormatString(string title)
		{
			Title = PopupTitle = title;
			// The default unit is a length unit: feet when UnitSystemId is 2, otherwise
			// centimetres, which also applies when no preferences are loaded.
			var unitString = AkavacheDB.UserPreferences?.UnitSystemId == 2 ? AppRes.feetSign : AppRes.cmSign;
			if (title == AppRes.Calories)
			{
				unitString = "";
			}
			// Calories override the length unit with no unit and body fat with a percent sign.
			// Both weight titles use pounds or kilograms, decided by the same UnitSystemId test.
			if (title == AppRes.BodyFat)
			{
				unitString = "%";
			}
			else if (title == AppRes.Weight || title == AppRes.WeightInfo)
			{
				unitString = AkavacheDB.UserPreferences?.UnitSystemId == 2 ? AppRes.lbsSign : AppRes.kgSign;
			}
			return unitString;
		}
		private async void OnCallback(object sender, string e)
		{
			// A null result is ignored. Text that cannot be parsed leaves newValue at 0, so a
			// measurement of 0 is still saved.
			if (e != null)
			{
				double newValue = 0;
				try
				{
					newValue = Operations.GetDouble(e, 0d);
				}
				catch (Exception ex)
				{

				}
				SaveMeasure(newValue, PopupTitle);                
                // The toast shows the outcome of SaveBodyStats, which returns false after
                // reporting any exception.
                NotificationComponent.ShowToast(await SaveBodyStats() ? AppRes.Saved : AppRes.SaveFailed, false, "#000000");
			}

		}
        protected virtual Task ContinueWithWorkoutLog()
        {
            return Task.FromResult(true);
        }
        public async Task<bool> SaveBodyStats()
        {
            try
            {
                var db = new ixvaTecDB(); 
                // A new stat created on an earlier day is re-dated to now and renamed from today's
                // short date. For example, one created yesterday is saved under today's BodyStat_
                // key, because the name is the storage key.
                if (!ExistingBodyStat)
                {
                    if (BodyStat.DateCreatedLocal.Date != DateTimeOffset.Now.Date)
                    {
                        BodyStat.DateCreated = DateTime.Now;
                        BodyStat.name = "BodyStat_" + BodyStat.DateCreatedLocal.DateTime.ToString("d");
                    }

                }
                // The record takes the current unit system, and the user preferences are saved
                // before the stat itself.
                BodyStat.UnitSystemId = AkavacheDB.UserPreferences.UnitSystemId;
                await UserComponent.SaveUser(AkavacheDB.UserPreferences);
				return await db.SaveAsync(BodyStat, BodyStat.name);
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, "Body stat save", BodyStat);
                return false;
            }
        }

        /// <summary>
        /// Creates the record on first use, then compares name against the localized titles. Any
        /// title that matches none of them, WeightInfo included, writes to Weight.
        /// </summary>
        protected void SaveMeasure(double measure, string name)
        {
            if (BodyStat == null)
            {
                BodyStat = new BodyStats();
            }
            if (name == AppRes.Chest) { BodyStat.chest = measure; }
            else if (name == AppRes.Shoulders) { BodyStat.shoulders = measure; }
            else if (name == AppRes.Hip) { BodyStat.hip = measure; }
            else if (name == AppRes.LeftQuad) { BodyStat.LeftQuad = measure; }
            else if (name == AppRes.RightQuad) { BodyStat.RightQuad = measure; }
            else if (name == AppRes.LeftCalf) { BodyStat.LeftCalf = measure; }
            else if (name == AppRes.RightCalf) { BodyStat.RightCalf = measure; }
            else if (name == AppRes.LeftArm) { BodyStat.LeftArm = measure; }
            else if (name == AppRes.RightArm) { BodyStat.RightArm = measure; }
            else if (name == AppRes.Waist) { BodyStat.waist = measure; }            
            else if (name == AppRes.Weight) { BodyStat.Weight = measure; }
            else if (name == AppRes.Height) { BodyStat.height = measure; }
            else if (name == AppRes.Calories) { BodyStat.calories = measure; }
            else if (name == AppRes.LeftForearm) { BodyStat.LeftForearm = measure; }
            else if (name == AppRes.RightForearm) { BodyStat.RightForearm = measure; }            
            else if (name == AppRes.BodyFat) { BodyStat.Bodyfat = measure; }
            else if (name == AppRes.Neck) { BodyStat.neck = measure; }
            else
            {
                BodyStat.Weight = measure;
            }
        }
    }
}
