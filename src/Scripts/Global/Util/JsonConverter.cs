// The game's own mapper between Hashtables (from NewJSON) and the data classes' [JsonField] fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

/// <summary>
/// Matches fields to keys by the Key of their JsonFieldAttribute. Reading runs FromJson, then Fill,
/// then Convert, and writing runs ToJson, then ToJsonFiled, then ToJsonValue; both recurse into
/// nested objects, arrays, lists and dictionaries.
/// </summary>
public static class JsonConverter
{
	/// <summary>
	/// DeclaredOnly together with the type walk in Fields lists each field once, under the type
	/// that declares it. NonPublic is needed because data classes keep their fields protected.
	/// </summary>
	private const BindingFlags FLAGS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	// Fills obj's [JsonField] fields from the table's keys; makes obj when it is null. Keys that are absent leave the field as it is.
	public static void FromJson<T>(Hashtable json, ref T obj)
	{
		if (json == null)
		{
			return;
		}
		if (obj == null)
		{
			obj = (T)Make(typeof(T));
		}
		// Filled through a box and copied back, so a struct T gets the new values too.
		object boxed = obj;
		Fill(json, boxed);
		obj = (T)boxed;
	}

	// a data class with no constructor that takes nothing starts with its fields empty
	private static object Make(Type type)
	{
		if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
		{
			return Activator.CreateInstance(type, true);
		}
		// Skips the constructor and field initializers, so string fields start as null rather than
		// string.Empty until a key fills them.
		return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
	}

	// Writes obj's [JsonField] fields into the table under their keys.
	public static void ToJsonFiled(object obj, ref Hashtable json)
	{
		if (json == null)
		{
			json = new Hashtable();
		}
		if (obj == null)
		{
			return;
		}
		foreach (KeyValuePair<FieldInfo, JsonFieldAttribute> pair in Fields(obj.GetType(), true))
		{
			// A key already in the table is overwritten, so in ToJson(object[]) a later object
			// wins over an earlier one with the same key.
			json[pair.Value.Key] = ToJsonValue(pair.Key.GetValue(obj));
		}
	}

	// The JSON text of the objects' [JsonField] fields, all in one object.
	public static string ToJson(object[] objs)
	{
		Hashtable json = new Hashtable();
		if (objs != null)
		{
			foreach (object obj in objs)
			{
				ToJsonFiled(obj, ref json);
			}
		}
		return Dorbetor.NewJSON.JsonEncode(json);
	}

	// The JSON text of obj's [JsonField] fields; withBase adds the fields its base classes declare.
	public static string ToJson(object obj, bool withBase)
	{
		Hashtable json = new Hashtable();
		if (obj != null)
		{
			foreach (KeyValuePair<FieldInfo, JsonFieldAttribute> pair in Fields(obj.GetType(), withBase))
			{
				json[pair.Value.Key] = ToJsonValue(pair.Key.GetValue(obj));
			}
		}
		return Dorbetor.NewJSON.JsonEncode(json);
	}

	// A JSON value (double, string, bool, Hashtable, ArrayList) as the given type; the type's default when it does not convert.
	public static object ConvertValue(object value, Type type)
	{
		try
		{
			return Convert(value, type);
		}
		catch (Exception)
		{
			// Any failure gives the default, e.g. "abc" to int fails the parse and gives 0.
			return type.IsValueType ? Activator.CreateInstance(type) : null;
		}
	}

	private static void Fill(Hashtable json, object obj)
	{
		foreach (KeyValuePair<FieldInfo, JsonFieldAttribute> pair in Fields(obj.GetType(), true))
		{
			string key = pair.Value.Key;
			// Only an absent key is skipped; a key present with a null value sets the field to
			// null or zero.
			if (!json.ContainsKey(key))
			{
				continue;
			}
			FieldInfo field = pair.Key;
			// The current value is passed so that a nested object is filled in place.
			object current = field.GetValue(obj);
			try
			{
				field.SetValue(obj, Convert(json[key], field.FieldType, current));
			}
			catch (Exception e)
			{
				// A value that does not convert is logged and leaves that field unchanged, and the
				// other fields still fill.
				AppDebug.LogWarning("JsonConverter: " + obj.GetType().Name + "." + field.Name + " <- " + key + ": " + e.Message);
			}
		}
	}

