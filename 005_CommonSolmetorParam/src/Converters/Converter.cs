/*
 * Bridges the object-typed IConverter calls to typed Convert and ConvertBack overrides. The
 * incoming object is coerced to TSource or TTarget with Convert.ChangeType, and both the coerced
 * and the original objects are passed on. Failures surface as SolmetorParamException.
 */
using System;
using Common.SolmetorParam.Exceptions;
using Newtonsoft.Json;

namespace Common.SolmetorParam.Converters
{
    public abstract class Converter<TSource, TTarget> : IConverter
    {
        public abstract TTarget Convert(IParam param, TSource value, object rawValue);
        public abstract TSource ConvertBack(IParam param, TTarget value, object rawValue);

        [JsonIgnore]
        public Type SourceType { get { return typeof(TSource); } }
        
        [JsonIgnore]
        public Type TargetType { get { return typeof(TTarget); } }

        object IConverter.Convert(IParam param, object value)
        {           
            try
            {
                // ChangeType returns a value unchanged when it already has the requested type, so
                // a non-IConvertible type such as byte[] works only in that case.
                return Convert(param, (TSource)System.Convert.ChangeType(value, SourceType), value);
            }
            catch (SolmetorParamException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Any other error, including a failed coercion, is wrapped as ConvertFailed with
                // the parameter name, the value and the destination type name.
                throw new SolmetorParamException(ex, ParameterCode.ConvertFailed, param.Name, value, TargetType.Name);
            }
        }

        object IConverter.ConvertBack(IParam param, object value)
        {
            try
            {
                return ConvertBack(param, (TTarget)System.Convert.ChangeType(value, TargetType), value);
            }
            catch (SolmetorParamException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new SolmetorParamException(ex, ParameterCode.ConvertFailed, param.Name, value, SourceType.Name);
            }
        }
    }
}
