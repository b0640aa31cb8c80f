// The game's own mark on a data class: the name of its JSON root.
using System;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
public class JsonRootAttribute : Attribute
{
	public string Name;

	public JsonRootAttribute(string name)
	{
		Name = name;
	}
}
