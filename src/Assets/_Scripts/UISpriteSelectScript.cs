/*
 * On Awake, gives the sprite one name picked at random from mSpriteName.
 */
using UnityEngine;

public class UISpriteSelectScript : MonoBehaviour
{
    public string[] mSpriteName;
    public UISprite mSprite;

    private void Awake()
    {
        int total = mSpriteName.Length;
        int r = (int)(Random.value * total);

        mSprite.spriteName = mSpriteName[r];
    }
}
