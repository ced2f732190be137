/*
 * Runs one level's puzzles: three rotator puzzles driven by paired buttons, a four-snake slider
 * puzzle with a lock, and a 3x3x3 cube-building grid whose occupancy is matched against fixed
 * patterns to open doors and reveal items. init sets up all static state and must run before
 * processEvent, since both of its branches read arrays filled there. save and load write and read
 * leftTempleCubes, hiderCheck, testfloor0 and currentLockedSnakeIndex in one fixed order. On Up
 * events processEvent handles clicks (camera moves, pickups, locks and puzzle buttons) and then
 * hands cube clicks to Build. On Update events it animates rotators and snakes toward their target
 * hotspots and checks for solved puzzles. Build and updateGridElement edit the shared cubes grid,
 * and checkIfCubesCorrect compares it against the patterns after each change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using static CameraControls;

/// <summary>
/// All members are static, so the level's state lives in these fields and init resets it.
/// </summary>
public class Level24 : LevelBase24 {
	/// <summary>
	/// Quest identifiers passed to initQuests; the solveQuest calls below use these same strings,
	/// so renaming one needs both places changed.
	/// </summary>
	private static readonly string[] quests = {
		"RotatorPuzzle1", "RotatorPuzzle2", "RotatorPuzzle3",
		"GetPortalKey", "TakeCubesInLeftTemple", "TakeCubesInRightTemple",
		"GetCrossPuzzleCube", "GetWeirdPuzzleCube", "OpenFinalDoor", "UsePortalKey"
	};

	/// <summary>
	/// Target position for each of the four snakes, indexed like lastPuzzleNextHotspots; the snake
	/// puzzle is solved only when every snake's target hotspot has exactly this position.
	/// </summary>
	private static readonly float[] lastSnakePuzzleSolution = { 0.00f, 0.20f, 0.80f, 1.00f };

	/// <summary>
	/// Accepted grid layouts for the right door, indexed [variant][layer][row][column] to match
	/// cubes; any one of the six variants opens it. A true cell must hold a cube and a false cell
	/// must be empty.
	/// </summary>
	private static readonly bool[][][][] correctCross = {
		new[] {
			new[] {
				new[] { false, false, false },
				new[] { false, true, false },
				new[] { false, false, false }
			},
			new[] {
				new[] { false, false, false },
				new[] { true, true, true },
				new[] { false, false, false }
			},
			new[] {
				new[] { false, false, false },
				new[] { false, true, false },
				new[] { false, false, false }
			}
		},
		new[] {
			new[] {
				new[] { false, false, false },
				new[] { false, false, false },
				new[] { false, true, false }
			},
			new[] {
				new[] { false, false, false },
				new[] { false, false, false },
				new[] { true, true, true }
			},
			new[] {
				new[] { false, false, false },
				new[] { false, false, false },
				new[] { false, true, false }
			}
		},
		new[] {
			new[] {
				new[] { false, true, false },
				new[] { false, false, false },
				new[] { false, false, false }
			},
			new[] {
				new[] { true, true, true },
				new[] { false, false, false },
				new[] { false, false, false }
			},
			new[] {
				new[] { false, true, false },
				new[] { false, false, false },
				new[] { false, false, false }
			}
		},
		new[] {
			new[] {
				new[] { false, false, false },
				new[] { false, true, false },
				new[] { false, false, false }
			},
			new[] {
				new[] { false, true, false },
				new[] { false, true, false },
				new[] { false, true, false }
			},
			new[] {
				new[] { false, false, false },
				new[] { false, true, false },
				new[] { false, false, false }
			}
		},
		new[] {
			new[] {
				new[] { false, false, false },
				new[] { false, false, true },
				new[] { false, false, false }
			},
			new[] {
				new[] { false, false, true },
				new[] { false, false, true },
				new[] { false, false, true }
			},
			new[] {
				new[] { false, false, false },
				new[] { false, false, true },
				new[] { false, false, false }
			}
		},
		new[] {
			new[] {
				new[] { false, false, false },
				new[] { true, false, false },
				new[] { false, false, false }
			},
			new[] {
				new[] { true, false, false },
				new[] { true, false, false },
				new[] { true, false, false }
			},
			new[] {
				new[] { false, false, false },
				new[] { true, false, false },
				new[] { false, false, false }
			}
		}
	};

	/// <summary>
	/// Four accepted layouts for the left door, with the same indexing and exact-match rule as
	/// correctCross.
	/// </summary>
	private static readonly bool[][][][] correctMesh = {
		new[] {
			new[] {
				new[] { false, false, false },
				new[] { true, false, false },
				new[] { false, false, false }
			},
			new[] {
				new[] { false, false, false },
				new[] { true, true, true },
				new[] { false, false, false }
			},
			new[] {
				new[] { false, false, false },
				new[] { true, false, true },
				new[] { true, false, false }
			}
		},
		new[] {
			new[] {
				new[] { false, false, false },
				new[] { false, false, false },
				new[] { false, true, false }
			},
			new[] {
				new[] { false, true, false },
				new[] { false, true, false },
				new[] { false, true, false }
			},
			new[] {
				new[] { false, true, false },
				new[] { false, false, false },
				new[] { false, true, true }
			}
		},
		new[] {
			new[] {
				new[] { false, false, false },
				new[] { false, false, true },
				new[] { false, false, false }
			},
			new[] {
				new[] { false, false, false },
				new[] { true, true, true },
				new[] { false, false, false }
			},
			new[] {
				new[] { false, false, true },
				new[] { true, false, true },
				new[] { false, false, false }
			}
		},
		new[] {
			new[] {
				new[] { false, true, false },
				new[] { false, false, false },
				new[] { false, false, false }
			},
			new[] {
				new[] { false, true, false },
				new[] { false, true, false },
				new[] { false, true, false }
			},
			new[] {
				new[] { true, true, false },
				new[] { false, false, false },
				new[] { false, true, false }
			}
		}
	};

	/// <summary>
	/// A single layout, indexed [layer][row][column] with no variant level, that opens portalDoor.
	/// </summary>
	private static readonly bool[][][] correctEnd = {
		new[] {
			new[] { false, false, true },
			new[] { false, true, false },
			new[] { true, true, false }
		},
		new[] {
			new[] { false, false, false },
			new[] { false, true, false },
			new[] { true, false, false }
		},
		new[] {
			new[] { false, false, false },
			new[] { true, false, false },
			new[] { true, false, false }
		}
	};

	/// <summary>
	/// Four accepted layouts that open note3Lid, checked by the same exact-match rule.
	/// </summary>
	private static readonly bool[][][][] correctSecret = {
		new[] {
			new[] {
				new[] { true, false, true },
				new[] { false, false, false },
				new[] { true, false, true }
			},
			new[] {
				new[] { true, false, true },
				new[] { false, false, false },
				new[] { false, false, true }
			},
			new[] {
				new[] { false, false, true },
				new[] { false, false, false },
				new[] { false, false, false }
			}
		},
		new[] {
			new[] {
				new[] { true, false, true },
				new[] { false, false, false },
				new[] { true, false, true }
			},
			new[] {
				new[] { false, false, true },
				new[] { false, false, false },
				new[] { true, false, true }
			},
			new[] {
				new[] { false, false, false },
				new[] { false, false, false },
				new[] { false, false, true }
			}
		},
		new[] {
			new[] {
				new[] { true, false, true },
				new[] { false, false, false },
				new[] { true, false, true }
			},
			new[] {
				new[] { true, false, true },
				new[] { false, false, false },
				new[] { true, false, false }
			},
			new[] {
				new[] { true, false, false },
				new[] { false, false, false },
				new[] { false, false, false }
			}
		},
		new[] {
			new[] {
				new[] { true, false, true },
				new[] { false, false, false },
				new[] { true, false, true }
			},
			new[] {
				new[] { true, false, false },
				new[] { false, false, false },
				new[] { true, false, true }
			},
			new[] {
				new[] { false, false, false },
				new[] { false, false, false },
				new[] { true, false, false }
			}
		}
	};

	/// <summary>
	/// Each inner array is one accepted solution: for rotator i, the hotspots4 index modulo 4 it
	/// must rest at. checkRotatorSolution accepts the puzzle if any listed row matches.
	/// </summary>
	private static readonly int[][] rotator1Solutions = {
		new[] {
			0, 0, 0, 0
		}
	};

	/// <summary>
	/// Same format as rotator1Solutions, for the second puzzle's rotators.
	/// </summary>
	private static readonly int[][] rotator2Solutions = {
		new[] {
			0, 0, 0, 0
		}
	};

	/// <summary>
	/// Same format as rotator1Solutions, for the third puzzle's rotators.
	/// </summary>
	private static readonly int[][] rotator3Solutions = {
		new[] {
			0, 0, 0, 0
		}
	};
	/// <summary>
	/// Regularly spaced hotspot sets from regularHotspots; snakes step through hotspots5 and
	/// rotators through hotspots4.
	/// </summary>
	private static Hotspot[] hotspots5, hotspots4;
	/// <summary>
	/// Build grid indexed [layer][row][column], 3x3x3; a non-null entry is the cube item standing
	/// in that cell. Layer 0 is the floor and the UP direction moves to a higher layer index.
	/// </summary>
	private static Element[][][] cubes;
	/// <summary>
	/// Button-to-element bindings for the three rotator puzzles and the snake puzzle, built in
	/// init.
	/// </summary>
	private static List<RotButton> firstPuzzle, secondPuzzle, thirdPuzzle, lastPuzzleButtons;
	/// <summary>
	/// Six slots parallel to lastPuzzleExtraSpotList; slot j holds the cube parked on extra spot j,
	/// or null.
	/// </summary>
	private static Element[] elementsOnExtra;
	/// <summary>
	/// Target hotspot per rotator or snake. Update moves each element toward its entry every frame,
	/// and button presses only change these targets.
	/// </summary>
	private static Hotspot[] firstPuzzleNextHotspots, secondPuzzleNextHotspots, thirdPuzzleNextHotspots, lastPuzzleNextHotspots;
	/// <summary>
	/// Main camera object, used for the mouse ray when placing cubes against grid faces.
	/// </summary>
	private static GameObject camera;
	/// <summary>
	/// One flag per left-temple cube (item indices 6 and 7), true while that cube has not yet been
	/// taken.
	/// </summary>
	private static bool[] leftTempleCubes;
	/// <summary>
	/// Set once the hiders have been triggered, so their stamps and action camera run only once,
	/// also across save and load.
	/// </summary>
	private static bool hiderCheck;
	private static int[] testfloor0;
	/// <summary>
	/// Index of the snake whose lock is engaged, or -1 for none; a locked snake ignores button
	/// moves.
	/// </summary>
	private static int currentLockedSnakeIndex;

	/// <summary>
	/// Reads fields in exactly the order save writes them; each array is preceded by its Int32
	/// length, so a stored length of zero yields an empty array.
	/// </summary>
	public static void load(BinaryReader reader) {
		leftTempleCubes = new bool[reader.ReadInt32()];
		for (var i = 0; i < leftTempleCubes.Length; i++)
			leftTempleCubes[i] = reader.ReadBoolean();
		hiderCheck = reader.ReadBoolean();
		testfloor0 = new int[reader.ReadInt32()];
		for (var i = 0; i < testfloor0.Length; i++)
			testfloor0[i] = reader.ReadInt32();
		currentLockedSnakeIndex = reader.ReadInt32();
	}

	/// <summary>
	/// The write order here must stay in step with load; changing one needs the same change in the
	/// other.
	/// </summary>
	public static void save(BinaryWriter writer) {
		writer.Write(leftTempleCubes.Length);
		for (var i = 0; i < leftTempleCubes.Length; i++)
			writer.Write(leftTempleCubes[i]);
		writer.Write(hiderCheck);
		writer.Write(testfloor0.Length);
		for (var i = 0; i < testfloor0.Length; i++)
			writer.Write(testfloor0[i]);
		writer.Write(currentLockedSnakeIndex);
	}

	/// <summary>
	/// Sets up items, cameras, hotspots, puzzle bindings and sounds. It must run before
	/// processEvent, because the Update branch reads the hotspot and target arrays filled here.
	/// </summary>
	public static void init() {
		initLevel();
		initQuests(
			quests,
			quests
		);
		// The offsets pair by index with the item list below, and both follow the Items enum
		// order, so (Items)i and usingItem(i) in Build refer to the same cube.
		initItems(
			typeof(Items), new[] {
				new ItemTransformOffset(0.00f, 0.00f, 0.00f, 0.00f, 180.00f, 0.00f, 9.00f),
				new ItemTransformOffset(0.00f, 0.00f, 0.00f, 0.00f, 180.00f, 0.00f, 9.00f),
				new ItemTransformOffset(0.00f, 0.00f, 0.00f, 0.00f, 180.00f, 0.00f, 9.00f),
				new ItemTransformOffset(0.00f, 0.00f, 0.00f, 0.00f, 180.00f, 0.00f, 9.00f),
				new ItemTransformOffset(0.00f, 0.00f, 0.00f, 0.00f, 180.00f, 0.00f, 9.00f),
				new ItemTransformOffset(0.00f, 0.00f, 0.00f, 0.00f, 180.00f, 0.00f, 9.00f),
				new ItemTransformOffset(0.00f, 0.00f, 0.00f, 0.00f, 180.00f, 0.00f, 9.00f),
				new ItemTransformOffset(0.00f, 0.00f, 0.00f, 0.00f, 180.00f, 0.00f, 9.00f),
				new ItemTransformOffset(0.10f, 0.09f, 0.28f, 0.00f, 0.00f, -86.967f, 16.00f)
			}, new[] {
				item_cube1,
				item_cube2,
				item_cube3,
				item_cube4,
				item_cube5,
				item_cube6,
				item_cube7,
				item_cube8,
				item_PortalKey
			});

		camera = Camera.main.gameObject;

		testfloor0 = new[] {
			-1, -1, -1,
			-1, -1, -1,
			-1, -1, -1
		};
		// Starting grid: item_cube3 at layer 0, row 0, column 0 and item_cube1 at layer 0, row 1,
		// column 2; every other cell starts empty.
		cubes = new[] {
			new[] {
				new[] {
					item_cube3,
					null,
					null
				},
				new[] {
					null,
					null,
					item_cube1
				},
				new Element[3]
			},
			new[] {
				new Element[3],
				new Element[3],
				new Element[3]
			},
			new[] {
				new Element[3],
				new Element[3],
				new Element[3]
			}
		};
		// Six extra spots, all empty at start.
		elementsOnExtra = new Element[6];
		CameraControls.cameraDistanceThreshold = 100;
		camMain.cameraType = CameraType.LookX360;
		camHint2.cameraType = CameraType.LookX100;
		camHint2Behind.cameraType = CameraType.LookX100;
		camHint1.cameraType = CameraType.LookCraneHorizontal;
		camHint1.cameraCrane = empCamHint1;
		camTempleInside.cameraType = CameraType.LookCraneHorizontal;
		camTempleInside.cameraCrane = empCamTempleInside;
		camPuzzle1.cameraType = CameraType.LookCraneHorizontal;
		camPuzzle1.cameraCrane = empCamPuzzle1;
		camPuzzle2.cameraType = CameraType.LookCraneHorizontal;
		camPuzzle2.cameraCrane = empCamPuzzle2;
		camPuzzle3.cameraType = CameraType.LookCraneHorizontal;
		camPuzzle3.cameraCrane = empCamPuzzle3;
		// regularHotspots(4) must return at least five entries, since lastPuzzleNextHotspots reads
		// hotspots4[4].
		hotspots5 = regularHotspots(5);
		hotspots4 = regularHotspots(4);
		// Initial targets for the four puzzle-1 rotators; the stateSet loops below place each
		// rotator on its target at once, so nothing turns on start.
		firstPuzzleNextHotspots = new[] {
			hotspots4[1],
			hotspots4[2],
			hotspots4[1],
			hotspots4[2]
		};
		secondPuzzleNextHotspots = new[] {
			hotspots4[0],
			hotspots4[1],
			hotspots4[2],
			hotspots4[3]
		};
		thirdPuzzleNextHotspots = new[] {
			hotspots4[2],
			hotspots4[3],
			hotspots4[1],
			hotspots4[0]
		};
		// Placeholder targets for the four snakes. The Update branch only moves snakes after Riser
		// is stamped, and that stamp replaces these with the hotspots5 entries pickHotspot
		// returns.
		lastPuzzleNextHotspots = new[] {
			hotspots4[3],
			hotspots4[2],
			hotspots4[0],
			hotspots4[4]
		};

		currentLockedSnakeIndex = -1;

		snake1.commited = snake1.current = 0.20f;
		snake2.commited = snake2.current = 0.20f;
		snake3.commited = snake3.current = 0f;
		snake4.commited = snake4.current = 0f;

		// Rotators turn about the x axis and their position wraps with RepeatMode.Repeat, which
		// rotateRotators relies on when it crosses between 1 and 0.
		foreach (var elem in puzzle1RotatorList) setElementAxis(elem, Vector3.right, RepeatMode.Repeat);
		foreach (var elem in puzzle2RotatorList) setElementAxis(elem, Vector3.right, RepeatMode.Repeat);
		foreach (var elem in puzzle3RotatorList) setElementAxis(elem, Vector3.right, RepeatMode.Repeat);
		for (var i = 0; i < puzzle1RotatorList.Length; i++) stateSet(puzzle1RotatorList[i], firstPuzzleNextHotspots[i].position, true);
		for (var i = 0; i < puzzle2RotatorList.Length; i++) stateSet(puzzle2RotatorList[i], secondPuzzleNextHotspots[i].position, true);
		for (var i = 0; i < puzzle3RotatorList.Length; i++) stateSet(puzzle3RotatorList[i], thirdPuzzleNextHotspots[i].position, true);
		// Hidden or locked at start and unlocked later: note3 by the secret pattern, lasers by the
		// rotator puzzles, the portal pieces by the key, and cube4 and cube5 by the door patterns.
		portalKeyZoom.visible = false;
		foreach (var elem in receiverList) elem.animateMaterialTo = -1;
		hiderCheck = false;
		note3.usable = false;
		laserSnake2.visible = false;
		laserSnake3.visible = false;
		prednji.visible = false;
		zadnji.visible = false;
		Portal.usable = false;
		item_PortalKey.usable = false;
		portalDoorZoom.usable = false;
		item_portalKeyPlaced.visible = false;
		item_cube4.usable = false;
		item_cube5.usable = false;

		// Both left-temple cubes start untaken.
		leftTempleCubes = new[] { true, true };

		laserSnake1.laserMaxLength = 100000;
		laserSnake2.laserMaxLength = 100000;
		laserSnake3.laserMaxLength = 100000;

		// Each RotButton steps two rotators by one hotspot; up true advances to the next hotspots4
		// index and false goes back. Rotator names must end in their 1-based number, because
		// handleRotationButton parses that digit.
		firstPuzzle = new List<RotButton> {
			new RotButton(puzzle1Button1, puzzle1Rotator1, puzzle1Rotator3, true),
			new RotButton(puzzle1Button2, puzzle1Rotator2, puzzle1Rotator4, true),
			new RotButton(puzzle1Button3, puzzle1Rotator2, puzzle1Rotator1, true),
			new RotButton(puzzle1Button4, puzzle1Rotator3, puzzle1Rotator4, true),
			new RotButton(puzzle1Button5, puzzle1Rotator2, puzzle1Rotator4, false),
			new RotButton(puzzle1Button6, puzzle1Rotator1, puzzle1Rotator3, false),
			new RotButton(puzzle1Button7, puzzle1Rotator3, puzzle1Rotator4, false),
			new RotButton(puzzle1Button8, puzzle1Rotator2, puzzle1Rotator1, false)
		};
		secondPuzzle = new List<RotButton> {
			new RotButton(puzzle2Button1, puzzle2Rotator1, puzzle2Rotator3, true),
			new RotButton(puzzle2Button2, puzzle2Rotator1, puzzle2Rotator2, true),
			new RotButton(puzzle2Button3, puzzle2Rotator3, puzzle2Rotator4, true),
			new RotButton(puzzle2Button4, puzzle2Rotator2, puzzle2Rotator4, false),
			new RotButton(puzzle2Button5, puzzle2Rotator1, puzzle2Rotator3, false),
			new RotButton(puzzle2Button6, puzzle2Rotator3, puzzle2Rotator4, false),
			new RotButton(puzzle2Button7, puzzle2Rotator1, puzzle2Rotator2, false)
		};
		thirdPuzzle = new List<RotButton> {
			new RotButton(puzzle3Button1, puzzle3Rotator1, puzzle3Rotator4, false),
			new RotButton(puzzle3Button2, puzzle3Rotator1, puzzle3Rotator3, true),
			new RotButton(puzzle3Button3, puzzle3Rotator2, puzzle3Rotator4, true),
			new RotButton(puzzle3Button4, puzzle3Rotator1, puzzle3Rotator2, true),
			new RotButton(puzzle3Button5, puzzle3Rotator3, puzzle3Rotator4, true),
			new RotButton(puzzle3Button6, puzzle3Rotator1, puzzle3Rotator4, true),
			new RotButton(puzzle3Button7, puzzle3Rotator2, puzzle3Rotator4, false),
			new RotButton(puzzle3Button8, puzzle3Rotator1, puzzle3Rotator3, false),
			new RotButton(puzzle3Button9, puzzle3Rotator3, puzzle3Rotator4, false),
			new RotButton(puzzle3Button10, puzzle3Rotator1, puzzle3Rotator2, false),
			new RotButton(puzzle3Button11, puzzle3Rotator2, puzzle3Rotator3, true)
		};
		// Snake buttons move two snakes one hotspots5 step each; unlike rotators, snakes clamp at
		// the ends instead of wrapping.
		lastPuzzleButtons = new List<RotButton> {
			new RotButton(lastPuzzleButton1, snake2, snake3, true),
			new RotButton(lastPuzzleButton2, snake1, snake4, true),
			new RotButton(lastPuzzleButton3, snake1, snake2, true),
			new RotButton(lastPuzzleButton4, snake3, snake4, true),
			new RotButton(lastPuzzleButton5, snake1, snake4, false),
			new RotButton(lastPuzzleButton6, snake2, snake3, false),
			new RotButton(lastPuzzleButton7, snake3, snake4, false),
			new RotButton(lastPuzzleButton8, snake1, snake2, false)
		};

		foreach (var elem in puzzle1ButtonList) elem.soundActivate = new Sound(AudioLib.stoneClickShort, false, 50.00f, 70.00f, 1.00f);
		foreach (var elem in puzzle1RotatorList) elem.soundSlide = new Sound(AudioLib.stoneSlide, false, 50.00f, 70.00f, 1.00f);
		foreach (var elem in puzzle2ButtonList) elem.soundActivate = new Sound(AudioLib.stoneClickShort, false, 50.00f, 70.00f, 1.00f);
		foreach (var elem in puzzle2RotatorList) elem.soundSlide = new Sound(AudioLib.stoneSlide, false, 50.00f, 70.00f, 1.00f);
		foreach (var elem in puzzle3ButtonList) elem.soundActivate = new Sound(AudioLib.stoneClickShort, false, 50.00f, 70.00f, 1.00f);
		foreach (var elem in puzzle3RotatorList) elem.soundSlide = new Sound(AudioLib.stoneSlide, false, 50.00f, 70.00f, 1.00f);
		foreach (var elem in lastPuzzleButtonList) elem.soundActivate = new Sound(AudioLib.stoneClickShort, false, 50.00f, 70.00f, 1.00f);
		foreach (var elem in puzzleLastLockerList) elem.soundActivate = new Sound(AudioLib.stoneClickShort, false, 50.00f, 70.00f, 1.00f);
		rightDoorCube2.soundActivate = new Sound(AudioLib.stoneCaseSlide, false, 50.00f, 70.00f, 1.00f);
		leftDoorCube1.soundActivate = new Sound(AudioLib.stoneCaseSlide, false, 50.00f, 70.00f, 1.00f);
		foreach (var elem in item_cubeList) elem.soundActivate = new Sound(AudioLib.stoneCubePut, false, 50.00f, 70.00f, 1.00f);
		note3Lid.soundSlide = new Sound(AudioLib.stoneCaseSlide, false, 50.00f, 70.00f, 1.00f);
		rdoor1.soundSlide = new Sound(AudioLib.stoneSlide, false, 50.00f, 70.00f, 1.00f);
		rdoor2.soundSlide = new Sound(AudioLib.stoneSlide, false, 50.00f, 70.00f, 1.00f);
		portalDoor.soundSlide = new Sound(AudioLib.hugeStoneSlide, false, 50.00f, 70.00f, 1.00f);
		snake1.soundSlide = new Sound(AudioLib.hugeStoneSlide, false, 150.00f, 1000.00f, 1.00f);
		snake2.soundSlide = new Sound(AudioLib.hugeStoneSlide, false, 150.00f, 1000.00f, 1.00f);
		snake3.soundSlide = new Sound(AudioLib.hugeStoneSlide, false, 150.00f, 1000.00f, 1.00f);
		snake4.soundSlide = new Sound(AudioLib.hugeStoneSlide, false, 150.00f, 1000.00f, 1.00f);
		Riser.soundSlide = new Sound(AudioLib.stoneCaseSlide, false, 100.00f, 300.00f, 1.00f);
		initMovementSounds(
			new CameraPairSound(null, camMain, new Sound(AudioLib.grassWalk, true, 50.00f, 70.00f, 1.00f)),
			new CameraPairSound(camMain, camPuzzle2, new Sound(AudioLib.grassWalk, true, 50.00f, 70.00f, 1.00f)),
			new CameraPairSound(camMain, camPuzzle3, new Sound(AudioLib.grassWalk, true, 50.00f, 70.00f, 1.00f)),
			new CameraPairSound(camMain, camPuzzle1, new Sound(AudioLib.grassWalk, true, 50.00f, 70.00f, 1.00f)),
			new CameraPairSound(camMain, camHint2, new Sound(AudioLib.stoneGrassRun, true, 50.00f, 70.00f, 1.00f)),
			new CameraPairSound(camHint2, camHint2Behind, new Sound(AudioLib.stoneRun, true, 50.00f, 70.00f, 1.00f)),
			new CameraPairSound(camMain, camFourthPuzzle, new Sound(AudioLib.grassWalk, true, 50.00f, 70.00f, 1.00f)),
			new CameraPairSound(camMain, camHint1, new Sound(AudioLib.stoneGrassRun, true, 50.00f, 70.00f, 1.00f)),
			new CameraPairSound(camMain, camTempleFront, new Sound(AudioLib.stoneGrassRun, true, 50.00f, 70.00f, 1.00f)),
			new CameraPairSound(camTempleFront, camTempleInside, new Sound(AudioLib.stoneRun, true, 50.00f, 70.00f, 1.00f)),
			new CameraPairSound(camTempleInside, camRightPiece, new Sound(AudioLib.stoneWalk, true, 50.00f, 70.00f, 1.00f)),
			new CameraPairSound(camTempleInside, camLeftPiece, new Sound(AudioLib.stoneWalk, true, 50.00f, 70.00f, 1.00f)),
			new CameraPairSound(camTempleInside, camPortalDoor, new Sound(AudioLib.stoneWalk, true, 50.00f, 70.00f, 1.00f)),
			new CameraPairSound(camPortalDoor, camPortal, new Sound(AudioLib.stoneRun, true, 50.00f, 70.00f, 1.00f)),
			new CameraPairSound(camMain, camFourthPuzzle, new Sound(AudioLib.grassWalk, true, 50.00f, 70.00f, 1.00f))
		);
		registerPortalSounds(Portal, item_portalKeyPlaced, prednji);
		// camMain becomes the first entry of the camera stack that processEvent reads.
		CameraControls.pushCamera(camMain);
	}

	/// <summary>
	/// Up events handle one click: camera moves, pickups, lock toggles and puzzle buttons, then
	/// Build. Update events run each frame to animate rotators and snakes and to detect solved
	/// puzzles.
	/// </summary>
	public static void processEvent(InteractionEventType type) {
		if (type == InteractionEventType.Up) {
			// Captured before any push or pop below, so every puzzle check in this click uses the
			// camera that was active when the click happened.
			var reference = CameraControls.cameraStack[CameraControls.cameraStack.Count - 1].reference;
			if (hint1Zoom.focused) CameraControls.pushCamera(camHint1, speed: 1.75f);
			if (templeZoom.focused) CameraControls.pushCamera(camTempleFront, speed: 3);
			// From the behind view the same zoom goes back instead of pushing camHint2 again.
			if (hint2Zoom.focused) {
				if (reference == camHint2Behind)
					CameraControls.popCamera();
				else
					CameraControls.pushCamera(camHint2, speed: 2);
			}

			if (hint2RightZoom.focused) CameraControls.pushCamera(camHint2Behind, new[] {
				camHint2Right
			}, 2);
			if (hint2LeftZoom.focused) CameraControls.pushCamera(camHint2Behind, new[] {
				camHint2Left
			}, 2);
			if (hint2LeftBackZoom.focused) CameraControls.popCamera();
			if (hint2RightBackZoom.focused) CameraControls.popCamera();
			if (templeInsideZoom.focused) CameraControls.pushCamera(camTempleInside);
			if (portalDoorZoom.focused) CameraControls.pushCamera(camPortalDoor);
			if (portalZoom.focused) CameraControls.pushCamera(camPortal);
			if (firstPuzzleZoom.focused) CameraControls.pushCamera(camPuzzle1);
			if (secondPuzzleZoom.focused) CameraControls.pushCamera(camPuzzle2);
			if (thirdPuzzleZoom.focused) CameraControls.pushCamera(camPuzzle3);
			if (fourthPuzzleZoom.focused) CameraControls.pushCamera(camFourthPuzzle);
			if (leftCenterZoom.focused) CameraControls.pushCamera(camLeftPiece);
			if (rightCenterZoom.focused) CameraControls.pushCamera(camRightPiece);
			// Either portal surface ends the level; both become visible only once the key is
			// placed.
			if (prednji.focused || zadnji.focused) CameraControls.finishLevel(camPortalFinish);
			// The key becomes usable only after the snake puzzle opens rdoor1.
			if (item_PortalKey.focused) {
				CameraControls.takeItem<Items>(Items.PortalKey);
				solveQuest("GetPortalKey");
			}

			// Runs once. It needs the cube4 click, and both door cubes must already be stamped by
			// checkIfCubesCorrect.
			if (item_cube4.focused && wasStamped(rightDoorCube2) && wasStamped(leftDoorCube1) && !hiderCheck) {
				hiderCheck = true;
				stampNow(hider1, 1.0f);
				stampNow(hider2, 1.0f);
				stampNow(hider3, 1.0f);

				CameraControls.showActionCamera(camHidersAction, 1, 0, 0.5f);
			}

			// Placing the key removes it from the hand, makes the portal usable and shows both
			// portal surfaces.
			if (usingItem((int)Items.PortalKey) && portalKeyHit.hit) {
				CameraControls.removeUsedItem();
				item_portalKeyPlaced.visible = true;
				prednji.visible = zadnji.visible = true;
				Portal.usable = true;
				solveQuest("UsePortalKey");
			}

			// Lock i belongs to snake i, so lockList, puzzleLastLockerList and the snake indices
			// share one order. Clicking the engaged lock releases it; clicking another engages it
			// and releases the previous one. Example: lock 2 is engaged and lock 0 is clicked, so
			// locker 0 is stamped to 2, locker 2 to -2, and the index becomes 0. At most one lock
			// is engaged at a time.
			for (var i = 0; i < lockList.Length; i++) {
				if (lockList[i].focused) {
					if (i == currentLockedSnakeIndex) {
						stampNow(puzzleLastLockerList[i], -2);
						currentLockedSnakeIndex = -1;
						break;
					} else {
						stampNow(puzzleLastLockerList[i], 2);

						if (currentLockedSnakeIndex != -1) stampNow(puzzleLastLockerList[currentLockedSnakeIndex], -2);
						currentLockedSnakeIndex = i;
						break;
					}
				}
			}

			// Buttons react only while their puzzle camera is on top. Puzzles 2 and 3 also need
			// the laser revealed by the puzzle before them, and the snake puzzle needs Riser.
			if (reference == camPuzzle1) {
				for (var i = 0; i < firstPuzzle.Count; i++) {
					// A press is ignored while any button of this puzzle is still animating, so
					// targets change one step at a time.
					var anyAnimating = false;
					for (var j = 0; j < firstPuzzle.Count; j++)
						if (isAnimating(firstPuzzle[j].button))
							anyAnimating = true;
					if (firstPuzzle[i].button.focused && !anyAnimating) {
						// Toggles the button's pose: below 0.5 it is stamped toward 2, otherwise
						// toward -2.
						stampNow(firstPuzzle[i].button, firstPuzzle[i].button.current < 0.5f ? 2 : -2);
						handleRotationButton(firstPuzzle[i], firstPuzzleNextHotspots);
					}
				}
			} else if (reference == camPuzzle2 && laserSnake2.visible) {
				var anyAnimating = false;
				for (var i = 0; i < secondPuzzle.Count; i++) if (isAnimating(secondPuzzle[i].button)) anyAnimating = true;
				for (var i = 0; i < secondPuzzle.Count; i++)
					if (secondPuzzle[i].button.focused && !anyAnimating) {
						stampNow(secondPuzzle[i].button, secondPuzzle[i].button.current < 0.5f ? 2 : -2);
						handleRotationButton(secondPuzzle[i], secondPuzzleNextHotspots);
					}
			} else if (reference == camPuzzle3 && laserSnake3.visible) {
				var anyAnimating = false;
				for (var i = 0; i < thirdPuzzle.Count; i++) if (isAnimating(thirdPuzzle[i].button)) anyAnimating = true;
				for (var i = 0; i < thirdPuzzle.Count; i++)
					if (thirdPuzzle[i].button.focused && !anyAnimating) {
						stampNow(thirdPuzzle[i].button, thirdPuzzle[i].button.current < 0.5f ? 2 : -2);
						handleRotationButton(thirdPuzzle[i], thirdPuzzleNextHotspots);
					}
			} else if (reference == camFourthPuzzle && wasStamped(Riser)) {
				var anyAnimating = false;
				for (var i = 0; i < lastPuzzleButtons.Count; i++) if (isAnimating(lastPuzzleButtons[i].button)) anyAnimating = true;
				for (var i = 0; i < lastPuzzleButtons.Count; i++)
					if (lastPuzzleButtons[i].button.focused && !anyAnimating) {
						stampNow(lastPuzzleButtons[i].button, lastPuzzleButtons[i].button.current < 0.5f ? 2 : -2);
						// Takes each snake's current hotspots5 index and steps it by one, clamped
						// to the ends of hotspots5 rather than wrapped; an up button on the last
						// index leaves it there.
						var index1 = pickHotspotIndex(lastPuzzleButtons[i].rot1, hotspots5);
						var index2 = pickHotspotIndex(lastPuzzleButtons[i].rot2, hotspots5);
						if (lastPuzzleButtons[i].up) {
							if (index1 + 1 < hotspots5.Length) index1++;
							if (index2 + 1 < hotspots5.Length) index2++;
						} else {
							if (index1 - 1 >= 0) index1--;
							if (index2 - 1 >= 0) index2--;
						}

						// Only a snake that actually moved gets a new target, and the locked snake
						// keeps its old one. The snake index comes from the last digit of its
						// name, so a name ending in '3' gives 2.
						if (index1 != pickHotspotIndex(lastPuzzleButtons[i].rot1, hotspots5)) {
							var snakeIndex = int.Parse(lastPuzzleButtons[i].rot1.name[lastPuzzleButtons[i].rot1.name.Length - 1].ToString()) - 1;
							if (snakeIndex != currentLockedSnakeIndex) lastPuzzleNextHotspots[snakeIndex] = hotspots5[index1];
						}

						if (index2 != pickHotspotIndex(lastPuzzleButtons[i].rot2, hotspots5)) {
							var snakeIndex = int.Parse(lastPuzzleButtons[i].rot2.name[lastPuzzleButtons[i].rot2.name.Length - 1].ToString()) - 1;
							if (snakeIndex != currentLockedSnakeIndex) lastPuzzleNextHotspots[snakeIndex] = hotspots5[index2];
						}

						CameraControls.showActionCamera(camSnakesAction, 1, 0, 0.5f);
					}

				// Checked on every click in this view: all four targets must exist and exactly
				// equal lastSnakePuzzleSolution. Example: targets at 0, 0.2, 0.8, 1.0 solve it; 0,
				// 0.2, 0.8, 0.8 do not.
				var solutionFound = true;
				for (var i = 0; i < lastSnakePuzzleSolution.Length; i++)
					if (lastPuzzleNextHotspots[i] == null || lastPuzzleNextHotspots[i].position != lastSnakePuzzleSolution[i])
						solutionFound = false;
				// The !wasStamped(rdoor1) test makes the reward run once. It then releases every
				// locker and disables all snake buttons and locks.
				if (solutionFound && !wasStamped(rdoor1)) {
					stampNow(rdoor1, 1.0f, 2.20f);
					stampNow(rdoor2, 1.0f, 2.20f);

					item_PortalKey.usable = true;
					foreach (var elem in puzzleLastLockerList) stampNow(elem, -2);
					foreach (var elem in lastPuzzleButtonList) elem.usable = false;
					foreach (var elem in lockList) elem.usable = false;
				}
			}

			// Build runs on every Up event, after the puzzle input, to handle cube clicks.
			Build();
		}

		if (type == InteractionEventType.Update) {
			rotateRotators(puzzle1RotatorList, firstPuzzleNextHotspots);
			rotateRotators(puzzle2RotatorList, secondPuzzleNextHotspots);
			rotateRotators(puzzle3RotatorList, thirdPuzzleNextHotspots);
			// Snakes move toward their targets at 0.5 position units per second, and only after
			// Riser is stamped.
			for (var i = 0; i < snakeList.Length; i++)
				if (wasStamped(Riser) && lastPuzzleNextHotspots[i] != null)
					moveTowardsHotspot(snakeList[i], lastPuzzleNextHotspots[i], 0.5f * LevelTime.deltaTime);

			// The return value of stampNow(puzzle1Button1) gates the reward: button disabling, the
			// action camera, the second laser and the quest.
			if (checkRotatorSolution(puzzle1RotatorList, rotator1Solutions)) {
				if (stampNow(puzzle1Button1)) {
					foreach (var elem in puzzle1ButtonList)
						elem.usable = false;
					CameraControls.showActionCamera(camActionPuzzle1, 1.5f, 0, 0.5f);
					laserSnake2.visible = true;
					solveQuest("RotatorPuzzle1");
				}

				// While Riser is unstamped, a solved puzzle 1 slowly pulls snake3 toward
				// hotspots5[1].
				if (!wasStamped(Riser)) moveTowardsHotspot(snake3, hotspots5[1], LevelTime.deltaTime * 0.20f);
			}

			if (checkRotatorSolution(puzzle2RotatorList, rotator2Solutions)) {
				if (stampNow(puzzle2Button1)) {
					foreach (var elem in puzzle2ButtonList)
						elem.usable = false;
					CameraControls.showActionCamera(camActionPuzzle2, 1.5f, 0, 0.5f);
					laserSnake3.visible = true;
					solveQuest("RotatorPuzzle2");
				}

				// Same pull for snake4 once puzzle 2 is solved.
				if (!wasStamped(Riser)) moveTowardsHotspot(snake4, hotspots5[1], LevelTime.deltaTime * 0.20f);
			}

			// Solving puzzle 3 stamps Riser, which opens the snake puzzle. It seeds the snake
			// targets from pickHotspot on each snake's current state, replacing the hotspots4
			// placeholders set in init.
			if (checkRotatorSolution(puzzle3RotatorList, rotator3Solutions))
				if (stampNow(Riser)) {
					foreach (var elem in puzzle3ButtonList)
						elem.usable = false;
					fourthPuzzleZoom.visible = true;
					CameraControls.showActionCamera(camActionLastPuzzle, 1.5f, 0, 0.5f);
					solveQuest("RotatorPuzzle3");
					lastPuzzleNextHotspots[0] = pickHotspot(snake1, hotspots5);
					lastPuzzleNextHotspots[1] = pickHotspot(snake2, hotspots5);
					lastPuzzleNextHotspots[2] = pickHotspot(snake3, hotspots5);
					lastPuzzleNextHotspots[3] = pickHotspot(snake4, hotspots5);
				}

			// Called after this frame's rotator and snake moves.
			CameraControls.invalidateLaserCache();
		}
	}

	/// <summary>
	/// Moves each rotator toward its target by at most 0.5 * deltaTime per frame, the shorter way
	/// round the 0..1 loop, and sets it exactly on the target once within 0.001. Example: current
	/// 0.9 and target 0.1 give diff -0.8, which becomes 0.2, so the rotator moves forward and
	/// Repeat wraps it past 1 to 0. Null targets are skipped, and rotators needs at least as many
	/// entries as targetHotspots.
	/// </summary>
	private static void rotateRotators(Element[] rotators, Hotspot[] targetHotspots) {
		for (var i = 0; i < targetHotspots.Length; i++)
			if (targetHotspots[i] != null) {
				var cur = rotators[i].current;
				var diff = targetHotspots[i].position - cur;
				if (Mathf.Abs(diff) > 0.001f) {
					if (Mathf.Abs(diff) >= 0.5f) diff += diff > 0 ? -1 : 1;
					stateSet(
						rotators[i],
						Mathf.Repeat(rotators[i].current + Mathf.Clamp(diff, -0.5f * LevelTime.deltaTime, 0.5f * LevelTime.deltaTime), 1)
					);
				} else stateSet(rotators[i], targetHotspots[i].position, true);
			}
	}

	/// <summary>
	/// Steps both rotators of a button to their next or previous hotspots4 target. The index is the
	/// last digit of the name minus one, so names must end in 1 to 4; int.Parse throws on a
	/// non-digit.
	/// </summary>
	private static void handleRotationButton(RotButton button, Hotspot[] nextHotspots) {
		var index1 = int.Parse(button.rot1.name[button.rot1.name.Length - 1].ToString()) - 1;
		var index2 = int.Parse(button.rot2.name[button.rot2.name.Length - 1].ToString()) - 1;
		nextHotspots[index1] = setNextHotspot4(nextHotspots[index1], button.up);
		nextHotspots[index2] = setNextHotspot4(nextHotspots[index2], button.up);
	}

	/// <summary>
	/// True if the rotators match any listed solution row. Each rotator's hotspots4 index is taken
	/// modulo 4, so a result of 4 compares equal to 0, and each row needs at least rotators.Length
	/// entries.
	/// </summary>
	private static bool checkRotatorSolution(Element[] rotators, params int[][] correctPositions) {
		var correct = new bool[correctPositions.Length];
		for (var j = 0; j < correctPositions.Length; j++) {
			correct[j] = true;
			for (var i = 0; i < rotators.Length; i++)
				if (selectedHotspot(rotators[i], hotspots4) % 4 != correctPositions[j][i])
					correct[j] = false;
		}

		return correct.Any(o => o);
	}

	/// <summary>
	/// Handles cube clicks on the grid, the floor placeholders and the extra spots. With no cube in
	/// hand, a clicked cube is picked up or parked. With one in hand, it is placed next to a
	/// clicked grid cube, on an empty floor placeholder or on an empty extra spot. Grid changes are
	/// followed by checkIfCubesCorrect.
	/// </summary>
	private static void Build() {
		var usedCubeIndex = -1;
		// If several cube items report usingItem, the highest index wins.
		for (var i = 0; i < item_cubeList.Length; i++) if (usingItem(i)) usedCubeIndex = i;
		if (usedCubeIndex == -1) {
			for (var i = 0; i < item_cubeList.Length; i++)
				if (item_cubeList[i].focused) {
					// Locates the clicked cube in the grid; the breaks keep k, m and n at its
					// cell. If it is not found, k ends at cubes.Length, so onGrid must be tested
					// first below.
					bool onGrid = false;
					int k = 0, m = 0, n = 0;
					for (k = 0; k < cubes.Length; k++) {
						for (m = 0; m < cubes[k].Length; m++) {
							for (n = 0; n < cubes[k][m].Length; n++) {
								if (cubes[k][m][n] == item_cubeList[i]) {
									onGrid = true;
									break;
								}
							}

							if (onGrid) break;
						}

						if (onGrid) break;
					}

					var noCubeAbove = false;

					// A grid cube with another cube directly above it on the next layer cannot be
					// taken; cubes on the top layer always can.
					if (onGrid && k != 2 && cubes[k + 1][m][n] != null) noCubeAbove = false;
					else noCubeAbove = true;

					if (noCubeAbove)
						if (CameraControls.takeItem<Items>((Items)i)) {
							if (item_cubeList[i] == item_cube5) rightCenterZoom.usable = false;
							if (item_cubeList[i] == item_cube4) leftCenterZoom.usable = false;
							if (onGrid) {
								cubes[k][m][n] = null;
							} else {
								// Off the grid, the cube either sat on an extra spot, which is
								// then cleared, or is a first pickup from the level, which may
								// solve a quest. Cubes 6 and 7 each clear their left-temple flag,
								// and the quest is solved when both are gone.
								var extra = Array.FindIndex(elementsOnExtra, o => o == item_cubeList[i]);
								if (extra != -1) {
									elementsOnExtra[extra] = null;
								} else {
									if (i == 6 || i == 7) {
										leftTempleCubes[i - 6] = false;
										if (!leftTempleCubes.Any(o => o)) solveQuest("TakeCubesInLeftTemple");
									} else if (i == 5) solveQuest("TakeCubesInRightTemple");
									else if (i == 4) solveQuest("GetCrossPuzzleCube");
									else if (i == 3) solveQuest("GetWeirdPuzzleCube");
								}
							}
						} else if (onGrid)
							for (var j = 0; j < elementsOnExtra.Length; j++)
								if (elementsOnExtra[j] == null) {
									// Reached when takeItem refuses a grid cube: the cube moves to
									// the first free extra spot, lifted 2 units, and leaves the
									// grid. With all six spots full it stays where it is.
									var offset = new Vector3(0, 2, 0);
									elementsOnExtra[j] = cubes[k][m][n];
									var elem = cubes[k][m][n];
									elem.gameObject.transform.rotation = lastPuzzleExtraSpotList[j].gameObject.transform.rotation;
									elem.gameObject.transform.position = lastPuzzleExtraSpotList[j].gameObject.transform.position + offset;
									elem.visible = true;
									cubes[k][m][n] = null;
									break;
								}
				}

			// Runs after every click made with no cube in hand, because removing a cube can also
			// complete a pattern that needs that cell empty.
			checkIfCubesCorrect();
		}

		if (usedCubeIndex != -1) {
			for (var j = 0; j < item_cubeList.Length; j++) {
				// Cubes parked on extra spots are not valid targets for stacking.
				var onExtraSpot = false;
				for (var l = 0; l < elementsOnExtra.Length; l++)
					if (item_cubeList[j] == elementsOnExtra[l])
						onExtraSpot = true;
				// Uses the layer mask argument as given; QueryTriggerInteraction.Collide lets the
				// ray hit trigger colliders too.
				if (item_cubeList[j].focused && usingItem(usedCubeIndex) && !onExtraSpot && Physics.Raycast(
						camera.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition),
						out var hit,
						Mathf.Infinity,
						11,
						QueryTriggerInteraction.Collide
					)) {
					var element = item_cubeList[usedCubeIndex];
					// The hit face's normal, rounded to a unit axis, picks the neighbour cell; for
					// example a top-face normal (0, 1, 0) gives UP.
					var axisStep = getZeroOneVector(hit.normal);
					var targetedCube = getCubeForGameObject(hit.transform.gameObject);
					if (targetedCube != null && updateGridElement(targetedCube, element, getDirection(axisStep))) {
						element.gameObject.transform.rotation = hit.transform.rotation;
						// The placed cube sits 5 world units from the hit cube along that same
						// axis.
						element.gameObject.transform.position = hit.transform.position + axisStep * 5;
						element.visible = true;
						CameraControls.removeUsedItem();
						checkIfCubesCorrect();
					}
				}
			}

			// Floor placeholder i maps to the layer-0 cell at row i / 3 and column i % 3, so i = 5
			// gives cubes[0][1][2]. A cube is placed only if testfloor0[i] is -1 and that cell is
			// empty.
			for (var i = 0; i < lastPuzzlePlacerHolderList.Length; i++)
				if (lastPuzzlePlacerHolderList[i].focused && usedCubeIndex != -1)
					if (usingItem(usedCubeIndex))
						if (testfloor0[i] == -1 && cubes[0][i / 3][i % 3] == null) {
							var offset = new Vector3(0, 2, 0);
							var element = item_cubeList[usedCubeIndex];
							element.gameObject.transform.rotation = lastPuzzlePlacerHolderList[i].gameObject.transform.rotation;
							element.gameObject.transform.position = lastPuzzlePlacerHolderList[i].gameObject.transform.position + offset;
							element.visible = true;
							CameraControls.removeUsedItem();
							var targetSpotX = i % 3;
							var targetSpotZ = i / 3;
							cubes[0][targetSpotZ][targetSpotX] = element;
							checkIfCubesCorrect();
						}

			// Extra spot i takes a cube only when empty. Extra spots are not part of the grid, so
			// no pattern check follows.
			for (var i = 0; i < lastPuzzleExtraSpotList.Length; i++)
				if (lastPuzzleExtraSpotList[i].focused && usedCubeIndex != -1)
					if (usingItem(usedCubeIndex))
						if (elementsOnExtra[i] == null) {
							var offset = new Vector3(0, 2, 0);
							var element = item_cubeList[usedCubeIndex];
							element.gameObject.transform.rotation = lastPuzzleExtraSpotList[i].gameObject.transform.rotation;
							element.gameObject.transform.position = lastPuzzleExtraSpotList[i].gameObject.transform.position + offset;
							element.visible = true;
							elementsOnExtra[i] = element;
							CameraControls.removeUsedItem();
						}
		}
	}

	/// <summary>
	/// Linear search of the grid for the cube that owns the hit object. It returns null when the
	/// object is not a grid cube, and that stops the placement.
	/// </summary>
	private static Element getCubeForGameObject(GameObject go) {
		for (var i = 0; i < cubes.Length; i++)
			for (var j = 0; j < cubes[i].Length; j++)
				for (var k = 0; k < cubes[i].Length; k++)
					if (cubes[i][j][k] != null && cubes[i][j][k].gameObject == go)
						return cubes[i][j][k];
		return null;
	}

	/// <summary>
	/// Writes selectedCube into the neighbour cell of targetedCube in direction dir and returns
	/// true. It returns false when dir is ERROR, or when the neighbour is outside the 3x3x3 grid or
	/// already filled. There is no DOWN case, so placing beneath a cube is always rejected.
	/// </summary>
	private static bool updateGridElement(Element targetedCube, Element selectedCube, Direction dir) {
		if (dir == Direction.ERROR) return false;

		// Find the target spot
		var x = -1;
		var y = -1;
		var z = -1;
		// x is the layer, y the row and z the column, in the same order as
		// cubes[layer][row][column].
		for (var i = 0; i < cubes.Length; i++) {
			for (var j = 0; j < cubes[i].Length; j++) {
				for (var k = 0; k < cubes[i].Length; k++) {
					if (cubes[i][j][k] == targetedCube) {
						x = i;
						y = j;
						z = k;
					}
				}
			}
		}

		switch (dir) {
		// UP raises the layer, RIGHT and LEFT change the column, FORWARD lowers the row and BACK
		// raises it.
		case Direction.UP:
			if (x == 2)
				return false;
			if (cubes[x + 1][y][z] != null)
				return false;
			cubes[x + 1][y][z] = selectedCube;
			break;
		case Direction.RIGHT:
			if (z == 2)
				return false;
			if (cubes[x][y][z + 1] != null)
				return false;
			cubes[x][y][z + 1] = selectedCube;
			break;
		case Direction.LEFT:
			if (z == 0)
				return false;
			if (cubes[x][y][z - 1] != null)
				return false;
			cubes[x][y][z - 1] = selectedCube;
			break;
		case Direction.FORWARD:
			if (y == 0)
				return false;
			if (cubes[x][y - 1][z] != null)
				return false;
			cubes[x][y - 1][z] = selectedCube;
			break;
		case Direction.BACK:
			if (y == 2)
				return false;
			if (cubes[x][y + 1][z] != null)
				return false;
			cubes[x][y + 1][z] = selectedCube;
			break;
		}

		Debug.Log(dir);
		return true;
	}

	/// <summary>
	/// Compares grid occupancy against each pattern set. A variant matches only if every cell
	/// agrees: filled where the pattern is true and empty where it is false. Each set is skipped
	/// once its door or lid has been stamped. A match stamps that element, makes its reward usable
	/// and shows an action camera.
	/// </summary>
	private static void checkIfCubesCorrect() {
		var crossArray = new[] {
			true, true, true, true, true, true
		};
		var meshArray = new[] {
			true, true, true, true
		};
		var endMatches = true;
		var secretChestArray = new[] {
			true, true, true, true
		};


		for (var i = 0; i < cubes.Length; i++)
			for (var j = 0; j < cubes[i].Length; j++)
				for (var k = 0; k < cubes[i][j].Length; k++) {
					// Flags start true and only ever turn false, so a single disagreeing cell
					// rules a variant out.
					if (!wasStamped(rightDoorCube2)) {
						for (var l = 0; l < correctCross.Length; l++) {
							if (cubes[i][j][k] != null && !correctCross[l][i][j][k])
								crossArray[l] = false;
							if (cubes[i][j][k] == null && correctCross[l][i][j][k])
								crossArray[l] = false;
						}
					}

					if (!wasStamped(leftDoorCube1)) {
						for (var l = 0; l < correctMesh.Length; l++) {
							if (cubes[i][j][k] != null && !correctMesh[l][i][j][k])
								meshArray[l] = false;
							if (cubes[i][j][k] == null && correctMesh[l][i][j][k])
								meshArray[l] = false;
						}
					}

					if (!wasStamped(portalDoor)) {
						if (cubes[i][j][k] != null && !correctEnd[i][j][k])
							endMatches = false;
						if (cubes[i][j][k] == null && correctEnd[i][j][k])
							endMatches = false;
					}

					if (!wasStamped(note3Lid)) {
						for (var l = 0; l < correctSecret.Length; l++) {
							if (cubes[i][j][k] != null && !correctSecret[l][i][j][k])
								secretChestArray[l] = false;
							if (cubes[i][j][k] == null && correctSecret[l][i][j][k])
								secretChestArray[l] = false;
						}
					}
				}

		for (var i = 0; i < crossArray.Length; i++) {
			if (crossArray[i] && !wasStamped(rightDoorCube2)) {
				stampNow(rightDoorCube2, 1, 0.75f);
				item_cube5.usable = true;
				CameraControls.showActionCamera(camRightPieceAction, 2, 0.25f, 0.5f);
			}
		}

		for (var i = 0; i < meshArray.Length; i++) {
			if (meshArray[i] && !wasStamped(leftDoorCube1)) {
				stampNow(leftDoorCube1, 1, 0.75f);
				item_cube4.usable = true;
				CameraControls.showActionCamera(camLeftPieceAction, 2, 0.25f, 0.5f);
			}
		}

		if (endMatches && !wasStamped(portalDoor)) {
			stampNow(portalDoor, 1, 0.75f);
			portalDoorZoom.usable = true;
			CameraControls.showActionCamera(camPortalDoorAction, 1.5f, 0.25f, 0.5f);
			solveQuest("OpenFinalDoor");
		}

		if (!wasStamped(note3Lid)) {
			if (secretChestArray.Any(o => o)) {
				stampNow(note3Lid, 1);
				note3.usable = true;
				CameraControls.showActionCamera(camHint1, 1.5f, 0, 0.5f);
			}
		}
	}

	/// <summary>
	/// Steps a hotspots4 target by one index: increment goes 0, 1, 2, 3, 0 and decrement goes the
	/// other way, with a position near 1 treated like 0. Example: position 0.75 with increment
	/// returns hotspots4[0]. A position not within 0.01 of any of these values falls back to
	/// hotspots4[0].
	/// </summary>
	private static Hotspot setNextHotspot4(Hotspot currentHotspot, bool increment = true) {
		var pos = currentHotspot.position;
		if (closeEnough(pos, 0, 0.01f) || closeEnough(pos, 1, 0.01f)) {
			if (increment) return hotspots4[1];
			return hotspots4[3];
		}

		if (closeEnough(pos, 0.25f, 0.01f)) {
			if (increment) return hotspots4[2];
			return hotspots4[0];
		}

		if (closeEnough(pos, 0.5f, 0.01f)) {
			if (increment) return hotspots4[3];
			return hotspots4[1];
		}

		if (closeEnough(pos, 0.75f, 0.01f)) {
			if (increment) return hotspots4[0];
			return hotspots4[2];
		}

		return hotspots4[0];
	}

	/// <summary>
	/// Maps a rounded unit normal to a grid direction; down or any non-axis vector gives ERROR.
	/// </summary>
	private static Direction getDirection(Vector3 vector) {
		if (vector3Equal(vector, Vector3.up)) return Direction.UP;
		if (vector3Equal(vector, Vector3.right)) return Direction.RIGHT;
		if (vector3Equal(vector, Vector3.left)) return Direction.LEFT;
		if (vector3Equal(vector, Vector3.forward)) return Direction.FORWARD;
		if (vector3Equal(vector, Vector3.back)) return Direction.BACK;
		return Direction.ERROR;
	}

	/// <summary>
	/// Equal when the distance is under 0.01 (squared distance under 0.0001).
	/// </summary>
	private static bool vector3Equal(Vector3 a, Vector3 b) {
		return Vector3.SqrMagnitude(a - b) < 0.0001;
	}

	/// <summary>
	/// Rounds each component to the nearest integer, so (0.02, 0.99, 0.01) becomes (0, 1, 0). An
	/// oblique normal such as (0.6, 0.6, 0) rounds to (1, 1, 0), which getDirection rejects.
	/// </summary>
	private static Vector3 getZeroOneVector(Vector3 input) {
		input.x = Mathf.RoundToInt(input.x);
		input.y = Mathf.RoundToInt(input.y);
		input.z = Mathf.RoundToInt(input.z);
		return input;
	}

	/// <summary>
	/// Binds one button to the two elements it moves and to its step direction. As a struct it is
	/// copied whenever it is read from the lists.
	/// </summary>
	private struct RotButton {
		public Element button;
		public Element rot1;
		public Element rot2;
		public bool up;

		public RotButton(Element button, Element rot1, Element rot2, bool up) {
			this.button = button;
			this.rot1 = rot1;
			this.rot2 = rot2;
			this.up = up;
		}
	}

	/// <summary>
	/// The order matches the initItems lists and item_cubeList, so a cube index i doubles as
	/// (Items)i.
	/// </summary>
	private enum Items {
		Cube1, Cube2, Cube3, Cube4, Cube5, Cube6, Cube7, Cube8, PortalKey

	}

	/// <summary>
	/// ERROR comes first, so a default Direction value is ERROR.
	/// </summary>
	private enum Direction {
		ERROR, UP, RIGHT, LEFT, FORWARD, BACK
	}
}
