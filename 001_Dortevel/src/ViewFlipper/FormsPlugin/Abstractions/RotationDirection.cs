/*
 * Two rotation axes; Horizontal is zero, so it is the default.
 */
namespace ViewFlipper.FormsPlugin.Abstractions
{
    public enum RotationDirection
    {
        Horizontal,
        Vertical
    }
}
