using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Builds the Player's scene in this process on fresh preferences, or runs the Player as a program.
static class Scene
{
	public static string NewPrefs()
	{
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		string path = Path.GetTempFileName();
		File.Delete(path);
		PlayerPrefs.path = path;
		return path;
	}

	// The scene loaded and run to the main menu (its intro takes about 10 s of game time).
	public static void ToMainMenu()
	{
		NewPrefs();
		Player.Build();
		Run("wait 12");
	}

	public static string Run(params string[] lines)
	{
		StringWriter screen = new StringWriter();
		Player.output = screen;
		foreach (string line in lines)
			Player.Execute(line);
		return screen.ToString();
	}

	// Runs the Player program on the script and gives back what it printed.
	public static string Play(string prefs, params string[] lines)
	{
		ProcessStartInfo start = new ProcessStartInfo("dotnet", "Player.dll --prefs " + prefs)
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
			WorkingDirectory = AppContext.BaseDirectory
		};
		using (Process p = Process.Start(start))
		{
			p.ErrorDataReceived += (s, e) => { };
			p.BeginErrorReadLine();
			p.StandardInput.Write(string.Join("\n", lines) + "\n");
			p.StandardInput.Close();
			string output = p.StandardOutput.ReadToEnd();
			p.WaitForExit();
			return output;
		}
	}
}
