// What the payment check tells its listener: the server's verdict on a store receipt
public interface PaymentVerifyInterface
{
	void OnPaymentVerify(PaymentVerify.STATUS_CODE status, PaymentVerifyTypeData data);
}
