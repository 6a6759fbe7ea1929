/*
 * Serializes a TempControllerComponent with Json.NET as one object of five groups holding 26
 * communication parameters. Writing always emits every group. Reading fills the parameters of an
 * existing component in place and never builds a new one. Each parameter is handed to
 * JsonParserUtility as an expression tree over the component's property, so the read and write
 * sides each use one helper call per parameter. Both sides cover the same parameters under the
 * same group keys.
 */
using System;
using System.Linq.Expressions;

using Common.SolmetorParam;

using IOGuide2.Core.Models;
using IOGuide2.Utilities;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IOGuide2.Models;

/// <summary>
/// The generic JsonConverter base answers CanConvert for TempControllerComponent and passes typed
/// values to the two overrides.
/// </summary>
internal class TempControllerComponentParser : JsonConverter<TempControllerComponent>
{
    /// <summary>
    /// No instance is created here: the existingValue supplied by the serializer is filled and
    /// returned. Groups that are absent from the JSON leave their parameters as they already were.
    /// </summary>
    public override TempControllerComponent ReadJson(
        JsonReader reader,
        Type objectType,
        TempControllerComponent? existingValue,
        bool hasExistingValue,
        JsonSerializer serializer
        )
    {
        // JObject.Load reads the whole object and moves the reader past it, so the groups can
        // appear in any order and extra top-level properties are ignored. A reader that is not
        // positioned on an object makes it throw JsonReaderException.
        var jobj = JObject.Load(reader);

        // AutoTuningSettings
        if (jobj["AutoTuningSettings"] is JObject autoTuningSettingsJObj)
        {
            // Reached only when the group is a JSON object; a missing or null group, or one
            // holding another JSON type, skips the block. Each lambda becomes an expression tree
            // describing the property access on the captured existingValue, not a snapshot of its
            // current value.
            Expression<Func<ICommParam>> tuningPIDPropertyAccessor = () => existingValue!.TuningPIDParam;
            Expression<Func<ICommParam>> tuningPointPropertyAccessor = () => existingValue!.TuningPointParam;

            // Deserialize into existing instance.
            JsonParserUtility.ReadCommParamValue(autoTuningSettingsJObj, serializer, tuningPIDPropertyAccessor);
            // Both AutoTuningSettings calls receive this group object and the caller's serializer,
            // so settings and converters configured on that serializer reach JsonParserUtility.
            JsonParserUtility.ReadCommParamValue(autoTuningSettingsJObj, serializer, tuningPointPropertyAccessor);
        }

        // PIDSettings
        if (jobj["PIDSettings"] is JObject pidSettingsJObj)
        {
            // PIDSettings carries eight parameters; the local named for the setpoint refers to
            // SetValueParam. A parameter added here needs a matching call in WriteJson's
            // PIDSettings block, or it is written but never read back, or read but never written.
            Expression<Func<ICommParam>> setpointPropertyAccessor = () => existingValue!.SetValueParam;
            Expression<Func<ICommParam>> proportionalBandPropertyAccessor = () => existingValue!.ProportionalBandParam;
            Expression<Func<ICommParam>> integralTimePropertyAccessor = () => existingValue!.IntegralTimeParam;
            Expression<Func<ICommParam>> derivativeTimePropertyAccessor = () => existingValue!.DerivativeTimeParam;
            Expression<Func<ICommParam>> controlCycleTimePropertyAccessor = () => existingValue!.ControlCycleTimeParam;
            Expression<Func<ICommParam>> manualResetPropertyAccessor = () => existingValue!.ManualResetParam;
            Expression<Func<ICommParam>> hysteresisPropertyAccessor = () => existingValue!.HysteresisParam;
            Expression<Func<ICommParam>> OPHighLimitPropertyAccessor = () => existingValue!.OPHighLimitParam;

            // Deserialize into existing instance.
            JsonParserUtility.ReadCommParamValue(pidSettingsJObj, serializer, setpointPropertyAccessor);
            JsonParserUtility.ReadCommParamValue(pidSettingsJObj, serializer, proportionalBandPropertyAccessor);
            JsonParserUtility.ReadCommParamValue(pidSettingsJObj, serializer, integralTimePropertyAccessor);
            JsonParserUtility.ReadCommParamValue(pidSettingsJObj, serializer, derivativeTimePropertyAccessor);
            JsonParserUtility.ReadCommParamValue(pidSettingsJObj, serializer, controlCycleTimePropertyAccessor);
            JsonParserUtility.ReadCommParamValue(pidSettingsJObj, serializer, manualResetPropertyAccessor);
            JsonParserUtility.ReadCommParamValue(pidSettingsJObj, serializer, hysteresisPropertyAccessor);
            JsonParserUtility.ReadCommParamValue(pidSettingsJObj, serializer, OPHighLimitPropertyAccessor);
        }

        // AlarmSettings
        if (jobj["AlarmSettings"] is JObject alarmSettingsJObj)
        {
            // AlarmSettings carries eight parameters, read in the same order in which WriteJson
            // writes them.
            Expression<Func<ICommParam>> alarmLowPropertyAccessor = () => existingValue!.AlarmLowParam;
            Expression<Func<ICommParam>> alarmHighPropertyAccessor = () => existingValue!.AlarmHighParam;
            Expression<Func<ICommParam>> alarmDeviationPropertyAccessor = () => existingValue!.AlarmDeviationParam;
            Expression<Func<ICommParam>> alarmFunctionPropertyAccessor = () => existingValue!.AlarmFunctionParam;
            Expression<Func<ICommParam>> alarmOptionPropertyAccessor = () => existingValue!.AlarmOptionParam;
            Expression<Func<ICommParam>> processOutputOnAlarmPropertyAccessor = () => existingValue!.ProcessOutputOnAlarmParam;
            Expression<Func<ICommParam>> standbyTimePropertyAccessor = () => existingValue!.StandbyTimeParam;
            Expression<Func<ICommParam>> alarmDelayTimePropertyAccessor = () => existingValue!.AlarmDelayTimeParam;

            // Deserialize into existing instance.
            JsonParserUtility.ReadCommParamValue(alarmSettingsJObj, serializer, alarmLowPropertyAccessor);
            JsonParserUtility.ReadCommParamValue(alarmSettingsJObj, serializer, alarmHighPropertyAccessor);
            JsonParserUtility.ReadCommParamValue(alarmSettingsJObj, serializer, alarmDeviationPropertyAccessor);
            JsonParserUtility.ReadCommParamValue(alarmSettingsJObj, serializer, alarmFunctionPropertyAccessor);
            JsonParserUtility.ReadCommParamValue(alarmSettingsJObj, serializer, alarmOptionPropertyAccessor);
            JsonParserUtility.ReadCommParamValue(alarmSettingsJObj, serializer, processOutputOnAlarmPropertyAccessor);
            JsonParserUtility.ReadCommParamValue(alarmSettingsJObj, serializer, standbyTimePropertyAccessor);
            JsonParserUtility.ReadCommParamValue(alarmSettingsJObj, serializer, alarmDelayTimePropertyAccessor);
        }

        // SensorTemperatureSettings
        if (jobj["SensorTemperatureSettings"] is JObject sensorTemperatureSettingsJObj)
        {
            // SensorTemperatureSettings carries four parameters, matching WriteJson's block of the
            // same name.
            Expression<Func<ICommParam>> sensorTypePropertyAccessor = () => existingValue!.SensorTypeParam;
            Expression<Func<ICommParam>> temperatureSettingsPropertyAccessor = () => existingValue!.TemperatureSettingsParam;
            Expression<Func<ICommParam>> temperatureOffsetPropertyAccessor = () => existingValue!.TemperatureOffsetParam;
            Expression<Func<ICommParam>> pvFilterStrengthPropertyAccessor = () => existingValue!.PVFilterStrengthParam;

            // Deserialize into existing instance.
            JsonParserUtility.ReadCommParamValue(sensorTemperatureSettingsJObj, serializer, sensorTypePropertyAccessor);
            JsonParserUtility.ReadCommParamValue(sensorTemperatureSettingsJObj, serializer, temperatureSettingsPropertyAccessor);
            JsonParserUtility.ReadCommParamValue(sensorTemperatureSettingsJObj, serializer, temperatureOffsetPropertyAccessor);
            JsonParserUtility.ReadCommParamValue(sensorTemperatureSettingsJObj, serializer, pvFilterStrengthPropertyAccessor);
        }

        // SpecialControl
        if (jobj["SpecialControl"] is JObject specialControlJObj)
        {
            // SpecialControl carries four parameters, mirrored one for one by WriteJson's
            // SpecialControl block.
            Expression<Func<ICommParam>> rateTemperaturePropertyAccessor = () => existingValue!.RateTemperatureParam;
            Expression<Func<ICommParam>> rateTimePropertyAccessor = () => existingValue!.RateTimeParam;
            Expression<Func<ICommParam>> gapPvSvParamPropertyAccessor = () => existingValue!.GapPvSvParam;
            Expression<Func<ICommParam>> extendedControlPropertyAccessor = () => existingValue!.ExtendedControlParam;

            // Deserialize into existing instance.
            JsonParserUtility.ReadCommParamValue(specialControlJObj, serializer, rateTemperaturePropertyAccessor);
            JsonParserUtility.ReadCommParamValue(specialControlJObj, serializer, rateTimePropertyAccessor);
            JsonParserUtility.ReadCommParamValue(specialControlJObj, serializer, gapPvSvParamPropertyAccessor);
            JsonParserUtility.ReadCommParamValue(specialControlJObj, serializer, extendedControlPropertyAccessor);
        }

        // Returns the same instance it received; JSON with none of the five groups returns that
        // instance unchanged.
        return existingValue!;
    }

