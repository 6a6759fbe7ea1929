/*
 * Holds the one Json.NET settings object used by the serialize, deserialize and deep-copy helpers.
 * Objects carry type names resolved through AssemblyTypeBinder, references are preserved, nulls
 * are left out, and extra converters handle enums as strings, versions, IP addresses and byte
 * arrays. DeepCopy clones by serializing and then deserializing, so a copy holds only what
 * survives that round trip.
 */
using System;
using System.Linq;
using System.Reflection;

using IOGuide2.Core.Models;
using IOGuide2.Core.SerializationBinders;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace IOGuide2.Core.Utilities;

public static class JsonUtility
{
    public static readonly JsonSerializerSettings Settings = new()
    {
        Formatting = Formatting.Indented,
        
        TypeNameHandling = TypeNameHandling.Objects,
        NullValueHandling = NullValueHandling.Ignore,
        PreserveReferencesHandling = PreserveReferencesHandling.Objects,
        ContractResolver = new IgnorePropertyContractResolver(),
        Converters =
        {
            new StringEnumConverter(),
            new VersionJsonConverter(),
            new IPAddressJsonConverter(),
            new ByteArrayJsonConverter(),
        },
        SerializationBinder = new AssemblyTypeBinder
        ([
            GetAssemblyByName("Common.SolmetorParam")!,
            GetAssemblyByName("IOGuide2.Core")!
        ]),
    };

    private static Assembly? GetAssemblyByName(string name)
    {
        return AppDomain.CurrentDomain.GetAssemblies().SingleOrDefault(assembly => assembly.GetName().Name == name);
    }

    public static string SerializeObject<T>(T obj, Formatting formatting = Formatting.Indented)
    {
        return JsonConvert.SerializeObject(obj, formatting, Settings);
    }

    public static T? DeserializeObject<T>(string json)
    {
        return JsonConvert.DeserializeObject<T>(json, Settings);
    }

    public static T? DeepCopy<T>(T obj)
    {
        // The intermediate JSON uses the default indented formatting and the same settings, so
        // type names and references round-trip.
        return DeserializeObject<T>(SerializeObject(obj));
    }
}
