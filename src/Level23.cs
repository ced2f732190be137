/*
 * Runs one puzzle level: init sets up elements, items, quests, sounds and four snake puzzles, and
 * processEvent then takes every Down, DragEnd, Up and Update event to drive drags, clicks, item
 * use and per-frame animation. Each snake puzzle keeps a 7-by-9 integer grid in a SnakeContext. A
 * start button grows the snakes and updateGrid steps their heads one cell; if its cell count no
 * longer matches the expected total, a timer restarts that puzzle. The camera on top of the stack
 * picks which context clicks and movement act on. save and load write and read the shared static
 * state in one fixed order.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;
using System.IO;

public class Level23 : LevelBase23
{
	/// <summary>
	/// Reads the level state in exactly the order save writes it, so a change to one side must be
	/// mirrored in the other. The contexts array is not recreated here: each SnakeContext that init
	/// built is refilled in place. Because of that, init must have run first, and fields the stream
	/// does not carry keep the values init gave them.
	/// </summary>
	public static void load(BinaryReader reader)
	{
		// The last-snake pieces are stored as element references, with the count first.
		Level23.lastSnake = new Element[reader.ReadInt32()];
		for(int I = 0; I < Level23.lastSnake.Length; I++)
		{
			Level23.lastSnake[I] = CameraControls.readElement(reader);
		}
		// Restores which snake context head clicks, updateGrid and per-frame movement act on.
		Level23.currentContextIndex = reader.ReadInt32();
		Level23.isPoolRotationDone = reader.ReadBoolean();
		Level23.initialWheelVector = UnityUtils.readVector3(reader);
		Level23.leverWheelPosition = UnityUtils.readVector3(reader);
		Level23.lastMove = reader.ReadSingle();
		Level23.rotatorDirections = new float[reader.ReadInt32()];
		for(int J = 0; J < Level23.rotatorDirections.Length; J++)
		{
			Level23.rotatorDirections[J] = reader.ReadSingle();
		}
		Level23.lastSnakeMax = reader.ReadSingle();
		Level23.dEnd = reader.ReadSingle();
		Level23.dReset = reader.ReadSingle();
		// The loop takes its length from the four-entry contexts array built by init, since save
		// writes the contexts with no count in front.
		for(int K = 0; K < Level23.contexts.Length; K++)
		{
			Level23.contexts[K] = Level23.SnakeContext.read(Level23.contexts[K], reader);
		}
	}

	/// <summary>
	/// Writes the level state. The field order here is the file format that load reads back, so
	/// both must change together. Snake contexts are written last, one after another, and load
	/// takes their number from the existing contexts array.
	/// </summary>
	public static void save(BinaryWriter writer)
	{
		writer.Write(Level23.lastSnake.Length);
		for(int I = 0; I < Level23.lastSnake.Length; I++)
		{
			CameraControls.writeElement(writer, Level23.lastSnake[I]);
		}
		writer.Write(Level23.currentContextIndex);
		writer.Write(Level23.isPoolRotationDone);
		UnityUtils.writeVector3(writer, Level23.initialWheelVector);
		UnityUtils.writeVector3(writer, Level23.leverWheelPosition);
		writer.Write(Level23.lastMove);
		// Each array's length is written before its contents so load can size the array before
		// reading.
		writer.Write(Level23.rotatorDirections.Length);
		for(int J = 0; J < Level23.rotatorDirections.Length; J++)
		{
			writer.Write(Level23.rotatorDirections[J]);
		}
		writer.Write(Level23.lastSnakeMax);
		writer.Write(Level23.dEnd);
		writer.Write(Level23.dReset);
		for(int K = 0; K < Level23.contexts.Length; K++)
		{
			Level23.SnakeContext.save(Level23.contexts[K], writer);
		}
	}

	/// <summary>
	/// Puts the level in its starting state and pushes the first camera. The contexts array must
	/// exist before initSnakes fills it, and every element must be configured before the camera
	/// push at the end.
	/// </summary>
	public static void init()
	{
		LevelBase23.initLevel();
		// The six offsets and the six elements pair by position with the Items values Knife,
		// Liana, Handle, Key, rotator2 and rotator3, so all three lists must keep the same order.
		LevelBase.initItems(typeof(Level23.Items), new ItemTransformOffset[]
		{
			new ItemTransformOffset(0.05f, 0f, 0f, 332.71f, -39.61f, 40.10f, 16f), 
			new ItemTransformOffset(0f, 0f, 0f, 0f, 0f, 0f, 10f), 
			new ItemTransformOffset(0f, 0f, 0f, -39.5f, -38.9f, 143.10f, 15f), 
			new ItemTransformOffset(0f, 0f, 0f, 53.6f, 184.10f, -91.91901f, 15f), 
			new ItemTransformOffset(-0.02f, 0.04f, -0.04f, -176.7f, 88.93f, -10.8f, 38f),
			new ItemTransformOffset(-0.02f, 0.04f, -0.04f, -176.7f, 88.93f, -10.8f, 38f)
		}, new Element[]
		{
			LevelBase23.knife, 
			LevelBase23.lianaUp, 
			LevelBase23.handleBridgeLeft, 
			LevelBase23.item_portalKey, 
			LevelBase23.rotator2, 
			LevelBase23.rotator3
		});
		LevelBase.initQuests(Level23.quests, Level23.quests);
		// getNextHotspot4 indexes this array up to entry 4, so it needs at least five stops. Snake
		// heads, door handles and bridge columns all snap to these same stops.
		Level23.hotspot4 = LevelBase.regularHotspots(4);
		// One context per snake puzzle. The index given to initSnakes and restartSnakes selects
		// the hard-coded grid layout, and the puzzle cameras in the Update branch map to the same
		// indices.
		Level23.contexts = new Level23.SnakeContext[4];
		for(int I = 0; I < Level23.contexts.Length; I++)
		{
			Level23.contexts[I] = new Level23.SnakeContext();
		}
		// Each call passes one Direction per head, the head elements and one tail list per head,
		// all in the same order. A head's position in headList becomes its grid id: index 0 is 10,
		// index 1 is 20 and index 2 is 30.
		Level23.initSnakes(0, LevelBase23.Snake1HeadList, new Level23.Direction[]
		{
			Level23.Direction.Down, 
			Level23.Direction.Down
		}, new Element[][]
		{
			LevelBase23.Game1Snake1TailList, 
			LevelBase23.Game1Snake2TailList
		});
		Level23.initSnakes(1, LevelBase23.Snake2HeadList, new Level23.Direction[]
		{
			Level23.Direction.Down, 
			Level23.Direction.Down, 
			Level23.Direction.Down
		}, new Element[][]
		{
			LevelBase23.Game2Snake1TailList, 
			LevelBase23.Game2Snake2TailList, 
			LevelBase23.Game2Snake3TailList
		});
		Level23.initSnakes(2, LevelBase23.Snake4HeadList, new Level23.Direction[]
		{
			Level23.Direction.Right, 
			Level23.Direction.Right, 
			Level23.Direction.Right
		}, new Element[][]
		{
			LevelBase23.Game4Snake1TailList, 
			LevelBase23.Game4Snake2TailList, 
			LevelBase23.Game4Snake3TailList
		});
		// In this puzzle the heads start facing different ways; getForwardDirection adds each
		// head's rotation stop to these offsets.
		Level23.initSnakes(3, LevelBase23.Snake5HeadList, new Level23.Direction[]
		{
			Level23.Direction.Down, 
			Level23.Direction.Left, 
			Level23.Direction.Up
		}, new Element[][]
		{
			LevelBase23.Game5Snake1TailList, 
			LevelBase23.Game5Snake2TailList, 
			LevelBase23.Game5Snake3TailList
		});
		LevelBase23.caveExitZoom.visible = false;
		LevelBase23.caveEnterZoom.visible = false;
		LevelBase23.topPlatoZoom.visible = false;
		LevelBase23.doorFourZoom.visible = false;
		LevelBase23.item_portalKeyPlaced.visible = false;
		// Whirlpool elements wrap around so the steady per-frame offset in Update can keep turning
		// them without reaching an end.
		for(int J = 0; J < LevelBase23.whirlpoolList.Length; J++)
		{
			LevelBase23.whirlpoolList[J].repeatMode = RepeatMode.Repeat;
		}
		// The three sand emitters are looked up by scene object name and stopped; each one is
		// played when its door or cave event fires.
		Level23.pParticlesFallingSand3 = GameObject.Find("FallingSand3").GetComponent<ParticleSystem>();
		Level23.pParticlesFallingSand3.Stop();
		Level23.pParticlesFallingSand2 = GameObject.Find("FallingSand2").GetComponent<ParticleSystem>();
		Level23.pParticlesFallingSand2.Stop();
		Level23.pParticlesFallingSand1 = GameObject.Find("FallingSand1").GetComponent<ParticleSystem>();
		Level23.pParticlesFallingSand1.Stop();
		Level23.bigCircle = GameObject.Find("ParticlesBigCircle");
		Level23.smallCircle = GameObject.Find("ParticlesSmallCircle");
		Level23.isPoolRotationDone = false;
		// The three pool wheels wrap around and start at 0.25, 0.75 and 0.5. These states are far
		// apart, so the alignment test in Update is false at the start.
		CameraControls.setElementAxis(LevelBase23.largeWheelRot, Vector3.forward, RepeatMode.Repeat, float.NaN, float.NaN);
		CameraControls.setElementAxis(LevelBase23.mediumWheelRot, Vector3.forward, RepeatMode.Repeat, float.NaN, float.NaN);
		CameraControls.setElementAxis(LevelBase23.smallWheelRot, Vector3.forward, RepeatMode.Repeat, float.NaN, float.NaN);
		LevelBase23.largeWheelRot.current = (LevelBase23.largeWheelRot.commited = 0.25f);
		LevelBase23.mediumWheelRot.current = (LevelBase23.mediumWheelRot.commited = 0.75f);
		LevelBase23.smallWheelRot.current = (LevelBase23.smallWheelRot.commited = 0.5f);
		LevelBase23.note2.usable = false;
		LevelBase23.note3.usable = false;
		LevelBase23.handleBridgeLeft.usable = false;
		LevelBase23.knifePlaced.visible = false;
		LevelBase23.item_lianaPlaced.visible = false;
		LevelBase23.handleLeftPlaced.visible = false;
		LevelBase23.item_portalKey.usable = false;
		LevelBase23.handleBridgeLeftBottom.usable = true;
		LevelBase23.rotator3Placed.visible = (LevelBase23.rotator2Placed.visible = false);
		// These start buttons stay unusable until the three door handles are solved in Update.
		LevelBase23.BtnStart4.usable = (LevelBase23.BtnStart5.usable = (LevelBase23.BtnStart6.usable = false));
		LevelBase23.jumpZoomEnd.usable = false;
		LevelBase23.jumpToPortalZoom.usable = false;
		LevelBase23.rotator3.usable = false;
		LevelBase23.leverWheel.dragPriority = true;
		CameraControls.setElementAxis(LevelBase23.leverWheel, Vector3.forward, RepeatMode.Repeat, float.NaN, float.NaN);
		CameraControls.setElementAxis(LevelBase23.ivyWheelLeft, Vector3.forward, RepeatMode.Repeat, float.NaN, float.NaN);
		CameraControls.setElementAxis(LevelBase23.wheelLiana, Vector3.forward, RepeatMode.Repeat, float.NaN, float.NaN);
		LevelBase23.camTopPlato.cameraType = CameraType.LookX200;
		// These values are saved with the level; Update clears initialWheelVector and lastMove
		// whenever the lever wheel is not held.
		Level23.initialWheelVector = Vector3.zero;
		Level23.leverWheelPosition = Vector3.zero;
		// Both timers start at -1. stampTimer later sets them and waitForTimer watches them in
		// Update.
		Level23.dEnd = (Level23.dReset = -1f);
		// current, target and commited all start at 0.5. The bridge handles spring back to this
		// point in Update, and in processEvent it maps to a tilt of 0.
		LevelBase23.handleBridgeRight.current = (LevelBase23.handleBridgeRight.target = (LevelBase23.handleBridgeRight.commited = 0.5f));
		LevelBase23.handleBridgeLeftBottom.current = (LevelBase23.handleBridgeLeftBottom.target = (LevelBase23.handleBridgeLeftBottom.commited = 0.5f));
		LevelBase23.columnMove1.current = (LevelBase23.columnMove1.target = (LevelBase23.columnMove1.commited = 0.5f));
		LevelBase23.columnMove2.current = (LevelBase23.columnMove2.target = (LevelBase23.columnMove2.commited = 0.5f));
		// One spin speed per rotator, in the order rotator1, rotator2Placed, rotator3Placed.
		Level23.rotatorDirections = new float[3];
		CameraControls.setElementAxis(LevelBase23.rotator1, Vector3.right, RepeatMode.Repeat, float.NaN, float.NaN);
		CameraControls.setElementAxis(LevelBase23.rotator2Placed, Vector3.right, RepeatMode.Repeat, float.NaN, float.NaN);
		CameraControls.setElementAxis(LevelBase23.rotator3Placed, Vector3.right, RepeatMode.Repeat, float.NaN, float.NaN);
		// The last snake's pieces are moved together by boundsSet and stampNow; the head is listed
		// last and is the piece whose state the code tests.
		Level23.lastSnake = new Element[]
		{
			LevelBase23.SnakeLastTail1, 
			LevelBase23.SnakeLastTail2, 
			LevelBase23.SnakeLastTail3, 
			LevelBase23.SnakeLastHead
		};
		LevelBase23.note3Lid.soundSlide = new Sound(AudioLib.stoneCaseSlide, false, 50f, 70f, 1f);
		LevelBase23.waterfallGO1.soundLoop = new Sound(AudioLib.waterfallLoop, false, 10f, 50f, 1f);
		LevelBase23.waterfallGO2.soundLoop = new Sound(AudioLib.waterfallLoop, false, 10f, 100f, 1f);
		LevelBase23.BtnStart1.soundActivate = new Sound(AudioLib.stoneClick, false, 50f, 70f, 1f);
		LevelBase23.Snake1Head1.soundSlide = new Sound(AudioLib.stoneSlide, false, 50f, 70f, 1f);
		LevelBase23.Snake1Head2.soundSlide = new Sound(AudioLib.stoneSlide, false, 50f, 70f, 1f);
		LevelBase23.Snake2Head1.soundSlide = new Sound(AudioLib.stoneSlide, false, 50f, 70f, 1f);
		LevelBase23.Snake2Head2.soundSlide = new Sound(AudioLib.stoneSlide, false, 50f, 70f, 1f);
		LevelBase23.Snake2Head3.soundSlide = new Sound(AudioLib.stoneSlide, false, 50f, 70f, 1f);
		LevelBase23.Snake4Head1.soundSlide = new Sound(AudioLib.stoneSlide, false, 50f, 70f, 1f);
		LevelBase23.Snake4Head2.soundSlide = new Sound(AudioLib.stoneSlide, false, 50f, 70f, 1f);
		LevelBase23.Snake4Head3.soundSlide = new Sound(AudioLib.stoneSlide, false, 50f, 70f, 1f);
		LevelBase23.Snake5Head1.soundSlide = new Sound(AudioLib.stoneSlide, false, 50f, 70f, 1f);
		LevelBase23.Snake5Head2.soundSlide = new Sound(AudioLib.stoneSlide, false, 50f, 70f, 1f);
		LevelBase23.Snake5Head3.soundSlide = new Sound(AudioLib.stoneSlide, false, 50f, 70f, 1f);
		LevelBase23.SnakeLastHead.soundSlide = new Sound(AudioLib.stoneSlide, false, 50f, 70f, 1f);
		LevelBase23.door1.soundSlide = new Sound(AudioLib.hugeStoneSlide, false, 50f, 70f, 1f);
		LevelBase23.handleBridgeRight.soundSlide = new Sound(AudioLib.stoneSlide, false, 50f, 70f, 1f);
		LevelBase23.handleBridgeLeft.soundActivate = new Sound(AudioLib.stoneDropGrass, false, 50f, 70f, 1f);
		LevelBase23.handleLeftPlaced.soundActivate = new Sound(AudioLib.smallStoneInsert, false, 50f, 70f, 1f);
		LevelBase23.handleBridgeLeftBottom.soundSlide = new Sound(AudioLib.stoneSlide, false, 50f, 70f, 1f);
		LevelBase23.columnMove2.soundSlide = new Sound(AudioLib.stoneCaseSlide, false, 50f, 150f, 0.7f);
		LevelBase23.columnMove1.soundSlide = new Sound(AudioLib.stoneCaseSlide, false, 50f, 150f, 0.7f);
		LevelBase23.doorAutomatic.soundSlide = new Sound(AudioLib.hugeStoneSlide, false, 100f, 200f, 1f);
		LevelBase23.item_lianaPlaced.soundActivate = new Sound(AudioLib.liana, false, 50f, 70f, 1f);
		LevelBase23.knifePlaced.soundActivate = new Sound(AudioLib.stoneKnifeInsert, false, 50f, 70f, 1f);
		LevelBase23.lianaDoor.soundSlide = new Sound(AudioLib.hugeStoneSlide, false, 50f, 70f, 1f);
		LevelBase23.leverWheel.soundSlide = new Sound(AudioLib.stoneSlide, false, 50f, 70f, 1f);
		LevelBase23.BtnStart2.soundActivate = new Sound(AudioLib.stoneClick, false, 50f, 70f, 1f);
		LevelBase23.door2.soundSlide = new Sound(AudioLib.hugeStoneSlide, false, 50f, 70f, 1f);
		LevelBase23.handle1.soundSlide = new Sound(AudioLib.stoneSlide, false, 50f, 70f, 1f);
		LevelBase23.handle2.soundSlide = new Sound(AudioLib.stoneSlide, false, 50f, 70f, 1f);
		LevelBase23.handle3.soundSlide = new Sound(AudioLib.stoneSlide, false, 50f, 70f, 1f);
		LevelBase23.doorHandle1.soundSlide = new Sound(AudioLib.stoneCaseSlide, false, 50f, 100f, 1f);
		LevelBase23.doorHandle2.soundSlide = new Sound(AudioLib.stoneCaseSlide, false, 50f, 100f, 1f);
		LevelBase23.doorHandle3.soundSlide = new Sound(AudioLib.stoneCaseSlide, false, 50f, 100f, 1f);
		LevelBase23.BtnStart4.soundActivate = new Sound(AudioLib.stoneClick, false, 50f, 70f, 1f);
		LevelBase23.BtnStart5.soundActivate = new Sound(AudioLib.stoneClick, false, 50f, 70f, 1f);
		LevelBase23.BtnStart6.soundActivate = new Sound(AudioLib.stoneClick, false, 50f, 70f, 1f);
		LevelBase23.rotator1.soundSlide = new Sound(AudioLib.stoneSlide, false, 50f, 70f, 1f);
		LevelBase23.rotator2.soundSlide = new Sound(AudioLib.stoneSlide, false, 50f, 70f, 1f);
		LevelBase23.rotator3.soundSlide = new Sound(AudioLib.stoneSlide, false, 50f, 70f, 1f);
		LevelBase23.doorFinale.soundSlide = new Sound(AudioLib.hugeStoneSlide, false, 50f, 70f, 1f);
		LevelBase23.drawBridgeEnd.soundSlide = new Sound(AudioLib.hugeStoneSlide, false, 50f, 70f, 1f);
		LevelBase23.empLargeRotSecondAnim.soundSlide = new Sound(AudioLib.moveLogsWater, false, 50f, 70f, 1f);
		// Each pair names a from-camera, a to-camera and the footstep sound for that move; the
		// first pair has no from-camera.
		LevelBase.initMovementSounds(new CameraPairSound[]
		{
			new CameraPairSound(null, LevelBase23.camMain, new Sound(AudioLib.grassWalk, true, 50f, 70f, 1f)), 
			new CameraPairSound(LevelBase23.camMain, LevelBase23.camStepsFirst, new Sound(AudioLib.grassWalk, true, 50f, 70f, 1f)), 
			new CameraPairSound(LevelBase23.camStepsFirst, LevelBase23.camStairsMiddle, new Sound(AudioLib.stoneWalk, true, 50f, 70f, 1f)), 
			new CameraPairSound(LevelBase23.camStairsMiddle, LevelBase23.camHandleTree, new Sound(AudioLib.grassWalk, true, 50f, 70f, 1f)), 
			new CameraPairSound(LevelBase23.camStairsMiddle, LevelBase23.camDoorFirst, new Sound(AudioLib.stoneGrassRun, true, 50f, 70f, 1f)), 
			new CameraPairSound(LevelBase23.camDoorFirst, LevelBase23.camCaveEnter, new Sound(AudioLib.grassWalk, true, 50f, 70f, 1f)), 
			new CameraPairSound(LevelBase23.camCaveEnter, LevelBase23.camCaveInside, new Sound(AudioLib.grassWalk, true, 50f, 70f, 1f)), 
			new CameraPairSound(LevelBase23.camCaveInside, LevelBase23.camHintGatesSquares, new Sound(AudioLib.grassRun, true, 50f, 70f, 1f)), 
			new CameraPairSound(LevelBase23.camHintGatesSquares, LevelBase23.camDoorSecond, new Sound(AudioLib.grassWalk, true, 50f, 70f, 1f)), 
			new CameraPairSound(LevelBase23.camDoorSecond, LevelBase23.camCaveExit, new Sound(AudioLib.stoneWalk, true, 50f, 70f, 1f)), 
			new CameraPairSound(LevelBase23.camCaveExit, LevelBase23.camCave1, new Sound(AudioLib.stoneWalk, true, 50f, 70f, 1f)), 
			new CameraPairSound(LevelBase23.camCave1, LevelBase23.camCave1Puzzle, new Sound(AudioLib.stoneWalk, true, 50f, 70f, 1f)), 
			new CameraPairSound(LevelBase23.camCave1, LevelBase23.camDoorThree, new Sound(AudioLib.stoneWalk, true, 50f, 70f, 1f)), 
			new CameraPairSound(LevelBase23.camDoorThree, LevelBase23.camDoorFour, new Sound(AudioLib.stoneRun, true, 50f, 70f, 1f)), 
			new CameraPairSound(LevelBase23.camDoorFour, LevelBase23.camTopPlato, new Sound(AudioLib.stoneGrassRun, true, 50f, 70f, 1f)), 
			new CameraPairSound(LevelBase23.camTopPlato, LevelBase23.camTopPuzzleLeft, new Sound(AudioLib.stoneWalk, true, 50f, 70f, 1f)), 
			new CameraPairSound(LevelBase23.camTopPlato, LevelBase23.camCircleRotPuzzle, new Sound(AudioLib.stoneWalk, true, 50f, 70f, 1f)), 
			new CameraPairSound(LevelBase23.camTopPlato, LevelBase23.camTopPuzzleMiddle, new Sound(AudioLib.stoneWalk, true, 50f, 70f, 1f)), 
			new CameraPairSound(LevelBase23.camTopPlato, LevelBase23.camTopPuzzleRight, new Sound(AudioLib.stoneWalk, true, 50f, 70f, 1f)), 
			new CameraPairSound(LevelBase23.camTopPlato, LevelBase23.camJumpDoor, new Sound(AudioLib.stoneWalk, true, 50f, 70f, 1f)), 
			new CameraPairSound(LevelBase23.camJumpDoor, LevelBase23.camJumpEnd, new Sound(AudioLib.stoneWalk, true, 50f, 70f, 1f))
		});
		// Pushed last, after every element is configured, so the level opens on the main view.
		CameraControls.pushCamera(LevelBase23.camMain, null, 1f, false, false, float.NaN);
	}

	/// <summary>
	/// Fills one context from its head and tail elements. Each head id (10, 20, 30 by position)
	/// gets an empty list, which updateGrid uses as a queue of the grid cells that snake's tail
	/// occupies. Head start positions are stored in world space but tail positions in local space,
	/// and restartSnakes restores each the same way. All tail pieces start hidden and appear one at
	/// a time as the snake grows.
	/// </summary>
	private static void initSnakes(int snakeIndex, Element[] headList, Level23.Direction[] offsets, params Element[][] tailList)
	{
		Level23.contexts[snakeIndex].snakeGridTails = new Dictionary<int, List<int>>();
		for(int I = 0; I < headList.Length; I++)
		{
			Level23.contexts[snakeIndex].snakeGridTails.Add((I + 1) * 10, new List<int>());
		}
		Level23.contexts[snakeIndex].directionOffset = offsets;
		Level23.contexts[snakeIndex].snakeHeadList = headList;
		Level23.contexts[snakeIndex].originalSnakePositions = new Vector3[headList.Length];
		for(int J = 0; J < headList.Length; J++)
		{
			Level23.contexts[snakeIndex].originalSnakePositions[J] = headList[J].gameObject.transform.position;
		}
		Level23.contexts[snakeIndex].snakeTailList = tailList;
		Level23.contexts[snakeIndex].originalTailsPositions = new Vector3[headList.Length][];
		Level23.contexts[snakeIndex].snakeTailsForwards = new Vector3[headList.Length][];
		for(int K = 0; K < tailList.Length; K++)
		{
			// forwards starts as each piece's current facing; it is recomputed from the pieces'
			// positions every time the snake starts a move.
			Vector3[] forwards = new Vector3[tailList[K].Length];
			Vector3[] localPositions = new Vector3[tailList[K].Length];
			for(int L = 0; L < tailList[K].Length; L++)
			{
				forwards[L] = tailList[K][L].gameObject.transform.forward;
				localPositions[L] = tailList[K][L].gameObject.transform.localPosition;
				tailList[K][L].visible = false;
			}
			Level23.contexts[snakeIndex].originalTailsPositions[K] = localPositions;
			Level23.contexts[snakeIndex].snakeTailsForwards[K] = forwards;
		}
		Level23.contexts[snakeIndex].snakeAmountToTravel = new float[headList.Length];
		for(int M = 0; M < headList.Length; M++)
		{
			// Heads turn about their up axis with wrapping, and Update also folds a state of
			// exactly 1 back to 0.
			CameraControls.setElementAxis(headList[M], Vector3.up, RepeatMode.Repeat, float.NaN, float.NaN);
			Level23.contexts[snakeIndex].snakeAmountToTravel[M] = 0f;
		}
		// Sized for three heads, the most any puzzle here has.
		Level23.contexts[snakeIndex].nextHeadHotspot = new Hotspot[3];
		// Passing false loads only the grid and the active-part count, because the scene
		// transforms are already in their starting places.
		Level23.restartSnakes(snakeIndex, false);
		Level23.contexts[snakeIndex].isFinished = false;
	}

	/// <summary>
	/// Reloads a context's grid from the literal layout for its index. When setSnakeTransforms is
	/// true, it also puts heads and tails back and empties the tail queues. Grid values: 1 is a
	/// blocking cell and 0 is empty. 10, 20 and 30 are heads with that id, and 110, 120 and 130 are
	/// the goal for the head whose id is 100 less. updateGrid writes 11, 22 and 33 for tail cells.
	/// An index outside 0 to 3 leaves the grid as it was.
	/// </summary>
	private static void restartSnakes(int contextIndex, bool setSnakeTransforms)
	{
		switch(contextIndex)
		{
		case 0:
			// numOfActiveParts equals what updateGrid counts at the start: every cell whose value
			// is not a multiple of 10, plus every head. Here 29 cells of 1 plus 2 heads give 31.
			// Goal cells such as 110 are multiples of 10 and are not counted. Any change to a
			// layout means recounting this number.
			Level23.contexts[contextIndex].numOfActiveParts = 31;
			// Seven values per row, nine rows. The border is all 1, the heads 10 and 20 sit in the
			// second row, and their goals 110 and 120 are in the eighth.
			Level23.contexts[contextIndex].grid = new int[]
			{
				1, 
				1, 
				1, 
				1, 
				1, 
				1, 
				1, 
				1, 
				10, 
				0, 
				0, 
				0, 
				20, 
				1, 
				1, 
				0, 
				0, 
				0, 
				0, 
				0, 
				1, 
				1, 
				0, 
				0, 
				0, 
				0, 
				0, 
				1, 
				1, 
				0, 
				0, 
				1, 
				0, 
				0, 
				1, 
				1, 
				0, 
				0, 
				0, 
				0, 
				0, 
				1, 
				1, 
				0, 
				0, 
				0, 
				0, 
				0, 
				1, 
				1, 
				0, 
				110, 
				0, 
				120, 
				0, 
				1, 
				1, 
				1, 
				1, 
				1, 
				1, 
				1, 
				1
			};
			break;
		case 1:
			// 29 blocking cells plus 3 heads give 32.
			Level23.contexts[contextIndex].numOfActiveParts = 32;
			Level23.contexts[contextIndex].grid = new int[]
			{
				1, 
				1, 
				1, 
				1, 
				1, 
				1, 
				1, 
				1, 
				10, 
				0, 
				20, 
				0, 
				30, 
				1, 
				1, 
				0, 
				0, 
				0, 
				0, 
				0, 
				1, 
				1, 
				0, 
				0, 
				0, 
				0, 
				0, 
				1, 
				1, 
				0, 
				0, 
				1, 
				0, 
				0, 
				1, 
				1, 
				0, 
				0, 
				0, 
				0, 
				0, 
				1, 
				1, 
				0, 
				0, 
				0, 
				0, 
				0, 
				1, 
				1, 
				120, 
				0, 
				130, 
				0, 
				110, 
				1, 
				1, 
				1, 
				1, 
				1, 
				1, 
				1, 
				1
			};
			break;
		case 2:
			// 29 blocking cells plus 3 heads give 32; here the three heads start in the left
			// column.
			Level23.contexts[contextIndex].numOfActiveParts = 32;
			Level23.contexts[contextIndex].grid = new int[]
			{
				1, 
				1, 
				1, 
				1, 
				1, 
				1, 
				1, 
				1, 
				0, 
				0, 
				0, 
				0, 
				0, 
				1, 
				1, 
				0, 
				0, 
				0, 
				0, 
				0, 
				1, 
				1, 
				0, 
				0, 
				0, 
				0, 
				0, 
				1, 
				1, 
				10, 
				0, 
				1, 
				0, 
				0, 
				1, 
				1, 
				30, 
				0, 
				0, 
				0, 
				0, 
				1, 
				1, 
				20, 
				0, 
				0, 
				0, 
				0, 
				1, 
				1, 
				110, 
				0, 
				130, 
				0, 
				120, 
				1, 
				1, 
				1, 
				1, 
				1, 
				1, 
				1, 
				1
			};
			break;
		case 3:
			// This layout has more interior blocking cells: 33 plus 3 heads give 36.
			Level23.contexts[contextIndex].numOfActiveParts = 36;
			Level23.contexts[contextIndex].grid = new int[]
			{
				1, 
				1, 
				1, 
				1, 
				1, 
				1, 
				1, 
				1, 
				0, 
				0, 
				0, 
				10, 
				0, 
				1, 
				1, 
				0, 
				1, 
				0, 
				0, 
				0, 
				1, 
				1, 
				0, 
				0, 
				0, 
				0, 
				0, 
				1, 
				1, 
				0, 
				0, 
				1, 
				120, 
				130, 
				1, 
				1, 
				0, 
				0, 
				1, 
				1, 
				1, 
				1, 
				1, 
				0, 
				0, 
				0, 
				0, 
				20, 
				1, 
				1, 
				110, 
				0, 
				30, 
				0, 
				0, 
				1, 
				1, 
				1, 
				1, 
				1, 
				1, 
				1, 
				1
			};
			break;
		}
		if(setSnakeTransforms)
		{
			// Heads return to their stored world positions and to rotation state 0. usable is set
			// again, so heads that had reached a goal can move again.
			for(int I = 0; I < Level23.contexts[contextIndex].snakeHeadList.Length; I++)
			{
				Level23.contexts[contextIndex].snakeHeadList[I].gameObject.transform.position = Level23.contexts[contextIndex].originalSnakePositions[I];
				LevelBase.stateSet(Level23.contexts[contextIndex].snakeHeadList[I], 0f, true);
				Level23.contexts[contextIndex].snakeHeadList[I].usable = true;
			}
			for(int J = 0; J < Level23.contexts[contextIndex].snakeTailList.Length; J++)
			{
				for(int K = 0; K < Level23.contexts[contextIndex].snakeTailList[J].Length; K++)
				{
					// Tails go back to their local positions and are hidden, so the snake grows
					// again from no visible tail.
					Level23.contexts[contextIndex].snakeTailList[J][K].gameObject.transform.localPosition = Level23.contexts[contextIndex].originalTailsPositions[J][K];
					Level23.contexts[contextIndex].snakeTailList[J][K].visible = false;
				}
			}
			// Tail queues are emptied to match the freshly loaded grid, which has no tail cells.
			foreach(KeyValuePair<int, List<int>> tails in Level23.contexts[contextIndex].snakeGridTails)
			{
				tails.Value.Clear();
			}
		}
	}

	/// <summary>
	/// Single entry point for this level's input and frame events. Down and DragEnd share the drag
	/// branch, where end is true only on DragEnd and is passed on to stateSet and stateOffset. Up
	/// handles clicks, camera moves and item use. Update advances animations, timers and puzzle
	/// checks.
	/// </summary>
	public static void processEvent(InteractionEventType type)
	{
		if(type == InteractionEventType.Down || type == InteractionEventType.DragEnd)
		{
			bool end = type == InteractionEventType.DragEnd;
			// The lever wheel drives nothing until the knife has been placed in it.
			if(LevelBase23.leverWheel.focused && LevelBase23.knifePlaced.visible)
			{
				// Only negative turns are applied, so the wheel and everything linked to it move
				// one way only. The same amount is added to the ivy wheel and, once the liana is
				// placed, to the liana wheel.
				float turned = LevelBase.dragRotate(type, LevelBase23.leverWheel, false, 1f, 20f);
				if(turned < 0f)
				{
					LevelBase.stateSet(LevelBase23.leverWheel, LevelBase23.leverWheel.current + turned, end);
					LevelBase.stateOffset(LevelBase23.ivyWheelLeft, turned, true);
					if(LevelBase23.item_lianaPlaced.visible)
					{
						LevelBase.stateOffset(LevelBase23.wheelLiana, turned, true);
						// The door opens by a time-based step of 0.4 per second of drag events
						// while below 0.6, however far the wheel was turned.
						if(LevelBase23.lianaDoor.current < 0.6f)
						{
							LevelBase.stateOffset(LevelBase23.lianaDoor, LevelTime.deltaTime * 0.4f, true);
						}
						// wasStamped makes this run once. Crossing 0.55 reveals the next zoom,
						// stamps the door, frees the second gear, shows the action camera, plays
						// the sand and disables the wheel.
						if(LevelBase23.lianaDoor.current >= 0.55f && !LevelBase.wasStamped(LevelBase23.lianaDoor))
						{
							LevelBase23.doorFourZoom.visible = true;
							LevelBase.stampNow(LevelBase23.lianaDoor, 0.25f, 0.25f, false);
							LevelBase23.rotator3.usable = true;
							CameraControls.showActionCamera(LevelBase23.camCave1Action, 2f, 0f, 0.5f);
							LevelBase.solveQuest("OpenCaveDoor2");
							Level23.pParticlesFallingSand1.Play();
							LevelBase23.leverWheel.usable = false;
						}
					}
				}
			}
			for(int i = 0; i < LevelBase23.handleList.Length; i++)
			{
				if(LevelBase23.handleList[i].focused)
				{
					// A horizontal drag moves a door handle, reversed and scaled by 0.6; Update
					// snaps released handles to the nearest stop.
					float handleOffset = CameraControls.difference.x * -0.6f;
					LevelBase.stateOffset(LevelBase23.handleList[i], handleOffset, end);
				}
			}
			// Each pool wheel is turned directly by dragRotate. The drift and the pull toward
			// alignment are applied in Update only while the wheel is not held.
			if(LevelBase23.largeWheelRot.focused)
			{
				LevelBase.dragRotate(type, LevelBase23.largeWheelRot, true, -1f, 20f);
			}
			if(LevelBase23.mediumWheelRot.focused)
			{
				LevelBase.dragRotate(type, LevelBase23.mediumWheelRot, true, -1f, 20f);
			}
			if(LevelBase23.smallWheelRot.focused)
			{
				LevelBase.dragRotate(type, LevelBase23.smallWheelRot, true, -1f, 20f);
			}
			if(LevelBase23.handleBridgeRight.focused)
			{
				// A vertical drag moves the bridge handle, and its state maps to a tilt from -1 to
				// 1 (state 0.5 gives 0). Past a dead zone of 0.2, the column moves at -0.4 times
				// the tilt per second. Example: state 0.9 gives tilt 0.8, which moves the column
				// by -0.32 per second.
				LevelBase.stateOffset(LevelBase23.handleBridgeRight, CameraControls.difference.y, end);
				float rightHandleTilt = 2f * LevelBase23.handleBridgeRight.current - 1f;
				if(Mathf.Abs(rightHandleTilt) > 0.2f)
				{
					LevelBase.stateOffset(LevelBase23.columnMove1, rightHandleTilt * -0.4f * LevelTime.deltaTime, true);
				}
			}
			if(LevelBase23.handleLeftPlaced.focused)
			{
				// Same tilt, dead zone and speed as the right handle, here driving the second
				// column through the placed left handle.
				LevelBase.stateOffset(LevelBase23.handleBridgeLeftBottom, CameraControls.difference.y, end);
				float leftHandleTilt = 2f * LevelBase23.handleBridgeLeftBottom.current - 1f;
				if(Mathf.Abs(leftHandleTilt) > 0.2f)
				{
					LevelBase.stateOffset(LevelBase23.columnMove2, leftHandleTilt * -0.4f * LevelTime.deltaTime, true);
				}
			}
			// Rotators can be spun only while the last snake is at rest near 0. Each drag adds
			// eight times the turned amount to that rotator's speed, clamped to -0.8..0.8; Update
			// applies the speed and decays it.
			if(LevelBase23.SnakeLastHead.current < 0.05f)
			{
				if(LevelBase23.rotator1.focused)
				{
					Level23.rotatorDirections[0] = Mathf.Clamp(Level23.rotatorDirections[0] + 8f * LevelBase.dragRotate(type, LevelBase23.rotator1, false, 1f, 20f), -0.8f, 0.8f);
				}
				if(LevelBase23.rotator2Placed.focused)
				{
					Level23.rotatorDirections[1] = Mathf.Clamp(Level23.rotatorDirections[1] + 8f * LevelBase.dragRotate(type, LevelBase23.rotator2Placed, false, 1f, 20f), -0.8f, 0.8f);
				}
				if(LevelBase23.rotator3Placed.focused)
				{
					Level23.rotatorDirections[2] = Mathf.Clamp(Level23.rotatorDirections[2] + 8f * LevelBase.dragRotate(type, LevelBase23.rotator3Placed, false, 1f, 20f), -0.8f, 0.8f);
				}
			}
		}
		// Up events: zoom targets push cameras, some through via cameras, then snake buttons,
		// pickups and item uses are handled. Each check is its own if, not an else-if chain.
		if(type == InteractionEventType.Up)
		{
			if(LevelBase23.stepsFirstZoom.focused)
			{
				CameraControls.pushCamera(LevelBase23.camStepsFirst, null, 1f, false, false, float.NaN);
			}
			if(LevelBase23.doorFirstZoom.focused)
			{
				CameraControls.pushCamera(LevelBase23.camStairsMiddle, null, 1f, false, false, float.NaN);
			}
			if(LevelBase23.handleTreeZoom.focused)
			{
				CameraControls.pushCamera(LevelBase23.camHandleTree, LevelBase23.camTreeStartVia1, 1f, false, false, float.NaN);
			}
			if(LevelBase23.doorFirst2Zoom.focused)
			{
				CameraControls.pushCamera(LevelBase23.camDoorFirst, LevelBase23.camDoor1Via1, 1f, false, false, float.NaN);
			}
			if(LevelBase23.caveEnterZoom.focused)
			{
				CameraControls.pushCamera(LevelBase23.camCaveEnter, null, 1f, false, false, float.NaN);
			}
			if(LevelBase23.caveInsideZoom.focused)
			{
				CameraControls.pushCamera(LevelBase23.camCaveInside, null, 1f, false, false, float.NaN);
			}
			if(LevelBase23.doorSecondZoom.focused)
			{
				CameraControls.pushCamera(LevelBase23.camHintGatesSquares, LevelBase23.camHintGatesSquaresVia1, 1.3f, false, false, float.NaN);
			}
			if(LevelBase23.doorGatesHintZoom.focused)
			{
				CameraControls.pushCamera(LevelBase23.camDoorSecond, null, 1.3f, false, false, float.NaN);
			}
			if(LevelBase23.caveExitZoom.focused)
			{
				CameraControls.pushCamera(LevelBase23.camCaveExit, null, 1f, false, false, float.NaN);
			}
			if(LevelBase23.cave1Zoom.focused)
			{
				CameraControls.pushCamera(LevelBase23.camCave1, null, 1f, false, false, float.NaN);
			}
			if(LevelBase23.doorThreeZoom.focused)
			{
				CameraControls.pushCamera(LevelBase23.camDoorThree, null, 1f, false, false, float.NaN);
			}
			if(LevelBase23.doorFourZoom.focused)
			{
				// This overload takes a list of via cameras visited in order, plus one more flag
				// than the single-via form.
				CameraControls.pushCamera(LevelBase23.camDoorFour, new Element[]
				{
					LevelBase23.camDoorFourVia0, 
					LevelBase23.camDoorFourVia1, 
					LevelBase23.camDoorFourVia2
				}, 1f, false, false, false, float.NaN);
			}
			if(LevelBase23.topPlatoZoom.focused)
			{
				CameraControls.pushCamera(LevelBase23.camTopPlato, new Element[]
				{
					LevelBase23.camTopPlatoVia1, 
					LevelBase23.camTopPlatoVia2
				}, 1f, false, false, false, float.NaN);
			}
			if(LevelBase23.circleRotPuzzleZoom.focused)
			{
				CameraControls.pushCamera(LevelBase23.camCircleRotPuzzle, null, 1f, false, false, float.NaN);
			}
			if(LevelBase23.topPuzzleLeftZoom.focused)
			{
				CameraControls.pushCamera(LevelBase23.camTopPuzzleLeft, null, 1f, false, false, float.NaN);
			}
			if(LevelBase23.topPuzzleMiddleZoom.focused)
			{
				CameraControls.pushCamera(LevelBase23.camTopPuzzleMiddle, null, 1f, false, false, float.NaN);
			}
			if(LevelBase23.topPuzzleRightZoom.focused)
			{
				CameraControls.pushCamera(LevelBase23.camTopPuzzleRight, null, 1f, false, false, float.NaN);
			}
			if(LevelBase23.jumpZoomEnd.focused)
			{
				CameraControls.pushCamera(LevelBase23.camJumpEnd, null, 1f, false, false, float.NaN);
			}
			if(LevelBase23.jumpZoom.focused)
			{
				CameraControls.pushCamera(LevelBase23.camJumpDoor, null, 1f, false, false, float.NaN);
			}
			if(LevelBase23.puzzleCaveZoom.focused)
			{
				CameraControls.pushCamera(LevelBase23.camCave1Puzzle, null, 1f, false, false, float.NaN);
			}
			// The last snake starts only from rest. Its reach depends on a chain of rotator
			// speeds: 0.05 by default, 0.26 if rotator 1 spins negative, 0.53 if rotator 2 also
			// spins positive, and 1 if rotator 3 also spins positive. Only a reach of 1 solves the
			// puzzle in Update.
			if(LevelBase23.BtnStart6.focused && LevelBase23.SnakeLastHead.current < 0.05f)
			{
				LevelBase.stampNow(LevelBase23.BtnStart6, LevelBase23.BtnStart6.current > 0.5 ? -1 : 1, 0f, false);
				Level23.lastSnakeMax = 0.05f;
				if(Level23.rotatorDirections[0] < 0f)
				{
					Level23.lastSnakeMax = 0.26f;
					if(Level23.rotatorDirections[1] > 0f)
					{
						Level23.lastSnakeMax = 0.53f;
						if(Level23.rotatorDirections[2] > 0f)
						{
							Level23.lastSnakeMax = 1f;
						}
					}
				}
				// Every piece gets the same bounds, 0 to lastSnakeMax, and the same stamp, so all
				// pieces move together up to the chosen reach.
				for(int j = 0; j < Level23.lastSnake.Length; j++)
				{
					LevelBase.boundsSet(Level23.lastSnake[j], 0f, Level23.lastSnakeMax);
					LevelBase.stampNow(Level23.lastSnake[j], 0.1f, 0f, false);
				}
			}
			// startedContext is the puzzle whose button was clicked, and if several qualify the
			// later check wins. A button counts only when its state is near either end (above 0.9
			// or below 0.1), so a press during its own animation is ignored. A finished puzzle's
			// button does nothing.
			int startedContext = -1;
			Element startButton = null;
			if(LevelBase23.BtnStart1.focused && (LevelBase23.BtnStart1.current > 0.9f || LevelBase23.BtnStart1.current < 0.1f))
			{
				if(!Level23.contexts[0].isFinished)
				{
					startedContext = 0;
					startButton = LevelBase23.BtnStart1;
				}
			}
			if(LevelBase23.BtnStart2.focused && (LevelBase23.BtnStart2.current > 0.9f || LevelBase23.BtnStart2.current < 0.1f))
			{
				if(!Level23.contexts[1].isFinished)
				{
					startedContext = 1;
					startButton = LevelBase23.BtnStart2;
				}
			}
			if(LevelBase23.BtnStart4.focused && (LevelBase23.BtnStart4.current > 0.9f || LevelBase23.BtnStart4.current < 0.1f))
			{
				if(!Level23.contexts[2].isFinished)
				{
					startedContext = 2;
					startButton = LevelBase23.BtnStart4;
				}
			}
			if(LevelBase23.BtnStart5.focused && (LevelBase23.BtnStart5.current > 0.9f || LevelBase23.BtnStart5.current < 0.1f))
			{
				if(!Level23.contexts[3].isFinished)
				{
					startedContext = 3;
					startButton = LevelBase23.BtnStart5;
				}
			}
			// A new move starts only when the first snake of that context has no distance left,
			// which is taken to mean the whole context is idle.
			if(startedContext != -1 && Level23.contexts[startedContext].snakeAmountToTravel[0] <= 0f)
			{
				LevelBase.stampNow(startButton, startButton.current > 0.5 ? -2 : 2, 0f, false);
				List<int> grownSnakes = new List<int>();
				for(int k = 0; k < Level23.contexts[startedContext].snakeHeadList.Length; k++)
				{
					if(Level23.contexts[startedContext].snakeHeadList[k].usable)
					{
						// Every usable head gets the full travel of 2.75 units; at SNAKE_SPEED 6
						// that takes about 0.46 seconds.
						Level23.contexts[startedContext].snakeAmountToTravel[k] = Level23.SNAKE_TO_TRAVEL;
						// nextTail becomes the index after the last visible tail piece, or stays 0
						// if none is visible. Example: with pieces 0 and 1 visible out of 4, it is
						// 2. If the chosen piece is already visible because every piece is shown,
						// there is no growth and nextTail becomes -1.
						int nextTail = (Level23.contexts[startedContext].snakeTailList[k].Length == 0) ? -1 : 0;
						for(int l = 0; l < Level23.contexts[startedContext].snakeTailList[k].Length; l++)
						{
							if(Level23.contexts[startedContext].snakeTailList[k][l].visible && Level23.contexts[startedContext].snakeTailList[k].Length > l + 1)
							{
								nextTail = l + 1;
							}
							if(l > 0)
							{
								// Each tail piece's travel direction is recomputed to point at the
								// piece ahead of it, and the first piece points at the head.
								// During the move, each piece therefore slides toward where the
								// one before it was.
								Level23.contexts[startedContext].snakeTailsForwards[k][l] = (Level23.contexts[startedContext].snakeTailList[k][l - 1].gameObject.transform.position - Level23.contexts[startedContext].snakeTailList[k][l].gameObject.transform.position).normalized;
							}
						}
						Level23.contexts[startedContext].snakeTailsForwards[k][0] = (Level23.contexts[startedContext].snakeHeadList[k].gameObject.transform.position - Level23.contexts[startedContext].snakeTailList[k][0].gameObject.transform.position).normalized;
						if(Level23.contexts[startedContext].snakeTailList[k][nextTail].visible)
						{
							nextTail = -1;
						}
						if(nextTail != -1)
						{
							Level23.contexts[startedContext].snakeTailList[k][nextTail].visible = true;
							// Grown snakes are recorded by their 1-based number, which updateGrid
							// matches against the head ids.
							grownSnakes.Add(k + 1);
						}
					}
				}
				// The grid is updated when the move starts, before any transform has moved, and
				// updateGrid acts on the context chosen by currentContextIndex.
				Level23.updateGrid(grownSnakes.ToArray());
			}
			// Clicking an idle head of the current context queues a turn to the next stop. A head
			// that already has a target ignores the click, and so does every head while the
			// context's first snake is still travelling.
			for(int m = 0; m < Level23.contexts[Level23.currentContextIndex].snakeHeadList.Length; m++)
			{
				if(Level23.contexts[Level23.currentContextIndex].snakeHeadList[m].focused && Level23.contexts[Level23.currentContextIndex].nextHeadHotspot[m] == null && Level23.contexts[Level23.currentContextIndex].snakeAmountToTravel[0] <= 0f)
				{
					Level23.contexts[Level23.currentContextIndex].nextHeadHotspot[m] = Level23.getNextHotspot4(Level23.contexts[Level23.currentContextIndex].snakeHeadList[m]);
				}
			}
			if(LevelBase23.knife.focused)
			{
				CameraControls.takeItem(LevelBase23.knife, (int)Level23.Items.Knife, true, true);
				LevelBase.solveQuest("GetKnife");
			}
			if(LevelBase23.noteRock.focused)
			{
				LevelBase.stampNow(LevelBase23.noteRock, 1f, 0f, false);
				LevelBase23.note2.usable = true;
			}
			if(LevelBase23.lianaUp.focused)
			{
				CameraControls.takeItem(LevelBase23.lianaUp, (int)Level23.Items.Liana, true, true);
				LevelBase.solveQuest("GetLiana");
			}
			if(LevelBase23.handleBridgeLeft.focused)
			{
				CameraControls.takeItem(LevelBase23.handleBridgeLeft, (int)Level23.Items.Handle, true, true);
				LevelBase.solveQuest("GetHandle");
			}
			if(LevelBase23.item_portalKey.focused)
			{
				CameraControls.takeItem(LevelBase23.item_portalKey, (int)Level23.Items.Key, true, true);
				LevelBase.solveQuest("GetPortalKey");
			}
			if(LevelBase23.rotator2.focused)
			{
				CameraControls.takeItem(LevelBase23.rotator2, (int)Level23.Items.rotator2, true, true);
				LevelBase.solveQuest("GetGear2");
			}
			if(LevelBase23.rotator3.focused)
			{
				CameraControls.takeItem(LevelBase23.rotator3, (int)Level23.Items.rotator3, true, true);
				LevelBase.solveQuest("GetGear1");
			}
			// Using the key on its slot opens the final door and the drawbridge; Update enables
			// the jump zooms once the drawbridge passes 0.9.
			if(LevelBase23.portalKeyHit.hit && LevelBase.usingItem((int)Level23.Items.Key))
			{
				LevelBase23.portalKeyHit.visible = false;
				LevelBase23.item_portalKeyPlaced.visible = true;
				LevelBase.stampNow(LevelBase23.doorFinale, 1f, 0f, false);
				LevelBase.stampNow(LevelBase23.drawBridgeEnd, 0.6f, 0.8f, false);
				LevelBase23.Portal.usable = false;
				CameraControls.showActionCamera(LevelBase23.camJumpDoor, 0.4f, 0.5f, 0.5f);
				CameraControls.removeUsedItem();
				LevelBase.solveQuest("UsePortalKey");
			}
			// Starts the countdown in dEnd that leads to finishLevel in Update after 3.2.
			if(LevelBase23.jumpToPortalZoom.focused)
			{
				CameraControls.pushCamera(LevelBase23.camEnd, null, 2.5f, false, false, float.NaN);
				LevelBase.stampTimer(ref Level23.dEnd);
				CameraControls.limitCameraStackFromHere();
			}
			// Using the knife here drops the handle; Update makes it pickable once its state
			// passes 0.5.
			if(LevelBase23.knifeLianaArea.hit && LevelBase.usingItem((int)Level23.Items.Knife))
			{
				LevelBase.stampNow(LevelBase23.handleBridgeLeft, 1f, 0f, false);
				LevelBase23.knifeLianaArea.visible = false;
			}
			if(LevelBase23.lianaPlace.hit && LevelBase.usingItem((int)Level23.Items.Liana))
			{
				LevelBase23.item_lianaPlaced.visible = true;
				CameraControls.removeUsedItem();
			}
			// The knife is used up here and shown in the lever wheel, which enables the lever
			// branch of the drag code.
			if(LevelBase23.leverWheel.hit && LevelBase.usingItem((int)Level23.Items.Knife))
			{
				CameraControls.removeUsedItem();
				LevelBase23.knifePlaced.visible = true;
				LevelBase23.knifePlaced.usable = false;
			}
			if(LevelBase23.handleBridgeLeftBottom.hit && LevelBase.usingItem((int)Level23.Items.Handle))
			{
				CameraControls.removeUsedItem();
				LevelBase23.handleLeftPlaced.visible = true;
			}
			// Either gear item counts. The area clicked, not the item, decides which placed
			// rotator appears, and rotator2Area is checked first.
			int gearItem = -1;
			if(LevelBase.usingItem((int)Level23.Items.rotator2))
			{
				gearItem = (int)Level23.Items.rotator2;
			}
			else
			{
				if(LevelBase.usingItem((int)Level23.Items.rotator3))
				{
					gearItem = (int)Level23.Items.rotator3;
				}
			}
			if(gearItem != -1)
			{
				if(LevelBase23.rotator2Area.focused)
				{
					LevelBase23.rotator2Placed.visible = true;
					CameraControls.removeUsedItem();
				}
				else
				{
					if(LevelBase23.rotator3Area.focused)
					{
						LevelBase23.rotator3Placed.visible = true;
						CameraControls.removeUsedItem();
					}
				}
			}
			// The lid's stamp makes this fire once: clicking either gate opens both gates and both
			// lid parts and makes note3 usable.
			if(!LevelBase.wasStamped(LevelBase23.note3Lid) && (LevelBase23.leftGate.focused || LevelBase23.rightGate.focused))
			{
				LevelBase.stampNow(LevelBase23.leftGate, 1f, 0f, false);
				LevelBase.stampNow(LevelBase23.rightGate, 1f, 0f, false);
				LevelBase.stampNow(LevelBase23.note3Lid, 1f, 0f, false);
				LevelBase.stampNow(LevelBase23.note3Lid2, 1f, 0f, false);
				LevelBase23.item_portalKeyPlaced.usable = false;
				LevelBase23.note3.usable = true;
			}
		}
		if(type == InteractionEventType.Update)
		{
			// Reacts only when the top camera changes. Four puzzle cameras select a snake context,
			// and any other camera keeps the previous one. The last snake is paused on every
			// camera except its own puzzle camera.
			if(Level23.lastFrameCamera != CameraControls.cameraStack[CameraControls.cameraStack.Count - 1].reference)
			{
				Level23.lastFrameCamera = CameraControls.cameraStack[CameraControls.cameraStack.Count - 1].reference;
				if(Level23.lastFrameCamera == LevelBase23.camDoorFirst)
				{
					Level23.currentContextIndex = 0;
				}
				if(Level23.lastFrameCamera == LevelBase23.camDoorFour)
				{
					Level23.currentContextIndex = 1;
				}
				if(Level23.lastFrameCamera == LevelBase23.camTopPuzzleLeft)
				{
					Level23.currentContextIndex = 2;
				}
				if(Level23.lastFrameCamera == LevelBase23.camTopPuzzleMiddle)
				{
					Level23.currentContextIndex = 3;
				}
				bool paused = Level23.lastFrameCamera != LevelBase23.camTopPuzzleRight;
				for(int i = 0; i < Level23.lastSnake.Length; i++)
				{
					Level23.lastSnake[i].paused = paused;
				}
			}
			// For each of the first two puzzles, a true result from stampNow shows the door's
			// action camera, plays the sand and solves the quest. Otherwise, once the door is no
			// longer animating, the next zoom becomes visible. This check repeats every frame
			// after isFinished is set.
			if(Level23.contexts[0].isFinished)
			{
				if(LevelBase.stampNow(LevelBase23.door1, 1f, 1f, false))
				{
					CameraControls.showActionCamera(LevelBase23.camDoorFirst, 0.4f, 0.6f, 0.5f);
					Level23.pParticlesFallingSand3.Play();
					LevelBase.solveQuest("SnakePuzzle1");
				}
				else
				{
					if(!LevelBase.isAnimating(LevelBase23.door1))
					{
						LevelBase23.caveEnterZoom.visible = true;
					}
				}
			}
			if(Level23.contexts[1].isFinished)
			{
				if(LevelBase.stampNow(LevelBase23.door2, 1f, 1f, false))
				{
					CameraControls.showActionCamera(LevelBase23.camDoorFour, 0.4f, 0.6f, 0.5f);
					Level23.pParticlesFallingSand2.Play();
					LevelBase.solveQuest("SnakePuzzle2");
				}
				else
				{
					if(!LevelBase.isAnimating(LevelBase23.door2))
					{
						LevelBase23.topPlatoZoom.visible = true;
					}
				}
			}
			// Each of the last two puzzles starts one wheel animation, and wasStamped makes it run
			// once. A 3D sound is made for this wheel only if neither other wheel has a slide
			// sound yet, so the three blocks that create one give it to at most one wheel; it
			// starts muted.
			if(Level23.contexts[2].isFinished && !LevelBase.wasStamped(LevelBase23.empLargeWheelRot))
			{
				if(LevelBase23.smallWheelRot.soundSlide == null && LevelBase23.mediumWheelRot.soundSlide == null)
				{
					LevelBase23.largeWheelRot.soundSlide = new Sound(AudioLib.moveLogsWater, false, 10f, 40f, 0.5f);
					AudioPlayer.create3DSource(LevelBase23.largeWheelRot.soundSlide, LevelBase23.largeWheelRot.gameObject);
					LevelBase23.largeWheelRot.soundSlide.source.volume = 0f;
				}
				LevelBase.stampNow(LevelBase23.empLargeWheelRot, 0.4f, 0.25f, false);
				CameraControls.showActionCamera(LevelBase23.camTopPuzzleLeftAction, 2.5f, 0.5f, 0.5f);
				LevelBase.solveQuest("SnakePuzzle3");
			}
			if(Level23.contexts[3].isFinished && !LevelBase.wasStamped(LevelBase23.empMediumWheelRot))
			{
				if(LevelBase23.smallWheelRot.soundSlide == null && LevelBase23.largeWheelRot.soundSlide == null)
				{
					LevelBase23.mediumWheelRot.soundSlide = new Sound(AudioLib.moveLogsWater, false, 10f, 40f, 0.5f);
					AudioPlayer.create3DSource(LevelBase23.mediumWheelRot.soundSlide, LevelBase23.mediumWheelRot.gameObject);
					LevelBase23.mediumWheelRot.soundSlide.source.volume = 0f;
				}
				LevelBase.stampNow(LevelBase23.empMediumWheelRot, 0.4f, 0.25f, false);
				CameraControls.showActionCamera(LevelBase23.camTopPuzzleMiddleAction, 2.5f, 0.5f, 0.5f);
				LevelBase.solveQuest("SnakePuzzle4");
			}
			// The whirlpools turn without end at 0.1 per second.
			for(int j = 0; j < LevelBase23.whirlpoolList.Length; j++)
			{
				LevelBase.stateOffset(LevelBase23.whirlpoolList[j], LevelTime.deltaTime * 0.1f, true);
			}
			// Heads that are not held move toward their queued stop at 2 per second. The move runs
			// before the check, so a head leaves its old stop before the exact-quarter test
			// (current × 100 divisible by 25) can clear the target. A head that reaches 1 is
			// folded back to 0.
			for(int i = 0; i < Level23.contexts[Level23.currentContextIndex].snakeHeadList.Length; i++)
			{
				if(!Level23.contexts[Level23.currentContextIndex].snakeHeadList[i].focused)
				{
					if(Level23.contexts[Level23.currentContextIndex].nextHeadHotspot[i] != null)
					{
						LevelBase.moveTowardsHotspot(Level23.contexts[Level23.currentContextIndex].snakeHeadList[i], Level23.contexts[Level23.currentContextIndex].nextHeadHotspot[i], 2f * LevelTime.deltaTime);
					}
					if(Level23.contexts[Level23.currentContextIndex].snakeHeadList[i].current * 100f % 25f == 0f)
					{
						if(Level23.contexts[Level23.currentContextIndex].snakeHeadList[i].current == 1f)
						{
							Level23.contexts[Level23.currentContextIndex].snakeHeadList[i].current = 0f;
						}
						Level23.contexts[Level23.currentContextIndex].nextHeadHotspot[i] = null;
					}
				}
			}
			// Every frame, each tail piece is turned to face the piece ahead and the first piece
			// to face its head, with forward as the up hint.
			for(int k = 0; k < Level23.contexts[Level23.currentContextIndex].snakeTailList.Length; k++)
			{
				for(int j = 1; j < Level23.contexts[Level23.currentContextIndex].snakeTailList[k].Length; j++)
				{
					Level23.contexts[Level23.currentContextIndex].snakeTailList[k][j].gameObject.transform.LookAt(Level23.contexts[Level23.currentContextIndex].snakeTailList[k][j - 1].gameObject.transform, Vector3.forward);
				}
				Level23.contexts[Level23.currentContextIndex].snakeTailList[k][0].gameObject.transform.LookAt(Level23.contexts[Level23.currentContextIndex].snakeHeadList[k].gameObject.transform, Vector3.forward);
			}
			// A travelling snake moves its head along its own forward and each tail piece along
			// its stored direction, all at SNAKE_SPEED. This continues until the remaining
			// distance is 0 or below, so the last frame can go up to one frame's step past it.
			for(int l = 0; l < Level23.contexts[Level23.currentContextIndex].snakeAmountToTravel.Length; l++)
			{
				if(Level23.contexts[Level23.currentContextIndex].snakeAmountToTravel[l] > 0f)
				{
					Transform headTransform = Level23.contexts[Level23.currentContextIndex].snakeHeadList[l].gameObject.transform;
					Vector3 position = headTransform.position;
					position += headTransform.forward * LevelTime.deltaTime * Level23.SNAKE_SPEED;
					headTransform.position = position;
					Level23.contexts[Level23.currentContextIndex].snakeAmountToTravel[l] -= LevelTime.deltaTime * Level23.SNAKE_SPEED;
					for(int m = 0; m < Level23.contexts[Level23.currentContextIndex].snakeTailList[l].Length; m++)
					{
						Transform tailTransform = Level23.contexts[Level23.currentContextIndex].snakeTailList[l][m].gameObject.transform;
						position = tailTransform.position;
						position += Level23.contexts[Level23.currentContextIndex].snakeTailsForwards[l][m] * LevelTime.deltaTime * Level23.SNAKE_SPEED;
						tailTransform.position = position;
					}
				}
			}
			// A released bridge handle springs back to 0.5 and its column moves to the chosen stop
			// at 0.5 per second; commited is kept equal to current.
			if(!LevelBase23.handleBridgeRight.focused)
			{
				LevelBase.stateTowards(LevelBase23.handleBridgeRight, 0.5f, 1f, true, false);
				LevelBase.moveTowardsHotspot(LevelBase23.columnMove1, LevelBase.pickHotspot(LevelBase23.columnMove1, Level23.hotspot4), LevelTime.deltaTime * 0.5f);
				LevelBase23.columnMove1.commited = LevelBase23.columnMove1.current;
			}
			if(!LevelBase23.handleLeftPlaced.focused)
			{
				LevelBase.stateTowards(LevelBase23.handleBridgeLeftBottom, 0.5f, 1f, true, false);
				LevelBase.moveTowardsHotspot(LevelBase23.columnMove2, LevelBase.pickHotspot(LevelBase23.columnMove2, Level23.hotspot4), LevelTime.deltaTime * 0.5f);
				LevelBase23.columnMove2.commited = LevelBase23.columnMove2.current;
			}
			// The cave door opens once when the columns sit at opposite stops (0.75 with 0.25,
			// either way round) within 0.01 and neither handle is held. Both handles are then
			// locked.
			if((LevelBase.closeEnough(LevelBase23.columnMove1.current, 0.75f, 0.01f) && LevelBase.closeEnough(LevelBase23.columnMove2.current, 0.25f, 0.01f)) || (LevelBase.closeEnough(LevelBase23.columnMove1.current, 0.25f, 0.01f) && LevelBase.closeEnough(LevelBase23.columnMove2.current, 0.75f, 0.01f)))
			{
				if(!LevelBase23.handleBridgeRight.focused && !LevelBase23.handleLeftPlaced.focused && !LevelBase.wasStamped(LevelBase23.doorAutomatic))
				{
					LevelBase.stampNow(LevelBase23.doorAutomatic, 0.6f, 0.5f, false);
					LevelBase.solveQuest("OpenCaveDoor");
					CameraControls.showActionCamera(LevelBase23.camCaveInside, 2f, 0.25f, 0.5f);
					LevelBase23.caveExitZoom.visible = true;
					LevelBase23.handleBridgeRight.usable = false;
					LevelBase23.handleLeftPlaced.usable = false;
				}
			}
			if(LevelBase23.lianaUp.current > 0.5f && !LevelBase23.lianaUp.usable)
			{
				LevelBase23.lianaUp.usable = true;
			}
			if(LevelBase23.handleBridgeLeft.current > 0.5f && !LevelBase23.handleBridgeLeft.usable)
			{
				LevelBase23.handleBridgeLeft.usable = true;
			}
			// These saved values are cleared whenever the lever wheel is not held.
			if(!LevelBase23.leverWheel.focused)
			{
				Level23.initialWheelVector = Vector3.zero;
				Level23.lastMove = 0f;
			}
			// The door handles are solved at 0.75, 1, 0.25 or the mirrored 0.25, 1, 0.75, only
			// once and only while none is held. Solving unlocks the three later start buttons.
			if((LevelBase.closeEnough(LevelBase23.handle1.current, 0.75f, 0.01f) && LevelBase.closeEnough(LevelBase23.handle2.current, 1f, 0.01f) && LevelBase.closeEnough(LevelBase23.handle3.current, 0.25f, 0.01f)) || (LevelBase.closeEnough(LevelBase23.handle1.current, 0.25f, 0.01f) && LevelBase.closeEnough(LevelBase23.handle2.current, 1f, 0.01f) && LevelBase.closeEnough(LevelBase23.handle3.current, 0.75f, 0.01f)))
			{
				if(!LevelBase.wasStamped(LevelBase23.doorHandle1) && !LevelBase23.handle1.focused && !LevelBase23.handle2.focused && !LevelBase23.handle3.focused)
				{
					LevelBase.stampNow(LevelBase23.doorHandle1, 1f, 0f, false);
					LevelBase.stampNow(LevelBase23.doorHandle2, 1f, 0f, false);
					LevelBase.stampNow(LevelBase23.doorHandle3, 1f, 0f, false);
					LevelBase.solveQuest("OpenPuzzleLids");
					LevelBase23.BtnStart4.usable = (LevelBase23.BtnStart5.usable = (LevelBase23.BtnStart6.usable = true));
					CameraControls.showActionCamera(LevelBase23.camActionTopSnakes, 2f, 0f, 0.5f);
				}
			}
			// Released door handles move to the stop pickHotspot chooses at 1 per second.
			for(int n = 0; n < LevelBase23.handleList.Length; n++)
			{
				if(!LevelBase23.handleList[n].focused)
				{
					LevelBase.moveTowardsHotspot(LevelBase23.handleList[n], LevelBase.pickHotspot(LevelBase23.handleList[n], Level23.hotspot4), LevelTime.deltaTime);
				}
			}
			// Pulls the small and medium wheels toward the large wheel's phase within an eighth of
			// a turn. Each offset is the phase difference wrapped into -0.0625..0.0625, and the
			// pull is clamped to ±0.2 per second. Example: large phase 0.1 and small phase 0.02
			// give 0.08, which wraps to -0.045; 5 × -0.045 = -0.225, clamped to -0.2 per second.
			float maxPull = 0.2f;
			float pullGain = 5f;
			float smallPhase = Mathf.Repeat(LevelBase23.smallWheelRot.current, 0.125f);
			float mediumPhase = Mathf.Repeat(LevelBase23.mediumWheelRot.current, 0.125f);
			float largePhase = Mathf.Repeat(LevelBase23.largeWheelRot.current, 0.125f);
			float smallOffset = largePhase - smallPhase;
			if(smallOffset > 0.0625f)
			{
				smallOffset -= 0.125f;
			}
			if(smallOffset < -0.0625f)
			{
				smallOffset += 0.125f;
			}
			float mediumOffset = largePhase - mediumPhase;
			if(mediumOffset > 0.0625f)
			{
				mediumOffset -= 0.125f;
			}
			if(mediumOffset < -0.0625f)
			{
				mediumOffset += 0.125f;
			}
			float smallPull = LevelTime.deltaTime * Mathf.Clamp(pullGain * smallOffset, -maxPull, maxPull);
			float mediumPull = LevelTime.deltaTime * Mathf.Clamp(pullGain * mediumOffset, -maxPull, maxPull);
			// Until the puzzle is solved, every wheel that is not held drifts by 0.1 per second.
			// The pull is skipped while the large wheel is held, so then only the drift applies.
			if(!LevelBase23.smallWheelRot.focused && !Level23.isPoolRotationDone)
			{
				if(!LevelBase23.largeWheelRot.focused)
				{
					LevelBase.stateOffset(LevelBase23.smallWheelRot, smallPull, true);
				}
				LevelBase.stateOffset(LevelBase23.smallWheelRot, LevelTime.deltaTime * 0.1f, true);
			}
			if(!LevelBase23.mediumWheelRot.focused && !Level23.isPoolRotationDone)
			{
				if(!LevelBase23.largeWheelRot.focused)
				{
					LevelBase.stateOffset(LevelBase23.mediumWheelRot, mediumPull, true);
				}
				LevelBase.stateOffset(LevelBase23.mediumWheelRot, LevelTime.deltaTime * 0.1f, true);
			}
			if(!LevelBase23.largeWheelRot.focused && !Level23.isPoolRotationDone)
			{
				LevelBase.stateOffset(LevelBase23.largeWheelRot, LevelTime.deltaTime * 0.1f, true);
			}
			// Solved when all three wheel states agree within 0.01, puzzles 3 and 4 are finished,
			// the last snake is past 0.9 and no wheel is held. The wheels are then locked and stop
			// drifting.
			if(!Level23.isPoolRotationDone && LevelBase.closeEnough(LevelBase23.largeWheelRot.current, LevelBase23.mediumWheelRot.current, 0.01f) && LevelBase.closeEnough(LevelBase23.mediumWheelRot.current, LevelBase23.smallWheelRot.current, 0.01f) && Level23.contexts[2].isFinished && Level23.contexts[3].isFinished && LevelBase23.SnakeLastHead.current > 0.9f && !LevelBase23.largeWheelRot.focused && !LevelBase23.mediumWheelRot.focused && !LevelBase23.smallWheelRot.focused)
			{
				LevelBase23.smallWheelRot.usable = false;
				LevelBase23.mediumWheelRot.usable = false;
				LevelBase23.largeWheelRot.usable = false;
				Level23.isPoolRotationDone = true;
			}
			// After solving, each wheel runs toward 0 at 0.5. Once all three are at or below 0.01,
			// the second animations are stamped and the portal key becomes pickable, and these
			// stamps are issued every frame from then on.
			if(Level23.isPoolRotationDone)
			{
				bool wheelsAtZero = true;
				if(LevelBase23.smallWheelRot.current > 0.01f)
				{
					LevelBase.stateTowards(LevelBase23.smallWheelRot, 0f, 0.5f, true, false);
					wheelsAtZero = false;
				}
				if(LevelBase23.mediumWheelRot.current > 0.01f)
				{
					LevelBase.stateTowards(LevelBase23.mediumWheelRot, 0f, 0.5f, true, false);
					wheelsAtZero = false;
				}
				if(LevelBase23.largeWheelRot.current > 0.01f)
				{
					LevelBase.stateTowards(LevelBase23.largeWheelRot, 0f, 0.5f, true, false);
					wheelsAtZero = false;
				}
				if(wheelsAtZero)
				{
					LevelBase.stampNow(LevelBase23.empLargeRotSecondAnim, 0.5f, 0f, false);
					LevelBase.stampNow(LevelBase23.empMiddleRotSecondAnim, 0.5f, 0f, false);
					LevelBase.stampNow(LevelBase23.empSmallRotSecondAnim, 0.5f, 0f, false);
					if(!LevelBase23.item_portalKey.usable)
					{
						LevelBase23.item_portalKey.usable = true;
					}
				}
			}
			// dEnd is started by the jump-to-portal click, and the level finishes 3.2 after it.
			if(LevelBase.waitForTimer(ref Level23.dEnd, 3.2f, true))
			{
				CameraControls.finishLevel(LevelBase23.camPortalFinish);
			}
			// dReset is started by updateGrid when a move fails; after 0.5 the current puzzle is
			// reset, transforms included.
			if(LevelBase.waitForTimer(ref Level23.dReset, 0.5f, true))
			{
				Level23.restartSnakes(Level23.currentContextIndex, true);
			}
			// Rotators turn only while their puzzle camera is on top, each by minus its speed per
			// second. Speeds below 0.5 in size decay to 0 at 0.75 per second, while faster spins
			// keep their speed. Example: a speed of 0.4 stops after about 0.53 seconds.
			if(CameraControls.cameraStack[CameraControls.cameraStack.Count - 1].reference == LevelBase23.camTopPuzzleRight)
			{
				LevelBase.stateOffset(LevelBase23.rotator1, -Level23.rotatorDirections[0] * LevelTime.deltaTime, true);
				if(Mathf.Abs(Level23.rotatorDirections[0]) < 0.5f)
				{
					Level23.rotatorDirections[0] = Mathf.MoveTowards(Level23.rotatorDirections[0], 0f, LevelTime.deltaTime * 0.75f);
				}
				LevelBase.stateOffset(LevelBase23.rotator2Placed, -Level23.rotatorDirections[1] * LevelTime.deltaTime, true);
				if(Mathf.Abs(Level23.rotatorDirections[1]) < 0.5f)
				{
					Level23.rotatorDirections[1] = Mathf.MoveTowards(Level23.rotatorDirections[1], 0f, LevelTime.deltaTime * 0.75f);
				}
				LevelBase.stateOffset(LevelBase23.rotator3Placed, -Level23.rotatorDirections[2] * LevelTime.deltaTime, true);
				if(Mathf.Abs(Level23.rotatorDirections[2]) < 0.5f)
				{
					Level23.rotatorDirections[2] = Mathf.MoveTowards(Level23.rotatorDirections[2], 0f, LevelTime.deltaTime * 0.75f);
				}
			}
			// When the last snake's head reaches its allowed reach, a full reach (above 0.9)
			// solves the puzzle once and stops and locks the rotators. A shorter reach sends all
			// pieces back with a -0.3 stamp.
			if(LevelBase.closeEnough(LevelBase23.SnakeLastHead.current, Level23.lastSnakeMax, 0.01f))
			{
				if(Level23.lastSnakeMax > 0.9f)
				{
					if(!LevelBase.wasStamped(LevelBase23.empSmallWheelRot))
					{
						// As with the other wheels, only a wheel reached while no other has a
						// slide sound gets the muted 3D source.
						if(LevelBase23.largeWheelRot.soundSlide == null && LevelBase23.mediumWheelRot.soundSlide == null)
						{
							LevelBase23.smallWheelRot.soundSlide = new Sound(AudioLib.moveLogsWater, false, 10f, 40f, 0.5f);
							AudioPlayer.create3DSource(LevelBase23.smallWheelRot.soundSlide, LevelBase23.smallWheelRot.gameObject);
							LevelBase23.smallWheelRot.soundSlide.source.volume = 0f;
						}
						LevelBase.stampNow(LevelBase23.empSmallWheelRot, 0.4f, 0.25f, false);
						CameraControls.showActionCamera(LevelBase23.camTopPuzzleRightAction, 2.5f, 0.5f, 0.5f);
						LevelBase.solveQuest("MovingSnake");
						for(int i = 0; i < Level23.rotatorDirections.Length; i++)
						{
							Level23.rotatorDirections[i] = 0f;
						}
						LevelBase23.rotator1.usable = false;
						LevelBase23.rotator2Placed.usable = false;
						LevelBase23.rotator3Placed.usable = false;
					}
				}
				else
				{
					for(int l = 0; l < Level23.lastSnake.Length; l++)
					{
						LevelBase.stampNow(Level23.lastSnake[l], -0.3f, 0f, false);
					}
				}
			}
			if(LevelBase23.drawBridgeEnd.current > 0.9f)
			{
				LevelBase23.jumpZoomEnd.usable = true;
				LevelBase23.jumpToPortalZoom.usable = true;
			}
			// The two particle circles spin at 6 degrees per second.
			Level23.bigCircle.transform.Rotate(Vector3.forward, LevelTime.deltaTime * 6f);
			Level23.smallCircle.transform.Rotate(Vector3.forward, LevelTime.deltaTime * 6f);
		}
	}

	/// <summary>
	/// Logs the current context's grid as one warning, seven tab-separated values per row.
	/// </summary>
	private static void printGrid()
	{
		StringBuilder stringBuilder = new StringBuilder();
		for(int i = 0; i < Level23.contexts[Level23.currentContextIndex].grid.Length; i++)
		{
			stringBuilder.Append(Level23.contexts[Level23.currentContextIndex].grid[i] + "\t");
			if((i + 1) % 7 == 0)
			{
				stringBuilder.Append(global::System.Environment.NewLine);
			}
		}
		Debug.LogWarning(stringBuilder.ToString());
	}

	/// <summary>
	/// Moves every usable snake of the current context one cell and checks the result. Head cells
	/// are first collected by scanning for the ids 10, 20 and 30, so each head moves from where it
	/// stood before this call. The cell a head leaves becomes its tail marker (id + id/10, so 20
	/// gives 22) and joins its tail queue; unless the snake grew, its oldest queued cell is
	/// cleared.
	/// </summary>
	private static void updateGrid(int[] newSnakeTails)
	{
		Dictionary<int, int> headCells = new Dictionary<int, int>();
		int[] headIds = new int[Level23.contexts[Level23.currentContextIndex].snakeHeadList.Length];
		for(int i = 0; i < Level23.contexts[Level23.currentContextIndex].snakeHeadList.Length; i++)
		{
			headIds[i] = (i + 1) * 10;
		}
		for(int i = 0; i < Level23.contexts[Level23.currentContextIndex].grid.Length; i++)
		{
			bool isHead = false;
			for(int j = 0; j < headIds.Length; j++)
			{
				if(Level23.contexts[Level23.currentContextIndex].grid[i] == headIds[j])
				{
					isHead = true;
				}
			}
			if(isHead)
			{
				headCells.Add(i, Level23.contexts[Level23.currentContextIndex].grid[i]);
			}
		}
		foreach(KeyValuePair<int, int> head in headCells)
		{
			int tailMarker = head.Value + head.Value / 10;
			int snakeIndex = head.Value / 10 - 1;
			Level23.Direction forwardDirection = Level23.getForwardDirection(head.Value);
			if(Level23.contexts[Level23.currentContextIndex].snakeHeadList[snakeIndex].usable)
			{
				bool grew = false;
				for(int k = 0; k < newSnakeTails.Length; k++)
				{
					// newSnakeTails holds 1-based numbers. With ids 10, 20 and 30, the quotient is
					// 10 only for the head's own number: 20/2 = 10, but 20/1 = 20 and 30/2 = 15. A
					// snake that grew keeps its oldest tail cell and adds one to the expected
					// count.
					if(head.Value / newSnakeTails[k] == 10)
					{
						grew = true;
						Level23.contexts[Level23.currentContextIndex].numOfActiveParts++;
					}
				}
				if(!grew && Level23.contexts[Level23.currentContextIndex].snakeGridTails[head.Value].Count > 0)
				{
					int oldestTailCell = Level23.contexts[Level23.currentContextIndex].snakeGridTails[head.Value][0];
					// Only values that are not multiples of 10 are cleared, so a cell that now
					// holds a head or goal value is left alone.
					if(Level23.contexts[Level23.currentContextIndex].grid[oldestTailCell] % 10 != 0)
					{
						Level23.contexts[Level23.currentContextIndex].grid[oldestTailCell] = 0;
					}
					Level23.contexts[Level23.currentContextIndex].snakeGridTails[head.Value].RemoveAt(0);
				}
				Level23.contexts[Level23.currentContextIndex].grid[head.Key] = tailMarker;
				Level23.contexts[Level23.currentContextIndex].snakeGridTails[head.Value].Add(head.Key);
				// Cell steps on the 7-wide grid are Down +7, Left -1, Up -7 and Right +1. Example:
				// head 10 in the first layout sits at cell 8 facing Down and moves to 15.
				int targetCell = -1;
				if(forwardDirection == Level23.Direction.Down)
				{
					targetCell = head.Key + 7;
				}
				else
				{
					if(forwardDirection == Level23.Direction.Left)
					{
						targetCell = head.Key - 1;
					}
					else
					{
						if(forwardDirection == Level23.Direction.Up)
						{
							targetCell = head.Key - 7;
						}
						else
						{
							if(forwardDirection == Level23.Direction.Right)
							{
								targetCell = head.Key + 1;
							}
						}
					}
				}
				int targetBefore = Level23.contexts[Level23.currentContextIndex].grid[targetCell];
				// The target cell is overwritten whatever it held. If it held a blocking cell, a
				// tail or another head, one counted cell is lost, and the count check below
				// catches it.
				Level23.contexts[Level23.currentContextIndex].grid[targetCell] = head.Value;
				// Values above 100 are goals. The right goal (value minus 100 equals this head's
				// id) stops the head, and when no goal value remains in the grid the puzzle is
				// finished. A wrong goal lowers the expected count by 20, which forces a mismatch.
				if(targetBefore > 100)
				{
					if(targetBefore - 100 == head.Value)
					{
						Level23.contexts[Level23.currentContextIndex].snakeHeadList[snakeIndex].usable = false;
						int uncoveredGoals = 0;
						for(int l = 0; l < Level23.contexts[Level23.currentContextIndex].grid.Length; l++)
						{
							if(Level23.contexts[Level23.currentContextIndex].grid[l] > 100)
							{
								uncoveredGoals++;
							}
						}
						if(uncoveredGoals == 0)
						{
							Level23.contexts[Level23.currentContextIndex].isFinished = true;
						}
					}
					else
					{
						Level23.contexts[Level23.currentContextIndex].numOfActiveParts -= 20;
					}
				}
			}
		}
		// Recounts cells that are not multiples of 10, plus head cells. Example: a move into an
		// empty cell without growth clears one tail cell and fills one head cell, so the count
		// still equals numOfActiveParts, while a move onto a 1 loses that cell. On a mismatch the
		// remaining travel is halved so the snakes stop short, and the reset timer starts.
		int countedCells = 0;
		for(int l = 0; l < Level23.contexts[Level23.currentContextIndex].grid.Length; l++)
		{
			bool isCounted = Level23.contexts[Level23.currentContextIndex].grid[l] % 10 != 0;
			if(!isCounted)
			{
				for(int m = 0; m < headIds.Length; m++)
				{
					if(Level23.contexts[Level23.currentContextIndex].grid[l] == headIds[m])
					{
						isCounted = true;
						break;
					}
				}
			}
			if(isCounted)
			{
				countedCells++;
			}
		}
		if(countedCells != Level23.contexts[Level23.currentContextIndex].numOfActiveParts)
		{
			for(int n = 0; n < Level23.contexts[Level23.currentContextIndex].snakeAmountToTravel.Length; n++)
			{
				Level23.contexts[Level23.currentContextIndex].snakeAmountToTravel[n] /= 2f;
			}
			LevelBase.stampTimer(ref Level23.dReset);
		}
	}

	/// <summary>
	/// Adds the head's rotation stop index to its starting offset and wraps once by 4. Example:
	/// offset Left (1) plus stop 3 gives 4, which wraps to 0, Down. This arithmetic relies on the
	/// enum order Down, Left, Up, Right.
	/// </summary>
	private static Level23.Direction getForwardDirection(int snakeId)
	{
		int snakeIndex = snakeId / 10 - 1;
		int direction = (int)Level23.contexts[Level23.currentContextIndex].directionOffset[snakeIndex];
		direction += LevelBase.pickHotspotIndex(Level23.contexts[Level23.currentContextIndex].snakeHeadList[snakeIndex], Level23.hotspot4);
		if(direction > 3)
		{
			direction -= 4;
		}
		return (Level23.Direction)direction;
	}

	/// <summary>
	/// Maps an exact quarter state to the next stop (0 to entry 1, 0.25 to 2, 0.5 to 3, 0.75 to 4),
	/// so each click turns the head one stop forward. Any other state returns whatever stop
	/// pickHotspot chooses for it.
	/// </summary>
	private static Hotspot getNextHotspot4(Element element)
	{
		float current = element.current;
		if(current == 0f)
		{
			return Level23.hotspot4[1];
		}
		if(current == 0.25f)
		{
			return Level23.hotspot4[2];
		}
		if(current == 0.5f)
		{
			return Level23.hotspot4[3];
		}
		if(current == 0.75f)
		{
			return Level23.hotspot4[4];
		}
		return LevelBase.pickHotspot(element, Level23.hotspot4);
	}

	/// <summary>
	/// Quest names handed to initQuests; the solveQuest calls above use these same strings.
	/// </summary>
	private static string[] quests = new string[]
	{
		"GetKnife",
		"GetHandle",
		"GetLiana",
		"SnakePuzzle1",
		"OpenCaveDoor",
		"OpenCaveDoor2",
		"GetGear1",
		"SnakePuzzle2",
		"GetGear2",
		"OpenPuzzleLids",
		"SnakePuzzle3",
		"SnakePuzzle4",
		"MovingSnake",
		"GetPortalKey",
		"UsePortalKey"
	};

	private static GameObject smallCircle;

	private static GameObject bigCircle;

	/// <summary>
	/// Stops shared by snake heads, door handles and bridge columns, built in init.
	/// </summary>
	private static Hotspot[] hotspot4;

	/// <summary>
	/// Top camera seen on the previous Update, used so the context switch runs only when the camera
	/// changes.
	/// </summary>
	private static Element lastFrameCamera;

	/// <summary>
	/// The four snake puzzles, indexed 0 to 3 in the order the start buttons and puzzle cameras map
	/// to them.
	/// </summary>
	private static Level23.SnakeContext[] contexts;

	/// <summary>
	/// Pieces of the last snake, head last; their count and order are saved and loaded.
	/// </summary>
	private static Element[] lastSnake;

	/// <summary>
	/// Context that head clicks, updateGrid and per-frame snake movement act on.
	/// </summary>
	private static int currentContextIndex;

	/// <summary>
	/// Set once all three pool wheels align; it stops their drift and starts their run to 0.
	/// </summary>
	private static bool isPoolRotationDone;

	private static Vector3 initialWheelVector;

	private static Vector3 leverWheelPosition;

	private static float lastMove;

	/// <summary>
	/// Spin speed per rotator, kept within -0.8..0.8 by the drag code; only the signs affect
	/// lastSnakeMax.
	/// </summary>
	private static float[] rotatorDirections;

	/// <summary>
	/// Upper bound for the last snake's pieces, chosen when its start button is pressed.
	/// </summary>
	private static float lastSnakeMax;

	/// <summary>
	/// Timer before the level finishes; -1 at init.
	/// </summary>
	private static float dEnd;

	/// <summary>
	/// Timer before a failed snake move resets the puzzle; -1 at init.
	/// </summary>
	private static float dReset;

	/// <summary>
	/// Distance per second for heads and tail pieces.
	/// </summary>
	private const float SNAKE_SPEED = 6f;

	/// <summary>
	/// Distance each head travels per start-button press.
	/// </summary>
	private const float SNAKE_TO_TRAVEL = 2.75f;

	private static ParticleSystem pParticlesFallingSand3;

	private static ParticleSystem pParticlesFallingSand1;

	private static ParticleSystem pParticlesFallingSand2;

	/// <summary>
	/// The order matters: getForwardDirection adds a rotation stop index to these values, and
	/// updateGrid turns them into cell steps.
	/// </summary>
	public enum Direction
	{
		Down,
		Left,
		Up,
		Right
	}

	/// <summary>
	/// The values are the item indices passed to initItems, takeItem and usingItem, and must stay
	/// in step with the arrays in init.
	/// </summary>
	private enum Items
	{
		Knife,
		Liana,
		Handle,
		Key,
		rotator2,
		rotator3
	}

	/// <summary>
	/// Holds one snake puzzle's grid and scene pieces. The per-snake arrays are parallel: entry i
	/// of heads, tails, forwards, travel, targets, offsets and original positions all describe the
	/// head with id (i + 1) × 10.
	/// </summary>
	private class SnakeContext
	{
		/// <summary>
		/// 63 cells, read as 7 columns by 9 rows.
		/// </summary>
		public int[] grid;

		/// <summary>
		/// For each head id, the queue of cells its tail occupies, oldest first.
		/// </summary>
		public Dictionary<int, List<int>> snakeGridTails;

		public Element[] snakeHeadList;

		public Element[][] snakeTailList;

		/// <summary>
		/// Travel direction of each tail piece during a move, recomputed when a move starts.
		/// </summary>
		public Vector3[][] snakeTailsForwards;

		/// <summary>
		/// Remaining distance per head; 0 or below means that head is idle.
		/// </summary>
		public float[] snakeAmountToTravel;

		/// <summary>
		/// Stop a clicked head is turning toward, or null when it has none.
		/// </summary>
		public Hotspot[] nextHeadHotspot;

		/// <summary>
		/// Expected count of counted cells, which updateGrid compares its recount against.
		/// </summary>
		public int numOfActiveParts;

		/// <summary>
		/// Each head's starting facing, to which its rotation stop index is added.
		/// </summary>
		public Direction[] directionOffset;

		/// <summary>
		/// World positions of the heads at init, used by restartSnakes.
		/// </summary>
		public Vector3[] originalSnakePositions;

		/// <summary>
		/// Local positions of the tail pieces at init, used by restartSnakes.
		/// </summary>
		public Vector3[][] originalTailsPositions;

		/// <summary>
		/// Set by updateGrid when no goal values remain; Update then opens the matching door or
		/// starts the matching wheel.
		/// </summary>
		public bool isFinished;

		/// <summary>
		/// Refills baseValues in place and returns it, reading in the order save writes. The grid
		/// has no length in the stream and is always read as 63 values. Fields not in the stream,
		/// such as nextHeadHotspot and the original positions, keep the values init gave them.
		/// </summary>
		public static SnakeContext read(SnakeContext baseValues, BinaryReader reader)
		{
			SnakeContext snakeContext = baseValues;
			snakeContext.grid = new int[7 * 9];
			for(int i = 0; i < snakeContext.grid.Length; i++)
			{
				snakeContext.grid[i] = reader.ReadInt32();
			}
			// Tail queues are rebuilt key by key, each key followed by its cell count and cells.
			int entryCount = reader.ReadInt32();
			snakeContext.snakeGridTails = new Dictionary<int, List<int>>();
			for(int i = 0; i < entryCount; i++)
			{
				int key = reader.ReadInt32();
				List<int> cells = new List<int>();
				int cellCount = reader.ReadInt32();
				for(int j = 0; j < cellCount; j++)
				{
					cells.Add(reader.ReadInt32());
				}
				snakeContext.snakeGridTails.Add(key, cells);
			}
			snakeContext.snakeHeadList = new Element[reader.ReadInt32()];
			for(int i = 0; i < snakeContext.snakeHeadList.Length; i++)
			{
				snakeContext.snakeHeadList[i] = CameraControls.readElement(reader);
			}
			snakeContext.snakeTailList = new Element[reader.ReadInt32()][];
			for(int i = 0; i < snakeContext.snakeTailList.Length; i++)
			{
				snakeContext.snakeTailList[i] = new Element[reader.ReadInt32()];
				for(int k = 0; k < snakeContext.snakeTailList[i].Length; k++)
				{
					snakeContext.snakeTailList[i][k] = CameraControls.readElement(reader);
				}
			}
			snakeContext.snakeTailsForwards = new Vector3[reader.ReadInt32()][];
			for(int i = 0; i < snakeContext.snakeTailsForwards.Length; i++)
			{
				snakeContext.snakeTailsForwards[i] = new Vector3[reader.ReadInt32()];
				for(int l = 0; l < snakeContext.snakeTailsForwards[i].Length; l++)
				{
					snakeContext.snakeTailsForwards[i][l] = UnityUtils.readVector3(reader);
				}
			}
			snakeContext.snakeAmountToTravel = new float[reader.ReadInt32()];
			for(int i = 0; i < snakeContext.snakeAmountToTravel.Length; i++)
			{
				snakeContext.snakeAmountToTravel[i] = reader.ReadSingle();
			}
			snakeContext.numOfActiveParts = reader.ReadInt32();
			snakeContext.directionOffset = new Direction[reader.ReadInt32()];
			for(int i = 0; i < snakeContext.directionOffset.Length; i++)
			{
				// Directions are stored as their integer enum values.
				snakeContext.directionOffset[i] = (Direction)reader.ReadInt32();
			}
			snakeContext.isFinished = reader.ReadBoolean();
			return snakeContext;
		}

		/// <summary>
		/// Writes one context in the order read expects. The grid is written without a length
		/// because read takes its size as fixed.
		/// </summary>
		public static void save(SnakeContext ctx, BinaryWriter writer)
		{
			for(int i = 0; i < ctx.grid.Length; i++)
			{
				writer.Write(ctx.grid[i]);
			}
			writer.Write(ctx.snakeGridTails.Count);
			foreach(KeyValuePair<int, List<int>> tails in ctx.snakeGridTails)
			{
				writer.Write(tails.Key);
				writer.Write(tails.Value.Count);
				for(int j = 0; j < tails.Value.Count; j++)
				{
					writer.Write(tails.Value[j]);
				}
			}
			writer.Write(ctx.snakeHeadList.Length);
			for(int i = 0; i < ctx.snakeHeadList.Length; i++)
			{
				CameraControls.writeElement(writer, ctx.snakeHeadList[i]);
			}
			writer.Write(ctx.snakeTailList.Length);
			for(int i = 0; i < ctx.snakeTailList.Length; i++)
			{
				writer.Write(ctx.snakeTailList[i].Length);
				for(int k = 0; k < ctx.snakeTailList[i].Length; k++)
				{
					CameraControls.writeElement(writer, ctx.snakeTailList[i][k]);
				}
			}
			writer.Write(ctx.snakeTailsForwards.Length);
			for(int i = 0; i < ctx.snakeTailsForwards.Length; i++)
			{
				writer.Write(ctx.snakeTailsForwards[i].Length);
				for(int l = 0; l < ctx.snakeTailsForwards[i].Length; l++)
				{
					UnityUtils.writeVector3(writer, ctx.snakeTailsForwards[i][l]);
				}
			}
			writer.Write(ctx.snakeAmountToTravel.Length);
			for(int i = 0; i < ctx.snakeAmountToTravel.Length; i++)
			{
				writer.Write(ctx.snakeAmountToTravel[i]);
			}
			writer.Write(ctx.numOfActiveParts);
			writer.Write(ctx.directionOffset.Length);
			for(int i = 0; i < ctx.directionOffset.Length; i++)
			{
				writer.Write((int)ctx.directionOffset[i]);
			}
			writer.Write(ctx.isFinished);
		}
	}
}
