/*
 * Extends IParam and ICommParam. The first helpers read ParamInfo metadata stored in Tag, the
 * async helpers move the project value to and from the device, and GetUnitValue formats the online
 * value according to the global DisplayModeManager mode. SetProjectRawValue routes setter failures
 * to SetProjectValueExceptionAction, and SynchronizationWriteAsync relies on it to restore the
 * previous project value when a write fails.
 */
using Common.SolmetorParam;
using Common.SolmetorParam.Converters;
using Common.SolmetorParam.Enumerations;
using Common.SolmetorParam.Utilities;
using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using IOGuide2.Core.Utilities;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace IOGuide2.Core.Extensions
{
    public static class ParamExtensions
    {
        /// <summary>
        /// Receives exceptions thrown by the ProjectRawValue setter; if it is unset, they are
        /// discarded.
        /// </summary>
        public static Action<Exception> SetProjectValueExceptionAction { get; set; }

        public static string GetChannelType(this IParam param)
        {
            return (param.Tag as ParamInfo)?.ChannelType;
        }

        public static int GetByteOffset(this IParam param)
        {
            // Returns 0 when Tag holds no ParamInfo, which cannot be told apart from a real offset
            // of zero.
            return (param.Tag as ParamInfo)?.ByteOffset ?? 0;
        }

        public static VariableSize? GetVariableSize(this IParam param)
        {
            return (param.Tag as ParamInfo)?.VariableSize;
        }

        public static string? GetDefaultUnit(this IParam param) 
        {
            return (param.Tag as ParamInfo)?.Unit;
        }

        public static IConverter? GetDefaultConverter(this IParam param)
        {
            return (param.Tag as ParamInfo)?.Converter;
        }

        public static async Task ReadAsync(this ICommParam commParam, CancellationToken cancelToken)
        {
            await commParam.ReadOnlineValueAsync(cancelToken);
        }

        public static async Task WriteAsync(this ICommParam commParam, CancellationToken cancelToken, bool readAfterWrite = true)
        {
            // Sends the local project value, not the online value, and passes readAfterWrite,
            // which is true unless given.
            await commParam.WriteOnlineValueAsync(commParam.ProjectRawValue, cancelToken, readAfterWrite);
        }

        /// <summary>
        /// Expects the caller to have already set the new project value and to pass the previous
        /// one in oldValue.
        /// </summary>
        public static async Task SynchronizationWriteAsync(this ICommParam commParam, object oldValue, CancellationToken cancelToken)
        {
            if (commParam is not null)
            {
                try
                {
                    var rootParam = commParam.GetRootCommParam();
                    // The whole root parameter is written, not just this one.
                    await rootParam.WriteAsync(cancelToken);
                }
                catch
                {
                    // Restoring goes through SetProjectRawValue, which does not throw, so the
                    // original write exception is rethrown unchanged.
                    commParam.SetProjectRawValue(oldValue);
                    throw;
                }
            }
        }

        public static void SetProjectRawValue(this ICommParam commParam, object value)
        {
            if (commParam is not null)
            {
                try
                {
                    commParam.ProjectRawValue = value;
                }
                catch (Exception ex)
                {
                    SetProjectValueExceptionAction?.Invoke(ex);
                }
            }
        }

        public static void ResetToDefault(this ICommParam commParam)
        {
            commParam.SetProjectRawValue(commParam.DefaultValue);
        }

        public static string GetUnitValue(this ICommParam commParam)
        {
            if (commParam.Representation == Representation.EnumUI)
            {
                return commParam.OnlineEnumValue;
            }
            else
            {
                return GetUnitValue(SingletonBase<DisplayModeManager>.This.DisplayMode, commParam.OnlineValue, commParam.OnlineValueUnit);
            }
        }

        public static string GetUnitValue(DisplayMode displayMode, object value, string unit)
        {
            // Converted mode appends the unit: value 12.5 with unit mA gives "12.5mA", while any
            // other mode gives "12.5".
            if (displayMode == DisplayMode.Converted)
                return $"{value}{unit}";
            else
                return $"{value}";
        }
    }
}
