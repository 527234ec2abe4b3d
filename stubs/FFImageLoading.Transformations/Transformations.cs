// Stand-in for the NuGet package FFImageLoading.Transformations (not served here): only the members the app uses.
namespace FFImageLoading.Work
{
    /// <summary>A change applied to a loaded bitmap. Nothing is drawn here, so a transformation only keeps its settings.</summary>
    public interface ITransformation
    {
        string Key { get; }
    }
}

namespace FFImageLoading.Transformations
{
    using FFImageLoading.Work;

    public abstract class TransformationBase : ITransformation
    {
        public abstract string Key { get; }
    }

    /// <summary>Crops the image to a circle, with an optional border.</summary>
    public class CircleTransformation : TransformationBase
    {
        public double BorderSize { get; set; }

        public override string Key => "CircleTransformation,borderSize=" + BorderSize;
    }
}
