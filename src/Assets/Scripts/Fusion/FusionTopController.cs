/*
 * Drives the fusion top screen: it shows a base card's level, stats, exp gauge and skill gauges,
 * plus ten material slots, and reads its data from a FusionController found by scene path. Awake
 * builds the material panels and wires their buttons, then pulls the base and materials from that
 * controller. SetBase fills every stat label and starts a CardPack, and Update copies the pack's
 * texture into the base portrait once it is ready. Update also enables or greys out the fusion
 * button from CanFusion and refreshes the money label every frame. CloseProfile drops protected
 * materials from both this view and the FusionController.
 */
using UnityEngine;

namespace Fusion
{
	public class FusionTopController : MonoBehaviour {
		[SerializeField]Transform		mMaterialCharBox;
		CharaPanelController[]			mMaterialCharPanels;

		CardPack						mBasePack;
		[SerializeField]public Transform	mBaseCharaTransform;


		[SerializeField]UILabel			mExpLabel;
		[SerializeField]UILabel			mNextLabel;
		[SerializeField]UILabel			mPriceValueLabel;
		[SerializeField]UILabel			mLevelLabel;
		[SerializeField]UILabel			mHPValueLabel;
		[SerializeField]UILabel			mAttackValueLabel;
		[SerializeField]UILabel			mDefenseValueLabel;

		FusionController				mFusionController;
		[SerializeField]GameObject		mFusionButton;

		[SerializeField]GaugeController	mExpGauge;

		_Card.CardData					mBase;
		_Card.CardData[ ]				mMaterialCards;

		[SerializeField]GaugeController mSkillGauge1;
		[SerializeField]GaugeController mSkillGauge2;
		[SerializeField]UILabel			mSkillLvLabel1;
		[SerializeField]UILabel			mSkillLvLabel2;
		[SerializeField]GameObject		mSkillRoot1;
		[SerializeField]GameObject		mSkillRoot2;
		[SerializeField]UILabel			mSkillNextLabel1;
		[SerializeField]UILabel			mSkillNextLabel2;
		[SerializeField]GameObject		mSkillNext1;
		[SerializeField]GameObject		mSkillNext2;

		[SerializeField]UILabel			mMoneyLabel;


		void Awake() {
			// The size 10 must match the loops in Awake and ResetMaterial.
			mMaterialCharPanels = new CharaPanelController[10];
			SetPrice( 0 );
			// A toNextExp of -1 sends SetLevel down its SetFull branch, so no division happens.
			SetLevel( 0, 0, 0, -1, 1 );
			SetHP( 0 );
			SetAttack( 0 );
			SetDefense( 0 );
			SetExp( 0 );
			SetNext( 0 );

			// Overrides the full gauge that SetLevel's -1 path just drew, so the screen starts
			// empty.
			mExpGauge.SetValue( 0 );

			for( int index = 0; index < 10; ++index ) {
				var charPanel									= CharaPanelController.CreateCharaPanel( );

				mMaterialCharPanels[ index ]					= charPanel;

				mMaterialCharPanels[ index ].transform.parent	= mMaterialCharBox;

				// Clicks are sent by method name to this object, and press-hold goes to the panel
				// itself.
				var button = charPanel.gameObject.GetComponentInChildren<UIButtonMessage_PressHoldOrClick>();
				button.targetClick = this.gameObject;
				button.functionNameClick = "GoToMaterialSelect";
				button.targetPressHold = charPanel.gameObject;
				button.functionNamePressHold = "ShowProfile";

				// When a profile opened from a panel closes, CloseProfile prunes protected
				// materials.
				charPanel.SetProfileClosingFunc( CloseProfile );

			}

			SetBase( GetFusionController().GetBaseCardData() );
			SetMaterials( GetFusionController().GetMaterials() );

			// The fusion button's message is delivered to the FusionController rather than to this
			// screen.
			mFusionButton.GetComponent<UIButtonMessage>().target = GetFusionController().gameObject;
			
		}

		void Start () {
		
		}

		/// <summary>
		/// Fills the ten panels in order from mMaterialCards and clears slots past its length, or
		/// every slot when it is null. For example, 3 materials fill slots 0-2 and slots 3-9 get
		/// null. Only the first ten cards are ever shown.
		/// </summary>
		void ResetMaterial( ) {
			for( int index = 0; index < 10; ++index ) {
				if( mMaterialCards == null || index >= mMaterialCards.Length ) {
					mMaterialCharPanels[ index ].SetCardData( null );
				} else {
					mMaterialCharPanels[ index ].SetCardData( mMaterialCards[ index ] );
				}
			}
			SetPrice( GetFusionController().GetFusionPrice( GetBase(),GetMaterials() ) );
		}			

