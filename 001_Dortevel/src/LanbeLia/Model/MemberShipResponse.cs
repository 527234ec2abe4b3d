/*
 * Declares the Newtonsoft.Json shapes for membership and OpenPay replies: users, subscriptions,
 * saved cards, charges and errors. Every property binds to a camelCase key through JsonProperty
 * except IsValid and Message on ChargeOpenPayResponse, which use PascalCase keys. Several types
 * build on others. MembershipGetIdResponse and MembershipSubscriptionResponse add nothing to
 * OpenPayUser and OpenPaySubscription. MembershipCardResponse nests a user, a subscription and a
 * status beside its inherited card fields, and OpenPaySubscription inherits audit fields from
 * OpenPayBasicData. Timestamps stay plain strings and are not parsed here.
 */
using Newtonsoft.Json;
using System;
using System.Net;

namespace LanbeLia.Model
{
    /// <summary>
    /// StatusCode is the HttpStatusCode enum, which Newtonsoft reads from either a number such as
    /// 404 or an enum name such as NotFound.
    /// </summary>
    public class ErrorMembershipResponse
    {
        [JsonProperty("statusCode")]
        public HttpStatusCode StatusCode { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }
    }

    public class MembershipCancelSubscriptionResponse
    {
        [JsonProperty("id")]
        public int Id { get; set; }
    }

    /// <summary>
    /// Adds no members, so it binds exactly the OpenPayUser fields under its own type name.
    /// </summary>
    public class MembershipGetIdResponse : OpenPayUser
    {

    }

