// Stand-in for UnityEngine: ParticleSystemRenderer
namespace UnityEngine
{
	public enum ParticleSystemRenderMode
	{
		Billboard = 0,
		Stretch = 1,
		HorizontalBillboard = 2,
		VerticalBillboard = 3,
		Mesh = 4
	}

	public class ParticleSystemRenderer : Renderer
	{
		public ParticleSystemRenderMode renderMode { get; set; }
		public Mesh mesh { get; set; }
		public float lengthScale { get; set; } = 2f;
		public float velocityScale { get; set; }
		public float maxParticleSize { get; set; } = 0.5f;
	}
}
