/*
 * Builds the confirmation flows that spend gold skulls or owned items to extend the fellow box,
 * cure stamina, or exchange skull pieces and battle tickets. Each public Start method reads counts
 * from GameContext. If a count is too low it stops with an error dialog or the coin-shortage
 * dialog; otherwise it shows a CommonDialog whose text gets those counts through an opening
 * callback. Pressing Yes hands a server request to CommonDialog's next callback, and
 * ItemUseDialogController sends it and answers with a result dialog. Every dialog goes through
 * that controller singleton, so one requested while another is open waits for it to close.
 */
using UnityEngine;
using Boomlagoon.JSON;

namespace Item
{
    /// <summary>
    /// Holds no state of its own; every member is static and works through the
    /// ItemUseDialogController singleton.
    /// </summary>
    public class ItemUseDialog
    {
        public ItemUseDialog() { }


        /// <summary>
        /// 所持数拡張アイテム利用ダイアログ
        /// 5011 がゲームで言うところの「銀杖」
        /// 5011 がサーバー上で採番されたcount_group(グローバルID)です。
        /// </summary>
        public static void StartExtendGangMax()
        {
            // 所持している拡張枠拡張アイテム数
            int itemNum = GameContext.instance.GetAssetCount(CountGroup.FELLOW_BOX_EXTENSION);
            // Owning at least one extension item always takes the item route; only with none does
            // the player pay in skulls.
            if (itemNum > 0)
            {
                StartExtendGangMaxByItem();
            }
            else
            {
                StartExtendGangMaxByCoin();
            }
        }

        /// <summary>
        /// スカルで所持数拡張
        /// </summary>
        public static void StartExtendGangMaxByCoin()
        {
            // 所持スカル
            int gold = GameContext.instance.GetAssetCount(CountGroup.GOLD_SKULL);

            // スカルが無いならアイテム屋に誘導
            if (gold == 0)
            {
                // With zero skulls no confirmation is shown; the shortage dialog offers a jump to
                // the coin shop instead.
                OpenCoinShortDialog();
                return;
            }
            // Any {0} in dialog 108's text becomes the skull count read above; the lambda captures
            // that value, so the count is not re-read when the dialog actually opens.
            ShowCommonDialog(108, () =>
            {
                // 文言にスカルの数を挿入
                CommonDialog.GetInstance().SetOpeningCallBack((ref string title, ref string contents, ref string button0, ref string button1, ref string button2) =>
                {
                    contents = string.Format(contents, gold);
                });

                // はいボタン
                CommonDialog.GetInstance().SetButton1_CallBack(() =>
                {
                    // 選択がyes なら
                    CommonDialog.GetInstance().SetNextCallBack(() => ItemUseDialogController.GetInstance().SendServerRequest("asset/useCoin/", "use", "extbox", 109));
                    // The Yes handler only queues the request through SetNextCallBack rather than
                    // sending it itself; 109 is the dialog shown on success and also tells
                    // RecvResult this was a box extension.
                    return -1;
                });
            });
        }

        /// <summary>
        /// アイテムで所持数拡張
        /// </summary>
        public static void StartExtendGangMaxByItem()
        {
            // アイテム選択ダイアログ 剣魂の杖
            int itemNum = GameContext.instance.GetAssetCount(CountGroup.FELLOW_BOX_EXTENSION);
            // The count is read again here because this method is public and can be called
            // directly, not only after StartExtendGangMax has seen a positive count.
            Debug.Log("所持枠拡張アイテム所持数: " + itemNum);

            // アイテムなし
            if (itemNum == 0)
            {
                Debug.Log("対象アイテムを持ってません");
                // Dialog 113 is shown with no opening callback, so its text gets no values
                // formatted in.
                ShowCommonDialog(113);
                return;
            }
            ShowCommonDialog(107, () =>
            {
                // 文言にアイテムの数を挿入
                CommonDialog.GetInstance().SetOpeningCallBack((ref string title, ref string contents, ref string button0, ref string button1, ref string button2) =>
                {
                    contents = string.Format(contents, itemNum);
                });
                // はいボタン
                CommonDialog.GetInstance().SetButton1_CallBack(() =>
                {
                    // The count_group goes to the server as the enum's int value in decimal text;
                    // success shows dialog 109, so RecvResult applies the same before/after and
                    // is_max handling as the skull route.
                    CommonDialog.GetInstance().SetNextCallBack(() => ItemUseDialogController.GetInstance().SendServerRequest("asset/useItem/", "count_group", ((int)CountGroup.FELLOW_BOX_EXTENSION).ToString(), 109));
                    return -1;
                });
            });
        }

