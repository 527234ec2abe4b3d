// Shared pieces of the server stand-in's routes: host names, request bodies, JSON replies, tokens.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Dortevel.Server
{
    internal static class Routes
    {
        public const string LanbeLia = "lb";          // https://app-api.example/api
        public const string Staging = "staging";      // http(s)://app-api-staging.example/{app,api}
        public const string Memberships = "ms";       // https://memberships-api.example/api
        public const string Nps = "nps";              // https://nps-api.example/api
        public const string SampleBrand = "sb";       // https://app-api.sample-brand.example/api
        public const string Openpay = "openpay";      // https://(sandbox-)api.openpay.mx

        public static string OriginalHost(HttpRequest request)
        {
            string host = request.Headers["X-Original-Host"].FirstOrDefault();
            if (string.IsNullOrWhiteSpace(host)) host = request.Host.Host;
            host = host.Trim().ToLowerInvariant();
            int colon = host.LastIndexOf(':');
            if (colon > 0 && !host.EndsWith("]")) host = host.Substring(0, colon);
            return host;
        }

        public static string PrefixFor(string host) => host switch
        {
            "app-api.example" => LanbeLia,
            "app-api-staging.example" => Staging,
            "memberships-api.example" => Memberships,
            "nps-api.example" => Nps,
            "app-api.sample-brand.example" => SampleBrand,
            "sandbox-api.openpay.mx" => Openpay,
            "api.openpay.mx" => Openpay,
            _ => null,
        };

        public static bool IsSandbox(HttpContext ctx) => OriginalHost(ctx.Request) == "sandbox-api.openpay.mx";

        private static readonly JsonSerializerOptions JsonOut = new JsonSerializerOptions
        {
            PropertyNamingPolicy = null, // names are written exactly as given below
            DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.Never,
            Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        };

        public static IResult Json(object value, int status = 200) =>
            Results.Json(value, JsonOut, "application/json; charset=utf-8", status);

        public static IResult Text(string text, int status) =>
            Results.Text(text, "text/plain; charset=utf-8", System.Text.Encoding.UTF8, status);

        /// <summary>Error in the LanbeLia client's shape (LanbeLia.Models.ErrorResponse).</summary>
        public static IResult LbError(int status, string code, string message, bool ingresaDatos = false) =>
            Json(new Dictionary<string, object>
            {
                ["statusCode"] = code,
                ["message"] = message,
                ["error"] = code,
                ["ingresaDatos"] = ingresaDatos,
            }, status);

        /// <summary>
        /// Error for the membership backend: the client wraps the body as
        /// {'status':N,'message':'BODY'} itself, so the body is plain text without quotes.
        /// </summary>
        public static IResult MsError(int status, string message) => Text(message.Replace("'", " ").Replace("\"", " "), status);

        /// <summary>Error in the sample-brand client's shape (Dortevel.Model.ErrorResponse).</summary>
        public static IResult SbError(int status, string message) =>
            Json(new Dictionary<string, object>
            {
                ["status"] = status.ToString(),
                ["data"] = null,
                ["errors"] = new[] { message },
            }, status);

        public static async Task<Body> ReadBody(HttpRequest request)
        {
            try
            {
                using var reader = new StreamReader(request.Body);
                var text = await reader.ReadToEndAsync();
                if (string.IsNullOrWhiteSpace(text)) return new Body(null);
                var node = JsonNode.Parse(text, null, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
                return new Body(node as JsonObject);
            }
            catch (Exception)
            {
                return new Body(null) { Malformed = true };
            }
        }

        public static string Bearer(HttpRequest request)
        {
            string auth = request.Headers.Authorization.FirstOrDefault();
            if (string.IsNullOrWhiteSpace(auth)) return null;
            auth = auth.Trim();
            if (auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
                return auth.Substring(7).Trim();
            return null;
        }
    }

    /// <summary>A JSON request body; property names are matched without regard to case.</summary>
    internal sealed class Body
    {
        private readonly JsonObject _obj;
        public Body(JsonObject obj) { _obj = obj; }
        public bool Malformed { get; init; }
        public bool IsEmpty => _obj == null;

        public JsonNode Node(string name)
        {
            if (_obj == null) return null;
            foreach (var kv in _obj)
                if (string.Equals(kv.Key, name, StringComparison.OrdinalIgnoreCase)) return kv.Value;
            return null;
        }

        public bool Has(string name) => _obj != null && _obj.Any(kv => string.Equals(kv.Key, name, StringComparison.OrdinalIgnoreCase));

        /// <summary>A string, number or boolean value as text; null when absent or null.</summary>
        public string Str(string name)
        {
            var n = Node(name);
            if (n == null) return null;
            if (n is JsonValue v)
            {
                if (v.TryGetValue(out string s)) return s;
                return v.ToJsonString();
            }
            return n.ToJsonString();
        }

        public int? Int(string name)
        {
            var s = Str(name);
            return int.TryParse(s, out var i) ? i : null;
        }

        public JsonArray Array(string name) => Node(name) as JsonArray;
    }
}
