// The LanbeLia API: https://app-api.example/api (001 LanbeLia/Services/ApiService.cs,
// SessionManager) and the two routes it sends to https://app-api-staging.example/app
// (RegistroDispositivo, api/updateContrasena). Users carry the bearer token issued at sign-in;
// every request carries the client's api-key header.
using System.Globalization;

namespace Dortevel.Server
{
    internal static class AppApiRoutes
    {
        private const string P = "/" + Routes.LanbeLia + "/api";
        private const string S = "/" + Routes.Staging;

        public static void Map(WebApplication app, State state)
        {
            // ---- sign-in and accounts (no bearer token) ----
            app.MapPost(P + "/login", async (HttpContext ctx) =>
            {
                if (ApiKeyError(ctx, state) is IResult bad) return bad;
                var b = await Routes.ReadBody(ctx.Request);
                var correo = b.Str("correo");
                var contrasena = b.Str("contrasena");
                if (string.IsNullOrWhiteSpace(correo) || string.IsNullOrEmpty(contrasena))
                    return Routes.LbError(422, "DATOS_INCOMPLETOS", "Falta el correo o la contraseña");
                var u = state.FindUser(correo);
                if (u == null || u.Password == null || u.Password != contrasena)
                    return Routes.LbError(401, "CREDENCIALES_INVALIDAS", "Correo o contraseña incorrectos");
                return Routes.Json(LoginJson(state, u));
            });

            app.MapPost(P + "/loginOAuth", async (HttpContext ctx) =>
            {
                if (ApiKeyError(ctx, state) is IResult bad) return bad;
                var b = await Routes.ReadBody(ctx.Request);
                var email = EmailFromOAuthToken(b.Str("token"));
                if (email == null)
                    return Routes.LbError(401, "TOKEN_INVALIDO", "No se pudo validar la sesión de la red social");
                var u = state.FindUser(email);
                if (u != null) return Routes.Json(LoginJson(state, u));

                // Unknown e-mail: the account is created only when the extra data came along
                // (LoginOAuthExtra); otherwise the app is asked for it (LoginViewModel opens
                // SaveEmailPage on IngresaDatos / EMAIL_NOT_AVAILABLE).
                if (!b.Has("nombre"))
                    return Routes.LbError(404, "EMAIL_NOT_AVAILABLE", "Completa tus datos para terminar el registro", ingresaDatos: true);
                var nombre = b.Str("nombre");
                if (string.IsNullOrWhiteSpace(nombre))
                    return Routes.LbError(422, "DATOS_INCOMPLETOS", "Falta capturar el nombre");
                string fecha = null;
                var fn = b.Str("fechaNacimiento");
                if (!string.IsNullOrWhiteSpace(fn) && !State.TryNormalizeDate(fn, out fecha))
                    return Routes.LbError(422, "FECHA_INVALIDA", "La fecha de nacimiento no es válida");
                var genero = NormalizeGender(b.Str("genero"));
                u = state.CreateUser(email, null, nombre, b.Str("apellidoPaterno"), b.Str("apellidoMaterno"), fecha, genero);
                Console.WriteLine($"[server] account {u.Email} created by social sign-in");
                return Routes.Json(LoginJson(state, u));
            });

            app.MapPost(P + "/registro", async (HttpContext ctx) =>
            {
                if (ApiKeyError(ctx, state) is IResult bad) return bad;
                var b = await Routes.ReadBody(ctx.Request);
                var correo = b.Str("correo")?.Trim();
                var nombre = b.Str("nombre");
                var apPa = b.Str("apellidoPaterno");
                var contrasena = b.Str("contrasena");
                var missing = new List<string>();
                if (string.IsNullOrWhiteSpace(nombre)) missing.Add("nombre");
                if (string.IsNullOrWhiteSpace(apPa)) missing.Add("apellido paterno");
                if (string.IsNullOrWhiteSpace(correo)) missing.Add("correo");
                if (string.IsNullOrEmpty(contrasena)) missing.Add("contraseña");
                if (string.IsNullOrWhiteSpace(b.Str("fechaNacimiento"))) missing.Add("fecha de nacimiento");
                if (missing.Count > 0)
                    return Routes.LbError(422, "DATOS_INCOMPLETOS", "Faltan datos: " + string.Join(", ", missing));
                if (!State.IsEmail(correo))
                    return Routes.LbError(422, "CORREO_INVALIDO", "El correo no es válido");
                if (PasswordProblem(contrasena) is string pw)
                    return Routes.LbError(422, "CONTRASENA_INVALIDA", pw);
                if (!State.TryNormalizeDate(b.Str("fechaNacimiento"), out var fecha))
                    return Routes.LbError(422, "FECHA_INVALIDA", "La fecha de nacimiento no es válida");
                if (state.FindUser(correo) != null)
                    return Routes.LbError(409, "EMAIL_EXISTS", "Ya existe una cuenta registrada con ese correo");
                var u = state.CreateUser(correo, contrasena, nombre, apPa, b.Str("apellidoMaterno"), fecha, NormalizeGender(b.Str("genero")));
                Console.WriteLine($"[server] account {u.Email} registered, card {u.Tarjeta}");
                state.SendMail(u.Email, "Bienvenido a Dortevel", $"Hola {u.Nombre}, tu cuenta quedó registrada. Tu tarjeta virtual es {u.Tarjeta}.");
                return Routes.Json(new Dictionary<string, object>
                {
                    ["response"] = true,
                    ["status"] = 200,
                    ["message"] = "Registro exitoso",
                    ["mensaje"] = "Registro exitoso",
                    ["tarjeta"] = u.Tarjeta,
                    ["id"] = u.Id,
                    ["result"] = null,
                });
            });

            app.MapPost(P + "/recuperarContrasena", async (HttpContext ctx) =>
            {
                if (ApiKeyError(ctx, state) is IResult bad) return bad;
                var b = await Routes.ReadBody(ctx.Request);
                var correo = b.Str("correo");
                if (string.IsNullOrWhiteSpace(correo))
                    return Routes.LbError(422, "DATOS_INCOMPLETOS", "Falta capturar el correo");
                var u = state.FindUser(correo);
                if (u == null)
                    return Routes.LbError(404, "EMAIL_NOT_FOUND", "No existe una cuenta registrada con ese correo");
                var code = state.NewRecoveryCode(u);
                state.SendMail(u.Email, "Recupera tu contraseña",
                    $"Tu código para restablecer la contraseña es {code}. Vence en una hora.", code);
                return Routes.Json(new Dictionary<string, object>
                {
                    ["response"] = true,
                    ["status"] = 200,
                    ["message"] = "Te enviamos un correo con el código para restablecer tu contraseña",
                    ["mensaje"] = "Te enviamos un correo con el código para restablecer tu contraseña",
                });
            });

            app.MapPost(P + "/restablecerContrasena", async (HttpContext ctx) =>
            {
                if (ApiKeyError(ctx, state) is IResult bad) return bad;
                var b = await Routes.ReadBody(ctx.Request);
                var codigo = b.Str("codigo")?.Trim();
                var contrasena = b.Str("contrasena");
                var confirmacion = b.Str("confirmacion");
                if (string.IsNullOrWhiteSpace(codigo) || string.IsNullOrEmpty(contrasena) || string.IsNullOrEmpty(confirmacion))
                    return Routes.LbError(422, "DATOS_INCOMPLETOS", "Faltan datos para restablecer la contraseña");
                User u;
                lock (state) u = state.Users.FirstOrDefault(x => x.RecoveryCode != null && x.RecoveryCode == codigo);
                if (u == null || u.RecoveryCodeExpires < DateTime.Now)
                    return Routes.LbError(422, "CODIGO_INVALIDO", "El código no es válido o ya venció");
                if (contrasena != confirmacion)
                    return Routes.LbError(422, "CONTRASENA_NO_COINCIDE", "La contraseña y su confirmación no coinciden");
                if (PasswordProblem(contrasena) is string pw)
                    return Routes.LbError(422, "CONTRASENA_INVALIDA", pw);
                lock (state)
                {
                    u.Password = contrasena;
                    u.RecoveryCode = null;
                }
                Console.WriteLine($"[server] password of {u.Email} restored with a mailed code");
                return Routes.Json(new Dictionary<string, object>
                {
                    ["response"] = true,
                    ["status"] = 200,
                    ["message"] = "Contraseña actualizada",
                    ["mensaje"] = "Contraseña actualizada",
                });
            });

            app.MapGet(P + "/version", (HttpContext ctx) =>
            {
                if (ApiKeyError(ctx, state) is IResult bad) return bad;
                return Routes.Json(VersionJson(state));
            });

            // ---- the signed-in user (bearer token) ----
            app.MapGet(P + "/perfil", (HttpContext ctx) =>
            {
                if (AuthError(ctx, state, out var u) is IResult bad) return bad;
                return Routes.Json(ProfileJson(state, u));
            });

            app.MapPost(P + "/editarPerfil", async (HttpContext ctx) =>
            {
                if (AuthError(ctx, state, out var u) is IResult bad) return bad;
                var b = await Routes.ReadBody(ctx.Request);
                if (b.Malformed) return Routes.LbError(422, "DATOS_INVALIDOS", "Solicitud inválida");
                string fecha = null, genero = null, celular = null;
                if (b.Has("nombre") && string.IsNullOrWhiteSpace(b.Str("nombre")))
                    return Routes.LbError(422, "DATOS_INCOMPLETOS", "El nombre no puede quedar vacío");
                if (b.Has("fechaNacimiento") && !State.TryNormalizeDate(b.Str("fechaNacimiento"), out fecha))
                    return Routes.LbError(422, "FECHA_INVALIDA", "La fecha de nacimiento no es válida");
                if (u.BirthDateLocked && fecha != null && fecha != u.FechaNacimiento)
                    return Routes.LbError(422, "FECHA_BLOQUEADA", "La fecha de nacimiento ya no se puede cambiar");
                if (b.Has("genero"))
                {
                    genero = NormalizeGender(b.Str("genero"));
                    if (genero == null) return Routes.LbError(422, "GENERO_INVALIDO", "El género no es válido");
                }
                if (b.Has("celular"))
                {
                    celular = new string((b.Str("celular") ?? "").Where(char.IsDigit).ToArray());
                    if (celular.Length != 10) return Routes.LbError(422, "CELULAR_INVALIDO", "El celular debe tener 10 dígitos");
                }
                lock (state)
                {
                    if (b.Has("nombre")) u.Nombre = b.Str("nombre").Trim();
                    if (b.Has("apellidoPaterno")) u.ApellidoPaterno = b.Str("apellidoPaterno")?.Trim();
                    if (b.Has("apellidoMaterno")) u.ApellidoMaterno = b.Str("apellidoMaterno")?.Trim();
                    if (fecha != null) { u.FechaNacimiento = fecha; u.BirthDateLocked = true; }
                    if (genero != null) u.Genero = genero;
                    if (celular != null) u.Celular = celular;
                }
                return Routes.Json(ProfileJson(state, u));
            });

            app.MapDelete(P + "/user", (HttpContext ctx) =>
            {
                if (AuthError(ctx, state, out var u) is IResult bad) return bad;
                state.DeleteUser(u);
                Console.WriteLine($"[server] account {u.Email} deleted");
                return Routes.Json(new Dictionary<string, object> { ["id"] = u.Id, ["deleted"] = true });
            });

            app.MapGet(P + "/compras", (HttpContext ctx) =>
            {
                if (AuthError(ctx, state, out var u) is IResult bad) return bad;
                List<Purchase> list;
                lock (state) list = u.Purchases.ToList();
                return Routes.Json(list.Select(p =>
                {
                    var store = state.StoreById(p.StoreId);
                    return new Dictionary<string, object>
                    {
                        ["id"] = p.Id,
                        ["descripcion"] = p.Descripcion,
                        ["origen"] = store?.Nombre ?? "",
                        ["fecha"] = p.Fecha,
                        ["color_hex"] = store?.ColorHex ?? "#5CB948",
                        ["puntos"] = p.Puntos,
                        ["tiendaId"] = p.StoreId,
                    };
                }).ToList());
            });

            app.MapGet(P + "/miNivel", (HttpContext ctx) =>
            {
                if (AuthError(ctx, state, out var u) is IResult bad) return bad;
                var level = state.LevelOf(u);
                return Routes.Json(new Dictionary<string, object>
                {
                    ["nivelActual"] = level.Nombre,
                    ["visitasAcumuladas"] = state.Visits(u).ToString(CultureInfo.InvariantCulture),
                    ["niveles"] = state.Seed.Levels.OrderBy(l => l.VisitasRequeridas).Select(LevelJson).ToList(),
                });
            });

            // ---- public content (guests call these without a token) ----
            app.MapGet(P + "/promociones", (HttpContext ctx) =>
            {
                if (OptionalAuthError(ctx, state) is IResult bad) return bad;
                var today = DateTime.Today;
                return Routes.Json(state.Seed.Promotions
                    .Where(p => InRange(p.Inicio, p.Fin, today))
                    .Select(p => new Dictionary<string, object>
                    {
                        ["id"] = p.Id,
                        ["nombre"] = p.Nombre,
                        ["descripcion"] = p.Descripcion,
                        ["imagen"] = p.Imagen,
                        ["imagenDetalle"] = p.ImagenDetalle,
                        ["imagenHome"] = p.ImagenHome,
                        ["fechaInicio"] = p.Inicio,
                        ["fechaFin"] = p.Fin,
                        ["tiendas"] = p.Tiendas,
                    }).ToList());
            });

            app.MapGet(P + "/tiendas", (HttpContext ctx) =>
            {
                if (OptionalAuthError(ctx, state) is IResult bad) return bad;
                return Routes.Json(state.Seed.Stores.Select(StoreJson).ToList());
            });

            app.MapGet(P + "/notificaciones", (HttpContext ctx) =>
            {
                if (OptionalAuthError(ctx, state) is IResult bad) return bad;
                return Routes.Json(state.Seed.Notifications.Select(NotificationJson).ToList());
            });

            // ---- membership pieces this client sends to app-api.example ----
            MembershipRoutes.MapOnAppApi(app, state, P);

            // ---- app-api-staging.example ----
            app.MapPost(S + "/app/RegistroDispositivo", async (HttpContext ctx) =>
            {
                if (AuthError(ctx, state, out var u) is IResult bad) return bad;
                var b = await Routes.ReadBody(ctx.Request);
                var device = b.Str("idDispositivo");
                var codigo = b.Str("CodigoUsuario");
                if (string.IsNullOrWhiteSpace(device))
                    return Routes.LbError(422, "DATOS_INCOMPLETOS", "Falta el identificador del dispositivo");
                if (!string.IsNullOrWhiteSpace(codigo) && codigo != u.Id)
                    return Routes.LbError(403, "USUARIO_INVALIDO", "El usuario no corresponde a la sesión");
                lock (state) if (!u.DeviceTokens.Contains(device)) u.DeviceTokens.Add(device);
                return Routes.Json(true);
            });

            app.MapPost(S + "/app/api/updateContrasena", async (HttpContext ctx) =>
            {
                if (AuthError(ctx, state, out var u) is IResult bad) return bad;
                var b = await Routes.ReadBody(ctx.Request);
                var current = b.Str("current");
                var nw = b.Str("new");
                var confirm = b.Str("confirm");
                if (string.IsNullOrEmpty(current) || string.IsNullOrEmpty(nw) || string.IsNullOrEmpty(confirm))
                    return Routes.LbError(422, "DATOS_INCOMPLETOS", "Faltan datos para cambiar la contraseña");
                if (u.Password == null || u.Password != current)
                    return Routes.LbError(422, "CONTRASENA_ACTUAL_INCORRECTA", "La contraseña actual es incorrecta");
                if (nw != confirm)
                    return Routes.LbError(422, "CONTRASENA_NO_COINCIDE", "La contraseña nueva y su confirmación no coinciden");
                if (PasswordProblem(nw) is string pw)
                    return Routes.LbError(422, "CONTRASENA_INVALIDA", pw);
                lock (state) u.Password = nw;
                Console.WriteLine($"[server] password of {u.Email} changed");
                return Routes.Json(new Dictionary<string, object>
                {
                    ["response"] = true,
                    ["status"] = 200,
                    ["message"] = "Contraseña actualizada",
                    ["mensaje"] = "Contraseña actualizada",
                });
            });
        }