        /// <summary>
        /// スタミナMAXかどうか
        /// </summary>
        private static bool isStaminaMax()
        {
            bool isMax = false;
            // Current stamina is computed from player data and the system recovery time, then
            // compared with >=, so stamina above MaxStamina also counts as full.
            int currentStamina = GameContext.instance.mPlayerData.GetCurrentStamina(GameContext.instance.mSystemData.StaminaRecoveryTime);
            if (currentStamina >= GameContext.instance.mPlayerData.MaxStamina)
            {
                isMax = true;
            }
            return isMax;
        }

        /// <summary>
        /// スタミナMAXのときのエラー表示
        /// </summary>
        public static void StaminaMaxErrDisp()
        {
            // Both the button-0 handler and the close handler report a cancel, so a caller waiting
            // on cancel hears about it whichever way the error dialog is dismissed.
            ShowCommonDialog(126, () => {
                CommonDialog.GetInstance().SetButton0_CallBack(() =>
                {
                    ItemUseDialogController.GetInstance().CancelCallbackInvoke();
                    return -1;
                });
                CommonDialog.GetInstance().SetClosedCallBack(() =>
                {
                    ItemUseDialogController.GetInstance().CancelCallbackInvoke();
                });
            });
        }

        /// <summary>
        /// Cures stamina with skulls by checking for skulls first, then for full stamina, then
        /// confirming with dialog 16; success shows dialog 17, which RecvResult and ErrorProc treat
        /// as a stamina request.
        /// </summary>
        public static void StartStaminaCureByCoin()
        {
            // 現在所持スカル
            int gold = GameContext.instance.GetAssetCount(CountGroup.GOLD_SKULL);

            // スカルが無いならアイテム屋に誘導
            if (gold == 0)
            {
                OpenCoinShortDialog();
                return;
            }

            //すでにスタミナMAXならエラー表示
            bool isMax = isStaminaMax();
            // Both checks run before any dialog opens, so a player with no skulls sees the shop
            // prompt even when stamina is already full.
            if (isMax == true)
            {
                StaminaMaxErrDisp();
                return;
            }

            ShowCommonDialog(16, () =>
            {
                // 文言にスカルの数を挿入
                CommonDialog.GetInstance().SetOpeningCallBack((ref string title, ref string contents, ref string button0, ref string button1, ref string button2) =>
                {
                    contents = string.Format(contents, gold);
                });

                // はいボタン
                CommonDialog.GetInstance().SetButton1_CallBack(() =>
                {
                    // Stamina is read again when Yes is pressed because it may have reached full
                    // while the dialog was open; in that case the stamina-full error is queued
                    // instead of the request.
                    bool isMaxNow = isStaminaMax();
                    if (isMaxNow == true)
                    {
                        CommonDialog.GetInstance().SetNextCallBack(() => ItemUseDialog.StaminaMaxErrDisp());
                    }
                    else
                    {
                        // 選択がyes なら
                        CommonDialog.GetInstance().SetNextCallBack(() => ItemUseDialogController.GetInstance().SendServerRequest("asset/useCoin/", "use", "stcure", 17));
                    }
                    return -1;
                });
                // いいえボタン キャンセルされた時、処理が完了した時に実行
                CommonDialog.GetInstance().SetButton0_CallBack(() =>
                {
                    // Cancel is reported for the No button and again for closing the dialog.
                    ItemUseDialogController.GetInstance().CancelCallbackInvoke();
                    return -1;
                });
                // 閉じた時
                CommonDialog.GetInstance().SetClosedCallBack(() =>
                {
                    ItemUseDialogController.GetInstance().CancelCallbackInvoke();
                });
            });
        }

