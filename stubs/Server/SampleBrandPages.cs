// The older sample-brand API's pages (Dortevel.Services.SessionManager): offers, products and
// ratings, polls and answers, games and leaderboards, the app-rating questionnaire, and the
// history / bees / notification detail pages. All need the service token; the user is named by the
// path, the query, the body or the "iduser" header.
using System.Globalization;

namespace Dortevel.Server
{
    internal static class SampleBrandPages
    {
        public static void Map(WebApplication app, State state, string p)
        {
            var sb = state.Seed.SampleBrand;

            // ---- offers ----
            IResult Offers(HttpContext ctx, List<SbOffer> list)
            {
                if (SampleBrandRoutes.ServiceError(ctx, state) is IResult bad) return bad;
                var today = DateTime.Today;
                var current = list.Where(o => AppApiRoutes.InRange(o.Inicio, o.Fin, today)).OrderBy(o => o.Orden).Select(o => new Dictionary<string, object>
                {
                    ["id"] = o.Id,
                    ["descripcion"] = o.Descripcion,
                    ["imagen"] = o.Imagen,
                    ["cupon"] = o.Cupon,
                    ["vigencia"] = DateTime.TryParse(o.Fin, CultureInfo.InvariantCulture, DateTimeStyles.None, out var fin)
                        ? "Vigente hasta el " + fin.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) : "",
                    ["legales"] = o.Legales,
                    ["descripcionCompartida"] = o.DescripcionCompartida,
                    ["productos"] = o.Productos,
                    ["type"] = "promocionesVigentes",
                }).ToList();
                return Routes.Json(new Dictionary<string, object>
                {
                    ["status"] = 200,
                    ["data"] = new Dictionary<string, object> { ["promocionesVigentes"] = current },
                });
            }
            app.MapGet(p + "/api/Promociones", (HttpContext ctx) => Offers(ctx, sb.Offers));
            app.MapGet(p + "/api/PromocionesTienda", (HttpContext ctx) => Offers(ctx, sb.StoreOffers));

            // ---- products and ratings ----
            app.MapGet(p + "/api/Productos/Calificaciones/{id}", (HttpContext ctx, string id) =>
            {
                if (SampleBrandRoutes.ServiceError(ctx, state) is IResult bad) return bad;
                var u = state.FindUserByAny(id);
                lock (state)
                    return Routes.Json(new Dictionary<string, object>
                    {
                        ["productos"] = sb.Products.Select(pr => ProductJson(state, pr, u)).ToList(),
                    });
            });
            // The id may be empty (the page sends the stored user id); then no personal rating is shown.
            app.MapGet(p + "/api/Productos/Calificaciones/", (HttpContext ctx) =>
            {
                if (SampleBrandRoutes.ServiceError(ctx, state) is IResult bad) return bad;
                lock (state)
                    return Routes.Json(new Dictionary<string, object> { ["productos"] = sb.Products.Select(pr => ProductJson(state, pr, null)).ToList() });
            });

            app.MapPost(p + "/api/Productos/Calificaciones", async (HttpContext ctx) =>
            {
                var b = await Routes.ReadBody(ctx.Request);
                if (SampleBrandRoutes.UserError(ctx, state, b.Str("codigoUsuario"), out var u) is IResult bad) return bad;
                var productId = b.Str("codigoProducto");
                var rating = b.Int("calificacion");
                if (!sb.Products.Any(x => x.Id == productId)) return Routes.SbError(404, $"Producto {productId} no encontrado");
                if (rating == null || rating < 1 || rating > 5) return Routes.SbError(422, "La calificación debe ser de 1 a 5");
                lock (state) u.ProductRatings[productId] = rating.Value;
                return Routes.Json(true);
            });

            // ---- polls (GET lists them; POST answers one question) ----
            app.MapGet(p + "/api/Notificaciones", (HttpContext ctx) =>
            {
                if (SampleBrandRoutes.ServiceError(ctx, state) is IResult bad) return bad;
                var u = state.FindUserByAny(ctx.Request.Headers["iduser"].FirstOrDefault());
                lock (state)
                    return Routes.Json(new Dictionary<string, object>
                    {
                        ["status"] = 200,
                        ["encuestas"] = sb.Polls.Select(pl => PollJson(pl, u)).ToList(),
                    });
            });

