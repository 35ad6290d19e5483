// Stand-in for XamFormsAnimations: each animation sets its end values on the view at once and completes; nothing repeats.
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace XamFormsAnimations
{
    public enum EasingType { Linear, SinOut, SinInOut, BounceIn, BounceOut }

    public abstract class AnimationBase : BindableObject
    {
        public string Duration { get; set; } = "1000";
        public int Delay { get; set; }
        public EasingType Easing { get; set; }
        public bool RepeatForever { get; set; }

        /// <summary>
        /// Duration, Delay and Easing are ignored here. The library plays the change over Duration,
        /// after Delay, with the chosen easing.
        /// </summary>
        internal virtual void Apply(VisualElement element) { }
    }

    public class FadeToAnimation : AnimationBase
    {
        public double Opacity { get; set; }
        internal override void Apply(VisualElement element) => element.Opacity = Opacity;
    }

    public class ScaleToAnimation : AnimationBase
    {
        public double Scale { get; set; }
        internal override void Apply(VisualElement element) => element.Scale = Scale;
    }

    public class TranslateToAnimation : AnimationBase
    {
        public double TranslateX { get; set; }
        public double TranslateY { get; set; }
        internal override void Apply(VisualElement element)
        {
            element.TranslationX = TranslateX;
            element.TranslationY = TranslateY;
        }
    }

    public class RotateToAnimation : AnimationBase
    {
        public double Rotation { get; set; }
        internal override void Apply(VisualElement element) => element.Rotation = Rotation;
    }

    // These end where they start, so there is nothing to set.
    public class HeartAnimation : AnimationBase { }
    public class FlipAnimation : AnimationBase { }
    public class JumpAnimation : AnimationBase { }

    public class StoryBoard : AnimationBase
    {
        private readonly List<AnimationBase> _animations;

        public StoryBoard(List<AnimationBase> animations) => _animations = animations;

        internal override void Apply(VisualElement element) => _animations.ForEach(a => a.Apply(element));
    }

    public static class AnimationExtensions
    {
        public static Task Animate(this VisualElement element, AnimationBase animation)
        {
            animation.Apply(element);
            return Task.CompletedTask;
        }
    }
}
