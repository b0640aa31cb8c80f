// What the coin shop screens hear from the purchase manager
public interface PurchaseManagerDelegate
{
	void OnFindAgeLimitRequest(Purchase.AGE_LIMIT_REQUEST status, int year, int month, int neterr_code);
	void OnUpdateAgeLimitRequest(Purchase.AGE_LIMIT_UPDATE status, string year, string month, int neterr_code);
	void OnProductsListRequest(Purchase.PURCHASE_LIST_REQUEST status, PurchaseItemTypeData[] data);
	void OnPaymentCompleted();
}
