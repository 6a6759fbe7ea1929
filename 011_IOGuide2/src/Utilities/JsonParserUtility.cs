using System;
using System.Linq;
using System.Linq.Expressions;
using Common.SolmetorParam;
using Common.SolmetorParam.Utilities;
using IOGuide2.Managers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IOGuide2.Utilities
{
    /// <summary>
    /// Helpers of the project file converters: parameter values by property name, reading into existing objects,
    /// and typed reads of JSON properties.
    /// </summary>
    public static class JsonParserUtility
    {
        private static JsonSerializer Serializer => JsonSerializer.Create(SolutionManager.This.ProjectParserSettings);

        /// <summary>
        /// Sets the project value of the parameter the accessor names from the property of that name, if present.
        /// </summary>
        public static void ReadCommParamValue(JObject jObject, JsonSerializer serializer, Expression<Func<ICommParam>> accessor)
        {
            var commParam = accessor.Compile()();
            if (commParam is not null && jObject.GetClass<byte[]>(serializer, GetName(accessor)) is byte[] data)
            {
                commParam.ProjectRawValue = ParamUtility.ByteArrayToValue(data, commParam.RawType);
            }
        }

        /// <summary>
        /// Writes the project value of the parameter the accessor names as a property of that name.
        /// </summary>
        public static void WriteCommParamValue(JsonWriter writer, JsonSerializer serializer, Expression<Func<ICommParam>> accessor)
        {
            var commParam = accessor.Compile()();
            if (commParam is not null)
            {
                writer.WritePropertyName(GetName(accessor));
                serializer.Serialize(writer, ParamUtility.ValueToByteArray(commParam.ProjectRawValue));
            }
        }

        private static string GetName(Expression<Func<ICommParam>> accessor) => ((MemberExpression)accessor.Body).Member.Name;

        /// <summary>
        /// Reads JSON into an existing object through the project converter of its type.
        /// </summary>
        public static void PopulateObject(object target, JsonReader reader)
        {
            var serializer = Serializer;
            var converter = serializer.Converters.FirstOrDefault(x => x.CanConvert(target.GetType()));
            if (converter is not null)
            {
                converter.ReadJson(reader, target.GetType(), target, serializer);
            }
            else
            {
                serializer.Populate(reader, target);
            }
        }

        public static JObject FromObject(object value) => JObject.FromObject(value, Serializer);

        public static T GetValue<T>(this JObject jObject, string propertyName, T defaultValue = default)
            => jObject[propertyName] is JToken token && token.Type != JTokenType.Null ? token.ToObject<T>() : defaultValue;

        public static T GetClass<T>(this JObject jObject, JsonSerializer serializer, string propertyName)
            => jObject[propertyName] is JToken token && token.Type != JTokenType.Null ? serializer.Deserialize<T>(token.CreateReader()) : default;

        public static T GetEnumValue<T>(this JObject jObject, string propertyName) where T : struct
            => (T)Enum.Parse(typeof(T), jObject.GetValue<string>(propertyName));
    }
}
