// The game's own mark on data fields: the JSON key (and the wire type) JsonConverter reads and writes them under.
using System;

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
public class JsonFieldAttribute : Attribute
{
	public string Key;
	public Type ValueType;

	public JsonFieldAttribute(string key)
	{
		Key = key;
	}

	public JsonFieldAttribute(string key, Type valueType)
	{
		Key = key;
		ValueType = valueType;
	}
}