            app.MapPost(p + "/api/Notificaciones", async (HttpContext ctx) =>
            {
                var b = await Routes.ReadBody(ctx.Request);
                if (SampleBrandRoutes.UserError(ctx, state, b.Str("idUsuario"), out var u) is IResult bad) return bad;
                var answerId = b.Str("idRespuesta");
                var found = sb.Polls.SelectMany(pl => pl.Preguntas.Select(q => (pl, q))).FirstOrDefault(t => t.q.Respuestas.Any(a => a.Id.ToString() == answerId));
                if (found.q == null) return Routes.SbError(404, $"Respuesta {answerId} no encontrada");
                lock (state)
                {
                    if (u.AnsweredPolls.Any(k => k.StartsWith(found.q.Id + ":"))) return Routes.SbError(409, "La pregunta ya fue contestada");
                    u.AnsweredPolls.Add(found.q.Id + ":" + answerId);
                }
                return Routes.Json(new Dictionary<string, object> { ["status"] = 200, ["idPregunta"] = found.q.Id, ["idRespuesta"] = answerId });
            });

            app.MapGet(p + "/api/NotificacionDetalle/{id}", (HttpContext ctx, string id) =>
            {
                if (SampleBrandRoutes.ServiceError(ctx, state) is IResult bad) return bad;
                var n = state.Seed.Notifications.FirstOrDefault(x => x.Id == id);
                if (n == null) return Routes.SbError(404, $"Notificación {id} no encontrada");
                return Routes.Json(AppApiRoutes.NotificationJson(n));
            });

            // ---- app rating questionnaire ----
            app.MapGet(p + "/api/nps", (HttpContext ctx) =>
            {
                if (SampleBrandRoutes.ServiceError(ctx, state) is IResult bad) return bad;
                var u = state.FindUserByAny(ctx.Request.Query["CodigoUsuario"]);
                if (u == null) return Routes.SbError(404, "Usuario no encontrado");
                var q = sb.AppRate;
                lock (state)
                {
                    bool show = q != null && !u.AppRateAnswers.ContainsKey(q.IdCuestionario.ToString());
                    return Routes.Json(new Dictionary<string, object>
                    {
                        ["status"] = 200,
                        ["data"] = new Dictionary<string, object>
                        {
                            ["muestraCuestionario"] = show,
                            ["cuestionario"] = q == null ? null : new Dictionary<string, object>
                            {
                                ["idCuestionario"] = q.IdCuestionario,
                                ["pregunta"] = q.Pregunta,
                                ["estrella1"] = q.Estrellas.ElementAtOrDefault(0),
                                ["estrella2"] = q.Estrellas.ElementAtOrDefault(1),
                                ["estrella3"] = q.Estrellas.ElementAtOrDefault(2),
                                ["estrella4"] = q.Estrellas.ElementAtOrDefault(3),
                                ["estrella5"] = q.Estrellas.ElementAtOrDefault(4),
                                ["respuestas"] = q.Respuestas.Select(a => new Dictionary<string, object> { ["id"] = a.Id, ["respuesta"] = a.Respuesta }).ToList(),
                            },
                        },
                    });
                }
            });

            app.MapMethods(p + "/api/nps/{id}", new[] { "PATCH" }, async (HttpContext ctx, string id) =>
            {
                var b = await Routes.ReadBody(ctx.Request);
                if (SampleBrandRoutes.UserError(ctx, state, null, out var u) is IResult bad) return bad;
                var q = sb.AppRate;
                if (q == null || q.IdCuestionario.ToString() != id) return Routes.SbError(404, $"Cuestionario {id} no encontrado");
                bool skipped = string.Equals(b.Str("omitido"), "true", StringComparison.OrdinalIgnoreCase);
                string answer = "omitido";
                if (!skipped)
                {
                    var r = new Body(b.Node("respuesta") as System.Text.Json.Nodes.JsonObject);
                    if (!int.TryParse(r.Str("calificacion"), out var stars) || stars < 1 || stars > 5) return Routes.SbError(422, "La calificación debe ser de 1 a 5");
                    answer = $"{stars}|{r.Str("idRespuesta")}|{r.Str("detalleRespuesta")}";
                }
                lock (state) u.AppRateAnswers[id] = answer;
                return Routes.Json(true);
            });

            // ---- games ----
            app.MapGet(p + "/api/juegos", (HttpContext ctx) =>
            {
                if (SampleBrandRoutes.ServiceError(ctx, state) is IResult bad) return bad;
                return Routes.Json(new Dictionary<string, object>
                {
                    ["juegos"] = sb.Games.Select(g => new Dictionary<string, object> { ["id"] = g.Id, ["nombre"] = g.Nombre, ["imagen"] = g.Imagen }).ToList(),
                });
            });

