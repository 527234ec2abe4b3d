/*
 * Groups Xamanimation animations so they can run together, and adds translations along a single
 * axis. AnimationWrapper starts every animation at once and its task finishes when all of them
 * have finished, or immediately if the collection is empty.
 */
using System.Linq;
using System.Threading.Tasks;
using Xamanimation;

namespace Dortevel.Helpers.Animations
{
	/// <summary>
	/// The content property lets child elements written in XAML go straight into Animations.
	/// </summary>
	[Xamarin.Forms.ContentProperty("Animations")]
	public class AnimationWrapper
	{
		public AnimationWrapper()
		{
			Animations = new System.Collections.ObjectModel.Collection<AnimationBase>();
		}

		public System.Collections.ObjectModel.Collection<AnimationBase> Animations { get; set; }

		public System.Threading.Tasks.Task Execute()
		{
			return System.Threading.Tasks.Task.WhenAll(Animations.Select(x => x.Begin()));
		}
	}

	public class TranslateXAnimation : TranslateToAnimation
	{
		public System.Threading.Tasks.Task Execute()
		{
			return BeginAnimation();
		}

		protected override Task BeginAnimation()
		{
			// Copies the current Y offset first, so the animation moves only along X;
			// TranslateYAnimation does the same for X.
			TranslateY = Target.TranslationY;
			return base.BeginAnimation();
		}
	}

	public class TranslateYAnimation : TranslateToAnimation
	{
		public System.Threading.Tasks.Task Execute()
		{
			return BeginAnimation();
		}

		protected override Task BeginAnimation()
		{
			TranslateX = Target.TranslationX;
			return base.BeginAnimation();
		}
	}
}
