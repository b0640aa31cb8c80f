/*
 * Holds card data for deck selection and provides sort comparers that pass a numeric sort key and
 * a direction flag to Fusion.CharaPanelController.CompareToS.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class DeckSelectCardData
{
	public _Card.CardData card = null;
	public AssetBundleManager.AssetBundleLoading abls = null;
	public Texture2D imageTex = null;
	/// <summary>
	/// Clears only the texture; the card and loading handle stay.
	/// </summary>
	public void Initialize()
	{
		imageTex = null;
	}
}


// ソート
public class DeckSelectAutoSupportCompare : IComparer<_Card.CardData>
{
	// ソートキー
	public enum SortKey : int
	{
		Life		= 0,					// HP
		Offence,							// 攻撃力 
		Defence,							// 防御力
		TotalPower,							// 総合力
	}
	private int			_tabIndex;			// 昇順 / 降順
	private SortKey		_sortIndex = SortKey.TotalPower;		// ソートキー
	/// <summary>
	/// Set by tabIndex: -1 when tabIndex is 1, otherwise 1.
	/// </summary>
	private int _tabCompare = 1;			// 比較したときの逆順

	// ソートキー
	public SortKey sortIndex
	{
		get { return _sortIndex; }
		set { _sortIndex = value; }
	}
	public int tabIndex
	{
		get { return _tabIndex; }
		set {
			_tabIndex = value;
			// Only the value 1 reverses the order; any other value counts as the default
			// direction.
			if (_tabIndex == 1) _tabCompare = -1;
			else _tabCompare = 1;
		}
	}
	public int Compare(_Card.CardData x, _Card.CardData y)
	{
		// Turns the enum into the numeric key CompareToS takes. A value outside the four cases
		// leaves it at 0.
		int sortKey = 0;
		switch(sortIndex)
		{
		case SortKey.Life:
			sortKey = 3;
			break;
		case SortKey.Offence:
			sortKey = 4;
			break;
		case SortKey.Defence:
			sortKey = 5;
			break;
		case SortKey.TotalPower:
			sortKey = 10;
			break;
		}
		return Fusion.CharaPanelController.CompareToS(sortKey, _tabCompare == 1, x, y);
	}
}

public class HelperSelectAutoSupportCompare : IComparer<QuestHelperPlayerData>
{
	private int			_sortIndex;			// ソートキー
	private int			_tabIndex;			// 昇順 / 降順
	private int _tabCompare = 1;			// 比較したときの逆順

	// ソートキー
	public int sortIndex
	{
		get { return _sortIndex; }
		set { _sortIndex = value; }
	}
	public int tabIndex
	{
		get { return _tabIndex; }
		set {
			_tabIndex = value;
			if (_tabIndex == 1) _tabCompare = -1;
			else _tabCompare = 1;
		}
	}
	public int Compare(QuestHelperPlayerData x, QuestHelperPlayerData y)
	{
		// Compares the two players by their leader cards, and passes sortIndex through as it is.
		return Fusion.CharaPanelController.CompareToS(sortIndex, _tabCompare == 1, x.LeaderCardData, y.LeaderCardData);
	}
}
