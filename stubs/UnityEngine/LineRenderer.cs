// Stand-in for UnityEngine: LineRenderer (keeps its points, widths and colours)
namespace UnityEngine
{
	public class LineRenderer : Renderer
	{
		private Vector3[] mPositions = new Vector3[0];

		public bool useWorldSpace { get; set; } = true;
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public Color startColor { get; set; } = Color.white;
		public Color endColor { get; set; } = Color.white;

		public int positionCount
		{
			get { return mPositions.Length; }
			set { System.Array.Resize(ref mPositions, System.Math.Max(0, value)); }
		}

		public void SetVertexCount(int count)
		{
			positionCount = count;
		}

		public void SetPosition(int index, Vector3 position)
		{
			mPositions[index] = position;
		}

		public Vector3 GetPosition(int index)
		{
			return mPositions[index];
		}

		public void SetWidth(float start, float end)
		{
			startWidth = start;
			endWidth = end;
		}

		public void SetColors(Color start, Color end)
		{
			startColor = start;
			endColor = end;
		}
	}
}