	private static List<KeyValuePair<FieldInfo, JsonFieldAttribute>> Fields(Type type, bool withBase)
	{
		List<KeyValuePair<FieldInfo, JsonFieldAttribute>> list = new List<KeyValuePair<FieldInfo, JsonFieldAttribute>>();
		List<Type> chain = new List<Type>();
		for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
		{
			// Inserting at the front puts base classes first, so their fields come before the
			// derived class's.
			chain.Insert(0, t);
			if (!withBase)
			{
				break;
			}
		}
		foreach (Type t in chain)
		{
			foreach (FieldInfo field in t.GetFields(FLAGS))
			{
				JsonFieldAttribute attr = (JsonFieldAttribute)Attribute.GetCustomAttribute(field, typeof(JsonFieldAttribute), true);
				if (attr != null && !field.IsStatic && !field.IsInitOnly)
				{
					list.Add(new KeyValuePair<FieldInfo, JsonFieldAttribute>(field, attr));
				}
			}
		}
		return list;
	}

	private static object ToJsonValue(object value)
	{
		// Strings must be caught here, because the IEnumerable test below would otherwise turn
		// them into lists of characters.
		if (value == null || value is string || value is bool || value is Hashtable || value is ArrayList)
		{
			return value;
		}
		if (value is Enum)
		{
			// Enums go out as their number, e.g. HelperState.RESPECT_GUILD as 2.
			return System.Convert.ToInt32(value);
		}
		if (value.GetType().IsPrimitive || value is decimal)
		{
			return value;
		}
		// Tested before IEnumerable, because every IDictionary is also IEnumerable.
		if (value is IDictionary)
		{
			Hashtable table = new Hashtable();
			foreach (DictionaryEntry e in (IDictionary)value)
			{
				// Keys become invariant-culture strings, so key 5 is written as "5".
				table[System.Convert.ToString(e.Key, CultureInfo.InvariantCulture)] = ToJsonValue(e.Value);
			}
			return table;
		}
		if (value is IEnumerable)
		{
			ArrayList list = new ArrayList();
			foreach (object item in (IEnumerable)value)
			{
				list.Add(ToJsonValue(item));
			}
			return list;
		}
		// Any other object becomes a table of its own and its base classes' [JsonField] fields.
		Hashtable fields = new Hashtable();
		ToJsonFiled(value, ref fields);
		return fields;
	}

	private static object Convert(object value, Type type)
	{
		return Convert(value, type, null);
	}

