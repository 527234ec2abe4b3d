using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace LanbeLia.Models
{
    public class ErrorResponse
    {
        /// <summary>
        /// Kept as a string here, unlike the HttpStatusCode in ErrorMembershipResponse. A numeric
        /// statusCode is converted to text on read.
        /// </summary>
        [JsonProperty("statusCode")]
        public string StatusCode { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("error")]
        public string Error { get; set; }

        /// <summary>
        /// Reads as false when the key is absent.
        /// </summary>
        [JsonProperty("ingresaDatos")]
        public bool IngresaDatos { get; set; }
    }

    public class ErrorData
    {
        [JsonProperty("code")]
        public int Code { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }
    }

    /// <summary>
    /// Matches a reply with type, title, status and traceId. errors is read as a flat list of
    /// strings.
    /// </summary>
    public class NpsErrorResponse
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("status")]
        public int Status { get; set; }

        [JsonProperty("traceId")]
        public string TraceId { get; set; }

        [JsonProperty("errors")]
        public List<string> Errors { get; set; }
    }
}
