using System.IO;
using Xunit;

/// <summary>
/// Levels 27 and 24 played through the start as the player plays them.
/// </summary>
public class LevelPlayTestsC
{
	static void start(string level)
	{
		PlayerSave.current = null;
		Finger.start(level, Path.Combine(Path.GetTempPath(), "game-test-" + Path.GetRandomFileName()));
	}

	[Fact]
	public void level27TowerTwoHandlesRestApartOnTheirStartSpots()
	{
		start("Level27");

		Element[] ring = LevelBase27.puzzleRightMovableAList;
		for (int i = 1; i < ring.Length; i++) Assert.True(ring[i - 1].current < ring[i].current);
		Assert.Equal(LevelBase27.puzzleRightMovableB1.commited, LevelBase27.puzzleRightMovableB1.current);
		Assert.Empty(UnityEngine.Player.exceptions);
	}

	[Fact]
	public void level27TowerTwoHandleTurnsAlongItsRing()
	{
		start("Level27");
		Finger.tap("tower2PuzzleZoom");
		float before = LevelBase27.puzzleRightMovableA3.commited;

		Finger.drag("puzzleRightMovableA3", 0f, 38f, 22f, 0f);

		Assert.Equal(before + 2f / 12f, LevelBase27.puzzleRightMovableA3.commited, 3);
		Assert.Empty(UnityEngine.Player.exceptions);
	}

	[Fact]
	public void level24FirstRotatorsTurnedHomeSolveTheirPuzzle()
	{
		start("Level24");
		Finger.tap("firstPuzzleZoom");

		Finger.tap("puzzle1Button6");
		Finger.tap("puzzle1Button5");
		Finger.tap("puzzle1Button5");

		Assert.DoesNotContain("RotatorPuzzle1", LevelBase.openQuests);
		Assert.True(LevelBase24.laserSnake2.visible);
		Assert.Empty(UnityEngine.Player.exceptions);
	}
}
