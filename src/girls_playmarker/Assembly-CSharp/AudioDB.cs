/*
 * Holds the game's sound tables: enums naming the effect slots of two sound packs, music tracks
 * and scene-specific aliases, plus a file-name table for the music. create instantiates one pack
 * prefab per category and fills an AudioSource array indexed by enum value, taking each source
 * from the child object named after that enum entry. Game-pack effects requested through
 * playOneShot are only counted, then played at most once each per frame in LateUpdate; Common-pack
 * effects play at once. Playing, stopping, muting and pausing music are passed on to GameContext.
 */
using System;
using UnityEngine;

//! サウンドパックマネージャ
public class AudioDB : MonoBehaviour
{
  //! サウンドパック
  //! グループごとにインデックスを定義
  public enum Common : int
  {
    none              = 0,
    NONE              = none,
    SE_btn_cancel     = 1,		//キャンセル
    SE_btn_close      = 2,		//閉じる
    SE_btn_decide     = 3,		//決定
    SE_btn_select     = 4,		//選択
    SE_btn_swipe      = 5,		//スワイプ
    SE_btn_tap        = 6,		//決定（全体ボタン）
    
    }

  //! バトルパック
  public enum Game : int
    {
    SE_ball_shoot,
    SE_battle_start,
    SE_beat_boss,
    SE_beat_enemy,
    SE_boss_appear,
    SE_boss_failed,
    SE_box_bound,
    SE_box_open,
    SE_coin_get,
    SE_enemy_attack,
    SE_enemy_turn_efx,
    SE_enemy_turn_info,
    SE_fever_max,
    SE_fever_start,
    SE_fukidashi,
    SE_gacha_cutin_01,
    SE_gacha_cutin_02,
    SE_gacha_cutin_03,
    SE_gacha_footstep,
    SE_gacha_get_R,
    SE_gacha_get_SR,
    SE_gacha_get_UR,
    SE_gacha_wipe_01,
    SE_gacha_wipe_02,
    SE_gauge_extend,
    SE_gauge_max,
    SE_heart_get,
    SE_ichigeki_start,
    SE_item_get,
    SE_kanryo_moji,
    SE_kanryo_wipe,
    SE_kugi_appear,
    SE_kugi_bound_01,
    SE_kugi_bound_02,
    SE_kugi_bound_03,
    SE_kugi_bound_l,
    SE_kugi_break,
    SE_kugi_break_l,
    SE_move_footstep_L,
    SE_move_footstep_R,
    SE_move_pan,
    SE_punch_01,
    SE_punch_02,
    SE_punch_03,
    SE_punch_04,
    SE_punch_05,
    SE_punch_strong,
    SE_recovery,
    SE_skill_start,
    SE_slot_roll,
    SE_slot_stop,
    SE_stage_info,
    SE_stage_start,
    SE_success,
    SE_text_effect,
    SE_kakusei_light,
    SE_kak_sozai_ido2,
    SE_clear,
    /// <summary>
    /// Alias of SE_punch_strong with the same value, so both names address one slot.
    /// </summary>
    UPGRADE_TORNADO_HIT = SE_punch_strong,
    };

  //! サウンドパックリスト
  public enum Category : int
  {
    Common, Game, Num
  };

  //! BGM
  public enum BGM : int
  {
    BGM_title,
    BGM_menu,
    BGM_stage_01,
    BGM_stage_02,
    BGM_stage_03,
    BGM_stage_boss,
    JNG_lose,
    JNG_rank_in,
    JNG_stage_start,
    JNG_win,
  }

  //! BGM by scene (names the game screen uses)
  public enum Music : int
  {
    /// <summary>
    /// These names share values with BGM entries, so casting one to BGM selects that track;
    /// BOSS_LAST and VERSUS both map to BGM_stage_boss.
    /// </summary>
    TIGER = (int)BGM.BGM_stage_01, FALCON = (int)BGM.BGM_stage_02, SCORPION = (int)BGM.BGM_stage_03, BOSS_LAST = (int)BGM.BGM_stage_boss,
    VERSUS = (int)BGM.BGM_stage_boss, TARGET_DISP = (int)BGM.JNG_stage_start, VSWIN = (int)BGM.JNG_win, BEATOFF = (int)BGM.JNG_lose,
  }

  //! battle pack SE by target (names the stage targets use)
  public enum GameSE : int
  {
    kyu1 = (int)Game.SE_kugi_bound_01, fever_renda = (int)Game.SE_heart_get, tatekomi = (int)Game.SE_kugi_appear, chakarare = (int)Game.SE_coin_get,
  }

  //! ファイル名テーブル
  private static string[] bgmTbl = new string[] {
    "BGM_title_hca.hca",
    "BGM_menu_hca.hca",
    "BGM_stage_01_hca.hca",
    "BGM_stage_02_hca.hca",
    "BGM_stage_03_hca.hca",
    "BGM_stage_boss_hca.hca",
    "JNG_lose_hca.hca",
    "JNG_rank_in_hca.hca",
    "JNG_stage_start_hca.hca",
    "JNG_win_hca.hca",
  };

  //! ファイル名に
  public static string getFileName( BGM id )
  {
    // The table is indexed by the enum's integer value, so its order must follow the BGM
    // declaration: BGM_title (0) gives the first file name.
    return bgmTbl[ (int) id ];
  }

  //! サウンドパック構造体
  struct Pack
  {
    public AudioSource[] audio_;
    public GameObject obj_;
  }

  //! サウンドパックオブジェクト配列
  private Pack[] packs_;

