/*
 * Shows one page of the quest deck picker. Init fills a fixed set of member slots from the given
 * cards, starts a small card image load for each card, and hands each slot to its
 * DeckMemberComponent. It also fills the deck name, stat labels, total power, the helper card
 * image and the helper's skill titles. Update polls the per-card loads and releases each handle
 * once it has loaded, and polls the helper image load separately. UpdateCardData swaps new cards
 * into an existing page, and setMemberData rebuilds the member data with the guild bonus applied.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class QuestDeckControl : MonoBehaviour
{
	public Material originalMaterial;
	
	public DeckMemberComponent[] gangObject;
	
	public UILabel mHelpSkillTitle1;
	public UILabel mHelpSkillTitle2;
	
	public UITexture mTexHelpCard;
	
	public UILabel mLabelDeckName;
	public UILabel mLabelOffence;
	public UILabel mLabelDefence;
	public UILabel mLabelHP;
	public TotalPowerComponent mTotalPower;
	private int disp_index;
	
	public ButtonToggleComponent mButttonL;
	public ButtonToggleComponent mButttonR;
		
	private int deckIndex;
	
	private DeckSelectCardData[] decks;
	private AssetBundleManager.AssetBundleLoading helpLoader = null;
	
	private _Member.MemberData mMemberData;

	/// <summary>
	/// Holds pending card image loads. An entry leaves the list once Update has released it, so
	/// UpdateCardData and OnDestroy only release handles that are still listed here.
	/// </summary>
	List<AssetBundleManager.AssetBundleLoading> loaderList = new List<AssetBundleManager.AssetBundleLoading>();
	List<AssetBundleManager.AssetBundleLoading> removeloaderList = new List<AssetBundleManager.AssetBundleLoading>();
	void Ondestroy()
	{
		this.mTexHelpCard = null;
	}
	
	void Update()
	{
		if( loaderList.Count > 0 ){
			removeloaderList.Clear();
			// Removal happens in a second pass because the list cannot change while foreach walks
			// it. Loads that have not finished are passed to AssetErrCheck on every frame.
			foreach( AssetBundleManager.AssetBundleLoading loader in this.loaderList ){
				if( AssetBundleManager.IsLoaded( loader ) )
				{
					AssetBundleManager.Release( loader );
					removeloaderList.Add( loader );
				}else{
					GameContext.instance.AssetErrCheck<UnityEngine.Object>( loader );
				}
			}
			foreach( AssetBundleManager.AssetBundleLoading ar in this.removeloaderList ){
				this.loaderList.Remove( ar );
			}
		}
		if( helpLoader != null )
		{
			// The helper image is applied once it has loaded; on error the handle is only released
			// and the texture is left as it was.
			if( AssetBundleManager.IsLoaded( helpLoader ) ){
				mTexHelpCard.mainTexture = AssetBundleManager.GetObject<Texture2D>( helpLoader );
				AssetBundleManager.Release( helpLoader );
				helpLoader = null;
			}else if( helpLoader.isError ){
				AssetBundleManager.Release( helpLoader );
				helpLoader = null;
			}
		}
	}
	
	void OnDestroy()
	{
		if( loaderList.Count > 0 )
		{
			foreach( AssetBundleManager.AssetBundleLoading loader in loaderList )
			{
				AssetBundleManager.Release( loader );
			}
		}
	}
	
	public void Init(int _deckIndex,  _Card.CardData[] _decks, int sub_num,int disp_index )
	{
		// Slots are created fresh with empty card data, so any slot past the number of given cards
		// keeps an empty card.
		decks = new DeckSelectCardData[_Card.Deck._MainMemberMine];
		for( int i = 0;i < decks.Length;i++ ){
			decks[i] = new DeckSelectCardData();
			decks[i].card = new _Card.CardData();
		}

		int gangObjectLength = gangObject.Length;
		this.disp_index = disp_index;
		deckIndex = _deckIndex;
		int numCards = _decks.Length;

		for(int i=0; i<gangObjectLength; i++)
		{
			if( decks[i] != null && decks[i].abls != null )
			{
				AssetBundleManager.Release( decks[i].abls );
			}
			if(i<numCards)
			{
				decks[i].card.Copy(_decks[i]);
				decks[i].abls = _Card.CardData.GetSmallCardAssetLoader( _decks[i].mImage );
				AssetBundleManager.LoadStart<Texture2D>( decks[i].abls );
				// Contains stops a loader object from being listed twice, so Update releases it
				// only once.
				if( !loaderList.Contains(decks[i].abls ) )
				{
					loaderList.Add( decks[i].abls );
				}
			}

			DeckMemberComponent deckMemberComponent = gangObject[i];
			if( deckMemberComponent != null )
			{
				deckMemberComponent.Initialize( this, ref decks[i] );
			}
		}
		
		// The arrows are disabled at the ends. With DeckMaxNum 3, index 0 disables only the left
		// arrow and index 2 disables only the right arrow.
		mButttonL.SetEnable( (_deckIndex > 0) );
		mButttonR.SetEnable( (_deckIndex < (GameContext.instance.mPlayerData.DeckMaxNum - 1)) );
		
		DeckSelectCardData player_card = new DeckSelectCardData();
		player_card.card = GameContext.instance.getQuestHelperPlayerCardData();
		
		List<_Card.CardData> list_sub_card_data = new List<_Card.CardData>();
		// The stats count the deck's stored main cards, plus the quest helper card as one extra
		// main member, together with the sub deck.
		foreach( _Card.CardData data in GameContext.instance.GetDeckMainCardData(_deckIndex) )
		{
			list_sub_card_data.Add( data );
		}
		
		list_sub_card_data.Add( player_card.card );
		
		_Card.CardData[] main_deck_data = list_sub_card_data.ToArray();
		_Card.CardData[] sub_deck_data = GameContext.instance.GetDeckSubCardData(_deckIndex);
		
		_Card.DeckStatus deckStatus = _Card.DeckStatus.Get( main_deck_data, sub_deck_data );

		// The number shown is 1-based, so index 0 of 3 decks reads 1/3 after the prefix.
		mLabelDeckName.text = string.Format( "スカッド{0}/{1}",_deckIndex+1,GameContext.instance.mPlayerData.DeckMaxNum );
		
		mLabelOffence.text		= deckStatus.offence.ToString();
		mLabelDefence.text		= deckStatus.defence.ToString();
		mLabelHP.text = deckStatus.hitPoint.ToString();
		mTotalPower.SetNum( deckStatus.totalPower );
		
		helpLoader = _Card.CardData.GetSmallCardAssetLoader( player_card.card.mImage );
		AssetBundleManager.LoadStart<Texture>( helpLoader );
		
		
		string textCommon0103			= MonoBehaviourSingleton<TextManager>.GetInstance().DB.GetTextData("COMMON","COMMON_0103").Texts;
		string textCommon0104			= MonoBehaviourSingleton<TextManager>.GetInstance().DB.GetTextData("COMMON","COMMON_0104").Texts;
		
		// With no skills both titles are blanked. With two or more, both titles come from the
		// first two skills, and with exactly one only the first title is filled. Each text is used
		// as a format string and receives, for example, "name   Lv.3" for a level 3 skill.
		if( player_card.card._SkillData.mSkill == null || player_card.card._SkillData.mSkill.Length == 0 )
		{
			mHelpSkillTitle1.text 	= string.Empty;
			mHelpSkillTitle2.text	= string.Empty;
		}else if( player_card.card._SkillData.mSkill.Length >= 2 )
		{
			_Card.Skill skill1 = player_card.card._SkillData.mSkill[0];
			_Card.Skill skill2 = player_card.card._SkillData.mSkill[1];
			
			mHelpSkillTitle1.text 	= string.Format( textCommon0103, skill1.mSkillName + "   Lv." + skill1.mLevel.ToString() );
			mHelpSkillTitle2.text	= string.Format( textCommon0104, skill2.mSkillName + "   Lv." + skill2.mLevel.ToString() );
		}else{
			_Card.Skill skill1 = player_card.card._SkillData.mSkill[0];
			mHelpSkillTitle1.text 	= string.Format( textCommon0103, skill1.mSkillName + "   Lv." + skill1.mLevel.ToString() );
			mHelpSkillTitle2.text	= string.Empty;
		}
	}
	
	public void UpdateCardData( _Card.CardData[] _decks )
	{
		int gangObjectLength = gangObject.Length;
		for(int i=0; i<gangObjectLength; i++)
		{
			// Only handles still in loaderList are released here. A handle that Update already
			// released was removed from the list, so Remove returns false and it is not released a
			// second time.
			if( decks[i].abls != null )
			{
				if( loaderList.Remove( decks[i].abls ) )
					AssetBundleManager.Release( decks[i].abls );
				decks[i].abls = null;
				decks[i].imageTex = null;
			}
		}
		
		int numCards = _decks.Length;
		for(int i=0; i<gangObjectLength; i++)
		{
			if(i<numCards)
			{
				decks[i].card.Copy(_decks[i]);
				decks[i].abls = _Card.CardData.GetSmallCardAssetLoader( _decks[i].mImage );
				AssetBundleManager.LoadStart<Texture2D>( decks[i].abls );
				if( !loaderList.Contains( decks[i].abls ) )
				{
					loaderList.Add( decks[i].abls );
				}
			}else{
				// Slots past the new card count are reset to an empty card.
				decks[i].card.Copy( new _Card.CardData() );
			}
		}
	}

	public void setMemberData(_Card.CardData[] maindeck, _Card.CardData[] subdeck )
	{
		// A fresh MemberData is built on every call. Each index is copied straight across, so the
		// given arrays must fit the main and sub member slots.
		mMemberData = new _Member.MemberData();
		mMemberData.setBattleScript( GameContext.instance.mBattleCalc );
		mMemberData.init();

		int length = maindeck.Length;
		for(int i=0; i<length; i++)
		{
			mMemberData.mMainMember[i].mCardData.Copy( maindeck[i] );
		}

		length = subdeck.Length;
		for(int i=0; i<length;i++){
			mMemberData.mSubMember[i].mCardData.Copy( subdeck[i] );
		}
		
		GameContext.instance.mGuildBounusParam.UpdateBounus( ref mMemberData );
		mMemberData.calc();
	}
	
	public int DeckIndex
	{
		get{ return deckIndex; }
	}
	
	public int DispIndex
	{
		get{ return disp_index; }
	}
	
	void OnClickHelpProfile()
	{
		// Opens a profile prefab for the quest helper card with its result mask turned on.
		GameObject instance = ProfileController.CreatePrefs();
		instance.GetComponentInChildren<ProfileController>().SetCardData( GameContext.instance.getQuestHelperPlayerCardData() );
		instance.GetComponentInChildren<ProfileController>().mHelperSelectMasks.resultMask(true);
	}
		
}
