/*
 * A poll question and its answers, read from JSON. IsSelected is screen state only: JsonIgnore
 * keeps it out of serialization in both directions. Because it is set through
 * BaseItem.SetProperty, a bound list is notified when the selection changes, and setting the same
 * value raises nothing.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Dortevel.Model
{
    public class Question : BaseItem
    {
        private bool _isSelected;

        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("idReto")]
        public int IdReto { get; set; }
        [JsonProperty("titulo")]
        public string Titulo { get; set; }
        [JsonProperty("pregunta")]
        public string Pregunta { get; set; }
        [JsonProperty("orden")]
        public int Orden { get; set; }
        [JsonProperty("contestada")]
        public int Contestada { get; set; }
        [JsonProperty("respuesta")]
        public Answer Respuesta { get; set; }
        [JsonProperty("respuestas")]
        public List<Answer> RespuestasList { get; set; }

        [JsonIgnore]
        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
    }
}
