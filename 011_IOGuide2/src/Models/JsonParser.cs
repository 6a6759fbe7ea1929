/*
 * Converts a saved project (project, its NA units, their IO expansion modules and those modules'
 * components) to and from JSON through Newtonsoft converters. Reading does not build objects from
 * scratch: each NA and IO is a clone from the product service, looked up by model name and
 * firmware version, and the saved name, raw parameter and output bytes, data size and component
 * state are then laid over it. Each WriteJson emits the property names its ReadJson looks up, so
 * the two sides must change together. A broken NA or IO inside a list is logged and skipped. A
 * byte-length mismatch is logged and leaves the clone's values in place.
 */
using CommonServiceLocator;
using IOGuide2.Core.Models;
using IOGuide2.Core.Services;
using IOGuide2.Core.Utilities;
using IOGuide2.Managers;
using IOGuide2.Services;
using IOGuide2.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace IOGuide2.Models
{
    internal class ProjectParser : JsonConverter<Project>
    {
        public override Project ReadJson(JsonReader reader, Type objectType, Project existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            var jObj = JObject.Load(reader);
            // Files without these properties still load: MonitoringInterval falls back to
            // MonitoringIntervalProperty.DefaultValue and PowerModuleConfigurationValidation falls
            // back to true.
            var monitoringInterval = jObj.GetValue<int>("MonitoringInterval", MonitoringIntervalProperty.DefaultValue);
            var powerModuleConfigurationValidation = jObj.GetValue<bool>("PowerModuleConfigurationValidation", true);

            var retProject = new Project()
            {
                MonitoringInterval = monitoringInterval,
                PowerModuleConfigurationValidation = powerModuleConfigurationValidation
            };

            // Each NA is deserialized on its own. If one fails, it is logged and left out, and the
            // remaining NAs still load.
            foreach (var naProj in jObj["NAList"])
            {
                try
                {
                    var na = serializer.Deserialize<SolmetorNA>(naProj.CreateReader());
                    // The NA is added through SolutionManager.AddNA rather than placed in NAList
                    // directly.
                    SolutionManager.This.AddNA(retProject, na, false);
                }
                catch (Exception ex)
                {
                    LogService.This.AddLog(ex, false);
                }
            }

            return retProject;
        }

        public override void WriteJson(JsonWriter writer, Project value, JsonSerializer serializer)
        {
            writer.WriteStartObject();

            {
                // The properties are written under the same names that ReadJson looks up.
                writer.WritePropertyName("MonitoringInterval");
                writer.WriteValue(value.MonitoringInterval);

                writer.WritePropertyName("PowerModuleConfigurationValidation");
                writer.WriteValue(value.PowerModuleConfigurationValidation);

                writer.WritePropertyName("NAList");
                writer.WriteStartArray();

                foreach (SolmetorNA na in value.NAList)
                {
                    serializer.Serialize(writer, na);
                }

                writer.WriteEndArray();
            }

            writer.WriteEndObject();
        }
    }

    internal class NAParser : JsonConverter<SolmetorNA>
    {
        /// <summary>
        /// This is resolved once, when the converter instance is created, so ServiceLocator must
        /// already be configured by then.
        /// </summary>
        private readonly IProductService _productService = ServiceLocator.Current.GetInstance<IProductService>();

        public override SolmetorNA ReadJson(JsonReader reader, Type objectType, SolmetorNA existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            // This is declared outside the try so the catch can name the model. It stays empty if
            // loading fails before ModelName is read.
            string modelName = string.Empty;

            try
            {
                var jObj = JObject.Load(reader);

                modelName = jObj.GetValue<string>("ModelName");
                var firmwareVersion = jObj.GetClass<Revision>(serializer, "FirmwareVersion");

                // The clone carries the catalogue defaults for this model and firmware. Anything
                // other than a SolmetorNA leads to NANotFound, which the outer catch wraps again
                // as NAParseFailed, so every failure here surfaces as NAParseFailed with the cause
                // inside.
                if (_productService.NAGetClone(modelName, firmwareVersion) is SolmetorNA retNA == true)
                {
                    retNA.Name = jObj.GetValue<string>("Name");
                    retNA.SetCommBus(jObj.GetClass<IModbusCommBus>(serializer, "CommBus"));

                    // SetParamData catches and logs its own errors, so a bad Parameters array
                    // still lets the IO slots load.
                    SetParamData(serializer, retNA, (JArray)jObj["Parameters"]);

                    // This uses the same skip-and-log handling per IO module as the project-level
                    // NA loop.
                    foreach (var ioProject in jObj["IOExpansionSlot"])
                    {
                        try
                        {
                            var io = serializer.Deserialize<SolmetorIO>(ioProject.CreateReader());
                            retNA.IOExpansionSlot.Add(io);
                        }
                        catch (Exception ex)
                        {
                            LogService.This.AddLog(ex, false);
                        }
                    }

                    return retNA;
                }
                else
                {
                    throw new SolmetorException(ProductServiceCode.NANotFound, ModuleUtility.ToFormattedString(modelName, firmwareVersion));
                }
            }
            catch (Exception ex)
            {
                throw new SolmetorException(ex, SolutionManagerCode.NAParseFailed, modelName);
            }
        }

        public override void WriteJson(JsonWriter writer, SolmetorNA value, JsonSerializer serializer)
        {
            writer.WriteStartObject();

            {
                writer.WritePropertyName("ModelName");
                writer.WriteValue(value.ModelName);

                writer.WritePropertyName("FirmwareVersion");
                serializer.Serialize(writer, value.FirmwareVersion);

                writer.WritePropertyName("Name");
                writer.WriteValue(value.Name);

                writer.WritePropertyName("CommBus");
                serializer.Serialize(writer, value.CommBus);

                writer.WritePropertyName("Parameters");
                writer.WriteStartArray();

                // Only editable parameters are written, in their order in Parameters. Each becomes
                // a byte array, which Newtonsoft writes as a base64 string. The reader matches
                // entries by index alone, so the editable set and its order must be the same when
                // the file is loaded.
                foreach (var cp in value.Parameters.Where(p => p.IsEditable).ToArray())
                {
                    serializer.Serialize(writer, Common.SolmetorParam.Utilities.ParamUtility.ValueToByteArray(cp.ProjectRawValue));
                }

                writer.WriteEndArray();

                writer.WritePropertyName("IOExpansionSlot");
                writer.WriteStartArray();

                foreach (SolmetorIO io in value.IOExpansionSlot)
                {
                    serializer.Serialize(writer, io);
                }

                writer.WriteEndArray();
            }

            writer.WriteEndObject();
        }

        /// <summary>
        /// This assigns the saved values to the clone's editable parameters by position. With 3
        /// editable parameters and 3 array entries, entry 0 goes to the first, and so on. With 2
        /// entries, ParamLengthMismatch is logged and nothing is applied. A null array is logged
        /// the same way. A failure partway through the loop keeps the parameters already set.
        /// </summary>
        private void SetParamData(JsonSerializer serializer, SolmetorNA na, JArray commParams)
        {
            try
            {
                if (commParams is null)
                {
                    throw new ArgumentNullException(nameof(commParams));
                }

                var solmetorParams = na.Parameters.Where(p => p.IsEditable).ToArray();

                if (commParams.Count != solmetorParams.Length)
                {
                    throw new SolmetorException(SolutionManagerCode.ParamLengthMismatch, na.DisplayName);
                }

                foreach (var (token, index) in commParams.Select((token, index) => (token, index)) )
                {
                    var paramData = serializer.Deserialize<byte[]>(token.CreateReader());
                    var commParam = solmetorParams[index];

                    if (commParam is not null)
                    {
                        // RawType tells ByteArrayToValue how to turn the stored bytes back into
                        // the parameter's value.
                        commParam.ProjectRawValue = Common.SolmetorParam.Utilities.ParamUtility.ByteArrayToValue(paramData, commParam.RawType);
                    }
                }
            }
            catch (Exception ex)
            {
                LogService.This.AddLog(ex, false);
            }
        }
    }

    internal class IOParser : JsonConverter<SolmetorIO>
    {
        /// <summary>
        /// Unlike NAParser, this looks up the product service on every call.
        /// </summary>
        public override SolmetorIO ReadJson(JsonReader reader, Type objectType, SolmetorIO existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            string modelName = string.Empty;

            try
            {
                var jObj = JObject.Load(reader);

                modelName = jObj.GetValue<string>("ModelName");
                var firmwareVersion = jObj.GetClass<Revision>(serializer, "FirmwareVersion");

                if (ServiceLocator.Current.GetInstance<IProductService>().IOGetClone(modelName, firmwareVersion) is SolmetorIO retIO == true)
                {
                    retIO.Name = jObj.GetValue<string>("Name");
                    // The setting defaults to false for files written without it.
                    retIO.ProcessImageLogging = jObj.GetValue<bool>("ProcessImageLogging", false);

                    // PrimaryPowerSetting is read only for models that allow power redundancy,
                    // which matches the condition WriteJson uses before writing it.
                    if (retIO.AllowPowerRedundancy is true)
                    {
                        retIO.PrimaryPowerSetting = jObj.GetEnumValue<PrimaryPowerSetting>("PrimaryPowerSetting");
                    }

                    if (retIO.Parameters is not null)
                    {
                        // For an IO the parameters are one byte block, not a per-parameter array
                        // as for an NA.
                        var paramData = jObj.GetClass<byte[]>(serializer, "Parameters");
                        SetParamData(retIO, paramData);
                    }

                    if (retIO.IODataSize is IVariableDataSize variableDataSize)
                    {
                        var valueObj = (JObject)jObj["IODataSize"];
                        // The variable data size reads its own properties from the nested
                        // IODataSize object. Update runs after Read so that it works on the loaded
                        // values.
                        variableDataSize.Read(valueObj, reader);
                        variableDataSize.Update();
                    }

                    if (retIO.Output is not null)
                    {
                        var outputData = jObj.GetClass<byte[]>(serializer, "Output");
                        SetOutputData(retIO, outputData);
                    }

                    // The loop runs to the clone's component count and fills each existing
                    // component in place by index. It never creates components from the JSON
                    // entries.
                    if (retIO.ComponentSlot.Any() is true)
                    {
                        var componentSlotProj = jObj["ComponentSlot"] as JArray;

                        if (componentSlotProj is not null)
                        {
                            var componentCount = retIO.Components.Count();

                            for (int i = 0; i < componentCount; i++)
                            {
                                using var componentReader = componentSlotProj[i].CreateReader();
                                JsonParserUtility.PopulateObject(retIO.Components[i], componentReader);
                            }
                        }
                    }

                    return retIO;
                }
                else
                {
                    // This is wrapped by the catch below into IOParseFailed carrying the model
                    // name, as in NAParser.
                    throw new SolmetorException(ProductServiceCode.IONotFound, ModuleUtility.ToFormattedString(modelName, firmwareVersion));
                }
            }
            catch (Exception ex)
            {
                throw new SolmetorException(ex, SolutionManagerCode.IOParseFailed, modelName);
            }
        }

        /// <summary>
        /// Optional properties are written under the same conditions ReadJson checks, so a round
        /// trip adds no property the clone does not have.
        /// </summary>
        public override void WriteJson(JsonWriter writer, SolmetorIO value, JsonSerializer serializer)
        {
            writer.WriteStartObject();

            {
                writer.WritePropertyName("ModelName");
                writer.WriteValue(value.ModelName);

                writer.WritePropertyName("FirmwareVersion");
                serializer.Serialize(writer, value.FirmwareVersion);

                writer.WritePropertyName("Name");
                writer.WriteValue(value.Name);

                writer.WritePropertyName("ProcessImageLogging");
                writer.WriteValue(value.ProcessImageLogging);

                if (value.AllowPowerRedundancy is true)
                {
                    writer.WritePropertyName("PrimaryPowerSetting");
                    // The enum is written as its name string, which GetEnumValue reads back.
                    writer.WriteValue(value.PrimaryPowerSetting.ToString());
                }

                if (value.Parameters is not null)
                {
                    writer.WritePropertyName("Parameters");
                    // The whole parameter block is written as raw bytes, which come out as one
                    // base64 string.
                    serializer.Serialize(writer, value.Parameters.ProjectRawValue);
                }

                if (value.Output is not null)
                {
                    writer.WritePropertyName("Output");
                    serializer.Serialize(writer, value.Output.ProjectRawValue);
                }

                if (value.IODataSize is IVariableDataSize variableDataSize)
                {
                    writer.WritePropertyName("IODataSize");
                    
                    // The object braces are written here, and Write fills in only the properties.
                    writer.WriteStartObject();
                    variableDataSize.Write(writer);
                    writer.WriteEndObject();
                }

                if (value.ComponentSlot.Any() is true)
                {
                    // The condition checks ComponentSlot, but the entries come from Components, in
                    // the same order ReadJson uses to restore them by index.
                    writer.WritePropertyName("ComponentSlot");
                    writer.WriteStartArray();

                    foreach (var component in value.Components)
                    {
                        serializer.Serialize(writer, component);
                    }

                    writer.WriteEndArray();
                }
            }

            writer.WriteEndObject();
        }

        /// <summary>
        /// The block is applied only when its length equals io.Parameters.Length exactly. For
        /// example, 6 saved bytes against an 8-byte block logs ParamLengthMismatch and keeps the
        /// defaults. A missing Parameters property yields a null array, whose exception is also
        /// logged.
        /// </summary>
        private void SetParamData(SolmetorIO io, byte[] paramData)
        {
            try
            {
                if (paramData.Length != io.Parameters.Length)
                {
                    throw new SolmetorException(SolutionManagerCode.ParamLengthMismatch, io.DisplayName);
                }

                io.Parameters.ProjectRawValue = paramData;
            }
            catch (Exception ex)
            {
                LogService.This.AddLog(ex, false);
            }
        }

        private void SetOutputData(SolmetorIO io, byte[] outputData)
        {
            try
            {
                // Because of the null-conditional, a null Output compares null with the data
                // length and is reported as a mismatch. Output does not reach the assignment
                // unless it is non-null and the lengths are equal.
                if (io.Output?.Length != outputData.Length)
                {
                    throw new SolmetorException(SolutionManagerCode.OutputLengthMismatch, io.DisplayName);
                }

                io.Output.ProjectRawValue = outputData;
            }
            catch (Exception ex)
            {
                LogService.This.AddLog(ex, false);
            }
        }
    }
}
