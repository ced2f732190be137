using UnityEngine;
using Xunit;
using static PuzzleDriver;
using LaserMark = LaserReflectionPuzzle.GridMark;
using LaserDir = LaserReflectionPuzzle.Direction;
using MoveMark = MultiMovePuzzle.GridMark;

/// <summary>
/// GridInputPuzzle, LaserReflectionPuzzle, MazePuzzle and MultiMovePuzzle driven as a level and
/// CameraControls would drive them.
/// </summary>
public class PuzzleTestsGToM
{
	// ---- GridInputPuzzle ----

	static Element[,] gridButtons()
	{
		return new Element[,] { { el("b00"), el("b01") }, { el("b10"), el("b11") } };
	}

	static GridInputPuzzle gridPuzzle(Element[,] buttons)
	{
		GridInputPuzzle puzzle = new GridInputPuzzle(buttons);
		puzzle.RegisterSolution(new bool[,] { { true, false }, { false, true } });
		return puzzle;
	}

	[Fact]
	public void gridInputPuzzleIsSolvedByPressingTheSolutionPatternOnceTheButtonsStop()
	{
		begin();
		Element[,] b = gridButtons();
		GridInputPuzzle puzzle = gridPuzzle(b);

		tap(b[0, 0], puzzle.Process);
		frames(puzzle.Process, 10);
		tap(b[1, 0], puzzle.Process);
		frames(puzzle.Process, 10);
		Assert.Equal(1f, b[1, 0].current);
		tap(b[1, 0], puzzle.Process); // a wrong press is taken back
		frames(puzzle.Process, 10);
		Assert.Equal(0f, b[1, 0].current);
		Assert.False(puzzle.IsSolved());

		tap(b[1, 1], puzzle.Process);
		Assert.False(puzzle.IsSolved()); // b11 is still moving in
		frames(puzzle.Process, 10);
		Assert.True(puzzle.IsSolved());
	}

	[Fact]
	public void gridInputPuzzleSaveLoadRoundTripsMovingPressesAndUsability()
	{
		begin();
		Element[,] b = gridButtons();
		GridInputPuzzle puzzle = gridPuzzle(b);
		tap(b[0, 0], puzzle.Process);
		tap(b[1, 1], puzzle.Process);
		puzzle.usable = false;
		byte[] saved = bytes(puzzle.save);

		GridInputPuzzle loaded = gridPuzzle(b);
		roundTrip(saved, loaded.save, loaded.load);
		Assert.False(loaded.usable);
		frames(loaded.Process, 10);
		Assert.True(loaded.IsSolved());
	}

	[Fact]
	public void gridInputPuzzleIgnoresPressesOnAMovingButtonAndOnceSolved()
	{
		begin();
		Element[,] b = gridButtons();
		GridInputPuzzle puzzle = new GridInputPuzzle(b);
		puzzle.RegisterSolution(new bool[,] { { true, false }, { false, false } });

		tap(b[0, 0], puzzle.Process);
		tap(b[0, 0], puzzle.Process); // still moving in: not toggled back
		frames(puzzle.Process, 10);
		Assert.True(puzzle.IsSolved());

		tap(b[0, 0], puzzle.Process); // solved: the grid is frozen
		frames(puzzle.Process, 10);
		Assert.Equal(1f, b[0, 0].current);
		Assert.True(puzzle.IsSolved());
	}

	// ---- LaserReflectionPuzzle ----

	/// <summary>
	/// A 3 by 3 board: the laser starts at [0][0] shooting Down, the target is [2][2] taking the beam
	/// from the Left. Mirror a (Up|Right) turns a beam from above to the right, mirror b (Up|Left) to
	/// the left.
	/// </summary>
	class Laser
	{
		public Element a, b, ice;
		public Element[][] areas = new Element[3][];
		public Vector3[][] positions = new Vector3[3][];

		public Laser()
		{
			Transform board = new GameObject("board").transform;
			for (int i = 0; i < 3; i++)
			{
				areas[i] = new Element[3];
				positions[i] = new Vector3[3];
				for (int j = 0; j < 3; j++)
				{
					areas[i][j] = el("area" + i + j, j, -i, 0, board);
					positions[i][j] = new Vector3(j, -i, 0);
				}
			}
			a = el("a", 1, -1, 0, board);
			b = el("b", 0, -2, 0, board);
			ice = el("ice");
		}

		/// <summary>Mirror a at [1][1], mirror b at [2][0].</summary>
		public LaserReflectionPuzzle build()
		{
			LaserMark E = LaserMark.Empty, P = LaserMark.Placable;
			LaserMark[][] layout = { new[] { LaserMark.Start, E, E }, new[] { E, P, E }, new[] { P, E, LaserMark.End } };
			LaserReflectionPuzzle.SwapElement[][] objects = { new LaserReflectionPuzzle.SwapElement[3], new LaserReflectionPuzzle.SwapElement[3], new LaserReflectionPuzzle.SwapElement[3] };
			objects[1][1] = new LaserReflectionPuzzle.SwapElement(a, LaserDir.Up | LaserDir.Right);
			objects[2][0] = new LaserReflectionPuzzle.SwapElement(b, LaserDir.Up | LaserDir.Left);
			return new LaserReflectionPuzzle(layout, objects, areas, positions,
				new LaserReflectionPuzzle.ShooterElement(0, 0, LaserDir.Down), new LaserReflectionPuzzle.ShooterElement(2, 2, LaserDir.Left));
		}
	}

