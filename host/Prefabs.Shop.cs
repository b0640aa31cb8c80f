// The start: the gacha, shop, coin shop, item and present box panels and their list rows, with the parts their code reaches
using System;
using UnityEngine;

namespace GameHost
{
	public static partial class Prefabs
	{
		public const string PRESENT_BOX = "Panel/Menu/PresentBox";
		public const string ITEM_LIST = "Panel/Menu/Item";

		static partial void RegisterShop()
		{
			PlayerLoop.RegisterPrefab("Panel/_Gacha", GachaPanel);
			PlayerLoop.RegisterPrefab("GachaAnimPrefab", GachaAnim);
			PlayerLoop.RegisterPrefab("Panel/_Shop", ShopPanel);
			PlayerLoop.RegisterPrefab("Shop/ShopListPanel", ShopListPanel);
			PlayerLoop.RegisterPrefab("Panel/_CoinShop", CoinShopPanel);
			PlayerLoop.RegisterPrefab("CoinShop/CoinShopList", CoinShopList);
			PlayerLoop.RegisterPrefab("CoinShop/NoahOffer", NoahOffer);
			PlayerLoop.RegisterPrefab("CoinShop/LawText", LawText);
			PlayerLoop.RegisterPrefab(ITEM_LIST, ItemPanel);
			PlayerLoop.RegisterPrefab("Item/ItemList", ItemListRow);
			PlayerLoop.RegisterPrefab(PRESENT_BOX, PresentBoxPanel);
			PlayerLoop.RegisterPrefab("Presentbox/PresentItem", PresentItem);
		}

		/// <summary>
		/// Walks the path one '/'-separated name at a time and builds any missing name as an empty
		/// child, so "Anim/R/image" on a bare root makes Anim, then R, then image, and returns the
		/// last; names that already exist are reused, not duplicated.
		/// </summary>
		static GameObject Child(GameObject parent, string path)
		{
			GameObject go = parent;
			foreach (string name in path.Split('/'))
			{
				Transform t = go.transform.Find(name);
				if (t == null)
				{
					GameObject c = new GameObject(name);
					c.transform.parent = go.transform;
					t = c.transform;
				}
				go = t.gameObject;
			}
			return go;
		}

		/// <summary>
		/// Goes through Child, so the path is built as needed; an existing component of type T is
		/// returned instead of a second one being added, so a repeated path gives the same
		/// component back.
		/// </summary>
		static T Part<T>(GameObject parent, string path) where T : Component
		{
			GameObject go = Child(parent, path);
			return go.GetComponent<T>() ?? go.AddComponent<T>();
		}

		// a reference the scene sets from outside: the part made up for it goes
		static void Drop(Component owner, string field)
		{
			// Only a direct child named exactly after the field is removed; DestroyImmediate takes
			// it out at once, so a later Child call with that name builds a new object instead of
			// finding the removed one.
			Transform made = owner.transform.Find(field);
			if (made != null)
			{
				UnityEngine.Object.DestroyImmediate(made.gameObject);
			}
		}

		static MeshRenderer Mesh(GameObject parent, string path)
		{
			// Each call gives the renderer a new material, replacing whatever it held before.
			MeshRenderer r = Part<MeshRenderer>(parent, path);
			r.sharedMaterial = new Material((Shader)null);
			return r;
		}

