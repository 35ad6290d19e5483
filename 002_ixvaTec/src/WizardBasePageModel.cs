/*
 * Page model base adding an AssignButton flag that raises property-changed on every assignment,
 * even an unchanged value.
 */
using FreshMvvm;

namespace ixvaTec
{
    public class WizardBasePageModel : FreshBasePageModel
    {
        bool assignButton;
        public bool AssignButton
        {
            get { return assignButton; }
            set
            {
                assignButton = value;
                RaisePropertyChanged("AssignButton");
            }
        }
    }
}
