using System.IO;
using Xunit;

/// <summary>
/// Level60 as the player meets it, through the start's scene, frames and finger.
/// </summary>
public class Level60Tests
{
	[Fact]
	public void theThirdSlidePuzzlesBlockerTurnsByTheDragAndStaysAtTheQuarter()
	{
		PlayerSave.current = null;
		Finger.start("Level60", Path.Combine(Path.GetTempPath(), "game-test-" + Path.GetRandomFileName()));
		Finger.tap("puzzle1Zoom");
		Finger.drag("puzzle1Mover1", 0, 200);
		Finger.drag("puzzle1Mover2", 0, -200);
		Finger.drag("puzzle1Mover3", 0, 200);
		Finger.drag("puzzle1GoalMover", 250, 0);
		Finger.run(3f);
		Finger.drag("puzzle2GoalMover", 0, 200);
		Finger.drag("puzzle2Mover4", 100, 0);
		Finger.drag("puzzle2Mover3", 0, -300);
		Finger.drag("puzzle2Mover2", 0, -300);
		Finger.drag("puzzle2Mover1", -200, 0);
		Finger.drag("puzzle2GoalMover", 0, 400);
		Finger.run(2f);
		Assert.DoesNotContain("SolveSlide2", LevelBase.openQuests);

		Finger.drag("puzzle3RotatingPlaster", 0, 60, -30, -19);
		Finger.run(2f);

		Assert.Equal(0.25f, LevelBase60.puzzle3RotatingPlaster.current, 3);
	}
}
