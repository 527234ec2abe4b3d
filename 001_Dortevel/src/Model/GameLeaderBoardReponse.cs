/*
 * Carries a leaderboard reply: the current user's entry from usuarioActual and the other entries
 * from lista.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Dortevel.Model
{
    public class GameLeaderBoardReponse
    {
        [JsonProperty("usuarioActual")]
        public UserGameData UsuarioActual { get; set; }

        [JsonProperty("lista")]
        public List<UserGameData> Lista { get; set; }
    }
}