    /// <summary>
    /// Audit fields here use the createdAt and modifiedAt keys. CreatedBy and ModifiedBy are
    /// integers and the dates are strings.
    /// </summary>
    public class OpenPayUser
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("dortevelCard")]
        public string DortevelCard { get; set; }

        [JsonProperty("openPayCustomerId")]
        public string OpenPayCustomerId { get; set; }

        [JsonProperty("appUserId")]
        public string AppUserID { get; set; }

        [JsonProperty("isActive")]
        public bool IsActive { get; set; }

        [JsonProperty("createdAt")]
        public string CreatedAt { get; set; }

        [JsonProperty("modifiedAt")]
        public string ModifiedAt { get; set; }

        [JsonProperty("createdBy")]
        public int CreatedBy { get; set; }

        [JsonProperty("modifiedBy")]
        public int ModifiedBy { get; set; }
    }

    /// <summary>
    /// Status is a raw integer rather than an enum. ActiveSince, LatestCharge and FinishesAt are
    /// unparsed strings, while NextRewardTime and DaysLeft are integers.
    /// </summary>
    public class MembershipSubscriptionInfoResponse
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("activeSince")]
        public string ActiveSince { get; set; }

        [JsonProperty("status")]
        public int Status { get; set; }

        /// <summary>
        /// The key must stay exactly coffeOfTheDay. Any other spelling, beyond letter case, leaves
        /// the flag false after deserializing.
        /// </summary>
        [JsonProperty("coffeOfTheDay")]
        public bool CoffeOfTheDay { get; set; }

        [JsonProperty("membershipMonths")]
        public int MembershipMonths { get; set; }

        [JsonProperty("nextRewardTime")]
        public int NextRewardTime { get; set; }

        [JsonProperty("cancelRequested")]
        public bool CancelRequested { get; set; }

        [JsonProperty("daysLeft")]
        public int DaysLeft { get; set; }

        [JsonProperty("latestCharge")]
        public string LatestCharge { get; set; }

        [JsonProperty("finishesAt")]
        public string FinishesAt { get; set; }
    }

    /// <summary>
    /// Adds no members and binds the same fields as OpenPaySubscription, including the inherited
    /// audit fields.
    /// </summary>
    public class MembershipSubscriptionResponse : OpenPaySubscription
    {

    }

    /// <summary>
    /// Carries the same card details as OpenPayCard, but reads its string identifier from id
    /// instead of openPayCardId.
    /// </summary>
    public class OpenPayCardResponse
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("bankName")]
        public string BankName { get; set; }

        [JsonProperty("brand")]
        public string Brand { get; set; }

        [JsonProperty("cardNumber")]
        public string CardNumber { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }
    }

    /// <summary>
    /// Inherits the OpenPayCard fields, so one JSON object supplies both the string openPayCardId
    /// and an integer id.
    /// </summary>
    public class MembershipCardResponse : OpenPayCard
    {
        [JsonProperty("user")]
        public OpenPayUser User { get; set; }

        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("subscription")]
        public OpenPaySubscription Subscription { get; set; }

        [JsonProperty("status")]
        public OpenPayStatus Status { get; set; }

        /// <summary>
        /// CardStatus is a plain integer kept separate from the nested status.
        /// </summary>
        [JsonProperty("cardStatus")]
        public int CardStatus { get; set; }

        /// <summary>
        /// Bound to the deviceSessionId key. C# code refers to it as DeviceSesionId.
        /// </summary>
        [JsonProperty("deviceSessionId")]
        public string DeviceSesionId { get; set; }

        [JsonProperty("isActive")]
        public bool IsActive { get; set; }

        [JsonProperty("createdBy")]
        public int CreatedBy { get; set; }

        [JsonProperty("createdAt")]
        public string CreatedAt { get; set; }

        [JsonProperty("modifiedBy")]
        public int ModifiedBy { get; set; }

        [JsonProperty("modifiedAt")]
        public string ModifiedAt { get; set; }
    }

    public class OpenPayCard
    {
        [JsonProperty("openPayCardId")]
        public string OpenPayCardId { get; set; }

        [JsonProperty("bankName")]
        public string BankName { get; set; }

        [JsonProperty("brand")]
        public string Brand { get; set; }

        [JsonProperty("cardNumber")]
        public string CardNumber { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }
    }

    /// <summary>
    /// StatusId holds the status as an integer alongside the nested status object. The audit fields
    /// come from OpenPayBasicData.
    /// </summary>
    public class OpenPaySubscription : OpenPayBasicData
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("user")]
        public OpenPayUser User { get; set; }

        [JsonProperty("status")]
        public OpenPayStatus Status { get; set; }

        [JsonProperty("openPaySubscriptionId")]
        public string OpenPaySubscriptionId { get; set; }

        [JsonProperty("statusId")]
        public int StatusId { get; set; }
    }

    /// <summary>
    /// IsValid and Message bind to PascalCase keys. By default Newtonsoft matches keys without
    /// regard to case, so isValid and message bind too.
    /// </summary>
    public class ChargeOpenPayResponse
    {
        [JsonProperty("charge")]
        public ChargeInfoModel Charge { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }

        [JsonProperty("bankName")]
        public string BankName { get; set; }

        [JsonProperty("brand")]
        public string Brand { get; set; }

        [JsonProperty("cardType")]
        public string CardType { get; set; }

        [JsonProperty("IsValid")]
        public bool IsValid { get; set; }

        [JsonProperty("Message")]
        public string Message { get; set; }
    }

    public class ChargeInfoModel
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("openPayChargeId")]
        public string OpenPayChargeId { get; set; }

        [JsonProperty("amount")]
        public float Amount { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("transactionType")]
        public string TransactionType { get; set; }

        [JsonProperty("operationType")]
        public string OperationType { get; set; }

        [JsonProperty("method")]
        public string Method { get; set; }

        [JsonProperty("cardNumber")]
        public string CardNumber { get; set; }

        [JsonProperty("cardType")]
        public string CardType { get; set; }

        [JsonProperty("authorization")]
        public string Authorization { get; set; }

        [JsonProperty("customerId")]
        public string CustomerId { get; set; }

        [JsonProperty("dateCreated")]
        public string DateCreated { get; set; }

        [JsonProperty("transactionDate")]
        public string TransactionDate { get; set; }
    }

    #region OpenPayBasicData

    /// <summary>
    /// Uses the dateCreated and dateModified keys, unlike the createdAt and modifiedAt keys on
    /// OpenPayUser and MembershipCardResponse, so the two audit shapes are not interchangeable.
    /// </summary>
    public class OpenPayBasicData
    {
        [JsonProperty("createdBy")]
        public int CreatedBy { get; set; }

        [JsonProperty("dateCreated")]
        public string DateCreated { get; set; }

        [JsonProperty("modifiedBy")]
        public int ModifiedBy { get; set; }

        [JsonProperty("dateModified")]
        public string DateModified { get; set; }
    }

    #endregion

    public class MembershipUpdateCardResponse
    {
        [JsonProperty("id")]
        public int Id { get; set; }
    }
}
