/*
 * Runs one game level built on LevelBase60. init wires scene elements into three slide puzzles,
 * three joined rotation puzzles, two items, the quests, camera types and sounds. processEvent then
 * handles every interaction event: it feeds the puzzles, drags levers, handles taps on zooms and
 * items, and on Update advances a cart along waypoint lists. When a puzzle reports solved, the
 * Update branch stamps doors and solves quests, and those stamps in turn unlock later zooms,
 * puzzles and cart gates. All state lives in static fields shared by these methods; save and load
 * stream it in one fixed order, and load expects init to have built the puzzles and the docks
 * array first.
 */
using System.IO;
using UnityEngine;

public class Level60 : LevelBase60
{
	/// <summary>
	/// Item slots handed to initItems by type; processEvent casts these values to int as the item
	/// indices for takeItem and usingItem.
	/// </summary>
	private enum Items
	{
		Handle,
		Key
	}

	/// <summary>
	/// Quest ids passed twice to initQuests; processEvent solves each one by the same literal
	/// string through solveQuest, so renaming an entry means renaming its call as well.
	/// </summary>
	private static string[] quests = new string[]
	{
		"SolveSlide1",
		"SolveSlide2",
		"OpenCartDoorAndSetCart",
		"SolveRotation1",
		"SolveRotation2",
		"SolveRotation3AndGetPortalKey",
		"RiseTrack1",
		"OpenTempleGate",
		"SolveSlide3",
		"GetHandle",
		"RiseTrack2",
		"UsePortalKey"
	};

	/// <summary>
	/// Scene object looked up by name in init and kept inactive until the portal key is placed.
	/// </summary>
	private static GameObject portalEffect;

	private static ParticleSystem pParticlesSnowDrop;

	/// <summary>
	/// Seconds the secret hint must stay visible at waypoint 12 before the secret platform drops.
	/// canMoveForward also compares the waypoint index with this constant, so the gate at index 10
	/// moves with it.
	/// </summary>
	private const int SECRET_LOOKING_TIME = 10;

	/// <summary>
	/// Its isVisible flag is polled each Update while the cart camera is active.
	/// </summary>
	private static Renderer secretHintRenderer;

	/// <summary>
	/// Hotspot set from regularHotspots(2); its entry 1 is where released levers are pulled back
	/// to, and pickHotspot on it snaps the cart lever.
	/// </summary>
	private static Hotspot[] hotspot3;

	/// <summary>
	/// Hotspot set from regularHotspots(6); rotating track platforms snap to its entries, and the
	/// cart gates test which index a platform sits at.
	/// </summary>
	private static Hotspot[] hotspot6;

	/// <summary>
	/// The slide puzzles are played strictly in order: processEvent feeds events only to the first
	/// one that is not yet solved.
	/// </summary>
	private static SlidePuzzle slide1;

	private static SlidePuzzle slide2;

	private static SlidePuzzle slide3;

	/// <summary>
	/// The rotation puzzles also run in order; rot3 additionally needs temple1p2Blocker stamped,
	/// which happens when rot2 is solved.
	/// </summary>
	private static JoinedRotationPuzzle rot1;

	private static JoinedRotationPuzzle rot2;

	private static JoinedRotationPuzzle rot3;

	/// <summary>
	/// Set on the first frame the cart actually moves. Until then the start lever may still turn
	/// roPlatformStart, and backward movement on the standard route is refused.
	/// </summary>
	private static bool cartInitialMoved;

	/// <summary>
	/// Index of the waypoint the cart is heading for, within the list chosen by currentCartRoute;
	/// updateWp clamps it to that list.
	/// </summary>
	private static int currentCartWP;

	/// <summary>
	/// Selects the waypoint list: Standard uses wpList, A uses wpaList and B uses wpbList.
	/// </summary>
	private static Level60.Route currentCartRoute;

	/// <summary>
	/// Pose of camCart on the previous moving frame, used to carry Camera.main along with the cart;
	/// a zero position means no pose has been recorded yet.
	/// </summary>
	private static Quaternion camInsideCartPastFrameRot;

	private static Vector3 camInsideCartPastFramePos;

	/// <summary>
	/// Waypoints, matched by reference, at which the cart pauses until the cart lever is grabbed
	/// again.
	/// </summary>
	private static Element[] docks;

	/// <summary>
	/// Set when the cart reaches a dock waypoint; it cancels movement until cartControl is focused,
	/// which clears it.
	/// </summary>
	private static bool slowDownForDock;

	/// <summary>
	/// True once the ladder zoom has played its multi-stop camera flight, so later visits push
	/// camPlatforms2 directly.
	/// </summary>
	private static bool cameraRotateAnimationShown;

	/// <summary>
	/// Timer for the back button that is hidden during that flight; init sets it to -1, stampTimer
	/// starts it, and waitForTimer checks it against 7 seconds.
	/// </summary>
	private static float dEnableBackButton;

	/// <summary>
	/// Becomes true only when the Key item is used on portalKeyPlace; tapping portalGate finishes
	/// the level only after that.
	/// </summary>
	private static bool portalGateUsable;

	/// <summary>
	/// 0 before the track drop, 1 while the cart is forced forward through the drop, 2 once it has
	/// reached wp9. In state 2 the standard route skips waypoint index 4.
	/// </summary>
	private static int cartFallingState;

	/// <summary>
	/// Seconds accumulated while the hint stays visible at waypoint 12; reset to 0 as soon as any
	/// condition fails.
	/// </summary>
	private static float secretLookingAtHint;

	/// <summary>
	/// Guards the OpenCartDoorAndSetCart quest so it is solved once.
	/// </summary>
	private static bool questCartSet;

	/// <summary>
	/// Direction of the previous updateWp call: 0 forward, 1 back, -1 before any call. A change of
	/// direction moves the target one step at once instead of waiting for the cart to reach the old
	/// target.
	/// </summary>
	private static int lastMove = -1;

	/// <summary>
	/// A and B are branch lists entered from the standard route at indices 15 to 18 and 43 to 47.
	/// Backing off their index 0 returns to standard indices 15 and 43.
	/// </summary>
	private enum Route
	{
		Standard,
		A,
		B
	}

	/// <summary>
	/// Reads fields in exactly the order save writes them; a change to one must be mirrored in the
	/// other, or every later value shifts. The puzzle objects and docks must already exist from
	/// init, because load fills them in place rather than creating them.
	/// </summary>
	public static void load(BinaryReader reader)
	{
		Level60.slide1.load(reader);
		Level60.slide2.load(reader);
		Level60.slide3.load(reader);
		Level60.rot1.load(reader);
		Level60.rot2.load(reader);
		Level60.rot3.load(reader);
		Level60.cartInitialMoved = reader.ReadBoolean();
		Level60.currentCartWP = reader.ReadInt32();
		// Stored as its int value, so reordering Route would remap saved values.
		Level60.currentCartRoute = (Level60.Route)reader.ReadInt32();
		Level60.camInsideCartPastFrameRot = UnityUtils.readQuaternion(reader);
		Level60.camInsideCartPastFramePos = UnityUtils.readVector3(reader);
		// A count of -1 marks a docks array that was null at save time, and then the array built
		// by init is kept. Otherwise entries go into the existing array, which must hold at least
		// dockCount slots; init makes three.
		int dockCount = reader.ReadInt32();
		if (dockCount != -1)
		{
			for (int i = 0; i < dockCount; i++)
			{
				Level60.docks[i] = CameraControls.readElement(reader);
			}
		}
		Level60.slowDownForDock = reader.ReadBoolean();
		Level60.cameraRotateAnimationShown = reader.ReadBoolean();
		Level60.dEnableBackButton = reader.ReadSingle();
		Level60.portalGateUsable = reader.ReadBoolean();
		Level60.cartFallingState = reader.ReadInt32();
		Level60.secretLookingAtHint = reader.ReadSingle();
		Level60.questCartSet = reader.ReadBoolean();
		Level60.lastMove = reader.ReadInt32();
	}

	/// <summary>
	/// Mirror of load; keep the field order identical in both.
	/// </summary>
	public static void save(BinaryWriter writer)
	{
		Level60.slide1.save(writer);
		Level60.slide2.save(writer);
		Level60.slide3.save(writer);
		Level60.rot1.save(writer);
		Level60.rot2.save(writer);
		Level60.rot3.save(writer);
		writer.Write(Level60.cartInitialMoved);
		writer.Write(Level60.currentCartWP);
		writer.Write((int)Level60.currentCartRoute);
		UnityUtils.writeQuaternion(writer, Level60.camInsideCartPastFrameRot);
		UnityUtils.writeVector3(writer, Level60.camInsideCartPastFramePos);
		if (Level60.docks == null)
		{
			writer.Write(-1);
		}
		else
		{
			writer.Write(Level60.docks.Length);
			for (int i = 0; i < Level60.docks.Length; i++)
			{
				CameraControls.writeElement(writer, Level60.docks[i]);
			}
		}
		writer.Write(Level60.slowDownForDock);
		writer.Write(Level60.cameraRotateAnimationShown);
		writer.Write(Level60.dEnableBackButton);
		writer.Write(Level60.portalGateUsable);
		writer.Write(Level60.cartFallingState);
		writer.Write(Level60.secretLookingAtHint);
		writer.Write(Level60.questCartSet);
		writer.Write(Level60.lastMove);
	}

