/*
 * Holds the app's fixed settings as compile-time constants: base addresses for the main,
 * membership, NPS and payment services, route paths appended to them, parameter names,
 * notification settings, menu colours and the monthly membership charge. Routes containing {0} or
 * {1} are composite format strings for string.Format, so their placeholders must stay in order.
 * Since every member is const, other assemblies embed the values when they compile, and a change
 * only reaches them after they are rebuilt.
 */
namespace Dortevel.Helpers
{
    public static class Constants
    {
        #region Enpoints
        /// <summary>
        /// Base addresses have no trailing slash and every route below starts with one, so a route
        /// is joined by plain concatenation.
        /// </summary>
        public const string ApiEndPoint = "https://app-api.cafe-app.example/api";
        public const string ApiMembershipEndPoint = "https://membership-api.cafe-app.example/api";
        public const string ApiSecureMembershipEndPoint = "https://membership-api-prod.cafe-app.example/api";
        public const string ApiNPSEndPoint = "https://nps.survey-host.example/api";
        public const string ApiEndPointQA = "http://app-api-staging.cafe-app.example/api";
        public const string NpsTabletToken = "<NPS_TABLET_TOKEN>";
        public const string ApiEndPointRegister = "https://app-api-staging.cafe-app.example/app";
        /// <summary>
        /// Payment gateway sandbox address; the two sandbox values below pair with it, and the next
        /// two hold the other merchant id and key.
        /// </summary>
        public const string ApiEndPointOpenpay = "https://sandbox-api.openpay.mx/v1";
        public const string OpenPayMerchantIdSandbox = "<OPENPAY_MERCHANT_ID_SANDBOX>";
        public const string OpenPayApiKeySandbox = "<OPENPAY_PUBLIC_KEY_SANDBOX>";
        public const string OpenPayMerchantId = "<OPENPAY_MERCHANT_ID>";
        public const string OpenPayApiKey = "<OPENPAY_PUBLIC_KEY>";
        public const string ApiUser = "apiuser";
        public const string ApiPass = "<API_PASSWORD>";
        public const string ApiKey = "<API_KEY>";
        /// <summary>
        /// Version kept as a string, not a number.
        /// </summary>
        public const string AppVersion = "1";

        #endregion

        #region Parameters

        /// <summary>
        /// Parameter key strings, kept apart from the values sent with them.
        /// </summary>
        public const string ApiKeyString = "api-key";
        public const string VersionString = "version";
        public const string BuildString = "build";
        public const string PlatformString = "plataforma";


        #endregion

        #region URIS

        public const string ApiToken = "/Auth/Token";
        public const string ApiTokenOpenPaySecure = "/token";
        public const string ApiSingIn = "/login";
        public const string ApiProfile = "/perfil";
        public const string ApiEditProfile = "/editarPerfil";
        public const string ApiRegister = "/registro";
        public const string ApiRecoverPassword = "/recuperarContrasena";
        public const string ApiRestorePassword = "/restablecerContrasena";
        /// <summary>
        /// Unlike the routes above it, this route carries its own /api prefix.
        /// </summary>
        public const string ApiUpdatePassword = "/api/updateContrasena";
        public const string ApiLoginOAuth = "/loginOAuth";
        public const string ApiStores = "/tiendas";
        public const string ApiMyLevel = "/miNivel";
        public const string ApiPromotions = "/promociones";
        public const string ApiShoppings = "/compras";
        public const string ApiVersion = "/version";
        public const string ApiDeviceRegister = "/RegistroDispositivo";
        public const string ApiNotificationsMessage = "/notificaciones";
        public const string ApiFacebookSingIn = "/api/LoginFB";
        /// <summary>
        /// Example: string.Format(ApiMeliponas, 42) gives /api/Usuario/42/MeliponasV2.
        /// </summary>
        public const string ApiMeliponas = "/api/Usuario/{0}/MeliponasV2";
        /// <summary>
        /// ApiOferts below holds the same path, and changing one leaves the other as it is.
        /// </summary>
        public const string ApiOfferts = "/api/Promociones";
        public const string ApiOffertsStored = "/api/PromocionesTienda";
        public const string ApiUserHistory = "/api/Usuarios/{0}/HistorialV2";
        public const string ApiNotifications = "/api/Notificaciones";
        public const string ApiChangePassword = "/api/Usuarios/{0}/CambioContrasena";
        /// <summary>
        /// string.Format inserts {0} into the query string as is, without escaping it.
        /// </summary>
        public const string ApiResetPassword = "/api/RestablecerContrasena?correo={0}";
        public const string ApiResetPasswordV2 = "/api/RestablecerContrasena/v2?correo={0}";
        public const string ApiProducts = "/api/Productos/Calificaciones/{0}";
        public const string ApiOferts = "/api/Promociones";
        public const string ApiRevista = "/api/Revista";
        public const string ApiProductRating = "/api/Productos/Calificaciones";
        public const string ApiAppRateGet = "/api/nps?CodigoUsuario={0}";
        public const string ApiAppRatePut = "/api/nps/{0}";
        public const string ApiNotificacionDetalle = "/api/NotificacionDetalle/{0}";
        public const string ApiLeaderBoard = "/api/leaderboard";

