/*
 * Scrolls two shader vectors on a button. Each frame adds a fixed delta to the _SurfaceVector of
 * the background and text materials, and resets each to its start value once its repeat period
 * passes. The step is per frame, so distance per period depends on frame rate. For example, at 30
 * fps over 2.2 s the background x moves about 66 × -0.06 ≈ -3.96.
 */
using UnityEngine;
using System;

namespace DeckEdit
{
	public class IkuzeButtonComponent : MonoBehaviour 
	{
		public Animator bgObj;
		private DateTime mStartTimeBg;
		public Vector4 bgStart = new Vector4(1.0f, -0.6f, 0.0f, 0.0f);
		public Vector4 bgDelta = new Vector4(-0.06f, 0.06f, 0.0f, 0.0f);
		public float bgRepeatSeconds = 2.2f;

		public Animator textObj;
		private DateTime mStartTimeText;
		public Vector4 textStart = new Vector4(1.0f, -1.0f, 0.0f, 0.0f);
		public Vector4 textDelta = new Vector4(-0.04f, 0.0f, 0.0f, 0.0f);
		public float textRepeatSeconds = 2.2f;

		void Start()
		{
			mStartTimeBg = DateTime.Now;
			mStartTimeText = DateTime.Now;

			bgObj.renderer.material.SetVector("_SurfaceVector", bgStart);
			textObj.renderer.material.SetVector("_SurfaceVector", textStart);
		}

		void Update()
		{

			TimeSpan ts = DateTime.Now - mStartTimeBg;
			var v = bgObj.renderer.material.GetVector("_SurfaceVector");
			
			bgObj.renderer.material.SetVector("_SurfaceVector", v + bgDelta);
			
			if (ts.TotalSeconds > bgRepeatSeconds)
			{
				mStartTimeBg = DateTime.Now;
				bgObj.renderer.material.SetVector("_SurfaceVector", bgStart);
			}


			ts = DateTime.Now - mStartTimeText;
			
			v = textObj.renderer.material.GetVector("_SurfaceVector");
			textObj.renderer.material.SetVector("_SurfaceVector", v + textDelta);

			if (ts.TotalSeconds > textRepeatSeconds)
			{
				mStartTimeText = DateTime.Now;
				textObj.renderer.material.SetVector("_SurfaceVector", textStart);
			}

		}
	}
}
