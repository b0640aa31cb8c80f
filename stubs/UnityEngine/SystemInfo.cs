// Stand-in for UnityEngine: SystemInfo (this machine's facts; the device id is fixed per machine and data folder)
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public sealed class SystemInfo
	{
		private static string sDeviceId;

		public static string deviceUniqueIdentifier
		{
			get
			{
				if (sDeviceId == null)
				{
					byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "|" + Application.persistentDataPath));
					StringBuilder sb = new StringBuilder();
					foreach (byte b in hash)
					{
						sb.Append(b.ToString("x2"));
					}
					sDeviceId = sb.ToString();
				}
				return sDeviceId;
			}
		}

		public static string deviceModel { get { return "PC"; } }
		public static string deviceName { get { return Environment.MachineName; } }
		public static string operatingSystem { get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; } }
		public static string processorType { get { return System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString(); } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
		/// <summary>
		/// Fixed values with no graphics device queried, unlike Unity, which reports the real GPU
		/// name and memory.
		/// </summary>
		public static string graphicsDeviceName { get { return "None"; } }
		public static int graphicsMemorySize { get { return 0; } }
		public static int maxTextureSize { get { return 4096; } }
		public static bool supportsVibration { get { return false; } }
	}
}
