// Stand-in for UnityEngine: Material (its properties kept by name)
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		private Shader mShader;
		private Dictionary<string, Texture> mTextures = new Dictionary<string, Texture>();
		private Dictionary<string, Color> mColors = new Dictionary<string, Color>();
		private Dictionary<string, float> mFloats = new Dictionary<string, float>();
		private Dictionary<string, Vector4> mVectors = new Dictionary<string, Vector4>();
		private Dictionary<string, Vector2> mOffsets = new Dictionary<string, Vector2>();
		private Dictionary<string, Vector2> mScales = new Dictionary<string, Vector2>();
		private int mRenderQueue = -1;

		public Material(Shader shader)
		{
			mShader = shader;
			name = shader != null ? shader.name : "";
		}

		public Material(Material source)
		{
			mShader = source.mShader;
			name = source.name;
			mTextures = new Dictionary<string, Texture>(source.mTextures);
			mColors = new Dictionary<string, Color>(source.mColors);
			mFloats = new Dictionary<string, float>(source.mFloats);
			mVectors = new Dictionary<string, Vector4>(source.mVectors);
			mOffsets = new Dictionary<string, Vector2>(source.mOffsets);
			mScales = new Dictionary<string, Vector2>(source.mScales);
			mRenderQueue = source.mRenderQueue;
		}

		public Material(string contents)
		{
			name = contents;
		}

		public Shader shader
		{
			get { return mShader; }
			set { mShader = value; }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Vector2 mainTextureOffset
		{
			get { return GetTextureOffset("_MainTex"); }
			set { SetTextureOffset("_MainTex", value); }
		}

		public Vector2 mainTextureScale
		{
			get { return GetTextureScale("_MainTex"); }
			set { SetTextureScale("_MainTex", value); }
		}

		public int renderQueue
		{
			get { return mRenderQueue >= 0 ? mRenderQueue : (mShader != null ? mShader.renderQueue : 2000); }
			set { mRenderQueue = value; }
		}

		/// <summary>
		/// Only properties that were set are found here, so one the shader defines but nobody set
		/// gives false; Unity checks the shader's properties.
		/// </summary>
		public bool HasProperty(string propertyName)
		{
			return mTextures.ContainsKey(propertyName) || mColors.ContainsKey(propertyName) || mFloats.ContainsKey(propertyName) || mVectors.ContainsKey(propertyName);
		}

		public void SetTexture(string propertyName, Texture texture) { mTextures[propertyName] = texture; }

		public Texture GetTexture(string propertyName)
		{
			Texture t;
			return mTextures.TryGetValue(propertyName, out t) ? t : null;
		}

		public void SetColor(string propertyName, Color color) { mColors[propertyName] = color; }

		public Color GetColor(string propertyName)
		{
			Color c;
			if (mColors.TryGetValue(propertyName, out c))
			{
				return c;
			}
			return propertyName == "_Color" ? Color.white : Color.clear;
		}

		public void SetFloat(string propertyName, float value) { mFloats[propertyName] = value; }

		public float GetFloat(string propertyName)
		{
			float f;
			return mFloats.TryGetValue(propertyName, out f) ? f : 0f;
		}

		public void SetInt(string propertyName, int value) { mFloats[propertyName] = value; }
		public int GetInt(string propertyName) { return (int)GetFloat(propertyName); }

		public void SetVector(string propertyName, Vector4 vector) { mVectors[propertyName] = vector; }

		public Vector4 GetVector(string propertyName)
		{
			Vector4 v;
			return mVectors.TryGetValue(propertyName, out v) ? v : Vector4.zero;
		}

		public void SetTextureOffset(string propertyName, Vector2 offset) { mOffsets[propertyName] = offset; }

		public Vector2 GetTextureOffset(string propertyName)
		{
			Vector2 v;
			return mOffsets.TryGetValue(propertyName, out v) ? v : Vector2.zero;
		}

		public void SetTextureScale(string propertyName, Vector2 scale) { mScales[propertyName] = scale; }

		public Vector2 GetTextureScale(string propertyName)
		{
			Vector2 v;
			return mScales.TryGetValue(propertyName, out v) ? v : Vector2.one;
		}

		public void CopyPropertiesFromMaterial(Material mat)
		{
			mTextures = new Dictionary<string, Texture>(mat.mTextures);
			mColors = new Dictionary<string, Color>(mat.mColors);
			mFloats = new Dictionary<string, float>(mat.mFloats);
			mVectors = new Dictionary<string, Vector4>(mat.mVectors);
			mOffsets = new Dictionary<string, Vector2>(mat.mOffsets);
			mScales = new Dictionary<string, Vector2>(mat.mScales);
		}
	}
}
