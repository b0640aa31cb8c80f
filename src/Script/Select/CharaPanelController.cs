/*
 * Drives one card panel in a selection grid. It shows the card's thumbnail, a stat line picked by
 * InfoType, and overlay markers for main deck, sub deck, new, locked, special, cost over, low
 * funds and same character. Panels sort through IComparable using each panel's own sort settings.
 * Thumbnails load asynchronously: Refresh starts a loader, Update polls it, and OnDestroy releases
 * any pending loader and closes an open profile. A CanSelect delegate can block selection.
 */
using UnityEngine;

namespace Fusion
{
public class CharaPanelController : MonoBehaviour, System.IComparable
{
	public bool					mIsSelected;
		
	/// <summary>
	/// This is non-null only while a thumbnail load is pending.
	/// </summary>
	private AssetBundleManager.AssetBundleLoading	mLoader;

	private _Card.CardData		mCardData;
	
	[SerializeField ] Texture2D	mBkTexture;
	[SerializeField ] UITexture	mUTex;
    // チェック用デリゲート
    private CanSelect           mCanSelect;

    [SerializeField ] Transform mButton;
    [SerializeField ] UIButtonMessage_PressHoldOrClick    mUIBM;

    [SerializeField ] Transform mMask;
	
	/// <summary>
	/// These two flags decide which deck marker SetInDeck and SetInSubDeck show, and whether the
	/// low-funds marker appears.
	/// </summary>
	private bool				mIsInMainDeck;
	private bool				mIsInSubDeck;

	private bool				mIsActive;
	
	private UILabel				mLabel;
	
	// 情報の種類
	public enum InfoType
	{
        IT_LEVEL            = 0,
        IT_FELLOWSHIP       = 1,
        IT_RARITY           = 2,
        IT_HP               = 3,
        IT_ATTACK           = 4,
        IT_DEFENCE          = 5,
        IT_COST             = 6,
        IT_GET              = 7,
        IT_TYPE             = 8,
        IT_PROTECT          = 9,
        IT_TOTAL_POWER      = 10,
        IT_ATTR             = 11,
    }
	
	private InfoType			mInfoType;
	
	// 情報昇降用
	private bool				mIsAscendingOrder;
	
    /// <summary>
    /// Holds the value last passed to SetLock.
    /// </summary>
    private bool                mIsLock;

    // プロフィールが閉じるときに呼び出すコールバック
    private ProfileController.VoidDelegate  mClosingFunc                = null;
	
	public static CharaPanelController	CreateCharaPanel()
	{
		GameObject prefab		= Resources.Load( "CharaPanelPrefs" ) as GameObject;
        GameObject obj			= Instantiate( prefab ) as GameObject;

		CharaPanelController ret = obj.GetComponent< CharaPanelController >();
		
        return ret;
	}

    public void SetCanSelect( CanSelect canSelect )
    {
        mCanSelect          = canSelect;
    }

