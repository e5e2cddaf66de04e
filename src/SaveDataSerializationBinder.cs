using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

/// <summary>
/// Resolves the $type names that a save carries only to the game's own types, Unity's types, and
/// the generic collections and arrays built from them, so a save file cannot name any other type.
/// </summary>
public class SaveDataSerializationBinder : ISerializationBinder
{
    private readonly DefaultSerializationBinder defaultBinder = new DefaultSerializationBinder();

    public Type BindToType(string assemblyName, string typeName)
    {
        Type type = defaultBinder.BindToType(assemblyName, typeName);
        if (!IsSaveType(type))
        {
            throw new JsonSerializationException("A save may not name the type " + typeName);
        }
        return type;
    }

    public void BindToName(Type serializedType, out string assemblyName, out string typeName)
    {
        defaultBinder.BindToName(serializedType, out assemblyName, out typeName);
    }

    private static bool IsSaveType(Type type)
    {
        if (type.IsArray)
        {
            return IsSaveType(type.GetElementType());
        }

        bool isGameType = type.Assembly == typeof(GameData).Assembly || type.Assembly == typeof(Vector3).Assembly;
        if (type.IsGenericType)
        {
            return (isGameType || type.Namespace == "System.Collections.Generic") && type.GetGenericArguments().All(IsSaveType);
        }
        return isGameType || type.IsPrimitive || type == typeof(string);
    }
}
