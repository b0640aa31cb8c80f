/*
 * Runs as a self-creating singleton component that orders dialog display, sends item-use requests
 * to the server, and turns each reply into a result dialog. ShowCommonDialog opens a dialog at
 * once, or while another is open parks it in a single waiting slot that Update drains after the
 * dialog closes. SendServerRequest records which success dialog to show, and Util.Request calls
 * back into ErrorProc for error codes or RecvResult for replies. Update destroys the GameObject
 * once no request is running, nothing waits and no dialog is open, so state set on the instance
 * lasts only through one flow.
 */
using UnityEngine;
using System.Collections;
using Boomlagoon.JSON;
using Item;

namespace Item
{
    public class ItemUseDialogController : MonoBehaviour
    {
        private static ItemUseDialogController _instance;

        // Network待ちダイアログ表示に使用
        private VoidDelegate callbackWaitingShowDialog;

        // 処理が完了したらコールバック
        private VoidDelegate callbackComplete;

        // 処理がキャンセルされたらコールバック
        private VoidDelegate callbackCancel;

        // 通信エラーが検知されたらコールバック
        private VoidDelegate callbackNetworkError;

        // 通信
        private Util.Request mItemUseRequest;

        public static ItemUseDialogController GetInstance()
        {
            // After Update destroys the GameObject, Unity's overloaded == makes the stale
            // reference compare equal to null, so this builds a new controller on the next call.
            if (_instance == null)
            {
                GameObject singleton = new GameObject();
                singleton.name = "ItemUseDialogController";
                singleton.AddComponent<ItemUseDialogController>();
                _instance = singleton.GetComponent<ItemUseDialogController>();
            }
            return _instance;
        }

        void Update()
        {
            // Only one deferred dialog is held; it runs on the first frame with no dialog
            // executing, and the slot is emptied afterwards.
            if (null != callbackWaitingShowDialog && !CommonDialog.IsExecDialog())
            {
                // 一旦待機処理をしていたら
                callbackWaitingShowDialog();
                callbackWaitingShowDialog = null;
            }

            // サーバーとの通信チェック
            bool network = false;
            if (null != this.mItemUseRequest && this.mItemUseRequest.IsRequesting())
            {
                network = true;
            }

            // どの通信も終了してたら、自分を破棄する
            if (!network && (callbackWaitingShowDialog == null) && !CommonDialog.IsExecDialog())
            {
                // All three conditions are needed; a running request keeps the controller alive so
                // ErrorProc and RecvResult still have an instance to run on.
                Destroy(_instance.gameObject);
            }
        }

        public void ShowCommonDialog(int id)
        {
            ShowCommonDialog(id, null);
        }

        public void ShowCommonDialog(int id, VoidDelegate preOpenCallback)
        {
            if (CommonDialog.IsExecDialog())
            {
                // A later request made while a dialog is still open overwrites this slot, so only
                // the most recent deferred dialog is shown.
                callbackWaitingShowDialog = () => ShowCommonDialog(id, preOpenCallback);
            }
            else
            {
                if (preOpenCallback != null)
                {
                    // Runs before ShowDialog so the handlers it registers, such as the text
                    // formatter, are in place when the dialog opens.
                    preOpenCallback();
                }
                CommonDialog.ShowDialog(id);
            }
        }


        // サーバーにアイテムを使用する
        public void SendServerRequest(string urlPath, string paramKey, string paramValue, int dialogIDWhenSucceed)
        {
            if (mItemUseRequest == null)
            {
                // The Util.Request is created once per controller instance and reused for later
                // requests on it.
                mItemUseRequest = new Util.Request();
            }
            // Stored before the request starts so ErrorProc and RecvResult know which flow the
            // reply belongs to.
            mDialogIDWhenSucceed = dialogIDWhenSucceed;
            Hashtable hash = new Hashtable();

            // Exactly one parameter is sent, such as use=stcure or count_group=5003.
            hash.Add(paramKey, paramValue);

            mItemUseRequest.Start(urlPath, hash, ErrorProc, RecvResult);
        }