  //! パック prefab
  public GameObject[] packPrefabs_;

  /// <summary>
  /// Per-slot request counts for the Game pack, indexed like Game; create(Category.Game) resizes it
  /// to the pack's slot count and zeroes it.
  /// </summary>
  public int[] mAudioBuff;
  public int mBuffID = 0;
  
  private void Awake()
  {  
    packs_ = new Pack[(int)Category.Num];

    for( int i = 0; i < (int)Category.Num; i++ )
    {
      packs_[ i ].obj_ = null;
    }
    mBuffID = 0;
  } 

  private void LateUpdate()
  {
    playAudioBuff();
  }
  
  private void cleanAudioBuff()
  {
    int lenMax = mAudioBuff.Length;
    
    for( int len = 0; len < lenMax; len++ )
    {
      mAudioBuff[ len ] = 0;
    }
  }
  
  private void playAudioBuff()
  {
    int lenMax = mAudioBuff.Length;
    
    for( int len = 0; len < lenMax; len++ )
    {
      // Any non-zero count triggers one playback and is then reset. Three playOneShot calls for
      // SE_ball_shoot in one frame leave 3 in slot 0 and produce a single sound.
      if(mAudioBuff[ len ] > 0)
      {
        AudioSource audio = get( Category.Game, len);
        audio.volume = GameStatic.instance.mSEVolume;
        audio.PlayOneShot(audio.clip);
        audio.mute = !GameContext.instance.mConfig._se;
        
        mAudioBuff[ len ] = 0;
      }
    }
  }

  //! インスタンス
  public void create( Category category )
  {
    //! 番号で取得
    int categoryId = ( int ) category;

    //! 作成済みだったら
    if( null != packs_[ categoryId ].obj_ )
    {
      return;
    }

    //! game object を作って 親 game object に
    packs_[ categoryId ].obj_ = Instantiate( packPrefabs_[ categoryId ] ) as GameObject;
    packs_[ categoryId ].obj_.transform.parent = transform;

    switch( category )
    {
      //! ゲーム
      case Category.Game:
        createPack<Game>( ref packs_[ categoryId ] );
        
        int buffMax = packs_[ (int)Category.Game ].audio_.Length;
        mAudioBuff = new int[buffMax];
        cleanAudioBuff();
        break;

      //! 共通
      case Category.Common:
        createPack<Common>( ref packs_[ categoryId ] );
        break;
    }


  }

  //! インスタンス
  public void destroy( Category category )
  {
    ObjectUtil.destroyGameObject( ref packs_[ ( int ) category ].obj_ );
  }

  //! 取得
  public AudioSource get( Category category, int id )
  {
    // Pack is a struct, so this copies it, but the array reference inside is shared. An id past
    // the array end throws IndexOutOfRangeException, and a category not yet created has a null
    // array.
    Pack pack = packs_[ ( int ) category ];
    return pack.audio_[ id ];
  }

  //! 再生
  public void playOneShot( Category category, int id )
  {
    switch(category)
    {
      case Category.Game:
        mAudioBuff[ id ]++;        
        break;
        
      default:
        AudioSource audio = get( category, id );
        audio.volume = GameStatic.instance.mSEVolume;
        audio.PlayOneShot(audio.clip);
        audio.mute = !GameContext.instance.mConfig._se;
        break;
    }
    
  }

  //! インスタンス
  private void createPack<T>( ref Pack pack )
  {
    T[] values = ( T[] ) Enum.GetValues( typeof( T ) );
    int size = 0;
    foreach( T value in values )
    {
      // The array length is the largest enum value plus one, so aliases and gaps are allowed.
      // Common's largest value, 6, gives 7 slots, with slot 0 for none.
      size = Math.Max( size, Convert.ToInt32( value ) + 1 );
    }
    pack.audio_ = new AudioSource[size];

    Transform trans;

    int count = 0;
    foreach( T value in values )
    {
      //! 見つけて代入
      trans = pack.obj_.transform.FindChild( value.ToString() );
      // Each slot is filled from the child whose name matches the enum entry; a missing child
      // leaves the slot null.
      pack.audio_[Convert.ToInt32( value )] = ( null == trans ) ?  null : trans.audio;

      count++;
    }

  }

  public void playBGM(int id)
  {
    // Enum.ToObject does not check the range, so any int is passed on as a BGM value.
    BGM bgmID = (BGM)Enum.ToObject(typeof(BGM), id);
    GameContext.instance.playADX(bgmID);
    GameContext.instance.enableBGM(GameContext.instance.mConfig._bgm);
  }

  public void allStop( bool isBGMonly = true )
  {
    // With the default true, only the music is stopped; false also stops every AudioSource in
    // every pack and clears pending Game requests.
    if(!isBGMonly)
    {
      for( int i = 0; i < packs_.Length; i++ )
      {
        for( int j = 0; j < packs_[ i ].audio_.Length; j++ )
        {
          packs_[ i ].audio_[ j ].Stop();
        }
      }
      
      cleanAudioBuff();
    }
    
    GameContext.instance.stopADX();
  }

  public void enableSE( bool en )
  {
    for( int i = 0; i < packs_.Length; i++ )
    {
      for( int j = 0; j < packs_[ i ].audio_.Length; j++ )
      {
        packs_[ i ].audio_[ j ].mute = !en;
      }
    }
  }

  public void enableBGM( bool en )
  {
    GameContext.instance.muteADX( !en );
  }

  public void soundPause( bool pause )
  {
    GameContext.instance.pauseADX( pause );
  }
}
