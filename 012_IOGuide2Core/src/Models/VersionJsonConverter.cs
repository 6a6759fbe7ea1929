using Newtonsoft.Json;
using System;

namespace IOGuide2.Core.Models
{
    /// <summary>
    /// 버전 문자열을 Newtonsoft.Json.JsonConverter를 상속받은 class 입니다.<br />
    /// JSON 을 역직렬화(Deserializing) 또는 직렬화(Serializing) 하는 과정에서 다른 데이터 타입으로의 변환에 사용합니다.
    /// </summary>
    public class VersionJsonConverter : JsonConverter<Version>
    {
        /// <summary>
        /// String 으로 표기된 버전 정보를 C# Version 객체로 반환 합니다.
        /// </summary>
        /// <param name="reader">JsonReader 객체 입니다.</param>
        /// <param name="objectType">변환할 개체 형식입니다.</param>
        /// <param name="existingValue">기존 값이 있는지 확인할 존재하는 값입니다.</param>
        /// <param name="hasExistingValue">기존 값이 있는지의 여부입니다.</param>
        /// <param name="serializer">호출자 JsonSerializer 개체입니다.</param>
        /// <returns>Version Type 의 버전 정보 입니다.</returns>
        public override Version ReadJson(JsonReader reader, Type objectType, Version existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null || reader.Value == null)
            {
                return null;
            }

            return Version.Parse(reader.Value.ToString());
        }

        /// <summary>
        /// C# Version 객체를 String 으로 변환hl 합니다.
        /// </summary>
        /// <param name="writer">JsonWriter 개체입니다.</param>
        /// <param name="value">기록할 검증기의 값입니다.</param>
        /// <param name="serializer">호출자 JsonSerializer 개체입니다.</param>
        public override void WriteJson(JsonWriter writer, Version value, JsonSerializer serializer)
        {
            writer.WriteValue(value.ToString());
        }
    }
}
