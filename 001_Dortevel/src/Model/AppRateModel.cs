/*
 * Describes the JSON reply for an app-rating prompt: AppRateResponse wraps AppRateModel, which
 * says whether to show the questionnaire and carries it. The questionnaire keeps its answers as a
 * raw JArray and turns them into typed objects only when they are read.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Dortevel.Model
{
    public class AppRateResponse : BaseModel
    {
        [JsonProperty("data")]
        public AppRateModel Data { get; set; }
    }

    public class AppRateModel
    {
        [JsonProperty("muestraCuestionario")]
        public bool MuestraCuestionario { get; set; }


        [JsonProperty("cuestionario")]
        public AppRateQuestions Cuestionario { get; set; }
    }

    public class AppRateQuestions
    {
        [JsonProperty("idCuestionario")]
        public int IdCuestionario { get; set; }
        [JsonProperty("pregunta")]
        public string Pregunta { get; set; }
        [JsonProperty("estrella1")]
        public string Estrella1 { get; set; }
        [JsonProperty("estrella2")]
        public string Estrella2 { get; set; }
        [JsonProperty("estrella3")]
        public string Estrella3 { get; set; }
        [JsonProperty("estrella4")]
        public string Estrella4 { get; set; }
        [JsonProperty("estrella5")]
        public string Estrella5 { get; set; }
        /// <summary>
        /// Raw answer items; Anwsers is the typed view of this array.
        /// </summary>
        [JsonProperty("respuestas")]
        public JArray respuestas { get; set; }

        /// <summary>
        /// Builds a fresh list on every read, so changes to the returned list are not kept. A null
        /// array gives an empty list rather than null, and each element is converted with
        /// Json.NET's ToObject.
        /// </summary>
        public List<AppRateQuestionAnwser> Anwsers
        {
            get
            {
                if (respuestas == null)
                {
                    return new List<AppRateQuestionAnwser>();
                }
                var list = new List<AppRateQuestionAnwser>();
                foreach (var item in respuestas)
                {
                    list.Add(item.ToObject<AppRateQuestionAnwser>());

                }

                return list;
            }
        }
    }
    
}
