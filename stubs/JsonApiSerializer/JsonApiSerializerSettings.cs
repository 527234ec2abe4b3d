// Stand-in for the NuGet package JsonApiSerializer (not served here): only the members the app uses.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace JsonApiSerializer
{
    /// <summary>
    /// Newtonsoft settings that read and write JSON:API documents (https://jsonapi.org).
    /// Reading: a document's primary "data" is taken; each resource object in it becomes a plain
    /// object of its "id", "type", "attributes" members and "relationships" (resolved from
    /// "included" where present), which is then read into the target type as usual. JToken targets
    /// (JObject, ...) are read as they are. A body without "data", or a target type that itself has
    /// a "data" member, is read as plain JSON.
    /// Writing: the value becomes the document's "data"; an object with a "type" member is written
    /// as a resource object ("type", "id", all other members under "attributes").
    /// </summary>
    public class JsonApiSerializerSettings : JsonSerializerSettings
    {
        public JsonApiSerializerSettings()
        {
            Converters.Add(new DocumentConverter(this));
        }

        /// <summary>Works on the document root only; everything below it is read and written by a plain serializer.</summary>
        sealed class DocumentConverter : JsonConverter
        {
            readonly JsonSerializerSettings settings;

            public DocumentConverter(JsonSerializerSettings settings) { this.settings = settings; }

            public override bool CanConvert(Type objectType) => !typeof(JToken).IsAssignableFrom(objectType);

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                var dateParsing = reader.DateParseHandling;
                reader.DateParseHandling = DateParseHandling.None; // keep date strings as written
                var token = JToken.ReadFrom(reader);
                reader.DateParseHandling = dateParsing;

                var plain = CreatePlainSerializer();
                if (token is JObject root && root["data"] != null && !HasDataMember(objectType, plain))
                {
                    var included = (root["included"] as JArray)?.OfType<JObject>().ToList() ?? new List<JObject>();
                    token = Flatten(root["data"], included, new HashSet<string>());
                }
                return token.ToObject(objectType, plain);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                var plain = JToken.FromObject(value, CreatePlainSerializer());
                var data = plain is JArray array ? new JArray(array.Select(ToResource)) : ToResource(plain);
                new JObject(new JProperty("data", data)).WriteTo(writer);
            }

            JsonSerializer CreatePlainSerializer() => JsonSerializer.Create(new JsonSerializerSettings
            {
                NullValueHandling = settings.NullValueHandling,
                DefaultValueHandling = settings.DefaultValueHandling,
                MissingMemberHandling = settings.MissingMemberHandling,
                ReferenceLoopHandling = settings.ReferenceLoopHandling,
                ContractResolver = settings.ContractResolver,
                DateFormatHandling = settings.DateFormatHandling,
                DateTimeZoneHandling = settings.DateTimeZoneHandling,
                Culture = settings.Culture,
                Converters = settings.Converters.Where(c => !(c is DocumentConverter)).ToList(),
            });

            static bool HasDataMember(Type type, JsonSerializer serializer)
                => serializer.ContractResolver.ResolveContract(type) is JsonObjectContract contract
                   && contract.Properties.GetClosestMatchProperty("data") != null;

            static bool IsResource(JObject o)
            {
                if (o["type"]?.Type != JTokenType.String) return false;
                if (o["attributes"] != null || o["relationships"] != null) return true;
                return o.Properties().All(p => p.Name == "type" || p.Name == "id" || p.Name == "links" || p.Name == "meta");
            }

            static JToken Flatten(JToken token, List<JObject> included, HashSet<string> visiting)
            {
                if (token is JArray array)
                    return new JArray(array.Select(t => Flatten(t, included, visiting)));
                if (!(token is JObject o) || !IsResource(o))
                    return token;

                var key = (string)o["type"] + "/" + (string)o["id"];
                var result = new JObject();
                if (o["id"] != null) result["id"] = o["id"];
                result["type"] = o["type"];
                if (o["attributes"] is JObject attributes)
                    foreach (var attribute in attributes.Properties())
                        result[attribute.Name] = attribute.Value.DeepClone();
                if (o["relationships"] is JObject relationships && visiting.Add(key))
                {
                    foreach (var relationship in relationships.Properties())
                    {
                        var linkage = (relationship.Value as JObject)?["data"];
                        if (linkage != null)
                            result[relationship.Name] = Resolve(linkage, included, visiting);
                    }
                    visiting.Remove(key);
                }
                return result;
            }

            /// <summary>A relationship's linkage ({type, id} or a list of them), replaced by the included resource when there is one.</summary>
            static JToken Resolve(JToken linkage, List<JObject> included, HashSet<string> visiting)
            {
                if (linkage is JArray array)
                    return new JArray(array.Select(t => Resolve(t, included, visiting)));
                if (!(linkage is JObject identifier))
                    return linkage;
                var match = included.FirstOrDefault(i =>
                    (string)i["type"] == (string)identifier["type"] && (string)i["id"] == (string)identifier["id"]);
                return Flatten(match ?? identifier, included, visiting);
            }

            static JToken ToResource(JToken token)
            {
                if (!(token is JObject o) || o["type"] == null)
                    return token;
                var resource = new JObject { ["type"] = o["type"] };
                if (o["id"] != null) resource["id"] = o["id"];
                var attributes = new JObject(o.Properties().Where(p => p.Name != "type" && p.Name != "id"));
                if (attributes.Count > 0) resource["attributes"] = attributes;
                return resource;
            }
        }
    }
}
