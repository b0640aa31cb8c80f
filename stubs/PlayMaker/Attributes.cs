// Stand-in for PlayMaker: the editor attributes of actions (RequiredField, UIHint)
using System;

namespace HutongGames.PlayMaker
{
	/// <summary>
	/// Holds five hints; PlayMaker's UIHint holds many more.
	/// </summary>
	public enum UIHint
	{
		None,
		TextArea,
		Description,
		Variable,
		Comment,
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RequiredFieldAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class UIHintAttribute : Attribute
	{
		readonly UIHint mHint;

		public UIHintAttribute(UIHint hint)
		{
			mHint = hint;
		}

		public UIHint hint
		{
			get { return mHint; }
		}
	}
}
