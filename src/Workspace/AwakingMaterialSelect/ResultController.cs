/*
 * Shows an awakening's before and after. Start takes the base and new cards from the
 * AwakingController, writes their level, stats and first two skill levels into the OldValue and
 * NewValue labels, then clears both cards on the controller. The new card's image comes from a
 * CardPack that Update polls each frame until a texture arrives, after which IsLoadEnd returns
 * true.
 */
using UnityEngine;
using Fusion;
using _Card;

namespace Awaking
{
	public class ResultController : MonoBehaviour {
		UILabel mOldValue;
		UILabel mNewValue;

		CardPack mCardPack = null;
		Transform mThumbnailTransform = null;
		AwakingController mAwakingController = null;
		
		[SerializeField]
		GameObject[] mUpIcons;

		public ResultController()
		{
		}
		void Start () {
			SetNewCard( GetAwakingController().GetBase(),GetAwakingController().GetNew());
			GetAwakingController().SetBase(null);
			GetAwakingController().SetNewCard(null);

		}
		public void SetNewCard( CardData oldCard, CardData newCard)
		{
			mThumbnailTransform = transform.FindChild("Box/MainImage");

			// Row i holds the old and new level of skill i, or "--" for both when the new card has
			// fewer than i+1 skills; the old card is read at the same indexes.
			string[,] value = new string[2,2];

			SkillData skill0 = oldCard.mSkillData;
			SkillData skill1 = newCard.mSkillData;
			int size = skill1.mSkill.Length;
			// s0/s1 and s2/s3 hold old/new levels of skills 0 and 1; they stay 0 for a missing
			// skill, so its icon is hidden.
			int s0 = 0; int s1 = 0; int s2 = 0; int s3 = 0;
			for( int i = 0; i < 2; ++i ) {
				if( i >= size ) {
					value[i,0] = "--";
					value[i,1] = "--";
				} else {
					if( i == 0 ) {
						s0 = oldCard.mSkillData.mSkill[0].mLevel;
						s1 = newCard.mSkillData.mSkill[0].mLevel;
					} else {
						s2 = oldCard.mSkillData.mSkill[1].mLevel;
						s3 = newCard.mSkillData.mSkill[1].mLevel;
					}
					value[i,0] = oldCard.mSkillData.mSkill[i].mLevel.ToString();
					value[i,1] = newCard.mSkillData.mSkill[i].mLevel.ToString();
				}
			}
			mOldValue = transform.FindChild("Box/OldValue").gameObject.GetComponent<UILabel>();
			mNewValue = transform.FindChild("Box/NewValue").gameObject.GetComponent<UILabel>();
			mOldValue.text =
				oldCard.mLevel.ToString() + "/" + oldCard.mMaxLevel.ToString() + "\n" +
				oldCard.mHitPoint.ToString() + "\n" +
				oldCard.mOffence.ToString() + "\n" +
				oldCard.mDefence.ToString() + "\n" +
				value[0,0] + "\n" +
				value[1,0];

			mNewValue.text =
				newCard.mLevel.ToString() + "/" + newCard.mMaxLevel.ToString() + "\n" +
				newCard.mHitPoint.ToString() + "\n" +
				newCard.mOffence.ToString() + "\n" +
				newCard.mDefence.ToString() + "\n" +
				value[0,1] + "\n" +
				value[1,1];

			mCardPack = null;
			mCardPack = new CardPack();
			mCardPack.SetCardData(newCard, true);

			// mUpIcons follow the label lines: 0 max level, 1 hit points, 2 offence, 3 defence, 4
			// and 5 the skills. Any difference shows the icon, so a max level of 50 becoming 60
			// turns icon 0 on.
			if( oldCard.mMaxLevel == newCard.mMaxLevel ) {
				mUpIcons[0].SetActive(false);
			} else {
				mUpIcons[0].SetActive(true);
			}

			if( oldCard.mHitPoint == newCard.mHitPoint ) {
				mUpIcons[1].SetActive(false);
			} else {
				mUpIcons[1].SetActive(true);
			}

			if( oldCard.mOffence == newCard.mOffence ) {
				mUpIcons[2].SetActive(false);
			} else {
				mUpIcons[2].SetActive(true);
			}

			if( oldCard.mDefence == newCard.mDefence ) {
				mUpIcons[3].SetActive(false);
			} else {
				mUpIcons[3].SetActive(true);
			}

			if( s0 == s1 ) {
				mUpIcons[4].SetActive(false);
			} else {
				mUpIcons[4].SetActive(true);
			}

			if( s2 == s3 ) {
				mUpIcons[5].SetActive(false);
			} else {
				mUpIcons[5].SetActive(true);
			}
		}

		AwakingController GetAwakingController()
		{
			if( mAwakingController == null ) {
				mAwakingController = GameContext.instance.getMainScreenScript().mPanelHolderScript.gameObject.transform.FindChild("CardHolder/Tab02").gameObject.GetComponent<AwakingController>();
			}
			return mAwakingController;
		}

		void Update () {
			if( mCardPack != null ) {
				mCardPack.Update();
				if( mCardPack.GetTexture() != null ) {
					UITexture t = mThumbnailTransform.GetComponentInChildren<UITexture>();
					Texture2D tex = mCardPack.GetTexture();
					// The image is 512 high and half the texture's width: a 1024-wide texture
					// gives 512.
					float w = ((float)tex.width)/2;
					t.mainTexture = tex;
					t.height = 512;
					t.width = (int)w;

					// Clearing the pack stops the polling and makes IsLoadEnd true.
					mCardPack = null;
				}
			}
		}

		public bool IsLoadEnd()
		{
			return mCardPack == null;
		}

		void GoToTop()
		{
			System.GC.Collect();
			Transform tr0 = GameContext.instance.getMainScreenScript().mPanelHolderScript.gameObject.transform.FindChild("CardHolder");
			Transform tr1 = GameContext.instance.getMainScreenScript().mPanelHolderScript.gameObject.transform.FindChild("CardHolder/Tab02");
			GameContext.instance.
				getMainScreenScript().
				mPanelHolderScript.
				jumpPanelFromTo(tr0,tr1);
		}
	}
}
