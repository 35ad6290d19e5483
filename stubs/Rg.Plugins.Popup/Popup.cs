// Stand-in for Rg.Plugins.Popup: a popup stack kept in memory; pushing a page raises its Appearing, popping it raises Disappearing.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public IPopupAnimation Animation { get; set; }
        public bool CloseWhenBackgroundIsClicked { get; set; } = true;
        protected virtual Task OnAppearingAnimationEndAsync() => Task.CompletedTask;
        internal Task AppearingAnimationEnd() => OnAppearingAnimationEndAsync();
    }
}

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
        Task PopAllAsync(bool animate = true);
        Task PopAllAsync<T>(bool animate = true);
        Task RemovePageAsync(PopupPage page, bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupStackNavigation();

        class PopupStackNavigation : IPopupNavigation
        {
            readonly List<PopupPage> stack = new List<PopupPage>();

            public IReadOnlyList<PopupPage> PopupStack => stack.ToList();

            public async Task PushAsync(PopupPage page, bool animate = true)
            {
                stack.Add(page);
                page.Parent = Application.Current;
                page.SendAppearing();
                await page.AppearingAnimationEnd();
            }

            /// <summary>
            /// An empty stack makes popping a no-op here, whereas Rg.Plugins.Popup throws when no
            /// popup is on the stack.
            /// </summary>
            public Task PopAsync(bool animate = true) =>
                stack.Count == 0 ? Task.CompletedTask : RemovePageAsync(stack[stack.Count - 1], animate);

            public async Task PopAllAsync(bool animate = true)
            {
                foreach (var page in stack.ToList())
                    await RemovePageAsync(page, animate);
            }

            public async Task PopAllAsync<T>(bool animate = true)
            {
                foreach (var page in stack.Where(p => p is T).ToList())
                    await RemovePageAsync(page, animate);
            }

            /// <summary>
            /// A page that is not on the stack is silently ignored here, where Rg.Plugins.Popup
            /// throws; the animate flag is ignored and no Animation runs.
            /// </summary>
            public Task RemovePageAsync(PopupPage page, bool animate = true)
            {
                if (stack.Remove(page))
                {
                    page.SendDisappearing();
                    page.Parent = null;
                }
                return Task.CompletedTask;
            }
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtension
    {
        public static Task PushPopupAsync(this INavigation navigation, PopupPage page, bool animate = true) =>
            PopupNavigation.Instance.PushAsync(page, animate);

        public static Task PopAllPopupAsync<T>(this INavigation navigation, bool animate = true) =>
            PopupNavigation.Instance.PopAllAsync<T>(animate);

        public static Task RemovePopupPageAsync(this INavigation navigation, PopupPage page, bool animate = true) =>
            PopupNavigation.Instance.RemovePageAsync(page, animate);
    }
}

namespace Rg.Plugins.Popup.Enums
{
    public enum MoveAnimationOptions { Center, Left, Right, Top, Bottom }
}

namespace Rg.Plugins.Popup.Animations
{
    public interface IPopupAnimation { }

    public class ScaleAnimation : IPopupAnimation
    {
        public uint DurationIn { get; set; }
        public uint DurationOut { get; set; }
        public Easing EasingIn { get; set; }
        public Easing EasingOut { get; set; }
        public Enums.MoveAnimationOptions PositionIn { get; set; }
        public Enums.MoveAnimationOptions PositionOut { get; set; }
        public double ScaleIn { get; set; }
        public double ScaleOut { get; set; }
    }
}