	[Fact]
	public void laserReflectionPuzzleIsSolvedBySwappingTheMirrors()
	{
		begin();
		Laser l = new Laser();
		LaserReflectionPuzzle puzzle = l.build();
		Assert.False(puzzle.isSolved()); // b sends the beam off the board

		tap(l.areas[1][1], puzzle.process); // select a
		tap(l.areas[2][0], puzzle.process); // swap with b, applied 0.2 s later
		frames(puzzle.process, 2);
		Assert.False(puzzle.isSolved());
		frames(puzzle.process, 3);
		Assert.True(puzzle.isSolved());
	}

	[Fact]
	public void laserReflectionPuzzleSaveLoadRoundTripsAMovedMirrorAndASelection()
	{
		begin();
		Laser l = new Laser();
		LaserReflectionPuzzle puzzle = l.build();
		tap(l.areas[2][0], puzzle.process); // select b
		tap(l.areas[0][2], puzzle.process); // move it to the empty [0][2]
		tap(l.areas[1][1], puzzle.process); // select a
		byte[] saved = bytes(puzzle.save);

		LaserReflectionPuzzle loaded = l.build();
		roundTrip(saved, loaded.save, loaded.load);
		Assert.False(loaded.isSolved());
		tap(l.areas[2][0], loaded.process); // a, still selected, moves into the emptied cell
		Assert.True(loaded.isSolved());
	}

	[Fact]
	public void laserReflectionPuzzleKeepsAFrozenMirrorUntilTheBeamThawsIt()
	{
		begin();
		Laser l = new Laser();
		LaserMark E = LaserMark.Empty;
		LaserMark[][] layout = { new[] { LaserMark.Start, E, E }, new[] { E, E, E }, new[] { LaserMark.Placable | LaserMark.Frozen, E, LaserMark.End } };
		LaserReflectionPuzzle.SwapElement[][] objects = { new LaserReflectionPuzzle.SwapElement[3], new LaserReflectionPuzzle.SwapElement[3], new LaserReflectionPuzzle.SwapElement[3] };
		objects[2][0] = new LaserReflectionPuzzle.SwapElement(l.a, LaserDir.Up | LaserDir.Right);
		LaserReflectionPuzzle puzzle = new LaserReflectionPuzzle(layout, objects, l.areas, l.positions,
			new LaserReflectionPuzzle.ShooterElement(0, 0, LaserDir.Down), new LaserReflectionPuzzle.ShooterElement(2, 2, LaserDir.Left), true, new[] { l.ice });
		Assert.False(puzzle.isSolved()); // the ice stops the beam

		tap(l.areas[2][0], puzzle.process); // frozen: not selected
		tap(l.areas[1][1], puzzle.process); // so nothing moves here
		frames(puzzle.process, 2);
		Assert.True(l.ice.visible);
		Assert.False(puzzle.isSolved());

		frames(puzzle.process, 2); // 0.15 s after the hit the ice goes and the beam is traced again
		Assert.False(l.ice.visible);
		Assert.True(puzzle.isSolved());
	}

	// ---- MazePuzzle ----

	/// <summary>
	/// A 3 by 3 maze of cells at (x, -y), the goal at (2, 2), a wall below cell (0, 1) and a
	/// teleporter from (1, 1) to (1, 2).
	/// </summary>
	class Maze
	{
		public Transform[,] cells = new Transform[3, 3];
		public Element shape, up, down, left, right;

		public Maze(int startX, int startY)
		{
			for (int y = 0; y < 3; y++)
				for (int x = 0; x < 3; x++)
				{
					cells[y, x] = new GameObject("cell" + x + y).transform;
					cells[y, x].position = new Vector3(x, -y, 0);
				}
			shape = el("shape", startX, -startY);
			up = el("up"); down = el("down"); left = el("left"); right = el("right");
		}

		public MazePuzzle build(int startX, int startY)
		{
			bool[,] vertical = new bool[2, 3];
			vertical[1, 0] = true;
			MazePuzzle puzzle = new MazePuzzle(new bool[3, 2], vertical, cells, shape, up, down, left, right, startX, startY, 2, 2);
			puzzle.RegisterTeleporter(1, 1, 1, 2);
			return puzzle;
		}

		public void press(Element button, MazePuzzle puzzle)
		{
			tap(button, puzzle.process);
			frames(puzzle.process, 20);
		}
	}

