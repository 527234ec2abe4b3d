// The membership backend, https://memberships-api.example/api (the LanbeLia client's
// "membershipSecure" calls: appconfig, subscription info, card, charge, cancel), and the
// membership call the same client sends to https://app-api.example/api (subscriptions).
// Billing is not rebuilt: a charge is declined and a subscription stays inactive unless a
// test called State.MarkPaid for the user.
using System.Globalization;

namespace Dortevel.Server
{
    internal static class MembershipRoutes
    {
        private const string P = "/" + Routes.Memberships + "/api";
        private const string Declined = "La tarjeta fue declinada por el banco. Intenta con otra tarjeta";

        public static void Map(WebApplication app, State state)
        {
            // App configuration: texts and switches by code. Guests read it without a token.
            app.MapGet(P + "/appconfig", (HttpContext ctx) =>
            {
                if (AppApiRoutes.ApiKeyError(ctx, state) is IResult bad) return Routes.MsError(401, "api-key inválida");
                var token = Routes.Bearer(ctx.Request);
                if (!string.IsNullOrEmpty(token) && state.UserFromToken(token) == null) return Routes.MsError(401, "Sesión no válida");
                return Routes.Json(state.Seed.AppConfig.Select(c => new Dictionary<string, object>
                {
                    ["id"] = c.Id,
                    ["codigo"] = c.Codigo,
                    ["descripcion"] = c.Descripcion,
                    ["texto"] = c.Texto,
                    ["mostrar"] = c.Mostrar,
                }).ToList());
            });

            app.MapGet(P + "/subscriptions/mine/info", (HttpContext ctx) =>
            {
                if (Auth(ctx, state, out var u) is IResult bad) return bad;
                lock (state)
                {
                    if (!u.Paid || u.PaidSince == null) return Routes.MsError(404, "El usuario no tiene una membresía activa");
                    return Routes.Json(SubscriptionInfoJson(u));
                }
            });

            app.MapGet(P + "/card", (HttpContext ctx) =>
            {
                if (Auth(ctx, state, out var u) is IResult bad) return bad;
                lock (state)
                {
                    if (u.Card == null) return Routes.MsError(404, "No hay una tarjeta registrada");
                    return Routes.Json(CardJson(u));
                }
            });

            app.MapMethods(P + "/card", new[] { "PATCH" }, async (HttpContext ctx) =>
            {
                if (Auth(ctx, state, out var u) is IResult bad) return bad;
                var b = await Routes.ReadBody(ctx.Request);
                if (CardBodyError(b, u, "IdToken", out var tokenId) is IResult invalid) return invalid;
                lock (state)
                {
                    if (!state.CardTokens.TryGetValue(tokenId, out var t)) return Routes.MsError(422, "El token de la tarjeta no es válido");
                    u.Card = CardFromToken(t, b.Str("DeviceSessionId"));
                    state.CardTokens.Remove(tokenId);
                    return Routes.Json(CardJson(u));
                }
            });

            app.MapPost(P + "/charge", async (HttpContext ctx) =>
            {
                if (Auth(ctx, state, out var u) is IResult bad) return bad;
                var b = await Routes.ReadBody(ctx.Request);
                if (CardBodyError(b, u, "IdToken", out var tokenId) is IResult invalid) return invalid;
                lock (state)
                {
                    var known = state.CardTokens.ContainsKey(tokenId) || u.Card?.TokenId == tokenId || u.Card?.CardId == tokenId;
                    if (!known) return Routes.MsError(422, "El token de la tarjeta no es válido");
                    if (!u.Paid)
                    {
                        u.DeclinedCharges.Add(tokenId);
                        Console.WriteLine($"[server] charge for {u.Email} declined (billing is not rebuilt)");
                        return Routes.MsError(402, Declined);
                    }
                    var card = u.Card;
                    // The charge id, the processor charge id and the authorization code all come
                    // from one local counter in this stub. For example, counter 42 gives
                    // "tr0000000042" and "000042". A real card charge gets these values back from
                    // the payment processor.
                    var n = state.NextId();
                    return Routes.Json(new Dictionary<string, object>
                    {
                        ["IsValid"] = true,
                        ["Message"] = "Cargo aplicado",
                        ["url"] = null,
                        ["bankName"] = card?.BankName,
                        ["brand"] = card?.Brand,
                        ["cardType"] = card?.Type,
                        ["charge"] = new Dictionary<string, object>
                        {
                            ["id"] = n,
                            ["openPayChargeId"] = "tr" + n.ToString("D10"),
                            ["amount"] = state.Seed.MembershipMonthlyFee,
                            ["status"] = "completed",
                            ["description"] = "Membresía mensual",
                            ["transactionType"] = "charge",
                            ["operationType"] = "in",
                            ["method"] = "card",
                            ["cardNumber"] = card?.CardNumber,
                            ["cardType"] = card?.Type,
                            ["authorization"] = n.ToString("D6"),
                            ["customerId"] = u.OpenPayCustomerId,
                            ["dateCreated"] = DateTime.Now.ToString("s"),
                            ["transactionDate"] = DateTime.Now.ToString("s"),
                        },
                    });
                }
            });

            app.MapPost(P + "/subscriptions/cancel", (HttpContext ctx) =>
            {
                if (Auth(ctx, state, out var u) is IResult bad) return bad;
                lock (state)
                {
                    if (!u.Paid) return Routes.MsError(404, "El usuario no tiene una membresía activa");
                    u.CancelRequested = true;
                    Console.WriteLine($"[server] membership of {u.Email} will end at the close of the period");
                    return Routes.Json(new Dictionary<string, object> { ["id"] = int.Parse(u.Id) });
                }
            });
        }

