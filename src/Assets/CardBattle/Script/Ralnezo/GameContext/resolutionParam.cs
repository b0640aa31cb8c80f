using System;
using UnityEngine;

// The screen fitting of the game: the UI is laid out 640 units wide, the height follows the screen's aspect; converts UI positions to screen pixels
[Serializable]
public class resolutionParam
{
	public const float BaseWidth = 640f;
	const float BaseHeight = 960f;

	// half the UI height, the y of the screen's top edge
	public float resolution = BaseHeight * 0.5f;
	public float orthographicSize = BaseHeight * 0.5f;
	// a screen taller than the 640x960 base
	public bool isHighresolution;

	float mScale = 1f;

	/// <summary>
	/// A zero screen size falls back to the 640x960 base. For example, 1080x1920 gives uiHeight
	/// 640*1920/1080 ≈ 1137.8, mScale 1.6875, resolution ≈ 568.9 and isHighresolution true.
	/// </summary>
	public void FitScreen(UIRoot root, Camera camera, Transform resolutionRoot)
	{
		float width = Screen.width > 0 ? Screen.width : BaseWidth;
		float height = Screen.height > 0 ? Screen.height : BaseHeight;
		float uiHeight = BaseWidth * height / width;
		mScale = width / BaseWidth;
		resolution = uiHeight * 0.5f;
		orthographicSize = uiHeight * 0.5f;
		isHighresolution = uiHeight > BaseHeight;
		if (root != null)
		{
			FitUIRoot(root);
		}
		if (camera != null)
		{
			FitCamera(camera);
		}
		if (resolutionRoot != null)
		{
			FitRoot(resolutionRoot);
		}
	}

	public void FitUIRoot(UIRoot root)
	{
		root.manualHeight = (int)(orthographicSize * 2f);
	}

	public void FitCamera(Camera camera)
	{
		camera.orthographicSize = orthographicSize;
	}

	// a root laid out for the 960 base keeps its size and stays centred
	public void FitRoot(Transform root)
	{
		root.localScale = Vector3.one;
	}

	/// <summary>
	/// UI x runs from -320 to 320 around the centre. With mScale 1.6875, -320 maps to pixel 0 and
	/// 320 maps to pixel 1080.
	/// </summary>
	public float convertX(float x)
	{
		return (x + BaseWidth * 0.5f) * mScale;
	}

	/// <summary>
	/// This depends on FitScreen having set resolution and mScale. Before that, mScale is 1.
	/// </summary>
	public float convertY(float y)
	{
		return (y + resolution) * mScale;
	}

	public Vector2 convertPos(Vector2 p)
	{
		return new Vector2(convertX(p.x), convertY(p.y));
	}

	public Rect getScreenRect()
	{
		return new Rect(0f, 0f, Screen.width, Screen.height);
	}
}
