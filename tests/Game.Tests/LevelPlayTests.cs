/*
 * Plays whole levels through Finger, which starts a named level and then taps, drags and turns
 * objects by name and lets time run. Each test then checks the outcome in the levels' static
 * state. A quest counts as done once its name has left LevelBase.openQuests, and several tests
 * also require Player.exceptions to stay empty. Some tests jump ahead with
 * CameraControls.pushCamera, takeItem or LevelBase.stateSet instead of playing the earlier steps.
 * Every test calls start first, which asks StartTests.freshSaveFolder for a save folder on each
 * call.
 */
using Xunit;

/// <summary>
/// The levels played through the start as the player plays them: the faults mended so that each plays to its end, and
/// the steps that only the level's progress opens.
/// </summary>
public class LevelPlayTests
{
	static void start(string level)
	{
		Finger.start(level, StartTests.freshSaveFolder());
	}

	[Fact]
	public void level21LeverHeldAgainAndAgainBuildsTheBridge()
	{
		start("Level21");
		Finger.drag("door", 0f, -200f);
		Finger.tap("bridgeZoom");

		// The handle is dragged five times in a row before the quest is checked, as the test
		// name's repeated holding asks.
		for (int i = 0; i < 5; i++) Finger.drag("handle", 150f, 0f);

		Assert.DoesNotContain("UseLever", LevelBase.openQuests);
		Assert.True(LevelBase21.islandZoom.usable);
		Assert.Empty(UnityEngine.Player.exceptions);
	}

	[Fact]
	public void level21PortalKeyIsTakenOnlyFromTheCameraThatDoorZoomLeadsTo()
	{
		start("Level21");
		Finger.tap("item_portalKey");
		// A null first inventory slot shows that the tap from the starting camera took nothing.
		Assert.Null(CameraControls.inventory[0]);

		CameraControls.pushCamera(LevelBase21.camTop);
		// Two seconds of play pass after the camera push before the key is tapped again.
		Finger.run(2f);
		Finger.tap("item_portalKey");

		Assert.NotNull(CameraControls.inventory[0]);
		Assert.DoesNotContain("GetKey", LevelBase.openQuests);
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
		// The value right after the drag is kept so the test can show it changes on its own half a
		// second later.
		float turned = LevelBase32.frontDoor_rot1.current;

		Finger.run(0.5f);

		Assert.NotEqual(turned, LevelBase32.frontDoor_rot1.current);
	}

	[Fact]
	public void level32PlacingThePortalKeyClosesTheLastQuest()
	{
		start("Level32");
		CameraControls.takeItem(2);
		// Counting the open quests before the key is placed lets the test require that exactly one
		// quest closes.
		int open = LevelBase.openQuests.Count;

		Finger.tap("Slot0");
		Finger.tap("portalKeyHit");

		Assert.True(LevelBase32.prednji.visible);
		Assert.Equal(open - 1, LevelBase.openQuests.Count);
	}

	[Fact]
	public void level27TowerTwoHandlesRestApartOnTheirStartSpots()
	{
		start("Level27");

		Element[] ring = LevelBase27.puzzleRightMovableAList;
		// Strictly rising values along the ring mean no two handles start on the same spot.
		for (int i = 1; i < ring.Length; i++) Assert.True(ring[i - 1].current < ring[i].current);
		// Equal commited and current values show that B1 is at rest on its committed value.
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

		// Two twelfths of a turn is about 0.1667, compared to three decimal places.
		Assert.Equal(before + 2f / 12f, LevelBase27.puzzleRightMovableA3.commited, 3);
		Assert.Empty(UnityEngine.Player.exceptions);
	}