	// 比較機能( 引数の順番: 降順 )
	public static int	CompareToS( int index, bool isAscendingOrder, _Card.CardData src, _Card.CardData dst )
	{
		// If either card is null the comparison is 0, and no fallback ordering is applied.
		if ( src == null || dst == null )
		{
			return 0;
		}
		
		int val	= 0;
		
		// index is an InfoType value.
		switch( index )
		{
		case 0:	// レベル
			val	= src.mLevel		- dst.mLevel;
			break;
		case 1:	// なつき
			val	= src.mKizunaPoint	- dst.mKizunaPoint;
			break;
		case 2:	// レアリティ
			val	= (int)src.mRarity	- (int)dst.mRarity;
			break;
		case 3:	// 体力
			val	= src.mHitPoint		- dst.mHitPoint;
			// Cases 3 to 5 break ties by offence+defence+HP total and then by rarity. For example,
			// HP 100 vs 100 with totals 250 vs 260 gives -10.
			if ( val == 0 )
			{
				int src_total = src.mOffence + src.mDefence + src.mHitPoint;
				int dst_total = dst.mOffence + dst.mDefence + dst.mHitPoint;
				val = src_total	- dst_total;
			}

			if ( val == 0 )
			{
				val = (int)src.mRarity - (int)dst.mRarity;
			}
			break;
		case 4:	// 攻撃
			val	= src.mOffence	- dst.mOffence;
			if ( val == 0 )
			{
				int src_total = src.mOffence + src.mDefence + src.mHitPoint;
				int dst_total = dst.mOffence + dst.mDefence + dst.mHitPoint;
				val = src_total	- dst_total;
			}

			if ( val == 0 )
			{
				val = (int)src.mRarity - (int)dst.mRarity;
			}
			break;
		case 5:	// 防御
			val	= src.mDefence	- dst.mDefence;
			if ( val == 0 )
			{
				int src_total = src.mOffence + src.mDefence + src.mHitPoint;
				int dst_total = dst.mOffence + dst.mDefence + dst.mHitPoint;
				val = src_total	- dst_total;
			}

			if ( val == 0 )
			{
				val = (int)src.mRarity - (int)dst.mRarity;
			}
			break;
		case 6:	// コスト
			val	= src.mCost		- dst.mCost;
			break;
		case 9:	// プロテクト
			val	= src.mProtected		- dst.mProtected;
			break;
        case 11: // 属性
            val = (int)src.mAttr    - (int)dst.mAttr;
            break;
		case 10:
			{
				int src_total = src.mOffence + src.mDefence + src.mHitPoint;
				int dst_total = dst.mOffence + dst.mDefence + dst.mHitPoint;
				val = src_total	- dst_total;

				if ( val == 0 )
				{
					val = (int)src.mRarity - (int)dst.mRarity;
				}
			}
			break;
		case 8:	// タイプ
			// The operands are swapped here, so ascending order on type puts the higher
			// getTypeValue first.
			val	= _Card.CardParam.getTypeValue( dst.mType ) - _Card.CardParam.getTypeValue( src.mType );
			break;
		case 7:	// 獲得順
			// Acquisition order parses mUniqueID as an int, which throws FormatException for a
			// non-numeric ID.
			val = int.Parse( src.mUniqueID )	- int.Parse( dst.mUniqueID );
			break;
		default:
			val	= 0;
			break;			
		}

		// Only the primary key is flipped. For example, a descending sort on level 10 vs 20 turns
		// -10 into +10, so the level-10 card sorts after the other.
		if ( !isAscendingOrder )
		{
			val = -val;
		}

		// Ties always fall back to album number and then numeric unique ID, both ascending
		// whatever the order flag.
		if ( val == 0 )
		{
			val = src.mAlbumNo - dst.mAlbumNo;

			if ( val == 0 )
			{
				val = int.Parse( src.mUniqueID )	- int.Parse( dst.mUniqueID );
			}
		}
		
		return val;
	}
	public int CompareTo( object obj )
	{
		// A non-panel argument throws InvalidCastException. The sort uses this panel's InfoType
		// and order flag, not those of the other panel.
		CharaPanelController other = (CharaPanelController)obj;
		
		return CompareToS( (int)mInfoType, mIsAscendingOrder, mCardData, other.mCardData );
	}
	public void	SetAscendingOrder( bool val )
	{
		mIsAscendingOrder	= val;
	}

    // Use this for initialization
    void Awake () 
	{
		mIsSelected			= false;
		
        // Needs a child at "Info/Label".
        GameObject go		= transform.FindChild( "Info/Label" ).gameObject;
        
		mLabel				= go.GetComponent< UILabel >();
		
		// mCardData is still null here, so this only clears the label.
		SetInfoType( InfoType.IT_LEVEL );
		
		mIsAscendingOrder	= false;
		
		mIsActive			= true;
	}

	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update () 
	{
		if ( mLoader != null )
		{
			// Once loaded, the texture is assigned and the loader released. Until then, each frame
			// runs the error check.
			if ( AssetBundleManager.IsLoaded( mLoader ) )
			{
				Texture2D texture	= AssetBundleManager.GetObject< Texture2D >( mLoader );
				mUTex.mainTexture	= texture;
				AssetBundleManager.Release( mLoader );
				mLoader				= null;
			}
			else
			{
                GameContext.instance.AssetErrCheck<Texture2D>( mLoader );
            }
		}
	}

