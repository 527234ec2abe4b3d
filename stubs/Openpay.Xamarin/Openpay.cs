// Stand-in for the NuGet package Openpay.Xamarin (not served here): only the members the app uses.
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Openpay.Xamarin.Abstractions;

namespace Openpay.Xamarin.Abstractions
{
    public interface IOpenpay
    {
        bool IsInitialized { get; }
        void Initialize(string merchantId, string apiKey, bool productionMode);
        /// <summary>A new anti-fraud device session id for the payment provider.</summary>
        Task<string> CreateDeviceSessionId();
    }

    /// <summary>A card as the provider's token API takes it (JSON names as in that API).</summary>
    public class Card
    {
        [JsonProperty("holder_name")]
        public string HolderName { get; set; }

        [JsonProperty("card_number")]
        public string CardNumber { get; set; }

        [JsonProperty("expiration_month")]
        public string ExpirationMonth { get; set; }

        [JsonProperty("expiration_year")]
        public string ExpirationYear { get; set; }

        // Filled in the provider's answer (Token.Card); left out of a request while null.
        [JsonProperty("brand", NullValueHandling = NullValueHandling.Ignore)]
        public string Brand { get; set; }

        [JsonProperty("bank_name", NullValueHandling = NullValueHandling.Ignore)]
        public string BankName { get; set; }

        [JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
        public string Type { get; set; }
    }

    /// <summary>The provider's answer to a card tokenization.</summary>
    public class Token
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("card")]
        public Card Card { get; set; }
    }
}

namespace Openpay.Xamarin
{
    public static class CrossOpenpay
    {
        static readonly Lazy<IOpenpay> implementation = new Lazy<IOpenpay>(() => new OpenpayImplementation());

        public static bool IsSupported => true;

        public static IOpenpay Current => implementation.Value;
    }

    /// <summary>
    /// On a phone the SDK fingerprints the device for the provider's anti-fraud service; here a
    /// device session id is a fresh random 32-character id for every call.
    /// </summary>
    internal sealed class OpenpayImplementation : IOpenpay
    {
        public bool IsInitialized { get; private set; }
        public string MerchantId { get; private set; }
        public bool ProductionMode { get; private set; }

        public void Initialize(string merchantId, string apiKey, bool productionMode)
        {
            MerchantId = merchantId;
            ProductionMode = productionMode;
            IsInitialized = true;
        }

        public Task<string> CreateDeviceSessionId()
        {
            if (!IsInitialized)
                throw new InvalidOperationException("Openpay is not initialized: call Initialize first.");
            return Task.FromResult(Guid.NewGuid().ToString("N"));
        }
    }
}
