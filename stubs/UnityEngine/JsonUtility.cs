// Stand-in for the Unity engine: UnityEngine.JsonUtility (public and [SerializeField] fields, as Unity's serializer
// picks them, written and read with System.Text.Json).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private const int MaxDepth = 10;

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return string.Empty;
            }
            JsonWriterOptions options = new JsonWriterOptions();
            // Utf8JsonWriter indents nested levels by two spaces, so pretty-printed text differs
            // from Unity's, which indents by four.
            options.Indented = prettyPrint;
            options.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
            using (MemoryStream stream = new MemoryStream())
            {
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, options))
                {
                    WriteFields(writer, obj, 0);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            }
            object result = EngineLoop.NewInstance(type);
            // Malformed text makes JsonDocument.Parse throw a JsonException, here and in
            // FromJsonOverwrite, where Unity throws an ArgumentException.
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                result = ReadFields(document.RootElement, result);
            }
            return result;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null)
            {
                throw new ArgumentNullException("objectToOverwrite");
            }
            if (string.IsNullOrEmpty(json))
            {
                return;
            }
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                ReadFields(document.RootElement, objectToOverwrite);
            }
        }

        // The fields Unity serializes: instance fields that are public or [SerializeField], not [NonSerialized],
        // not readonly, of a type it can serialize; base class fields first.
        private static List<FieldInfo> SerializedFields(Type type)
        {
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && !IsEngineClass(t); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            List<FieldInfo> fields = new List<FieldInfo>();
            foreach (Type t in chain)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false) || field.IsDefined(typeof(CompilerGeneratedAttribute), false))
                    {
                        continue;
                    }
                    if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), false))
                    {
                        continue;
                    }
                    if (IsSerializable(field.FieldType, true))
                    {
                        fields.Add(field);
                    }
                }
            }
            return fields;
        }

        // Engine classes (Object, MonoBehaviour, ...) hold no fields that the serializer writes for scripts.
        private static bool IsEngineClass(Type t)
        {
            return t.IsClass && t.Assembly == typeof(Object).Assembly && typeof(Object).IsAssignableFrom(t);
        }

        private static bool IsSerializable(Type type, bool allowCollection)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(LayerMask))
            {
                return type != typeof(IntPtr) && type != typeof(UIntPtr);
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return true;
            }
            Type element = ElementType(type);
            if (element != null)
            {
                return allowCollection && IsSerializable(element, false);
            }
            if (type.IsAbstract || type.IsInterface || type.IsGenericTypeDefinition || typeof(Delegate).IsAssignableFrom(type))
            {
                return false;
            }
            if (type.Assembly == typeof(Object).Assembly && type.IsValueType)
            {
                return true;
            }
            return type.IsDefined(typeof(SerializableAttribute), false) && !(type.IsGenericType && typeof(IDictionary).IsAssignableFrom(type));
        }

        private static Type ElementType(Type type)
        {
            if (type.IsArray)
            {
                return type.GetArrayRank() == 1 ? type.GetElementType() : null;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return type.GetGenericArguments()[0];
            }
            return null;
        }

        private static void WriteFields(Utf8JsonWriter writer, object obj, int depth)
        {
            writer.WriteStartObject();
            if (obj is LayerMask)
            {
                writer.WriteNumber("m_Bits", (LayerMask)obj);
            }
            else
            {
                foreach (FieldInfo field in SerializedFields(obj.GetType()))
                {
                    Type fieldType = field.FieldType;
                    if (depth >= MaxDepth && !fieldType.IsPrimitive && !fieldType.IsEnum && fieldType != typeof(string))
                    {
                        continue;
                    }
                    writer.WritePropertyName(field.Name);
                    WriteValue(writer, fieldType, field.GetValue(obj), depth);
                }
            }
            writer.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter writer, Type type, object value, int depth)
        {
            if (type == typeof(string))
            {
                writer.WriteStringValue((string)value ?? string.Empty);
            }
            else if (type == typeof(bool))
            {
                writer.WriteBooleanValue((bool)value);
            }
            else if (type.IsEnum)
            {
                writer.WriteNumberValue(Convert.ToInt64(value));
            }
            else if (type == typeof(float))
            {
                writer.WriteNumberValue((float)value);
            }
            else if (type == typeof(double))
            {
                writer.WriteNumberValue((double)value);
            }
            else if (type == typeof(char))
            {
                writer.WriteNumberValue((int)(char)value);
            }
            else if (type == typeof(ulong))
            {
                writer.WriteNumberValue((ulong)value);
            }
            else if (type.IsPrimitive)
            {
                writer.WriteNumberValue(Convert.ToInt64(value));
            }
            else if (typeof(Object).IsAssignableFrom(type))
            {
                Object reference = value as Object;
                writer.WriteStartObject();
                writer.WriteNumber("instanceID", reference != null ? reference.GetInstanceID() : 0);
                writer.WriteEndObject();
            }
            else if (ElementType(type) != null)
            {
                Type element = ElementType(type);
                writer.WriteStartArray();
                if (value != null)
                {
                    foreach (object item in (IEnumerable)value)
                    {
                        WriteValue(writer, element, item ?? NewInstanceOrNull(element), depth + 1);
                    }
                }
                writer.WriteEndArray();
            }
            else
            {
                // A null serializable class is written as a new instance, as Unity does.
                WriteFields(writer, value ?? EngineLoop.NewInstance(type), depth + 1);
            }
        }

        private static object NewInstanceOrNull(Type type)
        {
            if (type == typeof(string) || typeof(Object).IsAssignableFrom(type))
            {
                return null;
            }
            return EngineLoop.NewInstance(type);
        }

        private static object ReadFields(JsonElement element, object target)
        {
            // Only the root can reach this branch, since TryRead checks for an object before
            // recursing. A top-level array or plain value therefore leaves the target unchanged
            // here, where Unity throws an ArgumentException.
            if (element.ValueKind != JsonValueKind.Object)
            {
                return target;
            }
            if (target is LayerMask)
            {
                JsonElement bits;
                return element.TryGetProperty("m_Bits", out bits) && bits.ValueKind == JsonValueKind.Number ? (LayerMask)bits.GetInt32() : target;
            }
            foreach (FieldInfo field in SerializedFields(target.GetType()))
            {
                JsonElement value;
                if (!element.TryGetProperty(field.Name, out value))
                {
                    continue;
                }
                object current = field.GetValue(target);
                object read;
                if (TryRead(value, field.FieldType, current, out read))
                {
                    field.SetValue(target, read);
                }
            }
            return target;
        }

        private static bool TryRead(JsonElement value, Type type, object current, out object result)
        {
            result = null;
            try
            {
                if (type == typeof(string))
                {
                    if (value.ValueKind != JsonValueKind.String)
                    {
                        return false;
                    }
                    result = value.GetString();
                    return true;
                }
                if (type == typeof(bool))
                {
                    if (value.ValueKind != JsonValueKind.True && value.ValueKind != JsonValueKind.False)
                    {
                        return false;
                    }
                    result = value.GetBoolean();
                    return true;
                }
                if (type.IsEnum)
                {
                    if (value.ValueKind != JsonValueKind.Number)
                    {
                        return false;
                    }
                    result = Enum.ToObject(type, value.GetInt64());
                    return true;
                }
                if (type.IsPrimitive)
                {
                    if (value.ValueKind != JsonValueKind.Number)
                    {
                        return false;
                    }
                    result = type == typeof(float) || type == typeof(double)
                        ? Convert.ChangeType(value.GetDouble(), type)
                        : Convert.ChangeType(type == typeof(ulong) ? (object)value.GetUInt64() : value.GetInt64(), type);
                    return true;
                }
                if (typeof(Object).IsAssignableFrom(type))
                {
                    // References are not looked up again; an instance id of 0 clears the field.
                    JsonElement id;
                    if (value.ValueKind == JsonValueKind.Object && value.TryGetProperty("instanceID", out id) && id.ValueKind == JsonValueKind.Number && id.GetInt32() == 0)
                    {
                        result = null;
                        return true;
                    }
                    return false;
                }
                Type element = ElementType(type);
                if (element != null)
                {
                    if (value.ValueKind != JsonValueKind.Array)
                    {
                        return false;
                    }
                    List<object> items = new List<object>();
                    foreach (JsonElement item in value.EnumerateArray())
                    {
                        object read;
                        TryRead(item, element, NewInstanceOrNull(element), out read);
                        items.Add(read);
                    }
                    IList list;
                    if (type.IsArray)
                    {
                        Array array = Array.CreateInstance(element, items.Count);
                        for (int i = 0; i < items.Count; i++)
                        {
                            array.SetValue(items[i], i);
                        }
                        list = array;
                    }
                    else
                    {
                        list = (IList)Activator.CreateInstance(type);
                        foreach (object item in items)
                        {
                            list.Add(item);
                        }
                    }
                    result = list;
                    return true;
                }
                if (value.ValueKind != JsonValueKind.Object)
                {
                    return false;
                }
                result = ReadFields(value, current ?? EngineLoop.NewInstance(type));
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (OverflowException)
            {
                return false;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }
    }
}
