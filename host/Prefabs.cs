// The start: the prefabs that Resources.Load and the panel system ask for, each with the component its code expects
using System;
using UnityEngine;

namespace GameHost
{
	public static class Prefabs
	{
		public static void Register()
		{
			Add<PanelHolderScript>("Panel/PanelHolderPrefab");
			Add<AudioDB>("AudioDBPrefab");
			PlayerLoop.RegisterPrefab("BattleCalc", BattleCalc);
		}

		static void Add<T>(string path) where T : Component
		{
			PlayerLoop.RegisterPrefab(path, () => {
				GameObject go = new GameObject(System.IO.Path.GetFileName(path));
				go.AddComponent<T>();
				return go;
			});
		}

		// the attribute table of the battle maths: each attribute beats the next and loses to the one before
		static GameObject BattleCalc()
		{
			GameObject go = new GameObject("BattleCalc");
			_Card.BattleCalc calc = go.AddComponent<_Card.BattleCalc>();
			_Card.CardParam.ATTR[] ring = {
				_Card.CardParam.ATTR.ATTR_TIGER, _Card.CardParam.ATTR.ATTR_FALCON, _Card.CardParam.ATTR.ATTR_SCORPION,
				_Card.CardParam.ATTR.ATTR_LION, _Card.CardParam.ATTR.ATTR_QILIN, _Card.CardParam.ATTR.ATTR_PHOENIX,
			};
			calc.mAttrList = new _Card.attrList[ring.Length];
			for (int i = 0; i < ring.Length; i++)
			{
				calc.mAttrList[i] = new _Card.attrList {
					attr = ring[i],
					_advantage = new[] { ring[(i + 1) % ring.Length] },
					_disadvantage = new[] { ring[(i + ring.Length - 1) % ring.Length] },
				};
			}
			return go;
		}
	}
}
