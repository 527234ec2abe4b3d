/*
 * Offers reply: the current promotions are under data.promocionesVigentes, and Data stays null
 * when the reply has no data object.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Dortevel.Model
{
    public class OffertsResponse
    {
        [JsonProperty("data")]
        public OffertsData Data { get; set; }
    }

    public class OffertsData
    {
        [JsonProperty("promocionesVigentes")]
        public List<PromocionesVigentes> Promociones { get; set; }
    }
}
