/*
 * Makes deep copies of object graphs by reflection: DeepClone rejects null, then starts a
 * recursive CloneObject walk that shares one reference-keyed map from source objects to their
 * copies. Primitives, enums and strings come back as they are, while arrays get a new array whose
 * elements are each cloned. Other objects are created without a constructor, and every instance
 * field is copied by recursing into its value.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Reflection;

internal static class ObjectCloner
{
    /// <summary>
    /// Deep clone object.
    /// </summary>
    /// <typeparam name="T">Object type</typeparam>
    /// <param name="source">Object to clone</param>
    /// <returns>Cloned object (cast to T)</returns>
    public static T DeepClone<T>(T source)
    {
        // ReferenceEquals is used so that an overloaded == operator on T cannot change the null
        // check.
        if (ReferenceEquals(source, null))
        {
            throw new ArgumentNullException(StringDecoder.DecodeString("\x27a\x277\x27\x263\x27b\x277\x27\x265\x27.\x27a\x270\x27\x261\x27.\x270", 62725));
        }
        // Keying by reference equality keeps distinct objects that compare Equal apart, and gives
        // an object reached twice the same single copy.
        return (T)CloneObject(source, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
    }

    /// <summary>
    /// Deep clone object.
    /// </summary>
    /// <param name="source">Object to clone</param>
    /// <param name="clones">Clones already made, by source object</param>
    /// <returns>Cloned object</returns>
    static private Object CloneObject
    (Object source, Dictionary<object, object> clones)
    {
        for (; source != null; )
        {
            Type sourceType = source.GetType();

            for (; sourceType != null; )
            {
                Type sourceBaseType = sourceType;
                for (; sourceBaseType != null; )
                {
                    // Handle cloneable types
                    if (sourceBaseType.IsPrimitive || sourceBaseType.IsEnum || sourceBaseType == typeof(String))
                    {
                        // These values are returned without copying, since strings are immutable
                        // and primitives and enums are values.
                        return source;
                    }
                    break;
                }
                object clone;
                if (clones.TryGetValue(source, out clone))
                {
                    return clone;
                }
                for (; sourceBaseType.IsArray; )
                {
                    Type resultType = sourceType.GetElementType();

                    var sourceArray = source as Array;
                    var resultArray = Array.CreateInstance(resultType, sourceArray.Length);
                    // The array is registered before its elements are cloned, so an element that
                    // points back to this array gets the new array rather than recursing forever.
                    clones[source] = resultArray;
                    for (int i = 0; i < sourceArray.Length; i++)
                    {
                        resultArray.SetValue(CloneObject(sourceArray.GetValue(i), clones), i);
                    }

                    return resultArray;
                }

                if (!sourceBaseType.IsClass && !sourceBaseType.IsValueType)
                {
                    return source;
                }
                // Handle everything else
                // This handles subclasses, structs, and classes
                var result = RuntimeHelpers.GetUninitializedObject(source.GetType());
                // The object is registered before its fields are walked, so a cycle such as a.Next
                // == b and b.Next == a ends at the copy already in the map.
                clones[source] = result;
                var fields = new List<FieldInfo>();
                // DeclaredOnly is used on each type up the base chain because private fields of
                // base classes are not returned when only the runtime type is queried.
                for (Type fieldOwner = sourceType; fieldOwner != null; fieldOwner = fieldOwner.BaseType)
                    fields.AddRange(fieldOwner.GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly));

                for (int i = 0; i < fields.Count; i++)
                {
                    var sourceField = fields[i];
                    var sourceValue = sourceField.GetValue(source);
                    // Null field values are skipped, so those fields keep the default null from
                    // GetUninitializedObject.
                    for (;sourceValue != null;)
                    {
                        sourceField.SetValue(result, CloneObject(sourceValue, clones));
                        break;
                    }
                }
                return result;
            }
            break;
        }
        return source;
    }
}