        /// <summary>
        /// Same flow as the skull cure but spends a STAMINA_CURE item; with none owned, dialog 113
        /// is shown and dismissing it reports a cancel.
        /// </summary>
        public static void StartStaminaCureByItem()
        {
            //  スタミナ回復100(アイテム)
            int itemNum = GameContext.instance.GetAssetCount(CountGroup.STAMINA_CURE);

            // アイテムなし
            if (itemNum == 0)
            {
                Debug.Log("対象アイテムを持ってません");
                ShowCommonDialog(113, () =>
                {
                    // いいえボタン
                    CommonDialog.GetInstance().SetButton0_CallBack(() =>
                    {
                        ItemUseDialogController.GetInstance().CancelCallbackInvoke();
                        return -1;
                    });
                    // 閉じた時
                    CommonDialog.GetInstance().SetClosedCallBack(() =>
                    {
                        ItemUseDialogController.GetInstance().CancelCallbackInvoke();
                    });
                });
                return;
            }

            //すでにスタミナMAXならエラー表示
            bool isMax = isStaminaMax();
            if (isMax == true)
            {
                StaminaMaxErrDisp();
                return;
            }

            // 表示するアイテム名
            string itemName = GameContext.instance.GetAssetDataByCountGroup(CountGroup.STAMINA_CURE).mName;

            // Dialog 130's text gets four values: the item name twice, the count owned now, and
            // the count left after one use; owning 3 fills them with the name, the name, 3 and 2.
            ShowCommonDialog(130, () =>
            {
                // 文言にアイテム名と数を挿入
                CommonDialog.GetInstance().SetOpeningCallBack((ref string title, ref string contents, ref string button0, ref string button1, ref string button2) =>
                {
                    contents = string.Format(contents, itemName, itemName, itemNum, itemNum - 1);
                });

                // はいボタン
                CommonDialog.GetInstance().SetButton1_CallBack(() =>
                {
                    bool isMaxNow = isStaminaMax();
                    if (isMaxNow == true)
                    {
                        CommonDialog.GetInstance().SetNextCallBack(() => ItemUseDialog.StaminaMaxErrDisp());
                    }
                    else
                    {
                        // The count_group sent is the literal "5003", not derived from
                        // CountGroup.STAMINA_CURE, so changing which item is counted above does
                        // not change what the server is asked to consume.
                        CommonDialog.GetInstance().SetNextCallBack(() => ItemUseDialogController.GetInstance().SendServerRequest("asset/useItem/", "count_group", 5003.ToString(), 17));
                    }
                    return -1;
                });
                // いいえボタン キャンセルされた時、処理が完了した時に実行
                CommonDialog.GetInstance().SetButton0_CallBack(() =>
                {
                    ItemUseDialogController.GetInstance().CancelCallbackInvoke();
                    return -1;
                });
                // 閉じた時
                CommonDialog.GetInstance().SetClosedCallBack(() =>
                {
                    ItemUseDialogController.GetInstance().CancelCallbackInvoke();
                });
            });
        }

