/*
 * Two faces a flip can show; Front is zero, so it is the default.
 */
namespace ViewFlipper.FormsPlugin.Abstractions
{
    public enum FlipState
    {
        Front,
        Back
    }
}
