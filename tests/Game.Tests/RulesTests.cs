/*
 * Tests the game's rules through its static parts: expression parsing, level encoding and
 * generation, saved progress, endless statistics and achievement counters. All state is static and
 * shared, so each test first gets fresh preferences, through Scene.NewPrefs or Scene.ToMainMenu,
 * and the tests run one at a time. DataManager expects GameStarted before PathRun, LevelDone or
 * LevelWrong, and GameDone to close an endless game.
 */
using System;
using System.Linq;
using System.Reflection;
using Xunit;
using A = DataManager.Achievements;

public class RulesTests
{
	[Theory]
	[InlineData("1+2*3", "7")]
	[InlineData("8-2-3", "3")]
	[InlineData("8/2/2", "2")]
	[InlineData("2*(1-4)", "-6")]
	public void ParserEvaluates(string expression, string value)
	{
		// Evaluate returns the value as a string; the cases check precedence and left
		// associativity, e.g. 8-2-3 is (8-2)-3 = 3, not 8-(2-3) = 9.
		Assert.Equal(value, Parser.Evaluate(expression));
	}

	[Fact]
	public void ParserThrowsOnSyntaxError()
	{
		// ThrowsAny passes for any exception type, derived ones included.
		Assert.ThrowsAny<Exception>(() => Parser.Evaluate("3+*2"));
	}

	[Fact]
	public void LevelDataDecodesAndEncodes()
	{
		LevelData level = new LevelData(Levels.levels[0]);
		Assert.Equal("2", level.target);
		Assert.Equal(new[] { Calculator.Function.num1, Calculator.Function.add_op, Calculator.Function.num1 }, level.buttons.ConvertAll(b => b.function));
		// Every button of the first level is placed at random and belongs to no path.
		Assert.All(level.buttons, b => Assert.True(b.randomPos && b.pathID == -1));
		Assert.Equal(new[] { "4,2", "5,2", "6,2" }, level.points[0].ConvertAll(p => p.x + "," + p.y));
		Assert.All(level.points[0], p => Assert.Equal(PathPoint.PathPointTypes.PressEmpty, p.type));
		// The first path already holds all three points, so any other path lists must be empty.
		Assert.Equal(3, level.points.ConvertAll(p => p.Count).Sum());
		// Re-encoding must reproduce the stored string character for character.
		Assert.Equal(Levels.levels[0], level.EncodeLevelData());
	}

	// The first buttons, one a real point in path order, spell the expression whose value is the target.
	[Theory]
	[InlineData(0, 0)]
	[InlineData(1, 0)]
	[InlineData(2, 1)]
	[InlineData(3, 2)]
	[InlineData(4, 2)]
	public void GeneratedTargetIsValueOfButtonsInPathOrder(int difficulty, int maxFakePoints)
	{
		// Collects, over 50 generated levels, whether any expression contained a parenthesis.
		bool parentheses = false;
		for (int i = 0; i < 50; i++)
		{
			LevelData level = LevelGenerator.GenerateLevel(difficulty);
			// Takes the display text left by generation as the expression, one character per
			// button; points beyond that count are fake.
			int count = Calculator.displayText.Length, points = level.points[0].Count;
			// E.g. difficulty 2 allows at most one fake point, difficulties 0 and 1 none.
			Assert.InRange(points - count, 0, maxFakePoints);
			// Clears the display so the replay starts from an empty expression.
			Calculator.Reset();
			for (int b = 0; b < count; b++)
				Calculator.InputData(level.buttons[b].function);
			parentheses |= Calculator.displayText.Contains("(");
			Assert.Equal(level.target, Calculator.Finish());
			Assert.True(double.TryParse(level.target, out _), level.target);
		}
		// At difficulty 2 and above at least one of the 50 levels must use parentheses; below it
		// none may.
		Assert.Equal(difficulty >= 2, parentheses);
	}

	[Fact]
	public void LatestLevelNeverLowers()
	{
		Scene.NewPrefs();
		DataManager.LatestLevel = 7;
		// A lower value is ignored, so the stored level stays 7.
		DataManager.LatestLevel = 3;
		Assert.Equal(7, DataManager.LatestLevel);
		DataManager.LatestLevel = 9;
		Assert.Equal(9, DataManager.LatestLevel);
	}

	/// <summary>
	/// Plays one endless game: the given number of path runs, then that many levels each solved
	/// with buttonsEach buttons, then GameDone to record it.
	/// </summary>
	static void Endless(int difficulty, int tries, int levels, int buttonsEach)
	{
		DataManager.GameStarted(difficulty);
		for (int i = 0; i < tries; i++)
			DataManager.PathRun();
		for (int i = 0; i < levels; i++)
			DataManager.LevelDone(false, buttonsEach);
		DataManager.GameDone();
	}