        public const string ApiGames = "/api/juegos";
        /// <summary>
        /// Two placeholders filled in order: string.Format(ApiGameLeaderBoard, 5, 7) gives
        /// /api/juegos/5/leaderboard?usuario=7.
        /// </summary>
        public const string ApiGameLeaderBoard = "/api/juegos/{0}/leaderboard?usuario={1}";
        public const string ApiGameSaveScore = "/api/juegos/{0}/puntos";

        public const string ApiMembershipUserId = "/user";
        public const string ApiMembershipSubscription = "/subscriptions";
        public const string ApiMembershipCard = "/card";
        public const string ApiMembershipCardWithID = "/card/{0}";
        public const string ApiMembershipSubscriptionWithID = "/subscriptions/{0}";
        public const string ApiMembershipSubscriptionMineInfo = "/subscriptions/mine/info";
        public const string ApiMembershipSubscriptionCancel = "/subscriptions/cancel";
        public const string ApiMembershipCharge = "/charge";
        public const string ApiMembershipChargeUserId = "/charge/{0}";
        /// <summary>
        /// string.Format(ApiMembershipCreateCard, "m1", "c2") gives /m1/customers/c2/cards.
        /// </summary>
        public const string ApiMembershipCreateCard = "/{0}/customers/{1}/cards";

        public const string ApiAppConfig = "/appconfig";
        /// <summary>
        /// Same path string as ApiMembershipUserId.
        /// </summary>
        public const string ApiRemoveAccount = "/user";

        #endregion

        #region Azure
        //Valores estaticos+++
        public const string ListenConnectionString = "Endpoint=sb://notifications-hub.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=<SHARED_ACCESS_KEY>";
        public const string NotificationHubName = "<NOTIFICATION_HUB_NAME>";

        //Tag o TAgs para registrar al dispositivo que instalo la app
        public const string NotificationsTag = "weldevan";
        /// <summary>
        /// Topic name, separate from the tag above.
        /// </summary>
        public const string NotificationsTopic = "dortevel_general";

        //Color de Items Fuera del Catalogo
        public const string ColorMenuPink1 = "#f6adb9";
        /// <summary>
        /// Colours as hex strings in #RRGGBB form.
        /// </summary>
        public const string ColorMenuGreen1 = "#c0df16";
        public const string ColorMenuBlue = "#B8DAF2";
        public const string ColorMenuOrange = "#FFC656";
        public const string ColorMenuPink = "#F5B7C4";
        public const string ColorMenuGreen = "#DCDC22";

        /// <summary>
        /// Monthly membership charge; the d suffix makes the literal a double.
        /// </summary>
        public const double CargoMensualMembresia = 299d;
        #endregion

        #region NPS

        /// <summary>
        /// NPS service routes; ApiNpsOptionsByCategory takes one placeholder for string.Format.
        /// </summary>
        public const string ApiNpsCategories = "/category";
        public const string ApiNpsOptionsByCategory = "/option/category/{0}";
        public const string ApiNpsScore = "/score";

        #endregion
    }
}
