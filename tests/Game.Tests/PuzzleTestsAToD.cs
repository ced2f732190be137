using System;
using UnityEngine;
using Xunit;
using static PuzzleDriver;

/// <summary>
/// AdjacentCubesPuzzle, BalancePuzzle, ButtonAdjacencyPuzzle and DragMovePuzzle, built as a level would build
/// them and played through their own calls, with the frame work CameraControls does around them.
/// </summary>
public class PuzzleTestsAToD
{
	/// <summary>The finger moves by (dx, dy) pixels each frame for the given number of frames.</summary>
	static void drag(Action<InteractionEventType> process, float dx, float dy, int count)
	{
		for (int n = 0; n < count; n++)
		{
			CameraControls.differenceFrame = new Vector3(dx, dy, 0);
			CameraControls.difference += CameraControls.differenceFrame;
			process(InteractionEventType.Drag);
			frames(process);
		}
	}

	// AdjacentCubesPuzzle: one row of three cells one unit apart, cubes on the outer two, one count rotator;
	// the solution asks for a single group of two cubes.
	Element[,] grid, selects;
	Element[] cubes;

	AdjacentCubesPuzzle adjacentCubes()
	{
		grid = new Element[1, 3];
		selects = new Element[1, 3];
		for (int j = 0; j < 3; j++)
		{
			grid[0, j] = el("cell" + j, j, 0, 0);
			selects[0, j] = el("select" + j, j, 0, -0.5f);
		}
		cubes = new[] { el("cubeA", 0, 0, 0), el("cubeB", 2, 0, 0) };
		AdjacentCubesPuzzle puzzle = new AdjacentCubesPuzzle(grid, selects, cubes, new[] { el("rotator") }, new int[,] { { 1, 0, 1 } });
		puzzle.registerSolution(new[] { 2 });
		return puzzle;
	}

	[Fact]
	public void adjacentCubesPuzzleIsSolvedByMovingACubeNextToTheOther()
	{
		begin();
		AdjacentCubesPuzzle p = adjacentCubes();
		frames(p.process);
		Assert.False(p.solved);

		tap(selects[0, 2], p.process);
		tap(selects[0, 1], p.process);
		for (int i = 0; i < 100 && !p.solved; i++) frames(p.process);

		Assert.True(p.solved);
		near(grid[0, 1].gameObject.transform.position, cubes[1].gameObject.transform.position);
	}

	[Fact]
	public void adjacentCubesPuzzleRefusesAnOccupiedCellAndDropsTheCubeBackWhenItIsPickedAgain()
	{
		begin();
		AdjacentCubesPuzzle p = adjacentCubes();
		frames(p.process);

		tap(selects[0, 2], p.process);
		tap(selects[0, 0], p.process);
		frames(p.process, 30);
		near(new Vector3(2, 0, -2), cubes[1].gameObject.transform.position);

		tap(cubes[1], p.process);
		frames(p.process, 30);
		near(grid[0, 2].gameObject.transform.position, cubes[1].gameObject.transform.position);
		Assert.False(p.solved);
	}

	[Fact]
	public void adjacentCubesPuzzleSaveLoadRoundTripsAMoveInProgress()
	{
		begin();
		AdjacentCubesPuzzle p = adjacentCubes();
		frames(p.process);
		tap(selects[0, 2], p.process);
		tap(selects[0, 1], p.process);
		frames(p.process, 5);

		AdjacentCubesPuzzle fresh = new AdjacentCubesPuzzle(new Element[1, 3], new Element[1, 3], new[] { cubes[1], cubes[0] }, new Element[1], new int[1, 3]);
		fresh.registerSolution(new int[1]);
		roundTrip(bytes(p.save), fresh.save, fresh.load);
	}

	// BalancePuzzle: handles left, right, up, down; the track runs from the start crossing to a corner crossing
	// and on to the goal, with a dead end below the start.
	Element[] handles;
	Element board, slider, goal;

