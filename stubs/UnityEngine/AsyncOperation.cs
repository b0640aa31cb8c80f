// Stand-in for UnityEngine: AsyncOperation
namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		/// <summary>
		/// Starts finished, so progress reads one at once.
		/// </summary>
		internal bool mDone = true;

		public bool isDone
		{
			get { return mDone; }
		}

		public float progress
		{
			get { return mDone ? 1f : 0f; }
		}

		public int priority { get; set; }

		public bool allowSceneActivation { get; set; } = true;
	}
}