	/// <summary>
	/// Resets every static field and builds the level. It must run before load or processEvent,
	/// which dereference the puzzles, hotspots, docks and scene objects created here.
	/// </summary>
	public static void init()
	{
		LevelBase60.initLevel();
		LevelBase.initQuests(Level60.quests, Level60.quests);
		// Hotspot sets used by every snap-to-position call below and in processEvent.
		Level60.hotspot3 = LevelBase.regularHotspots(2);
		Level60.hotspot6 = LevelBase.regularHotspots(6);
		Level60.questCartSet = false;
		// Offsets and pickup elements are listed in Items enum order: Handle goes with
		// item_handle, Key with portalKeyPickup.
		LevelBase.initItems(typeof(Level60.Items), new ItemTransformOffset[]
		{
			new ItemTransformOffset(0f, 0f, 0f, 143.2f, 20.3f, -31.8f, 15f),
			new ItemTransformOffset(0f, 0f, 0f, 35.8f, -111.7f, -97.8f, 14f)
		}, new Element[]
		{
			LevelBase60.item_handle,
			LevelBase60.portalKeyPickup
		});
		CameraControls.setElementAxis(LevelBase60.roPlatformStart, Vector3.forward);
		// Target, committed and current start at 0.5, between the 0.4 and 0.6 thresholds that
		// rotateTracks reads, so the start platform does not turn until the lever is dragged.
		LevelBase60.leverStartRotator2.target = (LevelBase60.leverStartRotator2.commited = (LevelBase60.leverStartRotator2.current = 0.5f));
		// The cart stays unusable until slide2 is solved in the Update branch.
		LevelBase60.cart.usable = false;
		LevelBase60.cartControl.dragPriority = true;
		// Starting at 0.5 keeps the cart still, since movement needs a value above 0.6 or below
		// 0.4.
		LevelBase60.cartControl.target = (LevelBase60.cartControl.commited = (LevelBase60.cartControl.current = 0.5f));
		Level60.currentCartWP = 0;
		Level60.cartFallingState = 0;
		Level60.currentCartRoute = Level60.Route.Standard;
		Level60.cartInitialMoved = false;
		Level60.camInsideCartPastFrameRot = Quaternion.identity;
		Level60.camInsideCartPastFramePos = Vector3.zero;
		Level60.slowDownForDock = false;
		// Three dock waypoints; updateWp compares waypoints against these by reference.
		Level60.docks = new Element[]
		{
			LevelBase60.wp14,
			LevelBase60.wp38,
			LevelBase60.wp58
		};
		for (int i = 0; i < LevelBase60.roPlatformList.Length; i++)
		{
			CameraControls.setElementAxis(LevelBase60.roPlatformList[i], Vector3.forward);
		}
		// platforms2rotatorList is indexed by the same i, so it must be at least as long as
		// ro2PlatformList.
		for (int i = 0; i < LevelBase60.ro2PlatformList.Length; i++)
		{
			CameraControls.setElementAxis(LevelBase60.ro2PlatformList[i], Vector3.forward);
			LevelBase60.platforms2rotatorList[i].dragPriority = true;
		}
		LevelBase60.goPortZoom.usable = true;
		LevelBase.stateSet(LevelBase60.gatePortOut, 1f, false);
		LevelBase.stateSet(LevelBase60.doorBig2, 1f, false);
		// Slide grid 1, indexed [row][column]. GridMark values combine with |, and SliderPath
		// together with Goal marks the target cell. Only row 2 carries SliderPath, and it ends in
		// Goal at (2, 4).
		SlidePuzzle.GridMark[][] gridMarks = new SlidePuzzle.GridMark[][]
		{
			new SlidePuzzle.GridMark[]
			{
				SlidePuzzle.GridMark.Wall,
				SlidePuzzle.GridMark.Empty,
				SlidePuzzle.GridMark.Wall,
				SlidePuzzle.GridMark.Empty,
				SlidePuzzle.GridMark.Wall
			},
			new SlidePuzzle.GridMark[]
			{
				SlidePuzzle.GridMark.Wall,
				SlidePuzzle.GridMark.Empty,
				SlidePuzzle.GridMark.Wall,
				SlidePuzzle.GridMark.Empty,
				SlidePuzzle.GridMark.Wall
			},
			new SlidePuzzle.GridMark[]
			{
				SlidePuzzle.GridMark.Empty | SlidePuzzle.GridMark.SliderPath,
				SlidePuzzle.GridMark.Empty | SlidePuzzle.GridMark.SliderPath,
				SlidePuzzle.GridMark.Empty | SlidePuzzle.GridMark.SliderPath,
				SlidePuzzle.GridMark.Empty | SlidePuzzle.GridMark.SliderPath,
				SlidePuzzle.GridMark.Empty | SlidePuzzle.GridMark.SliderPath | SlidePuzzle.GridMark.Goal
			},
			new SlidePuzzle.GridMark[]
			{
				SlidePuzzle.GridMark.Wall,
				SlidePuzzle.GridMark.Wall,
				SlidePuzzle.GridMark.Empty,
				SlidePuzzle.GridMark.Wall,
				SlidePuzzle.GridMark.Wall
			},
			new SlidePuzzle.GridMark[]
			{
				SlidePuzzle.GridMark.Wall,
				SlidePuzzle.GridMark.Wall,
				SlidePuzzle.GridMark.Empty,
				SlidePuzzle.GridMark.Wall,
				SlidePuzzle.GridMark.Wall
			}
		};
		// Same shape as gridMarks, giving the scene element for each cell; in this grid null
		// stands exactly at the Wall cells.
		Element[][] initElementsGrid = new Element[][]
		{
			new Element[]
			{
				null,
				LevelBase60.empPuzzle1_1,
				null,
				LevelBase60.empPuzzle1_2,
				null
			},
			new Element[]
			{
				null,
				LevelBase60.empPuzzle1_3,
				null,
				LevelBase60.empPuzzle1_4,
				null
			},
			new Element[]
			{
				LevelBase60.empPuzzle1_5,
				LevelBase60.empPuzzle1_6,
				LevelBase60.empPuzzle1_7,
				LevelBase60.empPuzzle1_8,
				LevelBase60.empPuzzle1_9
			},
			new Element[]
			{
				null,
				null,
				LevelBase60.empPuzzle1_10,
				null,
				null
			},
			new Element[]
			{
				null,
				null,
				LevelBase60.empPuzzle1_11,
				null,
				null
			}
		};
		// Each piece is given a row and column of the grid. The goal mover starts at (2, 0), the
		// left end of the SliderPath row whose right end is Goal, and three movers fill (2, 1) to
		// (2, 3) between them.
		SlidePuzzle.DragObject[] slide1Pieces = new SlidePuzzle.DragObject[]
		{
			new SlidePuzzle.DragObject(LevelBase60.puzzle1GoalMover, 2, 0),
			new SlidePuzzle.DragObject(LevelBase60.puzzle1Mover1, 2, 1),
			new SlidePuzzle.DragObject(LevelBase60.puzzle1Mover2, 2, 2),
			new SlidePuzzle.DragObject(LevelBase60.puzzle1Mover3, 2, 3)
		};
		Level60.slide1 = new SlidePuzzle(gridMarks, initElementsGrid, slide1Pieces, LevelBase60.puzzle1GoalMover);
		for (int i = 0; i < slide1Pieces.Length; i++)
		{
			// Every piece of a slide puzzle shares the same slide sound; the same loop follows
			// each puzzle.
			slide1Pieces[i].dragElement.soundCustom = new Sound(AudioLib.rockSlide_04_F3, false);
		}
		// Slide grid 2 has 5 rows by 2 columns. Column 1 is the SliderPath running from Goal at
		// (0, 1) down to (4, 1), where the goal mover starts. Cell (2, 1) is both Wall and
		// SliderPath.
		gridMarks = new SlidePuzzle.GridMark[][]
		{
			new SlidePuzzle.GridMark[]
			{
				SlidePuzzle.GridMark.Wall,
				SlidePuzzle.GridMark.Empty | SlidePuzzle.GridMark.SliderPath | SlidePuzzle.GridMark.Goal
			},
			new SlidePuzzle.GridMark[]
			{
				SlidePuzzle.GridMark.Empty,
				SlidePuzzle.GridMark.Empty | SlidePuzzle.GridMark.SliderPath
			},
			new SlidePuzzle.GridMark[]
			{
				SlidePuzzle.GridMark.Empty,
				SlidePuzzle.GridMark.Wall | SlidePuzzle.GridMark.SliderPath
			},
			new SlidePuzzle.GridMark[]
			{
				SlidePuzzle.GridMark.Empty,
				SlidePuzzle.GridMark.Empty | SlidePuzzle.GridMark.SliderPath
			},
			new SlidePuzzle.GridMark[]
			{
				SlidePuzzle.GridMark.Wall,
				SlidePuzzle.GridMark.Empty | SlidePuzzle.GridMark.SliderPath
			}
		};
		// Places empPuzzle2_hole at the Wall|SliderPath cell (2, 1).
		Element[][] initElementsGrid2 = new Element[][]
		{
			new Element[]
			{
				null,
				LevelBase60.empPuzzle2_1
			},
			new Element[]
			{
				LevelBase60.empPuzzle2_3,
				LevelBase60.empPuzzle2_2
			},
			new Element[]
			{
				LevelBase60.empPuzzle2_4,
				LevelBase60.empPuzzle2_hole
			},
			new Element[]
			{
				LevelBase60.empPuzzle2_5,
				LevelBase60.empPuzzle2_6
			},
			new Element[]
			{
				null,
				LevelBase60.empPuzzle2_7
			}
		};
		// The goal mover starts at the bottom of column 1; the other movers sit at (3, 0), (2, 0),
		// (1, 0) and (1, 1).
		SlidePuzzle.DragObject[] slide2Pieces = new SlidePuzzle.DragObject[]
		{
			new SlidePuzzle.DragObject(LevelBase60.puzzle2GoalMover, 4, 1),
			new SlidePuzzle.DragObject(LevelBase60.puzzle2Mover4, 3, 0),
			new SlidePuzzle.DragObject(LevelBase60.puzzle2Mover3, 2, 0),
			new SlidePuzzle.DragObject(LevelBase60.puzzle2Mover2, 1, 0),
			new SlidePuzzle.DragObject(LevelBase60.puzzle2Mover1, 1, 1)
		};
		Level60.slide2 = new SlidePuzzle(gridMarks, initElementsGrid2, slide2Pieces, LevelBase60.puzzle2GoalMover);
		for (int i = 0; i < slide2Pieces.Length; i++)
		{
			slide2Pieces[i].dragElement.soundCustom = new Sound(AudioLib.rockSlide_04_F3, false);
		}
		// In slide grid 3, row 0 is the SliderPath from the goal mover's start at (0, 0) to Goal
		// at (0, 4). Column 2 carries BlockerA flags with BlockerAPivot at (2, 2) and crosses that
		// path at (0, 2).
		gridMarks = new SlidePuzzle.GridMark[][]
		{
			new SlidePuzzle.GridMark[]
			{
				SlidePuzzle.GridMark.Empty | SlidePuzzle.GridMark.SliderPath,
				SlidePuzzle.GridMark.Wall | SlidePuzzle.GridMark.SliderPath,
				SlidePuzzle.GridMark.Wall | SlidePuzzle.GridMark.SliderPath | SlidePuzzle.GridMark.BlockerA,
				SlidePuzzle.GridMark.Wall | SlidePuzzle.GridMark.SliderPath,
				SlidePuzzle.GridMark.Empty | SlidePuzzle.GridMark.SliderPath | SlidePuzzle.GridMark.Goal
			},
			new SlidePuzzle.GridMark[]
			{
				SlidePuzzle.GridMark.Empty,
				SlidePuzzle.GridMark.Wall,
				SlidePuzzle.GridMark.Wall | SlidePuzzle.GridMark.BlockerA,
				SlidePuzzle.GridMark.Wall,
				SlidePuzzle.GridMark.Empty
			},
			new SlidePuzzle.GridMark[]
			{
				SlidePuzzle.GridMark.Empty,
				SlidePuzzle.GridMark.Wall,
				SlidePuzzle.GridMark.Wall | SlidePuzzle.GridMark.BlockerAPivot,
				SlidePuzzle.GridMark.Wall,
				SlidePuzzle.GridMark.Empty
			},
			new SlidePuzzle.GridMark[]
			{
				SlidePuzzle.GridMark.Empty,
				SlidePuzzle.GridMark.Empty,
				SlidePuzzle.GridMark.Wall | SlidePuzzle.GridMark.BlockerA,
				SlidePuzzle.GridMark.Empty,
				SlidePuzzle.GridMark.Empty
			},
			new SlidePuzzle.GridMark[]
			{
				SlidePuzzle.GridMark.Wall,
				SlidePuzzle.GridMark.Empty,
				SlidePuzzle.GridMark.Empty | SlidePuzzle.GridMark.BlockerA,
				SlidePuzzle.GridMark.Empty,
				SlidePuzzle.GridMark.Wall
			}
		};
		Element[][] initElementsGrid3 = new Element[][]
		{
			new Element[]
			{
				LevelBase60.empPuzzle3_1,
				LevelBase60.empPuzzle3_5,
				LevelBase60.empPuzzle3_9,
				LevelBase60.empPuzzle3_11,
				LevelBase60.empPuzzle3_15
			},
			new Element[]
			{
				LevelBase60.empPuzzle3_2,
				LevelBase60.empPuzzle3_6,
				null,
				LevelBase60.empPuzzle3_12,
				LevelBase60.empPuzzle3_16
			},
			new Element[]
			{
				LevelBase60.empPuzzle3_3,
				null,
				null,
				null,
				LevelBase60.empPuzzle3_17
			},
			new Element[]
			{
				LevelBase60.empPuzzle3_4,
				LevelBase60.empPuzzle3_7,
				null,
				LevelBase60.empPuzzle3_13,
				LevelBase60.empPuzzle3_18
			},
			new Element[]
			{
				null,
				LevelBase60.empPuzzle3_8,
				LevelBase60.empPuzzle3_10,
				LevelBase60.empPuzzle3_14,
				null
			}
		};
		SlidePuzzle.DragObject[] slide3Pieces = new SlidePuzzle.DragObject[]
		{
			new SlidePuzzle.DragObject(LevelBase60.puzzle3GoalMover, 0, 0),
			new SlidePuzzle.DragObject(LevelBase60.puzzle3Mover1, 4, 1),
			new SlidePuzzle.DragObject(LevelBase60.puzzle3Mover2, 4, 3)
		};
		// Passed only to slide3, as its fifth constructor argument; its axis is set to up, unlike
		// the forward axis of the track and rotation parts.
		Element[] rotatingPlaster = new Element[]
		{
			LevelBase60.puzzle3RotatingPlaster
		};
		for (int i = 0; i < rotatingPlaster.Length; i++)
		{
			CameraControls.setElementAxis(rotatingPlaster[i], Vector3.up);
		}
		Level60.slide3 = new SlidePuzzle(gridMarks, initElementsGrid3, slide3Pieces, LevelBase60.puzzle3GoalMover, rotatingPlaster);
		for (int i = 0; i < slide3Pieces.Length; i++)
		{
			slide3Pieces[i].dragElement.soundCustom = new Sound(AudioLib.rockSlide_04_F3, false);
		}
		// 2 by 2 grid whose entries keep the enum's default value; rot2 and rot3 set Normal or
		// Inverse for each cell instead.
		JoinedRotationPuzzle.RotationGrid[][] grid = new JoinedRotationPuzzle.RotationGrid[][]
		{
			new JoinedRotationPuzzle.RotationGrid[2],
			new JoinedRotationPuzzle.RotationGrid[2]
		};
		// One row of two rotating elements per grid row, matching the grid's shape.
		Element[][] rotationGroups = new Element[][]
		{
			new Element[]
			{
				LevelBase60.p1rot1,
				LevelBase60.p1rot2
			},
			new Element[]
			{
				LevelBase60.p1rot3,
				LevelBase60.p1rot4
			}
		};
		// Four blocker rows for a 2-row grid; rot3 below has five for three rows, so each puzzle
		// gets two more blocker rows than grid rows.
		Element[][] blockerLists = new Element[][]
		{
			new Element[]
			{
				LevelBase60.p1bTop1,
				LevelBase60.p1bTop2
			},
			new Element[]
			{
				LevelBase60.p1bLeft1,
				LevelBase60.p1bRight1
			},
			new Element[]
			{
				LevelBase60.p1bLeft2,
				LevelBase60.p1bRight2
			},
			new Element[]
			{
				LevelBase60.p1bBot1,
				LevelBase60.p1bBot2
			}
		};
		// Same shape as the grid, one width for each rotating element.
		float[][] goalWidths = new float[][]
		{
			new float[]
			{
				0.25f,
				0.25f
			},
			new float[]
			{
				0.75f,
				0.75f
			}
		};
		// Every rotating element gets its forward axis before the puzzle is built from it.
		for (int i = 0; i < rotationGroups.Length; i++)
		{
			for (int j = 0; j < rotationGroups[i].Length; j++)
			{
				CameraControls.setElementAxis(rotationGroups[i][j], Vector3.forward);
			}
		}
		Level60.rot1 = new JoinedRotationPuzzle(grid, rotationGroups, blockerLists, goalWidths);
		grid = new JoinedRotationPuzzle.RotationGrid[][]
		{
			new JoinedRotationPuzzle.RotationGrid[]
			{
				JoinedRotationPuzzle.RotationGrid.Inverse,
				JoinedRotationPuzzle.RotationGrid.Normal
			},
			new JoinedRotationPuzzle.RotationGrid[]
			{
				JoinedRotationPuzzle.RotationGrid.Normal,
				JoinedRotationPuzzle.RotationGrid.Inverse
			}
		};
		rotationGroups = new Element[][]
		{
			new Element[]
			{
				LevelBase60.p2rotLeft1,
				LevelBase60.p2rotRight1
			},
			new Element[]
			{
				LevelBase60.p2rotLeft2,
				LevelBase60.p2rotRight2
			}
		};
		blockerLists = new Element[][]
		{
			new Element[]
			{
				LevelBase60.p2bTop1,
				LevelBase60.p2bTop2
			},
			new Element[]
			{
				LevelBase60.p2bLeft1,
				LevelBase60.p2bRight1
			},
			new Element[]
			{
				LevelBase60.p2bLeft2,
				LevelBase60.p2bRight2
			},
			new Element[]
			{
				LevelBase60.p2bBot1,
				LevelBase60.p2bBot2
			}
		};
		goalWidths = new float[][]
		{
			new float[]
			{
				0.75f,
				0.25f
			},
			new float[]
			{
				0.75f,
				0.25f
			}
		};
		for (int i = 0; i < rotationGroups.Length; i++)
		{
			for (int j = 0; j < rotationGroups[i].Length; j++)
			{
				CameraControls.setElementAxis(rotationGroups[i][j], Vector3.forward);
			}
		}
		Level60.rot2 = new JoinedRotationPuzzle(grid, rotationGroups, blockerLists, goalWidths);
		grid = new JoinedRotationPuzzle.RotationGrid[][]
		{
			new JoinedRotationPuzzle.RotationGrid[]
			{
				JoinedRotationPuzzle.RotationGrid.Inverse,
				JoinedRotationPuzzle.RotationGrid.Normal
			},
			new JoinedRotationPuzzle.RotationGrid[]
			{
				JoinedRotationPuzzle.RotationGrid.Normal,
				JoinedRotationPuzzle.RotationGrid.Inverse
			},
			new JoinedRotationPuzzle.RotationGrid[]
			{
				JoinedRotationPuzzle.RotationGrid.Inverse,
				JoinedRotationPuzzle.RotationGrid.Normal
			}
		};
		rotationGroups = new Element[][]
		{
			new Element[]
			{
				LevelBase60.p3rotLeft1,
				LevelBase60.p3rotRight1
			},
			new Element[]
			{
				LevelBase60.p3rotRight2,
				LevelBase60.p3rotLeft2
			},
			new Element[]
			{
				LevelBase60.p3rotLeft3,
				LevelBase60.p3rotRight3
			}
		};
		blockerLists = new Element[][]
		{
			new Element[]
			{
				LevelBase60.p3bTop1,
				LevelBase60.p3bTop2
			},
			new Element[]
			{
				LevelBase60.p3bLeft1,
				LevelBase60.p3bRight1
			},
			new Element[]
			{
				LevelBase60.p3bLeft2,
				LevelBase60.p3bRight2
			},
			new Element[]
			{
				LevelBase60.p3bLeft3,
				LevelBase60.p3bRight3
			},
			new Element[]
			{
				LevelBase60.p3bBot1,
				LevelBase60.p3bBot2
			}
		};
		goalWidths = new float[][]
		{
			new float[]
			{
				0.5f,
				0.25f
			},
			new float[]
			{
				0.75f,
				0.5f
			},
			new float[]
			{
				0.5f,
				0.25f
			}
		};
		for (int i = 0; i < rotationGroups.Length; i++)
		{
			for (int j = 0; j < rotationGroups[i].Length; j++)
			{
				CameraControls.setElementAxis(rotationGroups[i][j], Vector3.forward);
			}
		}
		Level60.rot3 = new JoinedRotationPuzzle(grid, rotationGroups, blockerLists, goalWidths);
		// The fifth platform rotator stays hidden until the Handle item is used on handlePlace;
		// its track platform starts at 0.5.
		LevelBase60.platforms2rotator5.visible = false;
		LevelBase60.ro2Platform5.current = (LevelBase60.ro2Platform5.commited = 0.5f);
		Level60.portalGateUsable = false;
		LevelBase60.portalKeyPlaced.visible = false;
		LevelBase60.zadnji.visible = false;
		// GameObject.Find looks these objects up by name, so both must exist in the loaded scene.
		Level60.portalEffect = GameObject.Find("portalF3Effect");
		Level60.portalEffect.SetActive(false);
		// The snow particles stay stopped until the cart first triggers the track drop.
		Level60.pParticlesSnowDrop = GameObject.Find("F3SnowDrop").GetComponent<ParticleSystem>();
		Level60.pParticlesSnowDrop.Stop();
		Level60.cameraRotateAnimationShown = false;
		Level60.dEnableBackButton = -1f;
		Level60.secretHintRenderer = LevelBase60.secretHint.gameObject.GetComponent<Renderer>();
		Level60.secretLookingAtHint = 0f;
		// Drag-priority elements are the levers and handles that processEvent moves by pointer
		// delta.
		LevelBase60.rotatorPlatform1.dragPriority = true;
		LevelBase60.rotatorPlatform2.dragPriority = true;
		LevelBase60.platforms2rotator1.dragPriority = true;
		LevelBase60.platforms2rotator2.dragPriority = true;
		LevelBase60.platforms2rotator3.dragPriority = true;
		LevelBase60.platforms2rotator4.dragPriority = true;
		LevelBase60.platforms2rotator5.dragPriority = true;
		LevelBase60.goBackUpLever.dragPriority = true;
		LevelBase60.camMain.cameraType = CameraType.LookX50;
		LevelBase60.camTopPlatformVia2.cameraType = CameraType.LookX50;
		LevelBase60.camPlatforms2.cameraType = CameraType.LookX100;
		LevelBase60.camCart.cameraType = CameraType.LookX200;
		LevelBase60.camTemple1Inside.cameraType = CameraType.LookX50;
		LevelBase60.camTemple2In.cameraType = CameraType.LookX50;
		LevelBase60.camFirstRotators.cameraType = CameraType.LookX100;
		LevelBase60.camCartLook.cameraType = CameraType.LookX100;
		// Starting view; the movement-sound pair with a null start below matches this first push.
		CameraControls.pushCamera(LevelBase60.camMain, null, 1f, false, false, float.NaN);
		LevelBase60.platformDownSecret.soundSlide = new Sound(AudioLib.weirdMotor, false);
		LevelBase60.goBackUpLever.soundSlide = new Sound(AudioLib.rockSlide_04_F3, false);
		LevelBase60.cartControl.soundSlide = new Sound(AudioLib.rockSlide_04_F3, false);
		LevelBase60.cart.soundCustom = new Sound(AudioLib.train, false);
		LevelBase60.puzzle2Hider.soundSlide = new Sound(AudioLib.rockSlide_05_F3, false);
		LevelBase60.doorBig0.soundSlide = new Sound(AudioLib.rockSlide_05_F3, false);
		LevelBase60.leverStartRotator.soundSlide = new Sound(AudioLib.rockSlide_04_F3, false);
		LevelBase60.doorTemple.soundSlide = new Sound(AudioLib.rockSlide_05_F3, false, 50f, 500f);
		LevelBase60.doorBig1.soundSlide = new Sound(AudioLib.rockSlide_05_F3, false, 50f, 1500f);
		LevelBase60.plankBridge1.soundActivate = new Sound(AudioLib.lever_01_F3, false, 50f, 500f);
		LevelBase60.plankBridge2.soundSlide = new Sound(AudioLib.rockSlide_05_F3, false, 50f, 1000f);
		LevelBase60.puzzleDoor1.soundSlide = new Sound(AudioLib.rockSlide_05_F3, false, 50f, 500f);
		Element[] p1bRightList = LevelBase60.p1bRightList;
		for (int i = 0; i < p1bRightList.Length; i++)
		{
			p1bRightList[i].soundActivate = new Sound(AudioLib.rockDragShort, false);
		}
		Element[] p1bTopList = LevelBase60.p1bTopList;
		for (int i = 0; i < p1bTopList.Length; i++)
		{
			p1bTopList[i].soundActivate = new Sound(AudioLib.rockDragShort, false);
		}
		Element[] p1bLeftList = LevelBase60.p1bLeftList;
		for (int i = 0; i < p1bLeftList.Length; i++)
		{
			p1bLeftList[i].soundActivate = new Sound(AudioLib.rockDragShort, false);
		}
		Element[] p1bBotList = LevelBase60.p1bBotList;
		for (int i = 0; i < p1bBotList.Length; i++)
		{
			p1bBotList[i].soundActivate = new Sound(AudioLib.rockDragShort, false);
		}
		LevelBase60.temple1p2Blocker.soundSlide = new Sound(AudioLib.rockSlide_05_F3, false);
		Element[] p2bRightList = LevelBase60.p2bRightList;
		for (int i = 0; i < p2bRightList.Length; i++)
		{
			p2bRightList[i].soundActivate = new Sound(AudioLib.rockDragShort, false);
		}
		Element[] p2bTopList = LevelBase60.p2bTopList;
		for (int i = 0; i < p2bTopList.Length; i++)
		{
			p2bTopList[i].soundActivate = new Sound(AudioLib.rockDragShort, false);
		}
		Element[] p2bLeftList = LevelBase60.p2bLeftList;
		for (int i = 0; i < p2bLeftList.Length; i++)
		{
			p2bLeftList[i].soundActivate = new Sound(AudioLib.rockDragShort, false);
		}
		Element[] p2bBotList = LevelBase60.p2bBotList;
		for (int i = 0; i < p2bBotList.Length; i++)
		{
			p2bBotList[i].soundActivate = new Sound(AudioLib.rockDragShort, false);
		}
		LevelBase60.handleDoor2.soundSlide = new Sound(AudioLib.rockSlide_04_F3, false);
		Element[] p3bRightList = LevelBase60.p3bRightList;
		for (int i = 0; i < p3bRightList.Length; i++)
		{
			p3bRightList[i].soundActivate = new Sound(AudioLib.rockDragShort, false);
		}
		Element[] p3bTopList = LevelBase60.p3bTopList;
		for (int i = 0; i < p3bTopList.Length; i++)
		{
			p3bTopList[i].soundActivate = new Sound(AudioLib.rockDragShort, false);
		}
		Element[] p3bLeftList = LevelBase60.p3bLeftList;
		for (int i = 0; i < p3bLeftList.Length; i++)
		{
			p3bLeftList[i].soundActivate = new Sound(AudioLib.rockDragShort, false);
		}
		Element[] p3bBotList = LevelBase60.p3bBotList;
		for (int i = 0; i < p3bBotList.Length; i++)
		{
			p3bBotList[i].soundActivate = new Sound(AudioLib.rockDragShort, false);
		}
		LevelBase60.doorBig2.soundSlide = new Sound(AudioLib.rockSlide_05_F3, false, 50f, 500f);
		LevelBase60.portalOpenHandle.soundSlide = new Sound(AudioLib.rockSlide_04_F3, false);
		Element[] p4bRightList = LevelBase60.p4bRightList;
		for (int i = 0; i < p4bRightList.Length; i++)
		{
			p4bRightList[i].soundActivate = new Sound(AudioLib.rockDragShort, false);
		}
		Element[] p4bTopList = LevelBase60.p4bTopList;
		for (int i = 0; i < p4bTopList.Length; i++)
		{
			p4bTopList[i].soundActivate = new Sound(AudioLib.rockDragShort, false);
		}
		Element[] p4bLeftList = LevelBase60.p4bLeftList;
		for (int i = 0; i < p4bLeftList.Length; i++)
		{
			p4bLeftList[i].soundActivate = new Sound(AudioLib.rockDragShort, false);
		}
		Element[] p4bBotList = LevelBase60.p4bBotList;
		for (int i = 0; i < p4bBotList.Length; i++)
		{
			p4bBotList[i].soundActivate = new Sound(AudioLib.rockDragShort, false);
		}
		LevelBase60.puzzle4RotatingPlaster1.soundSlide = new Sound(AudioLib.rockSlide_03_F3, false);
		LevelBase60.puzzle4RotatingPlaster2.soundSlide = new Sound(AudioLib.rockSlide_03_F3, false);
		LevelBase60.gatePortOut.soundActivate = new Sound(AudioLib.doorLarge_01_F3, false);
		LevelBase60.lever1Gate1.soundSlide = new Sound(AudioLib.rockSlide_04_F3, false);
		LevelBase60.lever2Gate1.soundSlide = new Sound(AudioLib.rockSlide_04_F3, false);
		LevelBase60.gateTemple2.soundActivate = new Sound(AudioLib.doorLarge_01_F3, false);
		LevelBase60.puzzle3RotatingPlaster.soundSlide = new Sound(AudioLib.rockSlide_03_F3, false);
		LevelBase60.ladderDoor2.soundSlide = new Sound(AudioLib.rockSlide_04_F3, false);
		LevelBase60.laddersRise.soundSlide = new Sound(AudioLib.rockSlide_05_F3, false);
		LevelBase60.leverElevator.soundSlide = new Sound(AudioLib.lever_01_F3, false);
		LevelBase60.elevator.soundSlide = new Sound(AudioLib.weirdMotor, false);
		LevelBase60.leverStartRotator2.soundSlide = new Sound(AudioLib.rockSlide_04_F3, false);
		LevelBase60.rotatorPlatform1.soundSlide = new Sound(AudioLib.rockSlide_04_F3, false);
		LevelBase60.rotatorPlatform2.soundSlide = new Sound(AudioLib.rockSlide_04_F3, false);
		LevelBase60.riserTrackHandle1.soundSlide = new Sound(AudioLib.rockSlide_04_F3, false);
		LevelBase60.risingPlatform1.soundSlide = new Sound(AudioLib.rockSlide_05_F3, false, 50f, 500f);
		LevelBase60.riserTrackHandle2.soundSlide = new Sound(AudioLib.rockSlide_04_F3, false);
		LevelBase60.risingPlatform2.soundSlide = new Sound(AudioLib.rockSlide_05_F3, false, 50f, 500f);
		LevelBase60.platforms2rotator1.soundActivate = new Sound(AudioLib.useSmall_01_F3, false);
		LevelBase60.platforms2rotator1.soundSlide = new Sound(AudioLib.rockSlide_04_F3, false);
		LevelBase60.platforms2rotator2.soundSlide = new Sound(AudioLib.rockSlide_04_F3, false);
		LevelBase60.platforms2rotator3.soundSlide = new Sound(AudioLib.rockSlide_04_F3, false);
		LevelBase60.platforms2rotator4.soundSlide = new Sound(AudioLib.rockSlide_04_F3, false);
		LevelBase60.platforms2rotator5.soundSlide = new Sound(AudioLib.rockSlide_04_F3, false);
		LevelBase60.roPlatformStart.soundSlide = new Sound(AudioLib.rockSlide_05_F3, false, 50f, 500f);
		LevelBase60.roPlatform1.soundSlide = new Sound(AudioLib.rockSlide_05_F3, false, 50f, 1000f);
		LevelBase60.roPlatform2.soundSlide = new Sound(AudioLib.rockSlide_05_F3, false, 50f, 1000f);
		LevelBase60.ro2Platform1.soundSlide = new Sound(AudioLib.rockSlide_05_F3, false, 50f, 350f);
		LevelBase60.ro2Platform2.soundSlide = new Sound(AudioLib.rockSlide_05_F3, false, 50f, 350f);
		LevelBase60.ro2Platform3.soundSlide = new Sound(AudioLib.rockSlide_05_F3, false, 50f, 350f);
		LevelBase60.ro2Platform4.soundSlide = new Sound(AudioLib.rockSlide_05_F3, false, 50f, 350f);
		LevelBase60.ro2Platform5.soundSlide = new Sound(AudioLib.rockSlide_05_F3, false, 50f, 350f);
		// Portal gate, placed key and zadnji share the portal sound set.
		LevelBase.registerPortalSounds(LevelBase60.portalGate, LevelBase60.portalKeyPlaced, LevelBase60.zadnji);
		// Footstep sounds keyed by the pair of cameras moved between; rock, snow or mixed surfaces
		// per pair.
		LevelBase.initMovementSounds(new CameraPairSound[]
		{
			new CameraPairSound(null, LevelBase60.camMain, new Sound(AudioLib.rockWalk, true)),
			new CameraPairSound(LevelBase60.camMain, LevelBase60.camPuzzle1, new Sound(AudioLib.rockWalk, true)),
			new CameraPairSound(LevelBase60.camMain, LevelBase60.camPuzzle2, new Sound(AudioLib.rockWalk, true)),
			new CameraPairSound(LevelBase60.camMain, LevelBase60.camCartLook, new Sound(AudioLib.rockWalk, true)),
			new CameraPairSound(LevelBase60.camCartLook, LevelBase60.camCart, new Sound(AudioLib.rockWalk, true)),
			new CameraPairSound(LevelBase60.camCartLook, LevelBase60.camCartLeft, new Sound(AudioLib.snowWalk, true)),
			new CameraPairSound(LevelBase60.camCartLook, LevelBase60.camCartRight, new Sound(AudioLib.snowWalk, true)),
			new CameraPairSound(LevelBase60.camCart, LevelBase60.camPuzzleDoor1, new Sound(AudioLib.rockWalk, true)),
			new CameraPairSound(LevelBase60.camCart, LevelBase60.camTopPlatformVia2, new Sound(AudioLib.snowWalk, true)),
			new CameraPairSound(LevelBase60.camTopPlatformVia2, LevelBase60.camFirstRotators, new Sound(AudioLib.rockWalk, true)),
			new CameraPairSound(LevelBase60.camTopPlatformVia2, LevelBase60.camTemple1, new Sound(AudioLib.rockWalk, true)),
			new CameraPairSound(LevelBase60.camTemple1, LevelBase60.camTemple1Inside, new Sound(AudioLib.rockWalk, true)),
			new CameraPairSound(LevelBase60.camTemple1Inside, LevelBase60.camTemplePuzzle1, new Sound(AudioLib.rockWalk, true)),
			new CameraPairSound(LevelBase60.camTemple1Inside, LevelBase60.camRightTemple1, new Sound(AudioLib.rockWalk, true)),
			new CameraPairSound(LevelBase60.camTemple1Inside, LevelBase60.camTemple1IItem, new Sound(AudioLib.rockWalk, true)),
			new CameraPairSound(LevelBase60.camCart, LevelBase60.camRisingTrack1, new Sound(AudioLib.rockWalk, true)),
			new CameraPairSound(LevelBase60.camCart, LevelBase60.camTemple2Door, new Sound(AudioLib.rockWalk, true)),
			new CameraPairSound(LevelBase60.camTemple2Door, LevelBase60.camTemple2In, new Sound(AudioLib.rockWalk, true)),
			new CameraPairSound(LevelBase60.camTemple2In, LevelBase60.camTemple2Puzzle, new Sound(AudioLib.rockWalk, true)),
			new CameraPairSound(LevelBase60.camTemple2In, LevelBase60.camPlatforms2, new Sound(AudioLib.rockWalk, true)),
			new CameraPairSound(LevelBase60.camCart, LevelBase60.camBigGate2, new Sound(AudioLib.rockWalk, true)),
			new CameraPairSound(LevelBase60.camBigGate2, LevelBase60.camBigGateInside, new Sound(AudioLib.rockWalk, true)),
			new CameraPairSound(LevelBase60.camCart, LevelBase60.camRisingTrack2, new Sound(AudioLib.rockWalk, true)),
			new CameraPairSound(LevelBase60.camCart, LevelBase60.camElevator, new Sound(AudioLib.rockWalk, true)),
			new CameraPairSound(LevelBase60.camElevator, LevelBase60.camElevatorOut, new Sound(AudioLib.rockWalk, true)),
			new CameraPairSound(LevelBase60.camElevatorOut, LevelBase60.camPortal, new Sound(AudioLib.rockWalk, true)),
			new CameraPairSound(LevelBase60.camPortal, LevelBase60.camFinish, new Sound(AudioLib.rockWalk, true)),
			new CameraPairSound(LevelBase60.camCart, LevelBase60.camCartLeft, new Sound(AudioLib.snowRockWalk, true))
		});
	}

