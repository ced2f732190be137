using System.IO;
using Xunit;

/// <summary>
/// Levels 32, 46, 59 and 53 played through the start as the player plays them.
/// </summary>
public class LevelPlayTestsD
{
	static void start(string level)
	{
		PlayerSave.current = null;
		Finger.start(level, Path.Combine(Path.GetTempPath(), "game-test-" + Path.GetRandomFileName()));
	}

	[Fact]
	public void level32PushedBricksSlideAndOpenTheLeftHallDoor()
	{
		start("Level32");
		Finger.tap("templeHallwayDoorLeftZoom");

		foreach (string brick in new[] { "left_A6", "left_A4", "left_A3", "left_A2" })
		{
			Finger.tap(brick);
			Finger.run(3f);
		}

		Assert.DoesNotContain("BrickPuzzle1", LevelBase.openQuests);
		Assert.True(LevelBase32.enterLeftZoom.usable);
		Assert.Empty(UnityEngine.Player.exceptions);
	}

	[Fact]
	public void level32RotatorKeepsTurningAfterTheDrag()
	{
		start("Level32");
		Finger.tap("frontDoorZoom");
		Finger.drag("frontDoor_rot1", 0f, -30f);
		float turned = LevelBase32.frontDoor_rot1.current;

		Finger.run(0.5f);

		Assert.NotEqual(turned, LevelBase32.frontDoor_rot1.current);
	}

	[Fact]
	public void level32PlacingThePortalKeyClosesTheLastQuest()
	{
		start("Level32");
		CameraControls.takeItem(2);
		int open = LevelBase.openQuests.Count;

		Finger.tap("Slot0");
		Finger.tap("portalKeyHit");

		Assert.True(LevelBase32.prednji.visible);
		Assert.Equal(open - 1, LevelBase.openQuests.Count);
	}
}