        // ---- checks ----

        internal static IResult ApiKeyError(HttpContext ctx, State state)
        {
            var key = ctx.Request.Headers["api-key"].FirstOrDefault();
            if (string.IsNullOrEmpty(state.Seed.ApiKey) || key == state.Seed.ApiKey) return null;
            return Routes.LbError(401, "API_KEY_INVALIDA", "api-key inválida");
        }

        /// <summary>The api-key and the user's bearer token; u is the signed-in user.</summary>
        internal static IResult AuthError(HttpContext ctx, State state, out User u)
        {
            u = null;
            if (ApiKeyError(ctx, state) is IResult bad) return bad;
            var token = Routes.Bearer(ctx.Request);
            if (string.IsNullOrEmpty(token))
                return Routes.LbError(401, "NO_AUTORIZADO", "Falta el token de sesión");
            u = state.UserFromToken(token);
            if (u == null)
                return Routes.LbError(401, "NO_AUTORIZADO", "La sesión no es válida o ya venció");
            return null;
        }

        /// <summary>Guests send no token; a token that is sent must be valid.</summary>
        internal static IResult OptionalAuthError(HttpContext ctx, State state)
        {
            if (ApiKeyError(ctx, state) is IResult bad) return bad;
            var token = Routes.Bearer(ctx.Request);
            if (!string.IsNullOrEmpty(token) && state.UserFromToken(token) == null)
                return Routes.LbError(401, "NO_AUTORIZADO", "La sesión no es válida o ya venció");
            return null;
        }

