// Stand-in for the Unity engine (UnityEngine.JsonUtility): fills and writes the fields that the
// engine serializes (public or [SerializeField], not [NonSerialized]; nested [Serializable] classes
// and structs, one-dimensional arrays and List<T>, enums as numbers, engine structs such as Vector3
// by their fields). Missing JSON members leave fields as they are; unknown members are ignored.
// Parsing uses System.Text.Json's JsonDocument.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public static class JsonUtility
	{
		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
			using (JsonDocument doc = Parse(json))
			{
				if (doc.RootElement.ValueKind != JsonValueKind.Object)
					throw new ArgumentException("JSON must represent an object type.");
				// Any type is built here, including one derived from UnityEngine.Object such as a
				// MonoBehaviour or ScriptableObject, which is then filled; Unity's FromJson throws
				// an ArgumentException for those types and only FromJsonOverwrite can fill them.
				object obj = JsonValues.NewInstance(type);
				obj = JsonValues.Populate(obj, doc.RootElement, null);
				return obj;
			}
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (string.IsNullOrEmpty(json)) return;
			if (objectToOverwrite == null) throw new ArgumentNullException("objectToOverwrite");
			using (JsonDocument doc = Parse(json))
			{
				if (doc.RootElement.ValueKind != JsonValueKind.Object)
					throw new ArgumentException("JSON must represent an object type.");
				JsonValues.Populate(objectToOverwrite, doc.RootElement, null);
			}
		}

		public static string ToJson(object obj) { return ToJson(obj, false); }

		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return string.Empty;
			using (MemoryStream ms = new MemoryStream())
			{
				using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
					JsonValues.WriteObject(w, obj);
				return Encoding.UTF8.GetString(ms.ToArray());
			}
		}

		static JsonDocument Parse(string json)
		{
			return JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
		}
	}

	/// <summary>Reading and writing of serialized values, shared by JsonUtility and the view loader.</summary>
	internal static class JsonValues
	{
		/// <summary>Resolves a JSON string into a UnityEngine.Object of the given type (views' references); may be null.</summary>
		internal delegate bool ObjectResolver(JsonElement value, Type type, out object result);

		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

		internal static FieldInfo[] SerializedFields(Type type)
		{
			FieldInfo[] r;
			if (s_Fields.TryGetValue(type, out r)) return r;
			List<Type> chain = new List<Type>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
			List<FieldInfo> list = new List<FieldInfo>();
			foreach (Type t in chain)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (Cloner.IsSerializedField(f)) list.Add(f);
			r = list.ToArray();
			s_Fields[type] = r;
			return r;
		}

		internal static object NewInstance(Type type)
		{
			if (type.IsValueType) return Activator.CreateInstance(type);
			try { return Activator.CreateInstance(type, true); }
			catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(type); }
		}

		internal static object Populate(object obj, JsonElement e, ObjectResolver resolver)
		{
			foreach (FieldInfo f in SerializedFields(obj.GetType()))
			{
				JsonElement v;
				if (!e.TryGetProperty(f.Name, out v)) continue;
				f.SetValue(obj, Convert(v, f.FieldType, f.GetValue(obj), resolver));
			}
			ISerializationCallbackReceiver r = obj as ISerializationCallbackReceiver;
			if (r != null) r.OnAfterDeserialize();
			return obj;
		}

		internal static object Convert(JsonElement e, Type t, object current, ObjectResolver resolver)
		{
			if (typeof(Object).IsAssignableFrom(t))
			{
				object o;
				if (resolver != null && resolver(e, t, out o)) return o;
				return null;
			}
			if (t == typeof(string))
				return e.ValueKind == JsonValueKind.Null ? null : e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
			if (t.IsEnum)
			{
				if (e.ValueKind == JsonValueKind.String) return Enum.Parse(t, e.GetString(), true);
				return Enum.ToObject(t, e.GetInt64());
			}
			if (t == typeof(bool))
			{
				if (e.ValueKind == JsonValueKind.True) return true;
				if (e.ValueKind == JsonValueKind.False) return false;
				if (e.ValueKind == JsonValueKind.Number) return e.GetDouble() != 0;
				return false;
			}
			if (t.IsPrimitive)
			{
				if (e.ValueKind == JsonValueKind.Number)
				{
					if (t == typeof(float)) return e.GetSingle();
					if (t == typeof(double)) return e.GetDouble();
					if (t == typeof(long)) return e.GetInt64();
					if (t == typeof(ulong)) return e.GetUInt64();
					if (t == typeof(char)) return (char)e.GetInt32();
					long l;
					if (e.TryGetInt64(out l)) return System.Convert.ChangeType(l, t, CultureInfo.InvariantCulture);
					return System.Convert.ChangeType(Math.Truncate(e.GetDouble()), t, CultureInfo.InvariantCulture);
				}
				if (e.ValueKind == JsonValueKind.String)
				{
					string s = e.GetString();
					if (t == typeof(char)) return s.Length > 0 ? s[0] : '\0';
					return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
				}
				return Activator.CreateInstance(t);
			}
			if (t.IsArray)
			{
				Type et = t.GetElementType();
				if (e.ValueKind != JsonValueKind.Array) return Array.CreateInstance(et, 0);
				Array a = Array.CreateInstance(et, e.GetArrayLength());
				int i = 0;
				foreach (JsonElement item in e.EnumerateArray()) a.SetValue(Convert(item, et, null, resolver), i++);
				return a;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type et = t.GetGenericArguments()[0];
				IList l = (IList)Activator.CreateInstance(t);
				if (e.ValueKind == JsonValueKind.Array)
					foreach (JsonElement item in e.EnumerateArray()) l.Add(Convert(item, et, null, resolver));
				return l;
			}
			// struct or class: an object of fields, or (engine structs such as Vector3, Color) an array of numbers.
			if (e.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : NewInstance(t);
			object target = current != null && !t.IsValueType ? current : NewInstance(t);
			if (e.ValueKind == JsonValueKind.Array)
			{
				FieldInfo[] fs = SerializedFields(t);
				int i = 0;
				foreach (JsonElement item in e.EnumerateArray())
				{
					if (i >= fs.Length) break;
					fs[i].SetValue(target, Convert(item, fs[i].FieldType, null, resolver));
					i++;
				}
				return target;
			}
			if (e.ValueKind == JsonValueKind.Object) return Populate(target, e, resolver);
			return target;
		}

		// ---- writing ----
		internal static void WriteObject(Utf8JsonWriter w, object obj)
		{
			ISerializationCallbackReceiver r = obj as ISerializationCallbackReceiver;
			if (r != null) r.OnBeforeSerialize();
			w.WriteStartObject();
			foreach (FieldInfo f in SerializedFields(obj.GetType()))
			{
				w.WritePropertyName(f.Name);
				WriteValue(w, f.GetValue(obj), f.FieldType);
			}
			w.WriteEndObject();
		}

		static void WriteValue(Utf8JsonWriter w, object v, Type t)
		{
			if (typeof(Object).IsAssignableFrom(t))
			{
				Object o = v as Object;
				w.WriteStartObject();
				w.WriteNumber("instanceID", o == null ? 0 : o.GetInstanceID());
				w.WriteEndObject();
				return;
			}
			if (t == typeof(string)) { w.WriteStringValue((string)v ?? string.Empty); return; }
			if (t.IsEnum) { w.WriteNumberValue(System.Convert.ToInt64(v, CultureInfo.InvariantCulture)); return; }
			if (t == typeof(bool)) { w.WriteBooleanValue((bool)v); return; }
			if (t == typeof(float)) { w.WriteNumberValue((float)v); return; }
			if (t == typeof(double)) { w.WriteNumberValue((double)v); return; }
			if (t == typeof(ulong)) { w.WriteNumberValue((ulong)v); return; }
			if (t == typeof(char)) { w.WriteNumberValue((int)(char)v); return; }
			if (t.IsPrimitive) { w.WriteNumberValue(System.Convert.ToInt64(v, CultureInfo.InvariantCulture)); return; }
			if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
			{
				Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				w.WriteStartArray();
				if (v != null) foreach (object item in (IEnumerable)v) WriteValue(w, item, et);
				w.WriteEndArray();
				return;
			}
			if (v == null) v = NewInstance(t);
			WriteObject(w, v);
		}
	}
}
