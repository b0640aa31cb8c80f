/*
 * Shows an enemy face texture with a colour tween for hits. init hides the tween's object,
 * setFlash shows it and restarts the tween, and close only clears the texture.
 */
using UnityEngine;

[System.Serializable]
public class facePlate {

    public UITexture mTextureFace;              // 敵の顔の画像.

    public TweenColor mColor;                   // ヒット時の色エフェクト.

    public void init()
    {
        facePlateActive(false);
    }

    public void setTexture( Texture2D tex )
    {
        mTextureFace.mainTexture = tex;
    }

    public void setFlash()
    {
        facePlateActive(true);
        mColor.Restart();
    }

    public void close()
    {
        mTextureFace.mainTexture = null;
    }

    /// <summary>
    /// Toggles the colour tween's GameObject, not the texture's.
    /// </summary>
    public void facePlateActive( bool _isActive )
    {
        mColor.gameObject.SetActive(_isActive);
    }

    public Vector3 getPosition()
    {
        return mTextureFace.transform.position;
    }
}
