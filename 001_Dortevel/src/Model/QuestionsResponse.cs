/*
 * Questions reply: the preguntas array is read into Preguntas.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Dortevel.Model
{
    public class QuestionsResponse
    {
        [JsonProperty("preguntas")]
        public List<Question> Preguntas { get; set; }
    }
}
