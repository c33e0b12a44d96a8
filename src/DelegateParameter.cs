/*
 * Stores one serialized argument for a reflected call as a type tag plus either a string or an
 * object reference, and turns it back into a boxed value with GetValue. The static Serialize and
 * Deserialize pairs convert between values and the stored string. TypesComparer checks whether a
 * tag fits a reflected parameter type.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

[Serializable]
public class DelegateParameter
{
    public enum DelegateParameterTypeEnum
    {
        Integer = 0,
        Boolean,
        Float,
        String,
        ObjectReference,
    };

    public DelegateParameterTypeEnum type;
    public UnityEngine.Object serializedObjectReference;
    public string serializedValue;

    public object GetValue()
    {
        // Returns a boxed int, bool or float, the raw string (which may be null), or the object
        // reference; an unknown tag gives null.
        switch(type)
        {
            case DelegateParameterTypeEnum.Integer:
                return DeserializeIntValue(serializedValue);
            case DelegateParameterTypeEnum.Boolean:
                return DeserializeBoolValue(serializedValue);
            case DelegateParameterTypeEnum.Float:
                return DeserializeFloatValue(serializedValue);
            case DelegateParameterTypeEnum.String:
                return serializedValue;
            case DelegateParameterTypeEnum.ObjectReference:
                return serializedObjectReference;
            default:
                return null;


        }
    }
    public static DelegateParameterTypeEnum[] GetTypesArray()
    {
        // Values come in declared order: Integer, Boolean, Float, String, ObjectReference.
        return Enum.GetValues(typeof(DelegateParameterTypeEnum)).Cast<DelegateParameterTypeEnum>().ToArray();
    }
    public static string SerializeIntValue(int value)
    {
        return Convert.ToString(value);
    }

    public static int DeserializeIntValue(string value)
    {
        // Null or empty text reads as 0; non-numeric text makes Convert.ToInt32 throw a
        // FormatException.
        return string.IsNullOrEmpty(value) ? 0 : Convert.ToInt32(value);
    }

    public static string SerializeBoolValue(bool value)
    {
        // Writes "True" or "False", which Convert.ToBoolean reads back case-insensitively.
        return Convert.ToString(value);
    }

    public static bool DeserializeBoolValue(string value)
    {
        // Null or empty text reads as false.
        return string.IsNullOrEmpty(value) ? false : Convert.ToBoolean(value);
    }

    public static string SerializeFloatValue(float value)
    {
        // Invariant culture, so "1.5" reads the same on every machine.
        return Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    public static float DeserializeFloatValue(string value)
    {
        // Null or empty text gives 0; e.g. "1.5" gives 1.5f.
        return string.IsNullOrEmpty(value) ? 0 : Convert.ToSingle(value, CultureInfo.InvariantCulture);
    }

    public static bool TypesComparer(DelegateParameterTypeEnum t1, Type t2)
    {
        switch(t1)
        {
            case DelegateParameterTypeEnum.Integer:
                return t2 == typeof(int);
            case DelegateParameterTypeEnum.Boolean:
                return t2 == typeof(bool);
            case DelegateParameterTypeEnum.Float:
                return t2 == typeof(float);
            case DelegateParameterTypeEnum.String:
                return t2 == typeof(string);
            case DelegateParameterTypeEnum.ObjectReference:
                // Accepts UnityEngine.Object and any subclass, e.g. GameObject or Transform; every
                // other tag needs an exact type match, so long does not match Integer.
                return t2 == typeof(UnityEngine.Object) || t2.IsSubclassOf(typeof(UnityEngine.Object));
            default:
                return false;
        }
    }
}
