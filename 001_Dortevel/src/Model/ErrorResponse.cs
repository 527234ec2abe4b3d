/*
 * Defines response envelopes that share a status, data and errors shape. ErrorResponse types data
 * as UserResponse and errors as strings, ErrorResponseData leaves both as object, and
 * ResponseResetPassword types data as the mail result and errors as code and description pairs.
 * Error holds a separate title, detail and status triple.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Dortevel.Model
{
    public class ErrorResponse
    {
        [JsonProperty("status")]
        public string Status { get; set; }
        [JsonProperty("data")]
        public UserResponse Data { get; set; }
        [JsonProperty("errors")]
        public List<string> Errors { get; set; }
    }

    public class ErrorResponseData
    {
        [JsonProperty("status")]
        public string Status { get; set; }
        [JsonProperty("data")]
        public object Data { get; set; }
        /// <summary>
        /// Typed as object, so Json.NET leaves nested JSON here as its own token types rather than
        /// a specific class.
        /// </summary>
        [JsonProperty("errors")]
        public object Errors { get; set; }
    }
    public class ResponseResetPassword
    {
        [JsonProperty("status")]
        public string Status { get; set; }
        [JsonProperty("data")]
        public ResetPasswordData Data { get; set; }
        [JsonProperty("errors")]
        public List<ErrorResetPass> Errors { get; set; }
    }

    public class ErrorResetPass
    {
        [JsonProperty("code")]
        public string Code { get; set; }
        [JsonProperty("descripcion")]
        public string Descripcion { get; set; }
    }

    public class ResetPasswordData
    {
        [JsonProperty("correo")]
        public string Correo { get; set; }
        /// <summary>
        /// True when the reply says the reset mail was sent to Correo.
        /// </summary>
        [JsonProperty("correoEnviado")]
        public bool CorreoEnviado { get; set; }
    }
    public class Error
    {
        [JsonProperty("title")]
        public string Title { get; set; }
        [JsonProperty("detail")]
        public string Detail { get; set; }
        [JsonProperty("status")]
        public string Status { get; set; }
    }
}
