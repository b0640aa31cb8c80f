/*
 * Builds asset-bundle loaders for background thumbnails. One image number yields the name "bg"
 * plus the number, the bundle path under BackGround with a .unity3d extension, and the .png file
 * name inside that bundle.
 */
using UnityEngine;

namespace BackGround
{
public class BackGroundData
{
	public BackGroundData()
	{
		
	}
	
	static string GetBgThumbnailName(string imageNum)
	{
		return "bg" + imageNum; 
	}
	
	static string GetBgThumbnailFileName(string imageNum)
	{
		return GetBgThumbnailName(imageNum) + ".png";
	}
	
	static string GetBgThumbnailAssetPath(string imageNum)
	{
		return "BackGround/" + GetBgThumbnailName(imageNum) + ".unity3d";
	}
	
	/// <summary>
	/// Example: imageNum "00010001" gives the bundle path BackGround/bg00010001.unity3d and the
	/// file name bg00010001.png.
	/// </summary>
	public static AssetBundleManager.AssetBundleLoading GetBgThumbnailLoader(string imageNum)
	{
		AssetBundleManager.AssetBundleLoading loader =
				new AssetBundleManager.AssetBundleLoading(GetBgThumbnailAssetPath(imageNum),GetBgThumbnailFileName(imageNum));
		return loader;
	}
}
}
