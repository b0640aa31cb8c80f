// Stand-in for UnityEngine: TrailRenderer
namespace UnityEngine
{
	public class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public bool autodestruct { get; set; }
	}
}
