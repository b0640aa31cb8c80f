using System.Collections;
using System.Collections.Generic;
using Item;
using MedalExchange;
using Xunit;

namespace Game.Tests
{
	[Collection("Game")]
	public class CoreTests
	{
		enum STATE
		{
			A,
			B,
			C,
		}

		// a screen-like owner: its state methods are private, C_Proc is missing, B_Init moves on at once
		class Owner
		{
			public List<string> mLog = new List<string>();
			public Util.Mode<Owner, STATE> mMode;

			public Owner()
			{
				mMode = new Util.Mode<Owner, STATE>(this);
			}

			void A_Init() { mLog.Add("A_Init"); }
			void A_Proc() { mLog.Add("A_Proc"); }
			void A_Term() { mLog.Add("A_Term"); }
			void B_Init() { mLog.Add("B_Init"); mMode.Set(STATE.C); }
			void B_Term() { mLog.Add("B_Term"); }
			void C_Init() { mLog.Add("C_Init"); }
			void C_Term() { mLog.Add("C_Term"); }
		}

		[Fact]
		public void ModeRunsInitProcTermInOrder()
		{
			Owner owner = new Owner();
			owner.mMode.Set(STATE.A);
			owner.mMode.Proc();
			owner.mMode.Set(STATE.B);
			owner.mMode.Proc();
			Assert.Equal(STATE.C, owner.mMode.EnumMode);
			Assert.Equal(STATE.B, owner.mMode.PrevEnumMode);
			Assert.Equal((int)STATE.C, (int)owner.mMode.Get());
			owner.mMode.Term();
			Assert.Equal(new[] { "A_Init", "A_Proc", "A_Term", "B_Init", "B_Term", "C_Init", "C_Term" }, owner.mLog);
		}

		[Fact]
		public void MedalExchangeItemIsFilledFromServerJson()
		{
			// one row of the "item list" answer as the server sends it: numbers as strings
			string json = "{\"ex_id\":\"12\",\"name\":\"金のドクロ\",\"asset_type_id\":\"3\",\"target_medal\":\"7\",\"medal_num\":\"2\","
				+ "\"need_medal\":\"30\",\"description\":\"a\\nb\",\"limit_type\":\"1\",\"rest\":\"5\",\"image\":\"item_3\"}";
			Hashtable hash = Dorbetor.NewJSON.JsonDecode(json) as Hashtable;
			MedalExchangeItemData data = new MedalExchangeItemData();
			MedalExchangeItemData.SetData(hash, ref data);
			Assert.Equal(12, data.mMedalExchangeID);
			Assert.Equal("金のドクロ", data.mName);
			Assert.Equal(AssetTypeID.ITEM, data.mAssetTypeID);
			Assert.Equal(CountGroup.BATTLE_MEDAL_GOLD, data.mTargetMedal);
			Assert.Equal(2, data.mMedalNum);
			Assert.Equal("30", data.mNeedMedal);
			Assert.Equal("a\nb", data.mDescription);
			Assert.Equal(5, data.mRest);
			Assert.Null(data.mCardMst);
		}

		[Fact]
		public void SecurityDecryptsWhatItEncrypted()
		{
			Hashtable send = new Hashtable();
			send["sid"] = "abc";
			send["comment"] = new string('あ', 120);
			string plain = Dorbetor.NewJSON.JsonEncode(send);
			string xor = NetworkSecurity.JsonEncode(send, Ralnezo.Security.Mode.X_OR);
			Assert.DoesNotContain("abc", xor);
			Assert.Equal(plain, Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, xor));
			// RSA over more than one key block (the payment check's header): the client's public key seals it, only the server's private key opens it
			string rsa = Ralnezo.Security.encrypt(Ralnezo.Security.Mode.RSA, plain);
			Assert.Null(Ralnezo.Security.decrypt(Ralnezo.Security.Mode.RSA, rsa));
			Hashtable back = Dorbetor.NewJSON.JsonDecode(Ralnezo.Security.decrypt(Ralnezo.Security.Mode.RSA, rsa, GameServer.GameServer.ReceiptKey)) as Hashtable;
			Assert.Equal("abc", back["sid"]);
			Assert.Equal(send["comment"], back["comment"]);
		}

		[Fact]
		public void SecurityRefusesGarbageAsItsCallersExpect()
		{
			// callers decode the decrypted text and treat a null table as a failed answer
			string html = "<html>502 Bad Gateway</html>";
			Assert.Null(Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, html));
			Assert.Null(Dorbetor.NewJSON.JsonDecode(Ralnezo.Security.decrypt(Ralnezo.Security.Mode.X_OR, html)));
			Assert.False(NetworkSecurity.checkGameSystem(Dorbetor.NewJSON.JsonDecode(null) as Hashtable));
			Assert.False(NetworkSecurity.checkGameSystem(Dorbetor.NewJSON.JsonDecode("{\"err\":\"2\"}") as Hashtable));
			// an X_OR text is no RSA text
			string xor = Ralnezo.Security.encrypt(Ralnezo.Security.Mode.X_OR, "{\"sid\":\"abc\"}");
			Assert.Null(Ralnezo.Security.decrypt(Ralnezo.Security.Mode.RSA, xor));
		}
	}
}