	public void	SetCardData( _Card.CardData cardData )
	{
		// Passing the same reference does nothing and does not reload. Call Refresh to reload the
		// current card.
		if ( mCardData == cardData )
		{
			return;
		}
		
		mCardData				= cardData;
		
		Refresh();
	}
	
	public void	Refresh()
	{
		if( mCardData != null )
		{
            // Each Refresh starts a new thumbnail load.
            mLoader             = _Card.CardData.GetSmallCardAssetLoader( mCardData.mImage );
			AssetBundleManager.LoadStart< GameObject >( mLoader );

			SetInfoType( mInfoType );
			SetNew( mCardData.NewFlag );
			SetLock( mCardData.mProtected != 0 );
			SetSpecial( mCardData.mSpecialEffeect != 0 );
		}
		else
		{
			// With no card, the background texture is shown and SetInfoType clears the label.
			mUTex.mainTexture	= mBkTexture;
			SetInfoType( mInfoType );
		}
	}
	
	public _Card.CardData GetCardData()
	{
		return mCardData;
	}
	
	public void Select()
	{
        // When the delegate returns false, the selection state and marker stay unchanged.
        if ( mCanSelect != null && !mCanSelect() )
        {
            return;
        }

		// セレクト表示を表示
		Transform select	= transform.FindChild( "Selected" );
		select.gameObject.SetActive( true );
		
		mIsSelected			= true;
	}
	
	public void	Unselect()
	{
		// セレクト表示を非表示
		Transform select	= transform.FindChild( "Selected" );
		select.gameObject.SetActive( false );

		mIsSelected			= false;
	}
	
	public void ToggleSelect()
	{
		if ( mIsSelected )
		{
			Unselect();
		}
		else
		{
			Select();
		}
	}
	
	public bool IsSelected()
	{
		return mIsSelected;
	}
	
	public void	SetInfoType( InfoType type )
	{
		mInfoType			= type;
        if ( mCardData == null )
        {
            // With no card, the label stays empty whatever the type.
            mLabel.text     = string.Empty;
            return;
        }
		mLabel.text			= getInfoTypeText( mCardData, type );
	}
	
	public static string	getInfoTypeText( _Card.CardData card, InfoType type )
	{
		// IT_TOTAL_POWER has no case and yields "404". IT_PROTECT and IT_GET show the level.
		string ret = "404";
		switch( type )
		{
			case InfoType.IT_PROTECT:
				ret = "Lv." + card.mLevel.ToString();
				break;
			case InfoType.IT_GET:
				ret = "Lv." + card.mLevel.ToString();
				break;
			case InfoType.IT_ATTACK:
				ret = "攻:" + card.mOffence.ToString();
				break;
			case InfoType.IT_DEFENCE:
				ret = "防:" + card.mDefence.ToString();
				break;
			case InfoType.IT_HP:
				ret = "体:" + card.mHitPoint.ToString();
				break;
			case InfoType.IT_LEVEL:
				ret = "Lv." + card.mLevel.ToString();
				break;
			case InfoType.IT_COST:
				ret = "" + card.mCost.ToString();
				break;
			case InfoType.IT_RARITY:
				// Rarity is divided by 10, so a rarity value of 30 shows as ★3.
				ret = "★" + ((int)card.mRarity/10).ToString();
				break;
			case InfoType.IT_FELLOWSHIP:
				ret = card.mKizunaPoint.ToString() + "/" + card.mMaxKizunaPoint.ToString();
				break;
			case InfoType.IT_ATTR:
                ret = _Card.CardParam.getAttrChara( card.mAttr );
				break;
			case InfoType.IT_TYPE:
                ret = _Card.CardParam.getTypeChara( card.mType );
				break;
			default:
				break;
		}
		
		return ret;
	}

	// 押せないように
	public void	Inactivate()
	{
		mIsActive				= false;
		
        // Turns off clicks on the button and shows the mask over the panel.
        mUIBM.isClickEnable     = false;
		
		mMask.gameObject.SetActive( true );
	}
	
