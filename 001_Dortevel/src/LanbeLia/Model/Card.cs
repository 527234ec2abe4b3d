/*
 * Extends the Openpay Xamarin card model with a cvv2 JSON field.
 */
using Openpay.Xamarin.Abstractions;
using Newtonsoft.Json;

namespace LanbeLia.Model
{
    public class Card : Openpay.Xamarin.Abstractions.Card
    {
        [JsonProperty("cvv2")]
        public string Cvv2 { get; set; }
    }
}