	/// <summary>
	/// Single entry point for all interaction events. Puzzles receive every event type; Down and
	/// DragEnd move dragged levers; Up handles taps on zooms, items and item places; Update runs
	/// the per-frame logic, including door stamps after solved puzzles and cart driving.
	/// </summary>
	public static void processEvent(InteractionEventType type)
	{
		// Top of the camera stack when the event arrived; pushes and pops later in this call do
		// not change it.
		Element activeCamera = CameraControls.cameraStack[CameraControls.cameraStack.Count - 1].reference;
		if (!Level60.slide1.isSolved())
		{
			Level60.slide1.process(type);
		}
		else if (!Level60.slide2.isSolved())
		{
			Level60.slide2.process(type);
		}
		else if (!Level60.slide3.isSolved())
		{
			Level60.slide3.process(type);
		}
		if (!Level60.rot1.isSolved())
		{
			Level60.rot1.process(type);
		}
		else if (!Level60.rot2.isSolved())
		{
			Level60.rot2.process(type);
		}
		else if (!Level60.rot3.isSolved() && LevelBase.wasStamped(LevelBase60.temple1p2Blocker))
		{
			Level60.rot3.process(type);
		}
		// Each focused draggable is offset by the pointer delta times a gain, and the sign of the
		// gain sets which drag direction raises its value. isDragEnd reaches stateOffset's last
		// argument as true only on release.
		if (type == InteractionEventType.Down || type == InteractionEventType.DragEnd)
		{
			bool isDragEnd = type == InteractionEventType.DragEnd;
			if (LevelBase60.leverStartRotator.focused)
			{
				LevelBase.stateOffset(LevelBase60.leverStartRotator, CameraControls.difference.y * 0.8f, isDragEnd);
				// While the start lever is above 0 and doorBig1 is not stamped, the door creeps
				// open by 0.4 × lever × deltaTime per event; with lever 0.5 and deltaTime 0.02
				// that is 0.004. Releasing above 0.6 stamps it fully open, and Update also stamps
				// it past 0.85.
				if (LevelBase60.leverStartRotator.current > 0f && !LevelBase.wasStamped(LevelBase60.doorBig1))
				{
					LevelBase.stateOffset(LevelBase60.doorBig1, 0.4f * LevelBase60.leverStartRotator.current * LevelTime.deltaTime, true);
					if (isDragEnd && LevelBase60.doorBig1.current > 0.6f)
					{
						LevelBase.stampNow(LevelBase60.doorBig1, 1f, 0f, false);
					}
				}
			}
			if (LevelBase60.leverStartRotator2.focused)
			{
				LevelBase.stateOffset(LevelBase60.leverStartRotator2, CameraControls.difference.y * 0.8f, isDragEnd);
			}
			for (int i = 0; i < LevelBase60.rotatorPlatformList.Length; i++)
			{
				if (LevelBase60.rotatorPlatformList[i].focused)
				{
					LevelBase.stateOffset(LevelBase60.rotatorPlatformList[i], CameraControls.difference.y * 0.8f, isDragEnd);
				}
			}
			for (int i = 0; i < LevelBase60.platforms2rotatorList.Length; i++)
			{
				if (LevelBase60.platforms2rotatorList[i].focused)
				{
					LevelBase.stateOffset(LevelBase60.platforms2rotatorList[i], CameraControls.difference.y * 0.8f, isDragEnd);
				}
			}
			// Negative gain, the opposite direction to the other vertical levers. Above 0.6 the
			// Update branch drives the cart forward, and below 0.4 it drives it back.
			if (LevelBase60.cartControl.focused)
			{
				LevelBase.stateOffset(LevelBase60.cartControl, CameraControls.difference.y * -0.8f, isDragEnd);
			}
			if (LevelBase60.riserTrackHandle1.focused)
			{
				LevelBase.stateOffset(LevelBase60.riserTrackHandle1, CameraControls.difference.y * 0.8f, isDragEnd);
			}
			if (LevelBase60.riserTrackHandle2.focused)
			{
				LevelBase.stateOffset(LevelBase60.riserTrackHandle2, CameraControls.difference.y * 0.8f, isDragEnd);
			}
			// A gain of only 0.3 makes the temple door need a longer drag. Releasing past 0.6
			// stamps it open and disables it, which unlocks templeZoomInside.
			if (LevelBase60.doorTemple.focused)
			{
				LevelBase.stateOffset(LevelBase60.doorTemple, CameraControls.difference.y * 0.3f, isDragEnd);
				if (isDragEnd && LevelBase60.doorTemple.current > 0.6f)
				{
					LevelBase.stampNow(LevelBase60.doorTemple, 1f, 0f, false);
					LevelBase60.doorTemple.usable = false;
				}
			}
			// The two gate levers use opposite horizontal signs; Update opens gateTemple2 once
			// both have committed above 0.9.
			if (LevelBase60.lever2Gate1.focused)
			{
				LevelBase.stateOffset(LevelBase60.lever2Gate1, CameraControls.difference.x * -0.8f, isDragEnd);
				if (isDragEnd && LevelBase60.lever2Gate1.current > 0.6f)
				{
					LevelBase.stampNow(LevelBase60.lever2Gate1, 1f, 0f, false);
					LevelBase60.lever2Gate1.usable = false;
				}
			}
			if (LevelBase60.lever1Gate1.focused)
			{
				LevelBase.stateOffset(LevelBase60.lever1Gate1, CameraControls.difference.x * 0.8f, isDragEnd);
				if (isDragEnd && LevelBase60.lever1Gate1.current > 0.6f)
				{
					LevelBase.stampNow(LevelBase60.lever1Gate1, 1f, 0f, false);
					LevelBase60.lever1Gate1.usable = false;
				}
			}
			// The handle drags handlePort1 and handlePort2 by the same offset; releasing above 0.7
			// stamps all three and disables the handle. item_handle can be taken only once the
			// handle exceeds 0.9.
			if (LevelBase60.portalOpenHandle.focused)
			{
				LevelBase.stateOffset(LevelBase60.portalOpenHandle, -CameraControls.difference.x * 0.5f, isDragEnd);
				LevelBase.stateOffset(LevelBase60.handlePort1, -CameraControls.difference.x * 0.5f, isDragEnd);
				LevelBase.stateOffset(LevelBase60.handlePort2, -CameraControls.difference.x * 0.5f, isDragEnd);
				if (isDragEnd && LevelBase60.portalOpenHandle.current > 0.7f)
				{
					LevelBase.stampNow(LevelBase60.portalOpenHandle, 1f, 0f, false);
					LevelBase.stampNow(LevelBase60.handlePort1, 1f, 0f, false);
					LevelBase.stampNow(LevelBase60.handlePort2, 1f, 0f, false);
					LevelBase60.portalOpenHandle.usable = false;
				}
			}
			if (LevelBase60.leverElevator.focused)
			{
				LevelBase.stateOffset(LevelBase60.leverElevator, CameraControls.difference.x * -0.8f, isDragEnd);
			}
			// Releasing above 0.8 unstamps the secret platform and stamps it toward -1, sending it
			// back. While that platform is above 0.1, both cart gates refuse movement on the
			// standard route.
			if (LevelBase60.goBackUpLever.focused)
			{
				LevelBase.stateOffset(LevelBase60.goBackUpLever, CameraControls.difference.y * -0.8f, isDragEnd);
				if (isDragEnd && LevelBase60.goBackUpLever.current > 0.8f)
				{
					LevelBase.unstamp(LevelBase60.platformDownSecret);
					LevelBase.stampNow(LevelBase60.platformDownSecret, -1f, 0f, false);
				}
			}
		}
		// Taps: each focused zoom pushes its camera. Some zooms also require a prior stamp
		// (doorBig0, doorTemple, gateTemple2, laddersRise), so those areas open only after their
		// doors.
		if (type == InteractionEventType.Up)
		{
			if (LevelBase60.firstRoomZoom.focused && LevelBase.wasStamped(LevelBase60.doorBig0))
			{
				CameraControls.pushCamera(LevelBase60.camCartLook, null, 1f, false, false, float.NaN);
			}
			if (LevelBase60.puzzle1Zoom.focused)
			{
				CameraControls.pushCamera(LevelBase60.camPuzzle1, null, 1f, false, false, float.NaN);
			}
			if (LevelBase60.startBack1Zoom.focused)
			{
				CameraControls.pushCamera(LevelBase60.camCartLook, null, 1f, false, false, float.NaN);
			}
			// The side views are reached through camCartLook as a via camera.
			if (LevelBase60.startBack2Zoom.focused)
			{
				CameraControls.pushCamera(LevelBase60.camCartRight, new Element[]
				{
					LevelBase60.camCartLook
				}, 1f, false, false, false, float.NaN);
			}
			if (LevelBase60.startBack3Zoom.focused)
			{
				CameraControls.pushCamera(LevelBase60.camCartLeft, new Element[]
				{
					LevelBase60.camCartLook
				}, 1f, false, false, false, float.NaN);
			}
			if (LevelBase60.puzzle2Zoom.focused)
			{
				CameraControls.pushCamera(LevelBase60.camPuzzle2, null, 1f, false, false, float.NaN);
			}
			if (LevelBase60.leftRotatorsTopZoom.focused)
			{
				CameraControls.pushCamera(LevelBase60.camFirstRotators, null, 1f, false, false, float.NaN);
			}
			if (LevelBase60.cartEnterZoom.focused)
			{
				CameraControls.pushCamera(LevelBase60.camCart, null, 1f, false, false, float.NaN);
			}
			// Cart-side zooms count only while the cart camera is within 90 units of them; see
			// moveFromCart.
			Level60.moveFromCart(LevelBase60.bigDoor1Zoom, LevelBase60.camPuzzleDoor1, null);
			Level60.moveFromCart(LevelBase60.firstPlatformZoom, LevelBase60.camTopPlatformVia2, LevelBase60.camTopPlatformVia1);
			Level60.moveFromCart(LevelBase60.firstRiserZoom, LevelBase60.camRisingTrack1, null);
			if (LevelBase60.templeZoom.focused)
			{
				CameraControls.pushCamera(LevelBase60.camTemple1, null, 2f, false, false, float.NaN);
			}
			if (LevelBase60.templeZoomInside.focused && LevelBase.wasStamped(LevelBase60.doorTemple))
			{
				CameraControls.pushCamera(LevelBase60.camTemple1Inside, null, 1f, false, false, float.NaN);
			}
			if (LevelBase60.temple1InsideLeftZoom.focused)
			{
				CameraControls.pushCamera(LevelBase60.camTemplePuzzle1, null, 1f, false, false, float.NaN);
			}
			if (LevelBase60.temple1InsideRightZoom.focused)
			{
				CameraControls.pushCamera(LevelBase60.camRightTemple1, null, 1f, false, false, float.NaN);
			}
			if (LevelBase60.temple1InsideMidZoom.focused)
			{
				CameraControls.pushCamera(LevelBase60.camTemple1IItem, null, 1f, false, false, float.NaN);
			}
			Level60.moveFromCart(LevelBase60.temple2OutZoom, LevelBase60.camTemple2Door, null);
			if (LevelBase60.temple2InZoom.focused && LevelBase.wasStamped(LevelBase60.gateTemple2))
			{
				CameraControls.pushCamera(LevelBase60.camTemple2In, null, 1f, false, false, float.NaN);
			}
			if (LevelBase60.temple2PuzzleZoom.focused)
			{
				CameraControls.pushCamera(LevelBase60.camTemple2Puzzle, null, 1f, false, false, float.NaN);
			}
			if (LevelBase60.temple2LaddersZoom.focused && LevelBase.wasStamped(LevelBase60.laddersRise))
			{
				// The first visit plays a flight through three via cameras at 0.85 speed with the
				// back button hidden and the timer started. Later visits push the camera directly.
				if (!Level60.cameraRotateAnimationShown)
				{
					CameraControls.pushCamera(LevelBase60.camPlatforms2, new Element[]
					{
						LevelBase60.camLaddersVia2,
						LevelBase60.camPlatforms2Via1,
						LevelBase60.camPlatforms2Via2
					}, 0.85f, false, false, false, float.NaN);
					InGameUI.backButton.SetActive(false);
					LevelBase.stampTimer(ref Level60.dEnableBackButton);
					Level60.cameraRotateAnimationShown = true;
				}
				else
				{
					CameraControls.pushCamera(LevelBase60.camPlatforms2, null, 1f, false, false, float.NaN);
				}
			}
			Level60.moveFromCart(LevelBase60.secondRiserZoom, LevelBase60.camRisingTrack2, null);
			// Leaves the current view by popping rather than pushing the cart camera again.
			if (LevelBase60.backToCartZoom.focused)
			{
				CameraControls.popCamera();
			}
			Level60.moveFromCart(LevelBase60.bigGateOutZoom, LevelBase60.camBigGate2, null);
			if (LevelBase60.bigGateInZoom.focused)
			{
				CameraControls.pushCamera(LevelBase60.camBigGateInside, LevelBase60.camBigGateInsideVia, 1f, false, false, float.NaN);
			}
			Level60.moveFromCart(LevelBase60.elevatorZoom, LevelBase60.camElevator, LevelBase60.camElevatorVia1);
			if (LevelBase60.beforePortZoom.focused)
			{
				CameraControls.pushCamera(LevelBase60.camElevatorOut, null, 1f, false, false, float.NaN);
			}
			if (LevelBase60.goPortZoom.focused)
			{
				CameraControls.pushCamera(LevelBase60.camPortal, new Element[]
				{
					LevelBase60.camPortVia1,
					LevelBase60.camPortVia2
				}, 1f, false, false, false, float.NaN);
			}
			// Finishing needs the placed key, not just a tap on the gate.
			if (Level60.portalGateUsable && LevelBase60.portalGate.focused)
			{
				CameraControls.finishLevel(LevelBase60.camFinish);
			}
			if (LevelBase60.cartLeftZoom.focused)
			{
				CameraControls.pushCamera(LevelBase60.camCartLeft, null, 1f, false, false, float.NaN);
			}
			if (LevelBase60.cartRightZoom.focused)
			{
				CameraControls.pushCamera(LevelBase60.camCartRight, null, 1f, false, false, float.NaN);
				// The first visit to the right-hand view stamps startRoParent once.
				if (!LevelBase.wasStamped(LevelBase60.startRoParent))
				{
					LevelBase.stampNow(LevelBase60.startRoParent, 1f, 0f, false);
				}
			}
			if (LevelBase60.item_handle.focused && LevelBase60.portalOpenHandle.current > 0.9f)
			{
				CameraControls.takeItem(LevelBase60.item_handle, (int)Level60.Items.Handle, true, true);
				LevelBase.solveQuest("GetHandle");
			}
			// The key can be picked up only after handleDoor1 is stamped, which happens when rot3
			// is solved; its quest is solved here rather than at the puzzle.
			if (LevelBase60.portalKeyPickup.focused && LevelBase.wasStamped(LevelBase60.handleDoor1))
			{
				CameraControls.takeItem(LevelBase60.portalKeyPickup, (int)Level60.Items.Key, true, true);
				LevelBase.solveQuest("SolveRotation3AndGetPortalKey");
			}
			// handlePlace reacts to hit, not focused. Using the handle consumes it, reveals
			// platforms2rotator5, disables the place and hides rightThing.
			if (LevelBase60.handlePlace.hit && LevelBase.usingItem((int)Level60.Items.Handle))
			{
				CameraControls.removeUsedItem();
				LevelBase60.platforms2rotator5.visible = true;
				LevelBase60.handlePlace.usable = false;
				LevelBase60.rightThing.visible = false;
			}
			// Placing the key makes the gate usable, shows the placed key and zadnji, starts the
			// portal effect and solves the last quest.
			if (LevelBase60.portalKeyPlace.hit && LevelBase.usingItem((int)Level60.Items.Key))
			{
				Level60.portalGateUsable = true;
				CameraControls.removeUsedItem();
				LevelBase60.portalKeyPlaced.visible = true;
				LevelBase60.portalKeyPlace.usable = false;
				LevelBase60.zadnji.visible = true;
				Level60.portalEffect.SetActive(true);
				LevelBase.solveQuest("UsePortalKey");
			}
		}
		if (type == InteractionEventType.Update)
		{
			// Solved once, when the start track platform has snapped to hotspot index 1 and
			// doorBig0 is stamped.
			if (!Level60.questCartSet && LevelBase.pickHotspotIndex(LevelBase60.roPlatformStart, Level60.hotspot6) == 1 && LevelBase.wasStamped(LevelBase60.doorBig0))
			{
				Level60.questCartSet = true;
				LevelBase.solveQuest("OpenCartDoorAndSetCart");
			}
			// In the cart camera past waypoint 1, the camera stack is limited from here; at
			// waypoint 0 or 1 on the standard route it is unlocked. On routes A and B at index 0
			// or 1 the limit is left as it was.
			if (activeCamera == LevelBase60.camCart)
			{
				if (Level60.currentCartWP > 1)
				{
					CameraControls.limitCameraStackFromHere();
				}
				else if (Level60.currentCartRoute == Level60.Route.Standard)
				{
					CameraControls.unlockCameraStackLimit();
				}
				// Time accumulates only at waypoint 12 while the hint is on screen and the secret
				// platform is still up.
				if (Level60.currentCartWP == 12 && Level60.secretHintRenderer.isVisible && LevelBase60.platformDownSecret.current < 0.1f)
				{
					Level60.secretLookingAtHint += LevelTime.deltaTime;
					// Measured in seconds: at 60 frames per second this takes just over 600 frames
					// of steady looking.
					if (Level60.secretLookingAtHint > SECRET_LOOKING_TIME)
					{
						LevelBase.stampNow(LevelBase60.platformDownSecret, 1f, 0f, false);
						// Parenting the cart to the platform makes the cart follow the platform's
						// descent.
						LevelBase60.cart.gameObject.transform.SetParent(LevelBase60.platformDownSecret.gameObject.transform);
					}
				}
				else
				{
					Level60.secretLookingAtHint = 0f;
				}
			}
			else if (activeCamera == LevelBase60.camElevator)
			{
				// The stack is locked while the elevator is above 0.1, so the player cannot leave
				// mid-ride.
				if (LevelBase60.elevator.current > 0.1f)
				{
					CameraControls.limitCameraStackFromHere();
				}
				else
				{
					CameraControls.unlockCameraStackLimit();
				}
			}
			else
			{
				CameraControls.unlockCameraStackLimit();
			}
			// A released start lever falls back by 2 per second, so doorBig1 only advances while
			// the lever is held.
			if (!LevelBase60.leverStartRotator.focused)
			{
				LevelBase.stateOffset(LevelBase60.leverStartRotator, -2f * LevelTime.deltaTime, true);
			}
			// A released goBackUpLever returns toward 0.
			if (!LevelBase60.goBackUpLever.focused)
			{
				LevelBase.stateTowards(LevelBase60.goBackUpLever, 0f, 1f, true, false);
			}
			if (LevelBase60.doorBig1.current > 0.85f)
			{
				LevelBase.stampNow(LevelBase60.doorBig1, 1f, 0f, false);
				LevelBase60.leverStartRotator.usable = false;
			}
			// Each solved puzzle triggers its result once, guarded by whether the result element
			// is already stamped: slide1 raises puzzle2Hider, slide2 opens doorBig0 and enables
			// the cart, rot1 opens puzzleDoor1, rot2 the temple1p2Blocker, rot3 the handle doors,
			// and slide3 the ladders.
			if (!LevelBase.wasStamped(LevelBase60.puzzle2Hider) && Level60.slide1.isSolved())
			{
				CameraControls.showActionCamera(LevelBase60.camPuzzle1Action, 1f, 0.2f, 1.2f);
				LevelBase.stampNow(LevelBase60.puzzle2Hider, 1f, 1f, false);
				LevelBase.solveQuest("SolveSlide1");
			}
			if (!LevelBase.wasStamped(LevelBase60.doorBig0) && Level60.slide2.isSolved())
			{
				LevelBase.stampNow(LevelBase60.doorBig0, 1f, 0.9f, false);
				CameraControls.showActionCamera(LevelBase60.camPuzzle2Action, 1.2f, 0.5f, 0.5f);
				LevelBase60.cart.usable = true;
				LevelBase.solveQuest("SolveSlide2");
			}
			if (!LevelBase.wasStamped(LevelBase60.puzzleDoor1) && Level60.rot1.isSolved())
			{
				LevelBase.stampNow(LevelBase60.puzzleDoor1, 1f, 0.25f, false);
				LevelBase60.bigDoor1Zoom.usable = false;
				// Leaves the rotation puzzle view once rot1 is solved.
				CameraControls.popCamera();
				LevelBase.solveQuest("SolveRotation1");
			}
			if (!LevelBase.wasStamped(LevelBase60.temple1p2Blocker) && Level60.rot2.isSolved())
			{
				LevelBase.stampNow(LevelBase60.temple1p2Blocker, 1f, 0.5f, false);
				CameraControls.showActionCamera(LevelBase60.camRightTemple1, 1.6f, 0f, 0.5f);
				LevelBase.solveQuest("SolveRotation2");
			}
			if (!LevelBase.wasStamped(LevelBase60.handleDoor1) && Level60.rot3.isSolved())
			{
				LevelBase.stampNow(LevelBase60.handleDoor1, 1f, 0.5f, false);
				LevelBase.stampNow(LevelBase60.handleDoor2, 1f, 0.5f, false);
				CameraControls.showActionCamera(LevelBase60.camActionItem, 1.6f, 0f, 0.5f);
			}
			if (!LevelBase.wasStamped(LevelBase60.ladderDoor1) && Level60.slide3.isSolved())
			{
				LevelBase.stampNow(LevelBase60.ladderDoor1, 1f, 0.5f, false);
				LevelBase.stampNow(LevelBase60.ladderDoor2, 1f, 0.5f, false);
				LevelBase.stampNow(LevelBase60.laddersRise, 1f, 1f, false);
				CameraControls.showActionCamera(LevelBase60.camTemple2Action, 2f, 0.2f, 0.5f);
				LevelBase.solveQuest("SolveSlide3");
			}
			// Fires when the 7-second timer from the ladder flight expires. It gives the current
			// top camera a way back through camPlatforms2, sets its distance to 0.02 and shows the
			// back button again.
			if (LevelBase.waitForTimer(ref Level60.dEnableBackButton, 7f, true))
			{
				CameraControls.cameraStack[CameraControls.cameraStack.Count - 1].viaBack = new Element[]
				{
					LevelBase60.camPlatforms2
				};
				CameraControls.cameraStack[CameraControls.cameraStack.Count - 1].distance = 0.02f;
				CameraControls.cameraStack[CameraControls.cameraStack.Count - 1].distanceOriginal = 0.02f;
				InGameUI.backButton.SetActive(true);
			}
			// Reaching wp4 before the drop stamps the planks and tracksDrop. The snow particles
			// play only while tracksDrop has not yet been stamped.
			if (Level60.cartFallingState == 0 && Vector3.Distance(LevelBase60.cart.gameObject.transform.position, LevelBase60.wp4.gameObject.transform.position) < 0.1f)
			{
				if (!LevelBase.wasStamped(LevelBase60.tracksDrop))
				{
					Level60.pParticlesSnowDrop.Play();
				}
				LevelBase.stampNow(LevelBase60.plankBridge1, 0.6f, 0f, false);
				LevelBase.stampNow(LevelBase60.plankBridge2, 0.6f, 0f, false);
				LevelBase.stampNow(LevelBase60.plankBridge3, 0.6f, 0f, false);
				LevelBase.stampNow(LevelBase60.plankBridge4, 0.6f, 0f, false);
				LevelBase.stampNow(LevelBase60.tracksDrop, 1f, 0f, false);
			}
			// Once the drop passes 0.4 the cart enters the forced state.
			if (Level60.cartFallingState == 0 && LevelBase60.tracksDrop.current > 0.4f)
			{
				Level60.cartFallingState = 1;
			}
			// Arriving at wp9 ends the forced movement; from then on the standard route skips
			// index 4.
			if (Level60.cartFallingState == 1 && Vector3.Distance(LevelBase60.cart.gameObject.transform.position, LevelBase60.wp9.gameObject.transform.position) < 0.1f)
			{
				Level60.cartFallingState = 2;
			}
			// cartMoves means the cart moves this frame. The lever counts as forward above 0.6 and back
			// below 0.4. The index update runs even when movement is refused, so the waypoint
			// target keeps up with the cart.
			bool cartMoves = false;
			// The list follows the current route; updateWp may replace it through ref when it
			// switches routes.
			Element[] waypoints = LevelBase60.wpList;
			if (Level60.currentCartRoute == Level60.Route.A)
			{
				waypoints = LevelBase60.wpaList;
			}
			if (Level60.currentCartRoute == Level60.Route.B)
			{
				waypoints = LevelBase60.wpbList;
			}
			// During the drop the cart moves forward without the lever and without the
			// canMoveForward checks.
			if (Level60.cartFallingState == 1)
			{
				cartMoves = true;
				Level60.currentCartWP = Level60.updateWp(Level60.currentCartWP, ref waypoints, true);
			}
			if (!cartMoves && LevelBase60.cartControl.current > 0.6f)
			{
				if (Level60.canMoveForward())
				{
					cartMoves = true;
				}
				Level60.currentCartWP = Level60.updateWp(Level60.currentCartWP, ref waypoints, true);
			}
			if (!cartMoves && LevelBase60.cartControl.current < 0.4f)
			{
				if (Level60.canMoveBack())
				{
					cartMoves = true;
				}
				Level60.currentCartWP = Level60.updateWp(Level60.currentCartWP, ref waypoints, false);
			}
			// At a dock the cart stays put until the lever is grabbed, which clears
			// slowDownForDock further down.
			if (cartMoves && Level60.slowDownForDock && !LevelBase60.cartControl.focused)
			{
				cartMoves = false;
			}
			// The cart moves only while the cart camera is on top of the stack.
			if (activeCamera != LevelBase60.camCart)
			{
				cartMoves = false;
			}
			if (cartMoves)
			{
				Level60.cartInitialMoved = true;
				Vector3 position = LevelBase60.cart.gameObject.transform.position;
				// Both steps are capped at 100 × deltaTime: 100 units per second in position and
				// 100 degrees per second in rotation, toward the waypoint's rotation turned by
				// -90° about Y.
				position = Vector3.MoveTowards(position, waypoints[Level60.currentCartWP].gameObject.transform.position, LevelTime.deltaTime * 100f);
				LevelBase60.cart.gameObject.transform.position = position;
				Quaternion rotation = LevelBase60.cart.gameObject.transform.rotation;
				rotation = Quaternion.RotateTowards(rotation, waypoints[Level60.currentCartWP].gameObject.transform.rotation * Quaternion.Euler(0f, -90f, 0f), LevelTime.deltaTime * 100f);
				LevelBase60.cart.gameObject.transform.rotation = rotation;
				// Starts the train sound only when it has a source and is not already playing, so
				// it does not restart every frame.
				if (LevelBase60.cart.soundCustom != null && LevelBase60.cart.soundCustom.source != null && !LevelBase60.cart.soundCustom.isPlaying())
				{
					AudioPlayer.play(LevelBase60.cart.soundCustom);
				}
				if (CameraControls.cameraStack[CameraControls.cameraStack.Count - 1].reference == LevelBase60.camCart)
				{
					// Adds camCart's movement since the last frame to Camera.main so the view
					// rides with the cart. The rotation delta is current × inverse(previous). The
					// step is skipped while the stored position is still zero, as after init, so
					// the first frame only records the pose.
					if (Level60.camInsideCartPastFramePos != Vector3.zero)
					{
						Camera.main.transform.position += LevelBase60.camCart.gameObject.transform.position - Level60.camInsideCartPastFramePos;
						Camera.main.transform.rotation *= LevelBase60.camCart.gameObject.transform.rotation * Quaternion.Inverse(Level60.camInsideCartPastFrameRot);
					}
					Level60.camInsideCartPastFrameRot = LevelBase60.camCart.gameObject.transform.rotation;
					Level60.camInsideCartPastFramePos = LevelBase60.camCart.gameObject.transform.position;
				}
			}
			else
			{
				if (LevelBase60.cart.soundCustom.isPlaying())
				{
					AudioPlayer.stop(LevelBase60.cart.soundCustom);
				}
				// A released lever is pulled toward hotspot3[1] at 5 × deltaTime while the cart is
				// still, faster than the general pull just below.
				if (!LevelBase60.cartControl.focused)
				{
					LevelBase.moveTowardsHotspot(LevelBase60.cartControl, Level60.hotspot3[1], LevelTime.deltaTime * 5f);
				}
			}
			// The released lever also moves toward the hotspot3 entry that pickHotspot chooses.
			// Grabbing the lever clears slowDownForDock, so the cart can leave a dock.
			if (!LevelBase60.cartControl.focused)
			{
				LevelBase.moveTowardsHotspot(LevelBase60.cartControl, LevelBase.pickHotspot(LevelBase60.cartControl, Level60.hotspot3), LevelTime.deltaTime);
			}
			else
			{
				Level60.slowDownForDock = false;
			}
			// Handles and rising platforms are parallel lists. Holding a handle above 0.1 raises
			// its platform by deltaTime per frame; from 0 it passes 0.8 after about 0.8 s and is
			// stamped at 1. Letting go earlier sinks both back toward 0.
			for (int i = 0; i < LevelBase60.riserTrackHandleList.Length; i++)
			{
				if (!LevelBase60.riserTrackHandleList[i].focused)
				{
					LevelBase.stateTowards(LevelBase60.riserTrackHandleList[i], 0f, 1f, true, false);
					if (!LevelBase.wasStamped(LevelBase60.risingPlatformList[i]))
					{
						LevelBase.stateTowards(LevelBase60.risingPlatformList[i], 0f, 1f, true, false);
					}
				}
				else if (LevelBase60.riserTrackHandleList[i].current > 0.1f && !LevelBase.wasStamped(LevelBase60.risingPlatformList[i]))
				{
					LevelBase.stateOffset(LevelBase60.risingPlatformList[i], LevelTime.deltaTime, true);
					if (LevelBase60.risingPlatformList[i].current > 0.8f)
					{
						LevelBase.stampNow(LevelBase60.risingPlatformList[i], 1f, 0f, false);
						// The quest is chosen by identity: risingPlatform1 solves RiseTrack1, and
						// any other platform solves RiseTrack2.
						if (LevelBase60.risingPlatformList[i] == LevelBase60.risingPlatform1)
						{
							LevelBase.solveQuest("RiseTrack1");
						}
						else
						{
							LevelBase.solveQuest("RiseTrack2");
						}
					}
				}
			}
			// Pressing O stamps these doors and the cart and makes the cart usable, regardless of
			// puzzle progress.
			if (Input.GetKeyDown(KeyCode.O))
			{
				LevelBase.stampNow(LevelBase60.temple1p2Blocker, 1f, 0f, false);
				LevelBase.stampNow(LevelBase60.doorBig1, 1f, 0f, false);
				LevelBase.stampNow(LevelBase60.cart, 1f, 0f, false);
				LevelBase60.cart.usable = true;
				LevelBase.stampNow(LevelBase60.ladderDoor1, 1f, 0f, false);
				LevelBase.stampNow(LevelBase60.ladderDoor2, 1f, 0f, false);
				LevelBase.stampNow(LevelBase60.laddersRise, 1f, 0f, false);
			}
			// The start platform can be turned only until the cart first moves.
			if (!Level60.cartInitialMoved)
			{
				Level60.rotateTracks(new Element[]
				{
					LevelBase60.leverStartRotator2
				}, new Element[]
				{
					LevelBase60.roPlatformStart
				});
			}
			Level60.rotateTracks(LevelBase60.rotatorPlatformList, LevelBase60.roPlatformList);
			Level60.rotateTracks(LevelBase60.platforms2rotatorList, LevelBase60.ro2PlatformList);
			// Opens the second temple gate once both gate levers have committed above 0.9.
			if (!LevelBase.wasStamped(LevelBase60.gateTemple2) && LevelBase60.lever1Gate1.commited > 0.9f && LevelBase60.lever2Gate1.commited > 0.9f)
			{
				LevelBase.stampNow(LevelBase60.gateTemple2, 1f, 0f, false);
				LevelBase.solveQuest("OpenTempleGate");
			}
			// The elevator lever moves the elevator at 0.2 per second up above 0.6 and down below
			// 0.4; each return ends processEvent, since this is the last step. A released lever is
			// pulled back toward hotspot3[1].
			if (LevelBase60.leverElevator.focused)
			{
				if (LevelBase60.leverElevator.current > 0.6f)
				{
					LevelBase.stateOffset(LevelBase60.elevator, LevelTime.deltaTime * 0.2f, true);
					return;
				}
				if (LevelBase60.leverElevator.current < 0.4f)
				{
					LevelBase.stateOffset(LevelBase60.elevator, -LevelTime.deltaTime * 0.2f, true);
					return;
				}
			}
			else
			{
				LevelBase.moveTowardsHotspot(LevelBase60.leverElevator, Level60.hotspot3[1], LevelTime.deltaTime);
			}
		}
	}

