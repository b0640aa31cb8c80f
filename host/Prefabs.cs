// The start: the prefabs that Resources.Load and the panel system ask for, each with the component its code expects
using System;
using UnityEngine;

namespace GameHost
{
	public static partial class Prefabs
	{
		public static void Register()
		{
			PlayerLoop.RegisterPrefab("AudioDBPrefab", AudioDBPrefab);
			PlayerLoop.RegisterPrefab("BattleCalc", BattleCalc);
			PlayerLoop.RegisterPrefab("MypageBgPrefab", () => new GameObject("MypageBg"));
			RegisterMain();
			RegisterQuest();
			RegisterBattle();
			RegisterShop();
			RegisterGuild();
			RegisterCard();
			RegisterSocial();
			RegisterTutorial();
			RegisterWeb();
		}

		// each area of the game registers its panels and prefabs in a file of its own (Prefabs.<Area>.cs)
		static partial void RegisterMain();
		static partial void RegisterQuest();
		static partial void RegisterBattle();
		static partial void RegisterShop();
		static partial void RegisterGuild();
		static partial void RegisterCard();
		static partial void RegisterSocial();
		static partial void RegisterTutorial();
		static partial void RegisterWeb();

		public static void Add<T>(string path) where T : Component
		{
			PlayerLoop.RegisterPrefab(path, () => {
				GameObject go = new GameObject(System.IO.Path.GetFileName(path));
				go.AddComponent<T>();
				return go;
			});
		}

		// the sound packs: a child a sound, named after its id, carrying its source and clip
		static GameObject AudioDBPrefab()
		{
			GameObject go = new GameObject("AudioDBPrefab");
			AudioDB db = go.AddComponent<AudioDB>();
			db.packPrefabs_ = new[] { Pack("Common", typeof(AudioDB.Common)), Pack("Game", typeof(AudioDB.Game)) };
			return go;
		}

		static GameObject Pack(string name, Type ids)
		{
			GameObject pack = new GameObject(name);
			pack.hideFlags = HideFlags.HideInHierarchy;
			foreach (string id in Enum.GetNames(ids))
			{
				GameObject sound = new GameObject(id);
				sound.transform.parent = pack.transform;
				sound.AddComponent<AudioSource>().clip = AudioClip.Create(id, 44100, 1, 44100, false);
			}
			return pack;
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
