/*
 * Builds and sends the app's REST calls and turns the replies into typed results. Get, Update,
 * UpdatePatch and Insermnbnt each build one request carrying a bearer token, app version, build,
 * platform and user headers, then hand it to GetResponseAsync. GetResponseAsync sends it, logs
 * both sides through FirebaseService.LogEvent, and renews the token and resends after a 401. The
 * *WithResponse methods sit on top of these four senders. They derive a '/v3/...' path from Type,
 * the payload or an options 'url', call one sender, and unpack the reply into a (success, value,
 * error) tuple. BaseUrl, AuthToken and Type are read on each call, so they must hold the host,
 * token and resource type before any call is made.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Dortevel.Helpers;
using Dortevel.Interfaces;
using Dortevel.Model;
using JsonApiSerializer;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using ErrorMembershipResponse = LanbeLia.Model.ErrorMembershipResponse;

namespace Dortevel.Services
{
    /// <summary>
    /// Abstract base that holds the per-service state read by the request builders below: default
    /// dictionaries in parameters and options, plus BaseUrl, AuthToken and Type.
    /// </summary>
    public abstract class BaseHttpService
    {
        /// <summary>
        /// Instance-level parameter defaults. GetWhitResponse checks this.parameters only to decide
        /// whether the key name in this.options['key'] applies. The path value itself is still read
        /// from the method's own parameters argument.
        /// </summary>
        protected IDictionary<string, object> parameters;

        /// <summary>
        /// Instance-level options. A 'key' entry names the field that supplies the record id in
        /// GetWhitResponse and GetChildren. GetChildren also reads a 'title' entry with the
        /// indexer, so that entry has to exist.
        /// </summary>
        protected IDictionary<string, string> options;

        /// <summary>
        /// Host prefix. Each path below is appended to it by plain string concatenation, so a
        /// trailing slash here plus the leading slash of '/v3/...' gives a double slash in the
        /// final URI.
        /// </summary>
        public virtual string BaseUrl { get; set; }

        /// <summary>
        /// Bearer token, sent in the Authorization header whenever it is not blank.
        /// GetResponseAsync overwrites it with a renewed token after a 401 reply.
        /// </summary>
        public virtual string AuthToken { get; set; }

        /// <summary>
        /// True when AuthToken holds visible text. SetRequestLogs uses this to decide whether to
        /// mask the token in the logged request text.
        /// </summary>
        public bool HasToken
        {
            get
            {
                return !string.IsNullOrWhiteSpace(AuthToken);
            }
        }

        /// <summary>
        /// Default resource type for paths. A double underscore stands for a path separator, so
        /// 'orders__items' becomes 'orders/items' in '/v3/orders/items'.
        /// </summary>
        public virtual string Type { get; set; }

        /// <summary>
        /// Starts with empty default dictionaries, so the lookups in GetWhitResponse and
        /// GetChildren never meet a null field.
        /// </summary>
        protected BaseHttpService()
        {
            this.parameters = new Dictionary<string, object>();
            this.options = new Dictionary<string, string>();
            this.options.Clear();
        }

        #region commons api
        /// <summary>
        /// Sends a request to url. Although it starts as a GET, a non-null requestData turns it
        /// into a POST with a UTF-8 JSON body. A string body is sent as is; anything else is
        /// serialized with null members omitted. GetWithResponse and GetMembershipWithResponse send
        /// their payloads through this path.
        /// </summary>
        public async Task<HttpResponseMessage> Get(Uri url,
            IDictionary<string, string> headers = null, object requestData = null)
        {
            var method = HttpMethod.Get;

            // Example: requestData new { a = 1, b = (string)null } serializes to {"a":1}, because
            // the null member is dropped by NullValueHandling.Ignore.
            var data = requestData == null
                ? null
                : requestData is string
                    ? requestData.ToString()
                    : JsonConvert.SerializeObject(requestData,
                        (new JsonSerializerSettings {NullValueHandling = NullValueHandling.Ignore}));

            using (var request = new HttpRequestMessage(method, url))
            {
                // Switching the verb here is what separates a plain bodiless GET from a
                // body-carrying POST, both going through the same header and send logic.
                if (data != null) {
                    request.Method = HttpMethod.Post;
                    request.Content = new StringContent(data, Encoding.UTF8, "application/json");
                }

                // The bearer header is added only when a token is present. With a blank AuthToken
                // the request goes out without Authorization, and a 401 reply then triggers the
                // renewal in GetResponseAsync.
                if (!request.Headers.Contains("Authorization") && !string.IsNullOrWhiteSpace(this.AuthToken))
                {
                    request.Headers.TryAddWithoutValidation("Authorization",
                        string.Format("Bearer {0}", this.AuthToken));
                }

                // Version and build numbers come from the platform implementation registered for
                // IManagerAppVersion, looked up on every call, so that service must be registered
                // before any request is made.
                request.Headers.TryAddWithoutValidation("version", DependencyService.Get<IManagerAppVersion>().AppVersionName());
                request.Headers.TryAddWithoutValidation("build", DependencyService.Get<IManagerAppVersion>().GetBuildNumber());
                // The platform header holds 'android' on Android and 'ios' on any other runtime
                // platform.
                request.Headers.TryAddWithoutValidation("plataform",
                    Device.RuntimePlatform == Device.Android ? "android" : "ios");

                // When no user id is stored, no iduser header is sent at all, rather than an empty
                // one.
                var idUser = AppMobileSettings.UserId;

                if (!string.IsNullOrEmpty(idUser))
                {
                    request.Headers.TryAddWithoutValidation("iduser", idUser);
                }

                // Caller headers are added last and without validation. An invalid name, or a
                // content header such as Content-Type, is skipped because TryAddWithoutValidation
                // returns false instead of throwing. Callers pass their whole options dictionary
                // here, so entries like 'url' or 'key' also travel as headers.
                if (headers != null)
                {
                    foreach (var pair in headers)
                    {
                        request.Headers.TryAddWithoutValidation(pair.Key, pair.Value);
                    }
                }

                // The using block disposes the request only after GetResponseAsync has finished
                // with it, including any resends after a 401.
                var result = await this.GetResponseAsync(request);

                return result;
            }
        }

        
        /// <summary>
        /// Sends a PUT to url with the same generated headers as Get. A body, when given, is JSON
        /// built the same way; with no body the PUT carries no content.
        /// </summary>
        public async Task<HttpResponseMessage> Update(Uri url,
            IDictionary<string, string> headers = null, object requestData = null)
        {
            var method = HttpMethod.Put;

            var data = requestData == null ? null : requestData is string ? requestData.ToString() : JsonConvert.SerializeObject(requestData, (new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));

            using (var request = new HttpRequestMessage(method, url))
            {
                if (data != null)
                {
                    request.Content = new StringContent(data, Encoding.UTF8, "application/json");
                }

                if (!request.Headers.Contains("Authorization") && !string.IsNullOrWhiteSpace(this.AuthToken))
                {
                    request.Headers.TryAddWithoutValidation("Authorization",
                        string.Format("Bearer {0}", this.AuthToken));
                }

                request.Headers.TryAddWithoutValidation("version", DependencyService.Get<IManagerAppVersion>().AppVersionName());
                request.Headers.TryAddWithoutValidation("build", DependencyService.Get<IManagerAppVersion>().GetBuildNumber());
                request.Headers.TryAddWithoutValidation("plataform",
                    Device.RuntimePlatform == Device.Android ? "android" : "ios");

                var idUser = AppMobileSettings.UserId;

                if (!string.IsNullOrEmpty(idUser))
                {
                    request.Headers.TryAddWithoutValidation("iduser", idUser);
                }

                // Unlike Get, caller headers here go through Headers.Add. Add validates them and
                // throws on an invalid value or a content header name, so an options entry that
                // Get would quietly skip makes this call fail before anything is sent.
                if (headers != null)
                {
                    foreach (var pair in headers)
                    {
                        request.Headers.Add(pair.Key, pair.Value);
                    }
                }

                var result = await this.GetResponseAsync(request);

                return result;
            }
        }

        /// <summary>
        /// Same request shape as Update, but with the PATCH verb created from its name. It is the
        /// sender behind UpdateUsingPatchWithResponse and UpdatePathWithResponseMembership.
        /// </summary>
        public async Task<HttpResponseMessage> UpdatePatch(Uri url,
            IDictionary<string, string> headers = null, object requestData = null)
        {
            var method = new HttpMethod("PATCH");

            var data = requestData == null ? null : requestData is string ? requestData.ToString() : JsonConvert.SerializeObject(requestData, (new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));

            using (var request = new HttpRequestMessage(method, url))
            {
                if (data != null)
                {
                    request.Content = new StringContent(data, Encoding.UTF8, "application/json");
                }

                if (!request.Headers.Contains("Authorization") && !string.IsNullOrWhiteSpace(this.AuthToken))
                {
                    request.Headers.TryAddWithoutValidation("Authorization",
                        string.Format("Bearer {0}", this.AuthToken));
                }

                request.Headers.TryAddWithoutValidation("version", DependencyService.Get<IManagerAppVersion>().AppVersionName());
                request.Headers.TryAddWithoutValidation("build", DependencyService.Get<IManagerAppVersion>().GetBuildNumber());
                request.Headers.TryAddWithoutValidation("plataform",
                    Device.RuntimePlatform == Device.Android ? "android" : "ios");

                var idUser = AppMobileSettings.UserId;

                if (!string.IsNullOrEmpty(idUser))
                {
                    request.Headers.TryAddWithoutValidation("iduser", idUser);
                }

                // Caller headers use Headers.Add here too, with the same throwing behaviour as in
                // Update.
                if (headers != null)
                {
                    foreach (var pair in headers)
                    {
                        request.Headers.Add(pair.Key, pair.Value);
                    }
                }

                var result = await this.GetResponseAsync(request);

                return result;
            }
        }
        #endregion

        /// <summary>
        /// Sends one request and, on a 401, renews the token and resends. tryis counts resends: the
        /// first call uses 0, and a resend happens only while it is below 2. So one call makes at
        /// most three sends before the last 401 response is returned as is. Any other status,
        /// success or failure, is returned unchanged.
        /// </summary>
        private async Task<HttpResponseMessage> GetResponseAsync(HttpRequestMessage request, int tryis = 0)
        {
            HttpResponseMessage response = null;

            try
            {
                // A new client is taken from the platform's network stack for each send and disposed
                // afterwards, so no connection state is shared between calls.
                using (var client = DependencyService.Get<IHttpClientHandler>().GetNative_HttpClient())
                {
                    // Logging of the request starts before the send. The response is logged only
                    // once SendAsync has returned.
                    this.SetRequestLogs(request);
                   
                    // The whole reply body is buffered before this returns, so callers can read the
                    // content afterwards.
                    response = await client.SendAsync(request, HttpCompletionOption.ResponseContentRead);

                    this.SetResponseLogs(response);

                }
            }
            catch (Exception x) {
                // An exception thrown by the send is written to the console and not rethrown here.
                Console.WriteLine(x.ToString());
            }
            
            // Only failure statuses are inspected further; a 2xx reply goes straight to the final
            // return.
            if (!response.IsSuccessStatusCode)
            {
                // The failing status code is written to the console for every non-2xx reply,
                // including the 401s that lead to a resend.
                Console.WriteLine(response.StatusCode);

                // Example: a 401 on the first send (tryis 0) leads to a renewed token and a resend
                // with tryis 1. A second 401 resends with tryis 2. A third 401 fails the tryis < 2
                // test, and that response is returned to the caller.
                if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized && tryis < 2)
                {
                    // The renewed token is stored both in AppSettings under 'AppToken' and in
                    // AuthToken, so later requests from this instance send it without renewing
                    // again.
                    var newToken = await SessionManager.Instance.GetToken();

                    AppSettings.SetProperty("AppToken", newToken);

                    AuthToken = newToken;

                    // A request message can be sent only once, so a copy with the renewed
                    // Authorization value in place of the old one is sent after a half-second
                    // pause.
                    var retry = new HttpRequestMessage(request.Method, request.RequestUri) { Content = request.Content };
                    foreach (var header in request.Headers.Where(h => h.Key != "Authorization"))
                        retry.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    retry.Headers.TryAddWithoutValidation("Authorization",
                    string.Format("Bearer {0}", this.AuthToken));

                    await Task.Delay(TimeSpan.FromSeconds(.5));

                    // The recursion returns the final response of the chain, so the caller sees
                    // only the last reply and never the intermediate 401s.
                    return await this.GetResponseAsync(retry, tryis + 1);
                }
            }

            return response;
        }

        /// <summary>
        /// Writes the request line, headers and, when present, the body text to
        /// FirebaseService.LogEvent. The request text includes the Authorization header, so every
        /// occurrence of the current AuthToken is replaced with '***' before logging.
        /// </summary>
        private async void SetRequestLogs(HttpRequestMessage request)
        {
            var data = "";

            if (request?.Content == null)
            {
                data = "Api-Request: " + request.ToString();
            }
            else
            {
                var all = request.ToString();
                var br = Environment.NewLine;
                // The body is StringContent built from the JSON text, so reading it here for the
                // log leaves it intact for the send.
                var json = await request.Content?.ReadAsStringAsync();

                data = "Api-Request: " + all + br + "Json: " + json;
            }

            if (this.HasToken)
            {
                // Example: with AuthToken 'abc', the header line 'Authorization: Bearer abc' is
                // logged as 'Authorization: Bearer ***'.
                data = data.Replace(this.AuthToken, "***");
            }

            FirebaseService.LogEvent(data);
        }

        /// <summary>
        /// The response log holds the status line and headers. The body is left out, because
        /// replies carry tokens and personal data.
        /// </summary>
        private void SetResponseLogs(HttpResponseMessage response)
        {
            var data = "Api-Response: " + response.ToString();

            FirebaseService.LogEvent(data);
        }

        /// <summary>
        /// Fetches a record or a list. It builds a '/v3/{type}{/id}' path from parameters and
        /// options, sends it as a bodiless GET, and deserializes a 2xx reply into T. A non-2xx
        /// reply yields false, with the body parsed as ErrorResponse. A 2xx reply yields true even
        /// when the body is empty or fails to parse.
        /// </summary>
        public async Task<(bool, T, ErrorResponse)> GetWhitResponse<T>(IDictionary<string, object> parameters = null,
            IDictionary<string, string> options = null, bool UseOldApi = false)
        {
            if (parameters == null) { parameters = new Dictionary<string, object>(); }

            if (options == null) { options = new Dictionary<string, string>(); }

            // The path id comes from parameters['id'] unless an options 'key' names another
            // parameter with a non-blank value. The argument options are tried before the instance
            // options.
            var key = "id";

            // Example: options {key: 'code'} with parameters {code: 'A7'} gives key 'code' and the
            // path part '/A7'. If parameters['code'] were blank, the instance options would be
            // tried next, and if both fail, 'id' is used.
            if (options.ContainsKey("key") && parameters.ContainsKey(options["key"].ToString())
                && !string.IsNullOrWhiteSpace(parameters[options["key"].ToString()].ToString()))
            {
                key = options["key"].ToString();
            }
            else if (this.options.ContainsKey("key") && this.parameters.ContainsKey(this.options["key"].ToString())
                 && !string.IsNullOrWhiteSpace(this.parameters[this.options["key"].ToString()].ToString()))
            {
                key = this.options["key"].ToString();
            }

            // A missing or blank id gives an empty path part, which yields the bare type path, for
            // example '/v3/users'.
            var where = parameters.ContainsKey(key)
                ? string.IsNullOrWhiteSpace(parameters[key].ToString()) ? "" : ("/" + parameters[key].ToString())
                : "";

            // A 'type' parameter overrides Type. A 'type' entry that is present but null falls
            // back to Type.
            var IdType = (parameters.ContainsKey("type")
                ? (parameters["type"] == null ? this.Type : parameters["type"].ToString())
                : this.Type);

            // An options 'url' replaces the whole derived path, id included. Example: Type
            // 'users__profile' with parameters {id: 5} gives '/v3/users/profile/5'.
            var url = (options.ContainsKey("url")
                ? options["url"].ToString()
                : string.Format("/v3/{0}{1}", IdType.Replace("__", "/"), where));

            if (!parameters.ContainsKey(key))
            {
                new List<dynamic>(options.Values).ToArray();
            }
            else
            {
                // The id is also written to options['id']. That is the caller's own dictionary
                // when one was passed, and the entry is then sent to the server as an 'id' header
                // by Get.
                if (parameters[key] != null)
                    options["id"] = parameters[key].ToString();
            }

            // Only one query pair is appended, built by ObjectToURI. Example: parameters {filters:
            // 'status', status: 'active'} turn '/v3/users' into '/v3/users?status=active'.
            if (parameters.ContainsKey("filters"))
            {
                if (parameters["filters"] != null)
                    url = url + "?" + this.ObjectToURI(parameters, "filters");
            }




            // The Uri constructor throws UriFormatException when BaseUrl plus the path is not an
            // absolute URI, for example when BaseUrl is empty.
            var uri = new Uri(string.Format(this.BaseUrl + url));

            // The options go out as headers. No body is passed, so this stays a GET.
            var _response = await this.Get(uri, options, null);

            if (_response.IsSuccessStatusCode)
            {
                if (_response.Content != null)
                {

                    var json = (await _response.Content.ReadAsStringAsync());

                    if (!string.IsNullOrEmpty(json))
                    {
                        try
                        {
                            // With UseOldApi the reply is read as plain JSON into T. Otherwise it
                            // is read as a JSON:API document, whose data, attributes and
                            // relationships layout JsonApiSerializerSettings maps onto T.
                            if (UseOldApi) {
                                return (true, JsonConvert.DeserializeObject<T>(json, (new JsonSerializerSettings
                                {
                                    NullValueHandling = NullValueHandling.Ignore
                                })), null);
                            }
                            return (true, JsonConvert.DeserializeObject<T>(json, new JsonApiSerializerSettings()), null);
                        }
                        catch (Exception x)
                        {
                            // A parse failure still reports success, with an empty ErrorResponse
                            // in the error slot. Callers that check only the first item therefore
                            // see true and a default value.
                            var respError = new ErrorResponse();
                            return (true, default(T), respError);
                        }
                    }
                    // An empty 2xx body gives (true, default, null).
                    return (true, default(T), null);
                }
            }
            else if (_response.Content != null)
            {
                // The error body is parsed without a try block here, so a parse exception
                // propagates to the caller.
                var responseError = (await _response.Content.ReadAsStringAsync());

                var errorResponse = JsonConvert.DeserializeObject<ErrorResponse>(responseError);

                return (false, default(T), errorResponse);
            }

            // Reached when a reply has no content object, whether the status was 2xx or not.
            return (false, default(T), null);
        }

        /// <summary>
        /// Sends a POST to url with the shared headers and an optional JSON body. Caller headers
        /// are checked by Headers.Add, as in Update. It is the sender behind every insert method
        /// below.
        /// </summary>
        public async Task<HttpResponseMessage> Insermnbnt(Uri url,
          IDictionary<string, string> headers = null, object requestData = null)
        {
            var method = HttpMethod.Post;

            var data = requestData == null ? null : requestData is string ? requestData.ToString() : JsonConvert.SerializeObject(requestData, (new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));

            using (var request = new HttpRequestMessage(method, url))
            {
                if (data != null)
                {
                    request.Content = new StringContent(data, Encoding.UTF8, "application/json");
                }

                if (!request.Headers.Contains("Authorization") && !string.IsNullOrWhiteSpace(this.AuthToken))
                {
                    request.Headers.TryAddWithoutValidation("Authorization",
                        string.Format("Bearer {0}", this.AuthToken));
                }

                request.Headers.TryAddWithoutValidation("version", DependencyService.Get<IManagerAppVersion>().AppVersionName());
                request.Headers.TryAddWithoutValidation("build", DependencyService.Get<IManagerAppVersion>().GetBuildNumber());
                request.Headers.TryAddWithoutValidation("plataform",
                    Device.RuntimePlatform == Device.Android ? "android" : "ios");

                var idUser = AppMobileSettings.UserId;

                if (!string.IsNullOrEmpty(idUser))
                {
                    request.Headers.TryAddWithoutValidation("iduser", idUser);
                }

                if (headers != null)
                {
                    foreach (var pair in headers)
                    {
                        request.Headers.Add(pair.Key, pair.Value);
                    }
                }

                var result = await this.GetResponseAsync(request);

                return result;

            }
        }

        /// <summary>
        /// Creates a record. It turns obj into a JObject, takes the path type from its data.type,
        /// POSTs it, and deserializes the reply into T. A string obj is parsed as JSON, and text
        /// that is not JSON throws before any request is made.
        /// </summary>
        public async Task<(bool, T, ErrorResponse)> InsertWithResponse<T>(object obj = null,
            IDictionary<string, string> options = null)
        {

            // A null obj is replaced by an empty string, which then goes through the string branch
            // below.
            if (obj == null) { obj = string.Empty; }

            if (options == null) { options = new Dictionary<string, string>(); }

            JObject jsonObj = null;

            if (obj is string)
            {
                jsonObj = JsonConvert.DeserializeObject<JObject>((string)obj, (new JsonApiSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
            }
            else
            {
                // A non-string obj is serialized with the JSON:API settings and parsed back.
                // jsonObj then holds the document form, such as a top-level 'data' object, which
                // is both inspected for the type and sent as the body.
                var json = JsonConvert.SerializeObject(obj, (new JsonApiSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
                jsonObj = JsonConvert.DeserializeObject<JObject>(json, (new JsonApiSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
            }

            var IdType = "";

            if (jsonObj != null)
            {
                // Example: {"data":{"type":"orders__items"}} gives '/v3/orders/items'. A missing
                // data.type falls back to Type, through the catch or the blank check below, and an
                // empty Type leaves '/v3/'.
                if (jsonObj.ContainsKey("data"))
                {
                    try
                    {
                        IdType = jsonObj.SelectToken("data.type").Value<string>();
                    }
                    catch (Exception)
                    {
                        IdType = this.Type;
                    }
                }
            }

            if (string.IsNullOrWhiteSpace(IdType))
            {
                IdType = this.Type;
            }

            if (string.IsNullOrWhiteSpace(IdType)) { IdType = string.Empty; }

            IdType = IdType.Replace("__", "/");

            var url = (options.ContainsKey("url") ? options["url"].ToString() : string.Format("/v3/{0}", IdType));

            var uri = new Uri(string.Format(this.BaseUrl + url));
            

            // Only the presence of a 'useNewApi' key matters, so a value of 'false' still selects
            // JSON:API parsing.
            var useNewApi = (options.ContainsKey("useNewApi") ? 1 : 0) == 1;

            // The options are also passed as request headers, so 'url' and 'useNewApi' entries
            // travel with the POST.
            var _response = await this.Insermnbnt(uri, options, jsonObj);

            try
            {
                if (_response.IsSuccessStatusCode)
                {
                    if (_response.Content != null)
                    {
                        var json = (await _response.Content.ReadAsStringAsync());

                        if (!string.IsNullOrEmpty(json))
                        {

                            try
                            {
                                // The first parse attempt follows useNewApi. If it fails, the
                                // reply is parsed again with plain Json.NET, and if that fails
                                // too, the call still reports success with a default value.
                                if (useNewApi)
                                {
                                    return (true,
                                    JsonConvert.DeserializeObject<T>(json, new JsonApiSerializerSettings()),
                                    null);
                                }
                                else
                                {
                                    return (true,
                                    JsonConvert.DeserializeObject<T>(json, (new JsonSerializerSettings
                                    {
                                        NullValueHandling = NullValueHandling.Ignore
                                    })), null);
                                }
                            }
                            catch
                            {

                                try
                                {
                                    return (true,
                                    JsonConvert.DeserializeObject<T>(json, (new JsonSerializerSettings
                                    {
                                        NullValueHandling = NullValueHandling.Ignore
                                    })), null);
                                }
                                catch
                                {
                                    return (true, default(T), null);
                                }
                            }
                        }
                        return (true, default(T), null);
                    }
                }
                else
                {
                    // A non-2xx reply with a body is parsed as ErrorResponse. The outer catch
                    // turns a parse failure into (false, default, null).
                    if (_response.Content != null)
                    {
                        var respError = await _response.Content.ReadAsStringAsync();
                        var errorResponse = JsonConvert.DeserializeObject<ErrorResponse>(respError);
                        return (false, default(T), errorResponse);
                    }
                }
            }
            catch (Exception x)
            {
                Console.WriteLine(x.ToString());
            }
            return (false, default(T), null);
        }

        /// <summary>
        /// Same as InsertWithResponse, except that a 400 Bad Request counts as success: its body is
        /// deserialized into T and the first item is true. A validation reply therefore reaches the
        /// caller as T rather than as an ErrorResponse.
        /// </summary>
        public async Task<(bool, T, ErrorResponse)> InsertWithResponse400<T>(object obj = null,
           IDictionary<string, string> options = null)
        {

            if (obj == null) { obj = string.Empty; }

            if (options == null) { options = new Dictionary<string, string>(); }

            JObject jsonObj = null;

            if (obj is string)
            {
                jsonObj = JsonConvert.DeserializeObject<JObject>((string)obj, (new JsonApiSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
            }
            else
            {
                var json = JsonConvert.SerializeObject(obj, (new JsonApiSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
                jsonObj = JsonConvert.DeserializeObject<JObject>(json, (new JsonApiSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
            }

            var IdType = "";

            if (jsonObj != null)
            {
                if (jsonObj.ContainsKey("data"))
                {
                    try
                    {
                        IdType = jsonObj.SelectToken("data.type").Value<string>();
                    }
                    catch (Exception)
                    {
                        IdType = this.Type;
                    }
                }
            }

            if (string.IsNullOrWhiteSpace(IdType))
            {
                IdType = this.Type;
            }

            if (string.IsNullOrWhiteSpace(IdType)) { IdType = string.Empty; }

            IdType = IdType.Replace("__", "/");

            var url = (options.ContainsKey("url") ? options["url"].ToString() : string.Format("/v3/{0}", IdType));

            var uri = new Uri(string.Format(this.BaseUrl + url));

            var useNewApi = (options.ContainsKey("useNewApi") ? 1 : 0) == 1;

            var _response = await this.Insermnbnt(uri, options, jsonObj);

            try
            {
                // Example: 201 and 400 replies both take this branch, while a 409 or 500 goes to
                // the ErrorResponse branch below.
                if (_response.IsSuccessStatusCode || _response.StatusCode == System.Net.HttpStatusCode.BadRequest)
                {
                    if (_response.Content != null)
                    {
                        var json = (await _response.Content.ReadAsStringAsync());

                        if (!string.IsNullOrEmpty(json))
                        {

                            try
                            {
                                if (useNewApi)
                                {
                                    return (true,
                                    JsonConvert.DeserializeObject<T>(json, new JsonApiSerializerSettings()),
                                    null);
                                }
                                else
                                {
                                    return (true,
                                    JsonConvert.DeserializeObject<T>(json, (new JsonSerializerSettings
                                    {
                                        NullValueHandling = NullValueHandling.Ignore
                                    })), null);
                                }
                            }
                            catch (Exception)
                            {

                                try
                                {
                                    return (true,
                                    JsonConvert.DeserializeObject<T>(json, (new JsonSerializerSettings
                                    {
                                        NullValueHandling = NullValueHandling.Ignore
                                    })), null);
                                }
                                catch (Exception)
                                {
                                    return (true, default(T), null);
                                }
                            }
                        }
                        return (true, default(T), null);
                    }
                }
                else
                {
                    if (_response.Content != null)
                    {
                        var respError = await _response.Content.ReadAsStringAsync();
                        var errorResponse = JsonConvert.DeserializeObject<ErrorResponse>(respError);
                        return (false, default(T), errorResponse);
                    }
                }
            }
            catch (Exception x)
            {
                Console.WriteLine(x.ToString());
            }
            return (false, default(T), null);
        }

        /// <summary>
        /// POST like InsertWithResponse, with the cases split. A 400 body is deserialized straight
        /// into T. A 2xx body with useNewApi is first read as a UserModel and wrapped in an
        /// ErrorResponse envelope before being read into T. Both report true; other failures give
        /// false and an ErrorResponse.
        /// </summary>
        public async Task<(bool, T, ErrorResponse)> InsertWithResponseType<T>(object obj = null,
           IDictionary<string, string> options = null)
        {

            if (obj == null) { obj = string.Empty; }

            if (options == null) { options = new Dictionary<string, string>(); }

            JObject jsonObj = null;

            if (obj is string)
            {
                jsonObj = JsonConvert.DeserializeObject<JObject>((string)obj, (new JsonApiSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
            }
            else
            {
                var json = JsonConvert.SerializeObject(obj, (new JsonApiSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
                jsonObj = JsonConvert.DeserializeObject<JObject>(json, (new JsonApiSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
            }

            var IdType = "";

            if (jsonObj != null)
            {
                if (jsonObj.ContainsKey("data"))
                {
                    try
                    {
                        IdType = jsonObj.SelectToken("data.type").Value<string>();
                    }
                    catch (Exception)
                    {
                        IdType = this.Type;
                    }
                }
            }

            if (string.IsNullOrWhiteSpace(IdType))
            {
                IdType = this.Type;
            }

            if (string.IsNullOrWhiteSpace(IdType)) { IdType = string.Empty; }

            IdType = IdType.Replace("__", "/");

            var url = (options.ContainsKey("url") ? options["url"].ToString() : string.Format("/v3/{0}", IdType));

            var uri = new Uri(string.Format(this.BaseUrl + url));

            var useNewApi = (options.ContainsKey("useNewApi") ? 1 : 0) == 1;

            var _response = await this.Insermnbnt(uri, options, jsonObj);

            try
            {
                // The 400 case is checked first and read into T like a success, without the
                // UserModel wrapping that a 2xx reply gets below.
                if (_response.StatusCode == System.Net.HttpStatusCode.BadRequest)
                {
                    if (_response.Content != null)
                    {
                        var json = (await _response.Content.ReadAsStringAsync());

                        if (!string.IsNullOrEmpty(json))
                        {

                            try
                            {
                                if (useNewApi)
                                {
                                    return (true,
                                    JsonConvert.DeserializeObject<T>(json, new JsonApiSerializerSettings()),
                                    null);
                                }
                                else
                                {
                                    return (true,
                                    JsonConvert.DeserializeObject<T>(json, (new JsonSerializerSettings
                                    {
                                        NullValueHandling = NullValueHandling.Ignore
                                    })), null);
                                }
                            }
                            catch (Exception)
                            {

                                try
                                {
                                    return (true,
                                    JsonConvert.DeserializeObject<T>(json, (new JsonSerializerSettings
                                    {
                                        NullValueHandling = NullValueHandling.Ignore
                                    })), null);
                                }
                                catch (Exception)
                                {
                                    return (true, default(T), null);
                                }
                            }
                        }
                        return (true, default(T), null);
                    }
                }
                else if (_response.IsSuccessStatusCode)
                {
                    if (_response.Content != null)
                    {
                        var json = (await _response.Content.ReadAsStringAsync());

                        if (!string.IsNullOrEmpty(json))
                        {

                            try
                            {
                                if (useNewApi)
                                {
                                    // The success envelope has Status '200', no Errors, and Data
                                    // holding a UserResponse whose Response is the parsed
                                    // UserModel. It is serialized and read back as T, so T must be
                                    // a type that can read this envelope.
                                    var objError = new ErrorResponse();
                                    objError.Errors = null;
                                    objError.Status = "200";
                                    var objUserResponse = new UserResponse();
                                    objUserResponse.Response = JsonConvert.DeserializeObject<Dortevel.Model.UserModel>(json, new JsonApiSerializerSettings());
                                    objError.Data = objUserResponse;
                                    var responseJson = JsonConvert.SerializeObject(objError);

                                    return (true,
                                    JsonConvert.DeserializeObject<T>(responseJson, new JsonApiSerializerSettings()),
                                    null);
                                }
                                else
                                {
                                    return (true,
                                    JsonConvert.DeserializeObject<T>(json, (new JsonSerializerSettings
                                    {
                                        NullValueHandling = NullValueHandling.Ignore
                                    })), null);
                                }
                            }
                            catch (Exception)
                            {

                                try
                                {
                                    return (true,
                                    JsonConvert.DeserializeObject<T>(json, (new JsonSerializerSettings
                                    {
                                        NullValueHandling = NullValueHandling.Ignore
                                    })), null);
                                }
                                catch (Exception)
                                {
                                    return (true, default(T), null);
                                }
                            }
                        }
                        return (true, default(T), null);
                    }
                }
                else
                {
                    if (_response.Content != null)
                    {
                        var respError = await _response.Content.ReadAsStringAsync();
                        var errorResponse = JsonConvert.DeserializeObject<ErrorResponse>(respError);
                        return (false, default(T), errorResponse);
                    }
                }
            }
            catch (Exception x)
            {
                Console.WriteLine(x.ToString());
            }
            return (false, default(T), null);
        }

        /// <summary>
        /// Sends obj as the JSON body of a request built by Get, which becomes a POST whenever
        /// jsonObj is not null. A 2xx reply is read with plain Json.NET into T.
        /// </summary>
        public async Task<(bool, T, ErrorResponse)> GetWithResponse<T>(object obj,
            IDictionary<string, string> options = null)
        {
            if (obj == null) { options = new Dictionary<string, string>(); }

            if (options == null) { options = new Dictionary<string, string>(); }

            JObject jsonObj = null;

            if (obj is string)
            {
                jsonObj = JsonConvert.DeserializeObject<JObject>((string)obj, (new JsonApiSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
            }
            else
            {
                var json = JsonConvert.SerializeObject(obj, (new JsonApiSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
                jsonObj = JsonConvert.DeserializeObject<JObject>(json, (new JsonApiSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
            }

            var IdType = "";

            if (jsonObj != null)
            {
                if (jsonObj.ContainsKey("data"))
                {
                    try
                    {
                        IdType = jsonObj.SelectToken("data.type").Value<string>();
                    }
                    catch (Exception)
                    {
                        IdType = this.Type;
                    }
                }
            }

            if (string.IsNullOrWhiteSpace(IdType))
            {
                IdType = this.Type;
            }

            if (string.IsNullOrWhiteSpace(IdType)) { IdType = string.Empty; }

            IdType = IdType.Replace("__", "/");

            var url = (options.ContainsKey("url") ? options["url"].ToString() : string.Format("/v3/{0}", IdType));

            var uri = new Uri(string.Format(this.BaseUrl + url));

            // Example: obj {"data":{"type":"search"}} with no 'url' option sends that JSON to
            // '/v3/search'.
            var _response = await this.Get(uri, options, jsonObj);


            if (_response.IsSuccessStatusCode)
            {
                if (_response.Content != null)
                {
                    var json = (await _response.Content.ReadAsStringAsync());
                    // A 2xx body that fails to parse is written to the console and reported as
                    // (true, default, null).
                    try
                    {
                        if (!string.IsNullOrEmpty(json))
                        {
                            return (true,
                                JsonConvert.DeserializeObject<T>(json, new JsonSerializerSettings
                                {
                                    NullValueHandling = NullValueHandling.Ignore
                                }),
                                null);
                        }
                        return (true, default(T), null);
                    }
                    catch (Exception x)
                    {
                        Console.WriteLine(x);
                        return (true, default(T), null);
                    }
                }
            }
            else
            {
                if (_response.Content != null)
                {
                    var respError = await _response.Content.ReadAsStringAsync();

                    // An error body that is not valid ErrorResponse JSON is ignored here, and the
                    // call ends with (false, default, null).
                    try
                    {
                        var errorResponse = JsonConvert.DeserializeObject<ErrorResponse>(respError);
                        return (false, default(T), errorResponse);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            return (false, default(T), null);
        }

        /// <summary>
        /// Replaces a record with a PUT to '/v3/{type}/{id}'. obj is required. Its top-level 'id'
        /// and 'type' fields choose the path, with Type filling in a missing type.
        /// </summary>
        public async Task<(bool, T, ErrorResponse)> UpdateWithResponse<T>(object obj,
            IDictionary<string, string> options = null)
        {
            if (obj == null) { throw new ArgumentNullException("obj", "Parameter obj is required"); }

            if (options == null) { options = new Dictionary<string, string>(); }

            JObject jsonObj = null;

            var isIdSTR = false;

            if (obj is string)
            {
				var str = (string)obj;

                // isIdSTR notes whether the text mentions an id key in single or double quotes. It
                // only gates the text scan further down.
                isIdSTR = str.Contains("'id'") || str.Contains("\"id\"");
                jsonObj = JsonConvert.DeserializeObject<JObject>((string)obj, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            }
            else
            {
                var json = JsonConvert.SerializeObject(obj, new JsonApiSerializerSettings());
				var str = json;

                isIdSTR = str.Contains("'id'") || str.Contains("\"id\"");
                jsonObj = JsonConvert.DeserializeObject<JObject>(json, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            }

            // The id comes from a top-level 'id' that converts to int. A value such as 'abc'
            // leaves it null, and the PUT then goes to '/v3/{type}/' with no id.
            var id = (int?)null;

            if (jsonObj.ContainsKey("id"))
            {
                try
                {
                    id = (int?)jsonObj.GetValue("id").Value<int>();
                }
                catch (Exception)
                {
                    id = null;
                }
            }
            else if (jsonObj.ContainsKey("'id'"))
            {
                try
                {
                    id = (int?)jsonObj.GetValue("'id'").Value<int>();
                }
                catch (Exception)
                {
                    id = null;
                }
            }
            else if (jsonObj.ContainsKey("\"id\""))
            {
                try
                {
                    id = (int?)jsonObj.GetValue("\"id\"").Value<int>();
                }
                catch (Exception)
                {
                    id = null;
                }
            }

            // Fallback scan for string input: it cuts out the text between "id':'" and the first
            // comma. Traced on "{'id':'42','type':'u'}": the marker is at index 2 and the first
            // comma at 10, so Substring(2+5, 10-2-6) = Substring(7, 2) = '42'. A non-string obj
            // fails the cast, and the catch leaves id null.
            if (isIdSTR && id == null)
            {
                try
                {
                    JsonConvert.SerializeObject(obj, new JsonApiSerializerSettings());
                    var _serialiceObj = (string)obj;

                    var str = _serialiceObj.Substring(
                        _serialiceObj.IndexOf("id':'") + 5, _serialiceObj.IndexOf(",") - _serialiceObj.IndexOf("id':'") - 6);

                    var tmpId = 0;

                    if (int.TryParse(
                        str, out tmpId))
                    {
                        id = tmpId;
                    }
                }
                catch (Exception)
                {
                    id = null;
                }
            }

            string idType = null;

            // A top-level 'type' wins over Type, and '__' becomes '/'. Example:
            // {"id":7,"type":"users"} gives '/v3/users/7'.
            if (jsonObj.ContainsKey("type"))
            {
                try
                {
                    idType = jsonObj.GetValue("type").Value<string>();
                }
                catch (Exception)
                {
                    idType = null;
                }
            }

            if (string.IsNullOrWhiteSpace(idType))
            {
                idType = this.Type;
            }

            if (string.IsNullOrEmpty(idType)) { idType = string.Empty; }

            idType = idType.Replace("__", "/");
            // Without an id the path ends in a slash, for example '/v3/users/'.
            var url = (options.ContainsKey("url") ? options["url"].ToString() : string.Format("/v3/{0}/{1}", idType, id.HasValue ? id.ToString() : string.Empty));

            var uri = new Uri(string.Format(this.BaseUrl + url));

            // The options are sent as headers through Update, whose Headers.Add throws on any
            // entry it rejects.
            var _response = await this.Update(uri, options, jsonObj);

            // A 2xx reply whose body fails to parse still reports true with a default value. A
            // failing reply is parsed as ErrorResponse without a try block.
            if (_response.IsSuccessStatusCode)
            {
                if (_response.Content != null)
                {
                    var resp = await _response.Content.ReadAsStringAsync();

                    if (!string.IsNullOrWhiteSpace(resp))
                    {
                        try
                        {
                            return (true, JsonConvert.DeserializeObject<T>(resp, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }), null);
                        }
                        catch (Exception x)
                        {
                            return (true, default(T), null);
                        }
                    }
                    return (true, default(T), null);
                }
            }
            else
            {
                if (_response.Content != null)
                {
                    var respError = await _response.Content.ReadAsStringAsync();
                    var errorResponse = JsonConvert.DeserializeObject<ErrorResponse>(respError);
                    return (false, default(T), errorResponse);
                }
            }

            return (false, default(T), null);
        }

        /// <summary>
        /// PATCH counterpart of UpdateWithResponse. The id, type and path are derived the same way,
        /// and the request is sent through UpdatePatch.
        /// </summary>
        public async Task<(bool, T, ErrorResponse)> UpdateUsingPatchWithResponse<T>(object obj,
           IDictionary<string, string> options = null)
        {
            if (obj == null) { throw new ArgumentNullException("obj", "Parameter obj is required"); }

            if (options == null) { options = new Dictionary<string, string>(); }

            JObject jsonObj = null;

            var isIdSTR = false;

            if (obj is string)
            {
                var str = (string)obj;

                isIdSTR = str.Contains("'id'") || str.Contains("\"id\"");
                jsonObj = JsonConvert.DeserializeObject<JObject>((string)obj, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            }
            else
            {
                var json = JsonConvert.SerializeObject(obj, new JsonApiSerializerSettings());
                var str = json;

                isIdSTR = str.Contains("'id'") || str.Contains("\"id\"");
                jsonObj = JsonConvert.DeserializeObject<JObject>(json, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            }

            var id = (int?)null;

            if (jsonObj.ContainsKey("id"))
            {
                try
                {
                    id = (int?)jsonObj.GetValue("id").Value<int>();
                }
                catch (Exception)
                {
                    id = null;
                }
            }
            else if (jsonObj.ContainsKey("'id'"))
            {
                try
                {
                    id = (int?)jsonObj.GetValue("'id'").Value<int>();
                }
                catch (Exception)
                {
                    id = null;
                }
            }
            else if (jsonObj.ContainsKey("\"id\""))
            {
                try
                {
                    id = (int?)jsonObj.GetValue("\"id\"").Value<int>();
                }
                catch (Exception)
                {
                    id = null;
                }
            }

            // Same string-scan fallback as in UpdateWithResponse; only a string obj survives the
            // cast.
            if (isIdSTR && id == null)
            {
                try
                {
                    JsonConvert.SerializeObject(obj, new JsonApiSerializerSettings());
                    var _serialiceObj = (string)obj;

                    var str = _serialiceObj.Substring(
                        _serialiceObj.IndexOf("id':'") + 5, _serialiceObj.IndexOf(",") - _serialiceObj.IndexOf("id':'") - 6);

                    var tmpId = 0;

                    if (int.TryParse(
                        str, out tmpId))
                    {
                        id = tmpId;
                    }
                }
                catch (Exception)
                {
                    id = null;
                }
            }

            string idType = null;

            if (jsonObj.ContainsKey("type"))
            {
                try
                {
                    idType = jsonObj.GetValue("type").Value<string>();
                }
                catch (Exception)
                {
                    idType = null;
                }
            }

            if (string.IsNullOrWhiteSpace(idType))
            {
                idType = this.Type;
            }

            if (string.IsNullOrEmpty(idType)) { idType = string.Empty; }

            idType = idType.Replace("__", "/");
            // Example: the string obj "{'id':12,'type':'users__profile'}" is patched at
            // '/v3/users/profile/12'.
            var url = (options.ContainsKey("url") ? options["url"].ToString() : string.Format("/v3/{0}/{1}", idType, id.HasValue ? id.ToString() : string.Empty));

            var uri = new Uri(string.Format(this.BaseUrl + url));

            var _response = await this.UpdatePatch(uri, options, jsonObj);

            if (_response.IsSuccessStatusCode)
            {
                if (_response.Content != null)
                {
                    var resp = await _response.Content.ReadAsStringAsync();

                    if (!string.IsNullOrWhiteSpace(resp))
                    {
                        try
                        {
                            return (true, JsonConvert.DeserializeObject<T>(resp, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }), null);
                        }
                        catch (Exception x)
                        {
                            return (true, default(T), null);
                        }
                    }
                    return (true, default(T), null);
                }
            }
            else
            {
                if (_response.Content != null)
                {
                    var respError = await _response.Content.ReadAsStringAsync();
                    var errorResponse = JsonConvert.DeserializeObject<ErrorResponse>(respError);
                    return (false, default(T), errorResponse);
                }
            }

            return (false, default(T), null);
        }

        /// <summary>
        /// Membership lookup. It sends obj as a JSON body through Get, which becomes a POST when a
        /// body exists, using plain Json.NET with no JSON:API handling, and returns (success, T,
        /// TError). A failing reply gets a TError built from the status and raw body text rather
        /// than read from the server's JSON.
        /// </summary>
        public async Task<(bool, T, TError)> GetMembershipWithResponse<T, TError>(object obj,
           IDictionary<string, string> options = null)
        {
            if (obj == null) { options = new Dictionary<string, string>(); }

            if (options == null) { options = new Dictionary<string, string>(); }

            JObject jsonObj = null;

            if (obj is string)
            {
                // Membership payloads use plain Json.NET settings, so the body is sent in the
                // object's own shape without a JSON:API document wrapper.
                jsonObj = JsonConvert.DeserializeObject<JObject>((string)obj, (new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
            }
            else
            {
                var json = JsonConvert.SerializeObject(obj, (new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
                jsonObj = JsonConvert.DeserializeObject<JObject>(json, (new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
            }

            var IdType = "";

            if (jsonObj != null)
            {
                if (jsonObj.ContainsKey("data"))
                {
                    try
                    {
                        IdType = jsonObj.SelectToken("data.type").Value<string>();
                    }
                    catch (Exception)
                    {
                        IdType = this.Type;
                    }
                }
            }

            if (string.IsNullOrWhiteSpace(IdType))
            {
                IdType = this.Type;
            }

            if (string.IsNullOrWhiteSpace(IdType)) { IdType = string.Empty; }

            IdType = IdType.Replace("__", "/");

            // Example: with no 'data' in the body and Type 'memberships', the request goes to
            // '/v3/memberships'.
            var url = (options.ContainsKey("url") ? options["url"].ToString() : string.Format("/v3/{0}", IdType));

            var uri = new Uri(string.Format(this.BaseUrl + url));

            var _response = await this.Get(uri, options, jsonObj);

            if (_response.IsSuccessStatusCode)
            {
                if (_response.Content != null)
                {
                    var json = (await _response.Content.ReadAsStringAsync());
                    try
                    {
                        if (!string.IsNullOrEmpty(json))
                        {
                            return (true,
                            JsonConvert.DeserializeObject<T>(json, new JsonSerializerSettings
                            {
                                NullValueHandling = NullValueHandling.Ignore
                            }),
                            default(TError));
                        }
                        return (true, default(T), default(TError));
                    }
                    catch (Exception x)
                    {
                        Console.WriteLine(x);
                        return (true, default(T), default(TError));
                    }
                }
            }
            else
            {
                if (_response.Content != null)
                {
                    var respError = await _response.Content.ReadAsStringAsync();

                    try
                    {
                        // The error object is built from text. Example: a 404 with body 'Not
                        // found' becomes {'status':404,'message':'Not found'} and is read into
                        // TError. A body holding a single quote breaks that text; the catch logs
                        // it and the call returns (false, default, default).
                        var errorResponse = JsonConvert.DeserializeObject<TError>(
                            "{'status':" + (int)_response.StatusCode + 
                            ",'message':'" + respError + "'}",
                            new JsonSerializerSettings
                            {
                                NullValueHandling = NullValueHandling.Ignore
                            });

                        // When TError is or derives from ErrorMembershipResponse, the HTTP status
                        // is also stored in StatusCode. For any other TError the as-cast gives
                        // null and nothing is set.
                        var errorResponseCasted = errorResponse as ErrorMembershipResponse;

                        if (errorResponseCasted != null) {
                            errorResponseCasted.StatusCode = _response.StatusCode;
                        }

                        return (false, default(T), errorResponse);
                    }
                    catch (Exception x)
                    {
                        Console.WriteLine(x.StackTrace);
                    }
                }

            }

            return (false, default(T), default(TError));
        }

        /// <summary>
        /// Membership create. It sends a plain Json.NET body as a POST through Insermnbnt. 2xx and
        /// 400 replies are both reported as true, with T parsed from the body. Other failures get
        /// the same text-built TError as GetMembershipWithResponse.
        /// </summary>
        public async Task<(bool, T, TError)> InsertWithResponseMembership<T, TError>(object obj = null,
           IDictionary<string, string> options = null)
        {
            if (obj == null) { obj = string.Empty; }

            if (options == null) { options = new Dictionary<string, string>(); }

            JObject jsonObj = null;

            if (obj is string)
            {
                jsonObj = JsonConvert.DeserializeObject<JObject>((string)obj, (new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
            }
            else
            {
                var json = JsonConvert.SerializeObject(obj, (new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
                jsonObj = JsonConvert.DeserializeObject<JObject>(json, (new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
            }

            var IdType = "";

            if (jsonObj != null)
            {
                if (jsonObj.ContainsKey("data"))
                {
                    try
                    {
                        IdType = jsonObj.SelectToken("data.type").Value<string>();
                    }
                    catch (Exception)
                    {
                        IdType = this.Type;
                    }
                }
            }

            if (string.IsNullOrWhiteSpace(IdType))
            {
                IdType = this.Type;
            }

            if (string.IsNullOrWhiteSpace(IdType)) { IdType = string.Empty; }

            IdType = IdType.Replace("__", "/");

            var url = (options.ContainsKey("url") ? options["url"].ToString() : string.Format("/v3/{0}", IdType));

            var uri = new Uri(string.Format(this.BaseUrl + url));

            // As in InsertWithResponse, the mere presence of 'useNewApi' selects JSON:API parsing
            // of the reply.
            var useNewApi = (options.ContainsKey("useNewApi") ? 1 : 0) == 1;

            var _response = await this.Insermnbnt(uri, options, jsonObj);

            try
            {
                if (_response.IsSuccessStatusCode || _response.StatusCode == System.Net.HttpStatusCode.BadRequest)
                {
                    if (_response.Content != null)
                    {
                        var json = (await _response.Content.ReadAsStringAsync());

                        if (!string.IsNullOrEmpty(json))
                        {

                            try
                            {
                                if (useNewApi)
                                {
                                    return (true,
                                    JsonConvert.DeserializeObject<T>(json, new JsonApiSerializerSettings()),
                                    default(TError));
                                }
                                else
                                {
                                    return (true,
                                    JsonConvert.DeserializeObject<T>(json, (new JsonSerializerSettings
                                    {
                                        NullValueHandling = NullValueHandling.Ignore
                                    })), default(TError));
                                }
                            }
                            catch { 
                              
                                try
                                {
                                    return (true, 
                                    JsonConvert.DeserializeObject<T>(json, (new JsonSerializerSettings
                                    {
                                        NullValueHandling = NullValueHandling.Ignore
                                    })), default(TError));
                                }
                                catch
                                {
                                    return (true, default(T), default(TError));
                                }
                            }
                        }
                        return (true, default(T), default(TError));
                    }
                }
                else
                {
                    // Reading and parsing the error sit inside their own try here. A bad error
                    // text therefore ends in (false, default, default) after a console line,
                    // rather than reaching the outer catch.
                    if (_response.Content != null)
                    {
                        try
                        {
                            var respError = await _response.Content.ReadAsStringAsync();

                            var errorResponse = JsonConvert.DeserializeObject<TError>(
                            "{'status':" + (int)_response.StatusCode +
                            ",'message':'" + respError + "'}",
                            new JsonSerializerSettings
                            {
                                NullValueHandling = NullValueHandling.Ignore
                            });

                            var errorResponseCasted = errorResponse as ErrorMembershipResponse;

                            if (errorResponseCasted != null)
                            {
                                errorResponseCasted.StatusCode = _response.StatusCode;
                            }

                            return (false, default(T), errorResponse);
                        }
                        catch (Exception x)
                        {
                            Console.WriteLine(x.ToString());
                        }
                    }
                }
            }
            catch (Exception x)
            {
                Console.WriteLine(x.ToString());
            }
            return (false, default(T), default(TError));
        }

        /// <summary>
        /// PATCH version of InsertWithResponseMembership. The path is '/v3/{type}' with no id
        /// segment appended, unlike UpdateUsingPatchWithResponse, and an options 'url' replaces the
        /// path as a whole.
        /// </summary>
        public async Task<(bool, T, TError)> UpdatePathWithResponseMembership<T, TError>(object obj = null,
         IDictionary<string, string> options = null)
        {
            if (obj == null) { obj = string.Empty; }

            if (options == null) { options = new Dictionary<string, string>(); }

            JObject jsonObj = null;

            if (obj is string)
            {
                jsonObj = JsonConvert.DeserializeObject<JObject>((string)obj, (new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
            }
            else
            {
                var json = JsonConvert.SerializeObject(obj, (new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
                jsonObj = JsonConvert.DeserializeObject<JObject>(json, (new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
            }

            var IdType = "";

            if (jsonObj != null)
            {
                if (jsonObj.ContainsKey("data"))
                {
                    try
                    {
                        IdType = jsonObj.SelectToken("data.type").Value<string>();
                    }
                    catch (Exception)
                    {
                        IdType = this.Type;
                    }
                }
            }

            if (string.IsNullOrWhiteSpace(IdType))
            {
                IdType = this.Type;
            }

            if (string.IsNullOrWhiteSpace(IdType)) { IdType = string.Empty; }

            IdType = IdType.Replace("__", "/");

            var url = (options.ContainsKey("url") ? options["url"].ToString() : string.Format("/v3/{0}", IdType));

            var uri = new Uri(string.Format(this.BaseUrl + url));

            var useNewApi = (options.ContainsKey("useNewApi") ? 1 : 0) == 1;

            var _response = await this.UpdatePatch(uri, options, jsonObj);

            try
            {
                // A 400 reply is treated like success here, as in the insert variant.
                if (_response.IsSuccessStatusCode || _response.StatusCode == System.Net.HttpStatusCode.BadRequest)
                {
                    if (_response.Content != null)
                    {
                        var json = (await _response.Content.ReadAsStringAsync());

                        if (!string.IsNullOrEmpty(json))
                        {

                            try
                            {
                                if (useNewApi)
                                {
                                    return (true,
                                    JsonConvert.DeserializeObject<T>(json, new JsonApiSerializerSettings()),
                                    default(TError));
                                }
                                else
                                {
                                    return (true,
                                    JsonConvert.DeserializeObject<T>(json, (new JsonSerializerSettings
                                    {
                                        NullValueHandling = NullValueHandling.Ignore
                                    })), default(TError));
                                }
                            }
                            catch
                            {

                                try
                                {
                                    return (true,
                                    JsonConvert.DeserializeObject<T>(json, (new JsonSerializerSettings
                                    {
                                        NullValueHandling = NullValueHandling.Ignore
                                    })), default(TError));
                                }
                                catch
                                {
                                    return (true, default(T), default(TError));
                                }
                            }
                        }
                        return (true, default(T), default(TError));
                    }
                }
                else
                {
                    if (_response.Content != null)
                    {
                        try
                        {
                            var respError = await _response.Content.ReadAsStringAsync();

                            var errorResponse = JsonConvert.DeserializeObject<TError>(
                            "{'status':" + (int)_response.StatusCode +
                            ",'message':'" + respError + "'}",
                            new JsonSerializerSettings
                            {
                                NullValueHandling = NullValueHandling.Ignore
                            });

                            var errorResponseCasted = errorResponse as ErrorMembershipResponse;

                            if (errorResponseCasted != null)
                            {
                                errorResponseCasted.StatusCode = _response.StatusCode;
                            }

                            return (false, default(T), errorResponse);
                        }
                        catch (Exception x)
                        {
                            Console.WriteLine(x.ToString());
                        }
                    }
                }
            }
            catch (Exception x)
            {
                Console.WriteLine(x.ToString());
            }
            return (false, default(T), default(TError));
        }

        /// <summary>
        /// Lists a parent's child records from '/v3/{parentType}/{parentId}/{childType}/{childId}'
        /// and reads a 2xx body as a plain JSON array of T. parent, child and options are required,
        /// parent must hold 'id' and child must hold 'type'. Each missing item throws
        /// ArgumentNullException before any request is made.
        /// </summary>
        public async Task<IEnumerable<T>> GetChildren<T>(IDictionary<string, object> parent,
            IDictionary<string, object> child, IDictionary<string, string> options)
        {
            if (parent == null) { throw new ArgumentNullException("parent", "Parameter parent is required"); }

            if (child == null) { throw new ArgumentNullException("child", "Parameter child is required"); }

            if (options == null) { throw new ArgumentNullException("options", "Parameter options is required"); }

            var action = "getChildren";
            // this.options must contain 'title'; a missing entry throws KeyNotFoundException here.
            string trackEvent = string.Format("${0}.{1}", this.options["title"], action);

            if (!parent.ContainsKey("id")) { throw new ArgumentNullException("id", "Parameter id from parent is required"); }

            if (!child.ContainsKey("type")) { throw new ArgumentNullException("type", "Parameter type from child is required"); }

            var key = "id";

            // The key choice mirrors GetWhitResponse but only needs a non-null parent value:
            // options['key'] first, then this.options['key'], else 'id'.
            if (options.ContainsKey("key") && options["key"] != null && options["key"] != null
                && parent.ContainsKey(options["key"]) && parent[options["key"].ToString()] != null)
            {
                key = options["key"].ToString();
            }
            else if (this.options.ContainsKey("key") && this.options["key"] != null && this.options["key"] != null
                && parent.ContainsKey(this.options["key"].ToString()) && parent[this.options["key"].ToString()] != null)
            {
                key = this.options["key"];
            }

            // Both id parts are read with the same key, so the child must also hold that key or
            // the indexer throws. A dictionary with an entry literally named 'key' gets no id
            // segment. Example: parent {id: 3, type: 'teams'} and child {id: 9, type: 'members'}
            // give '/v3/teams/3/members/9'.
            var parentId = (parent.ContainsKey("key") ? "" : "/" + parent[key].ToString());

            var childId = (child.ContainsKey("key") ? "" : "/" + child[key].ToString());

            // A parent 'type' overrides Type and uses '__' for '/'. The child type is used
            // verbatim.
            var IdType = (parent.ContainsKey("type") ? (parent["type"].ToString()) : this.Type);

            var idchild = (child.ContainsKey("type") ? (child["type"].ToString()) : "");

            var url = (options.ContainsKey("url")
                ? options["url"].ToString()
                : string.Format("/v3/{0}{1}/{2}{3}", IdType.Replace("__", "/"), parentId, idchild, childId));

            // A child 'filters' entry adds one query pair, built by ObjectToURI as in
            // GetWhitResponse.
            if (child.ContainsKey("filters"))
            {
                if (child["filters"] != null)
                    url = url + "?" + this.ObjectToURI(child, "filters");
            }

            var uri = new Uri(string.Format(this.BaseUrl + url));

            var _response = await this.Get(uri, options, null);

            // Only a 2xx reply with content is parsed into items here; any other outcome goes to
            // the final return.
            if (_response.IsSuccessStatusCode)
            {
                if (_response.Content != null)
                {
                    var json = (await _response.Content.ReadAsStringAsync());
                    return (JsonConvert.DeserializeObject<IEnumerable<T>>(json, new JsonSerializerSettings
                    {
                        NullValueHandling = NullValueHandling.Ignore
                    }));
                }
            }
            else
            {
                if (_response.Content != null)
                {
                    var respError = (await _response.Content.ReadAsStringAsync());
                }
            }

            return JsonConvert.DeserializeObject<IEnumerable<T>>(string.Empty);
        }

        /// <summary>
        /// Builds one 'name=value' query pair by following string values that are themselves keys
        /// in p. Example: p {filters: 'status', status: 'active'} goes filters, then 'status', then
        /// 'active', and returns 'status=active'. A non-string value stops the walk at once, so
        /// {filters: 5} gives 'filters=5'.
        /// </summary>
        private string ObjectToURI(IDictionary<string, object> p, string k)
        {
            var _k = k;
            var _v = p[_k];

            while (_v != null && _v is string && p.ContainsKey((string)_v))
            {
                _k = (string)_v;
                _v = p[_k];
            }

            // A null value gives 'name=', because concatenating a null string adds nothing.
            return _k + "=" + (_v != null ? _v.ToString() : null);
        }
        /// <summary>
        /// Turns an Options model into a string dictionary for the methods above, with url stored
        /// under 'url'. Entries whose Add throws are skipped: a null value fails at ToString, and a
        /// repeated key keeps the first entry. A non-blank url argument therefore wins over any
        /// 'url' entry produced from options.
        /// </summary>
        public IDictionary<string, string> FormOptions(Model.Options options = null, string url = "")
        {
            IDictionary<string, string> itemsOptions = new Dictionary<string, string>();

            if (!string.IsNullOrWhiteSpace(url))
            {
                itemsOptions.Add("url", url);
            }

            if (options != null)
            {
                // Properties are read from the runtime type of options, so a subclass's extra
                // properties are included as well.
                IDictionary<string, object> dic = options.GetType().GetRuntimeProperties().AsDictionary(options);

                if (dic.Count > 0)
                {
                    foreach (var item in dic)
                    {
                        try
                        {
                            // Each value becomes its ToString text, so a number or bool arrives as
                            // its string form when these entries are later sent as headers.
                            itemsOptions.Add(item.Key, item.Value.ToString());
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }

            return itemsOptions;
        }
    }
}
