/*
 * Runs a guild search screen: it sends a search or random-search request to the server, lists the
 * returned guilds ten to a page, and lets the player send a respect request to one of them. A
 * small state machine in mMode, advanced each frame from Update, drives the flow. The two send
 * states build an encoded packet and request it. Their response callback fills result_datas,
 * copies the name and activity inputs back from it, and switches to STATE_INVALID, whose setup
 * rebuilds the list and re-enables the buttons. Button handlers and the pull-down choice set
 * inputs and switch states, and current_start, shared by the paging handlers and CreateList, holds
 * the index of the first guild shown.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using Dorbetor;

public class GuildSearch: MonoBehaviour
{
    /// <summary>
    /// Number of guild panels per page; CreateList lays out at most this many, and the paging
    /// handlers move current_start by it.
    /// </summary>
    private const int page_num = 10;

    /// <summary>
    /// States driven by mMode; the two send states fire a request on entry, and STATE_INVALID is
    /// the idle state the screen returns to after each request or pull-down choice.
    /// </summary>
    enum STATE
    {
        STATE_INVALID,
        STATE_SEND,
        STATE_RESPECT_SEND,
        STATE_DIALOG_ACTIVE_PULL_DOWN,
        STATE_NETWORK_ERROR
    }

    public GameObject guildPanelOriginal;
    public GameObject guildPanelRoot;
    public UILabel inputGuildNameLabel;
    public UILabel inputGuildActiveStateLabel;
    public UIImageButton searchButton;
    public UIImageButton randomSerachButtton;
    public UILabel resultLabel;
    public GameObject warnLabel;

    public GameObject pageRoot;
    public UIImageButton prevButton;
    public UIImageButton nextButton;

    /// <summary>
    /// Last search result; it is created in Start and overwritten by each successful response, and
    /// it supplies the list entries, the count and the echoed search settings.
    /// </summary>
    private GuildSearchResultData result_datas;
    /// <summary>
    /// Guild chosen for a respect request; it is set only after the confirm dialog closes, right
    /// before STATE_RESPECT_SEND reads its PublicId.
    /// </summary>
    private BattleUserData respect_data;

    /// <summary>
    /// Sent as the Random flag; it starts true so the first request is a random search, and it is
    /// set back from each response.
    /// </summary>
    bool random = true;

    /// <summary>
    /// Pull-down index of the chosen activity policy; index 0 is shown with the same default label
    /// that Start sets.
    /// </summary>
    int selectActiveIndex = 0;
    /// <summary>
    /// Index into result_datas of the first guild on the current page; it may go negative after
    /// PrevClick until CreateList clamps it.
    /// </summary>
    int current_start = 0;
    

    private Util.Mode<GuildSearch, STATE> mMode;

    /// <summary>
    /// Enters STATE_SEND right away, so opening the screen fires a random search; both search
    /// buttons stay off until a response comes back.
    /// </summary>
    void Start()
    {
        mMode = new Util.Mode<GuildSearch, STATE>( this );
        mMode.Set( STATE.STATE_SEND );
        result_datas = new GuildSearchResultData( GameContext.instance.mSession );
        warnLabel.SetActive( false );
        searchButton.isEnabled = false;
        randomSerachButtton.isEnabled = false;
        inputGuildNameLabel.text = string.Empty;
        inputGuildActiveStateLabel.text = "気にしない";
        resultLabel.text = string.Empty;
        pageRoot.SetActive( false );
    }

    void Update()
    {
        mMode.Proc();
    }

    /// <summary>
    /// Idle setup after a response or a pull-down choice: rebuilds the page from result_datas at
    /// current_start, shows either the random label or the searched name and policy, and enables
    /// the search button only when the name holds more than spaces.
    /// </summary>
    void STATE_INVALID_Init()
    {
        DeleteList();
        CreateList();
        randomSerachButtton.isEnabled = true;
        if( result_datas.Random )
        {
            resultLabel.text = "ランダム";
        }
        else
        {
            resultLabel.text = result_datas.Name + "\n" + GuildActiveStateStatic.IndexToString( result_datas.ActiveState );
        }
        searchButton.isEnabled = ValidateName();
    }

    /// <summary>
    /// Disables every input, then sends the search with the current random flag, policy index and
    /// name text; the packet is JSON filled from GuildSearchPacket, stamped with the master
    /// version, encoded and appended to the request path.
    /// </summary>
    private void STATE_SEND_Init()
    {
        RespectEnable( false );
        randomSerachButtton.isEnabled = false;
        searchButton.isEnabled = false;

        Hashtable hashTable = new Hashtable();
        JsonConverter.ToJsonFiled( new GuildSearchPacket( GameContext.instance.mSession ) { Random = random, ActiveState = selectActiveIndex, Name = inputGuildNameLabel.text }, ref hashTable );
        hashTable = SessionData.SetMasterVersion( hashTable );
        string packet = NetworkSecurity.JsonEncode( hashTable, Ralnezo.Security.Mode.X_OR );

        ServerModule module = new ServerModule( "guildSearchGuild/" + packet );

        // Response handler. A transport exception and a timeout both offer retry or reboot, but
        // only the exception path moves to STATE_NETWORK_ERROR; a reply that is not a success
        // offers only reboot.
        module.SetCallBackOnLoadEnd( (IServerModule m) =>
            {
                ServerModule mm = m as ServerModule;
                if( mm != null )
                {
                    if( mm.Request.exception != null )
                    {
                        CommonDialog.GetInstance().SetButton0_CallBack( () =>
                        {
                            CommonDialog.GetInstance().SetNextCallBack( () =>
                            {
                                // Retries with the same module object captured from the outer
                                // method.
                                MonoBehaviourSingleton<ServerManager>.GetInstance().Request( module );
                            } );
                            return CommonDialog.NextState.CLOSE_DIALOG;
                        } );
                        CommonDialog.GetInstance().SetButton1_CallBack( () =>
                        {
                            CommonDialog.GetInstance().SetNextCallBack( () =>
                            {
                                GameContext.instance.sceneControllerScript.rebootGame();
                            } );
                            return CommonDialog.NextState.CLOSE_DIALOG;
                        } );
                        CommonDialog.GetInstance().Show( 1 );
                        mMode.Set( STATE.STATE_NETWORK_ERROR );
                    }
                    else if( ServerModule.timeOut( mm ) == true )
                    {
                        CommonDialog.GetInstance().SetButton0_CallBack( () =>
                        {
                            CommonDialog.GetInstance().SetNextCallBack( () =>
                            {
                                MonoBehaviourSingleton<ServerManager>.GetInstance().Request( mm );
                            } );
                            return CommonDialog.NextState.CLOSE_DIALOG;
                        } );
                        CommonDialog.GetInstance().SetButton1_CallBack( () =>
                        {
                            CommonDialog.GetInstance().SetNextCallBack( () =>
                            {
                                GameContext.instance.sceneControllerScript.rebootGame();
                            } );
                            return CommonDialog.NextState.CLOSE_DIALOG;
                        } );
                        CommonDialog.GetInstance().Show( 1 );
                    }
                    else if( ServerModule.isSuccess( mm ) == true )
                    {
                        string text = mm.Request.response.Text;
                        AppDebug.Log( text );
                        string decrypted = Ralnezo.Security.decrypt( Ralnezo.Security.Mode.X_OR, text, null );
                        AppDebug.Log( decrypted );
                        Hashtable data = Dorbetor.NewJSON.JsonDecode( decrypted ) as Hashtable;

                        // A present but null or empty "err" value counts as no error and falls
                        // through to normal handling.
                        bool isSearchError = false;
                        if( true == data.ContainsKey( "err" ) )
                        {
                            if( data[ "err" ] != null && string.IsNullOrEmpty( data[ "err" ].ToString() ) == false )
                            {
                                CommonDialog.GetInstance().Show( 105 );
                                isSearchError = true;
                                // The previous results and inputs stay as they were; only the list
                                // is rebuilt.
                                mMode.Set( STATE.STATE_INVALID );
                            }
                        }
                        if( isSearchError == false )
                        {
                            // Results are stored before entering STATE_INVALID so that the rebuilt
                            // list shows the new guilds.
                            GuildSearchResultData.ConvertFromJson( ref result_datas, data );

                            mMode.Set( STATE.STATE_INVALID );

                            // Copies the search settings the server echoes back into the inputs,
                            // so the next search or respect request resends them; ActiveState 0
                            // gets the default label instead of its mapped text.
                            string text2 = GuildActiveStateStatic.IndexToString( result_datas.ActiveState );
                            if( result_datas.ActiveState == 0 )
                            {
                                text2 = "気にしない";
                            }

                            inputGuildActiveStateLabel.text = text2;
                            inputGuildNameLabel.text = result_datas.Name;
                            selectActiveIndex = result_datas.ActiveState;
                            random = result_datas.Random;
                        }
                    }
                    else
                    {
                        CommonDialog.GetInstance().SetButton0_CallBack( () =>
                        {
                            CommonDialog.GetInstance().SetNextCallBack( () =>
                            {
                                GameContext.instance.sceneControllerScript.rebootGame();
                            } );
                            return CommonDialog.NextState.CLOSE_DIALOG;
                        } );
                        CommonDialog.GetInstance().Show( 2 );
                    }
                }
                return true;
            } );

        MonoBehaviourSingleton<ServerManager>.GetInstance().Request( module );
    }


    /// <summary>
    /// Same flow as STATE_SEND_Init, but it posts a respect request for respect_data and carries
    /// the current search settings; its reply is also read as a search result.
    /// </summary>
    private void STATE_RESPECT_SEND_Init()
    {
        RespectEnable( false );
        randomSerachButtton.isEnabled = false;
        searchButton.isEnabled = false;

        Hashtable hashTable = new Hashtable();
        JsonConverter.ToJsonFiled( new GuildSearchRespectAddPacket( GameContext.instance.mSession ) { Random = random, ActiveState = selectActiveIndex, Name = inputGuildNameLabel.text, HeadPublicId = respect_data.PublicId }, ref hashTable );
        hashTable = SessionData.SetMasterVersion( hashTable );
        string packet = NetworkSecurity.JsonEncode( hashTable, Ralnezo.Security.Mode.X_OR );

        ServerModule module = new ServerModule( "guildSearchGuildRespectAdd/" + packet );

        module.SetCallBackOnLoadEnd( (IServerModule m) =>
            {
                ServerModule mm = m as ServerModule;
                if( mm != null )
                {
                    if( mm.Request.exception != null )
                    {
                        CommonDialog.GetInstance().SetButton0_CallBack( () =>
                        {
                            CommonDialog.GetInstance().SetNextCallBack( () =>
                            {
                                MonoBehaviourSingleton<ServerManager>.GetInstance().Request( module );
                            } );
                            return CommonDialog.NextState.CLOSE_DIALOG;
                        } );
                        CommonDialog.GetInstance().SetButton1_CallBack( () =>
                        {
                            CommonDialog.GetInstance().SetNextCallBack( () =>
                            {
                                GameContext.instance.sceneControllerScript.rebootGame();
                            } );
                            return CommonDialog.NextState.CLOSE_DIALOG;
                        } );
                        CommonDialog.GetInstance().Show( 1 );
                        mMode.Set( STATE.STATE_NETWORK_ERROR );
                    }
                    else if( ServerModule.timeOut( mm ) == true )
                    {
                        CommonDialog.GetInstance().SetButton0_CallBack( () =>
                        {
                            CommonDialog.GetInstance().SetNextCallBack( () =>
                            {
                                MonoBehaviourSingleton<ServerManager>.GetInstance().Request( mm );
                            } );
                            return CommonDialog.NextState.CLOSE_DIALOG;
                        } );
                        CommonDialog.GetInstance().SetButton1_CallBack( () =>
                        {
                            CommonDialog.GetInstance().SetNextCallBack( () =>
                            {
                                GameContext.instance.sceneControllerScript.rebootGame();
                            } );
                            return CommonDialog.NextState.CLOSE_DIALOG;
                        } );
                        CommonDialog.GetInstance().Show( 1 );
                    }
                    else if( ServerModule.isSuccess( mm ) == true )
                    {
                        string text = mm.Request.response.Text;
                        AppDebug.Log( text );
                        string decrypted = Ralnezo.Security.decrypt( Ralnezo.Security.Mode.X_OR, text, null );
                        AppDebug.Log( decrypted );
                        Hashtable data = Dorbetor.NewJSON.JsonDecode( decrypted ) as Hashtable;

                        // Any non-empty "err" is mapped to a RespectState; states not listed in
                        // the switch show no dialog but still count as an error.
                        bool isRespectError = false;
                        if( true == data.ContainsKey( "err" ) )
                        {
                            if( data[ "err" ] != null && string.IsNullOrEmpty( data[ "err" ].ToString() ) == false )
                            {
                                AnyoneGuildData.RespectState err = AnyoneGuildData.ErrorIDToStatus( data[ "err" ].ToString() );
                                switch( err )
                                {
                                    case AnyoneGuildData.RespectState.NOT_EXIST_GUILD:
                                        CommonDialog.GetInstance().Show( 103 );
                                        break;
                                    case AnyoneGuildData.RespectState.RESPECT_MAX_MINE_LIMNIT:
                                        CommonDialog.GetInstance().Show( 144 );
                                        break;
                                    case AnyoneGuildData.RespectState.RESPECT_MAX_GUILD_LIMIT:
                                        CommonDialog.GetInstance().Show( 202 );
                                        break;
                                    case AnyoneGuildData.RespectState.ALREADY_RESPECT:
                                    case AnyoneGuildData.RespectState.SAME_GUILD_AND_HEAD:
                                        CommonDialog.GetInstance().Show( 105 );
                                        break;
                                }

                                isRespectError = true;
                            }

                            // Reached whenever the "err" key exists, even when it is empty; an
                            // empty value then also runs the success branch below, which sets the
                            // state again.
                            mMode.Set( STATE.STATE_INVALID );
                        }
                        if( isRespectError == false )
                        {
                            GuildSearchResultData.ConvertFromJson( ref result_datas, data );
                            // Besides the list, the reply updates the player data, from which the
                            // dialog below reads the respect counts.
                            GameContext.instance.UpdatePlayerDataFromJson( data );

                            mMode.Set( STATE.STATE_INVALID );

                            string text2 = GuildActiveStateStatic.IndexToString( result_datas.ActiveState );
                            if( result_datas.ActiveState == 0 )
                            {
                                text2 = "気にしない";
                            }

                            inputGuildActiveStateLabel.text = text2;
                            inputGuildNameLabel.text = result_datas.Name;
                            selectActiveIndex = result_datas.ActiveState;
                            random = result_datas.Random;

                            // Fills the success dialog's text placeholders with the guild name,
                            // then the player's current respect count and its maximum, read after
                            // the update above.
                            CommonDialog.GetInstance().SetOpeningCallBack( ( ref string title, ref string contents, ref string button0, ref string button1, ref string button2 ) =>
                            {
                                contents = string.Format( contents, respect_data.GuildName, GameContext.instance.mPlayerData.GuildRespectNum, GameContext.instance.mPlayerData.MaxRespectNum );
                            } );

                            CommonDialog.ShowDialog( 67 );
                        }
                    }
                    else
                    {
                        CommonDialog.GetInstance().SetButton0_CallBack( () =>
                        {
                            CommonDialog.GetInstance().SetNextCallBack( () =>
                            {
                                GameContext.instance.sceneControllerScript.rebootGame();
                            } );
                            return CommonDialog.NextState.CLOSE_DIALOG;
                        } );
                        CommonDialog.GetInstance().Show( 2 );
                    }
                }
                return true;
            } );

        MonoBehaviourSingleton<ServerManager>.GetInstance().Request( module );
    }


    /// <summary>
    /// Called as the name is edited; it gates the search button with ValidateName.
    /// </summary>
    public void InputGuildName()
    {
        searchButton.isEnabled = ValidateName();
    }

    /// <summary>
    /// Opens the policy pull-down with the first entry preselected and holds
    /// STATE_DIALOG_ACTIVE_PULL_DOWN while it is open. Choosing an entry only stores its index and
    /// text. Nothing is sent until a search button is pressed, and the return to STATE_INVALID
    /// rebuilds the page from the existing results.
    /// </summary>
    public void InputActiveStateClick()
    {
        PullDownDialog.GetInstance().SetOpeningCallBack( ( ref string title, ref string[] panelList, ref int selectedIndex ) =>
        {
            title = "連合活動方針";
            panelList = GuildActiveStateStatic.ActiveStatusPulldownList;
            selectedIndex = 0;
        } );

        PullDownDialog.GetInstance().SetSelectItemFunction( ( PullDownPanelController pullDownPanelController ) =>
        {
            selectActiveIndex = pullDownPanelController.GetIndex();
            inputGuildActiveStateLabel.text = pullDownPanelController.GetText();

            PullDownDialog.GetInstance().Close();

            mMode.Set( STATE.STATE_INVALID );
            return 0;
        } );

        PullDownDialog.GetInstance().Show();

        mMode.Set( STATE.STATE_DIALOG_ACTIVE_PULL_DOWN );

    }

    /// <summary>
    /// Named search: sends the entered name and policy with Random off.
    /// </summary>
    public void SerachButtonClick()
    {
        random = false;
        mMode.Set( STATE.STATE_SEND );
    }

    /// <summary>
    /// Random search: the name and policy are still sent, with Random on.
    /// </summary>
    public void RandomSerachButtonClick()
    {
        random = true;
        mMode.Set( STATE.STATE_SEND );
    }

    /// <summary>
    /// True when the name has at least one character other than half-width and full-width spaces;
    /// for example "a b" becomes "ab" and passes, while two spaces become empty and fail.
    /// </summary>
    bool ValidateName()
    {
        string text = inputGuildNameLabel.text;
        text = text.Replace( " ", string.Empty ).Replace( "　", string.Empty );

        if( text.Length <= 0 )
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Builds the current page. It instantiates one panel per guild, starting at current_start and
    /// stopping after page_num entries or at the end of the results, spaced 270 units down. It then
    /// sizes the scroll area and places the paging row under the last panel.
    /// </summary>
    void CreateList()
    {
        int num = result_datas.Num;
        // A negative start, left by PrevClick on the first page, is clamped to the first page.
        if( current_start < 0 ) this.current_start = 0;
        int num_ = 0;

        for( int i = this.current_start; i < this.current_start + page_num; i++ )
        {
            if( i >= num )
            {
                break;
            }
            num_++;
            int no_ = i - this.current_start;

            GameObject gameObject2 = Instantiate( guildPanelOriginal ) as GameObject;
            gameObject2.transform.parent = this.guildPanelRoot.transform;
            gameObject2.transform.localPosition = new Vector3( 0f, -270f * no_, 0 );
            GuildPanelScript component3 = gameObject2.GetComponent<GuildPanelScript>();
            if( component3 != null )
            {
                component3.setGuildData( this, result_datas.GetData( i ) );
            }
        }

        // An empty page (no results, or a start past the end) resets to the first page, hides
        // paging and shows the warning.
        if( num_ == 0 )
        {
            this.current_start = 0;
            pageRoot.SetActive( false );
            warnLabel.SetActive( true );
        }
        else
        {
            warnLabel.SetActive( false );

            guildPanelRoot.gameObject.SetActive( true );
            Vector3 v = guildPanelRoot.transform.localPosition;

            // Bottom edge of the last panel relative to the root's offset; for 3 panels with the
            // root at y 0, dif = -810 - 135 + 0 = -945, so the holder is resized to 945 + 500 =
            // 1445 and the paging row sits at y -945.
            float dif = ( -270f * num_ ) - 135f + v.y;

            GameContext.instance.getMainScreenScript().mPanelHolderScript.resizePanel( -dif + 500f );

            pageRoot.SetActive( true );
            pageRoot.transform.localPosition = new Vector3( 0f, dif, 0 );

            // Resizes this object's own box collider, when it has one, to a fixed area however
            // many panels are shown.
            if( collider != null )
            {
                BoxCollider bc = collider as BoxCollider;
                if( bc != null )
                {
                    bc.center = new Vector3( 0f, -1800f, 10f );
                    bc.size = new Vector3( 570f, 5000f, 0f );
                }
            }




            // Paging buttons: with at most one page both are off; otherwise prev is on unless at
            // the start, and next is on while guilds remain past this page. For 25 results, start
            // 10 shows 10 panels and 20 < 25 keeps next on; start 20 shows 5, and 25 is not below
            // 25, so next goes off.
            if( num <= page_num )
            {
                prevButton.isEnabled = false;
                nextButton.isEnabled = false;
            }
            else
            {
                if( this.current_start == 0 )
                {
                    prevButton.isEnabled = false;
                    if( num_ < num )
                    {
                        nextButton.isEnabled = true;
                    }
                    else
                    {
                        nextButton.isEnabled = false;
                    }
                }
                else
                {
                    prevButton.isEnabled = true;
                    if( this.current_start + num_ < num )
                    {
                        nextButton.isEnabled = true;
                    }
                    else
                    {
                        nextButton.isEnabled = false;
                    }
                }
            }
        }

        // Marks the enclosing NGUI panel dirty so the new widgets are redrawn.
        UIPanel uipanel = NGUITools.FindInParents<UIPanel>( base.transform );
        if( uipanel != null )
        {
            uipanel.SetDirty();
        }
    }

    /// <summary>
    /// Removes every panel under the list root and scrolls the enclosing scroll view back to its
    /// start position; the children are gathered first so the loop reads a fixed set rather than a
    /// hierarchy changing under it.
    /// </summary>
    void DeleteList()
    {
        List<GameObject> list = new List<GameObject>();
        int childCount = this.guildPanelRoot.transform.childCount;
        for( int i = 0; i < childCount; i++ )
        {
            Transform child = this.guildPanelRoot.transform.GetChild( i );
            list.Add( child.gameObject );
        }
        foreach( GameObject current in list )
        {
            Destroy( current );
        }

        UIScrollView component = NGUITools.FindInParents<UIScrollView>( base.transform.parent.gameObject );
        component.ResetPosition();
    }

    /// <summary>
    /// Moves back one page; CreateList clamps the start at zero.
    /// </summary>
    public void PrevClick()
    {
        this.current_start -= page_num;
        this.DeleteList();
        this.CreateList();
    }

    /// <summary>
    /// Moves forward one page; if nothing lies past the end, CreateList falls back to the first
    /// page.
    /// </summary>
    public void NextClick()
    {
        this.current_start += page_num;
        this.DeleteList();
        this.CreateList();
    }


    /// <summary>
    /// Asks the player to confirm a respect request for the given guild, unless the player data
    /// says respect is not available now. Only the button-1 callback triggers the request, and it
    /// stores the guild and enters STATE_RESPECT_SEND after the dialog has closed.
    /// </summary>
    void RespectButtonClick( BattleUserData data )
    {
        if( !GameContext.instance.mPlayerData.EnableGuildRespect )
        {
            CommonDialog.GetInstance().Show( 104 );
            return;
        }

        CommonDialog.GetInstance().SetOpeningCallBack( ( ref string title, ref string comment, ref string button0, ref string button1, ref string button2 ) =>
        {
            // Inserts the guild name into the confirm dialog's text.
            comment = string.Format( comment, data.GuildName );
        } );

        CommonDialog.GetInstance().SetButton1_CallBack( () =>
        {
            CommonDialog.GetInstance().SetNextCallBack( () =>
            {
                this.respect_data = data;
                this.mMode.Set( STATE.STATE_RESPECT_SEND );
            } );
            return CommonDialog.NextState.CLOSE_DIALOG;
        } );


        CommonDialog.GetInstance().Show( 66 );

        AppDebug.Log( "RespectButtonClick" );
    }

    /// <summary>
    /// Opens the guild's profile by TeamId with its respect button turned off.
    /// </summary>
    void PanelClick( BattleUserData data )
    {
        GuildProfile.GetInstance().SetDiableRespectButton();
        GuildProfile.GetInstance().Show( data.TeamId );
    }

    /// <summary>
    /// Sets every image button under the list root, inactive ones included, to the given state; the
    /// send states use it to block panel buttons while a request is pending.
    /// </summary>
    void RespectEnable( bool enable )
    {
        var v = guildPanelRoot.GetComponentsInChildren<UIImageButton>( true );
        foreach( var v2 in v )
        {
            v2.isEnabled = enable;
        }
    }
}
