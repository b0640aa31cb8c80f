/*
 * Holds reward item data decoded from JSON hashtables. ItemAssetMstData carries the master fields
 * and builds thumbnail asset names, and ItemAssetData adds the count a user holds. JsonField
 * attributes map each JSON key to a field, and SetData fills a caller-created object in place
 * through JsonConverter.FromJson. marge lays the master display fields over a user record.
 */
using UnityEngine;
using System.Collections;

namespace Item
{
	/*!
	 * 報酬アイテム　マスターデータ
	 */
	public class ItemAssetMstData
	{
		[JsonField("asset_type_id", typeof(int))]
		public AssetTypeID mAssetTypeID = AssetTypeID.NONE ;// 報酬アイテムの種別

		[JsonField("count_group", typeof(int))]
		public int mCountGroup = 0;	// 同種アイテムをまとめて表示する際のグルーピングID

		[JsonField("name", typeof(string))]
		public string mName;	// 報酬アイテムの名前

		[JsonField("image", typeof(string))]
		public string mImage;	// 報酬アイテムのアイコン

		[JsonField("description", typeof(string))]
		public string mDescription;	// 報酬アイテムの説明

		[JsonField("unit", typeof(string))]
		public string mUnit;	// 報酬アイテムの単位（「枚」「本」「体」など)

		[JsonField("max_count", typeof(int))]
		public int mMaxCount = 0;	// このアイテムをそのアカウントが保持できる個数の上限

		/*!
		 * コピー
		 */
		public void Copy( ItemAssetMstData src )
		{
			// Copies all seven master fields from src, overwriting this object's values.
			this.mAssetTypeID = src.mAssetTypeID;
			this.mCountGroup = src.mCountGroup;
			this.mName = src.mName;
			this.mImage = src.mImage;
			this.mDescription = src.mDescription;
			this.mUnit = src.mUnit;
			this.mMaxCount = src.mMaxCount;
		}


		/*!
		 * 報酬アイテムサムネイル名取得
		 */
		static string GetItemThumbnailName(string imageNum)
		{
			// For imageNum "12" this gives "item_s12". The file name and asset path below both
			// build on it, so the three stay in step.
			return "item_s" + imageNum;
		}

		/*!
		 * 報酬アイテムサムネイルファイル名取得
		 */
		static string GetItemThumbnailFileName(string imageNum)
		{
			return GetItemThumbnailName(imageNum) + ".png";
		}

		/*!
		 * 報酬アイテムサムネイルアセットパス取得
		 */
		static string GetItemThumbnailAssetPath(string imageNum)
		{
			// For imageNum "12" the bundle path is "Item/item_s12.unity3d", and it holds the file
			// "item_s12.png".
			return "Item/" + GetItemThumbnailName(imageNum) + ".unity3d";
		}

		/*!
		 * 報酬アイテムサムネイルローダーを取得
		 */
		public static AssetBundleManager.AssetBundleLoading GetItemThumbnailLoader(string imageNum)
		{
			AssetBundleManager.AssetBundleLoading loader
				 = new AssetBundleManager.AssetBundleLoading(
					GetItemThumbnailAssetPath(imageNum),
					GetItemThumbnailFileName(imageNum));
			return loader;
		}
		public static void SetData(Hashtable jsonHash, ref ItemAssetMstData itemAssetData)
		{
			JsonConverter.FromJson<ItemAssetMstData>(jsonHash, ref itemAssetData);
		}
	}
	
	/*!
	 * 報酬アイテム　ユーザデータ
	 */
	public class ItemAssetData : ItemAssetMstData
	{
		[JsonField("asset_count", typeof(int))]
		public int mCount = 0;	// このユーザがこのアイテムを何個保持しているか

		/*!
		 * コピー
		 */
		public void Copy( ItemAssetData src )
		{
			// Copies the user count first, then base.Copy copies the master fields, so this
			// overload covers every field of both classes.
			this.mCount = src.mCount;
			base.Copy(src);
		}
		public static void SetData(Hashtable jsonHash, ref ItemAssetData itemAssetData)
		{
			JsonConverter.FromJson<ItemAssetData>(jsonHash, ref itemAssetData);
		}
		/// <summary>
		/// Takes the name, image, description, unit and cap from the master data. mAssetTypeID,
		/// mCountGroup and mCount keep their own values.
		/// </summary>
		public void marge(ItemAssetMstData mst){
			mName = mst.mName;
			mImage = mst.mImage;
			mDescription = mst.mDescription;
			mUnit = mst.mUnit;
			mMaxCount = mst.mMaxCount;
		}
	}

};
