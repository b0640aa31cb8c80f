/*
 * Wraps a CardData for formation code, exposing its stats as floats and carrying five multipliers.
 * Assigning a card whose id is not positive resets every multiplier to 1.0. The stat getters
 * return raw card values, and none of the multipliers are applied here.
 */
using System;
using UnityEngine;
using _Card;

namespace _Member
{
	[System.Serializable]
	public class MemberParam
	{
		public	CardData	_CardData			= new CardData();
		public	CardData	mCardData
		{
			get{ return _CardData;}
			set{
				_CardData = value;
				// A blank CardData has id -1, so assigning one also clears any corrections carried
				// over from a previous card.
				if(_CardData.mCardID <=0 )	//敵の場合
				{
					_atkCorrection = 1.0f;
					_defCorrection = 1.0f;
					_atkGuildbounus = 1.0f;
					_defGuildbounus = 1.0f;
					_hitPointGuildbounus = 1.0f;
				}
			}
		}

		public float mAtk
		{
			get{ return mCardData.mOffence; }
		}
		public float mDef
		{
			get{ return mCardData.mDefence; }
		}
		public float mHitPoint
		{
			get{ return mCardData.mHitPoint; }
		}
		public CardParam.ATTR	mAttr
		{
			get{ return mCardData.mAttr; }
		}
		public CardParam.TYPE	mType
		{
			get{ return mCardData.mType; }
		}

		//以下 ギルド編成時に使用
		public float _atkCorrection = 1.0f;		//所持攻撃補正
		public float _defCorrection = 1.0f;		//所持防御補正
		public float _atkGuildbounus = 1.0f;	//ギルド攻撃ボーナス
		public float _defGuildbounus = 1.0f;	//ギルド防御ボーナス
		public float _hitPointGuildbounus = 1.0f;	//体力ボーナス

	}
}