		// the gacha: the web top, the animation (from its bundle), the card by card result and the summary
		static GameObject GachaPanel()
		{
			GameObject root = new GameObject("_Gacha");
			root.AddComponent<UIPanel>();
			Gacha.GachaController controller = root.AddComponent<Gacha.GachaController>();
			GameObject web = Child(root, "GachaWeb");
			Gacha.GachaWebView view = web.AddComponent<Gacha.GachaWebView>();
			Child(root, "Wait").SetActive(false);

			GameObject result = Child(root, "GachaResult");
			GameObject prefs = Child(result, "GachaResultPrefs");
			Gacha.ResultController rc = prefs.AddComponent<Gacha.ResultController>();
			// These fields are reached through SetField, which also finds non-public fields; a
			// name that matches no field makes GetField return null and SetValue then throws.
			SetField(rc, "mIconTex", new Texture2D[] { new Texture2D(2, 2), new Texture2D(2, 2), new Texture2D(2, 2) });
			SetField(rc, "mURIcon", new Texture2D(2, 2));
			SetField(rc, "mSRIcon", new Texture2D(2, 2));
			Mesh(prefs, "mRarityIcon");
			Part<UILabel>(prefs, "Anim/LabelPanel/NameLabel");
			// The R and SR branches get the same three parts under their own names.
			foreach (string rank in new[] { "R", "SR" })
			{
				Mesh(prefs, "Anim/" + rank + "/image/dummy_gang_l1_nomal_model");
				Mesh(prefs, "Anim/" + rank + "/dummy_common_nameframe_blue_model");
				Part<Animation>(prefs, "Anim/" + rank + "/gacha_s02_logo_sanjou_model");
			}
			Button(prefs, "Next", prefs, "GoNext");
			// Deactivated only after all its parts exist, so the whole result subtree is built but
			// starts hidden.
			result.SetActive(false);

			GameObject result2 = Child(root, "GachaResult2");
			Gacha.Result2Controller rc2 = result2.AddComponent<Gacha.Result2Controller>();
			// a drawn card's thumbnail shows its profile; the code hides the thumbnails of cards not drawn
			Scenes.Button(Part<UITexture>(result2, "GetChara/Single/Texture").gameObject, null, result2, "ShowProfile0");
			Child(result2, "GetChara/Single/Texture/New");
			// Slot i gets Texture{i} and sends ShowProfile{i}, so the ten multi-draw slots send
			// ShowProfile0 to ShowProfile9; the single slot also sends ShowProfile0.
			for (int i = 0; i < 10; i++)
			{
				Scenes.Button(Part<UITexture>(result2, "GetChara/Multi/Texture" + i).gameObject, null, result2, "ShowProfile" + i);
				Child(result2, "GetChara/Multi/Texture" + i + "/New");
			}
			// Three bonus item slots, each with a texture and a label under it.
			for (int i = 0; i < 3; i++)
			{
				Part<UITexture>(result2, "GetItem/Multi/Texture" + i);
				Part<UILabel>(result2, "GetItem/Multi/Texture" + i + "/Label");
			}
			// the bonus items' holder, hidden when the draw gave none
			Drop(rc2, "mItemHolder");
			// The holder is the GetItem node, which already carries the three item slots built
			// above, so hiding it hides them together.
			SetField(rc2, "mItemHolder", Child(result2, "GetItem"));
			// Back goes to the root, where the GachaController sits, not to the Result2Controller
			// on this subtree.
			Button(result2, "Back", root, "GoToWeb");
			result2.SetActive(false);
			return root;
		}

		// the animation's cuts are under "Anim/"; it starts hidden and is shown when the draw is in
		static GameObject GachaAnim()
		{
			GameObject root = new GameObject("GachaAnimPrefab");
			Drop(root.AddComponent<Gacha.GachaAnimController>(), "mGachaController");
			// Thirteen cuts in the listed order, each a child of Anim named cut_ plus its code,
			// with an Animation on it.
			foreach (string cut in new[] { "01", "02", "03_B", "05_B", "06_B", "03_A", "05_A", "06_A", "04", "05_C", "06_C", "05_EX", "06_EX" })
			{
				Part<Animation>(root, "Anim/cut_" + cut);
			}
			root.SetActive(false);
			return root;
		}

		static GameObject ShopPanel()
		{
			GameObject root = new GameObject("_Shop");
			root.AddComponent<UIPanel>();
			GameObject list = Child(root, "Shop");
			// Loaded by the path registered for ShopListPanel; if nothing loads, the as cast
			// leaves the field null.
			list.AddComponent<Shop.ShopPanelController>().mShopListPanelPrefab = Resources.Load("Shop/ShopListPanel") as GameObject;
			GameObject tab = Child(root, "ShopTab");
			tab.AddComponent<Shop.ShopTabPanelScript>();
			// The coin purchase button sends its message to the tab object, where
			// ShopTabPanelScript sits.
			Button(tab, "PurchaseCoin", tab, "OnClickPurchaseCoin");
			return root;
		}

		static GameObject ShopListPanel()
		{
			GameObject go = new GameObject("ShopListPanel");
			Shop.ShopListPanelComponent c = go.AddComponent<Shop.ShopListPanelComponent>();
			// A pattern with one placeholder, so formatting it with 3 would read x3.
			c.mLabelNum.text = "x{0}";
			c.mButton.functionName = string.Empty;
			return go;
		}

		static GameObject CoinShopPanel()
		{
			GameObject root = new GameObject("_CoinShop");
			root.AddComponent<UIPanel>();
			GameObject list = Child(root, "CoinShop");
			CoinShop.CoinShopController c = list.AddComponent<CoinShop.CoinShopController>();
			c.mCoinShopListPrefab = Resources.Load("CoinShop/CoinShopList") as GameObject;
			c.mNoahOfferPrefab = Resources.Load("CoinShop/NoahOffer") as GameObject;
			c.mLawTextPrefab = Resources.Load("CoinShop/LawText") as GameObject;
			return root;
		}

