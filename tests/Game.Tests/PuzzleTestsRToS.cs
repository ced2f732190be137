using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static PuzzleDriver;

/// <summary>
/// RotatingSwapPuzzle, RotatorMazePuzzle, RotatorPuzzle, SequencePuzzle and SwapRotatorPuzzle, driven the way
/// CameraControls drives them: focus, Up then DragEnd on a tap, and frames of Update with LevelTime advanced.
/// </summary>
public class PuzzleTestsRToS
{
	static bool at(Element e, float x, float y) { return e.gameObject.transform.position == new Vector3(x, y, 0); }

	// ---- RotatingSwapPuzzle: a button turns the 2x2 block of panels around it a quarter turn.

	static Element[,] swapPanels() { return new Element[,] { { el("p00", 0, 0), el("p01", 1, 0) }, { el("p10", 0, -1), el("p11", 1, -1) } }; }

	[Fact]
	public void rotatingSwapPuzzleIsSolvedWhenThePanelReachesItsCellAfterTwoTurns()
	{
		begin(0.1f);
		Element[,] panels = swapPanels();
		Element button = el("button", 0.5f, -0.5f), a = panels[0, 0];
		// a must reach column 1, row 1: two quarter turns of the block.
		RotatingSwapPuzzle puzzle = new RotatingSwapPuzzle(panels, new Element[,] { { button } }, new[] { a }, new int[,] { { 1, 1 } });

		tap(button, puzzle.Process);
		frames(puzzle.Process, 20);
		Assert.Same(a, panels[0, 1]);
		Assert.False(puzzle.IsSolved());

		tap(button, puzzle.Process);
		frames(puzzle.Process, 20);
		Assert.Same(a, panels[1, 1]);
		Assert.True(at(a, 1, -1));
		Assert.True(puzzle.IsSolved());
	}

	[Fact]
	public void rotatingSwapPuzzleIgnoresPressesWhenUnusableOrTurning()
	{
		begin(0.1f);
		Element[,] panels = swapPanels();
		Element button = el("button", 0.5f, -0.5f), a = panels[0, 0];
		RotatingSwapPuzzle puzzle = new RotatingSwapPuzzle(panels, new Element[,] { { button } }, new[] { a }, new int[,] { { 1, 1 } });

		puzzle.usable = false;
		tap(button, puzzle.Process);
		frames(puzzle.Process, 20);
		Assert.Same(a, panels[0, 0]);

		puzzle.usable = true;
		tap(button, puzzle.Process);
		frames(puzzle.Process, 2);
		tap(button, puzzle.Process);
		frames(puzzle.Process, 20);
		Assert.Same(a, panels[0, 1]);
	}

	[Fact]
	public void rotatingSwapPuzzleSaveLoadRoundTripsATurnInProgress()
	{
		begin(0.1f);
		Element[,] panels = swapPanels();
		Element button = el("button", 0.5f, -0.5f), a = panels[0, 0];
		RotatingSwapPuzzle puzzle = new RotatingSwapPuzzle(panels, new Element[,] { { button } }, new[] { a }, new int[,] { { 1, 0 } });
		tap(button, puzzle.Process);
		frames(puzzle.Process, 5); // lifted and part-way through the turn
		byte[] saved = bytes(puzzle.save);

		// Built like the level would from its fields, while the panels are lifted and turned.
		Element[,] freshPanels = { { panels[0, 0], panels[0, 1] }, { panels[1, 0], panels[1, 1] } };
		RotatingSwapPuzzle fresh = new RotatingSwapPuzzle(freshPanels, new Element[,] { { button } }, new[] { a }, new int[,] { { 1, 0 } });
		roundTrip(saved, fresh.save, fresh.load);

		frames(fresh.Process, 20);
		Assert.Same(a, freshPanels[0, 1]);
		Assert.True(at(a, 1, 0)); // lowered onto the saved initial pose of its new cell
		Assert.True(fresh.IsSolved());
	}

	// ---- RotatorMazePuzzle: a mover walks a 2x2 grid of rotators from the start (left of (0,0)) to the end (right of (1,1)).

	class Maze
	{
		public Element[,] empties = new Element[2, 2], rotators = new Element[2, 2];
		public Element start, end, mover, panelButton, lifter, panelRotator;
		public Element[] buttons; // up, right, down, left