	// 押せるように
	public void	Activate()
	{
		mIsActive				= true;
		
        mUIBM.isClickEnable     = true;
		
		mMask.gameObject.SetActive( false );
	}

	public void	SetInDeck( bool val )
	{
		mIsInMainDeck				= val;
		
		Transform deck			= transform.Find( "InDeck" );
		deck.gameObject.SetActive( val );
		
		// Both branches re-apply the sub-deck flag. SetInSubDeck then hides its marker while the
		// card is in the main deck and shows it again when the card leaves.
		if ( !mIsInMainDeck )
		{
			if ( mIsInSubDeck )
			{
				SetInSubDeck( true );
			}
		}
		else
		{
			if ( mIsInSubDeck )
			{
				SetInSubDeck( true );
			}
		}
	}
	
	public void SetScrollView( GameObject go )
	{
		Transform button			= transform.Find( "Button" );
		button.gameObject.GetComponent< UIDragScrollView >().scrollView = go.GetComponent<UIScrollView>();
	}

	public void	SetNew( bool val )
	{
		Transform isNew			= transform.Find( "isNew" );
		isNew.gameObject.SetActive( val );
	}

	public void	SetLock( bool val )
	{
        mIsLock                 = val;
		Transform isLocked		= transform.Find( "isLocked" );
		isLocked.gameObject.SetActive( val );
	}

    public bool IsLock()
    {
        return mIsLock;
    }

	public void	SetSpecial( bool val )
	{
		Transform isLocked		= transform.Find( "isSpecial" );
		isLocked.gameObject.SetActive( val );
	}

	public void	SetInSubDeck( bool val )
	{
		mIsInSubDeck			= val;
		
		// The main-deck marker takes precedence, but mIsInSubDeck still records the real state.
		if ( mIsInMainDeck )
		{
			val = false;
		}
		
		Transform deck			= transform.Find( "InSubDeck" );
		deck.gameObject.SetActive( val );
	}
	
	public void SetCostOver( bool val )
	{
		Transform isover		= transform.Find( "isCostOver" );
		isover.gameObject.SetActive( val );
	}
	
	// 資金が足りない状態の設定、デッキ内とサブデッキ内の場合は表示しない
	public void SetNotEngoughZeni( bool val )
	{
		Transform zeni	= transform.Find( "Zeni" );
		if ( val )
		{
			if ( !mIsInMainDeck && !mIsInSubDeck )
			{
				zeni.gameObject.SetActive( true );
			}
			else
			{
				zeni.gameObject.SetActive( false );
			}
		}
		else
		{
			zeni.gameObject.SetActive( false );
		}
	}

	public void	SetSameChara( bool val )
	{
		Transform sameChara	= transform.Find( "isSameChara" );
		sameChara.gameObject.SetActive( val );
	}

	public void ShowProfile( GameObject senderObject )
	{
		// Nothing opens while a common dialog is up.
		if ( CommonDialog.Exists() )
		{
			return;
		}

		// プロフィールが出ている場合は出さない
		if ( ProfileController.GetInstance() != null )
		{
			return;
		}

		_Card.CardData data = GetCardData();
		
		// An empty panel opens no profile.
		if ( data == null )
		{
			return;
		}

		GameObject profile = ProfileController.CreatePrefs();
		
		profile.GetComponentInChildren<ProfileController>().SetCardData( data );

        // The closing callback is passed on only when one has been set.
        if ( mClosingFunc != null )
        {
            profile.GetComponentInChildren< ProfileController >().SetClosingFunc( mClosingFunc );
        }
	}

    public void SetProfileClosingFunc( ProfileController.VoidDelegate closingFunc )
    {
        mClosingFunc            = closingFunc;
    }
	
	void OnDestroy()
	{
        //staticになっているので、安全策としてプロフィールを閉じる
        ProfileController instance = ProfileController.GetInstance();
        if ( instance != null )
        {
            // The callback is cleared first, so the profile ends with no closing callback left
            // from a panel being destroyed.
            instance.SetClosingFunc( null );
            instance.EndProfile();
        }
		if ( mLoader != null )
		{
			AssetBundleManager.Release( mLoader );
			mLoader		= null;
		}
	}
}

}
