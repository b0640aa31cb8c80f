// Stand-in for UnityEngine: AudioListener
namespace UnityEngine
{
	public class AudioListener : Behaviour
	{
		private static float sVolume = 1f;

		public static float volume
		{
			get { return sVolume; }
			set { sVolume = Mathf.Clamp01(value); }
		}

		/// <summary>
		/// Only stores the flag; Unity pauses the audio system.
		/// </summary>
		public static bool pause { get; set; }
	}
}
