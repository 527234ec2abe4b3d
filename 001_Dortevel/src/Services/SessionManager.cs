/*
 * Wraps the app's REST calls for login, registration, profile, offers, notifications, ratings,
 * surveys and games in one shared object built on BaseHttpService. Most public methods take the
 * same path: set BaseUrl, load the token through GetCacheToken, build a single-quoted JSON body
 * with JsonText, set the path and the useNewApi option through FormOptions, then call one of the
 * inherited Insert, Get or Update helpers. GetCacheToken falls back to GetToken and caches the
 * result in AppSettings under "AppToken". Results come back as a tuple of success flag, payload
 * and ErrorResponse; on failure the payload becomes null or false, while the flag and error pass
 * through. BaseUrl and AuthToken live on the single shared instance, so each call re-sets BaseUrl
 * and most reload AuthToken before sending.
 */
using Dortevel.Helpers;
using Dortevel.Model;
using Dortevel.Model.Api;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace Dortevel.Services
{
    public class SessionManager : BaseHttpService
    {
        // Singleton
        private static SessionManager _instance;

        public static SessionManager Instance
        {
            get
            {
                // The instance is created on first access and then reused, so every caller shares
                // the same BaseUrl and AuthToken state inherited from BaseHttpService.
                if (_instance == null)
                    _instance = new SessionManager();
                return _instance;
            }
        }


        /// <summary>
        /// Requests a fresh API token from the auth endpoint with the app's fixed credentials. It
        /// returns the token text on success, and string.Empty on a failed response or on any
        /// exception, which is swallowed. Callers treat empty as "no token".
        /// </summary>
        public async Task<string> GetToken()
        {
            try
            {
                // BaseUrl is shared instance state, so it is set before every request rather than
                // once.
                BaseUrl = "https://app-api.sample-brand.example/api";
                string postData = @"{
                  'usuario':'<API_USER>',
                  'contrasena':'<API_PASSWORD>'
                }";

                var options = FormOptions(null, "/Auth/Token");
                options.Add("useNewApi", "true");
                // The tuple's first item is the success flag and the second is the parsed
                // TokenModel. The token is read only when the flag is true.
                var response = await InsertWithResponse<TokenModel>(postData, options);

                if (response.Item1)
                {
                    return response.Item2.Token;
                }
            }
            catch (Exception ex)
            {
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the token cached in AppSettings when there is one. When the cache is null or
        /// empty, it calls GetToken and stores whatever comes back, even an empty string. An empty
        /// result therefore makes the next call try again rather than sticking.
        /// </summary>
        private async Task<string> GetCacheToken()
        {
            // AuthToken is assigned here as well as returned, so the base class already holds the
            // token before the caller's request is built.
            AuthToken = AppSettings.GetProperty("AppToken");
            if (string.IsNullOrEmpty(AuthToken))
            {
                AuthToken = await Instance.GetToken();
                AppSettings.SetProperty("AppToken", AuthToken);
            }
            return AuthToken;
        }

        /// <summary>
        /// Turns a value into a JSON string literal delimited by single quotes, to match the
        /// hand-built bodies below. Newtonsoft escapes the delimiter and control characters. For
        /// example, O'Brien becomes 'O\'Brien', and null becomes ''.
        /// </summary>
        private static string JsonText(string value)
        {
            return JsonConvert.ToString(value ?? string.Empty, '\'');
        }

        /// <summary>
        /// Logs a user in with email and password. On success it returns the server's UserModel; on
        /// failure it returns a null user with the helper's error.
        /// </summary>
        public async Task<(bool, UserModel, ErrorResponse)> SingIn(string email, string password)
        {
            BaseUrl = "https://app-api.sample-brand.example/api";
            AuthToken = await GetCacheToken();
            // If the cached lookup still produced no token, one more fetch is made and cached
            // before the login body is sent.
            if (string.IsNullOrEmpty(AuthToken))
            {
                AuthToken = await Instance.GetToken();
                AppSettings.SetProperty("AppToken", AuthToken);
            }


            // The fields are concatenated inside a verbatim string, so each value must go through
            // JsonText to keep quotes in names or passwords from breaking the body.
            string postData = @"{
                'usuario':" + JsonText(email) + @",
                'contrasena':" + JsonText(password) + @"
            }";

            var options = FormOptions(null, "/login");
            options.Add("useNewApi", "true");
            var response = await InsertWithResponse<UserModel>(postData, options);

            if (response.Item1)
            {
                return (response.Item1, response.Item2, response.Item3);
            }
            else
            {
                return (response.Item1, null, response.Item3);
            }
        }

        /// <summary>
        /// Logs in from a Facebook profile with only email and name. It uses the
        /// InsertWithResponse400 helper rather than InsertWithResponse, and returns the same
        /// success, user and error tuple shape.
        /// </summary>
        public async Task<(bool, UserModel, ErrorResponse)> FacebookSingIn(string email, string nombre)
        {
            BaseUrl = "https://app-api.sample-brand.example/api";
            AuthToken = await GetCacheToken();

            string postData = @"{
                'correo':" + JsonText(email) + @",
                'nombre':" + JsonText(nombre) + @",
            }";

            var options = FormOptions(null, "/api/LoginFB");
            options.Add("useNewApi", "true");
            var response = await InsertWithResponse400<UserModel>(postData, options);
            if (response.Item1)
            {
                return (response.Item1, response.Item2, response.Item3);
            }
            else
            {
                return (response.Item1, null, response.Item3);
            }
        }

        /// <summary>
        /// Same Facebook login endpoint as FacebookSingIn, but it also sends the Facebook id,
        /// gender and birth date. Omitted optional arguments default to empty strings, which
        /// JsonText sends as ''.
        /// </summary>
        public async Task<(bool, UserModel, ErrorResponse)> FacebookSingInWithDate(string email, string nombre, string facebookId = "", string genero = "", string fechaNacimiento = "")
        {
            BaseUrl = "https://app-api.sample-brand.example/api";
            AuthToken = await GetCacheToken();

            string postData = @"{
                'correo':" + JsonText(email) + @",
                'nombre':" + JsonText(nombre) + @",
                'facebookID':" + JsonText(facebookId) + @",
                'genero':" + JsonText(genero) + @",
                'fechaNacimiento':" + JsonText(fechaNacimiento) + @"
            }";

            var options = FormOptions(null, "/api/LoginFB");
            options.Add("useNewApi", "true");
            var response = await InsertWithResponse400<UserModel>(postData, options);
            if (response.Item1)
            {
                return (response.Item1, response.Item2, response.Item3);
            }
            else
            {
                return (response.Item1, null, response.Item3);
            }
        }

        /// <summary>
        /// Older registration call that posts the profile and expects a UserModel back. Register
        /// posts the same body to the same path but parses an ErrorResponse envelope instead.
        /// </summary>
        public async Task<(bool, UserModel, ErrorResponse)> RegisterOld(string email, string name, string lastname, string dateBirth, string gender, string password)
        {
            BaseUrl = "https://app-api.sample-brand.example/api";
            AuthToken = await GetCacheToken();

            string postData = @"{
                'nombre':" + JsonText(name) + @",
                'apellido':" + JsonText(lastname) + @",
                'correo':" + JsonText(email) + @",
                'fechaNacimiento':" + JsonText(dateBirth) + @",
                'genero':" + JsonText(gender) + @",
                'contrasena':" + JsonText(password) + @"
            }";

            var options = FormOptions(null, "/registro");
            options.Add("useNewApi", "true");
            var response = await InsertWithResponse<UserModel>(postData, options);

            if (response.Item1)
            {
                return (response.Item1, response.Item2, response.Item3);
            }
            else
            {
                return (response.Item1, null, response.Item3);
            }
        }
        /// <summary>
        /// Registers a user and unpacks the server's envelope. The body is parsed as ErrorResponse,
        /// whose Errors list or Data field decides the result.
        /// </summary>
        public async Task<(bool, UserResponse, ErrorResponse)> Register(string email, string name, string lastname, string dateBirth, string gender, string password)
        {
            BaseUrl = "https://app-api.sample-brand.example/api";
            AuthToken = await GetCacheToken();

            string postData = @"{
                'nombre':" + JsonText(name) + @",
                'apellido':" + JsonText(lastname) + @",
                'correo':" + JsonText(email) + @",
                'fechaNacimiento':" + JsonText(dateBirth) + @",
                'genero':" + JsonText(gender) + @",
                'contrasena':" + JsonText(password) + @"
            }";

            var options = FormOptions(null, "/registro");
            options.Add("useNewApi", "true");
            var response = await InsertWithResponseType<ErrorResponse>(postData, options);

            // Transport success does not mean the registration succeeded. When the envelope
            // carries errors, the first tuple item is still true but the user is null and the
            // envelope is returned as the error, so callers must inspect the third item.
            if (response.Item1)
            {
                try
                {

                    if (response.Item2 != null)
                    {
                        // Only the first error message is logged; the whole envelope goes back to
                        // the caller.
                        if (response.Item2.Errors?.Count > 0)
                        {
                            if (!string.IsNullOrEmpty(response.Item2.Errors[0]))
                                Console.WriteLine(response.Item2.Errors[0]);
                            return (response.Item1, null, response.Item2);
                        }
                        else if (response.Item2.Data != null)
                        {
                            Console.WriteLine(response.Item2.Data);
                            // Success case: Data holds the registered UserResponse and no error is
                            // returned.
                            return (response.Item1, response.Item2.Data, null);
                        }
                        else
                        {
                            // An envelope with neither errors nor data yields true with both
                            // payload and error null.
                            return (response.Item1, null, null);
                        }
                    }
                }
                catch
                {

                }
                // Reached when the envelope is null or inspecting it threw. The result is true,
                // null, and the same envelope, which is null in the first case.
                return (response.Item1, null, response.Item2);
            }
            else
            {
                return (response.Item1, null, response.Item3);
            }
        }
        /// <summary>
        /// Fetches the user's Meliponas collection from the V2 per-user path. idUser is formatted
        /// into the path without escaping.
        /// </summary>
        public async Task<(bool, Meliponas, ErrorResponse)> GetMyBeess(string idUser)
        {
            BaseUrl = "https://app-api.sample-brand.example/api";
            AuthToken = await GetCacheToken();

            var options = FormOptions(null, string.Format("/api/Usuario/{0}/MeliponasV2", idUser));
            options.Add("useNewApi", "true");
            var response = await GetWithResponse<Meliponas>(string.Empty, options);

            if (response.Item1)
            {
                return (response.Item1, response.Item2, response.Item3);
            }
            else
            {
                return (response.Item1, null, response.Item3);
            }
        }

        /// <summary>
        /// Fetches the user's history from the V2 per-user path, returning null history with the
        /// error on failure.
        /// </summary>
        public async Task<(bool, HistoryResponse, ErrorResponse)> GetHistory(string idUser)
        {
            BaseUrl = "https://app-api.sample-brand.example/api";
            AuthToken = await GetCacheToken();

            var options = FormOptions(null, string.Format("/api/Usuarios/{0}/HistorialV2", idUser));
            options.Add("useNewApi", "true");
            var response = await GetWithResponse<HistoryResponse>(string.Empty, options);

            if (response.Item1)
            {
                return (response.Item1, response.Item2, response.Item3);
            }
            else
            {
                return (response.Item1, null, response.Item3);
            }
        }

        /// <summary>
        /// Loads promotions. useStored switches the request to the store promotions path. A call
        /// with no arguments binds to the parameterless GetOfferts overload below, so this one
        /// needs at least one argument to be chosen.
        /// </summary>
        public async Task<(bool, OffertsResponse, ErrorResponse)> GetOfferts(string idUser = default, bool useStored = false)
        {
            BaseUrl = "https://app-api.sample-brand.example/api";
            AuthToken = await GetCacheToken();

            var options = FormOptions(null, "/api/Promociones");
            // FormOptions is rebuilt rather than edited, so useNewApi is added only to the options
            // object that is actually sent.
            if (useStored)
                options = FormOptions(null, "/api/PromocionesTienda");
            options.Add("useNewApi", "true");
            var response = await GetWithResponse<OffertsResponse>(string.Empty, options);

            if (response.Item1)
            {
                return (response.Item1, response.Item2, response.Item3);
            }
            else
            {
                return (response.Item1, null, response.Item3);
            }
        }

        /// <summary>
        /// Fetches the magazine content and returns null content with the error on failure.
        /// </summary>
        public async Task<(bool, RevisteResponse, ErrorResponse)> GetSiteRevitsa()
        {
            BaseUrl = "https://app-api.sample-brand.example/api";
            AuthToken = await GetCacheToken();

            var options = FormOptions(null, "/api/Revista");
            options.Add("useNewApi", "true");
            var response = await GetWithResponse<RevisteResponse>(string.Empty, options);

            if (response.Item1)
            {
                return (response.Item1, response.Item2, response.Item3);
            }
            else
            {
                return (response.Item1, null, response.Item3);
            }
        }

        /// <summary>
        /// Parameterless overload hitting the same promotions path, but parsed as a plain
        /// PromocionesVigentes array through the GetWhitResponse helper instead of the
        /// OffertsResponse wrapper.
        /// </summary>
        public async Task<(bool, PromocionesVigentes[], ErrorResponse)> GetOfferts()
        {
            BaseUrl = "https://app-api.sample-brand.example/api";
            AuthToken = await GetCacheToken();

            var options = FormOptions(null, "/api/Promociones");
            options.Add("useNewApi", "true");
            var response = await GetWhitResponse<PromocionesVigentes[]>(null, options, false);
            if (response.Item1)
            {
                return (response.Item1, response.Item2, response.Item3);
            }
            else
            {
                return (response.Item1, null, response.Item3);
            }
        }

        /// <summary>
        /// Asks the server to start a password reset for the given email. The email goes in the
        /// query string, and the boolean reply becomes the second item.
        /// </summary>
        public async Task<(bool, bool, ErrorResponse)> GetResetPassword(string email)
        {
            BaseUrl = "https://app-api.sample-brand.example/api";
            AuthToken = await GetCacheToken();

            // The email is escaped for the query string and null is sent as empty; for example, "a
            // b" becomes "a%20b".
            var options = FormOptions(null, string.Format("/api/RestablecerContrasena?correo={0}", Uri.EscapeDataString(email ?? string.Empty)));
            options.Add("useNewApi", "true");
            var response = await InsertWithResponse<bool>(null, options);
            if (response.Item1)
            {
                return (response.Item1, response.Item2, response.Item3);
            }
            else
            {
                return (response.Item1, false, response.Item3);
            }
        }


        /// <summary>
        /// Version 2 of the password reset. On success the first item is the server's CorreoEnviado
        /// flag rather than the transport flag, so a delivered response can still return false when
        /// no mail was sent.
        /// </summary>
        public async Task<(bool, ResponseResetPassword, ErrorResponse)> GetResetPasswordV2(string email)
        {
            BaseUrl = "https://app-api.sample-brand.example/api";
            AuthToken = await GetCacheToken();

            var options = FormOptions(null, string.Format("/api/RestablecerContrasena/v2?correo={0}", Uri.EscapeDataString(email ?? string.Empty)));
            options.Add("useNewApi", "true");
            var response = await InsertWithResponse400<ResponseResetPassword>(null, options);
            if (response.Item1)
            {
                return (response.Item2.Data.CorreoEnviado, response.Item2, response.Item3);
            }
            else
            {
                return (response.Item1, null, response.Item3);
            }
        }

        /// <summary>
        /// Reads the profile from the fixed /perfil path as an array of UserModel.
        /// </summary>
        public async Task<(bool, UserModel[], ErrorResponse)> GetProfile(string idUser)
        {
            BaseUrl = "https://app-api.sample-brand.example/api";
            AuthToken = await GetCacheToken();

            var options = FormOptions(null, string.Format("/perfil", idUser));
            options.Add("useNewApi", "true");
            var response = await GetWithResponse<UserModel[]>(string.Empty, options);

            if (response.Item1)
            {
                return (response.Item1, response.Item2, response.Item3);
            }
            else
            {
                return (response.Item1, null, response.Item3);
            }
        }

        /// <summary>
        /// Updates first and last name through the update helper. The second item is true exactly
        /// when the first is, regardless of what the server's body parsed to.
        /// </summary>
        public async Task<(bool, bool, ErrorResponse)> EditProfile(string idUser, string username, string userlastname)
        {
            BaseUrl = "https://app-api.sample-brand.example/api";
            AuthToken = await GetCacheToken();


            // Apostrophes are stripped from the last name before JsonText escapes it, so
            // "D'Angelo" is sent as 'DAngelo'. A null last name throws at Replace before any
            // request is made.
            string postData = @"{
                'nombre':" + JsonText(username) + @",
                'apellido':" + JsonText(userlastname.Replace("'", "")) + @"
            }";

            var options = FormOptions(null, string.Format("/perfil", idUser));
            options.Add("useNewApi", "true");

            var response = await UpdateWithResponse<bool>(postData, options);
            if (response.Item1)
            {
                return (response.Item1, true, response.Item3);
            }
            else
            {
                return (response.Item1, false, response.Item3);
            }

        }

        /// <summary>
        /// Same profile update as EditProfile plus the birth date, with the same apostrophe
        /// stripping and null behavior for the last name.
        /// </summary>
        public async Task<(bool, bool, ErrorResponse)> EditProfileDate(string idUser, string username, string userlastname, DateTime date)
        {
            BaseUrl = "https://app-api.sample-brand.example/api";
            AuthToken = await GetCacheToken();


            // The date is not passed through JsonText. It is formatted directly as day-month-year
            // inside literal quotes, so 5 March 1990 is sent as '05-03-1990'.
            string postData = @"{
                'nombre':" + JsonText(username) + @",
                'fechaNacimiento':'" + date.ToString("dd-MM-yyyy") + @"', 
                'apellido':" + JsonText(userlastname.Replace("'", "")) + @"
            }";

            var options = FormOptions(null, string.Format("/perfil", idUser));
            options.Add("useNewApi", "true");

            var response = await UpdateWithResponse<bool>(postData, options);
            if (response.Item1)
            {
                return (response.Item1, true, response.Item3);
            }
            else
            {
                return (response.Item1, false, response.Item3);
            }

        }

        /// <summary>
        /// Changes the user's password through the per-user update path. The bool payload is
        /// derived from the success flag.
        /// </summary>
        public async Task<(bool, bool, ErrorResponse)> UpdatePassword(string idUser, string newPassword)
        {
            BaseUrl = "https://app-api.sample-brand.example/api";
            AuthToken = await GetCacheToken();

            string postData = @"{
                'contrasena':" + JsonText(newPassword) + @"
            }";

            var options = FormOptions(null, string.Format("/api/Usuarios/{0}/CambioContrasena", idUser));
            options.Add("useNewApi", "true");

            var response = await UpdateWithResponse<bool>(postData, options);
            if (response.Item1)
            {
                return (response.Item1, true, response.Item3);
            }
            else
            {
                return (response.Item1, false, response.Item3);
            }

        }
        /// <summary>
        /// Fetches notifications as a bare Notif array and wraps it in a NotificationsResponse. The
        /// wrapper is built before the success check, but on failure null is returned instead.
        /// </summary>
        public async Task<(bool, NotificationsResponse, ErrorResponse)> GetNotifications()
        {
            BaseUrl = "https://app-api.sample-brand.example/api";
            AuthToken = await GetCacheToken();

            var options = FormOptions(null, "/api/Notificaciones");
            options.Add("useNewApi", "true");
            var response = await GetWithResponse<Notif[]>(string.Empty, options);
            var notifData = new NotificationsResponse();
            notifData.ListaNotificaciones = response.Item2;
            if (response.Item1)
            {
                return (response.Item1, notifData, response.Item3);
            }
            else
            {
                return (response.Item1, null, response.Item3);
            }
        }

        /// <summary>
        /// Fetches the products the user can rate, along with their ratings, for the given user id.
        /// </summary>
        public async Task<(bool, ProductsResponse, ErrorResponse)> GetProducts(string idUser)
        {
            BaseUrl = "https://app-api.sample-brand.example/api";
            AuthToken = await GetCacheToken();

            var options = FormOptions(null, string.Format("/api/Productos/Calificaciones/{0}", idUser));
            options.Add("useNewApi", "true");
            var response = await GetWithResponse<ProductsResponse>(string.Empty, options);

            if (response.Item1)
            {
                return (response.Item1, response.Item2, response.Item3);
            }
            else
            {
                return (response.Item1, null, response.Item3);
            }
        }

        /// <summary>
        /// Posts a product rating. The bool payload mirrors the success flag.
        /// </summary>
        public async Task<(bool, bool, ErrorResponse)> SetProductRating(string iduser, string idproduct, string rating)
        {
            BaseUrl = "https://app-api.sample-brand.example/api";
            AuthToken = await GetCacheToken();

            // rating is inserted without JsonText or quotes, so it must already be numeric text.
            // For example, "4" yields 'calificacion':4.
            string postData = @"{
                'codigoUsuario':" + JsonText(iduser) + @",
                'codigoProducto':" + JsonText(idproduct) + @",
                'calificacion':" + rating + @"
            }";

            var options = FormOptions(null, "/api/Productos/Calificaciones");
            options.Add("useNewApi", "true");
            var response = await InsertWithResponse<bool>(postData, options);

            if (response.Item1)
            {
                return (response.Item1, true, response.Item3);
            }
            else
            {
                return (response.Item1, false, response.Item3);
            }
        }

        /// <summary>
        /// Checks the server's app version. It never calls GetCacheToken, so AuthToken keeps
        /// whatever value the shared instance last held, and nothing is loaded when none was set.
        /// </summary>
        public async Task<(bool, AppVersion, ErrorResponse)> GetServerVersion()
        {
            BaseUrl = "https://app-api.sample-brand.example/api";

            var options = FormOptions(null, "/version");
            options.Add("useNewApi", "true");
            var response = await GetWithResponse<AppVersion>(string.Empty, options);

            if (response.Item1)
            {
                return (response.Item1, response.Item2, response.Item3);
            }
            else
            {
                return (response.Item1, null, response.Item3);
            }
        }

        /// <summary>
        /// Registers the device's push token for the user with the device registration endpoint.
        /// </summary>
        public async Task<(bool, bool, ErrorResponse)> SetDeciveToken(string iduser, string token)
        {
            BaseUrl = "https://app-api.sample-brand.example/api";
            AuthToken = await GetCacheToken();

            string postData = @"{
                'CodigoUsuario':" + JsonText(iduser) + @",
                'idDispositivo':" + JsonText(token) + @"
            }";

            var options = FormOptions(null, "/RegistroDispositivo");
            options.Add("useNewApi", "true");
            var response = await InsertWithResponse<bool>(postData, options);

            if (response.Item1)
            {
                return (response.Item1, true, response.Item3);
            }
            else
            {
                return (response.Item1, false, response.Item3);
            }
        }

        /// <summary>
        /// Fetches one notification's detail. Any exception, including from the token fetch, is
        /// logged and turned into false with null detail and null error.
        /// </summary>
        public async Task<(bool, NotificationsDetailResponse, ErrorResponse)> GetNotificationDetail(string idNotification)
        {
            try
            {
                BaseUrl = "https://app-api.sample-brand.example/api";
                AuthToken = await GetCacheToken();

                var options = FormOptions(null, string.Format("/api/NotificacionDetalle/{0}", idNotification));
                options.Add("useNewApi", "true");
                var response = await GetWithResponse<NotificationsDetailResponse>(string.Empty, options);

                if (response.Item1)
                {
                    return (response.Item1, response.Item2, response.Item3);
                }
                else
                {
                    return (response.Item1, null, response.Item3);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return (false, null, null);
            }
        }


        /// <summary>
        /// Loads the pending app-rating survey for the user. The token fetch and option building
        /// sit outside the try block, so only failures in the request itself are swallowed into
        /// false, null, null.
        /// </summary>
        public async Task<(bool, AppRateResponse, ErrorResponse)> GetAppRate(string idUser)
        {
            BaseUrl = "https://app-api.sample-brand.example/api";
            AuthToken = await GetCacheToken();

            var options = FormOptions(null, String.Format("/api/nps?CodigoUsuario={0}", idUser));
            options.Add("useNewApi", "true");
            try
            {
                var response = await GetWhitResponse<AppRateResponse>(null, options, false);
                if (response.Item1)
                {
                    return (response.Item1, response.Item2, response.Item3);
                }
                else
                {
                    return (response.Item1, null, response.Item3);
                }
            }
            catch
            {
                
            }
            return (false, null, null);
        }

        /// <summary>
        /// Submits an answer to a rating question with a PATCH to the question's path. Any
        /// exception returns false, false, null.
        /// </summary>
        public async Task<(bool, bool, ErrorResponse)> SendAppRate(string idQuestion, string calificacion, string idRespuesta, string detalleRespuesta)
        {
            try
            {
                BaseUrl = "https://app-api.sample-brand.example/api";
                AuthToken = await GetCacheToken();

                // The answer is built as its own single-quoted object and then spliced unquoted
                // into the outer body, so it is sent as a nested object under respuesta rather
                // than as a string.
                var post = @"{
                'calificacion':" + JsonText(calificacion) + @",
                'idRespuesta':" + JsonText(idRespuesta) + @",
                'detalleRespuesta':" + JsonText(detalleRespuesta) + @"
            }";

                // omitido is sent as the string 'false', not a boolean; DismmisAppRate sends
                // 'true' on the same path.
                string postData = @"{
                'omitido':'false',
                'respuesta':" + post + @"
            }";

                var options = FormOptions(null, String.Format("/api/nps/{0}", idQuestion));
                options.Add("useNewApi", "true");
                var response = await UpdateUsingPatchWithResponse<bool>(postData, options);
                if (response.Item1)
                {
                    return (response.Item1, true, response.Item3);
                }
                else
                {
                    return (response.Item1, false, response.Item3);
                }
            }
            catch
            {
                return (false,false, null);
            }

        }

        /// <summary>
        /// Marks a rating question as skipped by patching only omitido to 'true', without a
        /// respuesta object.
        /// </summary>
        public async Task<(bool, bool, ErrorResponse)> DismmisAppRate(string idQuestion)
        {
            try
            {
                BaseUrl = "https://app-api.sample-brand.example/api";
                AuthToken = await GetCacheToken();

                string postData = @"{
                'omitido':'true'
            }";

                var options = FormOptions(null, String.Format("/api/nps/{0}", idQuestion));
                options.Add("useNewApi", "true");
                var response = await UpdateUsingPatchWithResponse<bool>(postData, options);

                if (response.Item1)
                {
                    return (response.Item1, true, response.Item3);
                }
                else
                {
                    return (response.Item1, false, response.Item3);
                }
            }
            catch
            {
                return (false, false, null);
            }

        }
        /// <summary>
        /// Reads polls from the notifications path as a PollsResponse. On success the error item is
        /// always null, even if the helper returned one.
        /// </summary>
        public async Task<(bool, PollsResponse, ErrorResponse)> GetPolls()
        {
            BaseUrl = "https://app-api.sample-brand.example/api";
            AuthToken = await GetCacheToken();

            var options = FormOptions(null, "/api/Notificaciones");
            options.Add("useNewApi", "true");
            var response = await GetWithResponse<PollsResponse>(string.Empty, options);

            if (response.Item1)
            {
                return (response.Item1, response.Item2, null);
            }
            else
            {
                return (response.Item1, null, response.Item3);
            }
        }

        /// <summary>
        /// Reads survey questions as a QuestionsResponse. The format string has no placeholders, so
        /// the path is always /api/Notificaciones, and no useNewApi option is added here.
        /// </summary>
        public async Task<(bool, QuestionsResponse, ErrorResponse)> GetQuestions(string idusuario, string idencuesta)
        {
            BaseUrl = "https://app-api.sample-brand.example/api";
            AuthToken = await GetCacheToken();

            var options = FormOptions(null, string.Format("/api/Notificaciones", idusuario, idencuesta));
            var response = await GetWithResponse<QuestionsResponse>(string.Empty, options);

            if (response.Item1)
            {
                return (response.Item1, response.Item2, response.Item3);
            }
            else
            {
                return (response.Item1, null, response.Item3);
            }
        }

        /// <summary>
        /// Posts a survey answer to the notifications path without the useNewApi option. Exceptions
        /// are swallowed, and the method then falls through to false, false, null.
        /// </summary>
        public async Task<(bool, bool, ErrorResponse)> SendAnswerAsync(string idusuario, string idrespuesta)
        {
            try
            {
                BaseUrl = "https://app-api.sample-brand.example/api";
                AuthToken = await GetCacheToken();

                var postData = @"
                {
                    'idUsuario':" + JsonText(idusuario) + @",
                    'idRespuesta':" + JsonText(idrespuesta) + @"
                }";

                var options = FormOptions(null, "/api/Notificaciones");
                var response = await InsertWithResponse<object>(postData, options);
                if (response.Item1)
                {
                    return (response.Item1, true, response.Item3);
                }
                else
                {
                    return (response.Item1, false, response.Item3);
                }
            }
            catch (Exception ex)
            {

            }
            return (false, false, null);
        }

        // Gamification ======

        public async Task<(bool, GameLeaderBoardReponse, ErrorResponse)> GetGameLeaderBoardData(string gameid, string email)
        {
            try
            {
                BaseUrl = "https://app-api.sample-brand.example/api";
                AuthToken = await GetCacheToken();

                // Only the user part of the query is escaped; gameid goes into the path as given.
                var options = FormOptions(null, string.Format("/api/juegos/{0}/leaderboard?usuario={1}", gameid, Uri.EscapeDataString(email ?? string.Empty)));
                options.Add("useNewApi", "true");
                var response = await GetWithResponse<GameLeaderBoardReponse>(string.Empty, options);

                if (response.Item1)
                {
                    return (response.Item1, response.Item2, response.Item3);
                }
                else
                {
                    return (response.Item1, null, response.Item3);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return (false, null, null);
            }
        }

        /// <summary>
        /// Saves a game score. puntos goes through JsonText, so it is sent as a quoted string, and
        /// an exception ends in false, false, null.
        /// </summary>
        public async Task<(bool, bool, ErrorResponse)> SaveGameScore(string gameid, string usuario, string puntos)
        {
            try
            {
                BaseUrl = "https://app-api.sample-brand.example/api";
                AuthToken = await GetCacheToken();

                var postData = @"
                {
                    'usuario':" + JsonText(usuario) + @",
                    'puntos':" + JsonText(puntos) + @"
                }";

                var options = FormOptions(null, string.Format("/api/juegos/{0}/puntos", gameid));
                options.Add("useNewApi", "true");
                var response = await InsertWithResponse<object>(postData, options);
                if (response.Item1)
                {
                    return (response.Item1, true, response.Item3);
                }
                else
                {
                    return (response.Item1, false, response.Item3);
                }
            }
            catch (Exception ex)
            {

            }
            return (false, false, null);
        }

        /// <summary>
        /// Lists the available games with named tuple elements. Any exception is logged and
        /// returned as false, null, null, so callers cannot tell it apart from an error-free
        /// failure.
        /// </summary>
        public async Task<(bool Success, GamesResponse Games, ErrorResponse Error)> GetGames()
        {
            try
            {
                BaseUrl = "https://app-api.sample-brand.example/api";
                AuthToken = await GetCacheToken();

                var options = FormOptions(null, "/api/juegos");
                options.Add("useNewApi", "true");
                var response = await GetWithResponse<GamesResponse>(string.Empty, options);

                if (response.Item1)
                {
                    return (response.Item1, response.Item2, response.Item3);
                }
                else
                {
                    return (response.Item1, null, response.Item3);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return (false, null, null);
            }
        }
    }
}