	[Fact]
	public void EndlessScoreAddsUpAndKeepsTheBestGame()
	{
		Scene.ToMainMenu();
		Controller.gameType = Controller.GameType.CasualEndless;
		Endless(3, 20, 10, 4); // 10 * 0.5^2 * 50 * 2^3 * 40/10 = 4000
		Assert.Equal(4000, DataManager.GetTotalEndlessScore(3));
		// Tries are added up over games, like the score.
		Assert.Equal(20, DataManager.GetTotalEndlessTries(3));
		Assert.Equal(new[] { 4000, 10, 20 }, new[] { DataManager.GetMaxEndlessScore(3), DataManager.GetMaxEndlessLevels(3), DataManager.GetMaxEndlessTries(3) });
		Endless(3, 5, 5, 2); // 5 * 1 * 50 * 8 * 10/10 = 2000: lower, the best stays
		Assert.Equal(6000, DataManager.GetTotalEndlessScore(3));
		Assert.Equal(new[] { 4000, 10, 20 }, new[] { DataManager.GetMaxEndlessScore(3), DataManager.GetMaxEndlessLevels(3), DataManager.GetMaxEndlessTries(3) });
		Endless(3, 5, 5, 4); // 4000 again: a tie replaces the best game
		Assert.Equal(new[] { 4000, 5, 5 }, new[] { DataManager.GetMaxEndlessScore(3), DataManager.GetMaxEndlessLevels(3), DataManager.GetMaxEndlessTries(3) });
		// Difficulty 2 was never played, so stats are kept per difficulty.
		Assert.Equal(0, DataManager.GetTotalEndlessScore(2) + DataManager.GetMaxEndlessScore(2));
	}

	/// <summary>
	/// Reads count achievements in a row by adding to the enum value, so it depends on their order,
	/// e.g. five from Endless_Rookie, one per difficulty.
	/// </summary>
	static bool[] Has(A first, int count)
	{
		bool[] has = new bool[count];
		for (int i = 0; i < count; i++)
			has[i] = DataManager.HasAchievement(first + i);
		return has;
	}

	/// <summary>
	/// The expected pattern: only index set, or all false for -1.
	/// </summary>
	static bool[] Only(int index, int count)
	{
		bool[] has = new bool[count];
		if (index >= 0)
			has[index] = true;
		return has;
	}

	[Theory]
	[InlineData(0)]
	[InlineData(3)]
	public void TwentyFiveEndlessSolvesGiveTheDifficultysAchievement(int difficulty)
	{
		Scene.ToMainMenu();
		Controller.gameType = Controller.GameType.CasualEndless;
		DataManager.GameStarted(difficulty);
		for (int i = 0; i < 24; i++)
			DataManager.LevelDone(false, 3);
		Assert.Equal(Only(-1, 5), Has(A.Endless_Rookie, 5));
		DataManager.LevelDone(false, 3);
		Assert.Equal(Only(difficulty, 5), Has(A.Endless_Rookie, 5));
	}

