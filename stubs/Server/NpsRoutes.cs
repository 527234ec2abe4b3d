// The satisfaction-score service, https://nps-api.example/api (NPSSessionManager and the NPS_*
// calls of the LanbeLia SessionManager): categories and options, the user's pending score, a
// score opened from a ticket, and the answer, which clears the pending score.
namespace Dortevel.Server
{
    internal static class NpsRoutes
    {
        private const string P = "/" + Routes.Nps + "/api";

        public static void Map(WebApplication app, State state)
        {
            app.MapGet(P + "/category", (HttpContext ctx) =>
            {
                if (Caller(ctx, state, optional: true, out _, out _) is IResult bad) return bad;
                return Routes.Json(state.Seed.NpsCategories.Select(c => new Dictionary<string, object> { ["id"] = c.Id, ["name"] = c.Name }).ToList());
            });

            app.MapGet(P + "/option/category/{id}", (HttpContext ctx, string id) =>
            {
                if (Caller(ctx, state, optional: true, out _, out _) is IResult bad) return bad;
                var cat = int.TryParse(id, out var n) ? state.Seed.NpsCategories.FirstOrDefault(c => c.Id == n) : null;
                if (cat == null) return Error(404, $"Categoría {id} no encontrada");
                return Routes.Json(cat.Options.Select(o => new Dictionary<string, object> { ["id"] = o.Id, ["name"] = o.Name }).ToList());
            });

            // The user's pending score; id 0 when there is none.
            app.MapGet(P + "/score", (HttpContext ctx) =>
            {
                // A kiosk tablet has no user, so it gets the newest pending score opened from a
                // tablet (origin 1).
                if (Caller(ctx, state, optional: false, out var u, out var tablet) is IResult bad) return bad;
                NpsScoreRecord s;
                lock (state)
                    s = tablet ? state.Scores.Values.Where(x => x.Pending && x.Origin == 1).OrderByDescending(x => x.Id).FirstOrDefault()
                               : state.PendingSurvey(u);
                return Routes.Json(ScoreJson(state, s));
            });

            // A score opened from a purchase ticket (the kiosk sends card "" and user "0").
            app.MapPost(P + "/score", async (HttpContext ctx) =>
            {
                if (Caller(ctx, state, optional: false, out var u, out var tablet) is IResult bad) return bad;
                var b = await Routes.ReadBody(ctx.Request);
                var ticket = b.Str("TicketId")?.Trim();
                if (string.IsNullOrWhiteSpace(ticket)) return Error(400, "Falta el número de ticket");
                lock (state)
                {
                    User owner = tablet ? null : u;
                    if (!tablet)
                    {
                        var card = b.Str("DortevelCard");
                        var userId = b.Str("UserId");
                        if ((!string.IsNullOrWhiteSpace(card) && card != u.Tarjeta) || (!string.IsNullOrWhiteSpace(userId) && userId != u.Id))
                            return Error(403, "La tarjeta no corresponde a la sesión");
                    }
                    // The ticket must be a purchase on record.
                    var purchase = state.Users.SelectMany(x => x.Purchases.Select(p => (x, p))).FirstOrDefault(t => string.Equals(t.p.Id, ticket, StringComparison.OrdinalIgnoreCase));
                    if (purchase.p == null) return Error(404, "No encontramos ese ticket");
                    if (owner != null && purchase.x != owner) return Error(403, "El ticket no corresponde a la sesión");
                    if (state.Scores.Values.Any(x => string.Equals(x.TicketId, ticket, StringComparison.OrdinalIgnoreCase) && !x.Pending))
                        return Error(409, "Ese ticket ya fue calificado");
                    var s = state.Scores.Values.FirstOrDefault(x => x.Pending && string.Equals(x.TicketId, ticket, StringComparison.OrdinalIgnoreCase));
                    if (s == null)
                    {
                        s = state.AddPendingSurvey(purchase.x.Email, purchase.p.StoreId, purchase.p.Id);
                    }
                    s.Origin = tablet ? 1 : 2;
                    return Routes.Json(ScoreJson(state, s));
                }
            });

            // The answer; value 0 with no options is the app closing the survey unanswered.
            app.MapPut(P + "/score", async (HttpContext ctx) =>
            {
                if (Caller(ctx, state, optional: false, out var u, out var tablet) is IResult bad) return bad;
                var b = await Routes.ReadBody(ctx.Request);
                var id = b.Int("Id") ?? 0;
                var value = b.Int("Value") ?? -1;
                if (value < 0 || value > 10) return Error(400, "La calificación no es válida");
                lock (state)
                {
                    NpsScoreRecord s;
                    if (id > 0) state.Scores.TryGetValue(id, out s);
                    else s = tablet ? state.Scores.Values.Where(x => x.Pending && x.Origin == 1).OrderByDescending(x => x.Id).FirstOrDefault() : null;
                    if (s == null) return Error(404, "Encuesta no encontrada");
                    if (!tablet && s.UserId != u.Id) return Error(403, "La encuesta no corresponde a la sesión");
                    if (!s.Pending) return Error(409, "La encuesta ya fue contestada");
                    var options = new List<(int, string)>();
                    foreach (var o in b.Array("Options") ?? new System.Text.Json.Nodes.JsonArray())
                    {
                        var ob = new Body(o as System.Text.Json.Nodes.JsonObject);
                        var oid = ob.Int("OptionId") ?? 0;
                        if (!state.Seed.NpsCategories.SelectMany(c => c.Options).Any(x => x.Id == oid)) return Error(400, $"Opción {oid} desconocida");
                        options.Add((oid, ob.Str("Comment")));
                    }
                    s.Pending = false;
                    s.Value = value;
                    s.Origin = b.Int("Origin") ?? s.Origin;
                    s.Comment = b.Str("Comment");
                    s.Options = options;
                    s.Answered = DateTime.Now;
                    Console.WriteLine($"[server] score {s.Id} answered: {value}{(value == 0 ? " (closed without answer)" : "")}");
                    return Routes.Json(ScoreJson(state, s));
                }
            });
        }

