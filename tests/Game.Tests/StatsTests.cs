/*
 * Checks that recorded arcade statistics show in the menu, and that board scores are written to
 * the page only after the kongregate command has loaded.
 */
using System;
using System.IO;
using Xunit;

public class StatsTests
{
	[Fact]
	public void ArcadeMenuShowsTheRecordedBestAndTotal()
	{
		Scene.ToMainMenu();
		DataManager.SetMaxArcadeLevels(2, 7);
		DataManager.SetTotalArcadeLevels(2, 31);
		string s = Scene.Run("click 1 0", "wait 2");
		// Takes the last Stats text shown after the click and the two-second wait.
		string stats = s.Substring(s.LastIndexOf("Stats:"));
		Assert.Contains("\nMedium: 7 / 31", stats);
		Assert.Contains("\nEasy: 0 / 0", stats);
		// 31 * 9 + 7 * 9 * 100 = 279 + 6300 = 6579.
		Assert.Contains("Overall score: " + (31 * 9 + 7 * 9 * 100), stats);
	}

	[Fact]
	public void BoardSubmissionReachesThePageOnlyAfterKongregateLoaded()
	{
		Scene.NewPrefs();
		Player.Build();
		TextWriter was = Console.Out;
		StringWriter page = new StringWriter();
		// Page calls are written to the console, so it is captured and restored afterwards.
		Console.SetOut(page);
		string before, after;
		try
		{
			SocialSystem.SubmitBoard(DataManager.Boards.ArcadeMedium, 7);
			before = page.ToString();
			Scene.Run("kongregate 1|name|token");
			SocialSystem.SubmitBoard(DataManager.Boards.ArcadeMedium, 7);
			after = page.ToString();
		}
		finally
		{
			Console.SetOut(was);
		}
		Assert.DoesNotContain("kongregate", before);
		Assert.Contains("kongregate.stats.submit(\"Arcade Medium HighScore\", 7)", after);
	}
}
