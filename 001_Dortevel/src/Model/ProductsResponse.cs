/*
 * Products reply; the lowercase property productos holds the array.
 */
using Newtonsoft.Json;

namespace Dortevel.Model
{
    public class ProductsResponse
    {
        [JsonProperty("productos")]
        public Product[] productos { get; set; }
    }
}
