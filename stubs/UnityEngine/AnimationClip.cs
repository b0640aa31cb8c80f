// Stand-in for UnityEngine: AnimationClip (a name and a length; it moves nothing)
namespace UnityEngine
{
	public sealed class AnimationClip : Object
	{
		public AnimationClip()
		{
		}

		public AnimationClip(string name, float length)
		{
			this.name = name;
			this.length = length;
		}

		public float length { get; set; }
		public float frameRate { get; set; } = 60f;
		public WrapMode wrapMode { get; set; }
		public bool legacy { get; set; } = true;

		public void SampleAnimation(GameObject go, float time)
		{
		}
	}
}
