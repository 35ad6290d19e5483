/*
 * Picks a data template for each bound item: a GoalWorkoutProgram gets WorkoutDataTemplate unless
 * its IsProgram flag is set, in which case it gets ProgramDataTemplate.
 */
using ixvaTec.Models;

namespace ixvaTec.Pages.TemplateControls
{
    public class GoalWorkoutProgramTemplateControl: Xamarin.Forms.DataTemplateSelector
    {
        public Xamarin.Forms.DataTemplate WorkoutDataTemplate { get; set; }
        public Xamarin.Forms.DataTemplate ProgramDataTemplate { get; set; }

        protected override Xamarin.Forms.DataTemplate OnSelectTemplate(object item, Xamarin.Forms.BindableObject container)
        {
            var x = item as GoalWorkoutProgram;

            if (x != null)
            {
                if (!x.IsProgram)
                {
                    return WorkoutDataTemplate;
                }
                else
                {
                    return ProgramDataTemplate;
                }
            }

            // Any other item type, or a null item, falls through to here and gets no template.
            return null;
        }
    }
}