        /// <summary>
        /// Same flow as StartStaminaCureByItem for STAMINA_CURE_MINI items; only the count group
        /// read and the literal "5005" sent to the server differ.
        /// </summary>
        public static void StartStamina50CureByItem()
        {
            //  スタミナ回復50(アイテム)
            int itemNum = GameContext.instance.GetAssetCount(CountGroup.STAMINA_CURE_MINI);

            // アイテムなし
            if (itemNum == 0)
            {
                Debug.Log("対象アイテムを持ってません");
                ShowCommonDialog(113, () =>
                {
                    // いいえボタン
                    CommonDialog.GetInstance().SetButton0_CallBack(() =>
                    {
                        ItemUseDialogController.GetInstance().CancelCallbackInvoke();
                        return -1;
                    });
                    // 閉じた時
                    CommonDialog.GetInstance().SetClosedCallBack(() =>
                    {
                        ItemUseDialogController.GetInstance().CancelCallbackInvoke();
                    });
                });
                return;
            }

            //すでにスタミナMAXならエラー表示
            bool isMax = isStaminaMax();
            if (isMax == true)
            {
                StaminaMaxErrDisp();
                return;
            }

            // 表示するアイテム名
            string itemName = GameContext.instance.GetAssetDataByCountGroup(CountGroup.STAMINA_CURE_MINI).mName;

            ShowCommonDialog(130, () =>
            {
                // 文言にアイテム名と数を挿入
                CommonDialog.GetInstance().SetOpeningCallBack((ref string title, ref string contents, ref string button0, ref string button1, ref string button2) =>
                {
                    contents = string.Format(contents, itemName, itemName, itemNum, itemNum - 1);
                });

                // はいボタン
                CommonDialog.GetInstance().SetButton1_CallBack(() =>
                {
                    bool isMaxNow = isStaminaMax();
                    if (isMaxNow == true)
                    {
                        CommonDialog.GetInstance().SetNextCallBack(() => ItemUseDialog.StaminaMaxErrDisp());
                    }
                    else
                    {
                        CommonDialog.GetInstance().SetNextCallBack(() => ItemUseDialogController.GetInstance().SendServerRequest("asset/useItem/", "count_group", 5005.ToString(), 17));
                    }
                    return -1;
                });
                // いいえボタン キャンセルされた時、処理が完了した時に実行
                CommonDialog.GetInstance().SetButton0_CallBack(() =>
                {
                    ItemUseDialogController.GetInstance().CancelCallbackInvoke();
                    return -1;
                });
                // 閉じた時
                CommonDialog.GetInstance().SetClosedCallBack(() =>
                {
                    ItemUseDialogController.GetInstance().CancelCallbackInvoke();
                });
            });
        }

        /// <summary>
        /// かけら交換
        /// </summary>
        public static void StartExchangePiece()
        {
            // 所持スカル
            int gold = GameContext.instance.GetAssetCount(CountGroup.GOLD_SKULL);
            // Pieces convert to skulls at five per skull; fewer than five means nothing can be
            // exchanged and dialog 112 is shown.
            int gold_piece = GameContext.instance.GetAssetCount(CountGroup.GOLD_SKULL_PIECE);

            Debug.Log("かけら所持数: " + gold_piece + "　　スカル所持数: " + gold);

            // かけらが足らない
            if (gold_piece < 5)
            {
                ShowCommonDialog(112);
                return;
            }

            ShowCommonDialog(110, () =>
            {
                CommonDialog.GetInstance().SetOpeningCallBack((ref string title, ref string contents, ref string button0, ref string button1, ref string button2) =>
                {
                    // Integer division gives the whole skulls gained. The text then gets pieces
                    // now, pieces left, skulls now and skulls after; 13 pieces and 4 skulls give
                    // plusNum 2 and the values 13, 3, 4 and 6.
                    int plusNum = gold_piece / 5;
                    // 文言にスカルの数を挿入
                    contents = string.Format(contents, gold_piece, gold_piece - (plusNum * 5), gold, gold + plusNum);
                });

                // はいボタン
                CommonDialog.GetInstance().SetButton1_CallBack(() =>
                {
                    // 選択がyes なら
                    CommonDialog.GetInstance().SetNextCallBack(() => ItemUseDialogController.GetInstance().SendServerRequest("asset/useCoin/", "use", "expiece", 111));
                    // Pieces are exchanged through the coin endpoint with use=expiece; success
                    // shows dialog 111, which RecvResult shows without before/after values.
                    return -1;
                });
            });
        }

