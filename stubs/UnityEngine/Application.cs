// Stand-in for the Unity engine's Application and PlayerPrefs. The platform is OSXPlayer unless the
// environment variable STANDIN_PLATFORM names another (or a test calls SetPlatform); the
// persistent data path is a per-user folder unless STANDIN_PERSISTENT_DATA_PATH points elsewhere.
// PlayerPrefs are kept in a file under that path, so they survive a restart.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXPlayer, WindowsPlayer, LinuxPlayer, IPhonePlayer, Android }

	public static class Application
	{
		static RuntimePlatform? itsPlatform;

		public static RuntimePlatform platform => itsPlatform
			?? Enum.Parse<RuntimePlatform>(Environment.GetEnvironmentVariable("STANDIN_PLATFORM") ?? "OSXPlayer");

		public static string persistentDataPath => Environment.GetEnvironmentVariable("STANDIN_PERSISTENT_DATA_PATH")
			?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TTStandIn");

		public static void SetPlatform(RuntimePlatform? thePlatform)
		{
			itsPlatform = thePlatform;
		}
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> itsValues;

		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

		static Dictionary<string, string> Values
		{
			get
			{
				if (itsValues == null)
				{
					itsValues = new Dictionary<string, string>();
					if (File.Exists(FilePath))
					{
						foreach (string theLine in File.ReadAllLines(FilePath))
						{
							string[] theParts = theLine.Split('\t', 2);
							itsValues[theParts[0]] = theParts[1];
						}
					}
				}
				return itsValues;
			}
		}

		public static string GetString(string theKey) => Values.TryGetValue(theKey, out string theValue) ? theValue : "";

		public static void SetString(string theKey, string theValue) => Values[theKey] = theValue;

		public static bool HasKey(string theKey) => Values.ContainsKey(theKey);

		public static void Save()
		{
			if (itsValues == null) return;
			Directory.CreateDirectory(Application.persistentDataPath);
			List<string> theLines = new List<string>();
			foreach (KeyValuePair<string, string> thePair in itsValues)
			{
				theLines.Add(thePair.Key + "\t" + thePair.Value);
			}
			File.WriteAllLines(FilePath, theLines);
		}

		internal static void Reload()
		{
			itsValues = null;
		}
	}
}
