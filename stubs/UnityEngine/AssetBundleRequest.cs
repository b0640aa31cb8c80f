// Stand-in for UnityEngine: AssetBundleRequest
namespace UnityEngine
{
	public sealed class AssetBundleRequest : AsyncOperation
	{
		internal Object mAsset;

		public Object asset
		{
			get { return mAsset; }
		}
	}
}