		public Maze()
		{
			for (int y = 0; y < 2; y++)
				for (int x = 0; x < 2; x++)
				{
					empties[y, x] = el("e" + y + x, 2 * x, -2 * y);
					rotators[y, x] = el("r" + y + x);
				}
			start = el("start", -2, 0);
			end = el("end", 4, -2);
			mover = el("mover", -2, 0);
			buttons = new[] { el("up"), el("right"), el("down"), el("left") };
			panelButton = el("panelButton");
			lifter = el("lifter");
			panelRotator = el("panelRotator");
		}

		/// <summary>Paths: the block's top edge (0,0)-(1,0) and left edge (0,0)-(0,1); the panel covers the block at (0,0).</summary>
		public RotatorMazePuzzle build()
		{
			List<Vector2[]> path = new List<Vector2[]> {
				new[] { new Vector2(0, 0), new Vector2(1, 0) },
				new[] { new Vector2(0, 0), new Vector2(0, 1) } };
			bool[] outer = { true, true, true, true, true, true, true, true };
			return new RotatorMazePuzzle(mover, start, end, empties, rotators, buttons, path, Vector2.zero, panelButton, lifter, panelRotator, outer);
		}
	}

	/// <summary>Taps the element n times (each tap turns a focused rotator a quarter), then lets everything settle.</summary>
	static void mazeTap(RotatorMazePuzzle puzzle, Element e, int n = 1)
	{
		tap(e, puzzle.Process, n);
		frames(puzzle.Process, 20);
	}

	/// <summary>Enters (0,0), walks right to (1,0) and turns the panel, so the top edge becomes the right edge (1,0)-(1,1).</summary>
	static void mazeFirstHalf(Maze m, RotatorMazePuzzle puzzle)
	{
		mazeTap(puzzle, m.rotators[0, 0], 3); // faces left, towards the start
		mazeTap(puzzle, m.buttons[1]);
		Assert.True(at(m.mover, 0, 0));
		mazeTap(puzzle, m.rotators[0, 0], 2); // faces right
		mazeTap(puzzle, m.rotators[0, 1], 3); // faces left
		mazeTap(puzzle, m.buttons[1]);
		Assert.True(at(m.mover, 2, 0));
		mazeTap(puzzle, m.rotators[0, 1], 3); // faces down; (1,1) faces up from the start
		mazeTap(puzzle, m.buttons[2]);
		Assert.True(at(m.mover, 2, 0)); // no path from (1,0) to (1,1) yet
		mazeTap(puzzle, m.panelButton);
	}

	[Fact]
	public void rotatorMazePuzzleIsSolvedWhenTheMoverReachesTheEnd()
	{
		begin(0.1f);
		Maze m = new Maze();
		RotatorMazePuzzle puzzle = m.build();
		mazeFirstHalf(m, puzzle);

		mazeTap(puzzle, m.buttons[2]);
		Assert.True(at(m.mover, 2, -2));
		mazeTap(puzzle, m.rotators[1, 1]); // faces right, towards the end
		Assert.False(puzzle.IsSolved());
		mazeTap(puzzle, m.buttons[1]);
		Assert.True(at(m.mover, 4, -2));
		Assert.True(puzzle.IsSolved());
	}

	[Fact]
	public void rotatorMazePuzzleMovesOnlyBetweenRotatorsFacingEachOther()
	{
		begin(0.1f);
		Maze m = new Maze();
		RotatorMazePuzzle puzzle = m.build();

		mazeTap(puzzle, m.buttons[1]); // (0,0) faces up, not towards the start
		Assert.True(at(m.mover, -2, 0));
		mazeTap(puzzle, m.rotators[0, 0], 3);
		mazeTap(puzzle, m.buttons[1]);
		Assert.True(at(m.mover, 0, 0));
		mazeTap(puzzle, m.rotators[0, 0], 2); // faces right, but (1,0) still faces up
		mazeTap(puzzle, m.buttons[1]);
		Assert.True(at(m.mover, 0, 0));
	}

	[Fact]
	public void rotatorMazePuzzleSaveLoadRoundTripsTheMoverAndTheTurnedPath()
	{
		begin(0.1f);
		Maze m = new Maze();
		RotatorMazePuzzle puzzle = m.build();
		mazeFirstHalf(m, puzzle);
		byte[] saved = bytes(puzzle.save);

		RotatorMazePuzzle fresh = m.build();
		roundTrip(saved, fresh.save, fresh.load);

		frames(fresh.Process, 10);
		Assert.True(at(m.mover, 2, 0)); // a fresh puzzle's mover would walk back to the start
		mazeTap(fresh, m.buttons[2]); // uses the right edge that the panel's turn made
		Assert.True(at(m.mover, 2, -2));
	}

	// ---- RotatorPuzzle: dials turned by dragging; solved when all rest at stop 0.