        // エラー処理
        public bool ErrorProc(Hashtable rjsonHash)
        {
            // Returns true when it has shown its own dialog for the code. Code "22" on a stamina
            // request (17) reuses the stamina-full error and its cancel reporting; for other
            // requests it shows 197. The 197 and 141 dialogs go straight to CommonDialog.Show
            // rather than through the waiting slot.
            if (rjsonHash["err"] as string == "22")
            {
                if (this.mDialogIDWhenSucceed == 17)
                {
                    ItemUseDialog.StaminaMaxErrDisp();
                    return true;
                }
                CommonDialog.GetInstance().Show(197);

                return true;
            }

            // 所持数オーバー
            if (rjsonHash["err"] as string == "23")
            {
                CommonDialog.GetInstance().Show(141);
                return true;
            }

            // Any other code returns false and is left unhandled here.
            return false;
        }

        // リザルト
        private int mDialogIDWhenSucceed;
        public void RecvResult(Hashtable rjsonHash)
        {
            bool result = bool.Parse(rjsonHash["succeed"].ToString());

            // 成功してない場合
            if (!result)
            {
                // Two failure summaries get their own dialog: gangbox_max on a box extension (109)
                // shows 131, and over_limit on a ticket exchange (140) shows 141; each returns
                // before any data is updated.
                if (mDialogIDWhenSucceed == 109 && rjsonHash.ContainsKey("summary") && ((Hashtable)rjsonHash["summary"]).ContainsKey("err"))
                {
                    string err = ((Hashtable)rjsonHash["summary"])["err"].ToString();
                    if (err == "gangbox_max")
                    {
                        // 最大なのでエラー表示
                        ShowCommonDialog(131);
                        return;
                    }
                }
                if (mDialogIDWhenSucceed == 140 && rjsonHash.ContainsKey("summary") && ((Hashtable)rjsonHash["summary"]).ContainsKey("err"))
                {
                    string err = ((Hashtable)rjsonHash["summary"])["err"].ToString();
                    if (err == "over_limit")
                    {
                        // 最大なのでエラー表示
                        ShowCommonDialog(141);
                        return;
                    }
                }
            }

            // Userデータ更新
            GameContext.instance.UpdateAssetDataFromJson(rjsonHash);

            // PlayerDataを更新
            JsonConverter.FromJson<UserAccountData>(rjsonHash["user"] as Hashtable, ref GameContext.instance.mPlayerData);

            // Stamina cures, box extensions and ticket exchanges get summary before and after
            // formatted into the success dialog, so before 100 and after 110 fill {0} and {1};
            // piece exchange (111) shows its dialog unformatted.
            if (mDialogIDWhenSucceed == 17 || mDialogIDWhenSucceed == 109 || mDialogIDWhenSucceed == 140)
            {
                int before = int.Parse(((Hashtable)rjsonHash["summary"])["before"].ToString());
                int after = int.Parse(((Hashtable)rjsonHash["summary"])["after"].ToString());

                // 最大数拡張なら
                if (mDialogIDWhenSucceed == 109)
                {
                    if (((Hashtable)rjsonHash["summary"]).ContainsKey("is_max"))
                    {
                        bool isMax = bool.Parse(((Hashtable)rjsonHash["summary"])["is_max"].ToString());

                        Debug.Log("isMax: " + isMax);
                        // is_max true switches the success dialog to 132; the field keeps that
                        // value until the next SendServerRequest overwrites it.
                        if (isMax == true)
                        {
                            // 枠最大&最大拡張アイテム使用
                            mDialogIDWhenSucceed = 132;
                        }
                    }
                }

                ShowCommonDialog(mDialogIDWhenSucceed, () =>
                {
                    CommonDialog.GetInstance().SetOpeningCallBack((ref string title, ref string contents, ref string button0, ref string button1, ref string button2) =>
                    {
                        contents = string.Format(contents, before, after);
                    });
                });
            }
            else
            {
                ShowCommonDialog(mDialogIDWhenSucceed);
            }

            // The completion callback runs once: it is invoked after the result dialog is
            // requested and then cleared, whereas the cancel callback stays set.
            if (null != callbackComplete)
            {
                callbackComplete();
                callbackComplete = null;
            }
        }

        // 完了時のコールバックを設定する
        public void SetCompleteCallback(VoidDelegate callback)
        {
            callbackComplete = callback;
        }

        // キャンセル時のコールバックを設定する
        public void SetCancelCallback(VoidDelegate callback)
        {
            callbackCancel = callback;
        }

        // キャンセル時のコールバックを呼び出す
        public void CancelCallbackInvoke()
        {
            if (null != callbackCancel)
            {
                callbackCancel();
            }
        }

        public void SetNetworkErrorCallback(VoidDelegate callback)
        {
            callbackNetworkError = callback;
        }
    }
}   // namespace Item