		void Update () {
			// The pack is polled each frame until its texture exists, then dropped so loading
			// stops.
			if (mBasePack!=null)
			{
				mBasePack.Update();
				if( mBasePack.GetTexture()!=null ) {
					var texture = mBaseCharaTransform.GetComponentInChildren<UITexture>();
					texture.mainTexture = mBasePack.GetTexture();
					mBasePack=null;
				}
			}
			// Button state is reapplied every frame, so it follows CanFusion without explicit
			// notifications.
			if( GetFusionController().CanFusion() ) {
				Util.ActivateButton(mFusionButton);
				mFusionButton.GetComponentInChildren<UISprite>().spriteName = "common_button_long_02";
				mFusionButton.GetComponentInChildren<UILabel>().color = new Color(1f,1f,1f);
			}
			else {
				Util.InactivateButton(mFusionButton);
				mFusionButton.GetComponentInChildren<UISprite>().spriteName = "common_button_long_off_01";
				mFusionButton.GetComponentInChildren<UILabel>().color = new Color(0.5f,0.5f,0.5f);
			}
			UpdateMoneyLabel();
		}

		public void SetMaterials( _Card.CardData[ ] materials ) {
			mMaterialCards = materials;
			ResetMaterial();
		}
		public void ClearMaterials() {
			mMaterialCards = null;
			ResetMaterial();
		}
			
		public void SetBase( _Card.CardData baseCard ) {
			mBase = baseCard;
			mBasePack = null;
			// A null base clears the pending pack but leaves the previous labels and skill rows on
			// screen.
			if( mBase == null ) return;
			mBasePack = new CardPack( );
			mBaseCharaTransform.FindChild("Unselected").gameObject.SetActive( false );
			mBaseCharaTransform.FindChild("Selected").gameObject.SetActive( true );

			mBasePack.SetCardData( baseCard, false );

			SetExp( baseCard.mExp);
			// Shows the remaining exp to the next level; a negative result renders as "--".
			SetNext( GetBase().mToNextExp-GetBase().mExp );
			SetPrice( GetFusionController().GetFusionPrice( GetBase(),GetMaterials()));
			SetLevel( GetBase().mLevel, GetBase().mMaxLevel, GetBase().mExp,GetBase().mToNextExp, GetBase().mPrevLevelExp );
			SetHP( GetBase().mHitPoint );
			SetAttack( GetBase().mOffence );
			SetDefense( GetBase().mDefence );

			// Both skill rows are hidden first, so a card with one skill leaves row 2 hidden.
			mSkillRoot1.SetActive( false );
			mSkillRoot2.SetActive( false );
			mSkillNext1.SetActive( false );
			mSkillNext2.SetActive( false );
			var skillData = baseCard.mSkillData;
			int length = skillData.mSkill.Length;
			// SetSkillData treats any index other than 0 as row 2, so a third skill would
			// overwrite it.
			for( int index = 0; index < length; ++index) {
				SetSkillData( index, skillData.mSkill[ index ] );
			}
		}
		/// <summary>
		/// Re-reads the base from GameContext's card list by mUniqueID to pick up changed stats; if
		/// no card matches, the old data stays.
		/// </summary>
		public void UpdateBase() {
			if( mBase == null ) return;
			var gameContext = GameContext.instance;

			var cardData = gameContext.mCardData;
			foreach( var card in cardData) {
				if( card.mUniqueID == mBase.mUniqueID ) {
					SetBase( card );
					break;
				}
			}
		}


		public _Card.CardData[ ] GetMaterials() {
			return mMaterialCards;
		}

		public _Card.CardData GetBase() {
			return mBase;
		}


		void SetSkillData( int index, _Card.Skill skill ) {
			// Percent progress within the current skill level: with prev 100, next 300 and exp
			// 150, the result is 50/200*100 = 25.
			var exp = (int)((float)(skill.mExp-skill.mPrevLevelExp)/(float)(skill.mToNextExp-skill.mPrevLevelExp) *100);
			if( index == 0 ) {
				mSkillRoot1.SetActive( true );
				mSkillNext1.SetActive( true );
				mSkillLvLabel1.text = "スキル1Lv."+skill.mLevel+"/"+skill.mMaxLv;
				// At max level the gauge is drawn full and no remaining exp is shown.
				if( skill.mLevel != skill.mMaxLv ) {
					mSkillGauge1.SetValue( exp );
					mSkillNextLabel1.text = (skill.mToNextExp - skill.mExp ).ToString();
				} else {
					mSkillGauge1.SetFull();
					mSkillNextLabel1.text = "--";
				}
			} else {
				mSkillRoot2.SetActive( true );
				mSkillNext2.SetActive( true );
				mSkillLvLabel2.text = "スキル2Lv."+skill.mLevel+"/"+skill.mMaxLv;
				if( skill.mLevel != skill.mMaxLv ) {
					mSkillGauge2.SetValue( exp );
					mSkillNextLabel2.text = (skill.mToNextExp - skill.mExp ).ToString();
				} else {
					mSkillGauge2.SetFull();
					mSkillNextLabel2.text = "--";
				}
			}
		}