        /// <summary>The membership call the LanbeLia client sends to app-api.example.</summary>
        public static void MapOnAppApi(WebApplication app, State state, string p)
        {
            app.MapPost(p + "/subscriptions", async (HttpContext ctx) =>
            {
                if (Auth(ctx, state, out var u) is IResult bad) return bad;
                var b = await Routes.ReadBody(ctx.Request);
                if (CardBodyError(b, u, "IdCard", out var tokenId) is IResult invalid) return invalid;
                lock (state)
                {
                    if (!state.CardTokens.TryGetValue(tokenId, out var t) && u.Card?.TokenId != tokenId && u.Card?.CardId != tokenId)
                        return Routes.MsError(422, "El token de la tarjeta no es válido");
                    // The customer id is built from the user id in this stub, for example id "7"
                    // gives "cus0000000007". No payment processor is asked for it, as it would be
                    // when a real customer is created.
                    u.OpenPayCustomerId ??= "cus" + u.Id.PadLeft(10, '0');
                    if (!u.Paid)
                    {
                        // The first monthly charge is what activates a subscription; billing is
                        // not rebuilt, so it is declined and the subscription stays inactive.
                        u.DeclinedCharges.Add(tokenId);
                        Console.WriteLine($"[server] subscription for {u.Email} not activated: first charge declined (billing is not rebuilt)");
                        return Routes.MsError(402, Declined);
                    }
                    if (t != null)
                    {
                        u.Card = CardFromToken(t, b.Str("DeviceSessionId"));
                        state.CardTokens.Remove(tokenId);
                    }
                    return Routes.Json(SubscriptionJson(u));
                }
            });
        }

        private static IResult Auth(HttpContext ctx, State state, out User u)
        {
            u = null;
            if (AppApiRoutes.ApiKeyError(ctx, state) != null) return Routes.MsError(401, "api-key inválida");
            var token = Routes.Bearer(ctx.Request);
            if (string.IsNullOrEmpty(token)) return Routes.MsError(401, "Falta el token de sesión");
            u = state.UserFromToken(token);
            return u == null ? Routes.MsError(401, "La sesión no es válida o ya venció") : null;
        }

        /// <summary>
        /// What the card calls check in the body: the user named is the session's, and the card
        /// token (in tokenField) and the device session id are given.
        /// </summary>
        private static IResult CardBodyError(Body b, User u, string tokenField, out string tokenId)
        {
            tokenId = b.Str(tokenField);
            var id = b.Str("IdUsuario");
            if (!string.IsNullOrWhiteSpace(id) && id != u.Id) return Routes.MsError(403, "El usuario no corresponde a la sesión");
            if (string.IsNullOrWhiteSpace(tokenId)) return Routes.MsError(422, "Falta el token de la tarjeta");
            if (string.IsNullOrWhiteSpace(b.Str("DeviceSessionId"))) return Routes.MsError(422, "Falta el identificador de sesión del dispositivo");
            return null;
        }