		static GameObject CoinShopList()
		{
			GameObject go = new GameObject("CoinShopList");
			// The collider is 600 by 140 with no depth; the offer and law rows use the same width
			// with heights of 120 and 80.
			go.AddComponent<BoxCollider>().size = new Vector3(600f, 140f, 0f);
			CoinShop.CoinShopListComponent c = go.AddComponent<CoinShop.CoinShopListComponent>();
			Button(go, "BtnBuy", go, "OnClickBuy");
			return go;
		}

		static GameObject NoahOffer()
		{
			GameObject go = new GameObject("NoahOffer");
			go.AddComponent<BoxCollider>().size = new Vector3(600f, 120f, 0f);
			go.AddComponent<UIButtonMessage_bis>();
			NoahOfferComponent(go);
			return go;
		}

		static void NoahOfferComponent(GameObject go)
		{
			CoinShop.NoahOfferComponent c = go.AddComponent<CoinShop.NoahOfferComponent>();
			// The press offset goes on the object of the component's own button, not on the row
			// root.
			c.mButton.gameObject.AddComponent<UIButtonOffset>();
		}

		static GameObject LawText()
		{
			GameObject go = new GameObject("LawText");
			go.AddComponent<BoxCollider>().size = new Vector3(600f, 80f, 0f);
			go.AddComponent<CoinShop.LawTextComponent>();
			Button(go, "BtnLaw", go, "OnClickText");
			return go;
		}

		static GameObject ItemPanel()
		{
			GameObject root = new GameObject("Item");
			root.AddComponent<UIPanel>();
			GameObject list = Child(root, "ItemList");
			Item.ItemPanelController c = list.AddComponent<Item.ItemPanelController>();
			c.mItemListPrefab = Resources.Load("Item/ItemList") as GameObject;
			// The empty notice starts hidden.
			c.mEmptyObj.SetActive(false);
			return root;
		}

		static GameObject ItemListRow()
		{
			GameObject go = new GameObject("ItemList");
			Item.ItemListComponent c = go.AddComponent<Item.ItemListComponent>();
			Drop(c, "parent");
			// A pattern with two placeholders, filled in order.
			c.mCount.text = "{0}{1}";
			UIButtonMessage_bis message = c.mBtnNext.AddComponent<UIButtonMessage_bis>();
			// The message goes to the row itself, where ItemListRow put the ItemListComponent.
			message.target = go;
			return go;
		}

		static GameObject PresentBoxPanel()
		{
			GameObject root;
			// The root carries the scroll view and is what gets registered; the controller sits on
			// its Contents child.
			Presentbox.PresentboxController c = Scrolled<Presentbox.PresentboxController>("PresentBox", out root);
			c.mPresentItemPrefab = Resources.Load("Presentbox/PresentItem") as GameObject;
			TweenPosition tween = c.mListItemHolder.gameObject.AddComponent<TweenPosition>();
			tween.duration = 0.3f;
			// The tween's finish callback is sent to the list holder's own object, not to the
			// controller's.
			tween.eventReceiver = c.mListItemHolder.gameObject;
			tween.callWhenFinished = "OnFinishAnimation";
			Button(c.mBtnShowPresentbox.gameObject, "Btn", c.gameObject, "OnClickShowPresentbox");
			Button(c.mBtnShowReceived.gameObject, "Btn", c.gameObject, "OnClickShowReceived");
			Button(c.mBtnReceiveTop.gameObject, "Btn", c.gameObject, "OnClickReceive");
			// The top and bottom receive buttons both send OnClickReceive.
			Button(c.mBtnReceiveBottom.gameObject, "Btn", c.gameObject, "OnClickReceive");
			Button(c.mBtnPagePrev.gameObject, "Btn", c.gameObject, "OnClickPagerPrev");
			Button(c.mBtnPageNext.gameObject, "Btn", c.gameObject, "OnClickPagerNext");
			c.mEmptyObj.AddComponent<UILabel>();
			return root;
		}

		static GameObject PresentItem()
		{
			GameObject go = new GameObject("PresentItem");
			go.AddComponent<UIButtonMessage_bis>();
			Presentbox.PresentItemComponent c = go.AddComponent<Presentbox.PresentItemComponent>();
			Drop(c, "parent");
			c.mCheckBoxOn.gameObject.AddComponent<TweenScale>();
			// the mark sits in its box, which a received present's row hides
			c.mCheckBoxOn.transform.parent = Child(go, "CheckBox").transform;
			return go;
		}
	}
}
