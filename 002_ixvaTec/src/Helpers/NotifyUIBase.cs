/*
 * Base for bindable models. CallerMemberName fills in the caller's property name, and nothing is
 * raised when there are no subscribers.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ixvaTec.Helpers
{
    public class NotifyUIBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void RaisePropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
    
}
