using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	// The start program boots the game; SteamManager's check stays in force: the game was not started by Steam,
	// so a release player quits at the end of its first frame.
	[Fact]
	public void StartBootsAndSteamCheckQuits()
	{
		Boot();
		Assert.NotNull(Game_Manager.currentManager);
		Assert.Equal(1, EngineLoop.Run(100));
		Assert.False(SteamManager.Initialized);
	}
}
