/*
 * Wraps the app's REST endpoints as typed async calls on two BaseHttpService subclasses, each
 * reached through a lazily created Instance property that configures it on first read. Most calls
 * get an options dictionary from FormOptions for a path and add flags such as useNewApi, NPS or
 * membershipSecure. They serialize any body to compact JSON and hand both to the base
 * GetWithResponse, PostWithResponse, PutWithResponse, PatchWithResponse or DeleteWithResponse.
 * Calls made for the signed-in user first store a fresh GetApiToken result in AuthToken. GetToken
 * signs in again with a Firebase ID token or the saved email and password. CreateTokenFromCard
 * instead posts straight to the Openpay API with its own HTTP client.
 */
using LanbeLia.Model;
using LanbeLia.Models;
using System.Threading.Tasks;
using System.Net.Http;
using System;
using System.Text;
using Newtonsoft.Json;
using Openpay.Xamarin;
using Openpay.Xamarin.Abstractions;
using Dortevel.Model.Api;
using Dortevel.Services.Api;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace LanbeLia.Services
{
    /// <summary>
    /// Session against the separate NPS base URL. Its Instance sets only app info and the API
    /// settings, with empty strings for every API argument except the base URL, and it offers just
    /// the category list.
    /// </summary>
    public class NPSSessionManager : BaseHttpService
    {
        private static NPSSessionManager _instance;

        /// <summary>
        /// Public, so an object built with new skips the SetUpAppInfo and SetUpApi calls that
        /// Instance makes.
        /// </summary>
        public NPSSessionManager()
        {
        }

        public static NPSSessionManager Instance
        {
            get
            {
                // The first read creates and configures the object; later reads return that same
                // object.
                if (_instance == null)
                {
                    _instance = new NPSSessionManager();

                    // The platform string is android on Android and ios on every other runtime
                    // platform.
                    _instance.SetUpAppInfo("1", AppInfo.BuildString, Device.RuntimePlatform == "Android" ? "android" : "ios");

                    _instance.SetUpApi("", "https://nps-api.example/api", "", "", "");
                }
                return _instance;
            }
        }

        /// <summary>
        /// GETs /category on the NPS base URL with only the useNewApi flag;
        /// SessionManager.GetNPS_Categories requests the same path and also adds the NPS flag.
        /// </summary>
        public async Task<Response<List<NpsCategoryModel>, ErrorResponse>> GetCategories()
        {
            IDictionary<string, string> _params = FormOptions(null, "/category");
            _params.Add("useNewApi", "true");

            return (await base.GetWithResponse<List<NpsCategoryModel>, ErrorResponse>(_params));
        }
    }

    /// <summary>
    /// Main app session. Sign-in, profile, store, notification, membership payment and NPS calls
    /// all go through this one configured object.
    /// </summary>
    public class SessionManager : BaseHttpService
    {
        private static SessionManager _instance;

        /// <summary>
        /// Private, so Instance is the only way to get a SessionManager and every one of them has
        /// run the setup calls.
        /// </summary>
        private SessionManager()
        {
        }

        public static SessionManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    // The setup order is strings, app info, API settings, then user data.
                    _instance = new SessionManager();

                    _instance.SetUpStrings("Authorization", "api-key", "Bearer {0}", "version", "build", "plataforma", "", "usuario");

                    _instance.SetUpAppInfo("1", AppInfo.BuildString, Device.RuntimePlatform == "Android" ? "android" : "ios");

                    _instance.SetUpApi("YOUR_API_KEY",
                                       "https://app-api.example/api", 
                                       "/Auth/Token", 
                                       "appuser", 
                                       "string");

                    // The email and password passed here are the ones stored in settings at the
                    // time of this first read; GetToken reads settings again on each call.
                    _instance.SetUpUserData("appuser", Dortevel.Helpers.AppMobileSettings.UserEmail, Dortevel.Helpers.AppMobileSettings.UserPassword);
                }
                return _instance;
            }
        }

        /// <summary>
        /// Overrides the base token hook. A social sign-in (Google, Facebook or Apple) takes
        /// priority: the current Firebase ID token is exchanged through LoginOAuth. Otherwise, if
        /// IsLogin is set, the saved email and password go through Login. A successful response
        /// yields its token with ExpirationTime 1. A failed response, no sign-in flag, or any
        /// exception (written to the console) returns null.
        /// </summary>
        public override async Task<AuthenticateResponse> GetToken()
        {
            try
            {
                if (Dortevel.Helpers.AppMobileSettings.IsGoogleLoginIn ||
                    Dortevel.Helpers.AppMobileSettings.IsFacebookLoginIn ||
                    Dortevel.Helpers.AppMobileSettings.IsAppleLoginIn)
                {

                    string firebaseToken = await AuthFirebaseManager.Instance.GetCurrentUserIdToken();
                    Response<Dortevel.Model.Api.LoginOAuthResponse, ErrorResponse> response = await LoginOAuth(firebaseToken);
                    if (response.IsSuccess)
                    {
                        return new AuthenticateResponse()
                        {
                            Token = response.SuccessResponse?.Token,
                            ExpirationTime = 1
                        };
                    }
                }
                else if (Dortevel.Helpers.AppMobileSettings.IsLogin)
                {
                    Response<Dortevel.Model.Api.LoginResponse, ErrorResponse> response = await Instance.Login(
                        Dortevel.Helpers.AppMobileSettings.UserEmail,
                        Dortevel.Helpers.AppMobileSettings.UserPassword);

                    if (response.IsSuccess)
                    {
                        return new AuthenticateResponse()
                        {
                            Token = response.SuccessResponse?.Token,
                            ExpirationTime = 1
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            return null;
        }

        /// <summary>
        /// Posts the email and password as one compact JSON object to /login without refreshing
        /// AuthToken first; GetToken uses it for email sign-in.
        /// </summary>
        public async Task<Response<LoginResponse, ErrorResponse>> Login(string email, string password)
        {
            string json = new JObject(
                new JProperty("correo", email),
                new JProperty("contrasena", password)).ToString(Formatting.None);

            IDictionary<string, string> _params = FormOptions(null, "/login");
            _params.Add("useNewApi", "true");

            return (await base.PostWithResponse<LoginResponse, ErrorResponse>(_params, json));
        }

        /// <summary>
        /// Sends all seven fields even when they are empty strings, and a null argument becomes a
        /// JSON null. EditProfile, by contrast, drops blank fields.
        /// </summary>
        public async Task<Response<RegisterResponse, ErrorResponse>> Register(string name, string apPa, string apMa, string birthDate, string gender, string email, string password)
        {
            string json = new JObject(
                new JProperty("nombre", name),
                new JProperty("apellidoPaterno", apPa),
                new JProperty("apellidoMaterno", apMa),
                new JProperty("fechaNacimiento", birthDate),
                new JProperty("genero", gender),
                new JProperty("correo", email),
                new JProperty("contrasena", password)).ToString(Formatting.None);

            IDictionary<string, string> _params = FormOptions(null, "/registro");
            _params.Add("useNewApi", "true");

            return (await base.PostWithResponse<RegisterResponse, ErrorResponse>(_params, json));
        }

        /// <summary>
        /// Sends only the email to /recuperarContrasena; like the other pre-sign-in calls, it does
        /// not touch AuthToken.
        /// </summary>
        public async Task<Response<RecoverPasswordResponse, ErrorResponse>> RecoverPassword(string email)
        {
            string json = new JObject(
                new JProperty("correo", email)).ToString(Formatting.None);

            IDictionary<string, string> _params = FormOptions(null, "/recuperarContrasena");
            _params.Add("useNewApi", "true");

            return (await base.PostWithResponse<RecoverPasswordResponse, ErrorResponse>(_params, json));
        }

        /// <summary>
        /// The new password and its confirmation are not compared here; the server receives both
        /// together with the code.
        /// </summary>
        public async Task<Response<RestorePasswordResponse, ErrorResponse>> RestorePassword(string code, string password, string confirm)
        {
            string json = new JObject(
                new JProperty("codigo", code),
                new JProperty("contrasena", password),
                new JProperty("confirmacion", confirm)).ToString(Formatting.None);

            IDictionary<string, string> _params = FormOptions(null, "/restablecerContrasena");
            _params.Add("useNewApi", "true");

            return (await base.PostWithResponse<RestorePasswordResponse, ErrorResponse>(_params, json));
        }

        /// <summary>
        /// Changes the password of the signed-in user; like the other signed-in calls it
        /// refreshes AuthToken first.
        /// </summary>
        public async Task<Response<RestorePasswordResponse, ErrorResponse>> UpdatePassword(string current, string newp, string confirm)
        {
            AuthToken = await GetApiToken();

            // This body uses the keys current, new and confirm rather than the field names used by
            // RestorePassword.
            string json = new JObject(
                new JProperty("current", current),
                new JProperty("new", newp),
                new JProperty("confirm", confirm)).ToString(Formatting.None);

            IDictionary<string, string> _params = FormOptions(null, "/api/updateContrasena");
            _params.Add("useNewApi", "true");

            return (await base.PostWithResponse<RestorePasswordResponse, ErrorResponse>(_params, json));
        }

        /// <summary>
        /// GetToken passes the Firebase ID token here to get the server's own session token back.
        /// </summary>
        public async Task<Response<LoginOAuthResponse, ErrorResponse>> LoginOAuth(string token)
        {
            string json = new JObject(
                new JProperty("token", token)).ToString(Formatting.None);

            IDictionary<string, string> _params = FormOptions(null, "/loginOAuth");
            _params.Add("useNewApi", "true");

            return (await base.PostWithResponse<LoginOAuthResponse, ErrorResponse>(_params, json));
        }

        /// <summary>
        /// Posts to the same /loginOAuth endpoint but adds profile fields. Optional fields left out
        /// by the caller are still sent, as empty strings.
        /// </summary>
        public async Task<Response<LoginOAuthResponse, ErrorResponse>> LoginOAuthExtra(string token, string name, string apPa = "", string apMa = "", string birthDate = "", string gender = "")
        {
            string json = new JObject(
                new JProperty("token", token),
                new JProperty("nombre", name),
                new JProperty("apellidoPaterno", apPa),
                new JProperty("apellidoMaterno", apMa),
                new JProperty("genero", gender),
                new JProperty("fechaNacimiento", birthDate)).ToString(Formatting.None);

            IDictionary<string, string> _params = FormOptions(null, "/loginOAuth");
            _params.Add("useNewApi", "true");

            return (await base.PostWithResponse<LoginOAuthResponse, ErrorResponse>(_params, json));
        }

        /// <summary>
        /// GETs the signed-in user's profile after AuthToken has been refreshed.
        /// </summary>
        public async Task<Response<ProfileResponse, ErrorResponse>> Profile()
        {
            AuthToken = await GetApiToken();

            IDictionary<string, string> _params = FormOptions(null, "/perfil");
            _params.Add("useNewApi", "true");

            return (await base.GetWithResponse<ProfileResponse, ErrorResponse>(_params));
        }

        /// <summary>
        /// Requests the same /version path as AppVersion but deserializes the result into
        /// AppVersionResponse. Neither version call refreshes AuthToken.
        /// </summary>
        public async Task<Response<AppVersionResponse, ErrorResponse>> GetVerionApp()
        {
            IDictionary<string, string> _params = FormOptions(null, "/version");
            _params.Add("useNewApi", "true");

            return (await base.GetWithResponse<AppVersionResponse, ErrorResponse>(_params));
        }

        /// <summary>
        /// Partial profile update that sends only the fields the caller filled in; the server
        /// answers with a ProfileResponse.
        /// </summary>
        public async Task<Response<ProfileResponse, ErrorResponse>> EditProfile(string name = "", string apPa = "", string apMa = "", string fn = "", string gender = "", string celular = "")
        {
            AuthToken = await GetApiToken();

            JObject body = new JObject();

            // IsNullOrWhiteSpace drops null, empty and whitespace-only values alike. For example,
            // EditProfile(gender: "F", celular: " ") sends {"genero":"F"}.
            if (!string.IsNullOrWhiteSpace(name))
            {
                body.Add("nombre", name);
            }

            if (!string.IsNullOrWhiteSpace(apPa))
            {
                body.Add("apellidoPaterno", apPa);
            }

            if (!string.IsNullOrWhiteSpace(apMa))
            {
                body.Add("apellidoMaterno", apMa);
            }

            if (!string.IsNullOrWhiteSpace(fn))
            {
                body.Add("fechaNacimiento", fn);
            }

            if (!string.IsNullOrWhiteSpace(gender))
            {
                body.Add("genero", gender);
            }

            if (!string.IsNullOrWhiteSpace(celular))
            {
                body.Add("celular", celular);
            }

            // When every argument is blank, this is {} and the POST is still sent.
            string json = body.ToString(Formatting.None);

            IDictionary<string, string> _params = FormOptions(null, "/editarPerfil");
            _params.Add("useNewApi", "true");

            return (await base.PostWithResponse<ProfileResponse, ErrorResponse>(_params, json));
        }

        /// <summary>
        /// Links a device token to a user code. Any exception, including one from GetApiToken,
        /// returns null instead of a Response, so callers must check for null before reading
        /// IsSuccess.
        /// </summary>
        public async Task<Response<bool, ErrorResponse>> SetDeciveToken(string iduser, string token)
        {
            try
            {
                AuthToken = await GetApiToken();

                string json = new JObject(
                    new JProperty("CodigoUsuario", iduser),
                    new JProperty("idDispositivo", token)).ToString(Formatting.None);


                IDictionary<string, string> _params = FormOptions(null, "/RegistroDispositivo");
                _params.Add("useNewApi", "true");

                return (await base.PostWithResponse<bool, ErrorResponse>(_params, json));
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Stores, MyLevel, Promotions and MyShopping share one shape: refresh AuthToken, GET the
        /// path, and return the typed response. Exceptions from these calls reach the caller.
        /// </summary>
        public async Task<Response<List<Dortevel.Model.Api.StoreModel>, ErrorResponse>> Stores()
        {
            AuthToken = await GetApiToken();

            IDictionary<string, string> _params = FormOptions(null, "/tiendas");
            _params.Add("useNewApi", "true");

            return (await base.GetWithResponse<List<Dortevel.Model.Api.StoreModel>, ErrorResponse>(_params));
        }

        public async Task<Response<MyLevelResponse, ErrorResponse>> MyLevel()
        {
            AuthToken = await GetApiToken();

            IDictionary<string, string> _params = FormOptions(null, "/miNivel");
            _params.Add("useNewApi", "true");

            return (await base.GetWithResponse<MyLevelResponse, ErrorResponse>(_params));
        }

        public async Task<Response<List<PromotionModel>, ErrorResponse>> Promotions()
        {
            AuthToken = await GetApiToken();

            IDictionary<string, string> _params = FormOptions(null, "/promociones");
            _params.Add("useNewApi", "true");

            return (await base.GetWithResponse<List<PromotionModel>, ErrorResponse>(_params));
        }

        /// <summary>
        /// Unlike the plain GETs above, this call writes any exception to the console and returns
        /// null.
        /// </summary>
        public async Task<Response<List<NotificationsDetailResponse>, ErrorResponse>> GetNotificationsMessage()
        {
            try
            {
                AuthToken = await GetApiToken();

                IDictionary<string, string> _params = FormOptions(null, "/notificaciones");
                _params.Add("useNewApi", "true");

                return (await base.GetWithResponse<List<NotificationsDetailResponse>, ErrorResponse>(_params));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return null;
            }
        }

        /// <summary>
        /// The rating notifications for the stored rate; the parameters go in the query string.
        /// </summary>
        public async Task<Response<List<NotificationsDetailResponse>, ErrorResponse>> GetNotificationsNps(IDictionary<string, object> parameters)
        {
            AuthToken = await GetApiToken();
            // Keys are joined as they are, and only values are escaped; a null value becomes an
            // empty string. For example, {rate: 5, note: "a b", x: null} gives
            // rate=5&note=a%20b&x=. An empty dictionary leaves a bare ? on the path, and a null
            // dictionary makes Select throw before any request is made.
            var query = string.Join("&", parameters.Select(p => p.Key + "=" + Uri.EscapeDataString(p.Value?.ToString() ?? "")));
            IDictionary<string, string> _params = FormOptions(null, "/notificaciones?" + query);
            _params.Add("useNewApi", "true");
            return await base.GetWithResponse<List<NotificationsDetailResponse>, ErrorResponse>(_params);
        }

        /// <summary>
        /// Sends the answer to a rating notification; the parameters are the JSON body.
        /// </summary>
        public async Task<Response<bool, ErrorResponse>> SetNotificationsNps(IDictionary<string, object> parameters)
        {
            AuthToken = await GetApiToken();
            IDictionary<string, string> _params = FormOptions(null, "/notificaciones");
            _params.Add("useNewApi", "true");
            // JsonConvert writes the dictionary as one JSON object whose property names are the
            // dictionary keys and whose values are serialized by their runtime type.
            return await base.PostWithResponse<bool, ErrorResponse>(_params, JsonConvert.SerializeObject(parameters));
        }

        public async Task<Response<List<ShoppingModel>, ErrorResponse>> MyShopping()
        {
            AuthToken = await GetApiToken();

            IDictionary<string, string> _params = FormOptions(null, "/compras");
            _params.Add("useNewApi", "true");

            return (await base.GetWithResponse<List<ShoppingModel>, ErrorResponse>(_params));
        }

        public async Task<Response<VersionResponse, ErrorResponse>> AppVersion()
        {
            IDictionary<string, string> _params = FormOptions(null, "/version");
            _params.Add("useNewApi", "true");

            return (await base.GetWithResponse<VersionResponse, ErrorResponse>(_params));
        }

        /// <summary>
        /// Registers a card subscription using the membership flag. The cancel, card, user, charge
        /// and config calls use membershipSecure instead. Exceptions print only the stack trace and
        /// yield null.
        /// </summary>
        public async Task<Response<MembershipSubscriptionResponse, ErrorMembershipResponse>> RegisterOpenPaySubscription(string idusuario, string idcard, string bankname, string brand, string cardnumber, string type, string devicesessionid)
        {
            try
            {
                AuthToken = await GetApiToken();

                string json = new JObject(
                    new JProperty("IdUsuario", idusuario),
                    new JProperty("IdCard", idcard),
                    new JProperty("BankName", bankname),
                    new JProperty("Brand", brand),
                    new JProperty("CardNumber", cardnumber),
                    new JProperty("Type", type),
                    new JProperty("DeviceSessionId", devicesessionid)).ToString(Formatting.None);

                IDictionary<string, string> _params = FormOptions(null, "/subscriptions");
                _params.Add("membership", "true");
                return (await base.PostWithResponse<MembershipSubscriptionResponse, ErrorMembershipResponse>(_params, json));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// POSTs a null body to /subscriptions/cancel.
        /// </summary>
        public async Task<Response<MembershipCancelSubscriptionResponse, ErrorMembershipResponse>> CancelOpenPaySubscription(string idusuario)
        {
            try
            {
                AuthToken = await GetApiToken();


                IDictionary<string, string> _params = FormOptions(null, "/subscriptions/cancel");
                _params.Add("membershipSecure", "true");
                return (await base.PostWithResponse<MembershipCancelSubscriptionResponse, ErrorMembershipResponse>(_params, null));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// PATCHes /card with three fields: the user id, idcard sent under IdToken, and the device
        /// session id.
        /// </summary>
        public async Task<Response<MembershipCardResponse, ErrorMembershipResponse>> UpdateOpenPayCard(string idusuario, string idcard, string bankname, string brand, string cardnumber, string type, string devicesessionid)
        {
            try
            {
                AuthToken = await GetApiToken();

                string json = new JObject(
                    new JProperty("IdUsuario", idusuario),
                    new JProperty("IdToken", idcard),
                    new JProperty("DeviceSessionId", devicesessionid)).ToString(Formatting.None);

                IDictionary<string, string> _params = FormOptions(null, "/card");
                _params.Add("membershipSecure", "true");
                return (await base.PatchWithResponse<MembershipCardResponse, ErrorMembershipResponse>(_params, json));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// GETs the card stored for the session; returns null on exception.
        /// </summary>
        public async Task<Response<MembershipCardResponse, ErrorMembershipResponse>> GetOpenPayUserCard(string idusuario)
        {
            try
            {
                AuthToken = await GetApiToken();
                IDictionary<string, string> _params = FormOptions(null, "/card");
                _params.Add("membershipSecure", "true");
                return (await base.GetWithResponse<MembershipCardResponse, ErrorMembershipResponse>(_params));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// GETs the session's subscription details from /subscriptions/mine/info.
        /// </summary>
        public async Task<Response<MembershipSubscriptionInfoResponse, ErrorMembershipResponse>> GetOpenPayUserSubscription()
        {
            try
            {
                AuthToken = await GetApiToken();

                IDictionary<string, string> _params = FormOptions(null, "/subscriptions/mine/info");
                _params.Add("membershipSecure", "true");
                return (await base.GetWithResponse<MembershipSubscriptionInfoResponse, ErrorMembershipResponse>(_params));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// POSTs the user id to /user to obtain the membership-side id.
        /// </summary>
        public async Task<Response<MembershipGetIdResponse, ErrorMembershipResponse>> GetOpenPayUserID(string idusuario)
        {
            try
            {
                AuthToken = await GetApiToken();

                string json = new JObject(
                    new JProperty("IdUsuario", idusuario)).ToString(Formatting.None);

                IDictionary<string, string> _params = FormOptions(null, "/user");
                _params.Add("membershipSecure", "true");
                return (await base.PostWithResponse<MembershipGetIdResponse, ErrorMembershipResponse>(_params, json));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Posts the same three fields as UpdateOpenPayCard, plus a fixed RedirectURL, to /charge.
        /// </summary>
        public async Task<Response<ChargeOpenPayResponse, ErrorMembershipResponse>> ChargeOpenPay(string idusuario, string idcard, string bankname, string brand, string cardnumber, string type, string devicesessionid, string transactionid = "")
        {
            try
            {
                AuthToken = await GetApiToken();

                string json = new JObject(
                    new JProperty("IdUsuario", idusuario),
                    new JProperty("IdToken", idcard),
                    new JProperty("DeviceSessionId", devicesessionid),
                    new JProperty("RedirectURL", "https://app.example/openpay-return")).ToString(Formatting.None);

                IDictionary<string, string> _params = FormOptions(null, "/charge");
                _params.Add("membershipSecure", "true");

                return (await base.PostWithResponse<ChargeOpenPayResponse, ErrorMembershipResponse>(_params, json));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// The body adds the holder name and card details to the same fixed RedirectURL. No flag is
        /// added to the options.
        /// </summary>
        public async Task<Response<OpenPayCardResponse, ErrorMembershipResponse>> CreateCreditCardOnOpenPay(string holderName, string idcard, string bankname, string brand, string cardnumber, string type, string devicesessionid, string transactionid = "")
        {
            try
            {
                AuthToken = await GetApiToken();

                string json = new JObject(
                    new JProperty("holder_name", holderName),
                    new JProperty("IdCard", idcard),
                    new JProperty("BankName", bankname),
                    new JProperty("Brand", brand),
                    new JProperty("CardNumber", cardnumber),
                    new JProperty("Type", type),
                    new JProperty("DeviceSessionId", devicesessionid),
                    new JProperty("RedirectURL", "https://app.example/openpay-return")).ToString(Formatting.None);

                // The path is formatted from two fixed strings, which fill the {0} and {1} slots.
                IDictionary<string, string> _params = FormOptions(null, string.Format("/{0}/customers/{1}/cards", "OPENPAY_SANDBOX_MERCHANT_ID", "OPENPAY_CUSTOMER_ID"));
                return (await base.PostWithResponse<OpenPayCardResponse, ErrorMembershipResponse>(_params, json));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Sends DELETE to /user with no flag and no body; returns null on exception.
        /// </summary>
        public async Task<Response<Object, ErrorMembershipResponse>> RemoveAccount()
        {
            try
            {
                AuthToken = await GetApiToken();

                IDictionary<string, string> _params = FormOptions(null, "/user");
                return (await base.DeleteWithResponse<Object, ErrorMembershipResponse>(_params));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// GETs /charge and reads the result as a bool.
        /// </summary>
        public async Task<Response<bool, ErrorMembershipResponse>> GetUserInfoOpenPay()
        {
            try
            {
                AuthToken = await GetApiToken();
                IDictionary<string, string> _params = FormOptions(null, "/charge");
                _params.Add("membershipSecure", "true");


                return (await base.GetWithResponse<bool, ErrorMembershipResponse>(_params));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Reads the app configuration through the membershipSecure route after refreshing
        /// AuthToken.
        /// </summary>
        public async Task<Response<AppConfigResponse, ErrorMembershipResponse>> GetAppConfig()
        {
            try
            {
                AuthToken = await GetApiToken();

                IDictionary<string, string> _params = FormOptions(null, "/appconfig");
                _params.Add("membershipSecure", "true");


                return (await base.GetWithResponse<AppConfigResponse, ErrorMembershipResponse>(_params));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Tokenizes a card directly with Openpay, outside the base request pipeline and outside
        /// any try block. HTTP errors and the InvalidOperationException from VerifyIsError reach
        /// the caller. Any other failed status returns null; a success returns the deserialized
        /// Token.
        /// </summary>
        public async Task<Openpay.Xamarin.Abstractions.Token> CreateTokenFromCard(LanbeLia.Model.Card card)
        {

            // The same OpenPaySandBox flag selects the base URL, merchant id and key, so the three
            // values switch together.
            var OPENPAY_BASE_URL = Dortevel.App.OpenPaySandBox ? "https://sandbox-api.openpay.mx" : "https://api.openpay.mx";
            var OPENPAY_MERCHANT_ID = Dortevel.App.OpenPaySandBox ? "OPENPAY_SANDBOX_MERCHANT_ID" : "OPENPAY_MERCHANT_ID";
            var OPENPAY_MERCHANT_KEY = Dortevel.App.OpenPaySandBox ? "OPENPAY_SANDBOX_PUBLIC_KEY" : "OPENPAY_PUBLIC_KEY";
            var url = $"/v1/{OPENPAY_MERCHANT_ID}/tokens";

            var serializedObject = JsonConvert.SerializeObject(card);
            var content = new StringContent(serializedObject, Encoding.UTF8, "application/json");

            // BaseAddress and Authorization are set on this client only, and the client is
            // disposed when the using block ends.
            using (var httpClient = Client.GetNative_HttpClient())
            {
                httpClient.BaseAddress = new Uri(OPENPAY_BASE_URL);
                // HTTP Basic authentication with the key as the user name and an empty password:
                // the key plus a colon, base64-encoded.
                httpClient.DefaultRequestHeaders.Authorization =
                    new System.Net.Http.Headers.AuthenticationHeaderValue("Basic",
                    Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(OPENPAY_MERCHANT_KEY + ":")));
                var responseMessage = await httpClient.PostAsync(url, content);
                if (responseMessage.IsSuccessStatusCode)
                {
                    var tokenResponse = await responseMessage.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<Openpay.Xamarin.Abstractions.Token>(tokenResponse);
                }
                else
                {
                    // VerifyIsError either throws or returns normally; in the second case this
                    // method returns null.
                    await VerifyIsError(responseMessage);
                    return null;
                }
            }
        }

        /// <summary>
        /// Calls the category list through the NPS route without refreshing AuthToken.
        /// </summary>
        public async Task<Response<List<NpsCategoryModel>, ErrorResponse>> GetNPS_Categories()
        {
            IDictionary<string, string> _params = FormOptions(null, "/category");
            _params.Add("useNewApi", "true");
            _params.Add("NPS", "true");

            return (await base.GetWithResponse<List<NpsCategoryModel>, ErrorResponse>(_params));
        }

        public async Task<Response<List<NpsOptionModel>, ErrorResponse>> GetNPS_OptionsByCategory(int catId)
        {
            // The category id is formatted into the path; for example, 7 gives /option/category/7.
            IDictionary<string, string> _params = FormOptions(null, string.Format("/option/category/{0}", catId));
            _params.Add("useNewApi", "true");
            _params.Add("NPS", "true");

            return (await base.GetWithResponse<List<NpsOptionModel>, ErrorResponse>(_params));
        }

        /// <summary>
        /// This is the only NPS call that refreshes AuthToken before the request.
        /// </summary>
        public async Task<Response<NpsScore, ErrorResponse>> GetNPS_Score()
        {
            AuthToken = await GetApiToken();

            IDictionary<string, string> _params = FormOptions(null, "/score");
            _params.Add("useNewApi", "true");
            _params.Add("NPS", "true");
            // Tablets also send the NPS_tablet flag; phones send only useNewApi and NPS.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                _params.Add("NPS_tablet", "true");
            }

            return (await base.GetWithResponse<NpsScore, ErrorResponse>(_params));
        }

        /// <summary>
        /// Starts a score record by POSTing the ticket, card and user ids to /score.
        /// </summary>
        public async Task<Response<NpsScore, ErrorResponse>> NPS_CreateScore(string ticket, string card, string userid)
        {
            IDictionary<string, string> _params = FormOptions(null, "/score");
            _params.Add("useNewApi", "true");
            _params.Add("NPS", "true");
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                _params.Add("NPS_tablet", "true");
            }

            string json = new JObject(
                new JProperty("TicketId", ticket),
                new JProperty("DortevelCard", card),
                new JProperty("UserId", userid)).ToString(Formatting.None);

            return (await base.PostWithResponse<NpsScore, ErrorResponse>(_params, json));
        }

        /// <summary>
        /// Sends a completed score to /score with PUT, together with the chosen options and their
        /// comments.
        /// </summary>
        public async Task<Response<NpsScore, ErrorResponse>> NPS_UpdateScore(int id, int origin, int value, string coment, List<NpsOptionModel> optionsList)
        {
            IDictionary<string, string> _params = FormOptions(null, "/score");
            _params.Add("useNewApi", "true");
            _params.Add("NPS", "true");
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                _params.Add("NPS_tablet", "true");
            }

            JArray optArray = new JArray();
            // A null options list gives an empty Options array. Otherwise each option becomes
            // {OptionId: Id, Comment: Otro}; two chosen options give a two-element array.
            optionsList?.ForEach(o =>
            {
                optArray.Add(new JObject(
                    new JProperty("OptionId", o.Id),
                    new JProperty("Comment", o.Otro)));
            });

            string json = new JObject(
                new JProperty("Id", id),
                new JProperty("Origin", origin),
                new JProperty("Value", value),
                new JProperty("Comment", coment),
                new JProperty("Options", optArray)).ToString(Formatting.None);

            return (await base.PutWithResponse<NpsScore, ErrorResponse>(_params, json));
        }

        /// <summary>
        /// Reads an Openpay error body and raises an exception only for error codes in the range
        /// checked below.
        /// </summary>
        internal static async Task VerifyIsError(HttpResponseMessage responseMessage)
        {
            // The anonymous object only gives DeserializeAnonymousType the shape to fill.
            var errorDefinition = new
            {
                category = string.Empty,
                error_code = 1,
                description = string.Empty,
                http_code = string.Empty,
                request_id = string.Empty
            };

            var error = JsonConvert.DeserializeAnonymousType(await responseMessage.Content.ReadAsStringAsync(), errorDefinition);
            // The range is inclusive at both ends. Code 1000 or 4999 throws with the raw response
            // body as the message; 999 or 5000 returns without throwing.
            if (1000 <= error.error_code && error.error_code <= 4999)
            {
                throw new InvalidOperationException(await responseMessage.Content.ReadAsStringAsync());
            }
        }
    }
}
