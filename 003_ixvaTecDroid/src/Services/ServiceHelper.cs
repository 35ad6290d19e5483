// Once a watch connects or the sets-play service starts, the open sets page listens to "UpdateLog" (watch messages and
// the notification's buttons).
using Xamarin.Forms;

namespace ixvaTec.Droid.Services
{
    public static class ServiceHelper
    {
        public static void StartNotificationMode(bool isWatch) =>
            (DependencyService.Get<IBaseSetsLogPageModel>() as BaseSetsLogPageModel)?.GetNotificationMode(true, isWatch);
    }
}
