/*
 * Json.NET binder that writes types from a fixed list of assemblies as a bare type name with no
 * assembly, and resolves bare names by scanning those assemblies' loadable types. Generic types
 * and types from other assemblies go through Json.NET's default binder. When reading, a type
 * resolved that way must pass an allow-list. It must come from a listed assembly, or be an array
 * or generic type built only from value types, string, object and allowed types.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;

using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace IOGuide2.Core.SerializationBinders;

public class AssemblyTypeBinder : ISerializationBinder
{
    private readonly Assembly[] assemblies;
    private readonly DefaultSerializationBinder defaultBinder = new();

    public AssemblyTypeBinder(Assembly[] assemblies)
    {
        this.assemblies = assemblies ?? throw new ArgumentNullException(nameof(assemblies));
    }

    private Assembly? GetAssembly(Assembly assembly)
    {
        // Compares by reference, so the assembly is returned only if it is one of the listed
        // instances.
        return assemblies.SingleOrDefault(a => a == assembly);
    }

    private Type? GetType(string typeName)
    {
        // Matches on the simple Name only: no match gives null, and two loadable types sharing
        // that name across the assemblies make SingleOrDefault throw InvalidOperationException.
        return assemblies.SelectMany(GetLoadableTypes, (assembly, type) => new { assembly, type }).Where(a => a.type.Name == typeName).Select(a => a.type).SingleOrDefault();
    }

    // Types whose base type lives in an assembly that is not installed (a WPF type under Mono) are skipped.
    private static Type[] GetLoadableTypes(Assembly assembly)
    {
        try
        {
            return assembly.GetTypes();
        }
        catch (ReflectionTypeLoadException ex)
        {
            // ex.Types holds null for each type that failed to load, so those entries are filtered
            // out and the rest are kept.
            return ex.Types.Where(type => type != null).ToArray();
        }
    }

    private bool IsAllowedType(Type type)
    {
        if (type.IsArray)
        {
            return IsAllowedArgument(type.GetElementType()!);
        }

        if (type.IsGenericType)
        {
            // A generic type from outside the listed assemblies is still allowed if it implements
            // IEnumerable, e.g. List<T> or Dictionary<K,V>, provided every type argument is
            // allowed too.
            return (GetAssembly(type.Assembly) != null || typeof(IEnumerable).IsAssignableFrom(type))
                && type.GetGenericArguments().All(IsAllowedArgument);
        }

        return GetAssembly(type.Assembly) != null;
    }

    private bool IsAllowedArgument(Type type)
    {
        // Generic structs such as Nullable<T> or KeyValuePair<K,V> are judged by their arguments
        // rather than accepted as plain value types; e.g. KeyValuePair<string, object> passes.
        if (type.IsGenericType && type.IsValueType)
        {
            return type.GetGenericArguments().All(IsAllowedArgument);
        }

        return type.IsValueType || type == typeof(string) || type == typeof(object) || IsAllowedType(type);
    }

    public void BindToName(Type serializedType, out string? assemblyName, out string? typeName)
    {
        Assembly? assembly = GetAssembly(serializedType.Assembly);
        if (assembly != null)
        {
            // Generic types from the listed assemblies fall through to the default binder, so
            // their type arguments are written in full.
            if (!serializedType.IsGenericType)
            {
                assemblyName = null;
                typeName = serializedType.Name;
                return;
            }
        }

        defaultBinder.BindToName(serializedType, out assemblyName, out typeName);
    }

    public Type? BindToType(string? assemblyName, string typeName)
    {

        // Only names written without an assembly are tried by short name; if no type matches, the
        // default binder gets a null assembly name.
        if (assemblyName is null)
        {
            var mappedType = GetType(typeName);
            if (mappedType != null)
            {
                return mappedType;
            }
        }

        Type resolvedType = defaultBinder.BindToType(assemblyName, typeName);
        // Only types resolved by the default binder reach this check; short-name matches already
        // come from a listed assembly.
        if (!IsAllowedType(resolvedType))
        {
            throw new JsonSerializationException($"Type '{typeName}' is not allowed for deserialization.");
        }

        return resolvedType;
    }
}
