/*
 * Bindable exercise entry. Setting Title or Name raises PropertyChanged through NotifyUIBase, but
 * setting DisplayOrder raises nothing.
 */
using Xamarin.Forms;

namespace ixvaTec.Helpers.Models
{
    public class ExerciseDetailModel : NotifyUIBase
    {
        private string title;
        private string name;
        public string Title
        {
            get { return title; }
            set { title = value;  RaisePropertyChanged(); }
        }
        public int DisplayOrder { get; set; }

        public string Name
        {
            get { return name; }
            set { name = value; RaisePropertyChanged(); }
        }

    }
}
