// Stand-in for UnityEngine: Input (state set by the player loop's host)
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static Vector3 sMousePosition;
		static Vector3 sPendingPosition;
		static Vector3 sLastPosition;
		static bool sPendingDown;
		static bool sHeld;
		static bool sDownThisFrame;
		static bool sUpThisFrame;
		static readonly HashSet<KeyCode> sPendingKeys = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> sKeys = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> sKeysDown = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> sKeysUp = new HashSet<KeyCode>();

		public static bool multiTouchEnabled { get; set; } = true;

		/// <summary>
		/// A fixed downward vector here; Unity reads the device accelerometer.
		/// </summary>
		public static Vector3 acceleration
		{
			get { return new Vector3(0f, 0f, -1f); }
		}

		public static Vector3 mousePosition
		{
			get { return sMousePosition; }
		}

		// the host's pointer: where it is and whether the button (finger) is down, seen from the next frame
		public static void SetMouse(Vector3 position, bool down)
		{
			sPendingPosition = position;
			sPendingDown = down;
		}

		public static void SetKey(KeyCode key, bool down)
		{
			if (down)
			{
				sPendingKeys.Add(key);
			}
			else
			{
				sPendingKeys.Remove(key);
			}
		}

		internal static void BeginFrame()
		{
			sLastPosition = sMousePosition;
			sMousePosition = sPendingPosition;
			sDownThisFrame = sPendingDown && !sHeld;
			sUpThisFrame = !sPendingDown && sHeld;
			sHeld = sPendingDown;
			sKeysDown.Clear();
			sKeysUp.Clear();
			foreach (KeyCode k in sPendingKeys)
			{
				if (!sKeys.Contains(k))
				{
					sKeysDown.Add(k);
				}
			}
			foreach (KeyCode k in sKeys)
			{
				if (!sPendingKeys.Contains(k))
				{
					sKeysUp.Add(k);
				}
			}
			sKeys.Clear();
			sKeys.UnionWith(sPendingKeys);
		}

		internal static void EndFrame()
		{
		}

		internal static void ResetState()
		{
			sMousePosition = sPendingPosition = sLastPosition = Vector3.zero;
			sPendingDown = sHeld = sDownThisFrame = sUpThisFrame = false;
			sPendingKeys.Clear();
			sKeys.Clear();
			sKeysDown.Clear();
			sKeysUp.Clear();
		}

		/// <summary>
		/// Only button 0 is tracked here; Unity also reports other buttons, such as 1 and 2.
		/// </summary>
		public static bool GetMouseButton(int button)
		{
			return button == 0 && sHeld;
		}

		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && sDownThisFrame;
		}

		public static bool GetMouseButtonUp(int button)
		{
			return button == 0 && sUpThisFrame;
		}

		/// <summary>
		/// The pointer doubles as at most one touch here, counted also on the frame it is released;
		/// Unity does not turn mouse input into touches.
		/// </summary>
		public static int touchCount
		{
			get { return sHeld || sUpThisFrame ? 1 : 0; }
		}

		public static Touch GetTouch(int index)
		{
			if (index != 0 || touchCount == 0)
			{
				throw new System.ArgumentException("Index out of bounds.");
			}
			Vector3 delta = sMousePosition - sLastPosition;
			Touch t = new Touch();
			t.fingerId = 0;
			t.position = new Vector2(sMousePosition.x, sMousePosition.y);
			t.deltaPosition = sDownThisFrame ? new Vector2(0f, 0f) : new Vector2(delta.x, delta.y);
			t.deltaTime = Time.deltaTime;
			t.tapCount = 1;
			if (sDownThisFrame)
			{
				t.phase = TouchPhase.Began;
			}
			else if (sUpThisFrame)
			{
				t.phase = TouchPhase.Ended;
			}
			else
			{
				t.phase = delta.sqrMagnitude > 0f ? TouchPhase.Moved : TouchPhase.Stationary;
			}
			return t;
		}

		public static Touch[] touches
		{
			get { return touchCount == 0 ? new Touch[0] : new Touch[] { GetTouch(0) }; }
		}

		public static bool GetKey(KeyCode key)
		{
			return sKeys.Contains(key) || (key == KeyCode.Mouse0 && sHeld);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return sKeysDown.Contains(key) || (key == KeyCode.Mouse0 && sDownThisFrame);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return sKeysUp.Contains(key) || (key == KeyCode.Mouse0 && sUpThisFrame);
		}

		public static bool anyKey
		{
			get { return sKeys.Count > 0 || sHeld; }
		}

		public static bool anyKeyDown
		{
			get { return sKeysDown.Count > 0 || sDownThisFrame; }
		}
	}
}
