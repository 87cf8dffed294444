using Xunit;

public class SmokeTests
{
	[Fact]
	public void MainMenuShows()
	{
		Scene.ToMainMenu();
		Assert.Contains("Statistics", Scene.Run("wait 1"));
		Assert.Contains("5)Quit", Scene.Play(Scene.NewPrefs(), "wait 20"));
	}
}
