// Stand-in for UnityEngine: AudioClip (no samples are played; only its length counts)
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		private int mSamples;
		private int mFrequency = 44100;
		private int mChannels = 1;
		private float[] mData = new float[0];

		public float length { get { return mFrequency > 0 ? (float)mSamples / mFrequency : 0f; } }
		public int samples { get { return mSamples; } }
		public int frequency { get { return mFrequency; } }
		public int channels { get { return mChannels; } }
		public bool isReadyToPlay { get { return true; } }

		/// <summary>
		/// The stream flag is ignored: every clip holds all its samples in memory.
		/// </summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.mSamples = lengthSamples;
			clip.mChannels = channels;
			clip.mFrequency = frequency;
			clip.mData = new float[lengthSamples * channels];
			return clip;
		}

		public bool SetData(float[] data, int offsetSamples)
		{
			int start = offsetSamples * mChannels;
			for (int i = 0; i < data.Length && start + i < mData.Length; i++)
			{
				mData[start + i] = data[i];
			}
			return true;
		}

		public bool GetData(float[] data, int offsetSamples)
		{
			int start = offsetSamples * mChannels;
			for (int i = 0; i < data.Length && start + i < mData.Length; i++)
			{
				data[i] = mData[start + i];
			}
			return true;
		}
	}
}