	[Theory]
	[InlineData(0, 30, true)]
	[InlineData(4, 31, true)]
	[InlineData(2, 29, false)]
	public void ArcadeHighscoreOfThirtyGivesTheDifficultysAchievement(int difficulty, int levels, bool awarded)
	{
		Scene.ToMainMenu();
		// Reflection reaches the private static Controller instance and its private generation
		// difficulty, then sets finishedLevels as a static property.
		Controller controller = (Controller)typeof(Controller).GetField("thisobj", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		typeof(Controller).GetField("maxGenDifficulty", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(controller, difficulty);
		typeof(Controller).GetProperty("finishedLevels").SetValue(null, levels);
		// TimeUp is started by name, and four seconds of game time let it run before the check.
		controller.StartCoroutine("TimeUp");
		Scene.Run("wait 4");
		// 30 and 31 finished levels award the difficulty's achievement, 29 none.
		Assert.Equal(Only(awarded ? difficulty : -1, 5), Has(A.Arcade_PieceOfAddition, 5));
	}

	static void Solve(int level, bool emptyPoint)
	{
		// Sets the static currentLevel so LevelDone counts that level, always with 3 buttons.
		typeof(Controller).GetProperty("currentLevel").SetValue(null, level);
		DataManager.LevelDone(emptyPoint, 3);
	}

	[Fact]
	public void FifteenLevelsWithAllButtonsMakeASheep()
	{
		Scene.ToMainMenu();
		Controller.gameType = Controller.GameType.CasualRegular;
		// 28 solves cover only the 14 distinct levels 0 to 13.
		for (int i = 0; i < 28; i++)
			Solve(i % 14, false);
		Assert.False(DataManager.HasAchievement(A.Special_Sheep));
		Solve(14, false);
		// One solve with an empty point neither makes a Cheater nor takes the Sheep away.
		Solve(3, true);
		Assert.Equal(new[] { false, false, true }, new[] { A.Special_Cheater, A.Special_RehabilitatedCheater, A.Special_Sheep }.Select(DataManager.HasAchievement));
	}

	[Fact]
	public void CheaterIsRehabilitatedByFifteenLevelsWithAllButtons()
	{
		Scene.ToMainMenu();
		Controller.gameType = Controller.GameType.CasualRegular;
		// A single empty-point solve is not yet enough for Cheater; the second one is.
		Solve(15, true);
		Assert.False(DataManager.HasAchievement(A.Special_Cheater));
		Solve(14, true);
		Assert.True(DataManager.HasAchievement(A.Special_Cheater));
		// Fourteen distinct clean levels are one short.
		for (int i = 0; i < 14; i++)
			Solve(i, false);
		Assert.False(DataManager.HasAchievement(A.Special_RehabilitatedCheater));
		Solve(14, false);
		// The fifteenth rehabilitates, and a former cheater gets no Sheep.
		Assert.Equal(new[] { true, true, false }, new[] { A.Special_Cheater, A.Special_RehabilitatedCheater, A.Special_Sheep }.Select(DataManager.HasAchievement));
	}

	// Insanity counts repeats of the previous result: the tenth identical result is the ninth repeat.
	[Theory]
	[InlineData("= 42", true)]
	[InlineData("= Syntax Error!", false)]
	public void NineRepeatsOfADigitResultGiveInsanity(string result, bool awarded)
	{
		Scene.ToMainMenu();
		DataManager.GameStarted(0);
		// A different first result, so the first "= 42" is new and the loop gives eight repeats.
		DataManager.LevelWrong("= 1");
		for (int i = 0; i < 9; i++)
			DataManager.LevelWrong(result);
		Assert.False(DataManager.HasAchievement(A.Special_Insanity));
		DataManager.LevelWrong(result);
		Assert.Equal(awarded, DataManager.HasAchievement(A.Special_Insanity));
	}

	[Fact]
	public void SevenNoInputsGiveZENmath()
	{
		Scene.ToMainMenu();
		DataManager.GameStarted(0);
		for (int i = 0; i < 6; i++)
			DataManager.LevelWrong("= No Input");
		Assert.False(DataManager.HasAchievement(A.Special_ZENmath));
		DataManager.LevelWrong("= No Input");
		Assert.True(DataManager.HasAchievement(A.Special_ZENmath));
	}

	[Fact]
	public void SevenDistinctWrongResultsGivePentium()
	{
		Scene.ToMainMenu();
		Scene.Run("wait 100"); // results of other tests, older than 60 s, drop out
		DataManager.GameStarted(0);
		// 9006 comes twice, so only six distinct results so far; 9007 makes seven.
		foreach (string result in new[] { "= 9001", "= 9002", "= 9003", "= 9004", "= 9005", "= 9006", "= 9006" })
			DataManager.LevelWrong(result);
		Assert.False(DataManager.HasAchievement(A.Special_Pentium));
		DataManager.LevelWrong("= 9007");
		Assert.True(DataManager.HasAchievement(A.Special_Pentium));
	}

	// Nine failures within one level: a solved level starts the count again.
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void NineMissingButtonsOrColorMismatchesInALevel(bool color)
	{
		Scene.ToMainMenu();
		// Both failure kinds share the same counting, picked here as a method group.
		Action fail = color ? DataManager.ColorMismatch : DataManager.MissingButton;
		A achievement = color ? A.Special_Colorblind : A.Special_Stubborn;
		DataManager.GameStarted(0);
		Controller.gameType = Controller.GameType.Arcade;
		for (int i = 0; i < 8; i++)
			fail();
		// Eight failures, a solve, then eight more: sixteen in all but no award, so the solve
		// reset the count and the ninth in this level gives it.
		DataManager.LevelDone(false, 3);
		for (int i = 0; i < 8; i++)
			fail();
		Assert.False(DataManager.HasAchievement(achievement));
		fail();
		Assert.True(DataManager.HasAchievement(achievement));
	}
}