	BalancePuzzle balance()
	{
		board = el("board");
		board.soundCustom = new Sound(null);
		handles = new[] { el("handleLeft"), el("handleRight"), el("handleUp"), el("handleDown") };
		slider = el("slider");
		goal = el("goal", -0.2f, 0, -0.1f);
		Element corner = el("corner", -0.2f, 0, 0);
		Crossing[] crossings = { new Crossing(el("start")).addLeft(corner).addDown(el("pit", 0, 0, -0.1f)), new Crossing(corner).addDown(goal) };
		return new BalancePuzzle(board, handles, slider, crossings, 0, goal);
	}

	[Fact]
	public void balancePuzzleIsSolvedByTiltingTheSliderAlongTheTrackToTheGoal()
	{
		begin();
		BalancePuzzle p = balance();
		frames(p.process);
		Assert.False(p.isSolved());

		handles[1].focused = true;
		frames(p.process, 60);
		handles[1].focused = false;
		handles[3].focused = true;
		for (int i = 0; i < 60 && !p.isSolved(); i++) frames(p.process);

		Assert.True(p.isSolved());
	}

	[Fact]
	public void balancePuzzleKeepsTheSliderOnItsTrackAndStillWhenSwitchedOff()
	{
		begin();
		BalancePuzzle p = balance();
		handles[1].focused = true;
		frames(p.process, 15);

		// Between crossings the down tilt is ignored, though the start crossing has a track downwards.
		handles[3].focused = true;
		frames(p.process, 5);
		Vector3 at = slider.gameObject.transform.localPosition;
		Assert.True(at.x < -0.05f && at.x > -0.19f, "slider at " + at);
		Assert.Equal(0, at.z, 5);

		p.togglePuzzle(false);
		frames(p.process, 5);
		near(at, slider.gameObject.transform.localPosition);
	}

	[Fact]
	public void balancePuzzleSaveLoadRoundTripsATiltOnTheSecondTrack()
	{
		begin();
		BalancePuzzle p = balance();
		handles[1].focused = true;
		frames(p.process, 60);
		handles[1].focused = false;
		handles[3].focused = true;
		frames(p.process, 8);

		BalancePuzzle fresh = new BalancePuzzle(board, new Element[4], null, new[] { new Crossing(null), new Crossing(null) }, 0, null);
		roundTrip(bytes(p.save), fresh.save, fresh.load);
	}

	// ButtonAdjacencyPuzzle: three buttons in a row; a press flips the button and its neighbours.
	Element[] buttons;
	Element resetButton;

	ButtonAdjacencyPuzzle buttonAdjacency()
	{
		buttons = new[] { el("button0"), el("button1"), el("button2") };
		resetButton = el("reset");
		ButtonAdjacencyPuzzle puzzle = new ButtonAdjacencyPuzzle(buttons, resetButton);
		puzzle.registerSolution(new[] { new[] { 1 }, new[] { 0, 2 }, new[] { 1 } });
		return puzzle;
	}

	[Fact]
	public void buttonAdjacencyPuzzleIsSolvedAfterAResetAndThePressThatLightsAll()
	{
		begin();
		ButtonAdjacencyPuzzle p = buttonAdjacency();
		frames(p.process);
		Assert.False(p.solved);

		// button0 lights 0 and 1; without the reset, button1 would leave only button2 lit.
		tap(buttons[0], p.process);
		frames(p.process, 30);
		tap(resetButton, p.process);
		frames(p.process, 30);
		tap(buttons[1], p.process);
		frames(p.process);
		Assert.False(p.solved); // all lit, but not counted while the buttons still animate

		frames(p.process, 30);
		Assert.True(p.solved);
		tap(buttons[1], p.process);
		frames(p.process, 30);
		Assert.True(p.solved);
	}

	[Fact]
	public void buttonAdjacencyPuzzleSaveLoadRoundTripsTheSelections()
	{
		begin();
		ButtonAdjacencyPuzzle p = buttonAdjacency();
		tap(buttons[0], p.process);
		tap(buttons[1], p.process);
		frames(p.process, 30);

		ButtonAdjacencyPuzzle fresh = new ButtonAdjacencyPuzzle(new[] { buttons[2], buttons[1], buttons[0] }, null);
		fresh.registerSolution(new[] { new int[1], new int[2], new int[1] });
		roundTrip(bytes(p.save), fresh.save, fresh.load);
	}

