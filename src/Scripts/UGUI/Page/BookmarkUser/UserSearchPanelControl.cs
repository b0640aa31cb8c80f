/*
 * Runs a bookmark-user search panel. The search handler sends the typed public ID to the server,
 * and the reply shows one of three things: the warning view, the network error dialog, or the
 * found user bound to a child BookmarkedUserPanelComponent with the add and remove buttons set.
 * The add and remove overrides open a confirmation dialog whose button 1 calls DoAdd or DoRemove.
 * Those send their own requests and change the bookmark count kept in GameContext's player data.
 * Each successful reply starts ShowThumbnail, which tracks pending card-image loaders in
 * mAssetLoadList so OnDestroy can release any that are still loading. Follow-up dialogs are
 * delayed through ShowDialogWithWait until the common dialog is no longer executing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dorbetor;
using Ralnezo;
using UnityEngine;

namespace BookmarkUser
{
    public class UserSearchPanelControl : BookmarkUserPanelInterface
    {
        /// <summary>
        /// Shown only when the search reply carries error code 32. It is hidden again by any
        /// successful reply and by closing the network error dialog.
        /// </summary>
        public UnityEngine.GameObject mWarnRoot;
        /// <summary>
        /// Holds the found user's panel. It is turned on by successful search, add and remove
        /// replies, and by a true GreetingRegist.
        /// </summary>
        public UnityEngine.GameObject mUserRoot;
        /// <summary>
        /// The typed public ID. An empty text makes the search button do nothing, and text equal to
        /// the player's own PublicId never reaches the server.
        /// </summary>
        public UILabel mInputLabel;

        /// <summary>
        /// The add and remove buttons are toggled as a pair by each reply handler. When one is
        /// shown the other is hidden, and both are hidden when the reply lacks the status key being
        /// checked.
        /// </summary>
        public UnityEngine.GameObject mAddBtn;
        public UnityEngine.GameObject mRemoveBtn;

        /// <summary>
        /// Displays "count / max". It is written only by SetBookMarkNum, so it always matches the
        /// cached values in player data.
        /// </summary>
        public UILabel mBookMarkNum;

        // 固有変数
        private static CommonDialog.OpningFunction yourPublicIdOpeningFunction;

        /// <summary>
        /// Card-image loaders still in flight, keyed by image name. ShowThumbnail adds an entry and
        /// removes it after release, and OnDestroy releases whatever is left.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, AssetBundleManager.AssetBundleLoading> mAssetLoadList = new System.Collections.Generic.Dictionary<string, AssetBundleManager.AssetBundleLoading>();

        /// <summary>
        /// Both views start hidden. The counter is drawn from the count cached in player data, so
        /// it shows correct figures before any search has run.
        /// </summary>
        private void Awake()
        {
            this.mUserRoot.SetActive(false);
            this.mWarnRoot.SetActive(false);
            this.SetBookMarkNum(GameContext.instance.mPlayerData.BookMarkNumTempraly, GameContext.instance.mPlayerData.BookMarkNumMaxTempraly);
        }

        /// <summary>
        /// Coroutines are stopped first, so no ShowThumbnail can add to or remove from
        /// mAssetLoadList while this loop releases and clears it.
        /// </summary>
        public void OnDestroy()
        {
            this.StopAllCoroutines();

            //画像ロード待ちなら解放しておく
            foreach (var name in this.mAssetLoadList.Keys)
            {
                AssetBundleManager.Release(this.mAssetLoadList[name]);
            }

            this.mAssetLoadList.Clear();

            // The greeting dialog is force-destroyed together with the panel.
            GreetingDialog.ForceDestroy();
        }

        //ブックマーク登録数を設定
        private void SetBookMarkNum(int num, int max)
        {
            // The values are written back to player data before drawing. Later local +1 and -1
            // adjustments therefore build on the last value set. For example, num 3 and max 10
            // display "3 / 10".
            GameContext.instance.mPlayerData.BookMarkNumTempraly = num;
            GameContext.instance.mPlayerData.BookMarkNumMaxTempraly = max;
            this.mBookMarkNum.text = GameContext.instance.mPlayerData.BookMarkNumTempraly.ToString() + " / " + GameContext.instance.mPlayerData.BookMarkNumMaxTempraly.ToString();
        }

        //カードサムネイル表示
        private System.Collections.IEnumerator ShowThumbnail(BookmarkedUserPanelComponent bupc, string cardImage)
        {
            // Polls once per frame until the asset bundle manager reports ready, because a loader
            // is only started after that.
            while (!AssetBundleManager.Ready())
            {
                yield return new UnityEngine.WaitForEndOfFrame();
            }

            // A second request for an image name that is already loading reuses the existing entry
            // instead of starting another load.
            if (this.mAssetLoadList.ContainsKey(cardImage) == false)
            {
                this.mAssetLoadList.Add(cardImage, _Card.CardData.GetSmallCardAssetLoader(cardImage));
                AssetBundleManager.LoadStart<UnityEngine.GameObject>(this.mAssetLoadList[cardImage]);
            }

            //フレームごとに判定
            while (AssetBundleManager.IsLoaded(this.mAssetLoadList[cardImage]) == false)
            {
                yield return new UnityEngine.WaitForEndOfFrame();
            }

            // The texture is taken from the loader and assigned to the panel's image before the
            // loader is released below.
            UnityEngine.Texture2D tex = AssetBundleManager.GetObject<UnityEngine.Texture2D>(this.mAssetLoadList[cardImage]);

            //サムネイル表示	
            bupc.mUserImage.mainTexture = (UnityEngine.Texture)tex;

            // The entry is removed after release, so OnDestroy will not release this loader a
            // second time.
            AssetBundleManager.Release(this.mAssetLoadList[cardImage]);

            this.mAssetLoadList.Remove(cardImage);
        }

        // サーチボタン
        public void SerachButtonClick()
        {
            // A live session is required because its fields are serialized into the request body
            // below. Without one the click is ignored silently.
            if (GameContext.instance == null || GameContext.instance.mSession == null) { return; };
            if (this.mInputLabel.text.Length == 0) { return; };

            // Searching for one's own ID shows a local dialog instead of a request. Its text is
            // overwritten by OpningFucntionYourPublicIDIs, and the delegate is created once and
            // cached in the static field.
            if (this.mInputLabel.text == GameContext.instance.mPlayerData.PublicId)
            {
                CommonDialog commondialog = CommonDialog.GetInstance();
                if (yourPublicIdOpeningFunction == null)
                {
                    yourPublicIdOpeningFunction = new CommonDialog.OpningFunction(OpningFucntionYourPublicIDIs);
                }
                commondialog.SetOpeningCallBack(yourPublicIdOpeningFunction);
                CommonDialog.ShowDialog(1);
                return;
            }

            // The request body is the session's fields plus search_public_id and the master
            // version. It is encoded with the XOR mode and appended to the userIdSearch path.
            System.Collections.Hashtable hash = new System.Collections.Hashtable();
            JsonConverter.ToJsonFiled(GameContext.instance.mSession, ref hash);
            hash.Add("search_public_id", this.mInputLabel.text);
            hash = SessionData.SetMasterVersion(hash);

            string JsonString = NetworkSecurity.JsonEncode(hash, Security.Mode.X_OR);

            ServerModule module = new ServerModule("userIdSearch/" + JsonString);
            // Runs when the request ends. Every path, including the early exits, returns true.
            module.SetCallBackOnLoadEnd(delegate(IServerModule im)
            {
                var sm = im as ServerModule;

                if (sm != null)
                {
                    // The panel can be destroyed before the reply arrives. Unity's overloaded
                    // equality makes a destroyed component compare equal to null, so this exits
                    // before any UI is touched.
                    if (this == null) { return true; }

                    // A transport exception, or a failure reported by ServerModule.isSuccess,
                    // shows the network error dialog and stops.
                    if (sm.Request.exception != null || ServerModule.isSuccess(sm) == false)
                    {
                        this.ShowNetworkErrorDialog();
                        return true;
                    }

                    string str = sm.Request.response.Text;
                    // The reply is decrypted with the same XOR mode that encoded the request
                    // before it is decoded as JSON.
                    str = Security.decrypt(Security.Mode.X_OR, str, null);
                    AppDebug.Log(str);

                    // JSONパース
                    System.Collections.Hashtable resHash = Dorbetor.NewJSON.JsonDecode(str) as System.Collections.Hashtable;

                    // A reply that does not decode to a Hashtable is handled like a network
                    // failure.
                    if (resHash == null)
                    {
                        this.ShowNetworkErrorDialog();
                        return true;
                    }
                    else if (resHash.ContainsKey("err") && !string.IsNullOrEmpty(resHash["err"].ToString()))
                    {
                        // A non-empty err is parsed as an integer. 32 switches to the warning view
                        // and clears the result array, and any other number shows the error
                        // dialog. A non-numeric err changes nothing and just returns.
                        int resCode = 0;

                        if (int.TryParse(resHash["err"].ToString(), out resCode))
                        {
                            if (resCode == 32)
                            {
                                this.mWarnRoot.SetActive(true);
                                this.mUserRoot.SetActive(false);
                                this.mBookmarkedUserData = new BookmarkedUserData[0];
                            }
                            else
                            {
                                this.ShowNetworkErrorDialog();
                            }
                        }

                        return true;
                    }
                    else
                    {
                        // On success, one BookmarkedUserData is built from the reply and bound to
                        // the child panel component, which receives this panel as parentObj.
                        this.mWarnRoot.SetActive(false);
                        this.mUserRoot.SetActive(true);

                        this.mBookmarkedUserData = new BookmarkedUserData[1];
                        this.mBookmarkedUserData[0] = new BookmarkedUserData();
                        BookmarkedUserData.SetData(resHash, ref this.mBookmarkedUserData[0]);

                        BookmarkedUserPanelComponent bupc =
                            this.GetComponentInChildren<BookmarkedUserPanelComponent>();

                        bupc.SetData(this.mBookmarkedUserData[0]);
                        bupc.parentObj = this;

                        // A bkstatus equal to the string "true" shows only the remove button, and
                        // any other value shows only add. A missing key hides both. The bknum and
                        // bknummax values that follow must be present and numeric, or int.Parse
                        // throws.
                        if (resHash.Contains("bkstatus"))
                        {
                            if (resHash["bkstatus"].ToString() == "true")
                            {
                                this.mRemoveBtn.SetActive(true);
                                this.mAddBtn.SetActive(false);
                            }
                            else
                            {
                                this.mAddBtn.SetActive(true);
                                this.mRemoveBtn.SetActive(false);
                            }
                        }
                        else
                        {
                            this.mAddBtn.SetActive(false);
                            this.mRemoveBtn.SetActive(false);
                        }

                        // ブックマーク情報表示
                        this.SetBookMarkNum(int.Parse(resHash["bknum"].ToString()),
                                            int.Parse(resHash["bknummax"].ToString()));

                        // サムネイル表示
                        this.StartCoroutine(this.ShowThumbnail(bupc, this.mBookmarkedUserData[0].mUserImage));
                    }
                }
                return true;
            });
            // The request is queued through the ServerManager singleton, and the callback above
            // handles its reply.
            MonoBehaviourSingleton<ServerManager>.GetInstance().Request(module);
        }

        public override void OpenSendGreetingDialog(string publicID)
        {
            GreetingDialog.GetInstance().ShowDialog(publicID);
        }

        /// <summary>
        /// The dialog's template contents are formatted with userName. A template without
        /// placeholders is left unchanged, and one with an index above {0} makes string.Format
        /// throw. Button 1 then runs DoRemove with the same ID and name.
        /// </summary>
        public override void OpenRemoveDialog(string publicID, string userName)
        {
            var commonDialog = CommonDialog.GetInstance();

            commonDialog.SetOpeningCallBack(delegate(ref string title, ref string contents, ref string button0, ref string button1, ref string button2)
            {
                contents = string.Format(contents, userName);
            });

            commonDialog.SetButton1_CallBack(delegate()
            {
                this.DoRemove(publicID, userName);
                return -1;
            });

            CommonDialog.ShowDialog(115);
        }

        /// <summary>
        /// Follows the same pattern as OpenRemoveDialog, with a different dialog id, and confirms
        /// through DoAdd.
        /// </summary>
        public override void OpenAddDialog(string publicID, string userName)
        {
            var commonDialog = CommonDialog.GetInstance();

            commonDialog.SetOpeningCallBack(delegate(ref string title, ref string contents, ref string button0, ref string button1, ref string button2)
            {
                contents = string.Format(contents, userName);
            });

            commonDialog.SetButton1_CallBack(delegate()
            {
                this.DoAdd(publicID, userName);
                return -1;
            });

            CommonDialog.ShowDialog(118);
        }

        /// <summary>
        /// Builds the request the same way as the search, but sends pid to addUserBookmark.
        /// </summary>
        private void DoAdd(string publicID, string userName)
        {
            // Without a session nothing is sent, and the confirmation dialog closes with no result
            // shown.
            if (GameContext.instance == null || GameContext.instance.mSession == null) { return; };

            System.Collections.Hashtable hash = new System.Collections.Hashtable();
            JsonConverter.ToJsonFiled(GameContext.instance.mSession, ref hash);
            hash.Add("pid", publicID);
            hash = SessionData.SetMasterVersion(hash);

            string JsonString = NetworkSecurity.JsonEncode(hash, Security.Mode.X_OR);

            ServerModule module = new ServerModule("addUserBookmark/" + JsonString);
            module.SetCallBackOnLoadEnd(delegate(IServerModule im)
            {
                var sm = im as ServerModule;

                if (sm != null)
                {
                    if (this == null) { return true; }

                    if (sm.Request.exception != null || ServerModule.isSuccess(sm) == false)
                    {
                        this.ShowNetworkErrorDialog();
                        return true;
                    }

                    string str = sm.Request.response.Text;
                    str = Security.decrypt(Security.Mode.X_OR, str, null);
                    AppDebug.Log(str);

                    // JSONパース
                    System.Collections.Hashtable resHash = Dorbetor.NewJSON.JsonDecode(str) as System.Collections.Hashtable;

                    if (resHash == null)
                    {
                        this.ShowNetworkErrorDialog();
                        return true;
                    }
                    else
                    {
                        // succeed must be present and parse as a bool. A missing key or a value
                        // other than true or false throws here.
                        bool isSuccess = bool.Parse(resHash["succeed"].ToString());
                        if (!isSuccess)
                        {
                            Debug.Log(resHash["err_msg"].ToString());

                            // err_msg is compared as a string. "20" queues a follow-up dialog once
                            // the current one is no longer executing. Any other value, including a
                            // non-string one that the cast turns into null, shows the network
                            // error dialog.
                            string resCode = resHash["err_msg"] as string;
                            if (resCode == "20")
                            {
                                this.StartCoroutine(this.ShowDialogWithWait(delegate()
                                {
                                    CommonDialog.ShowDialog(192);
                                }));
                            }
                            else
                            {
                                this.ShowNetworkErrorDialog();
                            }

                            return true;
                        }

                        // The count is raised locally by one instead of being re-read from the
                        // server. For example, 4 / 10 becomes 5 / 10.
                        this.mWarnRoot.SetActive(false);
                        this.mUserRoot.SetActive(true);
                        this.mRemoveBtn.SetActive(true);
                        this.mAddBtn.SetActive(false);
                        this.SetBookMarkNum(GameContext.instance.mPlayerData.BookMarkNumTempraly + 1,
                                            GameContext.instance.mPlayerData.BookMarkNumMaxTempraly);

                        // The completion dialog is started through ShowDialogWithWait, so it opens
                        // only after the confirmation dialog stops executing. Its contents are
                        // formatted with userName like the confirmation.
                        this.StartCoroutine(this.ShowDialogWithWait(delegate()
                        {
                            // 登録完了ダイアログの表示
                            CommonDialog.GetInstance().SetOpeningCallBack(delegate(ref string title, ref string contents, ref string button0, ref string button1, ref string button2)
                            {
                                contents = string.Format(contents, userName);
                            });

                            CommonDialog.ShowDialog(119);
                        }));

                        BookmarkedUserPanelComponent bupc =
                            this.GetComponentInChildren<BookmarkedUserPanelComponent>();

                        // Rebinds the user from the last search, so mBookmarkedUserData must
                        // already hold an element from a successful search.
                        bupc.SetData(this.mBookmarkedUserData[0]);
                        bupc.parentObj = this;


                        // Reaching this point means succeed has already parsed as true, so this
                        // check normally leaves only the remove button visible, matching the
                        // settings made above.
                        if (resHash.Contains("succeed"))
                        {
                            if (resHash["succeed"].ToString().ToLower().Trim().Equals("true"))
                            {
                                this.mRemoveBtn.SetActive(true);
                                this.mAddBtn.SetActive(false);
                            }
                            else
                            {
                                this.mAddBtn.SetActive(true);
                                this.mRemoveBtn.SetActive(false);
                            }
                        }
                        else
                        {
                            this.mAddBtn.SetActive(false);
                            this.mRemoveBtn.SetActive(false);
                        }

                        // サムネイル表示
                        this.StartCoroutine(this.ShowThumbnail(bupc, this.mBookmarkedUserData[0].mUserImage));
                    }
                }
                return true;
            });

            MonoBehaviourSingleton<ServerManager>.GetInstance().Request(module);
        }

        /// <summary>
        /// Mirrors DoAdd against removeUserBookmark. It differs in that any err key, even an empty
        /// one, counts as failure, and success lowers the local count.
        /// </summary>
        private void DoRemove(string publicID, string userName)
        {
            if (GameContext.instance == null || GameContext.instance.mSession == null) { return; };

            System.Collections.Hashtable hash = new System.Collections.Hashtable();
            JsonConverter.ToJsonFiled(GameContext.instance.mSession, ref hash);
            hash.Add("pid", publicID);
            hash = SessionData.SetMasterVersion(hash);

            string JsonString = NetworkSecurity.JsonEncode(hash, Security.Mode.X_OR);

            ServerModule module = new ServerModule("removeUserBookmark/" + JsonString);
            module.SetCallBackOnLoadEnd(delegate(IServerModule im)
            {
                var sm = im as ServerModule;

                if (sm != null)
                {
                    if (this == null) { return true; }

                    if (sm.Request.exception != null || ServerModule.isSuccess(sm) == false)
                    {
                        this.ShowNetworkErrorDialog();
                        return true;
                    }

                    string str = sm.Request.response.Text;
                    str = Security.decrypt(Security.Mode.X_OR, str, null);
                    AppDebug.Log(str);

                    // JSONパース
                    System.Collections.Hashtable resHash = Dorbetor.NewJSON.JsonDecode(str) as System.Collections.Hashtable;

                    // A reply that does not decode to a Hashtable shows the error dialog, like a
                    // transport failure.
                    if (resHash == null)
                    {
                        this.ShowNetworkErrorDialog();
                        return true;
                    }
                    else if (resHash.ContainsKey("err"))
                    {
                        this.ShowNetworkErrorDialog();
                        return true;
                    }
                    else
                    {
                        // On success the count drops locally by one, for example 5 / 10 becomes 4
                        // / 10, and only the add button stays visible.
                        this.mWarnRoot.SetActive(false);
                        this.mUserRoot.SetActive(true);
                        this.mRemoveBtn.SetActive(false);
                        this.mAddBtn.SetActive(true);
                        this.SetBookMarkNum(GameContext.instance.mPlayerData.BookMarkNumTempraly - 1,
                                            GameContext.instance.mPlayerData.BookMarkNumMaxTempraly);

                        // The removal-complete dialog waits for the confirmation dialog to finish,
                        // through the same deferral DoAdd uses.
                        this.StartCoroutine(this.ShowDialogWithWait(delegate()
                        {

                            // 解除完了ダイアログの表示
                            CommonDialog.GetInstance().SetOpeningCallBack(delegate(ref string title, ref string contents, ref string button0, ref string button1, ref string button2)
                            {
                                contents = string.Format(contents, userName);
                            });

                            CommonDialog.ShowDialog(116);
                        }));

                        // A succeed value of "true", after lowercasing and trimming, keeps the
                        // add-only state. Any other value restores remove-only, and a missing key
                        // hides both.
                        if (resHash.Contains("succeed"))
                        {
                            if (resHash["succeed"].ToString().ToLower().Trim().Equals("true"))
                            {
                                this.mRemoveBtn.SetActive(false);
                                this.mAddBtn.SetActive(true);
                            }
                            else
                            {
                                this.mAddBtn.SetActive(false);
                                this.mRemoveBtn.SetActive(true);
                            }
                        }
                        else
                        {
                            this.mAddBtn.SetActive(false);
                            this.mRemoveBtn.SetActive(false);
                        }

                        // Rebinds the previously searched user and reloads the thumbnail, as DoAdd
                        // does.
                        BookmarkedUserPanelComponent bupc =
                            this.GetComponentInChildren<BookmarkedUserPanelComponent>();

                        bupc.SetData(this.mBookmarkedUserData[0]);
                        bupc.parentObj = this;

                        // サムネイル表示
                        this.StartCoroutine(this.ShowThumbnail(bupc, this.mBookmarkedUserData[0].mUserImage));
                    }
                }
                return true;
            });

            MonoBehaviourSingleton<ServerManager>.GetInstance().Request(module);
        }

        /// <summary>
        /// Waits one end-of-frame at a time while CommonDialog reports it is executing, then waits
        /// one more frame before running the callback. If the dialog is idle at the start, the
        /// callback still runs a frame later.
        /// </summary>
        private System.Collections.IEnumerator ShowDialogWithWait(BookmarkUserPanelInterface.VoidDelegate callback)
        {
            while (CommonDialog.GetInstance().IsExec())
            {
                yield return new UnityEngine.WaitForEndOfFrame();
            }

            yield return new UnityEngine.WaitForEndOfFrame();

            callback();
        }

        /// <summary>
        /// Wires button 0 so that, after the dialog finishes, the next callback hides both views.
        /// Any failed request therefore leaves the panel empty.
        /// </summary>
        private void ShowNetworkErrorDialog()
        {
            CommonDialog.GetInstance().SetButton0_CallBack(delegate
            {
                CommonDialog.GetInstance().SetNextCallBack(delegate
                {
                    this.mWarnRoot.SetActive(false);
                    this.mUserRoot.SetActive(false);
                });

                return -1;
            });

            CommonDialog.ShowDialog(157);
        }

        /// <summary>
        /// A true result mirrors a successful add: remove-only buttons and a local count raised by
        /// one. A false result leaves the panel unchanged.
        /// </summary>
        public override void GreetingRegist(bool result)
        {
            if (result)
            {
                this.mWarnRoot.SetActive(false);
                this.mUserRoot.SetActive(true);
                this.mRemoveBtn.SetActive(true);
                this.mAddBtn.SetActive(false);

                this.SetBookMarkNum(GameContext.instance.mPlayerData.BookMarkNumTempraly + 1,
                                    GameContext.instance.mPlayerData.BookMarkNumMaxTempraly);
            }
        }

        /// <summary>
        /// Being static, the cached delegate holds no reference to any panel. It replaces only the
        /// contents with a fixed message telling the player the ID is their own, and leaves the
        /// title and buttons as the template set them.
        /// </summary>
        private static void OpningFucntionYourPublicIDIs(ref string title, ref string contents, ref string button0, ref string button1, ref string button2)
        {
            contents = "あなたのユーザーIDです。";
        }
    }
}