        /// <summary>
        /// バトルチケット交換
        /// </summary>
        public static void StartExchangeBattleTicket()
        {
            // 現在所持スカル
            int gold = GameContext.instance.GetAssetCount(CountGroup.GOLD_SKULL);
            // 交換するアイテムの所持数
            int ticketNum = GameContext.instance.GetAssetCount(CountGroup.BATTLE_TICKET);
            // The ticket count is only logged; the dialog text gets just the skull count.
            Debug.Log("バトルチケット所持数: " + ticketNum + "　　スカル所持数: " + gold);


            // スカルが無いならアイテム屋に誘導
            if (gold == 0)
            {
                OpenCoinShortDialog();
                return;
            }
            // Success shows dialog 140; RecvResult maps a failed reply whose summary err is
            // over_limit to dialog 141 instead.
            ShowCommonDialog(139, () =>
            {
                CommonDialog.GetInstance().SetOpeningCallBack((ref string title, ref string contents, ref string button0, ref string button1, ref string button2) =>
                {
                    // 文言にスカルの数を挿入
                    contents = string.Format(contents, gold);
                });

                // はいボタン
                CommonDialog.GetInstance().SetButton1_CallBack(() =>
                {
                    // 選択がyes なら
                    CommonDialog.GetInstance().SetNextCallBack(() => ItemUseDialogController.GetInstance().SendServerRequest("asset/useCoin/", "use", "exbtlckt", 140));
                    return -1;
                });
            });
        }


        /// <summary>
        /// ダイアログを表示する
        /// </summary>
        /// <param name="id"></param>
        private static void ShowCommonDialog(int id)
        {
            ShowCommonDialog(id, null);
        }

        /// <summary>
        /// ダイアログを表示する
        /// </summary>
        /// <param name="id"></param>
        private static void ShowCommonDialog(int id, VoidDelegate preOpenCallback)
        {
            // Routed through the controller so that a dialog requested while another is open is
            // deferred instead of shown over it. preOpenCallback runs just before the dialog
            // opens, which is why every caller registers its text formatter and button handlers
            // inside it.
            ItemUseDialogController.GetInstance().ShowCommonDialog(id, preOpenCallback);
        }

        private static void OpenCoinShortDialog()
        {
            // Yes opens a coin-shop tab through the main screen and reports no cancel; cancel is
            // reported only for No or closing.
            ShowCommonDialog(20, () =>
            {
                CommonDialog.GetInstance().SetButton1_CallBack(() =>
                {
                    // アイテムショップに飛ぶ
                    PanelButtonState nextPanel = new PanelButtonState();
                    nextPanel.mStat = PanelState._Stat._CoinShop;
                    GameContext.instance.getMainScreenScript().makeTab(nextPanel);
                    return -1;
                });
                // いいえボタン キャンセルされた時、処理が完了した時に実行
                CommonDialog.GetInstance().SetButton0_CallBack(() =>
                {
                    ItemUseDialogController.GetInstance().CancelCallbackInvoke();
                    return -1;
                });
                // 閉じた時
                CommonDialog.GetInstance().SetClosedCallBack(() =>
                {
                    ItemUseDialogController.GetInstance().CancelCallbackInvoke();
                });
            });
        }



        /// <summary>
        /// These setters store on the current controller instance; once it destroys itself when
        /// idle, the next GetInstance creates a fresh one with none of these callbacks set.
        /// </summary>
        public static void SetCompleteCallback(VoidDelegate callback)
        {
            ItemUseDialogController.GetInstance().SetCompleteCallback(callback);
        }

        public static void SetCancelCallback(VoidDelegate callback)
        {
            ItemUseDialogController.GetInstance().SetCancelCallback(callback);
        }

        public static void SetNetworkErrorCallback(VoidDelegate callback)
        {
            ItemUseDialogController.GetInstance().SetNetworkErrorCallback(callback);
        }
    }
}   // namespace Item