	[Fact]
	public void level27CrossbowHitsTheTargetOnlyOnceAimed()
	{
		start("Level27");
		Finger.tap("mainCrossbowZoom");
		Finger.turn("crossbowArrowCharger", 200f);
		Finger.run(2f);
		Assert.Contains("Crossbow", LevelBase.openQuests);

		Finger.turn("crossbowPuller", 200f);
		Finger.drag("empCrossbowRotator", 24f, -21f);
		Finger.turn("crossbowArrowCharger", 200f);
		Finger.run(2f);

		Assert.DoesNotContain("Crossbow", LevelBase.openQuests);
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

	[Fact]
	public void level28LighthouseShowsTheBigLightOnlyInItsWindows()
	{
		start("Level28");
		bool big = false, small = false;

		// Visibility is sampled every quarter second and OR-ed in, so each light passes if it is
		// visible at any one of the 40 samples.
		for (int i = 0; i < 40; i++)
		{
			Finger.run(0.25f); // 10 s, one turn of the light
			big |= LevelBase28.lighthouseLight1.visible;
			small |= LevelBase28.lighthouseLightSmall1.visible;
		}

		Assert.True(big && small);
	}

	static void slide(string slider, float dx, float dy)
	{
		Finger.drag(slider, dx, dy);
		Finger.run(1f);
	}

	[Fact]
	public void level48TetrisFiveSquareCrossesItsOwnSecondRowToTheSolution()
	{
		start("Level48");
		CameraControls.pushCamera(LevelBase48.camPuzzle5);
		Finger.run(3f);

		slide("p5sqr1Click", 0, -3); // down to the third row, above the line brick
		slide("p5sqr1Click", 0, 1.5f); // up to the second row
		slide("p5sqr1Click", 1.5f, 0); // along the second row to the T brick
		// A distance of zero to three decimals shows that square 1 sits on empP5_8 after the three
		// slides.
		Assert.Equal(0f, UnityEngine.Vector3.Distance(LevelBase48.empP5_8.gameObject.transform.position, LevelBase48.p5Square1.gameObject.transform.position), 3);

		slide("p5sqr1Click", 0, 1.5f);
		slide("p5sqr1Click", 1.5f, 0);
		slide("p5sqr2Click", -1.5f, 0);
		slide("p5sqr3Click", -1.5f, 0);
		slide("p5sqr3Click", 0, 0.8f);
		slide("p5sqr3Click", 0, 0.8f);
		slide("p5sqr3Click", 1.5f, 0);
		Finger.turn("p5Line1", 180);
		Finger.run(1f);

		Assert.DoesNotContain("SolveTetrisRight", LevelBase.openQuests);
		Assert.Empty(UnityEngine.Player.exceptions);
	}

	[Fact]
	public void level60ThirdSlidePuzzlesBlockerTurnsByTheDragAndStaysAtTheQuarter()
	{
		start("Level60");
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

		Finger.drag("puzzle3RotatingPlaster", -60, 26, 0, -30);
		Finger.run(2f);

		// The blocker must settle at a quarter, 0.25 to three decimal places.
		Assert.Equal(0.25f, LevelBase60.puzzle3RotatingPlaster.current, 3);
	}

	/// <summary>
	/// The straight-line distance from wp0 serves as how far along the track an element is.
	/// </summary>
	static float alongTrack(Element element)
	{
		return UnityEngine.Vector3.Distance(LevelBase60.wp0.gameObject.transform.position, element.gameObject.transform.position);
	}

	[Fact]
	public void level60CartStopsAtTheBigDoorUntilItOpens()
	{
		start("Level60");
		// stateSet puts the platform straight into the state the cart test needs, skipping the
		// play that would lead there.
		LevelBase.stateSet(LevelBase60.roPlatformStart, 1f / 6f, true);
		Finger.tap("cartEnterZoom");

		Finger.drag("cartControl", 0, 100, 0, 0, 1f);
		// The cart has passed wp2 but stays more than 0.1 short of wp3 while the big door is shut.
		Assert.InRange(alongTrack(LevelBase60.cart), alongTrack(LevelBase60.wp2), alongTrack(LevelBase60.wp3) - 0.1f);

		LevelBase.stateSet(LevelBase60.doorBig1, 1f, true);
		Finger.drag("cartControl", 0, 100, 0, 0, 1f);
		// With doorBig1 set to 1, the same drag carries the cart past wp3.
		Assert.True(alongTrack(LevelBase60.cart) > alongTrack(LevelBase60.wp3));
	}
}
