// Stand-in for UnityEngine: Sprite
namespace UnityEngine
{
	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; } = 100f;

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return Create(texture, rect, pivot, 100f);
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			Sprite s = new Sprite();
			s.texture = texture;
			s.rect = rect;
			s.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			s.pixelsPerUnit = pixelsPerUnit;
			s.name = texture != null ? texture.name : "";
			return s;
		}
	}
}