        internal static string PasswordProblem(string p)
        {
            if (string.IsNullOrEmpty(p) || p.Length < 6) return "La contraseña debe tener al menos 6 caracteres";
            return null;
        }

        /// <summary>
        /// The sign-in stand-ins' tokens name the user: "fake-oauth:&lt;email&gt;", the Host's
        /// "standin:&lt;provider&gt;:&lt;email&gt;" or the bare e-mail. Anything else is refused, as a
        /// real provider's bad token would be.
        /// </summary>
        internal static string EmailFromOAuthToken(string token)
        {
            if (string.IsNullOrWhiteSpace(token)) return null;
            token = token.Trim();
            if (token.StartsWith("fake-oauth:", StringComparison.OrdinalIgnoreCase)) token = token.Substring("fake-oauth:".Length);
            if (token.StartsWith("standin:", StringComparison.OrdinalIgnoreCase)) token = token.Substring(token.LastIndexOf(':') + 1);
            return State.IsEmail(token) ? token.Trim() : null;
        }

        internal static string NormalizeGender(string g)
        {
            if (g == null) return null;
            switch (g.Trim().ToUpperInvariant())
            {
                case "H": case "HOMBRE": case "MASCULINO": case "MALE": return "H";
                case "M": case "MUJER": case "FEMENINO": case "FEMALE": case "F": return "M";
                case "O": case "OTRO": case "OTHER": return "O";
                case "-": case "": return "-";
                default: return null;
            }
        }

