/*
 * Maps the juegos array of a games reply into Game items, each holding an id, a name and an image
 * string.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Dortevel.Model
{
    public class GamesResponse
    {
        [JsonProperty("juegos")]
        public List<Game> Juegos { get; set; }
    }
    public class Game
    {
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("nombre")]
        public string Nombre { get; set; }
        [JsonProperty("imagen")]
        public string Imagen { get; set; }
    }
}