	[Fact]
	public void rotatorPuzzleIsSolvedWhenTheDialIsDraggedToTheFirstStopAndReleased()
	{
		begin(0.1f);
		GameObject camera = new GameObject("camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		Element dial = el("dial");
		dial.gameObject.transform.position = new Vector3(0, 0, 5);
		RotatorPuzzle puzzle = new RotatorPuzzle(new[] { dial });
		frames(puzzle.process);
		Assert.False(puzzle.solved); // starts at half a turn

		// Half a turn in four 45 degree steps of the finger around the dial.
		Vector3 centre = Camera.main.WorldToScreenPoint(dial.gameObject.transform.position);
		dial.focused = dial.hit = true;
		puzzle.process(InteractionEventType.DragEnd); // forget any earlier drag
		for (int i = 0; i <= 4; i++)
		{
			float angle = i * 45 * Mathf.Deg2Rad;
			Input.mousePosition = centre + new Vector3(Mathf.Cos(angle), Mathf.Sin(angle)) * 100;
			puzzle.process(InteractionEventType.Drag);
			frames(puzzle.process);
		}
		Assert.False(puzzle.solved); // still held
		puzzle.process(InteractionEventType.DragEnd);
		dial.focused = dial.hit = false;
		frames(puzzle.process);
		Assert.True(puzzle.solved);
	}

	[Fact]
	public void rotatorPuzzleSaveLoadRoundTripsTheDialsAndTheSolvedFlag()
	{
		begin(0.1f);
		Element a = el("a"), b = el("b");
		RotatorPuzzle puzzle = new RotatorPuzzle(new[] { a, b });
		puzzle.solved = true;
		byte[] saved = bytes(puzzle.save);

		Element[] freshDials = { b, a }; // load writes the saved dials into this array
		RotatorPuzzle fresh = new RotatorPuzzle(freshDials);
		roundTrip(saved, fresh.save, fresh.load);
		Assert.Equal(new[] { a, b }, freshDials);
		Assert.True(fresh.solved);
	}

	// ---- SequencePuzzle: buttons pressed in order; the last presses must match the solution.

	static Element[] sequenceButtons() { return new[] { el("b0"), el("b1"), el("b2") }; }

	static void press(SequencePuzzle puzzle, Element[] buttons, int i)
	{
		tap(buttons[i], puzzle.process);
		frames(puzzle.process, 8);
	}

	[Fact]
	public void sequencePuzzleIsSolvedWhenTheLastPressesMatchOnceTheButtonsSettle()
	{
		begin(0.1f);
		Element[] buttons = sequenceButtons();
		SequencePuzzle puzzle = new SequencePuzzle(buttons);
		puzzle.registerSolution(new[] { 2, 0, 1 });

		press(puzzle, buttons, 1);
		press(puzzle, buttons, 2);
		press(puzzle, buttons, 0);
		Assert.False(puzzle.solved); // 1, 2, 0

		tap(buttons[1], puzzle.process);
		frames(puzzle.process);
		Assert.False(puzzle.solved); // 2, 0, 1 at the end, but the button is still moving
		frames(puzzle.process, 8);
		Assert.True(puzzle.solved);
	}

	[Fact]
	public void sequencePuzzleRefusesMovingButtonsAndClearsAWrongSequenceAtTheCap()
	{
		begin(0.1f);
		Element[] buttons = sequenceButtons();
		SequencePuzzle puzzle = new SequencePuzzle(buttons, 2);
		puzzle.registerSolution(new[] { 1, 0 });

		tap(buttons[0], puzzle.process);
		frames(puzzle.process);
		tap(buttons[0], puzzle.process); // still moving: refused
		tap(buttons[1], puzzle.process); // at rest at 0: accepted while the other moves
		Assert.Equal(new List<int> { 0, 1 }, puzzle.selections);

		frames(puzzle.process, 8);
		Assert.False(puzzle.solved);
		Assert.Empty(puzzle.selections); // two presses, the cap, and wrong: progress wiped
		Assert.Equal(0, puzzle.selectedCount);
	}

	[Fact]
	public void sequencePuzzleSaveLoadRoundTripsPressesAndTheSolution()
	{
		begin(0.1f);
		Element[] buttons = sequenceButtons();
		SequencePuzzle puzzle = new SequencePuzzle(buttons);
		puzzle.registerSolution(new[] { 2, 0, 1 });
		press(puzzle, buttons, 2);
		tap(buttons[0], puzzle.process);
		frames(puzzle.process); // b0 still moving
		byte[] saved = bytes(puzzle.save);

		Element[] freshButtons = { buttons[2], buttons[1], buttons[0] }; // load writes the saved buttons into this array
		SequencePuzzle fresh = new SequencePuzzle(freshButtons);
		fresh.registerSolution(new int[3]);
		roundTrip(saved, fresh.save, fresh.load);
		Assert.Equal(buttons, freshButtons);
		Assert.Equal(new[] { 2, 0, 1 }, fresh.solution);
		Assert.Equal(new List<int> { 2, 0 }, fresh.selections);
		Assert.Equal(2, fresh.selectedCount);
		Assert.True(fresh.animating);
		Assert.False(fresh.solved);
	}

	// ---- SwapRotatorPuzzle: two tiles in a row with a two-colour rotator between them.

	static readonly SwapColors F = SwapColors.First, S = SwapColors.Second;

	/// <summary>
	/// Tiles (up, down, left, right): t0 F F F F, t1 F F F S; the rotator shows F left and S right, or the reverse once
	/// flipped. Only t1 on the left with the rotator flipped matches every inner edge.
	/// </summary>
	static SwapRotatorPuzzle swapRotator(Element t0, Element t1, Element rotator)
	{
		SwapRotatorPuzzle puzzle = new SwapRotatorPuzzle(new[,] { { t0, t1 } }, new[,] { { new Vector3(0, 0, 0), new Vector3(2, 0, 0) } },
			new[,] { { rotator } }, new Element[0, 2],
			new SwapColors[,][] { { new[] { F, F, F, F }, new[] { F, F, F, S } } }, new SwapColors[,][] { { new[] { F, S } } }, new SwapColors[0, 2][],
			LevelBase.regularHotspots(2));
		CameraControls.createAudioSourcesForElements(); // as the level start does after init
		return puzzle;
	}

	static void swapRotatorBegin(out Element t0, out Element t1, out Element rotator)
	{
		begin(0.1f);
		AudioLib.load();
		AudioPlayer.init();
		t0 = el("t0", 0, 0);
		t1 = el("t1", 2, 0);
		rotator = el("rotator");
	}

	[Fact]
	public void swapRotatorPuzzleIsSolvedAfterSwappingTheTilesAndFlippingTheRotator()
	{
		swapRotatorBegin(out Element t0, out Element t1, out Element rotator);
		SwapRotatorPuzzle puzzle = swapRotator(t0, t1, rotator);
		frames(puzzle.process);
		Assert.False(puzzle.isSolved());

		tap(t0, puzzle.process);
		frames(puzzle.process, 5);
		tap(t1, puzzle.process);
		frames(puzzle.process, 20);
		Assert.True(at(t0, 2, 0));
		Assert.True(at(t1, 0, 0));
		Assert.False(puzzle.isSolved()); // the rotator still shows F to t1's right edge S

		tap(rotator, puzzle.process);
		frames(puzzle.process, 10);
		Assert.True(puzzle.isSolved());
	}

	[Fact]
	public void swapRotatorPuzzleIsNotSolvedWhileATileIsLifted()
	{
		swapRotatorBegin(out Element t0, out Element t1, out Element rotator);
		SwapRotatorPuzzle puzzle = swapRotator(t0, t1, rotator);
		puzzle.setState(new[,] { { 1, 0 } }, new[,] { { 1 } }, new int[0, 2]); // the solved layout
		frames(puzzle.process, 10);
		Assert.True(puzzle.isSolved());

		tap(t0, puzzle.process);
		frames(puzzle.process, 5);
		Assert.False(puzzle.isSolved());
		tap(t0, puzzle.process); // drops it back without a swap
		frames(puzzle.process, 5);
		Assert.True(at(t0, 2, 0));
		Assert.True(puzzle.isSolved());
	}

	[Fact]
	public void swapRotatorPuzzleSaveLoadRoundTripsSwappedTilesAndAFlippedRotator()
	{
		swapRotatorBegin(out Element t0, out Element t1, out Element rotator);
		SwapRotatorPuzzle puzzle = swapRotator(t0, t1, rotator);
		tap(t0, puzzle.process);
		frames(puzzle.process, 5);
		tap(t1, puzzle.process);
		frames(puzzle.process, 20);
		tap(rotator, puzzle.process);
		frames(puzzle.process, 10);
		byte[] saved = bytes(puzzle.save);

		SwapRotatorPuzzle fresh = swapRotator(t0, t1, rotator);
		Assert.False(fresh.isSolved());
		roundTrip(saved, fresh.save, fresh.load);
		Assert.True(fresh.isSolved()); // tiles' cells and the rotator's side came back
	}
}
