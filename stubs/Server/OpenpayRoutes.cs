// The payment provider's card tokenizer: POST /v1/{merchantId}/tokens on sandbox-api.openpay.mx
// and api.openpay.mx (ApiService.CreateTokenFromCard). Basic auth with the merchant's public key;
// the card data is checked (holder, Luhn check digit, expiry, CVV) and a token id is answered. The
// token is what the membership calls later accept as the card.
using System.Text.RegularExpressions;

namespace Dortevel.Server
{
    internal static class OpenpayRoutes
    {
        private const string P = "/" + Routes.Openpay;

        public static void Map(WebApplication app, State state)
        {
            app.MapPost(P + "/v1/{merchantId}/tokens", async (HttpContext ctx, string merchantId) =>
            {
                bool sandbox = Routes.IsSandbox(ctx);
                var merchant = state.Seed.OpenpayMerchants.FirstOrDefault(m => m.MerchantId == merchantId && m.Sandbox == sandbox);
                if (merchant == null || BasicUser(ctx.Request) != merchant.PublicKey)
                    return Error(401, 1002, "request", "The api key or merchant id are invalid");

                var b = await Routes.ReadBody(ctx.Request);
                if (b.IsEmpty) return Error(400, 1001, "request", "The request body is not a valid card");
                string number = Digits(First(b, "card_number", "cardNumber", "number"));
                string holder = First(b, "holder_name", "holderName");
                string month = First(b, "expiration_month", "expirationMonth");
                string year = First(b, "expiration_year", "expirationYear");
                string cvv = First(b, "cvv2", "cvv");

                if (string.IsNullOrWhiteSpace(holder)) return Error(400, 1001, "request", "holder_name is required");
                if (number.Length < 13 || number.Length > 19) return Error(400, 1001, "request", "card_number length is invalid");
                if (!Luhn(number)) return Error(400, 2004, "request", "The card number verification digit is invalid");
                if (!int.TryParse(month, out var mm) || mm < 1 || mm > 12 || !int.TryParse(year, out var yy) || year.Trim().Length != 2)
                    return Error(400, 1001, "request", "expiration_month and expiration_year must be MM and YY");
                var lastDay = new DateTime(2000 + yy, mm, 1).AddMonths(1).AddDays(-1);
                if (lastDay < DateTime.Today) return Error(400, 2005, "request", "The expiration date has already passed");
                var brand = Brand(number);
                if (brand == null) return Error(400, 2004, "request", "The card brand is not supported");
                if (string.IsNullOrEmpty(cvv) || !Regex.IsMatch(cvv, brand == "american_express" ? @"^\d{4}$" : @"^\d{3}$"))
                    return Error(400, 2006, "request", "The CVV2 security code is required");

                var id = "tok" + Guid.NewGuid().ToString("N").Substring(0, 17);
                var masked = number.Substring(0, 6) + new string('X', number.Length - 10) + number.Substring(number.Length - 4);
                // Type is always "credit" and the bank name is always "BANCO DEMO" here, and the
                // reply below always gives bank code "000"; the real tokenizer reports the type,
                // bank name and bank code of the card's issuer.
                var token = new CardToken
                {
                    Id = id,
                    HolderName = holder.Trim(),
                    MaskedNumber = masked,
                    Brand = brand,
                    Type = "credit",
                    BankName = "BANCO DEMO",
                    ExpirationMonth = mm.ToString("D2"),
                    ExpirationYear = yy.ToString("D2"),
                };
                lock (state) state.CardTokens[id] = token;
                return Routes.Json(new Dictionary<string, object>
                {
                    ["id"] = id,
                    ["card"] = new Dictionary<string, object>
                    {
                        ["card_number"] = masked,
                        ["holder_name"] = token.HolderName,
                        ["expiration_year"] = token.ExpirationYear,
                        ["expiration_month"] = token.ExpirationMonth,
                        ["address"] = null,
                        ["creation_date"] = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz"),
                        ["brand"] = brand,
                        ["type"] = token.Type,
                        ["bank_name"] = token.BankName,
                        ["bank_code"] = "000",
                        ["points_card"] = false,
                    },
                });
            });
        }

        private static string First(Body b, params string[] names)
        {
            foreach (var n in names)
            {
                var s = b.Str(n);
                if (s != null) return s;
            }
            return null;
        }

        private static string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray());

        private static bool Luhn(string digits)
        {
            int sum = 0;
            bool dbl = false;
            for (int i = digits.Length - 1; i >= 0; i--)
            {
                int d = digits[i] - '0';
                if (dbl) { d *= 2; if (d > 9) d -= 9; }
                sum += d;
                dbl = !dbl;
            }
            return sum % 10 == 0;
        }

        private static string Brand(string n)
        {
            if (n.StartsWith("4")) return "visa";
            if (n.StartsWith("34") || n.StartsWith("37")) return "american_express";
            if (n.Length >= 2 && int.TryParse(n.Substring(0, 2), out var two) && two >= 51 && two <= 55) return "mastercard";
            if (n.Length >= 4 && int.TryParse(n.Substring(0, 4), out var four) && four >= 2221 && four <= 2720) return "mastercard";
            return null;
        }

        private static string BasicUser(HttpRequest request)
        {
            string auth = request.Headers.Authorization.FirstOrDefault();
            if (auth == null || !auth.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase)) return null;
            try
            {
                var text = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(auth.Substring(6).Trim()));
                var colon = text.IndexOf(':');
                return colon < 0 ? text : text.Substring(0, colon);
            }
            catch { return null; }
        }

        private static IResult Error(int status, int code, string category, string description) =>
            Routes.Json(new Dictionary<string, object>
            {
                ["category"] = category,
                ["error_code"] = code,
                ["description"] = description,
                ["http_code"] = status.ToString(),
                ["request_id"] = Guid.NewGuid().ToString(),
            }, status);
    }
}
