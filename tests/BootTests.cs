using Xunit;

[Collection("Game")]
public class BootTests
{
	readonly GameFixture game;

	public BootTests(GameFixture game)
	{
		this.game = game;
	}

	[Fact]
	public void BootReachesMenu()
	{
		Assert.Equal(SceneType.Menu, App.currentScene);
		Assert.NotNull(game.Find("Menu"));
	}
}
