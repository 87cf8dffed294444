// Stands in for the engine's player: builds the scene that the game's scripts expect, sets the
// fields the scene would set, runs frames, reads commands from standard input and prints the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public static class Player
{
	public static TextWriter output = Console.Out;

	static Transform calculator, lcd, helpText, message, statsText;
	static Buttons buttons;
	static PathControl pathControl;
	static Camera camera;
	static GameObject kongregate;

	static GameObject Make(string name, Transform parent, float x = 0, float y = 0, float z = 0)
	{
		GameObject obj = new GameObject(name);
		obj.transform.SetParent(parent);
		obj.transform.localPosition = new Vector3(x, y, z);
		return obj;
	}

	// A side button beside the grid, where the cell x,y would lie, so that `click x y` reaches it.
	static Button SideButton(Calculator.Function func, int x, int y)
	{
		GameObject obj = Make(func.ToString(), calculator);
		obj.transform.position = buttons.Pos(new Vector2(x, y));
		obj.layer = 8;
		obj.transform.localScale = Vector3.one * 1.2f;
		obj.AddComponent<Renderer>();
		obj.AddComponent<BoxCollider>();
		Button button = obj.AddComponent<Button>();
		button.func = func;
		button.Special = true;
		return button;
	}

	static Transform Text(string name, Transform parent, float x = 0, float y = 0)
	{
		Transform text = Make(name, parent, x, y).transform;
		text.gameObject.AddComponent<TextMesh>();
		return text;
	}

	/// <summary>Builds the scene with the names the scripts look up, and loads it (Awake).</summary>
	public static void Build()
	{
		PlayerLoop.Reset();
		GameObject cameraObj = Make("Camera", null, 0, 0, -10);
		camera = cameraObj.AddComponent<Camera>();
		cameraObj.AddComponent<AudioSource>();
		Controller controller = cameraObj.AddComponent<Controller>();
		Controls controls = cameraObj.AddComponent<Controls>();

		calculator = Make("Calculator", cameraObj.transform, 0, 0, 10).transform;
		lcd = Make("LCD", calculator, 0, 5).transform;
		foreach (string name in new[] { "Expression", "Target", "Message", "Speed", "StatText" })
		{
			Transform text = Make(name, lcd).transform;
			Text("Normal", text);
			Text("Shadow", text);
			text.gameObject.AddComponent<LCDText>();
		}
		Make("Highlight", lcd).AddComponent<Renderer>();
		Make("Glow", lcd).AddComponent<Renderer>();
		controller.lcd = lcd.gameObject.AddComponent<LCD>();
		buttons = Make("Buttons", calculator, 0, -2.5f).AddComponent<Buttons>();
		pathControl = Make("PathControl", calculator).AddComponent<PathControl>();
		pathControl.buttons = controls.buttons = controller.buttons = buttons;
		controller.pathControl = pathControl;
		controller.calculator = calculator;
		controls.confirmButton = SideButton(Calculator.Function.special_OK, 12, 5);
		controls.backButton = SideButton(Calculator.Function.special_back, 12, 3);
		controls.leftButton = SideButton(Calculator.Function.special_left, -2, 5);
		controls.rightButton = SideButton(Calculator.Function.special_right, -2, 3);

		controller.background = Make("Background", null, 0, 0, 20);
		controller.background.AddComponent<Renderer>();
		GameObject cursor = Make("Cursor", null);
		cursor.AddComponent<ParticleSystem>();
		cursor.AddComponent<Cursor>();
		controls.cursor = cursor.transform;
		Transform help = Make("HelpHUD", null, 0, 0, -8).transform;
		GameObject character = Make("Character", help, -11, -5);
		Make("BackLight", character.transform).AddComponent<Renderer>();
		Make("FrontLight", character.transform).AddComponent<Renderer>();
		character.AddComponent<LEDie>();
		helpText = Text("Text", help, 0, -5);
		help.gameObject.AddComponent<HelpHUD>();
		message = Make("Message", null, 0, 9, -9).transform;
		Text("MainText", message);
		Text("SubText", message, 0, -1);
		message.gameObject.AddComponent<AudioSource>();
		message.gameObject.AddComponent<Message>();
		GameObject music = Make("Music", null);
		music.AddComponent<AudioSource>();
		music.AddComponent<Music>();
		Transform particles = Make("ParticleEffect", null).transform;
		Make("Particles", particles).AddComponent<ParticleSystem>();
		GameObject sphere = Make("ParticlesSphere", particles);
		sphere.AddComponent<ParticleSystem>();
		sphere.AddComponent<ParticlesCube>();
		particles.gameObject.AddComponent<ParticleEffect>();
		Transform stats = Make("Stats", null, 0, 4).transform;
		statsText = Text("Text", stats);
		stats.gameObject.AddComponent<Stats>();
		kongregate = Make("Kongregate", null);
		kongregate.AddComponent<Kongregate>();
		GUIUtility.systemCopyBuffer = string.Empty;
		PlayerLoop.Load();
	}

	static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
			PlayerLoop.Step();
	}

	static void Mouse(string x, string y)
	{
		Vector3 view = camera.WorldToViewportPoint(buttons.Pos(new Vector2(int.Parse(x), int.Parse(y))));
		// Unity's Input.mousePosition can only be read, but here the pointer is written straight
		// into it: the centre of cell x,y goes through the camera's viewport point and is scaled
		// by its pixel size.
		Input.mousePosition = new Vector3(view.x * camera.pixelWidth, view.y * camera.pixelHeight, 0);
	}

	// Holds an input for one frame, lets it go for the next, then leaves the game 0.2 s to settle.
	static void Press(string name)
	{
		Input.Set(name, true);
		Frames(1);
		Input.Set(name, false);
		Frames(7);
	}

	/// <summary>Runs one command line; false when the program should end.</summary>
	public static bool Execute(string line)
	{
		line = line.Split('#')[0].Trim();
		string[] word = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		string rest = word.Length > 1 ? line.Substring(word[0].Length).Trim() : string.Empty;
		KeyCode key;
		if (word.Length == 0)
			return true;
		else if (word[0] == "quit")
			return false;
		else if (word[0] == "wait" && word.Length == 2)
		{
			// This player has no real clock, unlike Unity's, which runs frames in real time; wait
			// runs round(seconds × 30) frames at once, so wait 12 runs 360 frames before the
			// screen is printed.
			Frames((int)Math.Round(double.Parse(word[1], CultureInfo.InvariantCulture) * 30));
			output.WriteLine(Screen());
		}
		else if (word[0] == "button" && rest.Length > 0)
			Press(rest);
		else if ((word[0] == "key" || word[0] == "hold" || word[0] == "release") && word.Length == 2 && Enum.TryParse(word[1], out key))
		{
			if (word[0] == "key")
				Press(key.ToString());
			else
				Input.Set(key.ToString(), word[0] == "hold");
		}
		else if (word[0] == "click" && word.Length == 3)
		{
			Mouse(word[1], word[2]);
			Press("mouse0");
		}
		else if (word[0] == "drag" && word.Length == 5)
		{
			Mouse(word[1], word[2]);
			Input.Set("mouse0", true);
			Frames(1);
			Mouse(word[3], word[4]);
			Frames(1);
			Press("mouse0");
		}
		else if (word[0] == "kongregate")
			kongregate.SendMessage("OnKongregateAPILoaded", rest);
		else
			output.WriteLine("unknown command: " + line);
		return !Application.quitRequested;
	}

	static string Plain(Transform text)
	{
		return Regex.Replace(text.GetComponent<TextMesh>().text, "<[^>]*>", string.Empty);
	}

	static string LcdText(string name)
	{
		return Plain(lcd.Find(name).Find("Normal"));
	}

	/// <summary>What the screen shows, as text.</summary>
	public static string Screen()
	{
		StringBuilder s = new StringBuilder();
		s.AppendLine("== " + Time.time.ToString("F1", CultureInfo.InvariantCulture) + " s, " + Controller.mode);
		s.AppendLine("Target: " + LcdText("Target") + " | Message: " + LcdText("Message") + " | Speed: " + LcdText("Speed"));
		s.AppendLine(LcdText("Expression").TrimEnd('\n'));
		if (LcdText("StatText").Length > 0)
			s.AppendLine(LcdText("StatText").TrimEnd('\n'));
		List<string> cells = new List<string>();
		for (int y = 0; y < Buttons.hButtons; y++)
			for (int x = 0; x < Buttons.wButtons; x++)
				if (buttons.buttons[x, y] != null)
					cells.Add("(" + x + "," + y + ") " + Calculator.Label(buttons.buttons[x, y].func));
		s.AppendLine("Buttons: " + string.Join("  ", cells));
		if (pathControl.points != null && (Controller.mode == Controller.GameMode.InGame || Controller.LevelEditing))
		{
			List<string> path = new List<string>();
			foreach (List<PathRecord> records in pathControl.points)
				foreach (PathRecord r in records)
					path.Add((path.Count + 1) + " (" + r.x + "," + r.y + ") " + r.type
						+ (r.type == PathPoint.PathPointTypes.Drag || r.type == PathPoint.PathPointTypes.PressAny ? " " + r.number : string.Empty));
			s.AppendLine("Path: " + string.Join(", ", path));
		}
		if (message.position.y < 9 && message.position.y > -8)
			s.AppendLine("Pop-up: " + Plain(message.Find("MainText")) + " / " + Plain(message.Find("SubText")));
		if (HelpHUD.Shown)
			s.AppendLine("Help: " + Plain(helpText));
		if (Stats.show)
			s.AppendLine("Stats:\n" + Plain(statsText).TrimEnd('\n'));
		if (GUIUtility.systemCopyBuffer.Length > 0)
			s.AppendLine("Clipboard: " + GUIUtility.systemCopyBuffer);
		return s.ToString();
	}

	static void Main(string[] args)
	{
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Console.OutputEncoding = Encoding.UTF8;
		for (int i = 0; i + 1 < args.Length; i++)
			if (args[i] == "--prefs")
				PlayerPrefs.path = args[i + 1];
		Build();
		string line;
		bool running = true;
		while (running && (line = Console.ReadLine()) != null)
		{
			try
			{
				running = Execute(line);
			}
			catch (FormatException)
			{
				output.WriteLine("not a number in: " + line);
			}
		}
		output.WriteLine(Screen());
	}
}
