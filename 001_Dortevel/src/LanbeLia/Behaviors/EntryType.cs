/*
 * Lists the kinds of input an entry field can take; IsDefault is value zero, so it is the default.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

namespace LanbeLia.Behaviors 
{
    public enum EntryType
    {
        IsDefault,
        IsDefaultNumber,

        IsName,
        IsDomicile,

        IsNumber,
        IsDouble,

        IsPassword,
        IsEmail,
        IsTelephone,
        IsUserName
    }
}