        internal static bool InRange(string from, string to, DateTime day)
        {
            if (DateTime.TryParse(from, CultureInfo.InvariantCulture, DateTimeStyles.None, out var f) && day < f.Date) return false;
            if (DateTime.TryParse(to, CultureInfo.InvariantCulture, DateTimeStyles.None, out var t) && day > t.Date) return false;
            return true;
        }

        // ---- reply shapes ----

        internal static Dictionary<string, object> LevelJson(Level l) => new()
        {
            ["id"] = l.Id,
            ["nombre"] = l.Nombre,
            ["imagen"] = l.Imagen,
            ["visitasRequeridas"] = l.VisitasRequeridas.ToString(CultureInfo.InvariantCulture),
            ["beneficios"] = l.Beneficios,
            ["beneficiosVigentes"] = l.BeneficiosVigentes,
        };

        internal static Dictionary<string, object> StoreJson(Store s) => new()
        {
            ["id"] = s.Id,
            ["nombre"] = s.Nombre,
            ["direccion"] = s.Direccion,
            ["horario"] = s.Horario,
            ["telefono"] = s.Telefono,
            ["latitud"] = s.Latitud,
            ["longitud"] = s.Longitud,
            ["imagen"] = s.Imagen,
            ["terraza"] = s.Terraza,
        };

