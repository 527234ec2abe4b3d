using Dortevel.Helpers;

namespace Dortevel.Views.Login
{
    /// <summary>
    /// The alert for a user who already has a card: AlertPage in its HasCard mode, whose button
    /// also closes the page behind it.
    /// </summary>
    public class AlertHasCardPage : AlertPage
    {
        public AlertHasCardPage() : base("Tarjeta", "Ya tienes una tarjeta registrada", "Ok", AlertManager.AlertType.HasCard)
        {
        }
    }
}
