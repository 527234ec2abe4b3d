/*
 * Names three size units, Dip, Sp and Px, as enum values.
 */
using Xamarin.Forms;

namespace Dortevel.Effects
{
    public enum Unit
    {
        Dip,
        Sp,
        Px
    }
}
