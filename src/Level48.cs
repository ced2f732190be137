/*
 * Runs one level made of five grid-based shape puzzles, five sliding-block puzzles, a
 * gear-and-lever elevator, a four-dial combination and a portal. init builds every puzzle, hides
 * or locks the elements that unlock later, attaches sounds and resets all static state.
 * processEvent first hands each event to all ten puzzles, then handles drags, clicks (Up) and the
 * per-frame Update. Update polls solved flags and stamped elements to open doors, enable zooms and
 * mark quests, so progress follows from state rather than from one-off callbacks. save and load
 * move the ten puzzles, four dial flags and one timer in one fixed order, and init must run first
 * because the puzzle fields only exist after it.
 */
using System.IO;
using UnityEngine;
public class Level48 : LevelBase48 {
	/// <summary>
	/// Every name passed to solveQuest in this class appears in this list, so a renamed quest has
	/// to be renamed in both places.
	/// </summary>
	static string[] quests = { "PickUpPlank", "SolvePuzzle1", "SolvePuzzle2", "PlacePlank", "SolvePuzzle3", "SolvePuzzle4", "SolvePuzzle5TakeGear", "SolveTetris1", "PlaceGear", "SolveTetris2", "SolveTetris3", "PullHandlePlaceKey", "SolveCypherTakeKey", "SolveTetrisLeft", "SolveTetrisRight", "UseKey" };
	/// <summary>
	/// Found by name in init and kept inactive until the portal key is used on portalKeyPlace.
	/// </summary>
	static GameObject portalEffect;
	/// <summary>
	/// The order of these values matches the four ItemTransformOffset entries and the four pickup
	/// elements given to initItems, and usingItem and takeItem receive these values, so reordering
	/// one list without the others would pair items with the wrong offsets or pickups.
	/// </summary>
	enum Items {
		Plank, Gear, PortalKey, Key
	}
	/// <summary>
	/// Built with regularHotspots in init: hotspots3 holds the lever's rest point, hotspots7 the
	/// stops for the elevator and gears, hotspots8 the stops for rotatorKey1, and hotspots9 the
	/// stops whose selected indices form the dial combination.
	/// </summary>
	static Hotspot[] hotspots3, hotspots7, hotspots8, hotspots9;
	static ShapesPuzzle shapePuzzle1, shapePuzzle2, shapePuzzle3, shapePuzzle4, shapePuzzle5;
	static TetrisPuzzle tetrisPuzzle1, tetrisPuzzle2, tetrisPuzzle3, tetrisPuzzle4, tetrisPuzzle5;
	/// <summary>
	/// Each flag turns true on the first drag of its hint dial; until then Update does not pull
	/// that dial to a hotspot, so it keeps the start state set in init.
	/// </summary>
	static bool rotatorKey1HintClicked;
	static bool rotatorKey2HintClicked;
	static bool rotatorKey3HintClicked;
	static bool rotatorKey4HintClicked;
	/// <summary>
	/// Seconds collected while the lift lever is held fully left with the gear placed; at 5 it
	/// reveals note3, and it drops to 0 when the drag ends or the note is revealed.
	/// </summary>
	static float timeGoingLeftLever;
	/// <summary>
	/// Reads exactly what save writes and in the same order: five shape puzzles, five tetris
	/// puzzles, four booleans and one float. The puzzle objects must already exist, so init has to
	/// run before this.
	/// </summary>
	public static void load(BinaryReader reader) {
		shapePuzzle1.load(reader);
		shapePuzzle2.load(reader);
		shapePuzzle3.load(reader);
		shapePuzzle4.load(reader);
		shapePuzzle5.load(reader);
		tetrisPuzzle1.load(reader);
		tetrisPuzzle2.load(reader);
		tetrisPuzzle3.load(reader);
		tetrisPuzzle4.load(reader);
		tetrisPuzzle5.load(reader);
		rotatorKey1HintClicked = reader.ReadBoolean();
		rotatorKey2HintClicked = reader.ReadBoolean();
		rotatorKey3HintClicked = reader.ReadBoolean();
		rotatorKey4HintClicked = reader.ReadBoolean();
		timeGoingLeftLever = reader.ReadSingle();
	}
	/// <summary>
	/// Any field added here needs a read at the same position in load, or every value after it
	/// would be read from the wrong bytes.
	/// </summary>
	public static void save(BinaryWriter writer) {
		shapePuzzle1.save(writer);
		shapePuzzle2.save(writer);
		shapePuzzle3.save(writer);
		shapePuzzle4.save(writer);
		shapePuzzle5.save(writer);
		tetrisPuzzle1.save(writer);
		tetrisPuzzle2.save(writer);
		tetrisPuzzle3.save(writer);
		tetrisPuzzle4.save(writer);
		tetrisPuzzle5.save(writer);
		writer.Write(rotatorKey1HintClicked);
		writer.Write(rotatorKey2HintClicked);
		writer.Write(rotatorKey3HintClicked);
		writer.Write(rotatorKey4HintClicked);
		writer.Write(timeGoingLeftLever);
	}
	/// <summary>
	/// Builds and resets every part of the level; the element fields it uses (cameras, zooms,
	/// pieces) come from initLevel, which therefore runs first.
	/// </summary>
	public static void init() {
		initLevel();
		initQuests(quests, quests);

		camStart.cameraType = CameraType.LookX150;
		camBasement.cameraType = CameraType.LookX50;
		// Stays locked until tetris puzzles 2 and 3 are both solved and settled, when Update
		// enables it.
		leverBottom.usable = false;

		// Offsets are given in Items order: Plank, Gear, PortalKey, Key, matching the element list
		// that follows.
		initItems(typeof(Items), new ItemTransformOffset[] {
			new ItemTransformOffset(0,0,0,-88.8f, -0.6f, -37.9f, 3),
			new ItemTransformOffset(0,0,0,0, -2.2f, -44.1f, 9),
			new ItemTransformOffset(0,0,0,35.8f, -111.7f, -97.8f, 14),
			new ItemTransformOffset(0,0,0,-59.5f, 223.34f, -67.8f, 15),
		}, item_Plank, item_GearPickup, item_PortalKeyPickup, item_Key);
		// These pickups are enabled by progress in Update: the plank once all snow is cleared, the
		// gear once shape puzzle 5 is solved, the portal key once the dial combination matches.
		// item_Key is left usable from the start.
		item_Plank.usable = false;
		item_GearPickup.usable = false;
		item_PortalKeyPickup.usable = false;

		// Each shape puzzle takes a square grid of Elements, 3 by 3 here, and registerSolution
		// takes four arrays of Element lists whose outer length always equals that grid size;
		// empty inner arrays fill positions with nothing to show.
		shapePuzzle1 = new ShapesPuzzle(new Element[,] {
				{newP1_1,newP1_2,newP1_3 },
				{ newP1_4,newP1_5,newP1_6 },
				{ newP1_7,newP1_8,newP1_9 },
			});
		// Puzzle 1 passes null for the first two arrays and gives only the last two, each with
		// three entries for the three-wide grid.
		shapePuzzle1.registerSolution(null, null, new Element[][]{ new Element[0],new Element[] { p1Show1_1 }, new Element[0]}, new Element[][] { new Element[0], new Element[] { p1Show1_2 }, new Element[0] });

		shapePuzzle2 = new ShapesPuzzle(new Element[,] {
				{newP2_1, newP2_2, newP2_3 },
				{ newP2_4, newP2_5, newP2_6 },
				{ newP2_7, newP2_8, newP2_9 },
			});
		shapePuzzle2.registerSolution(new Element[][] { new Element[0],new Element[] { p2Show2_Top1,p2Show2_Top2 }, new Element[0] }, new Element[][] { new Element[0],  new Element[] { p2Show2_Bot1,p2Show2_Bot2 }, new Element[0] },
					new Element[][] { new Element[] { p1Show1_Left1 }, new Element[] { p1Show1_Left2 }, new Element[0] }, new Element[][] { new Element[] { p1Show1_Right1 }, new Element[] { p1Show1_Right2 }, new Element[0] });

		// A 4 by 4 grid, so each of the four solution arrays below has four entries.
		shapePuzzle3 = new ShapesPuzzle(new Element[,] {
				{ newP3_1, newP3_2, newP3_3, newP3_4 },
				{ newP3_5, newP3_6, newP3_7, newP3_8 },
				{ newP3_9,  newP3_10, newP3_11, newP3_12 },
				{ newP3_13, newP3_14, newP3_15, newP3_16 },
			});
		shapePuzzle3.registerSolution(new Element[][] { new Element[]{ p3Show1_Top1 }, new Element[]{ p3Show1_Top2 }, new Element[]{ p3Show1_Top3 },new Element[] { p3Show1_Top4 }
		},
			new Element[][] { new Element[]{ p3Show1_Bot1 }, new Element[]{ p3Show1_Bot2 }, new Element[]{ p3Show1_Bot3 }, new Element[]{ p3Show1_Bot4 } },
			new Element[][] { new Element[0], new Element[] { p3Show1_Left1,p3Show1_Left2 }, new Element[] { p3Show1_Left3,p3Show1_Left4 }, new Element[0] }, new Element[][] { new Element[0], new Element[] { p3Show1_Right1,p3Show1_Right2 }, new Element[] { p3Show1_Right3,p3Show1_Right4 }, new Element[0] });

		// 5 by 5 grids from here on, with five entries in each solution array.
		shapePuzzle4 = new ShapesPuzzle(new Element[,] {
				{ newP4_1, newP4_2, newP4_3, newP4_4, newP4_5 },
				{ newP4_6, newP4_7, newP4_8, newP4_9, newP4_10 },
				{ newP4_11, newP4_12, newP4_13, newP4_14, newP4_15 },
				{ newP4_16, newP4_17, newP4_18, newP4_19,newP4_20 },
				{ newP4_21, newP4_22, newP4_23, newP4_24, newP4_25 },
			});
		shapePuzzle4.registerSolution(new Element[][] { new Element[0],
			new Element[] { p4show3_Top1, p4show3_Top2, p4show3_Top3}, new Element[0],
			new Element[] { p4show3_Top4, p4show3_Top5 }, new Element[] { p4show3_Top6 }
		},
			new Element[][] { new Element[0],
			new Element[] { p4show3_Bot1, p4show3_Bot2, p4show3_Bot3}, new Element[0],
			new Element[] { p4show3_Bot4, p4show3_Bot5 }, new Element[] { p4show3_Bot6 } },
			new Element[][] { new Element[0],
				new Element[] { p4show3_Left1 }, new Element[] { p4show3_Left2, p4show3_Left3,p4show3_Left4 }, new Element[] { p4show3_Left5,p4show3_Left6 }, new Element[0] }, new Element[][] { new Element[0], new Element[] { p4show3_Right1 }, new Element[] { p4show3_Right2, p4show3_Right3,p4show3_Right4 }, new Element[] { p4show3_Right5,p4show3_Right6 }, new Element[0] });

		shapePuzzle5 = new ShapesPuzzle(new Element[,] {
				{ newP5_1,  newP5_2,  newP5_3,  newP5_4,  newP5_5 },
				{ newP5_6, newP5_7, newP5_8, newP5_9,  newP5_10  },
				{ newP5_11, newP5_12,  newP5_13, newP5_14,  newP5_15},
				{ newP5_16, newP5_17,  newP5_18, newP5_19,  newP5_20},
				{ newP5_21, newP5_22,  newP5_23, newP5_24,  newP5_25}
			});
		shapePuzzle5.registerSolution(new Element[][] { new Element[0],
			new Element[] { p6show3_Top1, p6show3_Top2, p6show3_Top3}, new Element[0],
			new Element[] { p6show3_Top4, p6show3_Top5, p6show3_Top6}, new Element[] { p6show3_Top7 }
		},
			new Element[][] { new Element[0],
			new Element[] { p6show3_Bot1, p6show3_Bot2, p6show3_Bot3}, new Element[0],
			new Element[] { p6show3_Bot4, p6show3_Bot5, p6show3_Bot6}, new Element[] { p6show3_Bot7 } },
			new Element[][] { new Element[0],
				new Element[] { p6show3_Left1, p6show3_Left2 }, new Element[] { p6show3_Left3, p6show3_Left4, p6show3_Left5 }, new Element[] { p6show3_Left6 }, new Element[] { p6show3_Left7 } }, new Element[][] { new Element[0], new Element[] { p6show3_Right1, p6show3_Right2 }, new Element[] { p6show3_Right3, p6show3_Right4, p6show3_Right5 }, new Element[] { p6show3_Right6 }, new Element[] { p6show3_Right7 } });


		// Tetris puzzle 1 is described by parallel arrays indexed by piece: puzzleP1 holds the
		// pieces, sliderP1 the click element for each piece or null, blockerP1 the blocker
		// elements or null, and contentsP1 the grid cells each piece occupies. Piece 0 (p1L) fills
		// (1,1), (1,2) and (2,2); piece 1 (p1Square) fills (2,1).
		p1L.repeatMode = RepeatMode.Repeat;
		Element[,] empP1 = {
			{empP1_1, empP1_2, empP1_3},
			{empP1_4, empP1_5, empP1_6},
			{empP1_7, empP1_8, empP1_9},
		};
		Element[] puzzleP1 = {
			p1L,
			p1Square,
		};
		Element[] sliderP1 = {
			null,
			sliderClick1
		};
		Element[][] blockerP1 = {
			new Element[] { r1blocker1, r1blocker2 },
			null
		};
		Vector3[][] contentsP1 = {
			new Vector3[]{
				new Vector3(1,1),
				new Vector3(1,2),
				new Vector3(2,2)
			},
			new Vector3[] {
				new Vector3(2,1),
			}
		};
		// The four one-dimensional arrays must have the same length, one slot per piece: 2 here,
		// then 4, 4, 6 and 6 for the later tetris puzzles.
		tetrisPuzzle1 = new TetrisPuzzle(empP1, puzzleP1, sliderP1,blockerP1,contentsP1);
		// In every tetris setup here the solution lists as many cells as all pieces hold together;
		// for puzzle 1 that is 3 + 1 = 4 cells.
		Vector3[] solutionP1 = {
			new Vector3(0, 0),
			new Vector3(0, 1),
			new Vector3(1, 0),
			new Vector3(1, 1),
		};
		tetrisPuzzle1.registerSolution(solutionP1);

		p2L1.repeatMode = RepeatMode.Repeat;
		p2L2.repeatMode = RepeatMode.Repeat;

		Element[,] empP2 = {
			{empP2_1, empP2_2, empP2_3, empP2_4},
			{empP2_5, empP2_6, empP2_7, empP2_8},
			{empP2_9, empP2_10, empP2_11, empP2_12},
			{empP2_13, empP2_14, empP2_15, empP2_16},
		};
		Element[] puzzleP2 = {
			p2L1,
			p2L2,
			p2Square1,
			p2Square2,
		};
		Element[] sliderP2 = {
			null,
			null,
			sliderClick2,
			sliderClick3,
		};
		Element[][] blockerP2 = {
			new Element[] { r2blocker1, r2blocker2 },
			new Element[] { r3blocker1, r3blocker2 },
			null,
			null,
		};
		Vector3[][] contentsP2 = {
			new Vector3[]{
				new Vector3(0,1),
				new Vector3(0,2),
				new Vector3(1,2)
			},
			new Vector3[] {
				new Vector3(2,1),
				new Vector3(2,0),
				new Vector3(3,0)
			},
			new Vector3[]{
				new Vector3(0,3),
			},
			new Vector3[] {
				new Vector3(2,3),
			}
		};
		// Pieces hold 3 + 3 + 1 + 1 = 8 cells, matching the eight solution cells.
		tetrisPuzzle2 = new TetrisPuzzle(empP2, puzzleP2, sliderP2, blockerP2, contentsP2);
		Vector3[] solutionP2 = {
			new Vector3(0, 1),
			new Vector3(1, 1),
			new Vector3(2, 1),
			new Vector3(3, 1),
			new Vector3(0, 2),
			new Vector3(1, 2),
			new Vector3(2, 2),
			new Vector3(3, 2)
		};
		tetrisPuzzle2.registerSolution(solutionP2);

		p3T.repeatMode = RepeatMode.Repeat;
		p3Line.repeatMode = RepeatMode.Repeat;
		Element[,] empP3 = {
			{empP3_1, empP3_2, empP3_3, empP3_4},
			{empP3_5, empP3_6, empP3_7, empP3_8},
			{empP3_9, empP3_10, empP3_11, empP3_12},
			{empP3_13, empP3_14, empP3_15, empP3_16},
		};
		Element[] puzzleP3 = {
			p3T,
			p3Line,
			p3Square1,
			p3Square2,
		};
		Element[] sliderP3 = {
			null,
			null,
			sliderClick4,
			sliderClick5,
		};
		Element[][] blockerP3 = {
			new Element[] { r5blocker1, r5blocker2 },
			new Element[] { r4blocker1 },
			null,
			null,
		};
		Vector3[][] contentsP3 = {
			new Vector3[]{
				new Vector3(1,1),
				new Vector3(1,2),
				new Vector3(0,2),
				new Vector3(2,2),
			},
			new Vector3[] {
				new Vector3(3,1),
				new Vector3(3,2),
			},
			new Vector3[]{
				new Vector3(1,3),
			},
			new Vector3[] {
				new Vector3(3,3),
			}
		};
		// Pieces hold 4 + 2 + 1 + 1 = 8 cells, matching the eight solution cells.
		tetrisPuzzle3 = new TetrisPuzzle(empP3, puzzleP3, sliderP3, blockerP3, contentsP3);
		Vector3[] solutionP3 = {
			new Vector3(0, 1),
			new Vector3(1, 1),
			new Vector3(2, 1),
			new Vector3(3, 1),
			new Vector3(0, 2),
			new Vector3(1, 2),
			new Vector3(2, 2),
			new Vector3(3, 2)
		};
		tetrisPuzzle3.registerSolution(solutionP3);

		p4T1.repeatMode = RepeatMode.Repeat;
		p4T2.repeatMode = RepeatMode.Repeat;
		p4Line.repeatMode = RepeatMode.Repeat;


		// Puzzle 4 has six pieces on a 5 by 5 grid; the three squares get slider clicks and the
		// three larger pieces get blockers.
		Element[,] empP4 = {
			{empP4_1, empP4_2, empP4_3, empP4_4,empP4_5},
			{empP4_6, empP4_7, empP4_8, empP4_9, empP4_10},
			{empP4_11, empP4_12, empP4_13, empP4_14, empP4_15},
			{empP4_16, empP4_17, empP4_18, empP4_19, empP4_20},
			{empP4_21, empP4_22, empP4_23, empP4_24, empP4_25},
		};
		Element[] puzzleP4 = {
			p4T1,
			p4T2,
			p4Line,
			p4Square1,
			p4Square2,
			p4Square3
		};
		Element[] sliderP4 = {
			null,
			null,
			null,
			p4sqr1Click,
			p4sqr2Click,
			p4sqr3Click
		};
		Element[][] blockerP4 = {
			new Element[] { r7blocker1, r7blocker2 },
			new Element[] { r8blocker1, r8blocker2 },
			new Element[] { r6blocker1 },
			null,
			null,
			null,
		};
		Vector3[][] contentsP4 = {
			new Vector3[]{
				new Vector3(1,3),
				new Vector3(2,3),
				new Vector3(1,2),
				new Vector3(1,4),
			},
			new Vector3[] {
				new Vector3(3,1),
				new Vector3(4,0),
				new Vector3(4,1),
				new Vector3(4,2),
			},
			new Vector3[]{
				new Vector3(4,3),
				new Vector3(3,3),
			},
			new Vector3[] {
				new Vector3(0,0),
			},
			new Vector3[] {
				new Vector3(3,4),
			},
			new Vector3[]{
				new Vector3(4,4),
			},
		};
		// Pieces hold 4 + 4 + 2 + 1 + 1 + 1 = 13 cells, the same count as the solution below.
		tetrisPuzzle4 = new TetrisPuzzle(empP4, puzzleP4, sliderP4, blockerP4, contentsP4);
		Vector3[] solutionP4 = {
				new Vector3(2,0),
				new Vector3(3,0),
				new Vector3(4,0),
				new Vector3(3,1),
				new Vector3(4,1),
				new Vector3(1,2),
			new Vector3(0, 3),
				new Vector3(1,3),
				new Vector3(2,3),
				new Vector3(3,3),
			new Vector3(4, 3),
				new Vector3(0,4),
				new Vector3(1,4)
		};
		tetrisPuzzle4.registerSolution(solutionP4);


		p5Line1.repeatMode = RepeatMode.Repeat;
		p5Line2.repeatMode = RepeatMode.Repeat;

		Element[,] empP5 = {
			{empP5_1, empP5_2, empP5_3, empP5_4,empP5_5},
			{empP5_6, empP5_7, empP5_8, empP5_9, empP5_10},
			{empP5_11, empP5_12, empP5_13, empP5_14, empP5_15},
			{empP5_16, empP5_17, empP5_18, empP5_19, empP5_20},
			{empP5_21, empP5_22, empP5_23, empP5_24, empP5_25},
		};
		Element[] puzzleP5 = {
			p5T1,
			p5Line1,
			p5Line2,
			p5Square1,
			p5Square2,
			p5Square3
		};
		Element[] sliderP5 = {
			null,
			null,
			null,
			p5sqr1Click,
			p5sqr2Click,
			p5sqr3Click
		};
		Element[][] blockerP5 = {
			new Element[] { lastBlockerT1, lastBlockerT2 },
			new Element[] { lastBlocker1 },
			new Element[] { lastBlocker2 },
			null,
			null,
			null,
		};
		Vector3[][] contentsP5 = {
			new Vector3[]{
				new Vector3(3,1),
				new Vector3(4,0),
				new Vector3(4,1),
				new Vector3(4,2),
			},
			new Vector3[] {
				new Vector3(1,3),
				new Vector3(0,3),
			},
			new Vector3[]{
				new Vector3(4,3),
				new Vector3(3,3),
			},
			new Vector3[] {
				new Vector3(0,0),
			},
			new Vector3[] {
				new Vector3(3,4),
			},
			new Vector3[]{
				new Vector3(4,4),
			},
		};
		// Pieces hold 4 + 2 + 2 + 1 + 1 + 1 = 11 cells, the same count as the solution below.
		tetrisPuzzle5 = new TetrisPuzzle(empP5, puzzleP5, sliderP5, blockerP5, contentsP5);
		Vector3[] solutionP5 = {
				new Vector3(3,0),
				new Vector3(4,0),
				new Vector3(3,1),
				new Vector3(4,1),
				new Vector3(3,2),
				new Vector3(4,2),
				new Vector3(1,3),
				new Vector3(2,3),
				new Vector3(3,3),
			new Vector3(4, 3),
				new Vector3(1,4)
		};
		tetrisPuzzle5.registerSolution(solutionP5);

		// Each zoom is enabled later by progress: leftTowerDoorZoom by shape puzzle 1, floor1Zoom
		// by puzzle 2, afterPlankZoom by placing the plank, the four tower-top zooms by puzzle 3,
		// goLiftZoom by tetris 1, basemenMiddletZoom once the key has slid in, and portalZoom once
		// tetris 4 and 5 are both solved.
		leftTowerDoorZoom.usable = false;
		floor1Zoom.usable = false;
		afterPlankZoom.usable = false;
		towerUpZoom.usable = false;
		upLeftZoom.usable = false;
		upMiddleZoom.usable = false;
		upRightZoom.usable = false;
		goLiftZoom.usable = false;
		portalZoom.usable = false;
		basemenMiddletZoom.usable = false;
		// GameObject.Find only returns active objects, so the portal effect must be active in the
		// scene when init runs; it is hidden right after and shown again when the portal key is
		// placed.
		portalEffect = GameObject.Find("portalF3Effect");
		portalEffect.SetActive(false);
		// zadnji and keyPlaced appear only when their items are used; the portal gate finishes the
		// level only once portalKeyPlaced is visible.
		zadnji.visible = false;
		keyPlaced.visible = false;
		note3.usable = false;
		// Reset here as well as in load, so a fresh start never carries over a value from an
		// earlier session.
		timeGoingLeftLever = 0;
		hotspots3 = regularHotspots(2);
		hotspots7 = regularHotspots(6);
		hotspots8 = regularHotspots(7);
		hotspots9 = regularHotspots(8);
		// Replaces the stops of hotspots8 with evenly spaced positions 0.1415 apart and a narrow
		// radius; index 2, for example, sits at 0.283, which is where rotatorKey1 starts.
		for (int i = 0; i < hotspots8.Length; i++) {
			hotspots8[i].position = i * 0.1415f;
			hotspots8[i].radius = 0.01f;
		}
		currentToHotspot(rotatorKey1, hotspots8[2]);
		// Start states for the four hint dials; they stay at these values until first dragged,
		// because Update only snaps a dial after its clicked flag is set.
		stateSet(rotatorKeyHint1, 0.1f);
		stateSet(rotatorKeyHint2, 0.4f);
		stateSet(rotatorKeyHint3, 0.3f);
		stateSet(rotatorKeyHint4, 0.7f);

		gearLeft.repeatMode = RepeatMode.Repeat;
		gearMiddlePlaced.repeatMode = RepeatMode.Repeat;
		gearRight.repeatMode = RepeatMode.Repeat;
		rotatorKeyHint1.repeatMode = RepeatMode.Repeat;
		rotatorKeyHint2.repeatMode = RepeatMode.Repeat;
		rotatorKeyHint3.repeatMode = RepeatMode.Repeat;
		rotatorKeyHint4.repeatMode = RepeatMode.Repeat;

		rotatorKey1HintClicked = false;
		rotatorKey2HintClicked = false;
		rotatorKey3HintClicked = false;
		rotatorKey4HintClicked = false;

		plankPlaced.visible = false;
		gearMiddlePlaced.visible = false;
		portalKeyPlaced.visible = false;

		// The first entry in the movement sound list below has null as its source camera and
		// camMain as its target, the camera pushed here.
		CameraControls.pushCamera(camMain);
		note3Hider.soundSlide = new Sound(AudioLib.rockSlide_04_F3, false, 50, 70);
		foreach (Element e in snowList)
			e.soundActivate = new Sound(AudioLib.clearSnow, 0.3f);
		plankPlaced.soundActivate = new Sound(AudioLib.plank, false, 100, 200);
		p1L.soundSlide = new Sound(AudioLib.rockSlide_03_F3, false, 50, 70);
		doorRight1.soundActivate = new Sound(AudioLib.doorLarge_01_F3, false, 50, 70);
		gearMiddlePlaced.soundActivate = new Sound(AudioLib.useSmall_01_F3, false, 50, 70);
		gearLeft.soundSlide = new Sound(AudioLib.steeringWheel, false, 50, 100);
		elevator.soundSlide = new Sound(AudioLib.weirdMotor, false, 50, 100);
		foreach (Element e in p2LList)
			e.soundSlide = new Sound(AudioLib.rockSlide_03_F3, false, 50, 70);
		p3Line.soundSlide = new Sound(AudioLib.rockSlide_03_F3, false, 50, 70);
		p3T.soundSlide = new Sound(AudioLib.rockSlide_03_F3, false, 50, 70);
		bottomHider.soundSlide = new Sound(AudioLib.rockSlide_05_F3, false, 50, 1);
		leverBottom.soundSlide = new Sound(AudioLib.rockSlide_04_F3, false, 50, 70);
		towerLeft.soundSlide = new Sound(AudioLib.rockSlide_05_F3, false, 50, 500);
		doorLeft1.soundActivate = new Sound(AudioLib.doorLarge_01_F3, false, 50, 70);
		foreach(Element e in newP1_List) e.soundActivate = new Sound(AudioLib.buttonActivate, false, 50, 70);
		doorTower1.soundActivate = new Sound(AudioLib.doorLarge_01_F3, false, 50, 70);
		foreach (Element e in newP2_List) e.soundActivate = new Sound(AudioLib.buttonActivate, false, 50, 70);
		doorTower2.soundActivate = new Sound(AudioLib.doorLarge_01_F3, false, 50, 70);
		foreach (Element e in newP3_List) e.soundActivate = new Sound(AudioLib.buttonActivate, false, 50, 70);
		handle2door1.soundSlide = new Sound(AudioLib.rockSlide_04_F3, false, 50, 70);
		foreach (Element e in newP4_List) e.soundActivate = new Sound(AudioLib.buttonActivate, false, 50, 70);
		foreach (Element e in newP5_List) e.soundActivate = new Sound(AudioLib.buttonActivate, false, 50, 70);
		doorPuzzleTop.soundSlide = new Sound(AudioLib.rockSlide_05_F3, false, 50, 70);
		keyPlaced.soundActivate = new Sound(AudioLib.useSmall_01_F3, false, 50, 70);
		keyPlaced.soundSlide = new Sound(AudioLib.rockSlide_03_F3, false, 50, 70);
		doorLift.soundActivate = new Sound(AudioLib.doorLarge_01_F3, false, 50, 70);
		rotatorKey1.soundSlide = new Sound(AudioLib.rockSlide_07_F3, false, 50, 70);
		rightRiser.soundSlide = new Sound(AudioLib.rockSlide_05_F3, false, 50, 70);
		foreach (Element e in rotatorKeyHintList)
			e.soundSlide = new Sound(AudioLib.steeringWheel, false, 50, 70);
		foreach (Element e in p4TList)
			e.soundSlide = new Sound(AudioLib.rockSlide_03_F3, false, 50, 70);
		p4Line.soundSlide = new Sound(AudioLib.rockSlide_03_F3, false, 50, 70);
		foreach (Element e in p5TList)
			e.soundSlide = new Sound(AudioLib.rockSlide_03_F3, false, 50, 70);
		foreach (Element e in p5LineList)
			e.soundSlide = new Sound(AudioLib.rockSlide_03_F3, false, 50, 70);
		// Reuses the slider arrays built for the tetris puzzles; null slots belong to pieces
		// without a slider click and are skipped.
		foreach(Element[] sliders in new[] { sliderP1, sliderP2, sliderP3, sliderP4, sliderP5 }) {
			foreach(Element slider in sliders) {
				if(slider != null)
					slider.soundCustom = new Sound(AudioLib.rockSlide_03_F3, false, 50, 70);
			}
		}

		doorLeft.soundActivate = new Sound(AudioLib.doorLarge_01_F3, false, 50, 500);





		registerPortalSounds(portalGate, portalKeyPlaced, zadnji);
		// Each entry pairs a source camera and a target camera with a sound, grouped by area as
		// the inline comments mark; the last two cover the shorter tower paths taken before
		// towerLeft is stamped.
		initMovementSounds(new CameraPairSound[] {
			new CameraPairSound(null, camMain, new Sound(AudioLib.snowWalkDeep, true, 50, 70)),
			new CameraPairSound(camMain, camStart, new Sound(AudioLib.snowRunDeep, true, 50, 70)),
			//Plank
			new CameraPairSound(camStart, camPlank, new Sound(AudioLib.snowWalkDeep, true, 50, 70)),
			//Puzzle1 to tower
			new CameraPairSound(camStart, camUp3, new Sound(AudioLib.rockRun, true, 50, 70)),
			new CameraPairSound(camUp3, camPuzzle1, new Sound(AudioLib.rockRun, true, 50, 70)),
			//Puzzle2
			new CameraPairSound(camPuzzle1, camPuzzle2, new Sound(AudioLib.snowRunDeep, true, 50, 70)),
			//Puzzle3
			new CameraPairSound(camPuzzle2, camStairsBroken, new Sound(AudioLib.rockRun, true, 50, 70)),
			new CameraPairSound(camStairsBroken, camPuzzle3, new Sound(AudioLib.rockRun, true, 50, 70)),
			//Puzzle4or5
			new CameraPairSound(camPuzzle3, camTop, new Sound(AudioLib.rockRun, true, 50, 70)),
			new CameraPairSound(camTop, camPuzzle4, new Sound(AudioLib.rockWalk, true, 50, 70)),
			new CameraPairSound(camPuzzle4, camGear, new Sound(AudioLib.rockWalk, true, 50, 70)),
			new CameraPairSound(camTop, camPuzzle5, new Sound(AudioLib.rockWalk, true, 50, 70)),
			new CameraPairSound(camTop, camGear, new Sound(AudioLib.rockWalk, true, 50, 70)),
			//elevator
			new CameraPairSound(camStart, camRightVia2, new Sound(AudioLib.rockRun, true, 50, 70)),
			new CameraPairSound(camRightVia2, camDoorRight, new Sound(AudioLib.rockRun, true, 50, 70)),
			//TowerSlider
			new CameraPairSound(camDoorRight, camElevator, new Sound(AudioLib.snowRockRun, true, 50, 70)),
			//Tetris
			new CameraPairSound(camElevator, camBasement, new Sound(AudioLib.rockWalk, true, 50, 70)),
			new CameraPairSound(camBasement, camTetris2, new Sound(AudioLib.rockWalk, true, 50, 70)),
			new CameraPairSound(camBasement, camTetris3, new Sound(AudioLib.rockWalk, true, 50, 70)),
			//Lever
			new CameraPairSound(camBasement, camBasementMid, new Sound(AudioLib.rockWalk, true, 50, 70)),
			new CameraPairSound(camElevator, camMiddleBasement, new Sound(AudioLib.rockWalk, true, 50, 70)),
			new CameraPairSound(camMiddleBasement, camLeftbasement, new Sound(AudioLib.rockWalk, true, 50, 70)),
			new CameraPairSound(camMiddleBasement, camRightbasement, new Sound(AudioLib.rockWalk, true, 50, 70)),
			//Towers
			new CameraPairSound(camStart, camRightlever, new Sound(AudioLib.snowRunDeep, true, 50, 70)),
			new CameraPairSound(camStart, camLeftLever, new Sound(AudioLib.snowRunDeep, true, 50, 70)),
			//Ending
			new CameraPairSound(camStart, camPortal, new Sound(AudioLib.snowRunDeep, true, 50, 70)),
			new CameraPairSound(camPortal, camThroughPortal, new Sound(AudioLib.rockWalk, true, 50, 70)),

			new CameraPairSound(camStart, camLeftVia3, new Sound(AudioLib.snowWalkDeep, true, 50, 70)),
			new CameraPairSound(camStart, camRightViaUp3, new Sound(AudioLib.snowWalkDeep, true, 50, 70))
			});

	}
	/// <summary>
	/// All ten puzzles see every event before the level logic runs, so the solved and animating
	/// flags checked in the Update branch already reflect this event.
	/// </summary>
	public static void processEvent(InteractionEventType type) {
		shapePuzzle1.process(type);
		shapePuzzle2.process(type);
		shapePuzzle3.process(type);
		shapePuzzle4.process(type);
		shapePuzzle5.process(type);

		tetrisPuzzle1.process(type);
		tetrisPuzzle2.process(type);
		tetrisPuzzle3.process(type);
		tetrisPuzzle4.process(type);
		tetrisPuzzle5.process(type);

		if (type == InteractionEventType.Drag || type==InteractionEventType.DragEnd) {

			// Passed to every stateOffset below so the element can treat the last drag step as
			// final.
			bool dragEnd = type == InteractionEventType.DragEnd;
			if (leverBottom.focused)
				stateOffset(leverBottom, CameraControls.difference.y, dragEnd);
			// Dragging the lift lever drives the basement machine: it may reveal note3, moves the
			// elevator and turns the gears.
			if (leverLiftZoom.focused) {
				if (!wasStamped(note3Hider)) {
					// Only counts while the lever is nearly at its left end (below 0.01) and the
					// gear is in place. Time.deltaTime is added per drag event, so after a total
					// of 5 seconds in one drag note3Hider is stamped and note3 becomes usable.
					if (leverElevator.current < 0.01f && gearMiddlePlaced.visible) {
						timeGoingLeftLever += Time.deltaTime;
						if (timeGoingLeftLever >= 5) {
							stampNow(note3Hider, 1f, 0f);
							note3.usable = true;
							timeGoingLeftLever = 0;
						}
					}
					// Releasing resets the timer, so the 5 seconds must be collected within a
					// single continuous drag.
					if (dragEnd) {
						timeGoingLeftLever = 0;
					}
				}
				// Horizontal drag with the sign flipped: moving left lowers the lever value.
				stateOffset(leverElevator, -CameraControls.difference.x, dragEnd);
				// Above 0.6 the elevator rises and below 0.4 it sinks, 0.2 per second of level
				// time, so about 0.0033 per event at 60 frames per second; between 0.4 and 0.6 it
				// stays put. Without the placed gear the elevator never moves.
				if (leverElevator.current > 0.6f && gearMiddlePlaced.visible) {
					stateOffset(elevator, LevelTime.deltaTime * 0.2f, true);
				}
				else if (leverElevator.current < 0.4f && gearMiddlePlaced.visible) {
					stateOffset(elevator, -LevelTime.deltaTime * 0.2f, true);
				}
				// The left gear turns whenever the lever is outside the 0.4 to 0.6 band, at 0.4
				// per second, forward on the low side and backward on the high side; the middle
				// and right gears follow only once the gear is placed.
				if (leverElevator.current < 0.4f) {
					stateSet(gearLeft, gearLeft.current + LevelTime.deltaTime * 0.4f, true);
					if (gearMiddlePlaced.visible) {
						float speed = LevelTime.deltaTime * 0.4f;
						stateSet(gearMiddlePlaced, gearMiddlePlaced.current + speed, true);
						stateSet(gearRight, gearRight.current + speed, true);
					}
				}
				if (leverElevator.current > 0.6f) {
					stateSet(gearLeft, gearLeft.current - LevelTime.deltaTime * 0.4f, true);
					if (gearMiddlePlaced.visible) {
						float speed = LevelTime.deltaTime * 0.4f;
						stateSet(gearMiddlePlaced, gearMiddlePlaced.current - speed, true);
						stateSet(gearRight, gearRight.current - speed, true);
					}
				}

			}
			// The remaining drag handlers turn the key dial and the four hint dials; each hint
			// drag sets its clicked flag so Update starts snapping that dial.
			if (rotatorKey1.focused) {
				dragRotate(type, rotatorKey1, true, -1, 20);
			}
			if (rotatorKeyHint1.focused) {
				stateOffset(rotatorKeyHint1, CameraControls.difference.y, dragEnd);
				rotatorKey1HintClicked = true;
			}
			if (rotatorKeyHint2.focused) {
				stateOffset(rotatorKeyHint2, CameraControls.difference.y, dragEnd);
				rotatorKey2HintClicked = true;
			}
			if (rotatorKeyHint3.focused) {
				stateOffset(rotatorKeyHint3, CameraControls.difference.y, dragEnd);
				rotatorKey3HintClicked = true;
			}
			if (rotatorKeyHint4.focused) {
				stateOffset(rotatorKeyHint4, CameraControls.difference.y, dragEnd);
				rotatorKey4HintClicked = true;
			}
		}
		// Up events handle camera moves to zoom targets, item pickups and item use.
		if (type == InteractionEventType.Up) {
			if (zoomMain.focused)
				CameraControls.pushCamera(camStart, camStartVia2, 3);
			if (plankZoom.focused)
				CameraControls.pushCamera(camPlank, (Element)null, 2);

			if (goUpLeftZoom.focused) {
				CameraControls.pushCamera(camUp3, new Element[] { camUp1, camUp2 }, 3);
			}
			if (rightHelpZoom.focused)
				CameraControls.pushCamera(camDoorRight, (Element)null, 3);
			if (letHelpZoom.focused)
				CameraControls.pushCamera(camPuzzle1, (Element)null, 3);

			if (goUpRightZoom.focused) {
				CameraControls.pushCamera(camRightVia2, new Element[] { camRightVia0, camRightVia1 }, 4);
			}
			if (leftTowerDoorZoom.focused)
				CameraControls.pushCamera(camPuzzle2, new Element[] { camTowerDoor1Via }, 3);
			if (floor1Zoom.focused)
				CameraControls.pushCamera(camStairsBroken, new Element[] { camStairsBrokenVia }, 3);
			if (afterPlankZoom.focused)
				CameraControls.pushCamera(camPuzzle3, new Element[] { camDoor2InsideVia1, camDoor2InsideVia2 }, 3);
			if (towerUpZoom.focused)
				CameraControls.pushCamera(camTop, new Element[] { camIceVia1, camIceVia2, camIceVia3 }, 3);
			if (upLeftZoom.focused)
				CameraControls.pushCamera(camPuzzle4);
			if (upMiddleZoom.focused)
				CameraControls.pushCamera(camGear);
			if (upRightZoom.focused)
				CameraControls.pushCamera(camPuzzle5);
			if (goLiftZoom.focused) {
				CameraControls.pushCamera(camElevator, new Element[] { camDoorRightVia1, camDoorRightVia12, camDoorRightVia2 }, 3);
			}
			if (basemenMiddletZoom.focused)
				CameraControls.pushCamera(camMiddleBasement, camViaLever);
			if (keyLockerZoom.focused)
				CameraControls.pushCamera(camLeftbasement);
			if (keyLockerRightZoom.focused)
				CameraControls.pushCamera(camRightbasement);
			if (basementZoom.focused)
				CameraControls.pushCamera(camBasement, new Element[] { camViaBasement }, 1.5f);
			if (badementMiddleZoom.focused)
				CameraControls.pushCamera(camBasementMid);
			if (basementLeftZoom.focused)
				CameraControls.pushCamera(camTetris2);
			if (basementRightZoom.focused)
				CameraControls.pushCamera(camTetris3);
			// Both tower zooms depend on towerLeft being stamped. Before that, the camera stops at
			// the last via camera of the full path (camLeftVia3 or camRightViaUp3); after it, that
			// via becomes a step on the way to the lever camera.
			if (towerLeftZoom.focused && wasStamped(towerLeft)) {
				CameraControls.pushCamera(camLeftLever, new Element[] { camLeftVia1, camLeftVia2, camLeftVia3 }, 3);
			}
			if (towerRightZoom.focused && wasStamped(towerLeft)) {
				CameraControls.pushCamera(camRightlever, new Element[] { camRightViaUp1, camRightViaUp2, camRightViaUp3 }, 3);
			}
			if (towerLeftZoom.focused && !wasStamped(towerLeft)) {
				CameraControls.pushCamera(camLeftVia3, new Element[] { camLeftVia1, camLeftVia2 }, 3);

			}
			if (towerRightZoom.focused && !wasStamped(towerLeft)) {
				CameraControls.pushCamera(camRightViaUp3, new Element[] { camRightViaUp1, camRightViaUp2 }, 3);
			}
			if (portalZoom.focused)
				CameraControls.pushCamera(camPortal, (Element)null, 2.5f);



			// Taking an item and solving its quest happen together; picking up item_Key has no
			// quest of its own, its quest is solved when the key is placed.
			if (item_Plank.focused) {
				CameraControls.takeItem<Items>(Items.Plank, true);
				plankZoom.usable = false;
				solveQuest("PickUpPlank");
			}
			if (item_GearPickup.focused) {
				CameraControls.takeItem<Items>(Items.Gear, true);
				solveQuest("SolvePuzzle5TakeGear");
			}
			if (item_Key.focused) {
				CameraControls.takeItem<Items>(Items.Key, true);
			}
			if (item_PortalKeyPickup.focused) {
				CameraControls.takeItem<Items>(Items.PortalKey, true);
				solveQuest("SolveCypherTakeKey");
			}

			// usingItem checks the held item's index and the target's focus together;
			// removeUsedItem then takes the item out of use so it can be placed only once.
			if (usingItem((int)Items.Plank) && plankPlace.focused) {
				CameraControls.removeUsedItem();
				afterPlankZoom.usable = true;
				plankPlaced.visible = true;
				plankPlace.usable = false;
				solveQuest("PlacePlank");
			}
			if (usingItem((int)Items.Gear) && gearPlace.focused) {
				CameraControls.removeUsedItem();
				solveQuest("PlaceGear");
				gearMiddlePlaced.visible = true;
			}
			// The key slides in through its stamp animation; Update waits for that animation to
			// end before opening doorLift.
			if (usingItem((int)Items.Key) && leftTopPlacement.focused) {
				CameraControls.removeUsedItem();
				keyPlaced.visible = true;
				//slide on and stamp
				stampNow(keyPlaced);
				solveQuest("PullHandlePlaceKey");
			}
			// Placing the portal key shows the key, the effect and zadnji; from then on clicking
			// portalGate finishes the level.
			if (usingItem((int)Items.PortalKey) && portalKeyPlace.focused) {
				CameraControls.removeUsedItem();
				portalKeyPlaced.visible = true;
				portalEffect.SetActive(true);
				zadnji.visible = true;
				solveQuest("UseKey");
			}
			if (portalGate.focused && portalKeyPlaced.visible)
				CameraControls.finishLevel(camThroughPortal);
			// Each click clears one snow layer, and only while none is animating. The checks run
			// from the last layer back to the first, so a layer stamped in this pass cannot
			// satisfy a later check in the same click: the first click stamps snow1, the next
			// snow2, the third snow3.
			if (snowMove.focused && !isAnimating(snow1) && !isAnimating(snow2) && !isAnimating(snow3)) {
				if (wasStamped(snow1) && wasStamped(snow2) && !wasStamped(snow3)) {
					stampNow(snow3, 2);
				}
				if (wasStamped(snow1) && !wasStamped(snow2)) {
					stampNow(snow2, 2);
				}
				if (!wasStamped(snow1)) {
					stampNow(snow1, 2);

				}
			}
		}
		if (type == InteractionEventType.Update) {
			// Once pushed past 0.7 the bottom lever locks and is stamped; the tower sequence below
			// starts after its animation ends.
			if (leverBottom.current > 0.7f) {
				leverBottom.usable = false;
				stampNow(leverBottom);
			}
			if (wasStamped(keyPlaced) && !isAnimating(keyPlaced)) {
				stampNow(doorLift);
				basemenMiddletZoom.usable = true;
			}
			// For shape puzzles 1 to 3 the zoom and quest are tied to the result of stampNow on
			// the door rather than to a separate wasStamped check.
			if (shapePuzzle1.solved && stampNow(doorLeft1)) {
				leftTowerDoorZoom.usable = true;
				solveQuest("SolvePuzzle1");
			}
			if (shapePuzzle2.solved && stampNow(doorTower1)) {
				floor1Zoom.usable = true;
				solveQuest("SolvePuzzle2");
			}
			if (shapePuzzle3.solved && stampNow(doorTower2)) {
				towerUpZoom.usable = true;
				upLeftZoom.usable = true;
				upMiddleZoom.usable = true;
				upRightZoom.usable = true;
				solveQuest("SolvePuzzle3");
			}
			// The wasStamped guard keeps the quest and the action camera to the pass in which the
			// door is first stamped.
			if (shapePuzzle4.solved && !wasStamped(doorPuzzleTop)) {
				stampNow(doorPuzzleTop, 0.5f, 1);
				solveQuest("SolvePuzzle4");
				CameraControls.showActionCamera(camActionUp,1f);
			}
			// Solving puzzle 5 opens both handle doors and makes the gear pickable; its quest is
			// solved only when the gear is taken.
			if (shapePuzzle5.solved && !wasStamped(handle2door1) && !wasStamped(handle2door2)) {
				stampNow(handle2door1);
				stampNow(handle2door2);
				CameraControls.showActionCamera(camPuz5Action,1f);
				item_GearPickup.usable = true;
			}

			// Waits for the puzzle's own animation to finish before opening the door and enabling
			// the lift.
			if (tetrisPuzzle1.solved && !tetrisPuzzle1.animating && stampNow(doorRight1)) {
				goLiftZoom.usable = true;
				solveQuest("SolveTetris1");
			}
			// While only one of tetris 2 and 3 is solved, the hider moves part way open. The quest
			// and action camera fire only while its value is still exactly 0, so they fire once
			// and not again after it has moved.
			if (tetrisPuzzle2.solved && !tetrisPuzzle3.solved) {
				if (bottomHider.current == 0) {
					solveQuest("SolveTetris2");
					CameraControls.showActionCamera(camActionBottom1,1f);
				}
				stateTowards(bottomHider, 0.2f, 0.2f);
			}
			//It looks better with both of them solved, but it doesn't deserve the trouble
			if (!tetrisPuzzle2.solved && tetrisPuzzle3.solved) {
				if (bottomHider.current == 0) {
					solveQuest("SolveTetris3"); 
					CameraControls.showActionCamera(camActionBottom2,1f);
				}
				stateTowards(bottomHider, 0.2f, 0.2f);
			}
			// When both are solved and settled, the quest for whichever tetris camera is current
			// is solved with a longer action camera, the hider is fully stamped and the bottom
			// lever unlocks. Example: solving 2 first marks SolveTetris2 through the partial
			// branch; solving 3 later while at camTetris3 marks SolveTetris3 here.
			if (tetrisPuzzle2.solved && !tetrisPuzzle2.animating && tetrisPuzzle3.solved && !tetrisPuzzle3.animating && !wasStamped(bottomHider)) {
				Element currentCam = CameraControls.getCurrentCamera();
				if (currentCam == camTetris2) {
					solveQuest("SolveTetris2"); 
					CameraControls.showActionCamera(camActionBottom1,2.5f);
				}
				if (currentCam == camTetris3) {
					solveQuest("SolveTetris3"); 
					CameraControls.showActionCamera(camActionBottom2,2.5f);
				}
				stampNow(bottomHider, 0.4f);
				leverBottom.usable = true;
			}

			// Runs once the lever stamp animation has ended and towerLeft is not yet stamped, then
			// opens the towers and both tower zooms.
			if (wasStamped(leverBottom) && !wasStamped(towerLeft) && !isAnimating(leverBottom)) {
				CameraControls.showActionCamera(camTowersAction,3f);
				stampNow(towerLeft, 0.4f);
				towerLeftZoom.usable = true;
				towerRightZoom.usable = true;
			}

			// While the elevator camera is current and the elevator is not at hotspot 0, the
			// camera stack is limited from here; in every other case the limit is lifted on each
			// Update.
			if (CameraControls.getCurrentCamera() == camElevator && selectedHotspot(elevator, hotspots7) != 0) {
				CameraControls.limitCameraStackFromHere();
			}
			else
				CameraControls.unlockCameraStackLimit();
			// When the lift lever is not held, it returns to hotspots3[1] at 2 per second and the
			// elevator and gears move to the hotspot pickHotspot chooses in hotspots7.
			if (!leverLiftZoom.focused) {
				moveTowardsHotspot(leverElevator, hotspots3[1], LevelTime.deltaTime * 2);
				moveTowardsHotspot(elevator, pickHotspot(elevator, hotspots7), LevelTime.deltaTime * 0.2f);
				moveTowardsHotspot(gearLeft, pickHotspot(gearLeft, hotspots7), LevelTime.deltaTime);
				moveTowardsHotspot(gearMiddlePlaced, pickHotspot(gearMiddlePlaced, hotspots7), LevelTime.deltaTime);
				moveTowardsHotspot(gearRight, pickHotspot(gearRight, hotspots7), LevelTime.deltaTime);
			}
			if (!rotatorKey1.focused) {
				moveTowardsHotspot(rotatorKey1, pickHotspot(rotatorKey1, hotspots8), LevelTime.deltaTime * 0.5f);
			}
			// Hint dials snap only after their first drag, so untouched dials keep their init
			// states.
			if (!rotatorKeyHint1.focused && rotatorKey1HintClicked) {
				moveTowardsHotspot(rotatorKeyHint1, pickHotspot(rotatorKeyHint1, hotspots9), LevelTime.deltaTime * 0.5f);
			}
			if (!rotatorKeyHint2.focused && rotatorKey2HintClicked) {
				moveTowardsHotspot(rotatorKeyHint2, pickHotspot(rotatorKeyHint2, hotspots9), LevelTime.deltaTime * 0.5f);
			}
			if (!rotatorKeyHint3.focused && rotatorKey3HintClicked) {
				moveTowardsHotspot(rotatorKeyHint3, pickHotspot(rotatorKeyHint3, hotspots9), LevelTime.deltaTime * 0.5f);
			}
			if (!rotatorKeyHint4.focused && rotatorKey4HintClicked) {
				moveTowardsHotspot(rotatorKeyHint4, pickHotspot(rotatorKeyHint4, hotspots9), LevelTime.deltaTime * 0.5f);

			}
			// The combination is hotspot 6, 7, 4 and 1 for hint dials 1 to 4 in turn; when it
			// matches, the riser opens, the portal key becomes pickable and all five dials lock.
			if (selectedHotspot(rotatorKeyHint1, hotspots9) == 6 &&
				selectedHotspot(rotatorKeyHint2, hotspots9) == 7 &&
				selectedHotspot(rotatorKeyHint3, hotspots9) == 4 &&
				selectedHotspot(rotatorKeyHint4, hotspots9) == 1) {
				stampNow(rightRiser);
				item_PortalKeyPickup.usable = true;
				rotatorKey1.usable = false;
				rotatorKeyHint1.usable = false;
				rotatorKeyHint2.usable = false;
				rotatorKeyHint3.usable = false;
				rotatorKeyHint4.usable = false;
			}


			// Counts solved tetris puzzles 4 and 5 so that one solved puzzle opens the gate part
			// way and both open it fully.
			int solvedTetris = 0;
			if (tetrisPuzzle4.solved) solvedTetris++;
			if (tetrisPuzzle5.solved) solvedTetris++;
			// With one solved, both gate doors move towards 0.1. The action camera and quest fire
			// only while both doors are still at 0, and the quest is Left if the current camera is
			// camLeftLever, otherwise Right.
			if (solvedTetris == 1) {
				if (doorLeft.current == 0 && doorRight.current == 0) {
					CameraControls.showActionCamera(camGateAction, 0.7f);
					if (CameraControls.getCurrentCamera() == camLeftLever)
						solveQuest("SolveTetrisLeft");
					else
						solveQuest("SolveTetrisRight");
				}
				stateTowards(doorLeft, 0.1f, 1f);
				stateTowards(doorRight, 0.1f, 1f);
			}
			// With both solved, the quest for the current side is solved if neither door is
			// stamped yet, then both doors are stamped and the portal zoom unlocks. Example:
			// solving left first gives SolveTetrisLeft in the one-solved branch; solving right
			// later at camRightlever gives SolveTetrisRight here.
			if (solvedTetris == 2) {
				if (!wasStamped(doorLeft) && !wasStamped(doorRight)) {
					CameraControls.showActionCamera(camGateAction,0.7f);
					if (CameraControls.getCurrentCamera() == camLeftLever)
						solveQuest("SolveTetrisLeft");
					else
						solveQuest("SolveTetrisRight");
				}
				stampNow(doorLeft);
				stampNow(doorRight);
				portalZoom.usable = true;
			}
			// Only after all three snow layers are stamped and have finished animating does the
			// snow zoom lock and the plank become pickable.
			if (wasStamped(snow1) && wasStamped(snow2) && wasStamped(snow3) && !isAnimating(snow1) && !isAnimating(snow2) && !isAnimating(snow3)) {
				snowMove.usable = false;
				item_Plank.usable = true;
			}

		}

	}
}
