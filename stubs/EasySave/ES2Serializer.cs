// Stand-in for Easy Save 2: the value writer and reader behind ES2 (JSON through System.Text.Json.Nodes)
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

// Primitives, strings and enums as JSON values; arrays and lists as arrays; dictionaries as arrays of
// [key, value]; other classes and structs as objects of their public fields; a Component as an object
// of the public settable properties and fields its own classes declare, loaded onto a new GameObject.
internal static class ES2Serializer
{
	public static JsonNode ToNode(object value, Type type)
	{
		if (value == null)
		{
			return null;
		}
		Type t = value.GetType();
		if (t == typeof(string))
		{
			return JsonValue.Create((string)value);
		}
		if (t == typeof(bool))
		{
			return JsonValue.Create((bool)value);
		}
		if (t == typeof(char))
		{
			return JsonValue.Create(value.ToString());
		}
		if (t.IsEnum)
		{
			return JsonValue.Create(Convert.ToInt64(value, CultureInfo.InvariantCulture));
		}
		if (t.IsPrimitive || t == typeof(decimal))
		{
			// NaN and infinities are stored as 0, unlike Easy Save 2, whose binary writer keeps
			// them.
			return JsonNode.Parse(Convert.ToString(value, CultureInfo.InvariantCulture) is string s && IsJsonNumber(s) ? s : "0");
		}
		if (t == typeof(byte[]))
		{
			return JsonValue.Create(Convert.ToBase64String((byte[])value));
		}
		if (t == typeof(DateTime))
		{
			return JsonValue.Create(((DateTime)value).ToBinary());
		}
		if (value is IDictionary)
		{
			JsonArray pairs = new JsonArray();
			foreach (DictionaryEntry e in (IDictionary)value)
			{
				pairs.Add(new JsonArray(ToNode(e.Key, typeof(object)), ToNode(e.Value, typeof(object))));
			}
			return pairs;
		}
		if (value is IList)
		{
			JsonArray items = new JsonArray();
			foreach (object item in (IList)value)
			{
				items.Add(ToNode(item, typeof(object)));
			}
			return items;
		}
		// Any other class or struct is stored here through its public members. Easy Save 2 accepts
		// only types it has an ES2Type for and throws on the rest.
		JsonObject obj = new JsonObject();
		foreach (MemberInfo m in Members(t))
		{
			FieldInfo f = m as FieldInfo;
			object v = f != null ? f.GetValue(value) : ((PropertyInfo)m).GetValue(value);
			obj[m.Name] = ToNode(v, f != null ? f.FieldType : ((PropertyInfo)m).PropertyType);
		}
		return obj;
	}

	public static object FromNode(JsonNode node, Type type)
	{
		if (node == null)
		{
			return type.IsValueType ? Activator.CreateInstance(type) : null;
		}
		if (type == typeof(string))
		{
			return node.GetValue<JsonElement>().ToString();
		}
		if (type == typeof(bool))
		{
			return node.GetValue<JsonElement>().GetBoolean();
		}
		if (type == typeof(char))
		{
			string s = node.GetValue<JsonElement>().GetString();
			return string.IsNullOrEmpty(s) ? '\0' : s[0];
		}
		if (type.IsEnum)
		{
			return Enum.ToObject(type, node.GetValue<JsonElement>().GetInt64());
		}
		if (type.IsPrimitive || type == typeof(decimal))
		{
			return Convert.ChangeType(decimal.Parse(node.GetValue<JsonElement>().GetRawText(), NumberStyles.Float, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
		}
		if (type == typeof(byte[]))
		{
			return Convert.FromBase64String(node.GetValue<JsonElement>().GetString());
		}
		if (type == typeof(DateTime))
		{
			return DateTime.FromBinary(node.GetValue<JsonElement>().GetInt64());
		}
		if (type.IsArray)
		{
			JsonArray items = (JsonArray)node;
			Type et = type.GetElementType();
			Array arr = Array.CreateInstance(et, items.Count);
			for (int i = 0; i < items.Count; i++)
			{
				arr.SetValue(FromNode(items[i], et), i);
			}
			return arr;
		}
		if (typeof(IDictionary).IsAssignableFrom(type))
		{
			Type[] args = type.IsGenericType ? type.GetGenericArguments() : new Type[] { typeof(object), typeof(object) };
			IDictionary dic = (IDictionary)Activator.CreateInstance(type);
			foreach (JsonNode pair in (JsonArray)node)
			{
				JsonArray kv = (JsonArray)pair;
				dic[FromNode(kv[0], args[0])] = FromNode(kv[1], args[1]);
			}
			return dic;
		}
		if (typeof(IList).IsAssignableFrom(type))
		{
			Type et = type.IsGenericType ? type.GetGenericArguments()[0] : typeof(object);
			IList list = (IList)Activator.CreateInstance(type);
			foreach (JsonNode item in (JsonArray)node)
			{
				list.Add(FromNode(item, et));
			}
			return list;
		}
		if (type == typeof(object))
		{
			return PlainValue(node);
		}
		object target;
		if (typeof(Component).IsAssignableFrom(type))
		{
			target = new GameObject(type.Name).AddComponent(type);
		}
		else
		{
			target = Activator.CreateInstance(type, true);
		}
		JsonObject obj = (JsonObject)node;
		foreach (MemberInfo m in Members(type))
		{
			JsonNode v;
			if (!obj.TryGetPropertyValue(m.Name, out v))
			{
				continue;
			}
			FieldInfo f = m as FieldInfo;
			if (f != null)
			{
				f.SetValue(target, FromNode(v, f.FieldType));
			}
			else
			{
				PropertyInfo p = (PropertyInfo)m;
				p.SetValue(target, FromNode(v, p.PropertyType));
			}
		}
		return target;
	}

	static object PlainValue(JsonNode node)
	{
		JsonElement e = node.GetValue<JsonElement>();
		switch (e.ValueKind)
		{
		case JsonValueKind.String:
			return e.GetString();
		case JsonValueKind.True:
			return true;
		case JsonValueKind.False:
			return false;
		case JsonValueKind.Number:
			long l;
			if (e.TryGetInt64(out l))
			{
				return l;
			}
			return e.GetDouble();
		default:
			return null;
		}
	}

	static bool IsJsonNumber(string s)
	{
		double d;
		return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d) && !double.IsNaN(d) && !double.IsInfinity(d);
	}

	static IEnumerable<MemberInfo> Members(Type t)
	{
		bool component = typeof(Component).IsAssignableFrom(t);
		foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !Storable(f.FieldType))
			{
				continue;
			}
			yield return f;
		}
		if (!component)
		{
			yield break;
		}
		foreach (PropertyInfo p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance))
		{
			Type owner = p.DeclaringType;
			if (owner == typeof(Component) || owner == typeof(UnityEngine.Object) || !typeof(Component).IsAssignableFrom(owner))
			{
				continue;
			}
			if (!p.CanRead || !p.CanWrite || p.GetIndexParameters().Length > 0 || p.GetSetMethod() == null)
			{
				continue;
			}
			Type pt = p.PropertyType;
			if (pt.IsPrimitive || pt.IsEnum || pt == typeof(string) || (pt.IsValueType && pt.Namespace == "UnityEngine"))
			{
				yield return p;
			}
		}
	}

	// references to scene objects are not kept: they would not exist on loading
	static bool Storable(Type t)
	{
		if (typeof(UnityEngine.Object).IsAssignableFrom(t))
		{
			return false;
		}
		return !typeof(Delegate).IsAssignableFrom(t);
	}
}