	private static object Convert(object value, Type type, object current)
	{
		if (value == null)
		{
			return type.IsValueType ? Activator.CreateInstance(type) : null;
		}
		if (type == typeof(object) || type.IsInstanceOfType(value) && !(value is Hashtable && NeedsFill(type)))
		{
			return value;
		}
		Type nullable = Nullable.GetUnderlyingType(type);
		if (nullable != null)
		{
			return Convert(value, nullable, null);
		}
		if (type == typeof(string))
		{
			if (value is double)
			{
				// The "R" format keeps the full value: 0.1 gives "0.1" and 3.0 gives "3".
				return ((double)value).ToString("R", CultureInfo.InvariantCulture);
			}
			if (value is bool)
			{
				return (bool)value ? "true" : "false";
			}
			if (value is Hashtable || value is ArrayList)
			{
				return Dorbetor.NewJSON.JsonEncode(value);
			}
			return System.Convert.ToString(value, CultureInfo.InvariantCulture);
		}
		if (type == typeof(bool))
		{
			string s = value as string;
			if (s != null)
			{
				s = s.Trim();
				// Text is false when it is empty, "0", "false" in any case, or a number equal to
				// zero such as "0.0". Any other text is true, even a word such as "no".
				if (s == "" || s == "0" || string.Equals(s, "false", StringComparison.OrdinalIgnoreCase))
				{
					return false;
				}
				double d;
				if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
				{
					return d != 0.0;
				}
				return true;
			}
			return System.Convert.ToDouble(value, CultureInfo.InvariantCulture) != 0.0;
		}
		if (type.IsEnum)
		{
			string s = value as string;
			if (s != null)
			{
				long n;
				// Numeric text is taken as the enum's number, and other text as a member name
				// ignoring case. A number with no member still becomes that value.
				if (long.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out n))
				{
					return Enum.ToObject(type, n);
				}
				return Enum.Parse(type, s.Trim(), true);
			}
			// Numbers round to the nearest whole value with halves to even, so 1.6 gives 2 and 2.5
			// gives 2.
			return Enum.ToObject(type, System.Convert.ToInt64(System.Convert.ToDouble(value, CultureInfo.InvariantCulture)));
		}
		if (type.IsPrimitive || type == typeof(decimal))
		{
			double d;
			if (value is bool)
			{
				d = (bool)value ? 1.0 : 0.0;
			}
			else if (value is string)
			{
				string s = ((string)value).Trim();
				// Blank text counts as 0; other text that is not a number throws, and Fill logs
				// it.
				if (s == "")
				{
					d = 0.0;
				}
				else
				{
					d = double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
				}
			}
			else
			{
				d = System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
			}
			if (type == typeof(double) || type == typeof(float) || type == typeof(decimal))
			{
				return System.Convert.ChangeType(d, type, CultureInfo.InvariantCulture);
			}
			// Integer types round halves to even, so 2.5 becomes 2 and 3.5 becomes 4. A value
			// outside the type's range, such as 300 for a byte, throws OverflowException.
			return System.Convert.ChangeType(Math.Round(d), type, CultureInfo.InvariantCulture);
		}
		if (type == typeof(DateTime))
		{
			if (value is double)
			{
				// A number is read as Unix seconds with its fraction dropped and given in local
				// time; anything else is parsed as date text.
				return DateTimeOffset.FromUnixTimeSeconds((long)(double)value).LocalDateTime;
			}
			return DateTime.Parse(value.ToString(), CultureInfo.InvariantCulture);
		}
		ArrayList array = value as ArrayList;
		if (array != null)
		{
			if (type.IsArray)
			{
				Type element = type.GetElementType();
				Array result = Array.CreateInstance(element, array.Count);
				for (int i = 0; i < array.Count; i++)
				{
					// Elements are converted without a current value, so objects inside arrays and
					// lists are always made new.
					result.SetValue(Convert(array[i], element), i);
				}
				return result;
			}
			// Only generic lists are built here; any other collection type falls through to
			// ChangeType at the end and throws.
			if (type.IsGenericType && typeof(IList).IsAssignableFrom(type))
			{
				Type element = type.GetGenericArguments()[0];
				IList result = (IList)Activator.CreateInstance(type);
				foreach (object item in array)
				{
					result.Add(Convert(item, element));
				}
				return result;
			}
		}
		Hashtable table = value as Hashtable;
		if (table != null)
		{
			if (type.IsGenericType && typeof(IDictionary).IsAssignableFrom(type))
			{
				Type[] args = type.GetGenericArguments();
				IDictionary result = (IDictionary)Activator.CreateInstance(type);
				foreach (DictionaryEntry e in table)
				{
					// Keys are converted too, so a "5" key fills a Dictionary<int, T> as 5.
					result[Convert(e.Key, args[0])] = Convert(e.Value, args[1]);
				}
				return result;
			}
			// Reuses the field's existing object when there is one, so its fields whose keys are
			// absent from the table keep their values.
			object obj = current ?? Make(type);
			Fill(table, obj);
			return obj;
		}
		return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
	}

	// A class with [JsonField] fields of its own is filled from a table rather than handed the table.
	private static bool NeedsFill(Type type)
	{
		return type != typeof(object) && type != typeof(Hashtable) && !typeof(IDictionary).IsAssignableFrom(type);
	}
}
