/*
 * Holds one answer option to a question as read from JSON. Each setter goes through the base
 * class's SetProperty. IsSelected keeps the UI selection state next to the mapped fields.
 */
using Newtonsoft.Json;

namespace Dortevel.Model
{
    public class Answer : BaseItem
    {
        private int _id;
        private string _respuesta;
        /// <summary>
        /// Image name kept when the JSON has no respuestaimagen key; an explicit null in the JSON
        /// replaces it with null.
        /// </summary>
        private string _respuestaImagen = "symken_y_soya_amigo_frente";
        private int _idPregunta;
        private int _puntos;

        private bool _isSelected;

        public Answer() { }

        [JsonProperty("id")]
        public int Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }

        [JsonProperty("respuesta")]
        public string Respuesta
        {
            get => _respuesta;
            set => SetProperty(ref _respuesta, value);
        }

        [JsonProperty("respuestaimagen")]
        public string RespuestaImagen
        {
            get { return _respuestaImagen; }
            set { SetProperty(ref _respuestaImagen, value); }
        }

        [JsonProperty("idPregunta")]
        public int IdPregunta
        {
            get { return _idPregunta; }
            set { SetProperty(ref _idPregunta, value); }
        }

        [JsonProperty("puntos")]
        public int Puntos
        {
            get { return _puntos; }
            set { SetProperty(ref _puntos, value); }
        }

        /// <summary>
        /// Has no JsonProperty attribute, so Json.NET maps it by its own name.
        /// </summary>
        public bool IsSelected 
        { 
            get => _isSelected;  
            set => SetProperty(ref _isSelected, value); 
        }
    }
   
}
