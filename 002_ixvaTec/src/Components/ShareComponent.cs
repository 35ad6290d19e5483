/*
 * Exports either a workout or a logged workout to PDF once storage write permission is granted.
 * Both overloads record an analytics event and request the permission. Only on Granted do they
 * pass the grouped exercises to the file helper. A denial shows an alert, while an Unknown status
 * shows nothing. Exceptions are reported with the workout or log attached and shown as a
 * save-failed toast.
 */
using Fitness.Shared.Database.Akavache;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Helpers;
using ixvaTec.Helpers.File;
using Xamarin.Essentials;
using Fitness.Shared.Components;
using Fitness.Shared.Resx;
using FreshMvvm;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;

namespace ixvaTec.Components
{
    public class ShareComponent
    {
        /// <summary>
        /// This overload ignores the helper's result, so it shows no extra error toast after an
        /// export that did not throw.
        /// </summary>
        public async Task CreatePDF(List<WorkoutExercisesGrouped> workoutExercises, Workout workout, IPageModelCoreMethods userDialog)
        {
            try
            {
                Fitness.Shared.Components.EventComponent.TrackEvent("CreatePDFWorkout");
                var status = await PermissionComponent.GetPermissions<Permissions.StorageWrite>(new Permissions.StorageWrite());
                // Unknown is left without an alert. Any other non-granted status, such as Denied,
                // tells the user that storage access was refused.
                if (status == PermissionStatus.Granted)
                {
                    var file = new ixvaTec.Helpers.File.File();
                    await file.GetPdfDoc(workoutExercises, workout);
                }
                else if(status != PermissionStatus.Unknown) 
                    await userDialog.DisplayAlert(AppRes.StorageDenied, AppRes.TryAgain, AppRes.OK);
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, "Pdf Workout", workout);
                NotificationComponent.ShowToast(AppRes.SaveFailed, false);
            }
        }

        /// <summary>
        /// Unlike the workout overload, this one tracks success. Every path that does not end in a
        /// successful PDF shows an error toast. That includes a denied or Unknown permission, an
        /// exception, and the helper returning false.
        /// </summary>
        public async Task CreatePDF(List<WorkoutLogExercisesGrouped> workoutExercises, WorkoutLog workoutLog, IPageModelCoreMethods userDialog)
        {
            bool succes = false;
            try
            {
                Fitness.Shared.Components.EventComponent.TrackEvent("CreatePDFWorkoutLog");
                var status = await PermissionComponent.GetPermissions<Permissions.StorageWrite>(new Permissions.StorageWrite());
                if (status == PermissionStatus.Granted)
                {
                    var file = new ixvaTec.Helpers.File.File();
                    succes = await file.GetPdfDoc(workoutExercises, workoutLog);
                }
                else if (status != PermissionStatus.Unknown) 
                    await userDialog.DisplayAlert(AppRes.StorageDenied, AppRes.TryAgain, AppRes.OK);
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, "Pdf WorkoutLog", workoutLog);
                NotificationComponent.ShowToast(AppRes.SaveFailed, false);
            }
            // On the exception path this toast follows the save-failed toast, so two messages
            // appear.
            if (!succes) NotificationComponent.ShowToast(AppRes.Error, true);
        }
    }
}
