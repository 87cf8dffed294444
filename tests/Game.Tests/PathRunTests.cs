/*
 * Drives level runs through Scene.Run, which plays script lines and returns the printed screens.
 * Level1 opens the first casual level; Level replaces its grid, path and target with a hand-made
 * case, and Find and Points read cells off the screen so that drags can be written by cell.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using F = Calculator.Function;

public class PathRunTests
{
	// Casual New Game from the main menu: level 1 (1 + 1 = 2) with its help hidden; gives its screen.
	static string Level1()
	{
		Scene.ToMainMenu();
		// At the main menu, click 0 0 picks Casual and then New Game, and Confirm hides the
		// level's help.
		Scene.Run("click 0 0", "wait 3", "click 0 0", "wait 6", "button Confirm");
		return Scene.Run("wait 0.5");
	}

	/// <summary>
	/// Takes the last matching line, so the newest screen is read. Find's lookahead ends a label at
	/// a space or line end, so label 1 on "(4,0) 1  (2,0) 11" gives only "4 0".
	/// </summary>
	static string Line(string screen, string head) => screen.Split('\n').Last(l => l.StartsWith(head));

	// "x y" of each grid button labelled label; of each path point.
	static string[] Find(string s, string label) =>
		Regex.Matches(Line(s, "Buttons:"), @"\((\d+),(\d+)\) " + Regex.Escape(label) + @"(?=\s|$)").Select(m => m.Groups[1] + " " + m.Groups[2]).ToArray();
	static string[] Points(string s) =>
		Regex.Matches(Line(s, "Path:"), @"\d+ \((\d+),(\d+)\)").Select(m => m.Groups[1] + " " + m.Groups[2]).ToArray();

	// Level 1 running, its buttons and path replaced by these (path as level data "PR;x;y;type;n;pathID|...").
	static void Level(string path, string target, params (F f, int x, int y, int id)[] put)
	{
		Level1();
		Buttons b = Hook.Buttons;
		for (int y = 0; y < Buttons.hButtons; y++)
			for (int x = 0; x < Buttons.wButtons; x++)
				b.RemoveButton(new Vector2(x, y));
		// The path is parsed as level data; the wait below lets AddPoints finish, as pointsAdded
		// checks.
		Hook.Path.SetPath(new LevelData(path).points);
		Hook.Path.AddPoints();
		foreach (var p in put)
			Assert.True(b.AddButton(p.f, new Vector2(p.x, p.y), p.id, false));
		typeof(Controller).GetProperty("target").SetValue(null, target);
		Scene.Run("wait 1");
		Assert.True(Hook.Path.pointsAdded && !Controller.Busy);
	}

	[Fact]
	public void SolvedRunCountsASolveAndLoadsTheNextLevel()
	{
		string s = Level1();
		string[] one = Find(s, "1"), plus = Find(s, "+"), p = Points(s);
		// 1, + and 1 on the three points read 1+1 = 2. Level 2, at index 1 with target -4, then
		// loads.
		s = Scene.Run($"drag {one[0]} {p[0]}", $"drag {plus[0]} {p[1]}", $"drag {one[1]} {p[2]}", "button Confirm", "wait 8");
		Assert.Equal(1, DataManager.TotalLevels);
		Assert.Equal(1, Controller.currentLevel);
		Assert.Contains("Target: -4 ", s);
		Assert.True(DataManager.GetEvent("AllButtonsLevel0"));
		Assert.False(DataManager.HasAchievement(DataManager.Achievements.Special_Cheater));
	}

	[Fact]
	public void WrongResultCountsATryAndShowsTheResult()
	{
		string s = Level1();
		string[] one = Find(s, "1"), p = Points(s);
		s = Scene.Run($"drag {one[0]} {p[0]}", $"drag {one[1]} {p[1]}", "button Confirm", "wait 3");
		Assert.Matches(@"(?m)^= 11\r?$", s);
		Assert.Equal(1, DataManager.TotalTries);
		Assert.Equal(0, DataManager.TotalLevels);
		Assert.Equal(0, Controller.currentLevel);
		Assert.False(Controller.Busy);
	}

	[Fact]
	public void FilledCircleWithoutAButtonFails()
	{
		// The third field is the point's type: (4,2) is type 1 with no button, so nothing reaches
		// the calculator.
		Level("PR;4;2;1;0;0|PR;5;2;0;0;0", "1", (F.num1, 5, 2, 0));
		string s = Scene.Run("button Confirm", "wait 2");
		Assert.Contains("Missing button!", s);
		Assert.Equal("", Calculator.displayText);
		Assert.Equal(0, DataManager.TotalLevels);
		Assert.False(Controller.Busy);
	}

	[Fact]
	public void ButtonOfAnotherColourFails()
	{
		Level("PR;4;2;0;0;0", "1", (F.num1, 4, 2, 1));
		string s = Scene.Run("button Confirm", "wait 2");
		Assert.Contains("Wrong color!", s);
		Assert.Equal(0, DataManager.TotalLevels);
		Assert.False(Controller.Busy);
	}

	[Fact]
	public void EmptyCircleLeftEmptyIsAllowedAndReported()
	{
		// (4,2), of type 0, stays empty and 2 alone meets the target: solved, but recorded as a
		// cheat and not as using all buttons.
		Level("PR;4;2;0;0;0|PR;5;2;0;0;0", "2", (F.num2, 5, 2, 0));
		Scene.Run("button Confirm", "wait 4");
		Assert.Equal(1, DataManager.TotalLevels);
		Assert.True(DataManager.HasAchievement(DataManager.Achievements.Special_Cheater));
		Assert.False(DataManager.GetEvent("AllButtonsLevel0"));
	}

	[Fact]
	public void SquareWaitsForItsPresses()
	{
		// Type 3 with count 2: the run waits for two clicks on grid buttons, and the 1 then the 2
		// type 12.
		Level("PR;4;2;3;2;0", "0", (F.num1, 0, 4, -1), (F.num2, 1, 4, -1));
		Scene.Run("button Confirm", "wait 0.5", "click 0 4", "wait 1");
		Assert.True(Controller.Busy);
		string s = Scene.Run("click 1 4", "wait 3");
		Assert.Matches(@"(?m)^= 12\r?$", s);
		Assert.False(Controller.Busy);
	}

	[Fact]
	public void RhombusWaitsForItsDrags()
	{
		// Type 2 with count 2: the run waits for two drags, here of the 7 and the 8, and the
		// result reads 7.
		Level("PR;4;2;2;2;0|PR;5;2;0;0;0", "0", (F.num7, 0, 4, -1), (F.num8, 1, 4, -1));
		Scene.Run("button Confirm", "wait 0.5", "drag 0 4 5 2", "wait 1");
		Assert.True(Controller.Busy);
		// a side button clicked while the run waits is pressed once: one step slower, then back
		Assert.Contains("Speed: MEDIUM", Scene.Run("click -2 5", "wait 0.5"));
		Assert.Contains("Speed: FAST", Scene.Run("click -2 3", "wait 0.5"));
		string s = Scene.Run("drag 1 4 6 2", "wait 3");
		Assert.Matches(@"(?m)^= 7\r?$", s);
		Assert.False(Controller.Busy);
	}

	[Fact]
	public void RunBeforeAnyPathIsSetGivesNoInput()
	{
		Scene.ToMainMenu();
		string s = Scene.Run("key F2", "wait 1", "key Return", "wait 1", "button Confirm", "button Confirm", "wait 3");
		Assert.Matches(@"(?m)^= No Input\r?$", s);
		Assert.False(Controller.Busy);
	}
}
