namespace LanbeLia.Models
{
    /// <summary>
    /// The LanbeLia models' name for the bindable base of Dortevel.Model.
    /// </summary>
    public class BaseItem : Dortevel.Model.BaseItem
    {
    }
}
