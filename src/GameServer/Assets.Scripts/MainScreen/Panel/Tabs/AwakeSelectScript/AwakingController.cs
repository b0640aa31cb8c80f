/*
 * Holds the shared awakening state: the base card, the material card and the card that awakening
 * produced. The other controllers find this component under CardHolder/Tab02 and pass cards
 * between screens through these plain setters and getters, none of which check for null.
 */
using UnityEngine;

namespace Awaking
{
    public class AwakingController : MonoBehaviour
    {
        
        private _Card.CardData mBaseCard;
        private _Card.CardData mNewCard;
        private _Card.CardData mMaterialCard;
        public void SetBase(_Card.CardData baseCard)
        {
            mBaseCard = baseCard;
        }

        public _Card.CardData GetBase()
        {
            return mBaseCard;
        }

        public _Card.CardData GetNew()
        {
            return mNewCard;
        }

        public void SetMaterial(_Card.CardData materialCard)
        {
            mMaterialCard = materialCard;
        }

        public _Card.CardData GetMaterial()
        {
            return mMaterialCard;
        }
        public void SetNewCard(_Card.CardData newCard)
        {
            mNewCard = newCard;
        }
    }
}