	[Fact]
	public void mazePuzzleSlidingToTheWallThenThroughTheTeleporterReachesTheGoal()
	{
		begin();
		Maze m = new Maze(0, 0);
		MazePuzzle puzzle = m.build(0, 0);

		m.press(m.down, puzzle);
		near(m.cells[1, 0].position, m.shape.gameObject.transform.position); // stopped by the wall
		Assert.False(puzzle.isSolved());

		m.press(m.right, puzzle); // (1, 1) teleports to (1, 2), and the slide goes on to the goal
		Assert.True(puzzle.isSolved());
		near(m.cells[2, 2].position, m.shape.gameObject.transform.position); // drawn on the end cell
	}

	[Fact]
	public void mazePuzzleSaveLoadRoundTripsTheCellAndAJitter()
	{
		begin();
		Maze m = new Maze(0, 0);
		MazePuzzle puzzle = m.build(0, 0);
		m.press(m.down, puzzle);
		tap(m.down, puzzle.process); // into the wall: saved mid-jitter
		frames(puzzle.process);
		byte[] saved = bytes(puzzle.save);

		MazePuzzle loaded = m.build(0, 0);
		roundTrip(saved, loaded.save, loaded.load);
		frames(loaded.process, 20);
		m.press(m.right, loaded); // from (0, 1), not (0, 0)
		Assert.True(loaded.isSolved());
	}

	[Fact]
	public void mazePuzzleRefusesAPushIntoAWallAndPressesDuringTheJitter()
	{
		begin();
		Maze m = new Maze(0, 2);
		MazePuzzle puzzle = m.build(0, 2);

		tap(m.up, puzzle.process); // the wall below (0, 1), read from the cell beneath it
		tap(m.right, puzzle.process); // ignored while the piece jitters
		frames(puzzle.process, 20);
		near(m.cells[2, 0].position, m.shape.gameObject.transform.position);
		Assert.False(puzzle.isSolved());

		m.press(m.right, puzzle);
		Assert.True(puzzle.isSolved());
	}

	// ---- MultiMovePuzzle ----

	/// <summary>
	/// Three by three, rows from the top: all empty; empty, wall, empty; dot, dot, empty. Shape a
	/// starts at (0, 0), shape b below it at (0, 1); both move together on each press.
	/// </summary>
	class Multi
	{
		public Vector3[,] positions = new Vector3[3, 3];
		public Element a, b, up, down, left, right;

		public Multi()
		{
			for (int y = 0; y < 3; y++)
				for (int x = 0; x < 3; x++)
					positions[y, x] = new Vector3(x, -y, 0);
			a = el("a");
			b = el("b", 0, -1);
			up = el("up"); down = el("down"); left = el("left"); right = el("right");
		}

		public MultiMovePuzzle build()
		{
			MoveMark E = MoveMark.Empty, D = MoveMark.Dot;
			MoveMark[,] grid = { { E, E, E }, { E, MoveMark.Wall, E }, { D, D, E } };
			MultiMovePuzzle puzzle = new MultiMovePuzzle(grid, positions, up, down, left, right);
			puzzle.registerShape(a.gameObject.transform, 0, 0);
			puzzle.registerShape(b.gameObject.transform, 0, 1);
			return puzzle;
		}

		public void press(Element button, MultiMovePuzzle puzzle)
		{
			tap(button, puzzle.process);
			frames(puzzle.process, 20);
		}
	}

	[Fact]
	public void multiMovePuzzleIsSolvedByMovingBothShapesOntoTheDots()
	{
		begin();
		Multi m = new Multi();
		MultiMovePuzzle puzzle = m.build();

		m.press(m.down, puzzle); // b steps down first, then a follows into b's old cell
		near(m.positions[1, 0], m.a.gameObject.transform.position);
		near(m.positions[2, 0], m.b.gameObject.transform.position);
		m.press(m.right, puzzle); // a is stopped by the wall, b moves on
		near(m.positions[1, 0], m.a.gameObject.transform.position);
		Assert.False(puzzle.isSolved());

		m.press(m.down, puzzle);
		near(m.positions[2, 0], m.a.gameObject.transform.position);
		near(m.positions[2, 1], m.b.gameObject.transform.position);
		Assert.True(puzzle.isSolved());
	}

	[Fact]
	public void multiMovePuzzleSaveLoadRoundTripsShapesOnTheirWay()
	{
		begin();
		Multi m = new Multi();
		MultiMovePuzzle puzzle = m.build();
		tap(m.down, puzzle.process); // saved with both shapes still on their way
		byte[] saved = bytes(puzzle.save);

		MultiMovePuzzle loaded = m.build();
		roundTrip(saved, loaded.save, loaded.load);
		frames(loaded.process, 20);
		m.press(m.right, loaded);
		m.press(m.down, loaded);
		Assert.True(loaded.isSolved());
	}

	[Fact]
	public void multiMovePuzzleIgnoresAPressWhileAButtonAnimates()
	{
		begin();
		Multi m = new Multi();
		MultiMovePuzzle puzzle = m.build();

		tap(m.down, puzzle.process);
		tap(m.right, puzzle.process); // the down button is still moving
		frames(puzzle.process, 20);
		near(m.positions[2, 0], m.b.gameObject.transform.position);
	}
}
