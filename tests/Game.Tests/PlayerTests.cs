/*
 * Runs whole sessions through Scene.Play, each on fresh or hand-written prefs, and checks the
 * printed screens and the prefs file afterwards. Scripts join the shared Casual and Level1
 * openings with drags, clicks and waits. The screen indexes below count the waits, one screen
 * each. Solve reads a generated level off its screen and searches the button orders for drags that
 * reach the target, so the endless and arcade tests need no fixed level.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// End-to-end: each test runs the Player program on one script and reads its screens or the prefs file.
public class PlayerTests
{
	static readonly string[] Casual = { "wait 12", "click 0 0", "wait 3" };	// intro, main menu, Casual Mode
	static readonly string[] Level1 = { "wait 12", "click 0 0", "wait 3", "click 0 0", "wait 6", "button Confirm" };	// New Game, help hidden
	static readonly string[] Solve1 = { "drag 0 0 4 2", "drag 2 0 5 2", "drag 4 0 6 2", "button Confirm" };	// 1+1 = 2

	/// <summary>
	/// Flattens the parts, each one script line or an array of lines, into one script in the given
	/// order.
	/// </summary>
	static string Play(string prefs, params object[] parts)
	{
		return Scene.Play(prefs, parts.SelectMany(p => p as string[] ?? new[] { (string)p }).ToArray());
	}

	/// <summary>
	/// Each screen opens with "== "; RemoveEmptyEntries stops output that begins with a header from
	/// giving an empty first screen.
	/// </summary>
	static string[] Screens(string output) { return output.Split("== ", StringSplitOptions.RemoveEmptyEntries); }
	static string Last(string output) { return output.Substring(output.LastIndexOf("== ")); }
	static string[] Prefs(string path) { return File.ReadAllLines(path); }
	/// <summary>
	/// Writes the lines as a new prefs file, one key=value per line, as the PlayerPrefs stub reads
	/// them, and returns its path.
	/// </summary>
	static string Prefs(params string[] lines) { string path = Scene.NewPrefs(); File.WriteAllLines(path, lines); return path; }

	static int Timer(string screen)
	{
		// Reads the arcade clock after "Speed:" as minutes and seconds, so "Speed: 1:05" gives 65;
		// the match is asserted first so that a failure shows the screen.
		Match m = Regex.Match(screen, @"Speed: (\d+):(\d\d)");
		Assert.True(m.Success, screen);
		return int.Parse(m.Groups[1].Value) * 60 + int.Parse(m.Groups[2].Value);
	}

	static IEnumerable<int[]> Orders(int[] rest)
	{
		// Each index in turn goes first, ahead of every ordering of the rest: {0,1,2} gives 0-1-2,
		// 0-2-1, 1-0-2 and so on, six in all. An empty set gives one empty ordering, which ends
		// the recursion.
		return rest.Length == 0 ? new[] { new int[0] } : rest.SelectMany(i => Orders(rest.Where(j => j != i).ToArray()).Select(o => o.Prepend(i).ToArray()));
	}

	// The drags that solve a generated level shown on the screen: the generator records one button per
	// path point in path order (at the easiest difficulty there are no spare points or buttons), so the
	// buttons in some order on the points read as an expression with the target's value.
	static string[] Solve(string screen)
	{
		// \S+ stops at the space after the value, so "Target: -4 " gives -4.
		double target = double.Parse(Regex.Match(screen, @"Target: (\S+)").Groups[1].Value);
		var buttons = Regex.Matches(Regex.Match(screen, "Buttons: .*").Value, @"\((\d+),(\d+)\) (\S+)").Select(m => (cell: m.Groups[1] + " " + m.Groups[2], label: m.Groups[3].Value)).ToList();
		var points = Regex.Matches(Regex.Match(screen, "Path: .*").Value, @"\((\d+),(\d+)\)").Select(m => m.Groups[1] + " " + m.Groups[2]).ToList();
		Assert.Equal(points.Count, buttons.Count);
		foreach (int[] order in Orders(Enumerable.Range(0, buttons.Count).ToArray()))
		{
			// × and ÷ become * and / for DataTable.Compute, which applies the usual precedence.
			string expr = string.Concat(order.Select(i => buttons[i].label)).Replace("×", "*").Replace("÷", "/");
			// Orders that start or end with an operator, or put two operators together, fail the
			// pattern; digits side by side just form a longer number. The value must be within
			// 1e-6 of the target.
			if (!Regex.IsMatch(expr, @"^\d+([-+*/]\d+)*$") || Math.Abs(Convert.ToDouble(new DataTable().Compute(expr, null)) - target) > 1e-6)
				continue;
			// at keeps each button's current cell while the drags are planned, so each later drag
			// starts where earlier drags left its button.
			List<string> at = buttons.Select(b => b.cell).ToList(), drags = new List<string>();
			for (int k = 0; k < order.Length; k++)
			{
				// With button 0 at "0 0" and button 1 already on points[0] "4 2", the drag is "0 0
				// 4 2": button 1 moves to "0 0" and button 0 to "4 2". A button already on its
				// point needs no drag.
				int b = order[k], other = at.IndexOf(points[k]);
				if (other == b)
					continue;
				drags.Add("drag " + at[b] + " " + points[k]);
				if (other >= 0)
					at[other] = at[b];	// dropped on a button: they swap
				at[b] = points[k];
			}
			return drags.ToArray();
		}
		throw new Exception("no solution: " + screen);
	}

	[Fact]
	public void IntroAndMainMenu()
	{
		// Three waits give the intro, the title message and then the main menu with its welcome
		// help.
		string[] s = Screens(Play(Scene.NewPrefs(), "wait 3", "wait 3", "wait 6"));
		Assert.Contains("Talrilia presents game", s[0]);
		Assert.Contains("Message: DeCalc", s[1]);
		Assert.Contains("2)Arcade Mode", s[2]);
		Assert.Contains("5)Quit", s[2]);
		Assert.Contains("Help: Welcome to DeCalc!", s[2]);
	}

	[Fact]
	public void MenuMovesByArrowsAndNumberedButtons()
	{
		// A click at column n of row 0 picks menu item n+1, so click 4 0 picks 5) and click 1 0
		// picks 2).
		string[] s = Screens(Play(Scene.NewPrefs(), "wait 12", "button Right", "button Down", "button Confirm", "wait 4", "click 4 0", "wait 4", "click 1 0", "wait 4"));
		Assert.Contains("1)Particles", s[1]);	// item 1 -> right 2 -> down 4) Settings
		Assert.Contains("3)Statistics", s[2]);	// 5) Back
		Assert.Contains("Arcade: best / total levels", s[3]);	// 2) Arcade Mode
	}

	[Fact]
	public void CasualWrongRunThenSolveLoadsLevel2()
	{
		string prefs = Scene.NewPrefs();
		// The two 1s on the first two points read 11, not 2; the second try moves the second 1 on
		// and drops the + between them.
		string output = Play(prefs, Level1, "drag 0 0 4 2", "drag 4 0 5 2", "button Confirm", "wait 3",
			"drag 5 2 6 2", "drag 2 0 5 2", "button Confirm", "wait 5.6", "wait 3");
		string[] s = Screens(output);
		Assert.Contains("= 11", s[3]);
		Assert.Contains("Target: 2 ", s[3]);
		Assert.Contains("Message: Level 2", s[4]);
		Assert.Contains("Target: -4 ", s[5]);
		// LatestLevel counts from 0, so 1 means that level 2 has been reached.
		Assert.Contains("LatestLevel=1", Prefs(prefs));
	}

	[Fact]
	public void ContinueLoadsTheLevelReached()
	{
		string prefs = Scene.NewPrefs();
		Play(prefs, Level1, Solve1, "wait 8");
		// The second Play reuses the prefs saved by the first, and click 1 0 on the casual menu
		// continues from them.
		string output = Play(prefs, Casual, "click 1 0", "wait 9");
		Assert.Contains("Target: -4 ", Last(output));
		Assert.Contains("InGame", Last(output));
	}

	[Fact]
	public void LevelSelectLoadsOnlyReachedLevels()
	{
		// LatestLevel=1 opens only levels 1 and 2: on the pad, click 2 0 enters 3, click 0 3
		// enters 0 and click 1 0 enters 2.
		string[] s = Screens(Play(Prefs("LatestLevel=1", "LastLevel=1"), Casual, "click 3 0", "wait 5",
			"click 2 0", "button Confirm", "wait 1", "click 0 3", "button Confirm", "wait 1", "click 1 0", "button Confirm", "wait 8"));
		Assert.Contains("Type level number (1-2)", s[2]);
		Assert.Contains("Typing", s[3]);	// 3 refused
		Assert.Contains("Typing", s[4]);	// 0 refused
		Assert.Contains("Target: -4 ", s[5]);	// 2 loads level 2
	}

	[Fact]
	public void EndlessScoreWhenEndingTheGame()
	{
		string[] start = { "wait 12", "click 0 0", "wait 3", "click 2 0", "wait 4", "click 0 0", "wait 8" };
		// The first run only reads the generated level. The Random stub starts from seed 0, so the
		// second run gets the same level and the drags found here solve it.
		string[] solve = Solve(Last(Play(Scene.NewPrefs(), start)));
		string prefs = Scene.NewPrefs();
		string end = Last(Play(prefs, start, solve, "button Confirm", "wait 10", "button Back", "wait 4", "click 1 0", "wait 2"));
		// On fresh prefs one game sets both the maximum and the total endless score to the score
		// shown.
		string score = Regex.Match(end, @"Pop-up: HighScore: (\d+) / Levels completed: 1 ").Groups[1].Value;
		Assert.NotEqual("", score);
		Assert.NotEqual("0", score);
		Assert.Contains("MaxEndlessScore0=" + score, Prefs(prefs));
		Assert.Contains("TotalEndlessScore0=" + score, Prefs(prefs));
	}

	[Fact]
	public void ArcadeTimerSolveWrongRunAndHighScore()
	{
		string[] start = { "wait 12", "click 1 0", "wait 4", "click 0 0", "wait 8" };
		string[] frames = Enumerable.Repeat("wait 0.034", 60).ToArray();	// one frame each
		// Presses Up rather than Confirm, so no run starts and the control screens show the plain
		// countdown to compare with.
		string[] control = Screens(Play(Scene.NewPrefs(), start, "button Up", frames));
		string prefs = Scene.NewPrefs();
		// After the solve, fifty two-second waits keep the clock going until the game ends and
		// shows its high-score pop-up.
		string output = Play(prefs, start, "button Confirm", frames, Solve(control[2]), "button Confirm", "wait 6", Enumerable.Repeat("wait 2", 50).ToArray());
		string[] game = Screens(output);
		// Screens 3 to 62 in each run are the sixty one-frame waits that follow the three waits of
		// start.
		int[] c = control.Skip(3).Take(60).Select(Timer).ToArray(), g = game.Skip(3).Take(60).Select(Timer).ToArray();
		Assert.True(c[0] > c[59]);	// counts down
		// After the wrong run ends (a quarter second of presses at FAST), it is behind by a second less that time.
		Assert.True(Enumerable.Range(30, 30).All(i => g[i] <= c[i]) && Enumerable.Range(30, 30).Any(i => g[i] == c[i] - 1));
		Assert.True(Timer(game[63]) >= g[59] + 10, game[63]);	// about 20 s added by the solve (less the drags)
		Assert.Contains("Pop-up: HighScore: 1 levels solved", output);
		Assert.Contains("MaxArcadeLevels0=1", Prefs(prefs));
	}

	[Fact]
	public void SpeedSideButtonsAndHelpButton()
	{
		// In a level Left/Right move the cursor; the speed changes by clicking the side buttons left of the grid.
		string[] s = Screens(Play(Scene.NewPrefs(), Level1, "click -2 5", "wait 0.5", "click -2 5", "wait 0.5",
			"click -2 3", "wait 0.5", "button Right", "wait 0.5", "click 10 0", "wait 1"));
		// From FAST, (-2,5) slows one step and (-2,3) speeds one step: MEDIUM, SLOW, MEDIUM. Right
		// only moves the cursor, and (10,0) is the level's special_help button.
		Assert.Contains("Speed: MEDIUM", s[3]);
		Assert.Contains("Speed: SLOW", s[4]);
		Assert.Contains("Speed: MEDIUM", s[5]);
		Assert.Contains("Speed: MEDIUM", s[6]);
		Assert.DoesNotContain("Help:", s[6]);
		Assert.Contains("Help: Hi there! I'm LEDie", s[7]);
	}

	[Fact]
	public void BackNoReturnsToTheLevel()
	{
		string[] s = Screens(Play(Scene.NewPrefs(), Level1, "drag 0 0 4 2", "button Back", "wait 4", "click 0 0", "wait 2",
			"drag 2 0 5 2", "drag 4 0 6 2", "button Confirm", "wait 9"));
		// click 0 0 answers No, so the level returns with the dragged 1 still at (4,2), and the
		// remaining drags finish 1+1.
		Assert.Contains("End game?", s[3]);
		Assert.Contains("InGame", s[4]);
		Assert.Contains("Target: 2 ", s[4]);
		Assert.Contains("Buttons: (2,0) +  (4,0) 1  (10,0) special_help  (4,2) 1", s[4]);
		Assert.Contains("Target: -4 ", s[5]);
	}

	[Fact]
	public void CongratulationsAfterTheLastLevel()
	{
		// Level 50: "(" "1" "+" pressed, one drag (the 1 again), "2" "1" "÷" "7" ")" pressed, two drags (+ and 7 again): (1+21÷7)+7 = 11.
		string output = Play(Prefs("LatestLevel=49", "LastLevel=49"), Casual, "click 1 0", "wait 9",
			"drag 2 0 4 2", "drag 1 0 7 2", "drag 3 0 8 2", "drag 9 0 6 2", "drag 10 0 0 0", "drag 7 0 1 0", "drag 5 0 2 0", "wait 0.1",
			"button Confirm", "wait 1", "drag 1 0 5 2", "wait 1.5", "drag 2 0 10 4", "drag 7 2 10 5", "wait 6", "button Confirm", "wait 4");
		string[] s = Screens(output);
		Assert.Contains("Target: 11 ", s[2]);
		Assert.Contains("CONGRATULATIONS!", s[6]);
		Assert.Contains("5)Quit", s[7]);
		Assert.Contains("Menu", s[7]);
	}

	[Fact]
	public void StatisticsPages()
	{
		// Five achievement events fill a second statistics page; Right and Left turn the pages,
		// and Back returns to the main menu.
		string[] s = Screens(Play(Prefs("Event_Achievement_0=1", "Event_Achievement_1=1", "Event_Achievement_2=1", "Event_Achievement_3=1", "Event_Achievement_4=1"),
			"wait 12", "click 2 0", "wait 2", "button Right", "wait 1", "button Left", "wait 1", "button Back", "wait 4"));
		Assert.Contains("Page 1 of 2", s[1]);
		Assert.Contains("Total Levels Solved: 0", s[1]);
		Assert.Contains("Page 2 of 2", s[2]);
		Assert.Contains("- Stubborn", s[2]);
		Assert.Contains("Page 1 of 2", s[3]);
		Assert.Contains("5)Quit", s[4]);
	}

	[Fact]
	public void SettingsToggleAndAreKept()
	{
		string prefs = Scene.NewPrefs();
		string first = Play(prefs, "wait 12", "click 3 0", "wait 4", "click 0 0", "wait 4", "click 1 0", "wait 4", "click 2 0",
			"wait 0.1", "wait 0.1", "wait 0.1", "wait 0.1", "wait 0.1", "wait 0.1", "wait 4", "click 3 0", "wait 4");
		// The clicks turn particles, cursor particles, music and hints off, and all four are saved
		// as 0.
		Assert.Contains("Target: Music Off", first);
		foreach (string key in new[] { "ParticleEffects", "CursorParticles", "Music", "Hints" })
			Assert.Contains(key + "=0", Prefs(prefs));
		// Rerun on the same prefs: hints stay off, so the welcome help does not show, and a click
		// turns particles back on.
		string again = Play(prefs, "wait 12", "click 3 0", "wait 4", "click 0 0", "wait 0.1", "wait 0.1", "wait 0.1", "wait 0.1", "wait 0.1", "wait 0.1");
		Assert.DoesNotContain("Help: Welcome", again);
		Assert.Contains("Target: Particles On", again);
	}

	[Fact]
	public void QuitEndsTheProgram()
	{
		string[] s = Screens(Play(Scene.NewPrefs(), "wait 12", "click 4 0", "wait 3", "wait 3"));
		Assert.Equal(2, s.Length);	// the wait before Quit and the end
		// The last screen is stamped just after 12 seconds: the program ended at Quit, and the
		// later waits printed nothing.
		Assert.StartsWith("12.", s[1]);
	}

	[Fact]
	public void LevelEditorRecordsPlaysAndCopiesALevel()
	{
		// The spawned buttons land on (2,2) 1, (9,3) +, (0,4) 1; the path is recorded over them.
		// The main menu's welcome help is still up: the first Confirm hides it.
		string output = Play(Scene.NewPrefs(), "wait 12", "key F2", "wait 1", "key Keypad1", "key KeypadPlus", "key Keypad1", "wait 1",
			"key End", "click 2 2", "click 9 3", "click 0 4", "key End", "wait 1", "key Return", "wait 1",
			"button Confirm", "button Confirm", "wait 3", "key Return", "key Home", "wait 1");
		string[] s = Screens(output);
		Assert.Contains("LevelEditor_PickingButtons", s[1]);
		Assert.Contains("Buttons: (2,2) 1  (9,3) +  (0,4) 1", s[2]);
		Assert.Contains("Path: 1 (2,2) PressEmpty, 2 (9,3) PressEmpty, 3 (0,4) PressEmpty", s[3]);
		Assert.Contains("InGame", s[4]);
		Assert.Contains("= 2", s[5]);
		// Home copies the level as level data: the target, one BR entry per button and one PR
		// entry per path point, in the order recorded.
		Assert.Contains("Clipboard: \"T;2|BR;-1;-1;1;0|BR;-1;-1;11;0|BR;-1;-1;1;0|PR;2;2;0;0;0|PR;9;3;0;0;0|PR;0;4;0;0;0|\"", s[6]);
	}

	[Fact]
	public void KongregateGetsStatsWhenTheGameEnds()
	{
		// The first line opens a Kongregate session; at the end of the game the stats go out
		// through ExternalCall, which the stub prints as a call with string arguments in quotes.
		string output = Play(Scene.NewPrefs(), "kongregate 1|name|token", Level1, Solve1, "wait 8", "button Back", "wait 4", "click 1 0", "wait 2");
		Assert.Contains("kongregate.stats.submit(\"Total Levels Solved\", 1)", output);
		Assert.Contains("kongregate.stats.submit(\"Casual Progress\", 1)", output);
	}
}