		FusionController GetFusionController() {
			if( mFusionController == null ) {
				// The lookup by path runs once, and the result is cached in mFusionController.
				mFusionController = GameContext.instance.getMainScreenScript().mPanelHolderScript.gameObject.transform.FindChild("CardHolder/Tab01").gameObject.GetComponent<FusionController>();
			}
			return mFusionController;
		}		

		public void GoToMaterialSelect(){
			// Moves from the InnerHolder00 tab to the InnerHolder01 tab, the material selection
			// panel.
			Transform current = GameContext.instance.getMainScreenScript().mPanelHolderScript.gameObject.transform.FindChild("CardHolder/Tab01/InnerHolder00/Tab");
			Transform next = GameContext.instance.getMainScreenScript().mPanelHolderScript.gameObject.transform.FindChild("CardHolder/Tab01/InnerHolder01/Tab");
		
			GameContext.instance.getMainScreenScript().mPanelHolderScript.jumpPanelFromTo ( current, next );
		}

		public void GoToBaseSelect() {
			// Materials are cleared before returning, because they were chosen for the old base.
			ClearMaterials();
			Transform current = GameContext.instance.getMainScreenScript().mPanelHolderScript.gameObject.transform.FindChild("CardHolder/Tab01/InnerHolder00/Tab");
			Transform next = GameContext.instance.getMainScreenScript().mPanelHolderScript.gameObject.transform.FindChild("CardHolder/Tab01");
			GameContext.instance.getMainScreenScript().mPanelHolderScript.jumpPanelFromTo ( current, next );
		}


		public void SetExp( int exp ) {
			mExpLabel.text = "" + exp;
		}
		public void SetNext( int next ) {
			if( next < 0 ) {
				mNextLabel.text = "--";
			} else {
				mNextLabel.text = "" + next;
			}
		}
		public void SetPrice( int price ) {
			mPriceValueLabel.text = "" + price;
		}
		public void SetLevel( int lv, int maxLv, int exp, int toNextExp, int prevLevelExp ) {
			Debug.Log( "Prev:"+prevLevelExp+" Next:"+toNextExp );

			mLevelLabel.text = "Lv."+ lv + "/" + maxLv;
			int value = 100;
			if( toNextExp >= 0) {
				// Integer percent within the level: with prev 100, next 300 and exp 250, this
				// gives 150*100/200 = 75. A negative toNextExp means max level, so the gauge is
				// drawn full.
				value                   = ((exp-prevLevelExp)*100)/(toNextExp-prevLevelExp);
				mExpGauge.SetValue( value );
			} else {
				mExpGauge.SetFull();
			}
		}
		public void SetHP( int hp ) {
			mHPValueLabel.text = "" + hp;
		}
		public void SetAttack( int attack ) {
			mAttackValueLabel.text = "" + attack;
		}
		public void SetDefense( int defense ) {
			mDefenseValueLabel.text = "" + defense;
		}

		void UpdateMoneyLabel() {
			var fusionController = GetFusionController();
			// Uses the FusionController's own base and materials, not this view's copies.
			var money = fusionController.GetFusionPrice( fusionController.GetBaseCardData(), fusionController.GetMaterials() );
			mMoneyLabel.text = "必要ゼニ:"+money;
		}

		public void ShowBaseProfile()
		{
			var fusionController = GetFusionController();
			var baseCardBData = fusionController.GetBaseCardData();
			if( baseCardBData == null ) return;

			// Creates a profile prefab and fills it with the base card; nothing happens when no
			// base is selected.
			var pref	                                   = ProfileController.CreatePrefs( );
			var temporaryController 	                   =	pref.GetComponentInChildren<ProfileController>();

			temporaryController.SetCardData( baseCardBData );

		}

		public void CloseProfile() {
			var materials = GetFusionController().GetMaterials();
			var list = new System.Collections.Generic.List<_Card.CardData>();
			// Keeps only materials whose mProtected is 0, so cards protected while their profile
			// was open leave the selection.
			foreach( var material in materials) {
				if(material.mProtected==0) {
					list.Add( material );
				}
			}

			materials = list.ToArray();
			// The filtered list is pushed to both the FusionController and this view to keep them
			// in step.
			GetFusionController().SetMaterials( materials );
			SetMaterials( materials );
			SetPrice( GetFusionController().GetFusionPrice( GetBase(),materials) );
		}
	}
}
