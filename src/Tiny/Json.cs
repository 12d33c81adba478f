/*
 * Encode and Decode pass the same settings object, so text written by Encode is read back by
 * Decode under the same contract rules.
 */
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Tiny
{
/// <summary>
/// JSON of requests, results and stored bundles through Newtonsoft.Json. Decoding also fills
/// properties with private setters and creates types through a non-public parameterless
/// constructor.
/// </summary>
public static class Json
{
    /// <summary>
    /// A single resolver instance is kept so Newtonsoft builds and caches each type's contract
    /// once.
    /// </summary>
    static readonly JsonSerializerSettings settings = new JsonSerializerSettings
    {
        ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
        ContractResolver = new PrivateSetterContractResolver()
    };

    public static string Encode(object data, bool prettyPrint = false)
    {
        return JsonConvert.SerializeObject(data, prettyPrint ? Formatting.Indented : Formatting.None, settings);
    }

    public static T Decode<T>(string json)
    {
        // Malformed text throws a Newtonsoft JsonException rather than returning a default value.
        return JsonConvert.DeserializeObject<T>(json, settings);
    }

    class PrivateSetterContractResolver : DefaultContractResolver
    {
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);
            var info = member as PropertyInfo;
            // GetSetMethod(true) also finds non-public setters, so get-only properties stay
            // read-only and fields, where info is null, keep the base decision.
            if (!property.Writable && info != null && info.GetSetMethod(true) != null)
            {
                property.Writable = true;
            }
            return property;
        }
    }
}
}
