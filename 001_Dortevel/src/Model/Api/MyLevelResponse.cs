using System.Collections.Generic;
using Newtonsoft.Json;

namespace Dortevel.Model.Api
{
    /// <summary>
    /// Loyalty level of the signed-in member from GET /miNivel. NivelActual is the server id of
    /// the current level (the ids AppResources.Level1ServerID..Level3ServerID name, which
    /// Helper.GetLevelFromServerId maps), VisitasAcumuladas the visit count as a string, and
    /// Niveles the levels in order (index 0 = level 1, ...).
    /// </summary>
    public class MyLevelResponse
    {
        [JsonProperty("nivelActual")]
        public string NivelActual { get; set; }

        [JsonProperty("visitasAcumuladas")]
        public string VisitasAcumuladas { get; set; }

        [JsonProperty("niveles")]
        public List<LevelModel> Niveles { get; set; }
    }
}
