namespace Dortevel.Resources
{
    /// <summary>
    /// Fixed texts of the games screens that are not in AppResources.
    /// </summary>
    public static class AppLabels
    {
        public static string no_internet_available => "No hay internet disponible";
    }
}