        private static IResult Error(int status, string message) =>
            Routes.Json(new Dictionary<string, object>
            {
                ["type"] = "about:blank",
                ["title"] = message,
                ["status"] = status,
                ["traceId"] = Guid.NewGuid().ToString("N"),
                ["errors"] = new[] { message },
                ["message"] = message,
            }, status);

        /// <summary>A signed-in user's bearer token, or the kiosk tablet's fixed token.</summary>
        private static IResult Caller(HttpContext ctx, State state, bool optional, out User u, out bool tablet)
        {
            u = null;
            tablet = false;
            var token = Routes.Bearer(ctx.Request);
            if (string.IsNullOrEmpty(token))
                return optional ? null : Error(401, "Falta el token de sesión");
            if (!string.IsNullOrEmpty(state.Seed.NpsTabletToken) && token == state.Seed.NpsTabletToken)
            {
                tablet = true;
                return null;
            }
            u = state.UserFromToken(token);
            return u == null ? Error(401, "La sesión no es válida o ya venció") : null;
        }

        private static Dictionary<string, object> ScoreJson(State state, NpsScoreRecord s)
        {
            if (s == null) return new Dictionary<string, object> { ["id"] = 0, ["store"] = null, ["storeLogoBlack"] = null, ["storeLogoWhite"] = null };
            var store = state.StoreById(s.StoreId);
            return new Dictionary<string, object>
            {
                ["id"] = s.Id,
                ["store"] = store?.Nombre,
                ["storeLogoBlack"] = store?.LogoNegro,
                ["storeLogoWhite"] = store?.LogoBlanco,
                ["ticketId"] = s.TicketId,
                ["value"] = s.Value,
                ["pending"] = s.Pending,
            };
        }
    }
}
