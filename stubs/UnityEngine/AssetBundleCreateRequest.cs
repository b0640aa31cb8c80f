// Stand-in for UnityEngine: AssetBundleCreateRequest
namespace UnityEngine
{
	public sealed class AssetBundleCreateRequest : AsyncOperation
	{
		internal AssetBundle mAssetBundle;

		public AssetBundle assetBundle
		{
			get { return mAssetBundle; }
		}
	}
}
