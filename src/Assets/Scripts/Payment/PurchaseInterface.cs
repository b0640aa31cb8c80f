// What the store purchase flow tells its listener
public interface PurchaseInterface
{
	/// <summary>
	/// When only a status is passed, year, month and neterr_code arrive as 0, because the defaults
	/// apply to calls made through this interface.
	/// </summary>
	void OnFindAgeLimitRequest(Purchase.AGE_LIMIT_REQUEST status, int year = 0, int month = 0, int neterr_code = 0);
	void OnUpdateAgeLimitRequest(Purchase.AGE_LIMIT_UPDATE status, string year, string month, int neterr_code);
	/// <summary>
	/// data defaults to null, so a listener must handle a missing list.
	/// </summary>
	void OnProductsListRequest(Purchase.PURCHASE_LIST_REQUEST status, PurchaseItemTypeData[] data = null, int neterr_code = 0);
	void OnCouldBuyPaymentFailed(Purchase.COULD_BUY_PAYMENT_FAILED status, int neterr_code = 0);
	void OnPaymentTransaction(Purchase.PAYMENT_TRANSACTION status);
	void OnGetSCTL(Purchase.SCTL_REQUEST status, string url, int neterr_code = 0);
}
