// Stand-in for the store billing plugin (the Java class com.dorbetor.purchase.PurchasePlugin): answers unpaid unless a test says otherwise
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

// A purchase does not complete: buyProduct reports PaymentTransactionFailed. Only SetPaid(true) makes the
// next purchase complete with a receipt: signed data (the order as JSON) and its signature, an HMAC-SHA256
// under SigningKey that VerifyReceipt checks. The age picker and the alerts press the button they are told.
public static class StoreBilling
{
	public const string ClassName = "com.dorbetor.purchase.PurchasePlugin";
	public const string PackageName = "com.dorbetor.game";
	public const string SigningKey = "store-billing-stand-in-signing-key";

	static bool sPaid;
	static int sButton;
	static string sAgeYear = "2000";
	static string sAgeMonth = "1";
	static int sOrderNo;

	// the purchase bought and not yet finished (kept, as the store keeps it, until finishTransaction)
	internal static string sTransaction;
	internal static string sSignedData;
	internal static string sSignature;

	public static void Install()
	{
		AndroidJavaObject.Register(ClassName, args => new PurchasePlugin());
	}

	// true: the next purchase completes (once)
	public static void SetPaid(bool paid)
	{
		sPaid = paid;
	}

	// the button the plugin's alerts and age picker answer with: 0 the first (OK, retry), 1 the second (cancel)
	public static void SetButton(int button)
	{
		sButton = button;
	}

	// the birth year and month the age picker is set to when it has no values of its own
	public static void SetAgeInput(string year, string month)
	{
		sAgeYear = year;
		sAgeMonth = month;
	}

	public static bool VerifyReceipt(string signedData, string signature)
	{
		if (signedData == null || signature == null)
		{
			return false;
		}
		byte[] expected = Sign(signedData);
		byte[] given;
		try
		{
			given = Convert.FromBase64String(signature);
		}
		catch (FormatException)
		{
			return false;
		}
		return CryptographicOperations.FixedTimeEquals(expected, given);
	}

	internal static int Button
	{
		get { return sButton; }
	}

	internal static string AgeYear
	{
		get { return sAgeYear; }
	}

	internal static string AgeMonth
	{
		get { return sAgeMonth; }
	}

	// true when this purchase is paid; the paid state is used up by it
	internal static bool TakePaid()
	{
		bool paid = sPaid;
		sPaid = false;
		return paid;
	}

	internal static void Complete(string productId)
	{
		sOrderNo++;
		long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		string orderId = "GPA." + now.ToString() + "-" + sOrderNo.ToString("D4");
		string token = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(orderId + productId))).ToLowerInvariant();
		sTransaction = orderId;
		sSignedData = "{\"orderId\":\"" + orderId + "\",\"packageName\":\"" + PackageName + "\",\"productId\":\"" + Escape(productId)
			+ "\",\"purchaseTime\":" + now.ToString() + ",\"purchaseState\":0,\"purchaseToken\":\"" + token + "\"}";
		sSignature = Convert.ToBase64String(Sign(sSignedData));
	}

	internal static void Finish()
	{
		sTransaction = null;
		sSignedData = null;
		sSignature = null;
	}

	static byte[] Sign(string data)
	{
		return HMACSHA256.HashData(Encoding.UTF8.GetBytes(SigningKey), Encoding.UTF8.GetBytes(data));
	}

	static string Escape(string s)
	{
		return (s ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"");
	}
}