	/// <summary>
	/// handles[i] turns tracks[i], so tracks must be at least as long as handles. A held handle
	/// above 0.6 lowers the track at 0.2 per second and one below 0.4 raises it; once released, the
	/// handle returns to hotspot3[1] and the track settles slowly onto the hotspot6 entry that
	/// pickHotspot chooses.
	/// </summary>
	private static void rotateTracks(Element[] handles, Element[] tracks)
	{
		for (int i = 0; i < handles.Length; i++)
		{
			if (!handles[i].focused)
			{
				LevelBase.moveTowardsHotspot(handles[i], Level60.hotspot3[1], LevelTime.deltaTime);
				LevelBase.moveTowardsHotspot(tracks[i], LevelBase.pickHotspot(tracks[i], Level60.hotspot6), LevelTime.deltaTime * 0.2f);
			}
			else if (handles[i].current > 0.6f)
			{
				LevelBase.stateOffset(tracks[i], LevelTime.deltaTime * -0.2f, true);
			}
			else if (handles[i].current < 0.4f)
			{
				LevelBase.stateOffset(tracks[i], LevelTime.deltaTime * 0.2f, true);
			}
		}
	}

	/// <summary>
	/// Gates on the standard route, tested by current target index: secret platform up, start
	/// platform at hotspot 1 below index 2, doors open at 3 and 10, drop finished at 5, track
	/// platforms at required hotspots at 15, 19, 39, 43, 47 and 52, and risers above 0.95 at 27 and
	/// 59. Route A has no gates.
	/// </summary>
	private static bool canMoveForward()
	{
		if (Level60.currentCartRoute == Level60.Route.Standard)
		{
			if (LevelBase60.platformDownSecret.current > 0.1f)
			{
				return false;
			}
			if (Level60.currentCartWP < 2 && LevelBase.pickHotspotIndex(LevelBase60.roPlatformStart, Level60.hotspot6) != 1)
			{
				return false;
			}
			if (Level60.currentCartWP == 3 && LevelBase60.doorBig1.current < 0.9f)
			{
				return false;
			}
			// SECRET_LOOKING_TIME is 10, so the cart waits at index 10 until puzzleDoor1 passes
			// 0.9.
			if (Level60.currentCartWP == Level60.SECRET_LOOKING_TIME && LevelBase60.puzzleDoor1.current < 0.9f)
			{
				return false;
			}
			if (Level60.currentCartWP == 5 && Level60.cartFallingState != 2)
			{
				return false;
			}
			// Hotspot 1 sends the cart onto route A inside updateWp, and hotspot 3 keeps it on the
			// standard route; any other hotspot blocks it.
			if (Level60.currentCartWP == 15)
			{
				int roPlatform1Hotspot = LevelBase.pickHotspotIndex(LevelBase60.roPlatform1, Level60.hotspot6);
				if (roPlatform1Hotspot != 1 && roPlatform1Hotspot != 3)
				{
					return false;
				}
			}
			if (Level60.currentCartWP == 19 && LevelBase.pickHotspotIndex(LevelBase60.roPlatform2, Level60.hotspot6) != 1)
			{
				return false;
			}
			if (Level60.currentCartWP == 27 && LevelBase60.risingPlatform1.current < 0.95f)
			{
				return false;
			}
			if (Level60.currentCartWP == 39 && LevelBase.pickHotspotIndex(LevelBase60.ro2Platform1, Level60.hotspot6) != 1)
			{
				return false;
			}
			// Hotspot 5 branches onto route B in updateWp; hotspot 1 continues on the standard
			// route.
			if (Level60.currentCartWP == 43)
			{
				int ro2Platform2Hotspot = LevelBase.pickHotspotIndex(LevelBase60.ro2Platform2, Level60.hotspot6);
				if (ro2Platform2Hotspot != 1 && ro2Platform2Hotspot != 5)
				{
					return false;
				}
			}
			if (Level60.currentCartWP == 47 && LevelBase.pickHotspotIndex(LevelBase60.ro2Platform4, Level60.hotspot6) != 5)
			{
				return false;
			}
			if (Level60.currentCartWP == 52 && LevelBase.pickHotspotIndex(LevelBase60.ro2Platform5, Level60.hotspot6) != 0)
			{
				return false;
			}
			if (Level60.currentCartWP == 59 && LevelBase60.risingPlatform2.current < 0.95f)
			{
				return false;
			}
		}
		// On the standard route and route A this is true. On route B it blocks index 5 unless
		// ro2Platform3 sits at hotspot 1.
		return Level60.currentCartRoute != Level60.Route.B || Level60.currentCartWP != 5 || LevelBase.pickHotspotIndex(LevelBase60.ro2Platform3, Level60.hotspot6) == 1;
	}

