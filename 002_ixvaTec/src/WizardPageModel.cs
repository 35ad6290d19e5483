/*
 * Entry page of the setup wizard: StartCommand pushes PersonalinfoPageModel without init data, so
 * that page loads its WizardModal from the cache or starts a new one.
 */
using System.Threading.Tasks;
using FreshMvvm;
using Xamarin.Forms;

namespace ixvaTec
{
    public class WizardPageModel : FreshBasePageModel
    {
        public Command StartCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await SaveAndNextPage();
                });
            }
        }

        private async Task SaveAndNextPage()
        {
            await CoreMethods.PushPageModel<PersonalinfoPageModel>();
        }

        public override void Init(object initData)
        {
            base.Init(initData);
        }
    }
}
