namespace Dortevel.Model
{
    /// <summary>
    /// An offer as the offers screens show it; built from PromocionesVigentes.
    /// </summary>
    public class Post
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string BackgroundImage { get; set; }
        public string DetaildImage { get; set; }
        public string When { get; set; }
        public string Legales { get; set; }
        public string Comparticion { get; set; }
        public string ProductosParticipantes { get; set; }
        public bool IsOffertStoredSelected { get; set; }
    }
}
