// Stand-in for UnityEngine's platform classes: Application, Time, Input, Screen, SystemInfo, Debug and their enums.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public enum SystemLanguage { English, Japanese, Chinese }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32 }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public static class Application
	{
		public static int loadedLevel { get; internal set; }
		public static void LoadLevel(int index) => Engine.pendingLoad = index;
		public static AsyncOperation LoadLevelAdditiveAsync(int index)
		{
			var op = new AsyncOperation();
			Engine.additive.Add((index, op));
			return op;
		}
		/// <summary>
		/// Only prints the link; unlike Unity, nothing is opened.
		/// </summary>
		public static void OpenURL(string url) => Console.WriteLine("Application.OpenURL: " + url);
		public static void Quit()
		{
			Console.WriteLine("Application.Quit");
			Host.QuitRequested = true;
		}
		public static SystemLanguage systemLanguage
		{
			get
			{
				// Reads the LANG environment variable and maps only the ja and zh prefixes, with
				// every other value giving English, unlike Unity, which reports the device's
				// language.
				var l = Environment.GetEnvironmentVariable("LANG") ?? "";
				return l.StartsWith("ja") ? SystemLanguage.Japanese : l.StartsWith("zh") ? SystemLanguage.Chinese : SystemLanguage.English;
			}
		}
		public static NetworkReachability internetReachability =>
			Environment.GetEnvironmentVariable("UNITY_OFFLINE") == "1" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
		public static string persistentDataPath
		{
			get
			{
				var p = Environment.GetEnvironmentVariable("UNITY_DATA");
				if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "Program");
				Directory.CreateDirectory(p);
				return p;
			}
		}
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	public static class Input
	{
		internal static HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
		public static int touchCount { get; internal set; }
		public static Vector3 mousePosition { get; internal set; }
		public static bool GetKeyUp(KeyCode key) => keysUp.Contains(key);
	}

	public static class Screen
	{
		/// <summary>
		/// Settable here, unlike Unity's read-only Screen.width and height.
		/// </summary>
		public static int width { get; set; } = 800;
		public static int height { get; set; } = 480;
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier
		{
			get
			{
				var id = Environment.GetEnvironmentVariable("UNITY_DEVICE_ID");
				if (!string.IsNullOrEmpty(id)) return id;
				return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).ToLowerInvariant();
			}
		}
		public static string deviceModel => Environment.MachineName + " (" + RuntimeInformation.OSArchitecture + ")";
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogError(object message) => Console.WriteLine("Error: " + message);
		public static void LogException(Exception e) => Console.WriteLine("Exception: " + e);
	}
}
