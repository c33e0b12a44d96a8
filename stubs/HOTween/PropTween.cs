// Stand-in for HOTween: one tweened field or property of a target, reached by reflection.
using System;
using System.Reflection;
using UnityEngine;

namespace Holoville.HOTween.Core
{
    internal enum PropKind
    {
        Float,
        Int,
        Vector2,
        Vector3,
        Color,
        Euler,
        Quaternion
    }

    internal sealed class PropTween
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private readonly FieldInfo _field;
        private readonly PropertyInfo _property;
        private readonly PropKind _kind;
        private readonly float[] _end = new float[4];
        private readonly float[] _start = new float[4];
        private readonly float[] _change = new float[4];
        private readonly Quaternion _endRotation;
        private Quaternion _startRotation;
        internal readonly string name;

        private PropTween(string name, FieldInfo field, PropertyInfo property, PropKind kind, Quaternion endRotation)
        {
            this.name = name;
            _field = field;
            _property = property;
            _kind = kind;
            _endRotation = endRotation;
        }

        // Returns null when the target has no readable and writable member of that name and a tweenable type,
        // or the end value does not fit it. A shake on a Quaternion member always works on euler angles.
        internal static PropTween Create(object target, string name, object endValue, bool shake)
        {
            if (target == null || string.IsNullOrEmpty(name) || endValue == null)
            {
                return null;
            }
            FieldInfo field = null;
            PropertyInfo property = null;
            for (Type t = target.GetType(); t != null && field == null && property == null; t = t.BaseType)
            {
                foreach (PropertyInfo p in t.GetProperties(Flags))
                {
                    if (p.Name == name && p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0)
                    {
                        property = p;
                        break;
                    }
                }
                if (property == null)
                {
                    FieldInfo f = t.GetField(name, Flags);
                    if (f != null && !f.IsInitOnly && !f.IsLiteral)
                    {
                        field = f;
                    }
                }
            }
            if (field == null && property == null)
            {
                return null;
            }
            Type type = field != null ? field.FieldType : property.PropertyType;
            PropKind kind;
            Quaternion endRotation = Quaternion.identity;
            if (type == typeof(float))
            {
                kind = PropKind.Float;
            }
            else if (type == typeof(int))
            {
                kind = PropKind.Int;
            }
            else if (type == typeof(Vector2))
            {
                kind = PropKind.Vector2;
            }
            else if (type == typeof(Vector3))
            {
                kind = PropKind.Vector3;
            }
            else if (type == typeof(Color))
            {
                kind = PropKind.Color;
            }
            else if (type == typeof(Quaternion))
            {
                if (endValue is Quaternion)
                {
                    endRotation = (Quaternion)endValue;
                    if (shake)
                    {
                        endValue = endRotation.eulerAngles;
                        kind = PropKind.Euler;
                    }
                    else
                    {
                        kind = PropKind.Quaternion;
                    }
                }
                else
                {
                    kind = PropKind.Euler;
                }
            }
            else
            {
                // A member of any other type gives null in this stub, so it is not tweened.
                // HOTween also has plugins for further types, such as Vector4, Rect, string and
                // Color32.
                return null;
            }
            var prop = new PropTween(name, field, property, kind, endRotation);
            return prop.Pack(endValue, prop._end) ? prop : null;
        }

        // Reads the start value and works out the change; a shake's change is the swing, at least amplitude long.
        internal void Startup(object target, bool shake, float amplitude)
        {
            object current = Get(target);
            if (_kind == PropKind.Quaternion)
            {
                _startRotation = (Quaternion)current;
                return;
            }
            Pack(current, _start);
            float squared = 0f;
            for (int i = 0; i < 4; i++)
            {
                float d = _end[i] - _start[i];
                if (_kind == PropKind.Euler)
                {
                    // Each euler angle turns the short way round.
                    d = ((d % 360f) + 540f) % 360f - 180f;
                }
                _change[i] = d;
                squared += d * d;
            }
            float length = (float)Math.Sqrt(squared);
            if (shake && length > 0f && length < Math.Abs(amplitude))
            {
                float scale = Math.Abs(amplitude) / length;
                for (int i = 0; i < 4; i++)
                {
                    _change[i] *= scale;
                }
            }
        }

        // Writes start + change * factor.
        internal void Apply(object target, float factor)
        {
            if (_kind == PropKind.Quaternion)
            {
                Set(target, Quaternion.Slerp(_startRotation, _endRotation, factor));
                return;
            }
            float a = _start[0] + _change[0] * factor;
            float b = _start[1] + _change[1] * factor;
            float c = _start[2] + _change[2] * factor;
            float d = _start[3] + _change[3] * factor;
            switch (_kind)
            {
                case PropKind.Float:
                    Set(target, a);
                    break;
                case PropKind.Int:
                    Set(target, (int)Math.Round(a));
                    break;
                case PropKind.Vector2:
                    Set(target, new Vector2(a, b));
                    break;
                case PropKind.Vector3:
                    Set(target, new Vector3(a, b, c));
                    break;
                case PropKind.Color:
                    Set(target, new Color(a, b, c, d));
                    break;
                case PropKind.Euler:
                    Set(target, Quaternion.Euler(new Vector3(a, b, c)));
                    break;
            }
        }

        private object Get(object target)
        {
            return _field != null ? _field.GetValue(target) : _property.GetValue(target, null);
        }

        private void Set(object target, object value)
        {
            if (_field != null)
            {
                _field.SetValue(target, value);
            }
            else
            {
                _property.SetValue(target, value, null);
            }
        }

        private bool Pack(object value, float[] into)
        {
            Array.Clear(into, 0, into.Length);
            switch (_kind)
            {
                case PropKind.Float:
                case PropKind.Int:
                    if (value is IConvertible && !(value is string) && !(value is bool))
                    {
                        into[0] = Convert.ToSingle(value);
                        return true;
                    }
                    return false;
                case PropKind.Vector2:
                case PropKind.Vector3:
                    if (value is Vector3)
                    {
                        var v = (Vector3)value;
                        into[0] = v.x;
                        into[1] = v.y;
                        into[2] = _kind == PropKind.Vector3 ? v.z : 0f;
                        return true;
                    }
                    if (value is Vector2)
                    {
                        var v = (Vector2)value;
                        into[0] = v.x;
                        into[1] = v.y;
                        return true;
                    }
                    return false;
                case PropKind.Color:
                    if (value is Color32)
                    {
                        value = (Color)(Color32)value;
                    }
                    if (value is Color)
                    {
                        var c = (Color)value;
                        into[0] = c.r;
                        into[1] = c.g;
                        into[2] = c.b;
                        into[3] = c.a;
                        return true;
                    }
                    return false;
                case PropKind.Euler:
                    if (value is Quaternion)
                    {
                        value = ((Quaternion)value).eulerAngles;
                    }
                    if (value is Vector3)
                    {
                        var e = (Vector3)value;
                        into[0] = e.x;
                        into[1] = e.y;
                        into[2] = e.z;
                        return true;
                    }
                    return false;
                default:
                    return value is Quaternion;
            }
        }
    }
}
