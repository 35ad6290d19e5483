using System.Drawing;
using System.Threading.Tasks;

namespace ixvaTec
{
    // Done by the platform head, asked for through DependencyService.
    public interface INavigationBarColor
    {
        void SetStatusBarColor(Xamarin.Forms.Color color);
    }

    public interface IInAppReview
    {
        void LaunchReview();
    }

    public interface IUpdateManager
    {
        Task<bool> CheckUpdateAsync();
    }

    public interface ILocationFetcher
    {
        PointF GetCoordinates(Xamarin.Forms.View view);
    }

    public interface ITextToSpeechRenderer
    {
        void SetAudioSettings();
    }

    // The live sets page models register themselves under these.
    public interface IBaseSetsLogPageModel { }
    public interface IPausePageModel { }
}
