// Stand-in for PlayMaker: FsmString (a string field of an action)
namespace HutongGames.PlayMaker
{
	public class FsmString
	{
		public string Value;

		public FsmString()
		{
			Value = string.Empty;
		}

		public FsmString(string value)
		{
			Value = value;
		}

		public static implicit operator FsmString(string value)
		{
			return new FsmString(value);
		}

		public override string ToString()
		{
			return Value;
		}
	}
}
