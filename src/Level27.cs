/*
 * Runs one puzzle level from static state. init sets up elements, cameras, sounds and starting
 * values. processEvent then branches on the event type: Drag and DragEnd move sliding handles,
 * ring handles and crossbow wheels; Up handles camera zooms, item pickup and block placement;
 * Update snaps released handles onto hotspot grids, checks the puzzle solutions, animates the
 * crossbow and opens bridges. The slot arrays, the fire flag and the delayed-pickup timer link
 * these branches across frames. save and load write and read the mutable fields in one fixed
 * order, and init or load must run before processEvent or save, since the arrays they use start
 * out null.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public class Level27 : LevelBase27 {
    
    /// <summary>
    /// Quest ids passed to solveQuest. The name built at the key-piece pickup, "GetKey" plus the
    /// piece index plus one, must match one of these entries (GetKey1 to GetKey6).
    /// </summary>
    private static string[] quests = new []{
        "SolveLeftPuzzle",
        "GetKey1",
        "OpenBridge1",
        "Tower1Puzzle",
        "GetKey2",
        "OpenBridge3",
        "GetKey3",
        "OpenBridge2",
        "Tower2Puzzle",
        "GetKey4",
        "GetKey6",
        "Crossbow",
        "GetKey5",
        "GetPortalKey",
        "UsePortalKey"
    };

    /// <summary>
    /// Cast to int to act as inventory item ids in takeItem and usingItem. The offsets and elements
    /// given to initItems are listed in this same order.
    /// </summary>
    private enum Items : int {
        BlockKey,
        PortalKey
    }

    /// <summary>
    /// Each row is one accepted solution. Entry k is the hotspot6 index that element k of
    /// puzzleStartMovableList must occupy, as tested by checkHandlePuzzle.
    /// </summary>
    private static readonly int[][] startPuzzleCorrect = {
        new[] {1, 3, 1, 0, 3, 1, 0, 4},
        new[] {0, 1, 3, 1, 4, 0, 1, 3}
    };

    /// <summary>
    /// Hotspot6 indices for puzzleLeftMovableAList. The bridge-start check requires this and
    /// secondPuzzleCorrectB to match at the same time.
    /// </summary>
    private static readonly int[][] secondPuzzleCorrectA = {
        new[]{1, 0, 1, 0}
    };

    /// <summary>
    /// Hotspot4 indices for puzzleLeftMovableBList, paired with secondPuzzleCorrectA.
    /// </summary>
    private static readonly int[][] secondPuzzleCorrectB = {
        new[]{1, 0, 1, 1, 0, 1}
    };

    //FAT STONES
    private static readonly int[] thirdPuzzleStartA = {2, 3, 4, 8};
    /// <summary>
    /// Starting indices into hotspot10 for the right-hand ring handles: A uses the line above and B
    /// uses this one. The Update pass then eases them towards the hotspot12 (A) and hotspot6 (B)
    /// grids, so these start values sit on a different grid from the ones used for solving.
    /// </summary>
    private static readonly int[] thirdPuzzleStartB = {1, 2 };
    /// <summary>
    /// The four rows are the cyclic shifts of 0, 2, 8, 9. The A handles move on a repeating axis,
    /// so any rotation of the ring order is accepted.
    /// </summary>
    private static readonly int[][] thirdPuzzleCorrectA = {
        new[]{0,2,8,9},
        new[]{2,8,9,0},
        new[]{8,9,0,2},
        new[]{9,0,2,8}
    };
    /// <summary>
    /// Both cyclic orders of hotspot6 indices 3 and 5 for the two B handles are accepted.
    /// </summary>
    private static readonly int[][] thirdPuzzleCorrectB = {
        new[]{3,5},
        new[]{5,3}
    };
    
    //THIN STONES
    private static readonly int[][] secretPuzzleCorrectA = {
        new[]{3,0,0,3}
    };
    /// <summary>
    /// Second, separate layout for the same left handle lists (the A row is above, this is the B
    /// row). Matching both opens note3Lid and makes note3 usable, whether or not the bridge puzzle
    /// was solved.
    /// </summary>
    private static readonly int[][] secretPuzzleCorrectB = {
        new[]{0,1,2,2,1,0}
    };

    /// <summary>
    /// Indices into blockSlotsDown that must hold a block, with every other slot empty, for
    /// SlotsFilled to open bridge 1. Bridge 2 and bridge 3 use the next two arrays the same way.
    /// </summary>
    private static readonly int[] tower1BlockSlots = {0};
    private static readonly int[] tower2BlockSlots = {2, 4, 5};
    private static readonly int[] tower3BlockSlots = {1, 3};
    /// <summary>
    /// Hotspot grids of 4, 6, 10 and 12 positions, built by regularHotspots in init and shared by
    /// the snapping and solution checks.
    /// </summary>
    private static Hotspot[] hotspot4;
    private static Hotspot[] hotspot6;
    private static Hotspot[] hotspot10;
    private static Hotspot[] hotspot12;
    private static float elapsedTime;
    private static float elapsedTime2;
    private static int[] c3;
    /// <summary>
    /// Seven slots under the bridge spinner, index-aligned with bridgeSpinnerList and
    /// item_rotatorPlacedList. -1 means empty and 1 means a block key is placed.
    /// </summary>
    private static int[] blockSlotsDown;
    /// <summary>
    /// Slot states for the three sides of the portal puzzle, using the same -1/1 encoding.
    /// </summary>
    private static int[] blockSlotsUp1;
    private static int[] blockSlotsUp2;
    private static int[] blockSlotsUp3;
    private static bool moveBridge;
    private static int moveBridgeIndex;
    private static Element lastBridgeCamera;
    /// <summary>
    /// Set once the charger passes 0.9. While it is true and the charger is released, the arrow and
    /// bows run their release animation; pulling the puller resets it to false.
    /// </summary>
    private static bool fire;
    /// <summary>
    /// The last drag delta, kept while a drag is in progress and zeroed on DragEnd. Stored only so
    /// that save and load carry it.
    /// </summary>
    private static float diffX;
    private static float diffY;
    private static Quaternion _lookRotation;
    private static Vector3 _direction;
    private static Vector3 TargetRot;
    /// <summary>
    /// Timer for the delayed return of bridge blocks. -1 means idle. stampTimer arms it in
    /// TakeAllItemsInSlotList, and waitForTimer polls it with 2.5 in Update.
    /// </summary>
    private static float dTakeItems;
    /// <summary>
    /// Block elements queued for return to the inventory once dTakeItems fires. It is empty when
    /// nothing is pending.
    /// </summary>
    private static Element[] itemsToTake;
    
    
    
    /// <summary>
    /// Reads exactly the sequence save writes. Each array is an Int32 length followed by its items,
    /// and Elements go through CameraControls.readElement, so any change to one method needs the
    /// same change to the other. Hotspot grids and element flags are not restored here; they come
    /// from init.
    /// </summary>
    public static void load(BinaryReader reader) {
        elapsedTime = reader.ReadSingle();
        elapsedTime2 = reader.ReadSingle();
        c3 = new int[reader.ReadInt32()];
        for (int i = 0; i < c3.Length; i++)
        {
            c3[i] = reader.ReadInt32();
        }
        blockSlotsDown = new int[reader.ReadInt32()];
        for (int i = 0; i < blockSlotsDown.Length; i++)
        {
            blockSlotsDown[i] = reader.ReadInt32();
        }
        blockSlotsUp1 = new int[reader.ReadInt32()];
        for (int i = 0; i < blockSlotsUp1.Length; i++)
        {
            blockSlotsUp1[i] = reader.ReadInt32();
        }
        blockSlotsUp2 = new int[reader.ReadInt32()];
        for (int i = 0; i < blockSlotsUp2.Length; i++)
        {
            blockSlotsUp2[i] = reader.ReadInt32();
        }
        blockSlotsUp3 = new int[reader.ReadInt32()];
        for (int i = 0; i < blockSlotsUp3.Length; i++)
        {
            blockSlotsUp3[i] = reader.ReadInt32();
        }
        moveBridge = reader.ReadBoolean();
        moveBridgeIndex = reader.ReadInt32();
        // Element references are restored through the camera system's helper, not as raw values.
        lastBridgeCamera = CameraControls.readElement(reader);
        fire = reader.ReadBoolean();
        diffX = reader.ReadSingle();
        diffY = reader.ReadSingle();
        _lookRotation = reader.readQuaternion();
        _direction = reader.readVector3();
        TargetRot = reader.readVector3();
        dTakeItems = reader.ReadSingle();
        // A length of 0 is normal when no delayed block return is pending.
        itemsToTake = new Element[reader.ReadInt32()];
        for (int i = 0; i < itemsToTake.Length; i++)
        {
            itemsToTake[i] = CameraControls.readElement(reader);
        }
    }

    /// <summary>
    /// Mirror of load, field for field. Every array must already be assigned by init or load,
    /// because .Length is read without a null check.
    /// </summary>
    public static void save(BinaryWriter writer) {
        writer.Write(elapsedTime);
        writer.Write(elapsedTime2);
        writer.Write(c3.Length);
        for (int i = 0; i < c3.Length; i++)
        {
            writer.Write(c3[i]);
        }
        writer.Write(blockSlotsDown.Length);
        for (int i = 0; i < blockSlotsDown.Length; i++)
        {
            writer.Write(blockSlotsDown[i]);
        }
        writer.Write(blockSlotsUp1.Length);
        for (int i = 0; i < blockSlotsUp1.Length; i++)
        {
            writer.Write(blockSlotsUp1[i]);
        }
        writer.Write(blockSlotsUp2.Length);
        for (int i = 0; i < blockSlotsUp2.Length; i++)
        {
            writer.Write(blockSlotsUp2[i]);
        }
        writer.Write(blockSlotsUp3.Length);
        for (int i = 0; i < blockSlotsUp3.Length; i++)
        {
            writer.Write(blockSlotsUp3[i]);
        }
        writer.Write(moveBridge);
        writer.Write(moveBridgeIndex);
        CameraControls.writeElement(writer, lastBridgeCamera);
        writer.Write(fire);
        writer.Write(diffX);
        writer.Write(diffY);
        writer.writeQuaternion(_lookRotation);
        writer.writeVector3(_direction);
        writer.writeVector3(TargetRot);
        writer.Write(dTakeItems);
        writer.Write(itemsToTake.Length);
        for (int i = 0; i < itemsToTake.Length; i++)
        {
            CameraControls.writeElement(writer, itemsToTake[i]);
        }
    }

    /// <summary>
    /// The order matters: initLevel runs first, then items and quests, then the default state,
    /// element flags, cameras, handle placement and sounds. The starting camera is pushed last,
    /// once everything it shows is configured.
    /// </summary>
    public static void init() {
        initLevel();
        
        // One offset per Items value, in enum order, followed by the matching item elements.
        initItems(typeof(Items), new ItemTransformOffset[] {
            new ItemTransformOffset(0f, 0f, -0.05f, -155.1f, -106.6f, -18.2f, 1f + 16f), 
            new ItemTransformOffset(0.001f, 0.009f, 0.01f, -10.146f, -83.65701f, -72.79301f, 16f + 0.4415f)
        }, item_keyPiece1, item_portalKey);
        initQuests(quests, quests);

        // Empty rather than null, so save can write a length of 0 before any bridge opens.
        itemsToTake = new Element[] {};

        c3 = new[] {0, 5, 9, 3, 4, 5};

        // Built once here; load does not rebuild them, so init must run before a loaded state is
        // used.
        hotspot4 = regularHotspots(4);
        hotspot6 = regularHotspots(6);
        hotspot10 = regularHotspots(10);
        hotspot12 = regularHotspots(12);
        
        // Every bridge slot starts empty.
        blockSlotsDown = new[] {-1, -1, -1, -1, -1, -1, -1};
        blockSlotsUp1 = new[] {-1, -1, -1, -1, -1, -1, -1};
        // Slot 6 of the second portal side starts occupied. PutItemInSlot only accepts a block in
        // an empty slot, so this slot stays blocked until key piece index 2 is picked up and the
        // Up handler clears it.
        blockSlotsUp2 = new[] {-1, -1, -1, -1, -1, -1, 1};
        blockSlotsUp3 = new[] {-1, -1, -1, -1, -1, -1, -1};
        
        // The portal sides stay hidden until the portal key is placed, which reveals them.
        prednji.visible = false;
        zadnji.visible = false;
        tower1GoToZoom.visible = false;
        tower2GoToZoom.visible = false;
        tower3GoToZoom.visible = false;
        // Locked until a puzzle unlocks them: the tower 1 key zoom opens with the first temple
        // puzzle, the crossbow walkway once the door portal is stamped, and the bridge crossing
        // with the left puzzle.
        tower1InsideKeyZoom.usable = false;
        overCrossbowWalkZoom.usable = false;
        bridgeStartAcrossZoom.usable = false;
        overCrossbowWalkZoom.dragPriority = true;
        
        // Becomes usable only when the secret layout of the left handles is matched.
        note3.usable = false;
        CameraControls.cameraDistanceThreshold = 100f;
        cam2Tower2.cameraType = CameraType.LookX100;
        camStartMiddle.cameraType = CameraType.LookX100;
        // The crossbow look camera orbits empCrossbowRotator within ±22 on X and ±30 on Y. Firing
        // switches it to Fixed, and reloading with the puller restores this crane mode.
        camCrossbowLook.cameraType = CameraType.LookCraneFree2;
        camCrossbowLook.cameraCrane = empCrossbowRotator;
        camCrossbowLook.cameraMinX = -22f;
        camCrossbowLook.cameraMaxX = 22f;
        camCrossbowLook.cameraMinY = -30f;
        camCrossbowLook.cameraMaxY = 30f;
        camCrossbowLook.cameraCrane.gameObject.transform.eulerAngles = new Vector3(-10f, -160f, 0f);
        camCrossbowLook.cameraCrane.craneX = 20f;
        camCrossbowLook.cameraCrane.craneY = 10f;
        camRotatingTower3.cameraType = CameraType.LookCraneHorizontal;
        camRotatingTower3.cameraCrane = empCamRotatingTower3;

        // Each A handle gets a repeating right axis and a start position taken from
        // thirdPuzzleStartA. The list therefore needs no more than 4 entries, and the B list below
        // no more than 2.
        for (int i = 0; i < puzzleRightMovableAList.Length; i++) {
            CameraControls.setElementAxis(puzzleRightMovableAList[i], Vector3.right, RepeatMode.Repeat, float.NaN, float.NaN);
            stateSet(puzzleRightMovableAList[i], hotspot10[thirdPuzzleStartA[i]].position, true);
        }
        
        for (int i = 0; i < puzzleRightMovableBList.Length; i++) {
            CameraControls.setElementAxis(puzzleRightMovableBList[i], Vector3.right, RepeatMode.Repeat, float.NaN, float.NaN);
            stateSet(puzzleRightMovableBList[i], hotspot10[thirdPuzzleStartB[i]].position, true);
        }
        
        // The loop length comes from item_s1PlacedKeyList, so the other three placed-block lists
        // need at least as many entries.
        for (int i = 0; i < item_s1PlacedKeyList.Length; i++)
        {
            item_s1PlacedKeyList[i].visible = false;
            item_s2PlacedKeyList[i].visible = false;
            item_s3PlacedKeyList[i].visible = false;
            item_rotatorPlacedList[i].visible = false;
        }

        Target.animateMaterialTo = 0.6f;
        crossbowArrowCharger.dragPriority = true;
        crossbowPuller.dragPriority = true;
        
        lastBridgeCamera = camAction1;
        // Key pieces 2 and 4 become usable only when the first and third temple puzzles are
        // solved.
        item_keyPiece2.usable = false;
        item_keyPiece4.usable = false;
        item_keyPiece6.dragPriority = true;
        // The placed portal key and the gate stay inactive until the portal key is used on
        // PortalKeyHitZoom.
        item_portalKeyPlaced.visible = false;
        Gate.usable = false;
        
        // fire starts false so the crossbow begins in the unloaded, resting state.
        fire = false;
        elapsedTime = 0f;
        elapsedTime2 = 0f;

        // -1 leaves the delayed-pickup timer idle until a bridge opens.
        dTakeItems = -1f;
        
        // Sounds
        bridge1.soundSlide = new Sound(AudioLib.hugeStoneSlide, false, 50f, 1000f, 0.7f);
        bridge2.soundSlide = new Sound(AudioLib.hugeStoneSlide, false, 50f, 1000f, 0.7f);
        bridge3.soundSlide = new Sound(AudioLib.hugeStoneSlide, false, 50f, 1000f, 0.7f);
        
        
        foreach(Element item in puzzleRightMovableBList)
            item.soundSlide = new Sound(AudioLib.stoneSlide, false, 50f, 70f, 1f);
        
        foreach(Element item in puzzleRightMovableAList)
            item.soundSlide = new Sound(AudioLib.stoneSlide, false, 50f, 70f, 1f);
        
        foreach(Element item in puzzleStartMovableList)
            item.soundSlide = new Sound(AudioLib.stoneSlide, false, 50f, 70f, 1f);
        
        foreach(Element item in puzzleLeftMovableAList)
            item.soundSlide = new Sound(AudioLib.stoneSlide, false, 50f, 70f, 1f);
        
        foreach(Element item in puzzleLeftMovableBList)
            item.soundSlide = new Sound(AudioLib.stoneSlide, false, 50f, 70f, 1f);
        
        
        bridgeStart.soundSlide = new Sound(AudioLib.hugeStoneSlide, false, 70f, 120f, 1f);
        foreach(Element item in item_s1PlacedKeyList)
            item.soundActivate = new Sound(AudioLib.stoneClick);
        foreach(Element item in item_s2PlacedKeyList)
            item.soundActivate = new Sound(AudioLib.stoneClick);
        foreach(Element item in item_s3PlacedKeyList)
            item.soundActivate = new Sound(AudioLib.stoneClick);
        foreach(Element item in item_rotatorPlacedList)
            item.soundActivate = new Sound(AudioLib.stoneClick);
        leftTempleKeyRisingElement.soundActivate = new Sound(AudioLib.stoneCaseSlide);
        rightTempleKeyRisingElement.soundActivate = new Sound(AudioLib.stoneCaseSlide);
        crossbowPuller.soundSlide = new Sound(AudioLib.gear);
        crossbowArrowCharger.soundSlide = new Sound(AudioLib.gear);
        note3Lid.soundSlide = new Sound(AudioLib.stoneCaseSlide);
        portalKeyOpener.soundSlide = new Sound(AudioLib.stoneCaseSlide);
        doorPortal.soundSlide = new Sound(AudioLib.hugeStoneSlide);
        
        // Movement sounds
        initMovementSounds(
            new CameraPairSound(null, camMain,
                new Sound(AudioLib.stoneWalk, true)),
            new CameraPairSound(camMain, cambridgeStart,
                new Sound(AudioLib.stoneWalk, true)),
            new CameraPairSound(camMain, camPuzzle1,
                new Sound(AudioLib.stoneWalk, true)),
            new CameraPairSound(camMain, camPuzzle1Hint,
                new Sound(AudioLib.stoneWalk, true)),
            new CameraPairSound(cambridgeStart, camTowerMainBottom,
                new Sound(AudioLib.stoneRun, true)),
            new CameraPairSound(camTowerMainBottom, camBridgeRotatorPuzzle,
                new Sound(AudioLib.stoneWalk, true)),
            new CameraPairSound(camTowerMainBottom, camUpstairs2,
                new Sound(AudioLib.stoneRun, true)),
            new CameraPairSound(camUpstairs2, cam1Tower1,
                new Sound(AudioLib.stoneWalk, true)),
            new CameraPairSound(camUpstairs2, camUpstairs4,
                new Sound(AudioLib.stoneRun, true)),
            new CameraPairSound(camUpstairs4, cam1Tower2,
                new Sound(AudioLib.stoneWalk, true)),
            new CameraPairSound(camUpstairs4, cam1Tower3,
                new Sound(AudioLib.stoneRun, true)),
            new CameraPairSound(cam1Tower1, cam2Tower1,
                new Sound(AudioLib.stoneRun, true)),
            new CameraPairSound(cam2Tower1, cam4Tower1,
                new Sound(AudioLib.stoneWalk, true)),
            new CameraPairSound(cam2Tower1, cam3Tower1,
                new Sound(AudioLib.stoneWalk, true)),
            new CameraPairSound(cam2Tower1, cam5Tower1,
                new Sound(AudioLib.stoneWalk, true)),
            new CameraPairSound(cam1Tower3, cam2Tower3,
                new Sound(AudioLib.stoneRun, true)),
            new CameraPairSound(cam2Tower3, camRotatingTower3,
                new Sound(AudioLib.stoneWalk, true)),
            new CameraPairSound(cam1Tower2, cam2Tower2,
                new Sound(AudioLib.stoneRun, true)),
            new CameraPairSound(cam2Tower2, cam4Tower2,
                new Sound(AudioLib.stoneWalk, true)),
            new CameraPairSound(cam2Tower2, camCrossbow,
                new Sound(AudioLib.stoneWalk, true)),
            new CameraPairSound(camCrossbowLook, camCrossbowEnd,
                new Sound(AudioLib.stoneRun, true))
        );
        registerPortalSounds(Gate, item_portalKeyPlaced, prednji);
        
        // Pushed after all camera setup so the first view uses the configured values.
        CameraControls.pushCamera(camMain);
    }

    /// <summary>
    /// One entry point per interaction event. The Drag/DragEnd, Up and Update branches are separate
    /// ifs, so an event runs only the branch for its type.
    /// </summary>
    public static void processEvent(InteractionEventType type) {
        // Look rotator drag
        if (type == InteractionEventType.Drag || type == InteractionEventType.DragEnd) {
            
            // Only DragEnd commits, so handle offsets applied during a drag are temporary and the
            // final one is committed.
            bool commit = type == InteractionEventType.DragEnd;

            if (!commit) {
                diffX = CameraControls.difference.x;
                diffY = CameraControls.difference.y;
            } else {
                diffX = 0f;
                diffY = 0f;
            }

            // First
            int length1 = puzzleStartMovableList.Length / 2;
            // The list is split in half, and element i is paired with element i + length1 on a
            // shared track; with 8 elements the pairs are (0,4), (1,5), (2,6) and (3,7). Vertical
            // drag is scaled by 0.5 and the pair keeps a 0.15 gap.
            for (int i = 0; i < length1; i++) {
                DragHandle(puzzleStartMovableList[i], puzzleStartMovableList[i + length1],
                    CameraControls.difference.y * 0.5f, 0.15f, commit);
            }
            
            // Second
            int length2 = puzzleLeftMovableAList.Length / 2;
            // Horizontal drag scaled by 0.6, with a 0.13 gap.
            for (int i = 0; i < length2; i++) {
                DragHandle(puzzleLeftMovableAList[i], puzzleLeftMovableAList[i + length2],
                    CameraControls.difference.x * 0.6f, 0.13f, commit);
            }
            int length3 = puzzleLeftMovableBList.Length / 2;
            // Vertical drag scaled by 0.5, with a wider 0.25 gap.
            for (int i = 0; i < length3; i++) {
                DragHandle(puzzleLeftMovableBList[i], puzzleLeftMovableBList[i + length3],
                    CameraControls.difference.y * 0.5f, 0.25f, commit);
            }

            // Third
            dragRotatingHandle(puzzleRightMovableAList, 0.04f, commit);
            // The right ring handles: A keeps a 0.04 gap between neighbours and B keeps a 0.1 gap.
            dragRotatingHandle(puzzleRightMovableBList, 0.1f, commit);
            
            // A crossbow wheel turns only while it is the focused element.
            if (crossbowPuller.focused) {
                RotateCrossbowWheel(type, crossbowPuller);
            }

            if (crossbowArrowCharger.focused) {
                RotateCrossbowWheel(type, crossbowArrowCharger);
            }
        }

        // Each focused zoom element pushes its camera. The later crossbow, portal, item and slot
        // checks run in the same pass.
        if (type == InteractionEventType.Up) {
            // Handle the camera zooms
            if (startPuzzleZoom.focused)
                CameraControls.pushCamera(camPuzzle1);
            
            if (startZoom.focused)
                CameraControls.pushCamera(camStartMiddle);
            
            if (startHintZoom.focused)
                CameraControls.pushCamera(camPuzzle1Hint);

            if (bridgeZoom.focused)
                CameraControls.pushCamera(cambridgeStart);

            if (bridgeStartAcrossZoom.focused)
                CameraControls.pushCamera(camTowerMainBottom);

            if (bridgeRotatorPuzzleZoom.focused)
                CameraControls.pushCamera(camBridgeRotatorPuzzle);

            if (upstairs1Zoom.focused)
                CameraControls.pushCamera(camUpstairs2, new[] {camUpstairs1, camUpstairs1Via1, camUpstairs1Via2});

            if (tower1OutsideZoom.focused)
                CameraControls.pushCamera(cam1Tower1);

            if (upstairs2Zoom.focused)
                CameraControls.pushCamera(camUpstairs4, new[] {camUpstairs3, camUpstairs3Via1, camUpstairs3Via2});

            if (tower2OutsideZoom.focused)
                CameraControls.pushCamera(cam1Tower2);

            if (upstairs3Zoom.focused)
                CameraControls.pushCamera(cam1Tower3, new[] {camUpstairs5, camUpstairs5Via1, camUpstairs5Via2});

            if (tower1GoToZoom.focused)
                CameraControls.pushCamera(cam2Tower1);

            if (tower1InsideKeyZoom.focused)
                CameraControls.pushCamera(cam4Tower1);

            if (tower1InsidePuzzleZoom.focused)
                CameraControls.pushCamera(cam3Tower1);

            if (tower1InsideHintZoom.focused)
                CameraControls.pushCamera(cam5Tower1);

            if (tower2GoToZoom.focused)
                CameraControls.pushCamera(cam2Tower2);

            if (tower2CrossbowZoom.focused)
                CameraControls.pushCamera(camCrossbow, cam5Tower2);

            if (tower2PuzzleZoom.focused)
                CameraControls.pushCamera(cam3Tower2);

            if (tower2HintZoom.focused)
                CameraControls.pushCamera(cam4Tower2);

            if (tower3GoToZoom.focused)
                CameraControls.pushCamera(cam2Tower3);

            if (tower3GoToZoom.focused)
                CameraControls.pushCamera(cam2Tower3);

            if (tower3ColumnZoom.focused)
                CameraControls.pushCamera(camRotatingTower3);

            if (overCrossbowWalkZoom.focused)
                CameraControls.pushCamera(camCrossbowEnd, new[] {camCrossbowMiddle, camCrossbowMiddle2});

            // When the look camera is current, it is replaced rather than pushed, so switching
            // between the down and look views does not keep stacking cameras.
            if (crossbowDownZoom.focused) {
                if (CameraControls.getCurrentCamera() == camCrossbowLook) {
                    CameraControls.replaceCamera(camCrossbowDown, null, 1f);
                } else {
                    CameraControls.pushCamera(camCrossbowDown);
                }
            }

            if (mainCrossbowZoom.focused) {
                if (CameraControls.getCurrentCamera() == camCrossbowDown) {
                    CameraControls.replaceCamera(camCrossbowLook, null, 1f);
                } else {
                    CameraControls.pushCamera(camCrossbowLook);
                }
            }

            // Either side of the portal finishes the level. Both become visible only after the
            // portal key is placed.
            if (prednji.focused || zadnji.focused) {
                CameraControls.finishLevel (camPortalFinish);
            }
            
            // The portal key can be taken only after portalKeyOpener has been stamped by the
            // completed portal puzzle.
            if (item_portalKey.focused && wasStamped (portalKeyOpener)) {
                CameraControls.takeItem (Items.PortalKey, true, true);
                solveQuest("GetPortalKey");
            }

            // Placing the portal key reveals it, enables the gate and both portal sides, and
            // consumes the held item.
            if (usingItem((int)Items.PortalKey) && PortalKeyHitZoom.hit) {
                item_portalKeyPlaced.visible = true;
                Gate.usable = true;
                prednji.visible = true;
                zadnji.visible = true;
                solveQuest("UsePortalKey");
                CameraControls.removeUsedItem();
            }

            // Picking up key piece i solves quest GetKey(i+1), so i = 2 gives "GetKey3". Every
            // piece goes into the inventory as the same BlockKey item.
            for (int i = 0; i < item_keyPieceList.Length; ++i) {
                if (item_keyPieceList[i].focused) {
                    CameraControls.takeItem(item_keyPieceList[i], (int)Items.BlockKey, true, true);
                    solveQuest("GetKey" + (i + 1));
                    // Taking piece index 2 frees the pre-filled slot 6 on the second portal side.
                    if (i == 2)
                    {
                        blockSlotsUp2[6] = -1;
                    }
                }
            }

            // While a block key is held, clicking an empty slot places it. Otherwise, clicking a
            // placed block takes it back and empties its slot.
            if (usingItem((int) Items.BlockKey)) {
                PutItemInSlot(bridgeSpinnerList,     item_rotatorPlacedList, blockSlotsDown);
                PutItemInSlot(portalPuzzleList,      item_s1PlacedKeyList,   blockSlotsUp1);
                PutItemInSlot(portalPuzzleThirdSideList,     item_s2PlacedKeyList,   blockSlotsUp2);
                PutItemInSlot(portalPuzzleSecondSideList,     item_s3PlacedKeyList,   blockSlotsUp3);
            } else {
                TakeItemFromSlot(item_rotatorPlacedList, blockSlotsDown);
                TakeItemFromSlot(item_s1PlacedKeyList,   blockSlotsUp1);
                TakeItemFromSlot(item_s2PlacedKeyList,   blockSlotsUp2);
                TakeItemFromSlot(item_s3PlacedKeyList,   blockSlotsUp3);
            }
        }

        if (type == InteractionEventType.Update) {
            // Portal puzzle completed
            if ( blockSlotsUp1[0] != -1 && blockSlotsUp2[2] != -1 && blockSlotsUp2[4] !=-1 && blockSlotsUp2[5] != -1 && blockSlotsUp3[1] != -1 &&blockSlotsUp3[3]!= -1||
                  blockSlotsUp1[0] != -1 && blockSlotsUp2[1] != -1 && blockSlotsUp2[3] !=-1 && blockSlotsUp3[2] != -1 && blockSlotsUp3[4] !=-1 && blockSlotsUp3[5] != -1 ||
                  blockSlotsUp1[2] != -1 && blockSlotsUp1[4] != -1 && blockSlotsUp1[5] !=-1 && blockSlotsUp2[1] != -1 && blockSlotsUp2[3] !=-1 && blockSlotsUp3[0] != -1 ||
                  blockSlotsUp1[2] != -1 && blockSlotsUp1[4] != -1 && blockSlotsUp1[5] !=-1 && blockSlotsUp2[0] != -1 && blockSlotsUp3[1] !=-1 && blockSlotsUp3[3] != -1 ||
                  blockSlotsUp1[1] != -1 && blockSlotsUp1[3] != -1 && blockSlotsUp2[0] !=-1 && blockSlotsUp3[2] != -1 && blockSlotsUp3[4] !=-1 && blockSlotsUp3[5] != -1 ||
                  blockSlotsUp1[1] != -1 && blockSlotsUp1[3] != -1 && blockSlotsUp2[2] != -1 && blockSlotsUp2[4] != -1 && blockSlotsUp2[5] !=-1 && blockSlotsUp3[0] != -1) {
                // Reached when any of six slot layouts is filled; extra filled slots do not
                // prevent it. The first layout uses the same slots as the tower arrays: Up1 slot
                // 0, Up2 slots 2, 4 and 5, and Up3 slots 1 and 3. Each Update that sees a match
                // locks indices 0 to 2 of every placed-block list and every side's slot elements.
                for (int i = 0; i < 3; i++) {
                    item_s1PlacedKeyList[i].usable = false;
                    item_s2PlacedKeyList[i].usable = false;
                    item_s3PlacedKeyList[i].usable = false;
                    portalPuzzleList[i].usable = false;
                    portalPuzzleSecondSideList[i].usable = false;
                    portalPuzzleThirdSideList[i].usable = false;
                }
                
                // The action camera runs only on an Update where stampNow returns true, not on
                // every frame the layout stays complete.
                if (stampNow(portalKeyOpener, 1f, 0.5f)) {
                    CameraControls.showActionCamera(camRotatingTower3, 1.5f, 0f, 0.5f);
                }
            }
            // A ray 15 units long along the arrow's local up axis. The hit must be the Target
            // object itself; hitting a different collider object does not count. DrawRay is only a
            // debug visual.
            Vector3 forward = crossbowArrow.gameObject.transform.TransformDirection(Vector3.up * 15f);
            Debug.DrawRay(crossbowArrow.gameObject.transform.position, forward, Color.blue);
            RaycastHit hit;
            if (Physics.Raycast(crossbowArrow.gameObject.transform.position, forward, out hit, 15f) &&
                hit.collider.gameObject == Target.gameObject) {
                // A Target hit solves the crossbow quest, stamps doorPortal and opens the walkway.
                if (stampNow(Target, 1f)) {
                    solveQuest("Crossbow");
                    stampNow(doorPortal, 1f);
                    overCrossbowWalkZoom.usable = true;
                }
            }

            // Passing 0.9 counts as a shot: fire is latched and the charger snaps to 1.
            if (crossbowArrowCharger.current >= 0.9f && !fire) {
                fire = true;
                stateSet(crossbowArrowCharger, 1f, false);
            }

            // While the charger is held, the arrow and its pieces follow it scaled by 0.18, so a
            // full charge of 1 gives 0.18, and the bows follow it directly.
            if (crossbowArrowCharger.focused) {
                stateSet(crossbowArrow, crossbowArrowCharger.current * 0.18f);
                stateSet(bow, crossbowArrowCharger.current);
                stateSet(bow2, crossbowArrowCharger.current);
                for (int i = 0; i < arrowpieceList.Length; i++) {
                    stateSet(arrowpieceList[i], crossbowArrowCharger.current * 0.18f);
                }
            } else if (fire) {
                if (crossbowArrowCharger.usable) {
                    AudioPlayer.play2D(new Sound(AudioLib.crossbowFire, false, 50f, 70f, 1f));
                    crossbowArrowCharger.usable = false;
                }

                stateTowards(crossbowArrow, 0.5f, 1.4f);
                stateTowards(bow, 0f, 8f);
                stateTowards(bow2, 0f, 8f);
                for (int i = 0; i < arrowpieceList.Length; i++) {
                    stateTowards(arrowpieceList[i], 0.5f, 1.4f);
                }

                camCrossbowLook.cameraType = CameraType.Fixed;
            }

            // Pulling the puller past 0.9 before the door opens reloads the crossbow: the arrow,
            // bows and pieces reset to 0, the charger becomes usable again, fire is cleared and
            // the crane camera is restored. An unfocused puller eases back to 0.
            if (crossbowPuller.focused && (crossbowPuller.current >= 0.9f && !wasStamped(doorPortal))) {
                stateSet(crossbowArrow, 0f, false);
                stateSet(bow, 0f, false);
                stateSet(bow2, 0f, false);
                crossbowArrowCharger.usable = true;

                for (int i = 0; i < arrowpieceList.Length; i++) {
                    stateSet(arrowpieceList[i], 0f, false);
                }
                fire = false;

                camCrossbowLook.cameraType = CameraType.LookCraneFree2;
                camCrossbowLook.cameraCrane = empCrossbowRotator;
            } else if (!crossbowPuller.focused) {
                stateTowards(crossbowPuller, 0f, 1f);
            }
            // Without a shot, the arrow and bows relax to 0, matching the charger easing back
            // below, so a partial charge is undone.
            if (!fire) {
                stateTowards(crossbowArrow, 0f, 1.44f);
                stateTowards(bow, 0f, 8f);
                stateTowards(bow2, 0f, 8f);
            }

            if (!crossbowArrowCharger.focused && (!wasStamped(doorPortal))) {
                stateTowards(crossbowArrowCharger, 0f, 2f);
            }

            // Once the door is open, both wheels are disabled and wound back each Update, and the
            // walkway stays enabled.
            if (wasStamped(doorPortal)) {
                crossbowArrowCharger.usable = false;
                stateTowards(crossbowArrowCharger, 0f, 2f);
                crossbowPuller.usable = false;
                stateTowards(crossbowPuller, 0f, 1f);
                overCrossbowWalkZoom.usable = true;
                crossbowArrowCharger.usable = false;
            }

            // First
            
            int length1 = puzzleStartMovableList.Length / 2;
            // Released handle pairs are eased onto the six-position grid that checkHandlePuzzle
            // tests them against.
            for (int i = 0; i < length1; i++) {
                MoveHandlesTowardsHotspot(puzzleStartMovableList[i], puzzleStartMovableList[i + length1], hotspot6);
            }

            // The check is skipped once leftTempleKeyRisingElement is stamped. The quest is solved
            // only when stampNow returns true, while key piece 2, the zoom and the action camera
            // are enabled whenever this block runs.
            if (!wasStamped(leftTempleKeyRisingElement) && checkHandlePuzzle(puzzleStartMovableList, startPuzzleCorrect, hotspot6)) {
                if (stampNow(leftTempleKeyRisingElement, 0.75f)) {
                    solveQuest ("Tower1Puzzle");
                }
                item_keyPiece2.usable = true;
                tower1InsideKeyZoom.usable = true;
                CameraControls.showActionCamera(camTower1Action, 1.5f, 0f, 0.5f);
            }

            // Second
            int length2 = puzzleLeftMovableAList.Length / 2;
            // The A list snaps to hotspot6 and the B list to hotspot4, the same grids used by the
            // bridge and secret checks.
            for (int i = 0; i < length2; i++) {
                MoveHandlesTowardsHotspot(puzzleLeftMovableAList[i], puzzleLeftMovableAList[i + length2], hotspot6);
            }
            int length3 = puzzleLeftMovableBList.Length / 2;
            for (int i = 0; i < length3; i++) {
                MoveHandlesTowardsHotspot(puzzleLeftMovableBList[i], puzzleLeftMovableBList[i + length3], hotspot4);
            }

            // Both left lists must match at once. Stamping bridgeStart stops this block from
            // running again once wasStamped reports it.
            if (!wasStamped(bridgeStart) && checkHandlePuzzle(puzzleLeftMovableAList, secondPuzzleCorrectA, hotspot6) && checkHandlePuzzle(puzzleLeftMovableBList, secondPuzzleCorrectB, hotspot4)) {
                stampNow(bridgeStart, 0.5f);
                bridgeStartAcrossZoom.usable = true;
                CameraControls.showActionCamera(camPuzzle1Action, 1.5f, 0f, 0.5f);
                solveQuest("SolveLeftPuzzle");
            }

            // Third
            MoveRotatingHandlesTowardsHotspot(puzzleRightMovableAList, hotspot12);
            // The B ring snaps to hotspot6, while A above uses hotspot12, matching the grids in
            // the third puzzle check.
            MoveRotatingHandlesTowardsHotspot(puzzleRightMovableBList, hotspot6);

            // B is checked first. Both must match before the right temple key rises and key piece
            // 4 becomes usable.
            if (!wasStamped(rightTempleKeyRisingElement) &&
                checkHandlePuzzle(puzzleRightMovableBList, thirdPuzzleCorrectB, hotspot6) &&
                checkHandlePuzzle(puzzleRightMovableAList, thirdPuzzleCorrectA, hotspot12)) {
                if (stampNow(rightTempleKeyRisingElement, 0.5f, 0.8f)) {
                    solveQuest("Tower2Puzzle");
                }
                CameraControls.showActionCamera(camTower2Action, 1.5f, 0.2f, 0.5f);
                item_keyPiece4.usable = true;
            }
            
            // Opens only on the exact layout. For tower 2, slots 2, 4 and 5 must be filled and 0,
            // 1, 3 and 6 empty. The placed blocks are then queued to return to the inventory.
            if (SlotsFilled(blockSlotsDown, tower1BlockSlots) && !wasStamped (bridge1)) {
                bridgeCamera(1, 1.2f);
                if (stampNow(bridge1, 0.8f)) {
                    solveQuest("OpenBridge1");
                }
                tower1GoToZoom.visible = true;
                TakeAllItemsInSlotList(item_rotatorPlacedList, blockSlotsDown);
            }

            if (SlotsFilled(blockSlotsDown, tower2BlockSlots) && !wasStamped (bridge2)) {
                bridgeCamera (2, 1.2f);
                tower2GoToZoom.visible = true;
                if (stampNow(bridge2, 0.8f)) {
                    solveQuest("OpenBridge2");
                }
                TakeAllItemsInSlotList(item_rotatorPlacedList, blockSlotsDown);
            }

            if (SlotsFilled(blockSlotsDown, tower3BlockSlots) && !wasStamped (bridge3)) {
                bridgeCamera (3, 1.2f);
                tower3GoToZoom.visible = true;
                if (stampNow(bridge3, 0.8f)) {
                    solveQuest("OpenBridge3");
                }
                TakeAllItemsInSlotList(item_rotatorPlacedList, blockSlotsDown);
            }

            // 2.5 after a bridge opens, every queued block goes back to the inventory and the
            // timer returns to idle.
            if (waitForTimer(ref dTakeItems, 2.5f)) {
                dTakeItems = -1f;
                for (int i = 0; i < itemsToTake.Length; ++i) {
                    CameraControls.takeItem(itemsToTake[i], (int)Items.BlockKey, true, true);
                }
            }
            
            // Secret layout on the left handles: it reveals note3 by stamping note3Lid, and runs
            // only until wasStamped reports the lid.
            if (!wasStamped(note3Lid) && checkHandlePuzzle(puzzleLeftMovableAList, secretPuzzleCorrectA, hotspot6) && checkHandlePuzzle(puzzleLeftMovableBList, secretPuzzleCorrectB, hotspot4)) {
                CameraControls.showActionCamera(camPuzzle1, 0.5f, 0f, 0.5f);
                stampNow(note3Lid, 1f);
                note3.usable = true;
            }
        }
    }

    /// <summary>
    /// True if at least one row matches every element. Element k is compared with row[k] through
    /// pickHotspotIndex, so rows index into elements by position. For example, B handles at
    /// hotspots 5 and 3 match the row {5,3}. An empty solution list gives false.
    /// </summary>
    private static bool checkHandlePuzzle(Element[] elements, int[][] correctHotspots, Hotspot[] hotspots) {
        return correctHotspots
            .Select(arrangement => 
                arrangement.Select((value, index) =>
                        value == pickHotspotIndex(elements[index], hotspots)
                    )
                    .All(x => x)
            )
            .Any(x => x);
    }

    /// <summary>
    /// Two handles share one track measured from opposite ends: the first moves by -moveDelta and
    /// the second by +moveDelta. Their committed positions plus spacing may not exceed 1, and a
    /// move past that is clamped to the remaining gap. Example: first 0.3, second 0.4, spacing 0.15
    /// and moveDelta -0.3 give 0.6 &gt; 0.45, so the offset is 0.45 - 0.3 = 0.15. Only the upper
    /// bound is enforced here.
    /// </summary>
    private static void DragHandle(Element first, Element second, float moveDelta, float spacing, bool commit) {
        if (first.focused) {
            if (first.commited - moveDelta <= 1f - spacing - second.commited) {
                stateOffset(first, -moveDelta, commit);
            } else {
                stateOffset(first, 1f - spacing - second.commited - first.commited, commit);
            }
        }
        
        if (second.focused) {
            if (second.commited + moveDelta <= 1f - spacing - first.commited) {
                stateOffset(second, moveDelta, commit);
            } else {
                stateOffset(second, 1f - spacing - first.commited - second.commited, commit);
            }
        }
    }
    
    /// <summary>
    /// Eases each unfocused handle of a pair towards its picked hotspot at 0.6 per second of level
    /// time. If the two indices would meet, because the second counts from the far end, the moving
    /// handle steps back one slot. With 6 hotspots, first at 3 and second at 2: 3 ≥ 6 - 2 - 1, so
    /// the first targets 2.
    /// </summary>
    private static void MoveHandlesTowardsHotspot(Element first, Element second, Hotspot[] hotspots) {
        var indexFirst = pickHotspotIndex(first, hotspots);
        var indexSecond = pickHotspotIndex(second, hotspots);
        if (!first.focused) {
            if (indexFirst >= hotspots.Length - indexSecond - 1) {
                indexFirst--;
            }

            moveTowardsHotspot(first, hotspots[indexFirst], LevelTime.deltaTime * 0.6f);
        }

        if (!second.focused) {
            if (indexSecond >= hotspots.Length - indexFirst - 1) {
                indexSecond--;
            }

            moveTowardsHotspot(second, hotspots[indexSecond], LevelTime.deltaTime * 0.6f);
        }
    }

    /// <summary>
    /// Handles sit on a repeating ring, so neighbours wrap: with 4 handles, handle 0's prev is 3.
    /// Moves larger than 0.1 in one step are treated as wrap jumps, and break stops the loop. The
    /// three branches cover prev wrapping past i, the ordinary case, and i wrapping past next.
    /// Offsets are committed in every branch; commit only chooses the event type passed to
    /// dragRotate.
    /// </summary>
    private static void dragRotatingHandle(Element[] neighbourElements, float spacing, bool commit) {
        for (int i = 0; i < neighbourElements.Length; i++) {
            if (neighbourElements[i].focused) {
                // Neighbouring indexes
                int next = (i + 1) % neighbourElements.Length;
                int prev = (i + neighbourElements.Length - 1) % neighbourElements.Length;

                // Difference in position
                float difference = dragRotate(commit ? InteractionEventType.DragEnd : InteractionEventType.Drag, neighbourElements[i]);
                if (Mathf.Abs(difference) > 0.1f) {
                    break;
                }

                float position = neighbourElements[i].current + difference;

                if (neighbourElements[prev].current > neighbourElements[i].current) {
                    float prevEnd = neighbourElements[prev].current;
                    // Example: prev at 0.95 with spacing 0.1 overflows past 1, so prevEnd becomes
                    // 0.05 and position must stay above it.
                    if (prevEnd + spacing > 1f) {
                        prevEnd -= (1f - spacing);
                    }

                    if (position < neighbourElements[next].current - spacing &&
                        (prevEnd == neighbourElements[prev].current || position > prevEnd)) {
                        stateOffset(neighbourElements[i], difference, true);
                    }
                } else if (neighbourElements[i].current < neighbourElements[next].current) {
                    if (position < neighbourElements[next].current - spacing &&
                        position > neighbourElements[prev].current + spacing) {
                        stateOffset(neighbourElements[i], difference, true);
                    }
                } else {
                    float nextStart = neighbourElements[next].current;
                    // A next handle near 0 whose gap reaches below 0 is shifted up by 1 - spacing,
                    // so the comparison works across the wrap.
                    if (nextStart - spacing < 0f) {
                        nextStart += (1f - spacing);
                    }

                    if (position > neighbourElements[prev].current + spacing) {
                        if (nextStart == neighbourElements[next].current || position < nextStart) {
                            stateOffset(neighbourElements[i], difference, true);
                        }
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Snaps each released ring handle to a grid slot without landing on or past its neighbours'
    /// slots, using the same three wrap cases as dragRotatingHandle and modulo arithmetic on
    /// indices. The position comparison is exact, so handles already on their hotspot are left
    /// alone.
    /// </summary>
    private static void MoveRotatingHandlesTowardsHotspot(Element[] handles, Hotspot[] hotspots) {
        for (int i = 0; i < handles.Length; i++) {
            if (!handles[i].focused) {
                int hotspotIndex = pickHotspotIndex(handles[i], hotspots);

                if (hotspots[hotspotIndex].position != handles[i].current) {
                    // Neighbouring indexes
                    int next = (i + 1) % handles.Length;
                    int prev = (i + handles.Length - 1) % handles.Length;

                    int nextHandleHotspotIndex = pickHotspotIndex(handles[next], hotspots);
                    int prevHandleHotspotIndex = pickHotspotIndex(handles[prev], hotspots);

                    if (handles[prev].current > handles[i].current) {
                        if (hotspotIndex >= nextHandleHotspotIndex) {
                            hotspotIndex = (nextHandleHotspotIndex + hotspots.Length - 1) % hotspots.Length;
                        }
                    } else if (handles[i].current < handles[@next].current) {
                        if (hotspotIndex <= prevHandleHotspotIndex) {
                            hotspotIndex = (prevHandleHotspotIndex + 1) % hotspots.Length;
                        }

                        if (hotspotIndex >= nextHandleHotspotIndex) {
                            hotspotIndex = (nextHandleHotspotIndex + hotspots.Length - 1) % hotspots.Length;
                        }
                    } else {
                        if (hotspotIndex <= prevHandleHotspotIndex) {
                            hotspotIndex = (prevHandleHotspotIndex + 1) % hotspots.Length;
                        }

                        // With the next handle on slot 0, the last slot would collide across the
                        // wrap. With 6 hotspots, a target of 5 becomes 4.
                        if (nextHandleHotspotIndex == 0 && hotspotIndex >= hotspots.Length - 1) {
                            hotspotIndex = hotspots.Length - 2;
                        }
                    }

                    moveTowardsHotspot(handles[i], hotspots[hotspotIndex], LevelTime.deltaTime * 0.6f);
                }
            }
        }
    }

    /// <summary>
    /// Every slot must agree with correctBlocks: listed indices filled and the rest empty. With an
    /// empty correctBlocks, it is true only when every slot is empty.
    /// </summary>
    private static bool SlotsFilled(int[] blockSlots, int[] correctBlocks) {
        for (int i = 0; i < blockSlots.Length; i++) {
            if (correctBlocks.Contains(i) && (blockSlots[i] == -1) ||
                !correctBlocks.Contains(i) && blockSlots[i] != -1) {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Each focused empty slot is marked 1, its block is shown, and the held item is consumed. Slot
    /// lists, block lists and state arrays are matched by index.
    /// </summary>
    private static void PutItemInSlot(Element[] puzzleSlots, Element[] blocksInSlot, int[] blockSlot) {
        for (int i = 0; i < puzzleSlots.Length; i++) {
            if (puzzleSlots[i].focused && blockSlot[i] == -1) {
                blockSlot[i] = 1;
                blocksInSlot[i].visible = true;
                CameraControls.removeUsedItem();
            }
        }
    }

    /// <summary>
    /// The slot is cleared only if takeItem reports success, so a refused pickup leaves the slot
    /// filled.
    /// </summary>
    private static void TakeItemFromSlot(Element[] blocksInSlot, int[] blockSlot) {
        for (int i = 0; i < blocksInSlot.Length; i++) {
            if (blocksInSlot[i].focused && CameraControls.takeItem(blocksInSlot[i], (int)Items.BlockKey, true, true)) {
                blockSlot[i] = -1;
            }
        }
    }

    /// <summary>
    /// Arms the delayed-pickup timer, empties every filled slot at once so SlotsFilled no longer
    /// matches, and replaces itemsToTake with those blocks for the Update timer to hand back.
    /// </summary>
    private static void TakeAllItemsInSlotList(Element[] blocksInSlot, int[] blockSlot) {
        stampTimer(ref dTakeItems);
        var newItems = new System.Collections.Generic.List<Element>();
        for (int i = 0; i < blockSlot.Length; i++) {
            if (blockSlot[i] != -1) {
                blockSlot[i] = -1;
                
                newItems.Add(blocksInSlot[i]);
            }
        }

        itemsToTake = newItems.ToArray();
    }

    /// <summary>
    /// Adds 0.2 to the shown duration, so 1.2 becomes 1.4. Any n other than 1, 2 or 3 shows
    /// nothing.
    /// </summary>
    private static void bridgeCamera(int n, float showDuration) {
        showDuration += 0.2f;

        switch (n) {
            case 1:
                CameraControls.showActionCamera(camAction1, showDuration, 0f, 0.5f);
                break;
            case 2:
                CameraControls.showActionCamera(camAction2, showDuration, 0f, 0.5f);
                break;
            case 3:
                CameraControls.showActionCamera(camAction3, showDuration, 0f, 0.5f);
                break;
        }
    }

    /// <summary>
    /// Only positive rotation is applied, so the wheel winds one way and the Update easing winds it
    /// back. The new state is committed on DragEnd.
    /// </summary>
    private static void RotateCrossbowWheel(InteractionEventType type, Element Wheel) {
        float rotation = dragRotate(type, Wheel);
        if (rotation > 0f) {
            stateSet(Wheel, Wheel.current + rotation, type == InteractionEventType.DragEnd);
        }
    }
}
