using System.IO;
using Xunit;

/// <summary>
/// Levels 21, 8, 19 and 2 played through the start as the player plays them.
/// </summary>
public class LevelPlayTestsA
{
	static void start(string level)
	{
		PlayerSave.current = null;
		Finger.start(level, Path.Combine(Path.GetTempPath(), "game-test-" + Path.GetRandomFileName()));
	}

	[Fact]
	public void level21LeverHeldAgainAndAgainBuildsTheBridge()
	{
		start("Level21");
		Finger.drag("door", 0f, -200f);
		Finger.tap("bridgeZoom");

		for (int i = 0; i < 5; i++) Finger.drag("handle", 150f, 0f);

		Assert.DoesNotContain("UseLever", LevelBase.openQuests);
		Assert.True(LevelBase21.islandZoom.usable);
		Assert.Empty(UnityEngine.Player.exceptions);
	}
}