        /// <summary>
        /// The card id is derived from the token id in this stub: "k" plus the token id without its
        /// first three characters, so "tok123" gives "k123". A real saved card's id is issued by
        /// the payment processor when the token is stored.
        /// </summary>
        private static SavedCard CardFromToken(CardToken t, string deviceSessionId) => new SavedCard
        {
            TokenId = t.Id,
            CardId = "k" + t.Id.Substring(Math.Min(3, t.Id.Length)),
            HolderName = t.HolderName,
            Brand = t.Brand,
            BankName = t.BankName,
            CardNumber = t.MaskedNumber,
            Type = t.Type,
            DeviceSessionId = deviceSessionId,
        };

        private static Dictionary<string, object> CustomerJson(User u) => new()
        {
            ["id"] = int.Parse(u.Id),
            ["dortevelCard"] = u.Tarjeta,
            ["openPayCustomerId"] = u.OpenPayCustomerId,
            ["appUserId"] = u.Id,
            ["createdAt"] = u.Registered.ToString("s"),
            ["modifiedAt"] = u.Registered.ToString("s"),
            ["createdBy"] = 0,
            ["modifiedBy"] = 0,
        };

        private static Dictionary<string, object> StatusJson(User u) => new()
        {
            ["id"] = u.Paid ? (u.CancelRequested ? 3 : 1) : 2,
            ["name"] = u.Paid ? (u.CancelRequested ? "Cancelada" : "Activa") : "Inactiva",
        };

        private static Dictionary<string, object> CardJson(User u) => new()
        {
            ["id"] = int.Parse(u.Id),
            ["openPayCardId"] = u.Card.CardId,
            ["bankName"] = u.Card.BankName,
            ["brand"] = u.Card.Brand,
            ["cardNumber"] = u.Card.CardNumber,
            ["type"] = u.Card.Type,
            ["user"] = CustomerJson(u),
            ["subscription"] = u.Paid ? SubscriptionJson(u) : null,
            ["status"] = StatusJson(u),
            ["deviceSessionId"] = u.Card.DeviceSessionId,
            ["createdBy"] = 0,
            ["createdAt"] = u.Card.Created.ToString("s"),
            ["modifiedBy"] = 0,
            ["modifiedAt"] = u.Card.Created.ToString("s"),
        };

        /// <summary>
        /// The subscription id is made from the user id ("sub" plus the id padded to ten digits) in
        /// this stub, where a real subscription's id is issued by the payment processor.
        /// </summary>
        private static Dictionary<string, object> SubscriptionJson(User u) => new()
        {
            ["id"] = int.Parse(u.Id),
            ["user"] = CustomerJson(u),
            ["status"] = StatusJson(u),
            ["openPaySubscriptionId"] = "sub" + u.Id.PadLeft(10, '0'),
            ["statusId"] = u.Paid ? (u.CancelRequested ? 3 : 1) : 2,
            ["createdBy"] = 0,
            ["dateCreated"] = (u.PaidSince ?? DateTime.Now).ToString("s"),
            ["modifiedBy"] = 0,
            ["dateModified"] = DateTime.Now.ToString("s"),
        };

        /// <summary>Status 1 active, 3 active but cancel requested (App.CheckMembershipStatus).</summary>
        private static Dictionary<string, object> SubscriptionInfoJson(User u)
        {
            var since = u.PaidSince.Value;
            var days = (int)(DateTime.Now - since).TotalDays;
            int months = days / 30 + 1;
            int daysLeft = 30 - days % 30;
            var periodStart = since.AddDays((months - 1) * 30);
            return new Dictionary<string, object>
            {
                ["id"] = int.Parse(u.Id),
                ["name"] = "Membresía Dortevel",
                ["activeSince"] = since.ToString("s", CultureInfo.InvariantCulture),
                ["status"] = u.CancelRequested ? 3 : 1,
                ["membershipMonths"] = months,
                // Gifts come as the months reach 3, 6, 9 and 12, as the app's tiers do.
                ["nextRewardTime"] = (months / 3 * 3 + 2) * 30 - days,
                ["cancelRequested"] = u.CancelRequested,
                ["daysLeft"] = daysLeft,
                ["latestCharge"] = periodStart.ToString("s", CultureInfo.InvariantCulture),
                ["finishesAt"] = DateTime.Now.AddDays(daysLeft).ToString("s", CultureInfo.InvariantCulture),
            };
        }
    }
}