            app.MapGet(p + "/api/juegos/{id}/leaderboard", (HttpContext ctx, int id) =>
            {
                if (SampleBrandRoutes.ServiceError(ctx, state) is IResult bad) return bad;
                if (!sb.Games.Any(g => g.Id == id)) return Routes.SbError(404, $"Juego {id} no encontrado");
                var me = state.FindUserByAny(ctx.Request.Query["usuario"]);
                lock (state)
                {
                    state.GameScores.TryGetValue(id.ToString(), out var scores);
                    var rows = (scores ?? new()).Select(kv => (u: state.FindUser(kv.Key), pts: kv.Value)).Where(t => t.u != null)
                        .OrderByDescending(t => t.pts).Select((t, i) => GameRow(t.u, t.pts, i + 1)).ToList();
                    var mine = me == null ? null : rows.FirstOrDefault(r => (string)r["codigoUsuario"] == me.Id) ?? GameRow(me, 0, 0);
                    return Routes.Json(new Dictionary<string, object> { ["usuarioActual"] = mine, ["lista"] = rows.Take(20).ToList() });
                }
            });

            app.MapPost(p + "/api/juegos/{id}/puntos", async (HttpContext ctx, int id) =>
            {
                var b = await Routes.ReadBody(ctx.Request);
                if (SampleBrandRoutes.UserError(ctx, state, b.Str("usuario"), out var u) is IResult bad) return bad;
                if (!sb.Games.Any(g => g.Id == id)) return Routes.SbError(404, $"Juego {id} no encontrado");
                if (!int.TryParse(b.Str("puntos"), out var pts) || pts < 0) return Routes.SbError(422, "Puntos inválidos");
                lock (state)
                {
                    if (!state.GameScores.TryGetValue(id.ToString(), out var scores)) state.GameScores[id.ToString()] = scores = new();
                    scores.TryGetValue(u.Email, out var best);
                    if (pts > best) scores[u.Email] = pts;
                    return Routes.Json(new Dictionary<string, object> { ["usuario"] = u.Email, ["puntos"] = Math.Max(pts, best) });
                }
            });

            // ---- history and "bees" (purchases and prizes) ----
            app.MapGet(p + "/api/Usuarios/{id}/HistorialV2", (HttpContext ctx, string id) =>
            {
                if (SampleBrandRoutes.UserError(ctx, state, id, out var u) is IResult bad) return bad;
                lock (state)
                    return Routes.Json(new Dictionary<string, object>
                    {
                        ["historial"] = u.Purchases.Select(pu => new Dictionary<string, object>
                        {
                            ["id"] = pu.Id,
                            ["descripcion"] = $"{pu.Descripcion} (+{pu.Puntos} puntos)",
                            ["fecha"] = pu.Fecha,
                            ["referencia"] = state.StoreById(pu.StoreId)?.Nombre,
                            ["codigoUsuario"] = u.Id,
                            ["type"] = "Notificacion",
                        }).ToList(),
                        ["type"] = "Historial",
                    });
            });

            app.MapGet(p + "/api/Usuario/{id}/MeliponasV2", (HttpContext ctx, string id) =>
            {
                if (SampleBrandRoutes.UserError(ctx, state, id, out var u) is IResult bad) return bad;
                lock (state)
                {
                    var purchases = u.Purchases.Select(pu => new Dictionary<string, object>
                    {
                        ["codigoDeProducto"] = pu.Id,
                        ["cantidadDeCompra"] = "1",
                        ["fechaDeCompra"] = pu.Fecha,
                        ["vigenciaDeCompra"] = DateTime.TryParseExact(pu.Fecha, "dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d)
                            ? d.AddMonths(6).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) : "",
                        ["type"] = "comprasVigentes",
                    }).ToList();
                    // A prize for every prize threshold the user's points reach.
                    var prizes = sb.Prizes.Where(z => u.Puntos >= z.Puntos).Select(z => new Dictionary<string, object>
                    {
                        ["id"] = z.Id, ["nombre"] = z.Nombre, ["puntos"] = z.Puntos, ["imagen"] = z.Imagen,
                    }).ToList();
                    return Routes.Json(new Dictionary<string, object> { ["premiosVigentes"] = prizes, ["comprasVigentes"] = purchases, ["type"] = "Meliponas" });
                }
            });
        }

        private static Dictionary<string, object> ProductJson(State state, SbProduct pr, User u)
        {
            var ratings = state.Users.Where(x => x.ProductRatings.ContainsKey(pr.Id)).Select(x => x.ProductRatings[pr.Id]).ToList();
            int mine = u != null && u.ProductRatings.TryGetValue(pr.Id, out var r) ? r : 0;
            return new Dictionary<string, object>
            {
                ["id"] = pr.Id,
                ["nombre"] = pr.Nombre,
                ["descripcion"] = pr.Descripcion,
                ["imagen"] = pr.Imagen,
                ["precio"] = pr.Precio,
                ["calificacion"] = ratings.Count == 0 ? 0 : Math.Round(ratings.Average(), 1),
                ["totalCalificaciones"] = ratings.Count,
                ["calificacionUsuario"] = mine.ToString(CultureInfo.InvariantCulture),
            };
        }

