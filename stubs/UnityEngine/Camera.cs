// Stand-in for UnityEngine: Camera (orthographic by default, as an NGUI scene's cameras are; plain projection maths)
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		Color = 2,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4
	}

	public class Camera : Behaviour
	{
		public bool orthographic { get; set; } = true;
		/// <summary>
		/// Defaults to one, where a new Unity camera has five.
		/// </summary>
		public float orthographicSize { get; set; } = 1f;
		public float fieldOfView { get; set; } = 60f;
		/// <summary>
		/// Defaults of -10 and 10 differ from the 0.3 and 1000 of a new Unity camera.
		/// </summary>
		public float nearClipPlane { get; set; } = -10f;
		public float farClipPlane { get; set; } = 10f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public int eventMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
		public RenderTexture targetTexture { get; set; }
		public bool useOcclusionCulling { get; set; } = true;

		// Normalized viewport rectangle
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		public static Camera current { get; internal set; }

		// The first enabled camera tagged MainCamera
		public static Camera main
		{
			get
			{
				foreach (Camera c in allCameras)
				{
					if (c.gameObject.tag == "MainCamera")
					{
						return c;
					}
				}
				return null;
			}
		}

		public static Camera[] allCameras
		{
			get
			{
				List<Camera> list = new List<Camera>();
				foreach (Camera c in FindObjectsOfType<Camera>())
				{
					if (c.enabled)
					{
						list.Add(c);
					}
				}
				list.Sort((a, b) => a.depth.CompareTo(b.depth));
				return list.ToArray();
			}
		}

		public static int allCamerasCount { get { return allCameras.Length; } }

		public Rect pixelRect
		{
			get
			{
				float w = Screen.width;
				float h = Screen.height;
				Rect r = rect;
				float x0 = Mathf.Clamp01(r.xMin) * w;
				float y0 = Mathf.Clamp01(r.yMin) * h;
				float x1 = Mathf.Clamp01(r.xMax) * w;
				float y1 = Mathf.Clamp01(r.yMax) * h;
				return new Rect(x0, y0, x1 - x0, y1 - y0);
			}
			set
			{
				float w = Screen.width;
				float h = Screen.height;
				rect = new Rect(value.x / w, value.y / h, value.width / w, value.height / h);
			}
		}

		public int pixelWidth { get { return (int)pixelRect.width; } }
		public int pixelHeight { get { return (int)pixelRect.height; } }

		public float aspect
		{
			get
			{
				Rect p = pixelRect;
				return p.height > 0f ? p.width / p.height : 1f;
			}
		}

		private Vector3 ToView(Vector3 world)
		{
			return Quaternion.Inverse(transform.rotation) * (world - transform.position);
		}

		private Vector3 FromView(Vector3 view)
		{
			return transform.position + transform.rotation * view;
		}

		// Half extents of the view at distance d in front of the camera
		private Vector2 HalfSize(float d)
		{
			float halfH = orthographic ? orthographicSize : Mathf.Abs(d) * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(halfH * aspect, halfH);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 v = ToView(position);
			Vector2 half = HalfSize(v.z);
			if (half.x == 0f || half.y == 0f)
			{
				return new Vector3(0.5f, 0.5f, v.z);
			}
			return new Vector3((v.x / half.x + 1f) * 0.5f, (v.y / half.y + 1f) * 0.5f, v.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector2 half = HalfSize(position.z);
			Vector3 v = new Vector3((position.x * 2f - 1f) * half.x, (position.y * 2f - 1f) * half.y, position.z);
			return FromView(v);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3(p.width == 0f ? 0f : (position.x - p.x) / p.width, p.height == 0f ? 0f : (position.y - p.y) / p.height, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return ViewportToScreenPoint(WorldToViewportPoint(position));
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(position));
		}

		public Ray ViewportPointToRay(Vector3 position)
		{
			if (orthographic)
			{
				Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
				return new Ray(origin, transform.rotation * Vector3.forward);
			}
			Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			return new Ray(near, near - transform.position);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(ScreenToViewportPoint(position));
		}

		/// <summary>
		/// Draws nothing and fills no target texture, unlike Unity, which renders the view when
		/// called.
		/// </summary>
		public void Render()
		{
		}
	}
}
