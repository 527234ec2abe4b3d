using System.Collections.Generic;
using Newtonsoft.Json;

namespace Dortevel.Model.Api
{
    /// <summary>
    /// GET /appconfig answers with a JSON array of settings; callers pick entries by Codigo
    /// ("TYCOS1", "TYCOS2", "AP" for texts, "BOTON1" for the membership button).
    /// </summary>
    public class AppConfigResponse : List<AppConfigModel>
    {
    }

    public class AppConfigModel
    {
        [JsonProperty("codigo")]
        public string Codigo { get; set; }

        [JsonProperty("texto")]
        public string Texto { get; set; }

        /// <summary>
        /// Nullable: callers treat a null value like false.
        /// </summary>
        [JsonProperty("mostrar")]
        public bool? Mostrar { get; set; }
    }
}