        private static Dictionary<string, object> PollJson(SbPoll pl, User u)
        {
            var questions = pl.Preguntas.Select(q =>
            {
                var key = u?.AnsweredPolls.FirstOrDefault(k => k.StartsWith(q.Id + ":"));
                var chosen = key == null ? null : q.Respuestas.FirstOrDefault(a => q.Id + ":" + a.Id == key);
                return new Dictionary<string, object>
                {
                    ["id"] = q.Id,
                    ["idReto"] = pl.Id,
                    ["titulo"] = pl.Nombre,
                    ["pregunta"] = q.Pregunta,
                    ["orden"] = pl.Preguntas.IndexOf(q) + 1,
                    ["contestada"] = chosen != null ? 1 : 0,
                    ["respuesta"] = chosen == null ? null : AnswerJson(q, chosen),
                    ["respuestas"] = q.Respuestas.Select(a => AnswerJson(q, a)).ToList(),
                };
            }).ToList();
            bool done = u != null && questions.All(q => (int)q["contestada"] == 1);
            return new Dictionary<string, object>
            {
                ["id"] = pl.Id,
                ["nombre"] = pl.Nombre,
                ["imagen"] = pl.Imagen,
                ["orden"] = pl.Orden,
                ["totalPreguntas"] = pl.Preguntas.Count,
                ["activo"] = done ? 0 : 1,
                ["preguntas"] = questions,
            };
        }

        private static Dictionary<string, object> AnswerJson(SbQuestion q, SbAnswer a) => new()
        {
            ["id"] = a.Id,
            ["respuesta"] = a.Respuesta,
            ["respuestaimagen"] = a.Imagen,
            ["idPregunta"] = q.Id,
            ["puntos"] = a.Puntos,
        };

        private static Dictionary<string, object> GameRow(User u, int pts, int pos) => new()
        {
            ["codigoUsuario"] = u.Id,
            ["nombre"] = $"{u.Nombre} {u.ApellidoPaterno}".Trim(),
            ["puntos"] = pts,
            ["puntosString"] = pts.ToString(CultureInfo.InvariantCulture),
            ["posicion"] = pos,
        };
    }

    // ---- seed shapes of the older API ----

    public sealed class SampleBrandSeed
    {
        public List<SbOffer> Offers { get; set; } = new();
        public List<SbOffer> StoreOffers { get; set; } = new();
        public List<SbProduct> Products { get; set; } = new();
        public List<SbGame> Games { get; set; } = new();
        public List<SbPoll> Polls { get; set; } = new();
        public SbAppRate AppRate { get; set; }
        public List<SbPrize> Prizes { get; set; } = new();
    }

    public sealed class SbOffer
    {
        public string Id { get; set; }
        public int Orden { get; set; }
        public string Descripcion { get; set; }
        public string Imagen { get; set; }
        public string Cupon { get; set; }
        public string Legales { get; set; }
        public string DescripcionCompartida { get; set; }
        public string Productos { get; set; }
        public string Inicio { get; set; }
        public string Fin { get; set; }
    }

    public sealed class SbProduct
    {
        public string Id { get; set; }
        public string Nombre { get; set; }
        public string Descripcion { get; set; }
        public string Imagen { get; set; }
        public string Precio { get; set; }
    }

    public sealed class SbGame { public int Id { get; set; } public string Nombre { get; set; } public string Imagen { get; set; } }

    public sealed class SbPoll
    {
        public int Id { get; set; }
        public string Nombre { get; set; }
        public string Imagen { get; set; }
        public int Orden { get; set; }
        public List<SbQuestion> Preguntas { get; set; } = new();
    }

    public sealed class SbQuestion { public int Id { get; set; } public string Pregunta { get; set; } public List<SbAnswer> Respuestas { get; set; } = new(); }
    public sealed class SbAnswer { public int Id { get; set; } public string Respuesta { get; set; } public string Imagen { get; set; } public int Puntos { get; set; } }

    public sealed class SbAppRate
    {
        public int IdCuestionario { get; set; }
        public string Pregunta { get; set; }
        public List<string> Estrellas { get; set; } = new();
        public List<SbAnswer> Respuestas { get; set; } = new();
    }

    public sealed class SbPrize { public string Id { get; set; } public string Nombre { get; set; } public int Puntos { get; set; } public string Imagen { get; set; } }
}