    /// <summary>
    /// Emits all five groups every time, in the fixed order AutoTuningSettings, PIDSettings,
    /// AlarmSettings, SensorTemperatureSettings, SpecialControl. The group names must stay
    /// identical to the keys that ReadJson looks up, or written files will not read back.
    /// </summary>
    public override void WriteJson(
        JsonWriter writer,
        TempControllerComponent? value,
        JsonSerializer serializer
        )
    {
        // Opens the outer object, which the final WriteEndObject closes; every group is a property
        // inside it.
        writer.WriteStartObject();

        // AutoTuningSettings
        writer.WritePropertyName("AutoTuningSettings");
        // Each WritePropertyName and WriteStartObject pair needs its WriteEndObject before the
        // next group starts, or the next group would be written inside this one.
        writer.WriteStartObject();
        {
            // The bare block only limits the scope of these locals and writes nothing; the JSON
            // nesting comes from the WriteStartObject and WriteEndObject calls around it.
            Expression<Func<ICommParam>> tuningPIDPropertyAccessor = () => value!.TuningPIDParam;
            Expression<Func<ICommParam>> tuningPointPropertyAccessor = () => value!.TuningPointParam;

            // Whatever the helper writes lands in the group object just opened, so these calls
            // must stay between the group's WriteStartObject and WriteEndObject.
            JsonParserUtility.WriteCommParamValue(writer, serializer, tuningPIDPropertyAccessor);
            JsonParserUtility.WriteCommParamValue(writer, serializer, tuningPointPropertyAccessor);
        }
        writer.WriteEndObject();

        // PIDSettings
        writer.WritePropertyName("PIDSettings");
        writer.WriteStartObject();
        {
            // These are the same eight PID parameters, in the same order, as in ReadJson's
            // PIDSettings block.
            Expression<Func<ICommParam>> setpointPropertyAccessor = () => value!.SetValueParam;
            Expression<Func<ICommParam>> proportionalBandPropertyAccessor = () => value!.ProportionalBandParam;
            Expression<Func<ICommParam>> integralTimePropertyAccessor = () => value!.IntegralTimeParam;
            Expression<Func<ICommParam>> derivativeTimePropertyAccessor = () => value!.DerivativeTimeParam;
            Expression<Func<ICommParam>> controlCycleTimePropertyAccessor = () => value!.ControlCycleTimeParam;
            Expression<Func<ICommParam>> manualResetPropertyAccessor = () => value!.ManualResetParam;
            Expression<Func<ICommParam>> hysteresisPropertyAccessor = () => value!.HysteresisParam;
            Expression<Func<ICommParam>> OPHighLimitPropertyAccessor = () => value!.OPHighLimitParam;

            JsonParserUtility.WriteCommParamValue(writer, serializer, setpointPropertyAccessor);
            JsonParserUtility.WriteCommParamValue(writer, serializer, proportionalBandPropertyAccessor);
            JsonParserUtility.WriteCommParamValue(writer, serializer, integralTimePropertyAccessor);
            JsonParserUtility.WriteCommParamValue(writer, serializer, derivativeTimePropertyAccessor);
            JsonParserUtility.WriteCommParamValue(writer, serializer, controlCycleTimePropertyAccessor);
            JsonParserUtility.WriteCommParamValue(writer, serializer, manualResetPropertyAccessor);
            JsonParserUtility.WriteCommParamValue(writer, serializer, hysteresisPropertyAccessor);
            JsonParserUtility.WriteCommParamValue(writer, serializer, OPHighLimitPropertyAccessor);
        }
        // Ends PIDSettings, so AlarmSettings follows as a sibling property of the outer object.
        writer.WriteEndObject();

        // AlarmSettings
        writer.WritePropertyName("AlarmSettings");
        writer.WriteStartObject();
        {
            // These are the same eight alarm parameters, in the same order, as in ReadJson's
            // AlarmSettings block.
            Expression<Func<ICommParam>> alarmLowPropertyAccessor = () => value!.AlarmLowParam;
            Expression<Func<ICommParam>> alarmHighPropertyAccessor = () => value!.AlarmHighParam;
            Expression<Func<ICommParam>> alarmDeviationPropertyAccessor = () => value!.AlarmDeviationParam;
            Expression<Func<ICommParam>> alarmFunctionPropertyAccessor = () => value!.AlarmFunctionParam;
            Expression<Func<ICommParam>> alarmOptionPropertyAccessor = () => value!.AlarmOptionParam;
            Expression<Func<ICommParam>> processOutputOnAlarmPropertyAccessor = () => value!.ProcessOutputOnAlarmParam;
            Expression<Func<ICommParam>> standbyTimePropertyAccessor = () => value!.StandbyTimeParam;
            Expression<Func<ICommParam>> alarmDelayTimePropertyAccessor = () => value!.AlarmDelayTimeParam;

            JsonParserUtility.WriteCommParamValue(writer, serializer, alarmLowPropertyAccessor);
            JsonParserUtility.WriteCommParamValue(writer, serializer, alarmHighPropertyAccessor);
            JsonParserUtility.WriteCommParamValue(writer, serializer, alarmDeviationPropertyAccessor);
            JsonParserUtility.WriteCommParamValue(writer, serializer, alarmFunctionPropertyAccessor);
            JsonParserUtility.WriteCommParamValue(writer, serializer, alarmOptionPropertyAccessor);
            JsonParserUtility.WriteCommParamValue(writer, serializer, processOutputOnAlarmPropertyAccessor);
            JsonParserUtility.WriteCommParamValue(writer, serializer, standbyTimePropertyAccessor);
            JsonParserUtility.WriteCommParamValue(writer, serializer, alarmDelayTimePropertyAccessor);
        }
        writer.WriteEndObject();

        // SensorTemperatureSettings
        writer.WritePropertyName("SensorTemperatureSettings");
        writer.WriteStartObject();
        {
            // These are the same four parameters as in ReadJson's SensorTemperatureSettings block.
            Expression<Func<ICommParam>> sensorTypePropertyAccessor = () => value!.SensorTypeParam;
            Expression<Func<ICommParam>> temperatureSettingsPropertyAccessor = () => value!.TemperatureSettingsParam;
            Expression<Func<ICommParam>> temperatureOffsetPropertyAccessor = () => value!.TemperatureOffsetParam;
            Expression<Func<ICommParam>> pvFilterStrengthPropertyAccessor = () => value!.PVFilterStrengthParam;

            JsonParserUtility.WriteCommParamValue(writer, serializer, sensorTypePropertyAccessor);
            JsonParserUtility.WriteCommParamValue(writer, serializer, temperatureSettingsPropertyAccessor);
            JsonParserUtility.WriteCommParamValue(writer, serializer, temperatureOffsetPropertyAccessor);
            JsonParserUtility.WriteCommParamValue(writer, serializer, pvFilterStrengthPropertyAccessor);
        }
        writer.WriteEndObject();

        // SpecialControl
        writer.WritePropertyName("SpecialControl");
        writer.WriteStartObject();
        {
            // These are the same four parameters as in ReadJson's SpecialControl block.
            Expression<Func<ICommParam>> rateTemperaturePropertyAccessor = () => value!.RateTemperatureParam;
            Expression<Func<ICommParam>> rateTimePropertyAccessor = () => value!.RateTimeParam;
            Expression<Func<ICommParam>> gapPvSvParamPropertyAccessor = () => value!.GapPvSvParam;
            Expression<Func<ICommParam>> extendedControlPropertyAccessor = () => value!.ExtendedControlParam;

            JsonParserUtility.WriteCommParamValue(writer, serializer, rateTemperaturePropertyAccessor);
            JsonParserUtility.WriteCommParamValue(writer, serializer, rateTimePropertyAccessor);
            JsonParserUtility.WriteCommParamValue(writer, serializer, gapPvSvParamPropertyAccessor);
            JsonParserUtility.WriteCommParamValue(writer, serializer, extendedControlPropertyAccessor);
        }
        writer.WriteEndObject();

        // Closes the outer object; nothing else is written at the top level.
        writer.WriteEndObject();
    }
}