	// DragMovePuzzle: cells [x][y] sit at local y = -0.1 y, z = -0.1 x; the slider starts at [0][1] and the
	// door opens when it rests on [1][0], below a corner.
	Element door;
	Element[][] cells;

	DragMovePuzzle dragMove(DragMovePuzzle.GridMark[][] layout, int sliderY, params DragMovePuzzle.DragActivation[] activations)
	{
		cells = new Element[layout.Length][];
		for (int x = 0; x < layout.Length; x++)
		{
			cells[x] = new Element[layout[x].Length];
			for (int y = 0; y < layout[x].Length; y++) cells[x][y] = el("cell" + x + y, 0, -0.1f * y, -0.1f * x);
		}
		slider = el("slider", 0, -0.1f * sliderY, 0);
		slider.soundCustom = new Sound(null);
		return new DragMovePuzzle(layout, cells, activations, slider, 0, sliderY, 1f);
	}

	const DragMovePuzzle.GridMark E = DragMovePuzzle.GridMark.Empty;

	DragMovePuzzle cornerDragMove()
	{
		door = el("door");
		return dragMove(new[] { new[] { E, E }, new[] { E, DragMovePuzzle.GridMark.Wall } }, 1, new DragMovePuzzle.DragActivation(1, 0, new[] { door }));
	}

	void release(DragMovePuzzle p)
	{
		CameraControls.differenceFrame = Vector3.zero;
		p.process(InteractionEventType.DragEnd);
		slider.focused = false;
	}

	[Fact]
	public void dragMovePuzzleIsSolvedByDraggingTheSliderRoundTheCornerOntoTheActivation()
	{
		begin();
		DragMovePuzzle p = cornerDragMove();
		frames(p.process);
		Assert.False(p.isSolved());

		slider.focused = true;
		drag(p.process, 0.1f, 0, 15);
		drag(p.process, 0, 0.1f, 25);
		release(p);
		for (int i = 0; i < 60 && !p.isSolved(); i++) frames(p.process);

		Assert.True(p.isSolved());
		near(cells[1][0].gameObject.transform.localPosition, slider.gameObject.transform.localPosition);
	}

	[Fact]
	public void dragMovePuzzleRefusesABlockedCellUntilAnActivationClearsIt()
	{
		begin();
		DragMovePuzzle.GridMark blocked = E | DragMovePuzzle.GridMark.Blocker;
		DragMovePuzzle p = dragMove(new[] { new[] { E, E, blocked } }, 1, new DragMovePuzzle.DragActivation(0, 0, new Element[0], new[] { 0 }, new[] { 2 }));

		slider.focused = true;
		drag(p.process, -0.1f, 0, 10);
		near(cells[0][1].gameObject.transform.localPosition, slider.gameObject.transform.localPosition);

		drag(p.process, 0.1f, 0, 15);
		drag(p.process, -0.1f, 0, 30);
		near(cells[0][2].gameObject.transform.localPosition, slider.gameObject.transform.localPosition);
	}

	[Fact]
	public void dragMovePuzzleSaveLoadRoundTripsADragBetweenRows()
	{
		begin();
		DragMovePuzzle p = cornerDragMove();
		slider.focused = true;
		drag(p.process, 0.1f, 0, 15);
		drag(p.process, 0, 0.1f, 8);

		DragMovePuzzle fresh = new DragMovePuzzle(new[] { new DragMovePuzzle.GridMark[2], new DragMovePuzzle.GridMark[2] }, new[] { new Element[2], new Element[2] },
			new[] { new DragMovePuzzle.DragActivation(0, 0, new Element[1]) }, null, 0, 0, 0f);
		roundTrip(bytes(p.save), fresh.save, fresh.load);
	}
}
