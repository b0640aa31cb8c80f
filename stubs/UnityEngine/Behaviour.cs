// Stand-in for UnityEngine: Behaviour
namespace UnityEngine
{
	public class Behaviour : Component
	{
		bool mEnabled = true;

		public bool enabled
		{
			get { return mEnabled; }
			set
			{
				if (mEnabled == value)
				{
					return;
				}
				mEnabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if ((object)mb != null && (object)mGameObject != null && mGameObject.activeInHierarchy && !mDestroyed)
				{
					if (value)
					{
						mb.EngineActivate();
					}
					else
					{
						mb.EngineDeactivate(false);
					}
				}
			}
		}

		public bool isActiveAndEnabled
		{
			get { return mEnabled && (object)mGameObject != null && mGameObject.activeInHierarchy; }
		}
	}
}