        internal static Dictionary<string, object> NotificationJson(Notification n) => new()
        {
            ["id"] = n.Id,
            ["titulo"] = n.Titulo,
            ["mensaje"] = n.Mensaje,
            ["descripcionLarga"] = n.DescripcionLarga ?? "",
            ["imagen"] = n.Imagen,
            ["fecha"] = n.Fecha,
            ["categoria"] = n.Categoria,
            ["tipoNps"] = n.TipoNps,
            ["diasRespuesta"] = n.DiasRespuesta,
            ["requiereRespuesta"] = n.RequiereRespuesta,
        };

        internal static Dictionary<string, object> VersionJson(State state) => new()
        {
            ["android"] = state.Seed.Versions.Android,
            ["ios"] = state.Seed.Versions.Ios,
        };

        internal static Dictionary<string, object> ProfileJson(State state, User u)
        {
            lock (state)
                return new Dictionary<string, object>
                {
                    ["id"] = u.Id,
                    ["nombre"] = u.Nombre,
                    ["apellidoPaterno"] = u.ApellidoPaterno,
                    ["apellidoMaterno"] = u.ApellidoMaterno,
                    ["correo"] = u.Email,
                    ["celular"] = u.Celular,
                    ["genero"] = u.Genero,
                    ["fechaNacimiento"] = u.FechaNacimiento,
                    ["puedeModificarDatos"] = !u.BirthDateLocked,
                    ["tarjeta"] = u.Tarjeta,
                    ["puntos"] = u.Puntos.ToString(CultureInfo.InvariantCulture),
                    ["visitas"] = state.Visits(u),
                    ["nivel"] = state.LevelOf(u).Nombre,
                };
        }

        internal static Dictionary<string, object> LoginJson(State state, User u)
        {
            var d = ProfileJson(state, u);
            d["token"] = state.IssueUserToken(u);
            d["expirationTime"] = 24;
            return d;
        }
    }
}
