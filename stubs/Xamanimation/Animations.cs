// Stand-in for the NuGet package Xamanimation (not served here): only the members the app uses.
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamanimation
{
    /// <summary>An animation of one element (Target), run through Forms' own ViewExtensions animations.</summary>
    public abstract class AnimationBase : BindableObject
    {
        public static readonly BindableProperty TargetProperty =
            BindableProperty.Create(nameof(Target), typeof(VisualElement), typeof(AnimationBase), null);
        public static readonly BindableProperty DurationProperty =
            BindableProperty.Create(nameof(Duration), typeof(uint), typeof(AnimationBase), 1000u);
        public static readonly BindableProperty EasingProperty =
            BindableProperty.Create(nameof(Easing), typeof(Easing), typeof(AnimationBase), Easing.Linear);
        public static readonly BindableProperty DelayProperty =
            BindableProperty.Create(nameof(Delay), typeof(int), typeof(AnimationBase), 0);

        public VisualElement Target
        {
            get => (VisualElement)GetValue(TargetProperty);
            set => SetValue(TargetProperty, value);
        }

        /// <summary>Milliseconds.</summary>
        public uint Duration
        {
            get => (uint)GetValue(DurationProperty);
            set => SetValue(DurationProperty, value);
        }

        public Easing Easing
        {
            get => (Easing)GetValue(EasingProperty);
            set => SetValue(EasingProperty, value);
        }

        /// <summary>Milliseconds to wait before starting.</summary>
        public int Delay
        {
            get => (int)GetValue(DelayProperty);
            set => SetValue(DelayProperty, value);
        }

        /// <summary>Runs the animation; the task ends when it has finished.</summary>
        public async Task Begin()
        {
            if (Delay > 0)
                await Task.Delay(Delay);
            await BeginAnimation();
        }

        protected abstract Task BeginAnimation();
    }

    public class FadeToAnimation : AnimationBase
    {
        public double Opacity { get; set; }

        protected override Task BeginAnimation()
            => Target == null ? Task.CompletedTask : Target.FadeTo(Opacity, Duration, Easing);
    }

    public class FadeInAnimation : AnimationBase
    {
        protected override Task BeginAnimation()
        {
            if (Target == null) return Task.CompletedTask;
            Target.Opacity = 0;
            return Target.FadeTo(1, Duration, Easing);
        }
    }

    public class ScaleToAnimation : AnimationBase
    {
        public double Scale { get; set; }

        protected override Task BeginAnimation()
            => Target == null ? Task.CompletedTask : Target.ScaleTo(Scale, Duration, Easing);
    }

    public class TranslateToAnimation : AnimationBase
    {
        public double TranslateX { get; set; }
        public double TranslateY { get; set; }

        protected override Task BeginAnimation()
            => Target == null ? Task.CompletedTask : Target.TranslateTo(TranslateX, TranslateY, Duration, Easing);
    }

    /// <summary>Turns the element in around its Y axis from 75 degrees while fading it in.</summary>
    public class TurnstileInAnimation : AnimationBase
    {
        protected override Task BeginAnimation()
        {
            if (Target == null) return Task.CompletedTask;
            Target.RotationY = 75;
            Target.Opacity = 0;
            return Task.WhenAll(Target.RotateYTo(0, Duration, Easing), Target.FadeTo(1, Duration, Easing));
        }
    }

    /// <summary>Runs its animations one after another.</summary>
    [ContentProperty(nameof(Animations))]
    public class StoryBoard : AnimationBase
    {
        public List<AnimationBase> Animations { get; } = new List<AnimationBase>();

        protected override async Task BeginAnimation()
        {
            foreach (var animation in Animations)
                await animation.Begin();
        }
    }

    /// <summary>Trigger action that starts an animation (in XAML: inside an EventTrigger).</summary>
    public class BeginAnimation : TriggerAction<VisualElement>
    {
        public AnimationBase Animation { get; set; }

        protected override async void Invoke(VisualElement sender)
        {
            if (Animation != null)
                await Animation.Begin();
        }
    }
}
