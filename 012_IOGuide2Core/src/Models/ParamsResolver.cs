/*
 * Dependency resolver that, when a source parameter's online or project value changes, picks the
 * enum set, unit and value converter the target parameter should use. Candidates come from each
 * source's current enum entry plus the target's own ParamInfo conversions. They are filtered by
 * exact type and ordered by Priority. A changed enum set is passed on to other ParamsResolvers on
 * the changed parameter that list this target as a source. The online and project handlers follow
 * the same steps on their own properties.
 */
using Common.SolmetorParam;
using Common.SolmetorParam.Conversions;
using Common.SolmetorParam.DependencyResolvers;
using IOGuide2.Core.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IOGuide2.Core.Models
{
  /// <summary>
  /// Make conversion about online value, kind of enum, unit. 
  /// Logic conversion for enum and unit is after the conversion of online value. 
  /// </summary>
  public class ParamsResolver : DependencyResolver<ICommParam>
  {
    public const string NAME = "Params";

    public ICommParam Target { get; }
    public ICommParam[] Sources { get; }

    public ParamsResolver(ICommParam target, ICommParam[] sources)
    {
      Target = target ?? throw new ArgumentNullException(nameof(target));
      Sources = sources ?? throw new ArgumentNullException(nameof(sources));
    }

    public override void OnOnlineValueChanged(ICommParam param)
    {
      EnumerationConversion relatedEnumConversion =
        GetOnlineValueConversion<EnumerationConversion>(Target, Sources);

      // Dependent resolvers run again only when the enum set actually differs from the one already
      // assigned.
      if (relatedEnumConversion != null &&
          Target.OnlineEnumSet != relatedEnumConversion.EnumSet)
      {
        Target.OnlineEnumSet = relatedEnumConversion.EnumSet;
        // Dependents are the changed parameter's own ParamsResolvers whose Sources include this
        // Target; they receive the original changed parameter.
        foreach (var resolver in GetDependentParamsResolvers(param, Target))
        {
          resolver.OnOnlineValueChanged(param);
        }
      }

      var unitConversion =
        GetOnlineValueConversion<UnitConversion>(Target, Sources);

      // If no unit conversion is found, the target goes back to its default unit instead of
      // keeping the previous one.
      if (unitConversion != null)
      {
        Target.OnlineValueUnit = unitConversion.Unit;
      }
      else
      {
        Target.OnlineValueUnit = Target.GetDefaultUnit();
      }

      var converterConversion =
        GetOnlineValueConversion<ConverterConversion>(Target, Sources);

      if (converterConversion != null)
      {
        // The bit shift is written onto the LinearConverter object carried by the conversion, and
        // it is set to 0 when no BitShiftConversion applies.
        if (converterConversion.Converter is LinearConverter lc)
        {
          lc.BitShift = GetOnlineValueConversion<BitShiftConversion>(Target, Sources)?.BitShift ?? 0;
        }

        Target.OnlineValueConverter = converterConversion.Converter;
      }
      else
      {
        // Without a converter conversion, the target falls back to its default converter.
        Target.OnlineValueConverter = Target.GetDefaultConverter();
      }
    }

    public override void OnProjectValueChanged(ICommParam param)
    {
      EnumerationConversion relatedEnumConversion =
        GetProjectValueConversion<EnumerationConversion>(Target, Sources);

      // This follows the same rule as the online path: the project enum set changes, and
      // dependents run, only when the set differs.
      if (relatedEnumConversion != null &&
          Target.ProjectEnumSet != relatedEnumConversion.EnumSet)
      {
        Target.ProjectEnumSet = relatedEnumConversion.EnumSet;
        foreach (var resolver in GetDependentParamsResolvers(param, Target))
        {
          resolver.OnProjectValueChanged(param);
        }
      }

      var unitConversion =
        GetProjectValueConversion<UnitConversion>(Target, Sources);

      if (unitConversion != null)
      {
        Target.ProjectValueUnit = unitConversion.Unit;
      }
      else
      {
        Target.ProjectValueUnit = Target.GetDefaultUnit();
      }

      var converterConversion =
        GetProjectValueConversion<ConverterConversion>(Target, Sources);

      if (converterConversion != null)
      {
        if (converterConversion.Converter is LinearConverter lc)
        {
          lc.BitShift = GetProjectValueConversion<BitShiftConversion>(Target, Sources)?.BitShift ?? 0;
        }

        Target.ProjectValueConverter = converterConversion.Converter;
      }
      else
      {
        Target.ProjectValueConverter = Target.GetDefaultConverter();
      }
    }
    private IEnumerable<ParamsResolver> GetDependentParamsResolvers(ICommParam param, ICommParam target)
    {
      // Returns null when the parameter or its resolver list is null.
      return param?.DependencyResolvers?
        .OfType<ParamsResolver>()
        .Where(x => x.Sources.Contains(target));
    }

    private IEnumerable<IConversion> GetTargetConversions(ICommParam target)
    {
      // Gets the conversions declared on the target itself, or none when its Tag is not a
      // ParamInfo.
      var conversions = (target?.Tag as ParamInfo)?.Conversions;
      return conversions ?? Enumerable.Empty<IConversion>();
    }

    private T GetOnlineValueConversion<T>(ICommParam target, IEnumerable<ICommParam> parameters) where T : class, IConversion
    {
      return GetConversion<T>(parameters,
        new Func<ICommParam, IEnumerable<IConversion>>(
          (ICommParam x) =>
          {
            var conversions = x.OnlineEnumEntry?.Conversions;
            // The target's conversions are appended once for each source, so an empty Sources
            // array finds nothing: the enum set stays as it is, and the unit and converter fall
            // back to their defaults.
            return (conversions ?? Enumerable.Empty<IConversion>()).Concat(GetTargetConversions(target));
          })
        );
    }

    private T GetProjectValueConversion<T>(ICommParam target, IEnumerable<ICommParam> parameters) where T : class, IConversion
    {
      return GetConversion<T>(parameters,
        new Func<ICommParam, IEnumerable<IConversion>>(
          (ICommParam x) =>
          {
            var conversions = x.ProjectEnumEntry?.Conversions;
            return (conversions ?? Enumerable.Empty<IConversion>()).Concat(GetTargetConversions(target));
          })
        );
    }

    private T GetConversion<T>(IEnumerable<ICommParam> parameters,
      Func<ICommParam, IEnumerable<IConversion>> conversionsFunc) where T : class, IConversion
    {
      if (parameters == null)
        return null;

      // Matches the exact runtime type, so subclasses of T are not picked. The lowest Priority
      // wins, and ties keep source order, with entry conversions ahead of the target's.
      var conversions =
        from parameter in parameters
        from option in conversionsFunc(parameter)
        where option.GetType() == typeof(T)
        orderby option.Priority
        select option;

      return conversions.FirstOrDefault() as T;
    }
  }
}
