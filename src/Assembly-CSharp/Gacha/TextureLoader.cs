/*
 * Wraps one asset-bundle loading handle: SetABL starts the load, and the owner calls Update every
 * frame. When the load finishes, Update takes the Texture2D and releases the handle. On failure it
 * sets an error flag that stays set.
 */
using UnityEngine;

namespace Gacha
{
    public class TextureLoader
    {
        private AssetBundleManager.AssetBundleLoading mLoader;
        private Texture2D mTexture;
        private bool mIsError = false;

        public TextureLoader()
        {

        }

        public void SetABL(AssetBundleManager.AssetBundleLoading loader)
        {
            this.mLoader = loader;
            AssetBundleManager.LoadStart<GameObject>(mLoader);
        }

        public void Update()
        {
            if (this.mLoader != null)
            {
                // A successful load is checked before the error flag, and after release mLoader is
                // null, so polling stops.
                if (AssetBundleManager.IsLoaded(mLoader))
                {
                    this.mTexture = AssetBundleManager.GetObject<Texture2D>(this.mLoader);
                    this.destroy();
                }
                else if (mLoader.isError)
                {
                    mIsError = true;
                }
            }
        }

        public Texture2D GetTexture()
        {
            return this.mTexture;
        }

        public bool IsError()
        {
            return this.mIsError;
        }

        /// <summary>
        /// Safe to call twice, because the handle is cleared after the first release.
        /// </summary>
        public void destroy()
        {
            if (this.mLoader != null)
            {
                AssetBundleManager.Release(this.mLoader);
                this.mLoader = null;
            }
        }
    }
}
