/*
 * Picks the icon for a dropped item when it appears. The player stats turn the enemy controller's
 * death count into a drop item type. Card types use the first name in mSpriteName and every other
 * positive type uses the second, on both the main sprite and the effect sprite. A value of zero or
 * less leaves both unchanged, and mSpriteName needs at least two entries.
 */
using UnityEngine;

public class DropItemScript : MonoBehaviour {
    public UISprite mSprite = null;
    public UISprite mSpriteEffect = null;
    public UILabel mLabel = null;
    public string[] mSpriteName = null;
	// Use this for initialization
	void Start () {
        int dead_number = GameContext.instance.getGameControllerScript().getEnemyControllerScript().mDeadNumber;
        int drop_item = GameContext.instance.mPlayerStat.getDropItem(dead_number);
        if(drop_item > 0){
            Item.AssetTypeID type = (Item.AssetTypeID)drop_item;
            switch(type)
            {
            case Item.AssetTypeID.CARD_DATA:
            case Item.AssetTypeID.CARD_MASTER:
                mSprite.spriteName = mSpriteName[0];
				mSpriteEffect.spriteName = mSpriteName[0];
                break;
            default:
                mSprite.spriteName = mSpriteName[1];
				mSpriteEffect.spriteName = mSpriteName[1];
                break;
            }
        }
	}
}
