// Stand-in for the store billing plugin: the Java object com.dorbetor.purchase.PurchasePlugin, answering through UnitySendMessage
using UnityEngine;

internal class PurchasePlugin : IAndroidJavaStandIn
{
	const string PaymentPurchased = "PaymentTransactionPurchased";
	const string PaymentFailed = "PaymentTransactionFailed";

	string mReceiver;

	public object Call(string method, object[] args)
	{
		switch (method)
		{
		case "init":
			mReceiver = Arg(args, 0);
			return null;
		case "buyProduct":
			if (StoreBilling.sTransaction == null && StoreBilling.TakePaid())
			{
				StoreBilling.Complete(Arg(args, 0));
				Send("OnPluginPaymentTransaction", PaymentPurchased);
			}
			else
			{
				Send("OnPluginPaymentTransaction", PaymentFailed);
			}
			return null;
		case "getSignedData":
			return StoreBilling.sSignedData;
		case "getSignature":
			return StoreBilling.sSignature;
		case "getTransaction":
			return StoreBilling.sTransaction;
		case "finishTransaction":
			StoreBilling.Finish();
			return null;
		case "destroy":
			mReceiver = null;
			return null;
		case "showAlertConfrim":
			Debug.Log("[PurchasePlugin] " + Arg(args, 0) + ": " + Arg(args, 1));
			Send("OnPluginConfrimAgeLimit", StoreBilling.Button == 0 ? "ConfrimAgeLimitOK" : "ConfrimAgeLimitCancel");
			return null;
		case "showPickerInput":
			if (StoreBilling.Button == 0)
			{
				string year = Number(Arg(args, 0)) ?? StoreBilling.AgeYear;
				string month = Number(Arg(args, 1)) ?? StoreBilling.AgeMonth;
				Send("OnPluginInputAgeLimitCompleted", "{\"age_limit\":{\"year\":\"" + year + "\",\"month\":\"" + month + "\"}}");
			}
			else
			{
				Send("OnPluginInputAgeLimitFailed", "InputAgeLimitCancel");
			}
			return null;
		case "showAlertSVError":
			Debug.Log("[PurchasePlugin] " + Arg(args, 0) + ": " + Arg(args, 1));
			Send("OnPluginInputAgeLimitFailed", StoreBilling.Button == 0 ? "InputAgeLimitRetry" : "InputAgeLimitCancel");
			return null;
		case "showSystemDialog":
			Debug.Log("[PurchasePlugin] " + Arg(args, 0) + ": " + Arg(args, 1));
			return null;
		default:
			Send("OnPluginCatchException", "NoSuchMethodError: " + method);
			return null;
		}
	}

	void Send(string method, string payload)
	{
		string receiver = mReceiver;
		SdkDispatcher.Post(() =>
		{
			GameObject go = receiver == null ? null : GameObject.Find(receiver);
			if (go == null)
			{
				Debug.LogWarning("[PurchasePlugin] UnitySendMessage: object " + receiver + " not found (" + method + ")");
				return;
			}
			go.SendMessage(method, payload);
		});
	}

	static string Arg(object[] args, int i)
	{
		return args != null && i < args.Length && args[i] != null ? args[i].ToString() : null;
	}

	// a picker value: the number given, or null when there is none
	static string Number(string s)
	{
		int n;
		return int.TryParse(s, out n) && n > 0 ? n.ToString() : null;
	}
}
