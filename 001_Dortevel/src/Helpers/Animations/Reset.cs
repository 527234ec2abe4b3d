using System.Threading.Tasks;
using Xamanimation;
using Xamarin.Forms;

namespace Dortevel.Helpers.Animations
{
    /// <summary>
    /// Puts its Target back to a starting state at once (no animation), so a storyboard can play
    /// again from there: opacity, scale and vertical offset. Values left unset keep the defaults
    /// of a visible element (opacity 1, scale 1, no offset).
    /// </summary>
    public class Reset : AnimationBase
    {
        public double Opacity { get; set; } = 1;

        public double Scale { get; set; } = 1;

        public double TranslateY { get; set; }

        protected override Task BeginAnimation()
        {
            if (Target != null)
            {
                ViewExtensions.CancelAnimations(Target);
                Target.Opacity = Opacity;
                Target.Scale = Scale;
                Target.TranslationY = TranslateY;
            }
            return Task.CompletedTask;
        }
    }
}