	/// <summary>
	/// Backward movement is refused only on the standard route: while the secret platform is down,
	/// before the first move, or during the forced drop.
	/// </summary>
	private static bool canMoveBack()
	{
		if (Level60.currentCartRoute == Level60.Route.Standard)
		{
			if (LevelBase60.platformDownSecret.current > 0.1f)
			{
				return false;
			}
			if (!Level60.cartInitialMoved)
			{
				return false;
			}
			if (Level60.cartFallingState == 1)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Returns the next target index. When the cart is within 0.1 of its target, a dock there is
	/// flagged and the index steps on. If the direction flips, the index steps at once; for
	/// example, a cart heading back to 6 that is pushed forward retargets 7. Route switches replace
	/// wps through ref, so the caller follows in the same frame.
	/// </summary>
	private static int updateWp(int currentWP, ref Element[] wps, bool forward)
	{
		bool reachedTarget = Vector3.Distance(wps[currentWP].gameObject.transform.position, LevelBase60.cart.gameObject.transform.position) < 0.1f;
		if (forward)
		{
			if (reachedTarget)
			{
				for (int i = 0; i < Level60.docks.Length; i++)
				{
					if (Level60.docks[i] == wps[currentWP])
					{
						Level60.slowDownForDock = true;
					}
				}
				currentWP++;
			}
			else if (Level60.lastMove == 1)
			{
				currentWP++;
			}
			// After the drop, index 4 is skipped: 3 goes forward to 5, and 5 goes back to 3.
			if (Level60.currentCartRoute == Level60.Route.Standard && Level60.cartFallingState == 2 && currentWP == 4)
			{
				currentWP++;
			}
			Level60.lastMove = 0;
			// While moving forward on the standard route, index 15 to 18 with roPlatform1 at
			// hotspot 1 switches to route A at 0, and index 43 to 47 with ro2Platform2 at hotspot
			// 5 switches to route B at 0.
			if (Level60.currentCartRoute == Level60.Route.Standard)
			{
				int roPlatform1Hotspot = LevelBase.pickHotspotIndex(LevelBase60.roPlatform1, Level60.hotspot6);
				if (currentWP >= 15 && currentWP <= 18 && roPlatform1Hotspot == 1)
				{
					Level60.currentCartRoute = Level60.Route.A;
					currentWP = 0;
					wps = LevelBase60.wpaList;
				}
				int ro2Platform2Hotspot = LevelBase.pickHotspotIndex(LevelBase60.ro2Platform2, Level60.hotspot6);
				if (currentWP >= 43 && currentWP <= 47 && ro2Platform2Hotspot == 5)
				{
					Level60.currentCartRoute = Level60.Route.B;
					currentWP = 0;
					wps = LevelBase60.wpbList;
				}
			}
		}
		else
		{
			if (reachedTarget)
			{
				for (int j = 0; j < Level60.docks.Length; j++)
				{
					if (Level60.docks[j] == wps[currentWP])
					{
						Level60.slowDownForDock = true;
					}
				}
				currentWP--;
			}
			else if (Level60.lastMove == 0)
			{
				currentWP--;
			}
			if (Level60.currentCartRoute == Level60.Route.Standard && Level60.cartFallingState == 2 && currentWP == 4)
			{
				currentWP--;
			}
			// Backing past index 0 of a branch returns to the standard route at the index the
			// branch was entered from.
			if (Level60.currentCartRoute == Level60.Route.A && currentWP < 0)
			{
				Level60.currentCartRoute = Level60.Route.Standard;
				currentWP = 15;
				wps = LevelBase60.wpList;
			}
			if (Level60.currentCartRoute == Level60.Route.B && currentWP < 0)
			{
				Level60.currentCartRoute = Level60.Route.Standard;
				currentWP = 43;
				wps = LevelBase60.wpList;
			}
			Level60.lastMove = 1;
		}
		// Clamps to the list, so going back past 0 on the standard route, or forward past the last
		// entry, stays at the end waypoint.
		currentWP = Mathf.Clamp(currentWP, 0, wps.Length - 1);
		return currentWP;
	}

	/// <summary>
	/// Pushes targetCamera, through viaCamera if one is given, only when the zoom is focused and
	/// lies within 90 units of camCart, so cart-side zooms work only with the cart nearby.
	/// </summary>
	private static void moveFromCart(Element zoomArea, Element targetCamera, Element viaCamera = null)
	{
		if (zoomArea.focused && Vector3.Distance(zoomArea.gameObject.transform.position, LevelBase60.camCart.gameObject.transform.position) < 90f)
		{
			CameraControls.pushCamera(targetCamera, viaCamera, 1f, false, false, float.NaN);
		}
	}
}
