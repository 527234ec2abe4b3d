// The older sample-brand API, https://app-api.sample-brand.example/api (001
// Services/SessionManager.cs, Dortevel.Services.SessionManager). The client first gets a service
// token from /Auth/Token with the service credentials and sends it as a bearer token on every
// other call; the user is named by the "iduser" header or by an id in the path.
using System.Globalization;
using System.Text.Json.Nodes;

namespace Dortevel.Server
{
    internal static class SampleBrandRoutes
    {
        private const string P = "/" + Routes.SampleBrand + "/api";

        public static void Map(WebApplication app, State state)
        {
            // ---- service token ----
            app.MapPost(P + "/Auth/Token", async (HttpContext ctx) =>
            {
                var b = await Routes.ReadBody(ctx.Request);
                var usuario = b.Str("usuario") ?? b.Str("correo");
                var contrasena = b.Str("contrasena") ?? b.Str("passwd");
                var client = state.Seed.ServiceClients.FirstOrDefault(c => c.Usuario == usuario && c.Contrasena == contrasena);
                if (client == null) return Routes.SbError(401, "Credenciales de servicio inválidas");
                return Routes.Json(new Dictionary<string, object>
                {
                    ["token"] = state.IssueServiceToken(client.Usuario),
                    ["expirationTime"] = 24 * 30,
                    ["type"] = "token",
                });
            });

            // ---- accounts ----
            app.MapGet(P + "/perfil", (HttpContext ctx) =>
            {
                if (UserError(ctx, state, null, out var u) is IResult bad) return bad;
                return Routes.Json(new[] { UserJson(state, u) });
            });

            app.MapPut(P + "/perfil", async (HttpContext ctx) =>
            {
                if (UserError(ctx, state, null, out var u) is IResult bad) return bad;
                var b = await Routes.ReadBody(ctx.Request);
                var nombre = b.Str("nombre");
                if (string.IsNullOrWhiteSpace(nombre)) return Routes.SbError(422, "El nombre no puede quedar vacío");
                string fecha = null;
                if (b.Has("fechaNacimiento"))
                {
                    if (!State.TryNormalizeDate(b.Str("fechaNacimiento"), out fecha)) return Routes.SbError(422, "La fecha de nacimiento no es válida");
                    if (u.BirthDateLocked && fecha != u.FechaNacimiento) return Routes.SbError(422, "La fecha de nacimiento ya no se puede cambiar");
                }
                lock (state)
                {
                    u.Nombre = nombre.Trim();
                    if (b.Has("apellido"))
                    {
                        var ap = (b.Str("apellido") ?? "").Trim().Split(' ', 2);
                        u.ApellidoPaterno = ap[0];
                        u.ApellidoMaterno = ap.Length > 1 ? ap[1] : "";
                    }
                    if (fecha != null) { u.FechaNacimiento = fecha; u.BirthDateLocked = true; }
                }
                return Routes.Json(true);
            });

            app.MapPut(P + "/api/Usuarios/{id}/CambioContrasena", async (HttpContext ctx, string id) =>
            {
                if (UserError(ctx, state, id, out var u) is IResult bad) return bad;
                var b = await Routes.ReadBody(ctx.Request);
                var pw = b.Str("contrasena");
                if (AppApiRoutes.PasswordProblem(pw) is string problem) return Routes.SbError(422, problem);
                lock (state) u.Password = pw;
                Console.WriteLine($"[server] password of {u.Email} changed (sample-brand API)");
                return Routes.Json(true);
            });

            app.MapPost(P + "/api/RestablecerContrasena/v2", (HttpContext ctx) =>
            {
                if (ServiceError(ctx, state) is IResult bad) return bad;
                string correo = ctx.Request.Query["correo"];
                var u = state.FindUser(correo);
                if (u == null)
                    return Routes.Json(new Dictionary<string, object>
                    {
                        ["status"] = "400",
                        ["data"] = new Dictionary<string, object> { ["correo"] = correo, ["correoEnviado"] = false },
                        ["errors"] = new[] { new Dictionary<string, object> { ["code"] = "404", ["descripcion"] = "No existe una cuenta registrada con ese correo" } },
                    }, 400);
                MailTemporaryPassword(state, u);
                return Routes.Json(new Dictionary<string, object>
                {
                    ["status"] = "200",
                    ["data"] = new Dictionary<string, object> { ["correo"] = u.Email, ["correoEnviado"] = true },
                    ["errors"] = new object[0],
                });
            });

            app.MapPost(P + "/RegistroDispositivo", async (HttpContext ctx) =>
            {
                var b = await Routes.ReadBody(ctx.Request);
                if (UserError(ctx, state, b.Str("CodigoUsuario"), out var u) is IResult bad) return bad;
                var device = b.Str("idDispositivo");
                if (string.IsNullOrWhiteSpace(device)) return Routes.SbError(422, "Falta el identificador del dispositivo");
                lock (state) if (!u.DeviceTokens.Contains(device)) u.DeviceTokens.Add(device);
                return Routes.Json(true);
            });

            SampleBrandPages.Map(app, state, P);
        }

        internal static void MailTemporaryPassword(State state, User u)
        {
            var temp = "Tmp" + System.Security.Cryptography.RandomNumberGenerator.GetInt32(100000, 1000000);
            lock (state) u.Password = temp;
            state.SendMail(u.Email, "Tu contraseña temporal", $"Tu contraseña temporal es {temp}. Cámbiala al ingresar.", temp);
        }

        /// <summary>The service token this API hands out at /Auth/Token.</summary>
        internal static IResult ServiceError(HttpContext ctx, State state)
        {
            var token = Routes.Bearer(ctx.Request);
            if (string.IsNullOrEmpty(token)) return Routes.SbError(401, "Falta el token de servicio");
            if (!state.IsServiceToken(token)) return Routes.SbError(401, "El token de servicio no es válido o ya venció");
            return null;
        }

        /// <summary>The service token and a user named by the path id, else the "iduser" header.</summary>
        internal static IResult UserError(HttpContext ctx, State state, string id, out User u)
        {
            u = null;
            if (ServiceError(ctx, state) is IResult bad) return bad;
            if (string.IsNullOrWhiteSpace(id)) id = ctx.Request.Headers["iduser"].FirstOrDefault();
            if (string.IsNullOrWhiteSpace(id)) return Routes.SbError(404, "Falta el usuario");
            u = state.FindUserByAny(id);
            return u == null ? Routes.SbError(404, $"Usuario {id} no encontrado") : null;
        }

        internal static Dictionary<string, object> UserJson(State state, User u)
        {
            lock (state)
            {
                string birth = null;
                if (DateTime.TryParseExact(u.FechaNacimiento, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d))
                    birth = d.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture);
                return new Dictionary<string, object>
                {
                    ["id"] = u.Id,
                    ["codigoUsuario"] = u.Id,
                    ["correo"] = u.Email,
                    ["nombre"] = u.Nombre,
                    ["apellidos"] = string.Join(" ", new[] { u.ApellidoPaterno, u.ApellidoMaterno }.Where(s => !string.IsNullOrWhiteSpace(s))),
                    ["fechaNacimiento"] = birth,
                    ["genero"] = u.Genero,
                    ["tarjeta"] = u.Tarjeta,
                    ["puntos"] = u.Puntos,
                    ["puedeActualizarFechaNacimiento"] = !u.BirthDateLocked,
                    ["type"] = "usuario",
                };
            }
        }
    }
}
