/*
 * Holds the shop's purchase-item records, built from decoded Hashtable data. Each constructor
 * reads its fields by key and parses numbers from their string form. Each nested discount entry
 * goes through the PurchaseDiscountTypeData constructor. EnableByProduct then checks offline
 * whether the current local time falls inside an item's optional sale period.
 */
using System.Collections;

//-----------------------------------------
//! お買いものアイテム通信Type定義
//-----------------------------------------

public class PurchaseDiscountTypeData {
    public int asset_type_id;       // アセットタイプ
    public int asset_id;            // アセットID
    public int asset_count;         // アセット数量
    /// <summary>
    /// All three keys are required. A missing key makes the Hashtable indexer return null, and
    /// calling ToString on it throws. Non-numeric text makes int.Parse throw FormatException.
    /// </summary>
    public PurchaseDiscountTypeData(Hashtable hash) {
        asset_type_id = int.Parse(hash[ "asset_type_id" ].ToString());
        asset_id      = int.Parse(hash[ "asset_id" ].ToString());
        asset_count   = int.Parse(hash[ "asset_count" ].ToString());
    }
}

public class PurchaseItemTypeData {
    public int purchase_item_data_id;       // 購入パック定義ID
    public string name;                     // アイテム名
    public float price;                       // アイテム価格
    public string item_identifier;          // 識別コード
    public int asset_type_id;               // アセットタイプ
    public int asset_id;                    // アセットID
    public int asset_count;                 // アセット数量
    public string effective_from;           // 有効期間開始
    public string effective_to;             // 有効期間終了
    public string special_message;          // 特別パック用文言
    public int buy_limit;                   // 期間内限定購入制御
    public int buy_num;                     // 期間内限定制御時の購入者数
    public PurchaseDiscountTypeData[] discount_assets;  // アイテム付, 割引対象アセット情報
    public PurchaseDiscountTypeData special_discount_assets; // 特別パック割引対象アセット情報

    /// <summary>
    /// The six keys read unconditionally are required and throw when absent. asset_id is not read
    /// here, so it keeps its default of 0.
    /// </summary>
    public PurchaseItemTypeData(Hashtable hash) {
        purchase_item_data_id = int.Parse( hash[ "purchase_item_data_id" ].ToString() );
        name            = hash[ "name" ].ToString();
        price           = float.Parse(hash[ "price" ].ToString( ));
        item_identifier = hash["item_identifier"].ToString();
        asset_type_id   = int.Parse( hash[ "asset_type_id" ].ToString() );
        asset_count     = int.Parse( hash[ "asset_count" ].ToString() );
        
        // 無くてもOKな値
        if (hash.ContainsKey("effective_from"))
        {
            effective_from = hash[ "effective_from" ].ToString();
        }
        if (hash.ContainsKey("effective_to"))
        {
            effective_to = hash[ "effective_to" ].ToString();
        }
        if (hash.ContainsKey("buy_limit"))
        {
            this.buy_limit = int.Parse(hash["buy_limit"].ToString());
        }
        if (hash.ContainsKey("buy_num"))
        {
            buy_num = int.Parse(hash["buy_num"].ToString());
        }
        if (hash.ContainsKey("special_message"))
        {
            special_message = hash["special_message"].ToString();
        }

        // お得アセット
        ArrayList array = (ArrayList)hash["discount_assets"];
        // The cast of a missing key yields null, so discount_assets stays null rather than
        // becoming an empty array. Each element must itself be a Hashtable.
        if (array != null)
        {
            discount_assets = new PurchaseDiscountTypeData[array.Count];
            for (int i = 0; i < array.Count; ++i)
            {
                discount_assets[ i ] = new PurchaseDiscountTypeData( (Hashtable)array[ i ] );
            }
        }

        // 特別パックお得アセット
        if (hash.Contains("special_discount_assets"))
        {
            special_discount_assets = new PurchaseDiscountTypeData( (Hashtable)hash[ "special_discount_assets" ] );
        }
    }
    // 基本検証(OffLine)
    public bool EnableByProduct() {
        // 期間指定が無い場合はTrueとする
        if ( string.IsNullOrEmpty(effective_from) )
            return true;
        // A period with only one bound set counts as unlimited, so the item stays available.
        if ( string.IsNullOrEmpty(effective_to) )
            return true;
        
        System.DateTime now = DOCMTimeUtil.getLocalNow();
        // DateTime.Parse throws on text it cannot read, and these bounds are parsed on every call.
        System.DateTime tmp_from = System.DateTime.Parse(effective_from);
        System.DateTime tmp_end  = System.DateTime.Parse(effective_to);

        // Both bounds are inclusive. If now equals effective_to to the tick, the item is still
        // enabled, and one tick later it is not.
        if (tmp_from.Ticks <= now.Ticks && tmp_end.Ticks >= now.Ticks) {
            return true;
        }
        return false;
    }
}
