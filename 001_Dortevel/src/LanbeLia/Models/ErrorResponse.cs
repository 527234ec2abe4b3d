/*
 * Defines error reply shapes for different endpoints. ErrorResponse keeps statusCode as a string,
 * unlike the integer Status on NpsErrorResponse. Only NpsErrorResponse uses a nested converter, so
 * that its errors list accepts several JSON forms. The other types bind field by field.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace LanbeLia.Models
{
    public class ErrorResponse
    {
        [JsonProperty("statusCode")]
        public string StatusCode { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("error")]
        public string Error { get; set; }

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
    /// strings; when it is an object keyed by field name, its messages are gathered into the list.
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
        [JsonConverter(typeof(ErrorsConverter))]
        public List<string> Errors { get; set; }

        private class ErrorsConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return objectType == typeof(List<string>);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                // Loads the whole value first, so its shape can be inspected before choosing how
                // to flatten it.
                var token = JToken.Load(reader);
                // JSON null yields a null list rather than an empty one.
                if (token.Type == JTokenType.Null)
                    return null;
                var list = new List<string>();
                // Example: {"Email":["required","bad format"],"Name":"too long"} becomes
                // ["required","bad format","too long"]. The field names are dropped and the
                // property order is kept.
                if (token.Type == JTokenType.Object)
                {
                    foreach (var prop in ((JObject)token).Properties())
                    {
                        if (prop.Value.Type == JTokenType.Array)
                        {
                            foreach (var item in prop.Value.Children())
                                list.Add(item.ToString());
                        }
                        else
                        {
                            // A non-array value is added as its ToString text, so a nested object
                            // becomes its JSON text.
                            list.Add(prop.Value.ToString());
                        }
                    }
                }
                else if (token.Type == JTokenType.Array)
                {
                    foreach (var item in token.Children())
                        list.Add(item.ToString());
                }
                else
                {
                    // A single scalar such as "failed" becomes a one-item list.
                    list.Add(token.ToString());
                }
                return list;
            }

            /// <summary>
            /// Writes the list back as a plain JSON array, so reading and then writing turns the
            /// keyed form into a flat array.
            /// </summary>
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                serializer.Serialize(writer, value);
            }
        }
    }
}
