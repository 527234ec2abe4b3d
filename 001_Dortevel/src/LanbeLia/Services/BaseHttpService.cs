/*
 * Sends JSON or multipart HTTP requests for subclass services and wraps each reply in a
 * Response<T, TError> that carries either a deserialized success body or an error body. Subclasses
 * first configure header names, app info, endpoint and credentials through the SetUp methods. They
 * then call the *WithResponse methods with an options dictionary: its "url" and flag keys choose
 * the target address in GetUri, and its entries are also copied onto the request as headers. Every
 * request passes through AddHeaders, which attaches the bearer token from AuthToken, and then
 * through GetResponseAsync. AuthToken is filled from a token cached in secure settings, which
 * GetApiToken refreshes through GetToken when it is missing, flagged or expired.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using LanbeLia.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JsonApiSerializer;
using Dortevel.Helpers;
using Xamarin.Essentials;

namespace LanbeLia.Services
{
    /// <summary>
    /// Abstract base for API services. Instance fields such as AuthToken, IsNpsTablet and
    /// _headerParams persist between calls, so every request sent through one instance shares that
    /// state.
    /// </summary>
    public abstract class BaseHttpService
    {
        /// <summary>
        /// The platform's network stack; every request is sent through a client it hands out.
        /// </summary>
        public Dortevel.Interfaces.IHttpClientHandler Client => Xamarin.Forms.DependencyService.Get<Dortevel.Interfaces.IHttpClientHandler>();

        /// <summary>
        /// Keys under which tokens, expiry times and reload flags are kept in AppMobileSettings
        /// secure storage, one set for the main API and one for the OpenPay token.
        /// </summary>
        private const string ApiToken = "ApiToken";
        private const string ReloadToken = "ReloadToken";
        private const string TokenExpirationTime = "TokenExpirationTime";
        private const string ApiTokenOpenPay = "ApiTokenOpenPay";
        private const string ReloadTokenOpenPay = "ReloadTokenOpenPay";
        private const string TokenExpirationTimeOpenPay = "TokenExpirationTimeOpenPay";

        /// <summary>
        /// Seconds used only to classify network exceptions in GetResponseAsync; the client timeout
        /// itself is set separately to the same 30 seconds.
        /// </summary>
        private const float _timeout = 30.0f;
        /// <summary>
        /// Base address and token path set by SetUpApi; GetUri and GetToken throw while these are
        /// blank, so SetUpApi must run before any request.
        /// </summary>
        private string ApiEndPoint;
        private string ApiGetTokenPath;

        /// <summary>
        /// Current user's identity, set by SetUpUserData; name and email go out as headers, and
        /// email and password form the first login attempt in GetToken.
        /// </summary>
        private string UserName;
        private string UserEmail;
        private string UserPass;

        /// <summary>
        /// Recomputed by GetUri on every call and read afterwards by AddHeaders, so the URI has to
        /// be built before headers are added, as the request helpers do.
        /// </summary>
        private bool IsNpsTablet = false;

        private bool HasUserName
        {
            get
            {
                return !string.IsNullOrWhiteSpace(UserName);
            }
        }
        private bool HasUserEmail
        {
            get
            {
                return !string.IsNullOrWhiteSpace(UserEmail);
            }
        }
        /// <summary>
        /// True when AuthToken holds non-blank text; only then, or for an NPS tablet call, does
        /// AddHeaders add an Authorization header.
        /// </summary>
        private bool HasToken
        {
            get
            {
                return !string.IsNullOrWhiteSpace(AuthToken);
            }
        }

        /// <summary>
        /// Header names, replaceable through SetUpStrings; AddHeaders skips a header when its name
        /// is blank, with the exception of the Authorization name, which it does not check.
        /// </summary>
        private string ApiKeyString = "api-key";
        private string AuthorizationString = "Authorization";
        private string BearerTokenString = "Bearer {0}";
        private string VersionString = "version";
        private string BuildString = "build";
        private string PlatformString = "plataforma";
        private string UserEmailString = "usuariocorreo";
        private string UserNameString = "usuarionombre";

        /// <summary>
        /// Sent as the api-key header value until SetUpApi replaces it.
        /// </summary>
        private string ApiKey = "<API_KEY>";

        private string Version = "1";
        private string Build = "1";
        private string Platform = "ios";

        private string ApiUser = "<API_USER>";

        private string ApiPass = "<API_PASSWORD>";

        /// <summary>
        /// Extra headers added by AddHeaderRequestParam; they stay on the instance and are appended
        /// to every later request.
        /// </summary>
        private Dictionary<string, string> _headerParams = new Dictionary<string, string>();

        protected BaseHttpService()
        {
        }

        /// <summary>
        /// Bearer token that AddHeaders sends; it is set by GetCacheToken or by a subclass.
        /// </summary>
        protected string AuthToken { get; set; }
        protected string AuthTokenOpenPay { get; set; }

        /// <summary>
        /// Overrides the header names in one call; each default equals the matching field
        /// initializer, so omitted arguments restore the standard names.
        /// </summary>
        protected void SetUpStrings(string authorizationString = "Authorization", string apiKeyString = "api-key",
                    string bearerTokenString = "Bearer {0}", string versionString = "version",
                    string buildString = "build", string platformString = "plataforma",
                    string userEmailString = "usuariocorreo", string userNameString = "usuarionombre")
        {
            AuthorizationString = authorizationString;
            BearerTokenString = bearerTokenString;
            VersionString = versionString;
            BuildString = buildString;
            PlatformString = platformString;
            UserEmailString = userEmailString;
            UserNameString = userNameString;
            ApiKeyString = apiKeyString;
        }

        /// <summary>
        /// Values sent in the version, build and platform headers; a blank value suppresses its
        /// header.
        /// </summary>
        protected void SetUpAppInfo(string version, string build, string platform)
        {
            Version = version;
            Build = build;
            Platform = platform;
        }

        /// <summary>
        /// Must be called before any request, because GetUri and GetToken throw while the endpoint
        /// or token path is blank.
        /// </summary>
        protected void SetUpApi(string apiKey, string apiEndPoint, string apiGetToken, string apiUser, string apiPass)
        {
            ApiKey = apiKey;
            ApiEndPoint = apiEndPoint;
            ApiUser = apiUser;
            ApiPass = apiPass;
            ApiGetTokenPath = apiGetToken;
        }

        /// <summary>
        /// Omitted arguments store empty strings, which makes HasUserName and HasUserEmail false,
        /// so those headers are not sent.
        /// </summary>
        protected void SetUpUserData(string userName = "", string userEmail = "", string userPass = "")
        {
            UserName = userName;
            UserEmail = userEmail;
            UserPass = userPass;
        }

        /// <summary>
        /// Blank keys or values are ignored. An existing key is replaced only when its value
        /// differs, so repeated calls never create duplicate entries.
        /// </summary>
        protected void AddHeaderRequestParam(string key, string value)
        {
            if (string.IsNullOrWhiteSpace(key))
                return;

            if (string.IsNullOrWhiteSpace(value))
                return;

            if (_headerParams.ContainsKey(key))
            {
                if (_headerParams[key] != value)
                {
                    _headerParams.Remove(key);
                    _headerParams.Add(key, value);
                }
                return;
            }
            else
                _headerParams.Add(key, value);
        }

        /// <summary>
        /// Builds a GET, which still carries a JSON body when requestData is given. A string is
        /// sent as is and any other object is serialized with nulls omitted.
        /// </summary>
        private async Task<HttpResponseMessage> Get(Uri url, IDictionary<string, string> headers = null, object requestData = null)
        {
            HttpMethod method = HttpMethod.Get;
            string data = requestData == null ? null : requestData is string ? requestData.ToString() :
                JsonConvert.SerializeObject(requestData, new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                });
            using (var request = new HttpRequestMessage(method, url))
            {
                // The body is attached only when there is data, so a null requestData produces a
                // request with no content.
                if (data != null)
                    request.Content = new StringContent(data, Encoding.UTF8, "application/json");

                // Default headers come first, then the caller's headers.
                // ExecuteRequestWithResponse passes its options here, so routing keys such as
                // "url" also appear as headers.
                AddHeaders(request);

                if (headers != null)
                    foreach (var header in headers)
                        request.Headers.TryAddWithoutValidation(header.Key, header.Value);

                return await GetResponseAsync(request);
            }
        }

        /// <summary>
        /// Same flow as Get, but the verb is PUT or PATCH as selected by updateHttpMethod; PATCH is
        /// built by name because HttpMethod offers no static instance for it here.
        /// </summary>
        private async Task<HttpResponseMessage> Update(Uri url, IDictionary<string, string> headers = null, object requestData = null, UpdateHttpMethod updateHttpMethod = UpdateHttpMethod.PUT)
        {
            HttpMethod method = updateHttpMethod == UpdateHttpMethod.PUT ? HttpMethod.Put : new HttpMethod("PATCH");
            string data = requestData == null ? null : requestData is string ? requestData.ToString() :
                JsonConvert.SerializeObject(requestData, new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                });
            using (var request = new HttpRequestMessage(method, url))
            {
                if (data != null)
                    request.Content = new StringContent(data, Encoding.UTF8, "application/json");

                AddHeaders(request);

                if (headers != null)
                    foreach (var header in headers)
                        request.Headers.TryAddWithoutValidation(header.Key, header.Value);

                return await GetResponseAsync(request);
            }
        }

        /// <summary>
        /// DELETE variant of the same flow; a body is still sent when requestData is given.
        /// </summary>
        private async Task<HttpResponseMessage> Delete(Uri url, IDictionary<string, string> headers = null, object requestData = null)
        {
            HttpMethod method = HttpMethod.Delete;
            string data = requestData == null ? null : requestData is string ? requestData.ToString() :
                JsonConvert.SerializeObject(requestData, new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                });
            using (var request = new HttpRequestMessage(method, url))
            {
                if (data != null)
                    request.Content = new StringContent(data, Encoding.UTF8, "application/json");

                AddHeaders(request);

                if (headers != null)
                    foreach (var header in headers)
                        request.Headers.TryAddWithoutValidation(header.Key, header.Value);

                return await GetResponseAsync(request);
            }
        }

        /// <summary>
        /// POST variant of the same flow; this is the method behind RequestMethodType.Insert and
        /// PostWithResponse.
        /// </summary>
        private async Task<HttpResponseMessage> Insert(Uri url, IDictionary<string, string> headers = null, object requestData = null)
        {
            HttpMethod method = HttpMethod.Post;
            string data = requestData == null ? null : requestData is string ? requestData.ToString() :
                JsonConvert.SerializeObject(requestData, new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                });
            using (var request = new HttpRequestMessage(method, url))
            {
                if (data != null)
                    request.Content = new StringContent(data, Encoding.UTF8, "application/json");

                AddHeaders(request);

                if (headers != null)
                    foreach (var header in headers)
                        request.Headers.TryAddWithoutValidation(header.Key, header.Value);

                return await GetResponseAsync(request);
            }
        }

        /// <summary>
        /// Sends a PATCH as multipart form data. Each requestData entry becomes a string part, and
        /// the file becomes one more part named fileParameterName.
        /// </summary>
        private async Task<HttpResponseMessage> UpdateWithUploadFile(Uri url, IDictionary<string, string> headers = null, IDictionary<string, string> requestData = null,
            string fileFullPath = null, string fileParameterName = null)
        {
            HttpMethod method = new HttpMethod("PATCH");
            using (var request = new HttpRequestMessage(method, url))
            {
                // Turning off Expect: 100-continue sends the body immediately instead of waiting
                // for a server go-ahead.
                request.Headers.ExpectContinue = false;
                // The whole form, file included, is built only when requestData is non-null; with
                // null the request goes out without a body.
                if (requestData != null)
                {
                    // Fixed boundary built from the app package name and the word "UpdateImage";
                    // InsertWithUploadFile uses "InsertImage".
                    string boundary = "---" + AppInfo.PackageName + "UpdateImage";
                    MultipartFormDataContent formContent = new MultipartFormDataContent(boundary);

                    foreach (var param in requestData)
                    {
                        StringContent stringContent = new StringContent(param.Value);
                        formContent.Add(stringContent, param.Key);
                    }

                    // A file is attached only when both the path and the part name are non-blank.
                    if (!string.IsNullOrWhiteSpace(fileFullPath) && !string.IsNullOrWhiteSpace(fileParameterName))
                    {
                        // The file is read fully into memory. If reading fails, the exception is
                        // swallowed and the form is sent without the file part.
                        try
                        {
                            FileInfo fi = new FileInfo(fileFullPath);
                            string fileName = fi.Name;
                            ByteArrayContent fileContent = new ByteArrayContent(File.ReadAllBytes(fi.FullName));
                            fileContent.Headers.Add("Content-Type", "multipart/form-data");
                            formContent.Add(fileContent, fileParameterName, fileName);
                        }
                        catch (Exception) { }
                    }

                    request.Content = formContent;
                }

                AddHeaders(request);

                if (headers != null)
                    foreach (var header in headers)
                        request.Headers.TryAddWithoutValidation(header.Key, header.Value);

                return await GetResponseAsync(request);
            }
        }

        /// <summary>
        /// POST counterpart of UpdateWithUploadFile, with the same form building, file handling and
        /// header order.
        /// </summary>
        private async Task<HttpResponseMessage> InsertWithUploadFile(Uri url, IDictionary<string, string> headers = null, IDictionary<string, string> requestData = null,
            string fileFullPath = null, string fileParameterName = null)
        {
            HttpMethod method = HttpMethod.Post;
            using (var request = new HttpRequestMessage(method, url))
            {
                request.Headers.ExpectContinue = false;
                if (requestData != null)
                {
                    String boundary = "---" + AppInfo.PackageName + "InsertImage";
                    MultipartFormDataContent formContent = new MultipartFormDataContent(boundary);

                    foreach (var param in requestData)
                    {
                        StringContent stringContent = new StringContent(param.Value);
                        formContent.Add(stringContent, param.Key);
                    }

                    if (!string.IsNullOrWhiteSpace(fileFullPath) && !string.IsNullOrWhiteSpace(fileParameterName))
                    {
                        try
                        {
                            FileInfo fi = new FileInfo(fileFullPath);
                            string fileName = fi.Name;
                            ByteArrayContent fileContent = new ByteArrayContent(File.ReadAllBytes(fi.FullName));
                            fileContent.Headers.Add("Content-Type", "multipart/form-data");
                            formContent.Add(fileContent, fileParameterName, fileName);
                        }
                        catch (Exception) { }
                    }

                    request.Content = formContent;
                }

                AddHeaders(request);

                if (headers != null)
                    foreach (var header in headers)
                        request.Headers.TryAddWithoutValidation(header.Key, header.Value);

                return await GetResponseAsync(request);
            }
        }

        /// <summary>
        /// Sends the request on a fresh native HttpClient disposed after the call. The result is
        /// the server's response, a synthetic 408 or 400, or null.
        /// </summary>
        private async Task<HttpResponseMessage> GetResponseAsync(HttpRequestMessage request)
        {
            HttpResponseMessage result = null;
            var ini = DateTime.Now;
            try
            {
                using (var client = Client.GetNative_HttpClient())
                {
                    // Timeout is fixed at 30 seconds on each new client, matching _timeout.
                    client.Timeout = TimeSpan.FromSeconds(30);
                    ini = DateTime.Now;
                    var dataToSend = request?.Content;
                    result = await client.SendAsync(request, HttpCompletionOption.ResponseContentRead);
                }
            }
            catch (HttpRequestException ex)
            {
                // A request exception within 30 seconds of sending becomes 408 RequestTimeout; one
                // that arrives later becomes 400 BadRequest. Neither synthetic response carries a
                // server body.
                if ((DateTime.Now - ini).TotalSeconds < _timeout)
                    result = new HttpResponseMessage(HttpStatusCode.RequestTimeout);
                else
                    result = new HttpResponseMessage(HttpStatusCode.BadRequest);
            }
            catch (WebException ex)
            {
                // Same classification as above, applied to WebException.
                if ((DateTime.Now - ini).TotalSeconds < _timeout)
                    result = new HttpResponseMessage(HttpStatusCode.RequestTimeout);
                else
                    result = new HttpResponseMessage(HttpStatusCode.BadRequest);
            }
            catch (Exception ex)
            {
                // Any other exception, including the cancellation HttpClient raises when its
                // timeout expires, is only logged, and null is returned; callers test
                // response?.IsSuccessStatusCode for that case.
                Console.WriteLine(ex.StackTrace);
            }

            return result;
        }

        /// <summary>
        /// Adds the standard headers to a request. Each is added only when both its name and its
        /// value are non-blank.
        /// </summary>
        private void AddHeaders(HttpRequestMessage request)
        {
            if (request != null)
            {
                // An Authorization header already on the request is left alone. Otherwise a bearer
                // header is added from AuthToken, or from a fixed token literal when GetUri marked
                // the call as an NPS tablet call.
                if (!request.Headers.Contains(AuthorizationString))
                {
                    if (HasToken || IsNpsTablet)
                    {
                        request.Headers.TryAddWithoutValidation(AuthorizationString, string.Format(BearerTokenString, IsNpsTablet ? "<NPS_TABLET_TOKEN>" : AuthToken));
                    }
                }
                if (!string.IsNullOrWhiteSpace(ApiKeyString) && !string.IsNullOrWhiteSpace(ApiKey))
                    request.Headers.TryAddWithoutValidation(ApiKeyString, ApiKey);
                if (!string.IsNullOrWhiteSpace(PlatformString) && !string.IsNullOrWhiteSpace(Platform))
                    request.Headers.TryAddWithoutValidation(PlatformString, Platform);
                if (!string.IsNullOrWhiteSpace(VersionString) && !string.IsNullOrWhiteSpace(Version))
                    request.Headers.TryAddWithoutValidation(VersionString, Version);
                if (!string.IsNullOrWhiteSpace(BuildString) && !string.IsNullOrWhiteSpace(Build))
                    request.Headers.TryAddWithoutValidation(BuildString, Build);
                if (!string.IsNullOrWhiteSpace(UserEmailString) && HasUserEmail)
                    request.Headers.TryAddWithoutValidation(UserEmailString, UserEmail);
                if (!string.IsNullOrWhiteSpace(UserNameString) && HasUserName)
                    request.Headers.TryAddWithoutValidation(UserNameString, UserName);

                // Persistent extra headers from AddHeaderRequestParam are applied last.
                if (_headerParams.Count > 0)
                    foreach (var param in _headerParams)
                        request.Headers.TryAddWithoutValidation(param.Key, param.Value);
            }
        }

        /// <summary>
        /// Posts a multipart upload. options supplies the URL keys and headers, and parameters
        /// become the form fields.
        /// </summary>
        protected async Task<Response<T, TError>> InsertUploadFileWithResponse<T, TError>(IDictionary<string, string> parameters = null, IDictionary<string, string> options = null, string fileFullPath = null, String fileParamaterKeyName = null)
        {
            if (parameters == null)
                parameters = new Dictionary<string, string>();
            if (options == null)
                options = new Dictionary<string, string>();

            HttpResponseMessage response = null;

            // The argument order is deliberate: options go to the headers slot and parameters to
            // the form data slot of InsertWithUploadFile.
            response = await InsertWithUploadFile(GetUri(options), options, parameters, fileFullPath, fileParamaterKeyName);

            // Any 2xx status deserializes the body as T. Everything else, including a null
            // response, goes to ReturnErrorResponse; unlike ExecuteRequestWithResponse there is no
            // separate 400 case here.
            if (response?.IsSuccessStatusCode == true)
                return new Response<T, TError>
                {
                    IsSuccess = true,
                    SuccessResponse = await ReturnSucessResponse<T>(response),
                    ErrorResponse = default(TError)
                };

            return new Response<T, TError>
            {
                IsSuccess = false,
                SuccessResponse = default(T),
                ErrorResponse = await ReturnErrorResponse<TError>(response, options)
            };
        }

        /// <summary>
        /// PATCH counterpart of InsertUploadFileWithResponse, with the same argument mapping and
        /// result handling.
        /// </summary>
        protected async Task<Response<T, TError>> UpdateUploadFileWithResponse<T, TError>(IDictionary<string, string> parameters = null, IDictionary<string, string> options = null, string fileFullPath = null, String fileParamaterKeyName = null)
        {
            if (parameters == null)
                parameters = new Dictionary<string, string>();
            if (options == null)
                options = new Dictionary<string, string>();

            HttpResponseMessage response = null;

            response = await UpdateWithUploadFile(GetUri(options), options, parameters, fileFullPath, fileParamaterKeyName);

            if (response?.IsSuccessStatusCode == true)
                return new Response<T, TError>
                {
                    IsSuccess = true,
                    SuccessResponse = await ReturnSucessResponse<T>(response),
                    ErrorResponse = default(TError)
                };

            return new Response<T, TError>
            {
                IsSuccess = false,
                SuccessResponse = default(T),
                ErrorResponse = await ReturnErrorResponse<TError>(response, options)
            };
        }

        /// <summary>
        /// Builds the target address from the options. Later rules override earlier ones, so the
        /// last matching rule decides.
        /// </summary>
        private Uri GetUri(IDictionary<string, string> options)
        {
            if (string.IsNullOrWhiteSpace(ApiEndPoint))
                throw new Exception("Must be definied the api end point");

            
            // Default: ApiEndPoint plus the "url" option. With an endpoint E and url "/items" this
            // gives "E/items"; without a "url" key it is just E.
            var url = string.Format(ApiEndPoint + (options.ContainsKey("url") ? options["url"].ToString() : string.Empty));
            // Both this path and "/api/updateContrasena" further down are sent to a fixed base
            // other than ApiEndPoint, whatever flags are set.
            if(options.ContainsKey("url") && "/RegistroDispositivo" == options["url"].ToString())
            {
                url = string.Format("https://app-api-staging.example/app" + (options.ContainsKey("url") ? options["url"].ToString() : string.Empty));
            }

            // Routing flags membershipSecure, ApiEndPointQA and NPS each swap in their own fixed
            // base but keep the "url" suffix. Only the presence of the key matters, not its value.
            if (options.ContainsKey("membershipSecure"))
            {
                url = string.Format("https://memberships-api.example/api" + (options.ContainsKey("url") ? options["url"].ToString() : string.Empty));
            }

            if (options.ContainsKey("ApiEndPointQA"))
            {
                url = string.Format("http://app-api-staging.example/api" + (options.ContainsKey("url") ? options["url"].ToString() : string.Empty));
            }

            // Reset on every call so the tablet token from a previous NPS request is not reused.
            // It is set again only when both "NPS" and "NPS_tablet" are present.
            IsNpsTablet = false;
            if (options.ContainsKey("NPS"))
            {
                url = string.Format("https://nps-api.example/api" + (options.ContainsKey("url") ? options["url"].ToString() : string.Empty));
                if (options.ContainsKey("NPS_tablet"))
                {
                    IsNpsTablet = true;
                }
            }

            if (options.ContainsKey("url") && "/api/updateContrasena" == options["url"].ToString())
            {
                url = string.Format("https://app-api-staging.example/app" + (options.ContainsKey("url") ? options["url"].ToString() : string.Empty));
            }

            // The Uri constructor throws if the assembled text is not an absolute URI.
            return new System.Uri(url);
        }

        /// <summary>
        /// Turns the request payload into a JObject. A string is parsed as JSON; any other object
        /// is first serialized with JSON:API settings. Parse failures are swallowed and give null,
        /// in which case the request is sent without a body.
        /// </summary>
        private JObject GetJsonObject(object obj = null)
        {
            JObject content = null;

            if (obj != null)
            {
                String jsonString = string.Empty;
                try
                {
                    if (obj is string)
                        jsonString = obj as string;
                    else
                        jsonString = JsonConvert.SerializeObject(obj, new JsonApiSerializerSettings
                        {
                            NullValueHandling = NullValueHandling.Ignore
                        });

                    content = JsonConvert.DeserializeObject<JObject>(jsonString,
                        new JsonApiSerializerSettings
                        {
                            NullValueHandling = NullValueHandling.Ignore
                        });
                }
                catch (Exception) { }
            }

            return content;
        }

        /// <summary>
        /// Reads the body as text. When T is string the raw text is returned unparsed, which
        /// GetTokenOpenPay depends on.
        /// </summary>
        private async Task<T> ReturnSucessResponse<T>(HttpResponseMessage response)
        {
            var result = string.Empty;
            if (response?.Content != null)
                result = await response?.Content?.ReadAsStringAsync();

            if (typeof(T) == typeof(string))
                return (T)(object)result;

            try
            {
                // Blank bodies and JSON that fails to deserialize both yield default(T), so a
                // success Response can carry a null payload.
                if (!string.IsNullOrWhiteSpace(result))
                    return JsonConvert.DeserializeObject<T>(result,
                        new JsonSerializerSettings
                        {
                            NullValueHandling = NullValueHandling.Ignore
                        });
            }
            catch (Exception ex)
            { }

            return default(T);
        }

        /// <summary>
        /// Deserializes an error body into T, choosing settings from flags in options. A null
        /// response, an empty body or repeated parse failures yield default(T).
        /// </summary>
        private async Task<T> ReturnErrorResponse<T>(HttpResponseMessage response, IDictionary<string, string> options = null)
        {
            bool parsed = false;
            var result = string.Empty;
            if (response?.Content != null)
            {
                result = await response?.Content?.ReadAsStringAsync();
                parsed = !string.IsNullOrWhiteSpace(result);
            }
            // Options key "useNewApi" switches the first parse attempt to JSON:API settings; only
            // the presence of the key matters.
            bool useNewApi = options?.ContainsKey("useNewApi") == true ? true : false;
            bool errorParams = options.ContainsKey("errorParams") ? (options["errorParams"].ToLower() == "true" ? true : false) : false;
            // Membership errors require the flag's value to be exactly "true", unlike the
            // presence-only routing flags in GetUri.
            bool errorMembership = (options?.ContainsKey("membership") == true &&
                options["membership"] == "true") ||
                (options?.ContainsKey("membershipSecure") == true &&
                options["membershipSecure"] == "true");

            if (parsed)
            {
                // Wraps the raw body in a single-quoted JSON object that Json.NET accepts. For
                // example, a 404 with body "Not found" becomes {'status':404,'message':'Not
                // found'}.
                if (errorMembership)
                    result = "{'status':"+((int)response.StatusCode).ToString()+",'message':'"+result+"'}";

                try
                {
                if (useNewApi)
                    return JsonConvert.DeserializeObject<T>(result,
                        new JsonApiSerializerSettings
                        {
                            NullValueHandling = NullValueHandling.Ignore
                        });
                else
                    return JsonConvert.DeserializeObject<T>(result,
                        new JsonSerializerSettings
                        {
                            NullValueHandling = NullValueHandling.Ignore
                        });
                }
                catch (Exception ex)
                {
                Console.WriteLine(string.Format("Error from {0}", response.RequestMessage.RequestUri.AbsolutePath));
                    // If the first attempt fails, the request path is logged and a second parse
                    // runs with plain settings before giving up.
                    try
                    {
                        return JsonConvert.DeserializeObject<T>(result,
                        new JsonSerializerSettings
                        {
                            NullValueHandling = NullValueHandling.Ignore
                        });
                    }
                    catch (Exception e1)
                    {

                    }
                }
            }

            return default(T);
        }

        /// <summary>
        /// Common path for the JSON verbs: normalize the arguments, build the URI and payload,
        /// send, then sort the reply into a Response.
        /// </summary>
        private async Task<Response<T, TError>> ExecuteRequestWithResponse<T, TError>(RequestMethodType requestMethodType, object json = null, IDictionary<string, string> options = null)
        {
            // Null json and options are replaced so GetJsonObject and GetUri never see null. The
            // options dictionary is also passed as the extra headers.
            if (json == null)
                json = string.Empty;
            if (options == null)
                options = new Dictionary<string, string>();

            HttpResponseMessage response = null;
            switch (requestMethodType)
            {
                case RequestMethodType.Get:
                    // GetUri is evaluated before the request helper calls AddHeaders, so
                    // IsNpsTablet is already current when headers are added.
                    response = await Get(GetUri(options), options, GetJsonObject(json));
                    break;
                case RequestMethodType.Insert:
                    response = await Insert(GetUri(options), options, GetJsonObject(json));
                    break;
                case RequestMethodType.Put:
                    response = await Update(GetUri(options), options, GetJsonObject(json), UpdateHttpMethod.PUT);
                    break;
                case RequestMethodType.Patch:
                    response = await Update(GetUri(options), options, GetJsonObject(json), UpdateHttpMethod.PATCH);
                    break;
                case RequestMethodType.Delete:
                    response = await Delete(GetUri(options), options, GetJsonObject(json));
                    break;
            }

            // A 2xx status gives success with T parsed from the body. A 400, including the
            // synthetic one from GetResponseAsync, is reported as a failure but still parses the
            // body as T and leaves ErrorResponse empty.
            if (response?.IsSuccessStatusCode == true)
                return new Response<T, TError>
                {
                    IsSuccess = true,
                    SuccessResponse = await ReturnSucessResponse<T>(response),
                    ErrorResponse = default(TError)
                };
            else if (response?.StatusCode == HttpStatusCode.BadRequest)
                return new Response<T, TError>
                {
                    IsSuccess = false,
                    SuccessResponse = await ReturnSucessResponse<T>(response),
                    ErrorResponse = default(TError)
                };

            // Every other outcome, a null response included, parses the body as TError through
            // ReturnErrorResponse.
            return new Response<T, TError>
            {
                IsSuccess = false,
                SuccessResponse = default(T),
                ErrorResponse = await ReturnErrorResponse<TError>(response, options)
            };
        }

        /// <summary>
        /// Thin verb wrappers; note that options comes first and json second, the reverse of
        /// ExecuteRequestWithResponse. Insert is the enum value that sends POST.
        /// </summary>
        protected async Task<Response<T, TError>> GetWithResponse<T, TError>(IDictionary<string, string> options = null, object json = null)
        {
            return await ExecuteRequestWithResponse<T, TError>(RequestMethodType.Get, json, options);
        }

        protected async Task<Response<T, TError>> PostWithResponse<T, TError>(IDictionary<string, string> options = null, object json = null)
        {
            return await ExecuteRequestWithResponse<T, TError>(RequestMethodType.Insert, json, options);
        }

        protected async Task<Response<T, TError>> PutWithResponse<T, TError>(IDictionary<string, string> options = null, object json = null)
        {
            return await ExecuteRequestWithResponse<T, TError>(RequestMethodType.Put, json, options);
        }

        protected async Task<Response<T, TError>> PatchWithResponse<T, TError>(IDictionary<string, string> options = null, object json = null)
        {
            return await ExecuteRequestWithResponse<T, TError>(RequestMethodType.Patch, json, options);
        }

        protected async Task<Response<T, TError>> DeleteWithResponse<T, TError>(IDictionary<string, string> options = null, object json = null)
        {
            return await ExecuteRequestWithResponse<T, TError>(RequestMethodType.Delete, json, options);
        }

        /// <summary>
        /// Returns the given dictionary, or a new one when options is null; the given dictionary
        /// itself is changed, not copied.
        /// </summary>
        protected IDictionary<string, string> FormOptions(IDictionary<string, string> options = null, string url = "")
        {
            IDictionary<string, string> result = null;
            if (options == null)
                result = new Dictionary<string, string>();
            else
                result = options;
            // Uses Dictionary.Add, so passing a dictionary that already has a "url" key together
            // with a non-blank url throws ArgumentException.
            if (!string.IsNullOrWhiteSpace(url))
                result.Add("url", url);

            return result;
        }

        /// <summary>
        /// Setters and getters for the cached tokens and their expiry times in secure storage; a
        /// missing token reads as an empty string.
        /// </summary>
        public void SetTokenValue(string token)
        {
            AppMobileSettings.SetSecureProperty(ApiToken, token);
        }
        public void SetTokenValueOpenPay(string token)
        {
            AppMobileSettings.SetSecureProperty(ApiTokenOpenPay, token);
        }

        public string GetTokenValue()
        {
            return AppMobileSettings.GetSecureProperty(ApiToken, "");
        }

        public string GetTokenValueOpenPay()
        {
            return AppMobileSettings.GetSecureProperty(ApiTokenOpenPay, "");
        }

        public void SetTokenExpirationTime(string tokenExpirationTime)
        {
            AppMobileSettings.SetSecureProperty(TokenExpirationTime, tokenExpirationTime);
        }

        public void SetTokenExpirationTimeOpenPay(string tokenExpirationTime)
        {
            AppMobileSettings.SetSecureProperty(TokenExpirationTimeOpenPay, tokenExpirationTime);
        }

        public string GetTokenExpirationTime()
        {
            // A missing expiry reads as the current time in round-trip "O" format. GetCacheToken
            // compares it with a slightly later DateTime.Now, so a missing value effectively
            // counts as expired.
            return AppMobileSettings.GetSecureProperty(TokenExpirationTime, DateTime.Now.ToString("O"));
        }
        public string GetTokenExpirationTimeOpenPay()
        {
            return AppMobileSettings.GetSecureProperty(TokenExpirationTimeOpenPay, DateTime.Now.ToString("O"));
        }

        /// <summary>
        /// Entry points for subclasses; each returns the cached token, refreshing it first when
        /// needed.
        /// </summary>
        protected async Task<String> GetApiToken()
        {
            return await GetCacheToken();
        }
 
        protected async Task<String> GetApiTokenOpenPay()
        {
            return await GetCacheTokenOpenPay();
        }

        /// <summary>
        /// Returns the main API token and refreshes it if needed. The resulting value is also left
        /// in AuthToken, which AddHeaders sends on later requests.
        /// </summary>
        private async Task<String> GetCacheToken()
        {
            // Guest users get an empty string, and neither AuthToken nor storage is touched.
            if (AppMobileSettings.IsGuestUser)
                return "";

            bool getNewToken = false;
            AuthToken = GetTokenValue();

            // A refresh is needed when the reload flag is set or no token is stored. Otherwise the
            // decision depends on the stored expiry.
            getNewToken = AppMobileSettings.GetSecureProperty(ReloadToken) || string.IsNullOrWhiteSpace(AuthToken);
            if (!getNewToken)
            {
                DateTime processingTime;
                // An unparseable expiry forces a refresh; a parsed one forces it only once the
                // current time is past that moment.
                if (DateTime.TryParse(GetTokenExpirationTime(), out processingTime))
                    getNewToken = DateTime.Now > processingTime;
                else
                    getNewToken = true;

            }
            if (getNewToken)
            {
                // GetToken posts through the normal pipeline, so the login request itself carries
                // whatever AuthToken held before the refresh.
                var response = await GetToken();
                if (response != null)
                {
                    AuthToken = response.Token;
                    SetTokenValue(AuthToken);
                    var expirationTime = DateTime.Now;
                    // Expiry is the current time plus ExpirationTime hours. For example, a 24-hour
                    // token fetched at 10:00 is stored as expiring at 10:00 the next day.
                    expirationTime = expirationTime.AddHours(response.ExpirationTime);
                    SetTokenExpirationTime(expirationTime.ToString("O"));
                }
            }

            // If the refresh returned null, the previously loaded value, possibly expired or
            // empty, is returned unchanged.
            return AuthToken;
        }

        /// <summary>
        /// Same caching logic as GetCacheToken, using the OpenPay keys, AuthTokenOpenPay and
        /// GetTokenOpenPay.
        /// </summary>
        public async Task<String> GetCacheTokenOpenPay()
        {
            if (AppMobileSettings.IsGuestUser)
                return "";

            bool getNewToken = false;
            AuthTokenOpenPay = GetTokenValueOpenPay();

            getNewToken = AppMobileSettings.GetSecureProperty(ReloadTokenOpenPay) || string.IsNullOrWhiteSpace(AuthTokenOpenPay);
            if (!getNewToken)
            {
                DateTime processingTime;
                if (DateTime.TryParse(GetTokenExpirationTimeOpenPay(), out processingTime))
                    getNewToken = DateTime.Now > processingTime;
                else
                    getNewToken = true;

            }
            if (getNewToken)
            {
                var response = await GetTokenOpenPay();
                if (response != null)
                {
                    AuthTokenOpenPay = response.Token;
                    SetTokenValueOpenPay(AuthTokenOpenPay);
                    var expirationTime = DateTime.Now;
                    expirationTime = expirationTime.AddHours(response.ExpirationTime);
                    SetTokenExpirationTimeOpenPay(expirationTime.ToString("O"));
                }
            }

            return AuthTokenOpenPay;
        }

        /// <summary>
        /// Logs in with the user's credentials and, if that yields no token, retries with the app's
        /// built-in API credentials. Subclasses may override this.
        /// </summary>
        public virtual async Task<AuthenticateResponse> GetToken()
        {
            // Both checks run before any request, so misconfiguration throws here instead of
            // inside GetUri.
            if (string.IsNullOrWhiteSpace(ApiEndPoint))
                throw new Exception("Must initilize the api end point");
            if (string.IsNullOrWhiteSpace(ApiGetTokenPath))
                throw new Exception("Must initilize the api get token path");

            var userEmail = string.Empty;
            var passwdProp = "passwd";
            var passwdData = string.Empty;

            // Options hold only the "url" key, so the login goes to ApiEndPoint plus
            // ApiGetTokenPath.
            IDictionary<string, string> _options = FormOptions(null, ApiGetTokenPath);

            userEmail = UserEmail;
            passwdProp = "contrasena";
            passwdData = UserPass;

            // First attempt body: {"usuario": user email, "contrasena": user password}, with nulls
            // replaced by empty strings.
            string _jsonData = new JObject
            {
                { "usuario", userEmail ?? string.Empty },
                { passwdProp, passwdData ?? string.Empty }
            }.ToString();

            var response = await PostWithResponse<AuthenticateResponse, ErrorResponse>(_options, _jsonData);
            // A failed call or a success without a token triggers the second attempt, which uses
            // the "correo" and "passwd" fields with ApiUser and ApiPass.
            if (!response.IsSuccess || string.IsNullOrWhiteSpace(response.SuccessResponse?.Token))
            {
                userEmail = ApiUser;
                passwdProp = "passwd";
                passwdData = ApiPass;

                _jsonData = new JObject
                {
                    { "correo", userEmail ?? string.Empty },
                    { passwdProp, passwdData ?? string.Empty }
                }.ToString();

                response = await PostWithResponse<AuthenticateResponse, ErrorResponse>(_options, _jsonData);
            }

            // The outcome of the last attempt decides the result. Success returns its body, which
            // may still be null if parsing failed; failure returns null.
            if (response.IsSuccess)
                return response.SuccessResponse;

            return null;
        }

        /// <summary>
        /// Fetches the OpenPay token with a GET to "/token" on the membership base that the
        /// membershipSecure flag selects.
        /// </summary>
        public virtual async Task<AuthenticateResponse> GetTokenOpenPay()
        {
            IDictionary<string, string> _options = FormOptions(null, "/token");
            _options.Add("membershipSecure", "true");
            // With T as string, the raw response body becomes the token without any JSON parsing.
            var response = await GetWithResponse<string, ErrorResponse>(_options, null);
            if (response.IsSuccess)
            {
                // Lifetime is fixed at 24 hours, because this call returns no expiry.
                return new AuthenticateResponse { Token = response.SuccessResponse, ExpirationTime = 24 };
            }

            return null;
        }

        /// <summary>
        /// Verb selector for ExecuteRequestWithResponse; Insert is the value that sends POST.
        /// </summary>
        private enum RequestMethodType
        {
            Get,
            Insert,
            Post,
            Put,
            Patch,
            Delete
        }

        /// <summary>
        /// Chooses between PUT and PATCH for the shared Update method.
        /// </summary>
        private enum UpdateHttpMethod
        {
            PUT,
            PATCH
        }
    }
}
