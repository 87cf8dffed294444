// Stands in for the Unity engine: time, input, screen, application, saved preferences and the log.
// The console Player sets the input state before each frame.
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// Keys and buttons are kept as held names, and GetKeyDown and the other Down checks stay true
	/// from Set until EndFrame copies the held set at the end of a frame; preferences are a
	/// key=value file read once for each path.
	/// </summary>
	public static class Time
	{
		public static float time { get; internal set; }

		/// <summary>
		/// Always a thirtieth of a second, unlike Unity, where it is the measured length of the
		/// last frame.
		/// </summary>
		public static float deltaTime
		{
			get { return 1f / 30f; }
		}
	}

	public enum KeyCode
	{
		None = 0,
		Return = 13,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		LeftBracket = 91,
		RightBracket = 93,
		H = 104,
		L = 108,
		R = 114,
		V = 118,
		X = 120,
		Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadDivide = 267,
		KeypadMultiply = 268,
		KeypadMinus = 269,
		KeypadPlus = 270,
		Home = 278,
		End = 279,
		F2 = 283,
		LeftShift = 304,
		LeftControl = 306,
		LeftAlt = 308
	}

	public static class Input
	{
		static HashSet<string> held = new HashSet<string>();
		static HashSet<string> heldLastFrame = new HashSet<string>();

		public static Vector3 mousePosition { get; set; }

		/// <summary>Holds or releases a key (a KeyCode name), a named button, or "mouse0".</summary>
		public static void Set(string name, bool down)
		{
			if (down)
				held.Add(name);
			else
				held.Remove(name);
		}

		internal static void EndFrame()
		{
			heldLastFrame = new HashSet<string>(held);
		}

		internal static void Clear()
		{
			held.Clear();
			heldLastFrame.Clear();
			mousePosition = Vector3.zero;
		}

		static bool Down(string name)
		{
			return held.Contains(name) && !heldLastFrame.Contains(name);
		}

		public static bool GetKey(KeyCode key) { return held.Contains(key.ToString()); }
		public static bool GetKeyDown(KeyCode key) { return Down(key.ToString()); }
		public static bool GetMouseButton(int button) { return held.Contains("mouse" + button); }
		public static bool GetMouseButtonDown(int button) { return Down("mouse" + button); }
		public static bool GetButton(string name) { return held.Contains(name); }
		public static bool GetButtonDown(string name) { return Down(name); }

		// The console has no joystick, so the axes stay at rest.
		public static float GetAxis(string name)
		{
			return 0;
		}
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
		public static bool showCursor;
	}

	public enum RuntimePlatform
	{
		LinuxPlayer,
		Android
	}

	public static class Application
	{
		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.LinuxPlayer; }
		}

		public static bool quitRequested { get; private set; }

		/// <summary>
		/// Only sets quitRequested, unlike a Unity build, where Quit closes the application.
		/// </summary>
		public static void Quit()
		{
			quitRequested = true;
		}

		/// <summary>Prints the call as the page's script would receive it.</summary>
		public static void ExternalCall(string functionName, params object[] args)
		{
			List<string> values = new List<string>();
			foreach (object arg in args)
				values.Add(arg is string ? "\"" + arg + "\"" : System.Convert.ToString(arg, CultureInfo.InvariantCulture));
			System.Console.WriteLine(functionName + "(" + string.Join(", ", values) + ")");
		}
	}

	public static class PlayerPrefs
	{
		static string file = "PlayerPrefs.txt";
		static Dictionary<string, string> values;

		/// <summary>The file the preferences are kept in; set by the Player before the scene loads.</summary>
		public static string path
		{
			get { return file; }
			set { file = value; values = null; }
		}

		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, string>();
					if (File.Exists(file))
						foreach (string line in File.ReadAllLines(file))
							values[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
				}
				return values;
			}
		}

		/// <summary>
		/// Writes the whole file on every set, whereas Unity keeps changes in memory until
		/// PlayerPrefs.Save or quitting.
		/// </summary>
		static void Set(string key, string value)
		{
			Values[key] = value;
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> pair in values)
				lines.Add(pair.Key + "=" + pair.Value);
			File.WriteAllLines(file, lines);
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			string value;
			return Values.TryGetValue(key, out value) ? int.Parse(value, CultureInfo.InvariantCulture) : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Set(key, value.ToString(CultureInfo.InvariantCulture));
		}

		public static float GetFloat(string key, float defaultValue = 0)
		{
			string value;
			return Values.TryGetValue(key, out value) ? float.Parse(value, CultureInfo.InvariantCulture) : defaultValue;
		}

		public static void SetFloat(string key, float value)
		{
			Set(key, value.ToString("R", CultureInfo.InvariantCulture));
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			System.Console.Error.WriteLine(message);
		}
	}
}
