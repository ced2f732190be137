/// <summary>
/// Drives one level built on LevelBase46. init sets up cameras, items, three mine puzzles, four aim
/// puzzles, sounds and locked navigation. processEvent then passes every interaction event through
/// the puzzles and through the level's own drag, tap and per-frame logic. Progress is chained: a
/// solved puzzle or a finished drag stamps a door element, the stamp reveals a pickup or unlocks a
/// zoom, and placing a picked-up item stamps the next door, ending at the portal gate that calls
/// finishLevel. The puzzle fields are static and assigned only in init, so init must run before
/// load, save or processEvent.
/// </summary>
public class Level46 : LevelBase46 {
    /// <summary>
    /// Scene object looked up by name in init and kept inactive until the portal key is placed.
    /// </summary>
    private static UnityEngine.GameObject portalEffect;
    /// <summary>
    /// Built by regularHotspots(2); the elevator lever is pulled back to its entry at index 1
    /// whenever it is not held.
    /// </summary>
    private static Hotspot[] hotspots3;
    /// <summary>
    /// Built by regularHotspots(6); doorMech starts at index 2, and its side doors can only be
    /// dragged while the mechanism's selected hotspot is index 0.
    /// </summary>
    private static Hotspot[] hotspots7;
    private static MinePuzzle minePuzzle1;
    private static MinePuzzle minePuzzle2;
    private static MinePuzzle minePuzzle3;
    private static AimPuzzle aimPuzzle1;
    private static AimPuzzle aimPuzzle2;
    private static AimPuzzle aimPuzzle3;
    private static AimPuzzle aimPuzzle4;
    /// <summary>
    /// Quest names registered through initQuests. Each one is passed as a literal string to
    /// solveQuest somewhere in processEvent, so renaming an entry here means renaming it at that
    /// call too.
    /// </summary>
    private static string[] quests = new string[]{"OpenDoor", "SolveMine1", "PlaceDoorKey", "GetBowtie", "GetHex", "SolveAim3", "SolveAim4GetKey", "OpenDoorMechanism", "SolveMine2", "SolveMine3GetTriangle", "PlaceTriangleUseKey"};
    /// <summary>
    /// Item ids. Each value is a position in the offset array and the element array given to
    /// initItems in init, and is cast to int for usingItem, so this order, those two arrays and the
    /// casts must stay aligned.
    /// </summary>
    private enum Items : int {
        Key = 0,
        Hex = 1,
        Triangle = 2,
        FrontKey = 3,
        PortalKey = 4
    }
    /// <summary>
    /// Reads the puzzles' saved state in the same order that save writes it. The reader is
    /// sequential, so reordering one method without the other hands each puzzle another puzzle's
    /// bytes. The fields are assigned in init, so calling this before init dereferences null.
    /// </summary>
    public static void load(System.IO.BinaryReader reader) {
        minePuzzle1.load(reader);
        minePuzzle2.load(reader);
        minePuzzle3.load(reader);
        aimPuzzle1.load(reader);
        aimPuzzle2.load(reader);
        aimPuzzle3.load(reader);
        aimPuzzle4.load(reader);
    }
    /// <summary>
    /// Writes the seven puzzles' state in the fixed order that load expects.
    /// </summary>
    public static void save(System.IO.BinaryWriter writer) {
        minePuzzle1.save(writer);
        minePuzzle2.save(writer);
        minePuzzle3.save(writer);
        aimPuzzle1.save(writer);
        aimPuzzle2.save(writer);
        aimPuzzle3.save(writer);
        aimPuzzle4.save(writer);
    }
    /// <summary>
    /// Builds all level state, including the puzzle objects that load, save and processEvent use,
    /// so it has to run before any of them.
    /// </summary>
    public static void init() {
        // Base setup comes first; the lines after it adjust the base's elements.
        LevelBase46.initLevel();
        LevelBase.initQuests(quests, quests);
        // The mid views use LookX100 and the fork and house views use LookX50.
        LevelBase46.camMid.cameraType = CameraType.LookX100;
        LevelBase46.camMiddle2.cameraType = CameraType.LookX100;
        LevelBase46.camFork0.cameraType = CameraType.LookX50;
        LevelBase46.camFork2.cameraType = CameraType.LookX50;
        LevelBase46.camHouseL.cameraType = CameraType.LookX50;
        LevelBase46.camHouseR.cameraType = CameraType.LookX50;
        // Each of the four P*b puzzle cameras looks crane-horizontal and is tied to the emp
        // element with the same number.
        LevelBase46.camP1b.cameraType = CameraType.LookCraneHorizontal;
        LevelBase46.camP1b.cameraCrane = LevelBase46.empP1b;
        LevelBase46.camP2b.cameraType = CameraType.LookCraneHorizontal;
        LevelBase46.camP2b.cameraCrane = LevelBase46.empP2b;
        LevelBase46.camP3b.cameraType = CameraType.LookCraneHorizontal;
        LevelBase46.camP3b.cameraCrane = LevelBase46.empP3b;
        LevelBase46.camP4b.cameraType = CameraType.LookCraneHorizontal;
        LevelBase46.camP4b.cameraCrane = LevelBase46.empP4b;
        // Five offsets and five elements, one per Items value in enum order. For example, entry 0
        // goes with Key and item_key, and entry 3 goes with FrontKey and item_keyPlacedStart.
        LevelBase.initItems(typeof(Level46.Items), new ItemTransformOffset[]{new ItemTransformOffset(0f, 0f, 0f, -32.9f, 33f, 22.8f, 17f), new ItemTransformOffset(0f, 0f, 0f, 36.13f, -122.2f, -0.7f, 20f), new ItemTransformOffset(0f, 0f, 0f, -38.6f, 24.6f, -150.1f, 16.5f), new ItemTransformOffset(0f, 0f, 0f, -57f, -107.5f, 100f, 22f), new ItemTransformOffset(0f, 0f, 0f, -13f, -10.5f, -45.3f, 15f)}, new Element[]{LevelBase46.item_key, LevelBase46.item_hex, LevelBase46.item_triangle, LevelBase46.item_keyPlacedStart, LevelBase46.item_portalKey});
        // The placed model of each item starts hidden. The matching item-use branch in
        // processEvent shows it when the item is placed.
        LevelBase46.keyPlaced.visible = false;
        LevelBase46.hexPlaced.visible = false;
        LevelBase46.trianglePlaced.visible = false;
        LevelBase46.keyPlacedStart2.visible = false;
        LevelBase46.portalKeyPlaced.visible = false;
        Element[] questions1 = new Element[]{LevelBase46.mine1b1, LevelBase46.mine1b2, LevelBase46.mine1b3, LevelBase46.mine1b4, LevelBase46.mine1b5, LevelBase46.mine1b6, LevelBase46.mine1b7, LevelBase46.mine1b8, LevelBase46.mine1b9, LevelBase46.mine1b10, LevelBase46.mine1b11, LevelBase46.mine1b12, LevelBase46.mine1b13, LevelBase46.mine1b14};
        Element[][] answers1 = new Element[][]{new Element[]{LevelBase46.mine1Light1}, new Element[]{LevelBase46.mine1Light2_1, LevelBase46.mine1Light2_2}};
        // The spacing passed to MinePuzzle is measured as the world distance from the first
        // question element to the first answer element, so moving either object in the scene
        // changes it.
        float distance1 = (LevelBase46.mine1b1.gameObject.transform.position - LevelBase46.mine1Light1.gameObject.transform.position).magnitude;
        minePuzzle1 = new MinePuzzle(questions1, answers1, distance1);
        // Each solution entry equals the element count of the answer group at the same index.
        // answers1 has groups of 1 and 2, giving {1, 2}. Puzzle 2 gives {1, 2, 2} and puzzle 3
        // gives {1, 3, 2, 1}, so all three puzzles keep the two arrays in step this way.
        int[] solution1 = new int[]{1, 2};
        minePuzzle1.registerSolution(solution1);
        Element[] questions2 = new Element[]{LevelBase46.mine2b1, LevelBase46.mine2b2, LevelBase46.mine2b3, LevelBase46.mine2b4, LevelBase46.mine2b5, LevelBase46.mine2b6, LevelBase46.mine2b7, LevelBase46.mine2b8, LevelBase46.mine2b9, LevelBase46.mine2b10, LevelBase46.mine2b11, LevelBase46.mine2b12, LevelBase46.mine2b13};
        Element[][] answers2 = new Element[][]{new Element[]{LevelBase46.m2Solo1}, new Element[]{LevelBase46.m2double1_1, LevelBase46.m2double1_2}, new Element[]{LevelBase46.m2double2_1, LevelBase46.m2double2_2}};
        float distance2 = (LevelBase46.mine2b1.gameObject.transform.position - LevelBase46.m2Solo1.gameObject.transform.position).magnitude;
        minePuzzle2 = new MinePuzzle(questions2, answers2, distance2);
        int[] solution2 = new int[]{1, 2, 2};
        minePuzzle2.registerSolution(solution2);
        Element[] questions3 = new Element[]{LevelBase46.mine3b1, LevelBase46.mine3b2, LevelBase46.mine3b3, LevelBase46.mine3b4, LevelBase46.mine3b5, LevelBase46.mine3b6, LevelBase46.mine3b7, LevelBase46.mine3b8, LevelBase46.mine3b9, LevelBase46.mine3b10, LevelBase46.mine3b11, LevelBase46.mine3b12};
        Element[][] answers3 = new Element[][]{new Element[]{LevelBase46.m3Solo1_1}, new Element[]{LevelBase46.m3triple1_1, LevelBase46.m3triple1_2, LevelBase46.m3triple1_3}, new Element[]{LevelBase46.m3double1_1, LevelBase46.m3double1_2}, new Element[]{LevelBase46.m3Solo1_2}};
        float distance3 = (LevelBase46.mine3b1.gameObject.transform.position - LevelBase46.m3Solo1_1.gameObject.transform.position).magnitude;
        minePuzzle3 = new MinePuzzle(questions3, answers3, distance3);
        int[] solution3 = new int[]{1, 3, 2, 1};
        minePuzzle3.registerSolution(solution3);
        // The rotating parts get starting states before the AimPuzzle is built from them; every
        // start state used in this file is 0, 0.25, 0.5 or 0.75.
        LevelBase.stateSet(LevelBase46.p1bR1, 0.25f, true);
        LevelBase.stateSet(LevelBase46.p1bR2, 0.75f, true);
        Element[] r1 = new Element[]{LevelBase46.p1bR1, LevelBase46.p1bR2};
        Element[] c1 = new Element[]{LevelBase46.p1bC1, LevelBase46.p1bC2};
        // In every aim puzzle here the last array has one entry per element of the second array:
        // 2, 2, 3 and 6 entries.
        int[] n1 = new int[]{1, 1};
        aimPuzzle1 = new AimPuzzle(r1, c1, n1);
        LevelBase.stateSet(LevelBase46.p2bR1, 0, true);
        LevelBase.stateSet(LevelBase46.p2bR2, 0.25f, true);
        LevelBase.stateSet(LevelBase46.p2bR3, 0.5f, true);
        Element[] r2 = new Element[]{LevelBase46.p2bR1, LevelBase46.p2bR2, LevelBase46.p2bR3};
        Element[] c2 = new Element[]{LevelBase46.p2bC1, LevelBase46.p2bC2};
        int[] n2 = new int[]{1, 2};
        aimPuzzle2 = new AimPuzzle(r2, c2, n2);
        LevelBase.stateSet(LevelBase46.p3bR1, 0, true);
        LevelBase.stateSet(LevelBase46.p3bR2, 0.25f, true);
        Element[] r3 = new Element[]{LevelBase46.p3bR1, LevelBase46.p3bR2};
        Element[] c3 = new Element[]{LevelBase46.p3bC1, LevelBase46.p3bC2, LevelBase46.p3bC3};
        int[] n3 = new int[]{1, 1, 2};
        aimPuzzle3 = new AimPuzzle(r3, c3, n3);
        // Puzzle 4 has seven r elements and six c elements; its r parts start at 0.75, 0.75, 0.75,
        // 0, 0.5, 0 and 0.5.
        LevelBase.stateSet(LevelBase46.p4bR1, 0.75f, true);
        LevelBase.stateSet(LevelBase46.p4bR2, 0.75f, true);
        LevelBase.stateSet(LevelBase46.p4bR3, 0.75f, true);
        LevelBase.stateSet(LevelBase46.p4bR4, 0, true);
        LevelBase.stateSet(LevelBase46.p4bR5, 0.5f, true);
        LevelBase.stateSet(LevelBase46.p4bR6, 0, true);
        LevelBase.stateSet(LevelBase46.p4bR7, 0.5f, true);
        Element[] r4 = new Element[]{LevelBase46.p4bR1, LevelBase46.p4bR2, LevelBase46.p4bR3, LevelBase46.p4bR4, LevelBase46.p4bR5, LevelBase46.p4bR6, LevelBase46.p4bR7};
        Element[] c4 = new Element[]{LevelBase46.p4bC1, LevelBase46.p4bC2, LevelBase46.p4bC3, LevelBase46.p4bC4, LevelBase46.p4bC5, LevelBase46.p4bC6};
        int[] n4 = new int[]{1, 1, 2, 2, 1, 2};
        aimPuzzle4 = new AimPuzzle(r4, c4, n4);
        // Both hotspot sets are built here. Index 2 of hotspots7 then sets doorMech's start
        // position, and the Update branch snaps doorMech using pickHotspot over the same set.
        hotspots3 = LevelBase.regularHotspots(2);
        hotspots7 = LevelBase.regularHotspots(6);
        LevelBase46.doorMech.repeatMode = RepeatMode.Repeat;
        LevelBase.currentToHotspot(LevelBase46.doorMech, hotspots7[2]);
        // These zooms and the portal gate start unusable, and processEvent re-enables each one.
        // goInStartLeftZoom opens after the entrance door and topGoDownZoom after mine puzzle 1.
        // startRightOutZoom and sRZoom1 open on taking the front key, and goMiddleZoom after the
        // placed start key stops animating. goInHouseZoom opens after the handle, goInHouse2Zoom,
        // houseRZoom and elevInsideZoom on placing Key, Hex and Triangle, houseLZoom after the
        // door mechanism, and portalGate on placing the portal key.
        LevelBase46.goInStartLeftZoom.usable = false;
        LevelBase46.topGoDownZoom.usable = false;
        LevelBase46.startRightOutZoom.usable = false;
        LevelBase46.sRZoom1.usable = false;
        LevelBase46.goMiddleZoom.usable = false;
        LevelBase46.goInHouseZoom.usable = false;
        LevelBase46.goInHouse2Zoom.usable = false;
        LevelBase46.houseLZoom.usable = false;
        LevelBase46.houseRZoom.usable = false;
        LevelBase46.elevInsideZoom.usable = false;
        LevelBase46.portalGate.usable = false;
        // zadnji stays hidden until the portal-key branch shows it.
        LevelBase46.zadnji.visible = false;
        // GameObject.Find only returns active objects and gives null when none matches. The portal
        // effect therefore has to be active in the scene when init runs, or the SetActive call
        // below throws.
        portalEffect = UnityEngine.GameObject.Find("portalF3Effect");
        portalEffect.SetActive(false);
        // Opening camera of the level.
        CameraControls.pushCamera(LevelBase46.camStart, null, 1f, false, false, float.NaN);
        // Sound assignments only. Every Sound built in this file passes 50, 70 and 1 as its last
        // three arguments, and each element of the three mine button lists gets rockDragShort.
        LevelBase46.noteHider.soundSlide = new Sound(AudioLib.rockSlide_04_F3, false, 50f, 70f, 1f);
        LevelBase46.doorEntrance.soundSlide = new Sound(AudioLib.rockSlide_05_F3, false, 50f, 70f, 1f);
        LevelBase46.doorFrontMain.soundActivate = new Sound(AudioLib.doorLarge_01_F3, false, 50f, 70f, 1f);
        LevelBase46.doorFrontRight.soundActivate = new Sound(AudioLib.doorLarge_01_F3, false, 50f, 70f, 1f);
        LevelBase46.keyPlacedStart2.soundActivate = new Sound(AudioLib.useSmall_01_F3, false, 50f, 70f, 1f);
        LevelBase46.keyPlacedStart2.soundSlide = new Sound(AudioLib.rockSlide_03_F3, false, 50f, 70f, 1f);
        foreach (Element element in LevelBase46.mine1bList) {
            element.soundActivate = new Sound(AudioLib.rockDragShort, false, 50f, 70f, 1f);
        }
        LevelBase46.doorTopSmall.soundSlide = new Sound(AudioLib.rockSlide_05_F3, false, 50f, 70f, 1f);
        LevelBase46.item_keyPlacedStart.soundActivate = new Sound(AudioLib.useSmall_01_F3, false, 50f, 70f, 1f);
        LevelBase46.item_keyPlacedStart.soundSlide = new Sound(AudioLib.rockSlide_03_F3, false, 50f, 70f, 1f);
        LevelBase46.handle.soundSlide = new Sound(AudioLib.rockSlide_04_F3, false, 50f, 70f, 1f);
        LevelBase46.roomLDoor.soundSlide = new Sound(AudioLib.rockSlide_05_F3, false, 50f, 70f, 1f);
        LevelBase46.p1bR1.soundSlide = new Sound(AudioLib.rockSlide_07_F3, false, 50f, 70f, 1f);
        LevelBase46.p1bR2.soundSlide = new Sound(AudioLib.rockSlide_07_F3, false, 50f, 70f, 1f);
        LevelBase46.p1bC1.soundSlide = new Sound(AudioLib.rockSlide_03_F3, false, 50f, 70f, 1f);
        LevelBase46.p1bC2.soundSlide = new Sound(AudioLib.rockSlide_03_F3, false, 50f, 70f, 1f);
        LevelBase46.triangleItemDoor.soundSlide = new Sound(AudioLib.rockSlide_04_F3, false, 50f, 70f, 1f);
        LevelBase46.doorMech.soundSlide = new Sound(AudioLib.rockSlide_07_F3, false, 50f, 70f, 1f);
        LevelBase46.doorMechL.soundSlide = new Sound(AudioLib.rockSlide_03_F3, false, 50f, 70f, 1f);
        LevelBase46.doorMechR.soundSlide = new Sound(AudioLib.rockSlide_03_F3, false, 50f, 70f, 1f);
        LevelBase46.doorHouse1.soundActivate = new Sound(AudioLib.doorLarge_01_F3, false, 50f, 70f, 1f);
        foreach (Element element in LevelBase46.mine2bList) {
            element.soundActivate = new Sound(AudioLib.rockDragShort, false, 50f, 70f, 1f);
        }
        foreach (Element element in LevelBase46.mine3bList) {
            element.soundActivate = new Sound(AudioLib.rockDragShort, false, 50f, 70f, 1f);
        }
        LevelBase46.keyPlaced.soundActivate = new Sound(AudioLib.useSmall_01_F3, false, 50f, 70f, 1f);
        LevelBase46.roomRDoor.soundSlide = new Sound(AudioLib.rockSlide_05_F3, false, 50f, 70f, 1f);
        LevelBase46.p2bR1.soundSlide = new Sound(AudioLib.rockSlide_07_F3, false, 50f, 70f, 1f);
        LevelBase46.p2bR2.soundSlide = new Sound(AudioLib.rockSlide_07_F3, false, 50f, 70f, 1f);
        LevelBase46.p2bR3.soundSlide = new Sound(AudioLib.rockSlide_07_F3, false, 50f, 70f, 1f);
        LevelBase46.p2bC1.soundSlide = new Sound(AudioLib.rockSlide_03_F3, false, 50f, 70f, 1f);
        LevelBase46.p2bC2.soundSlide = new Sound(AudioLib.rockSlide_03_F3, false, 50f, 70f, 1f);
        LevelBase46.hexItemDoor.soundSlide = new Sound(AudioLib.rockSlide_04_F3, false, 50f, 70f, 1f);
        LevelBase46.hexPlaced.soundActivate = new Sound(AudioLib.useSmall_01_F3, false, 50f, 70f, 1f);
        LevelBase46.doorHouseR.soundSlide = new Sound(AudioLib.rockSlide_05_F3, false, 50f, 70f, 1f);
        LevelBase46.p3bR1.soundSlide = new Sound(AudioLib.rockSlide_07_F3, false, 50f, 70f, 1f);
        LevelBase46.p3bR2.soundSlide = new Sound(AudioLib.rockSlide_07_F3, false, 50f, 70f, 1f);
        LevelBase46.p3bC1.soundSlide = new Sound(AudioLib.rockSlide_03_F3, false, 50f, 70f, 1f);
        LevelBase46.p3bC2.soundSlide = new Sound(AudioLib.rockSlide_03_F3, false, 50f, 70f, 1f);
        LevelBase46.p3bC3.soundSlide = new Sound(AudioLib.rockSlide_03_F3, false, 50f, 70f, 1f);
        LevelBase46.p4bCover.soundSlide = new Sound(AudioLib.rockSlide_02_F3, false, 50f, 70f, 1f);
        LevelBase46.empP4bBase.soundSlide = new Sound(AudioLib.rockSlide_05_F3, false, 50f, 70f, 1f);
        LevelBase46.p4bR1.soundSlide = new Sound(AudioLib.rockSlide_07_F3, false, 50f, 70f, 1f);
        LevelBase46.p4bR2.soundSlide = new Sound(AudioLib.rockSlide_07_F3, false, 50f, 70f, 1f);
        LevelBase46.p4bR3.soundSlide = new Sound(AudioLib.rockSlide_07_F3, false, 50f, 70f, 1f);
        LevelBase46.p4bR4.soundSlide = new Sound(AudioLib.rockSlide_07_F3, false, 50f, 70f, 1f);
        LevelBase46.p4bR5.soundSlide = new Sound(AudioLib.rockSlide_07_F3, false, 50f, 70f, 1f);
        LevelBase46.p4bR6.soundSlide = new Sound(AudioLib.rockSlide_07_F3, false, 50f, 70f, 1f);
        LevelBase46.p4bR7.soundSlide = new Sound(AudioLib.rockSlide_07_F3, false, 50f, 70f, 1f);
        LevelBase46.p4bC1.soundSlide = new Sound(AudioLib.rockSlide_03_F3, false, 50f, 70f, 1f);
        LevelBase46.p4bC2.soundSlide = new Sound(AudioLib.rockSlide_03_F3, false, 50f, 70f, 1f);
        LevelBase46.p4bC3.soundSlide = new Sound(AudioLib.rockSlide_03_F3, false, 50f, 70f, 1f);
        LevelBase46.p4bC4.soundSlide = new Sound(AudioLib.rockSlide_03_F3, false, 50f, 70f, 1f);
        LevelBase46.p4bC5.soundSlide = new Sound(AudioLib.rockSlide_03_F3, false, 50f, 70f, 1f);
        LevelBase46.p4bC6.soundSlide = new Sound(AudioLib.rockSlide_03_F3, false, 50f, 70f, 1f);
        LevelBase46.portalKeyItemDoor.soundSlide = new Sound(AudioLib.rockSlide_04_F3, false, 50f, 70f, 1f);
        LevelBase46.p3aCover.soundSlide = new Sound(AudioLib.rockSlide_05_F3, false, 50f, 70f, 1f);
        LevelBase46.triangleDoor.soundSlide = new Sound(AudioLib.rockSlide_04_F3, false, 50f, 70f, 1f);
        LevelBase46.trianglePlaced.soundActivate = new Sound(AudioLib.useSmall_01_F3, false, 50f, 70f, 1f);
        LevelBase46.doorElevatorFront.soundActivate = new Sound(AudioLib.rockSlide_05_F3, false, 50f, 70f, 1f);
        LevelBase46.holderElevator.soundSlide = new Sound(AudioLib.weirdMotor, false, 50f, 70f, 1f);
        // Portal sounds are registered on the gate, the placed portal key and zadnji, the three
        // elements the portal-key branch switches on.
        LevelBase.registerPortalSounds(LevelBase46.portalGate, LevelBase46.portalKeyPlaced, LevelBase46.zadnji);
        // Each pair gives the sound for moving between two cameras. The first pair has null as its
        // first camera and camStart as its second, matching the camera pushed earlier in init.
        LevelBase.initMovementSounds(new CameraPairSound[]{new CameraPairSound(null, LevelBase46.camStart, new Sound(AudioLib.rockWalk, true, 50f, 70f, 1f)), new CameraPairSound(LevelBase46.camStart, LevelBase46.camMiddle2, new Sound(AudioLib.snowWalk, true, 50f, 70f, 1f)), new CameraPairSound(LevelBase46.camMiddle2, LevelBase46.camDoorLeft, new Sound(AudioLib.rockWalk, true, 50f, 70f, 1f)), new CameraPairSound(LevelBase46.camDoorLeft, LevelBase46.camTopBridge, new Sound(AudioLib.rockWalk, true, 50f, 70f, 1f)), new CameraPairSound(LevelBase46.camTopBridge, LevelBase46.camPuzzleOne, new Sound(AudioLib.rockWalk, true, 50f, 70f, 1f)), new CameraPairSound(LevelBase46.camTopBridge, LevelBase46.camBottom2Door, new Sound(AudioLib.rockRun, true, 50f, 70f, 1f)), new CameraPairSound(LevelBase46.camBottom2Door, LevelBase46.camMiddle2, new Sound(AudioLib.snowWalk, true, 50f, 70f, 1f)), new CameraPairSound(LevelBase46.camMiddle2, LevelBase46.camMiddleDoor, new Sound(AudioLib.snowWalk, true, 50f, 70f, 1f)), new CameraPairSound(LevelBase46.camMiddleDoor, LevelBase46.camMid, new Sound(AudioLib.snowRockWalk, true, 50f, 70f, 1f)), new CameraPairSound(LevelBase46.camMid, LevelBase46.camFork2, new Sound(AudioLib.snowWalk, true, 50f, 70f, 1f)), new CameraPairSound(LevelBase46.camFork2, LevelBase46.camRightDoor, new Sound(AudioLib.snowWalk, true, 50f, 70f, 1f)), new CameraPairSound(LevelBase46.camRightDoor, LevelBase46.camP1b, new Sound(AudioLib.rockWalk, true, 50f, 70f, 1f)), new CameraPairSound(LevelBase46.camP1b, LevelBase46.camRoomLItem, new Sound(AudioLib.rockWalk, true, 50f, 70f, 1f)), new CameraPairSound(LevelBase46.camFork2, LevelBase46.camHouseLDoor, new Sound(AudioLib.snowWalk, true, 50f, 70f, 1f)), new CameraPairSound(LevelBase46.camHouseLDoor, LevelBase46.camHouseL, new Sound(AudioLib.rockWalk, true, 50f, 70f, 1f)), new CameraPairSound(LevelBase46.camHouseL, LevelBase46.camP2a, new Sound(AudioLib.rockWalk, true, 50f, 70f, 1f)), new CameraPairSound(LevelBase46.camHouseL, LevelBase46.camHouseLItem, new Sound(AudioLib.rockWalk, true, 50f, 70f, 1f)), new CameraPairSound(LevelBase46.camHouseL, LevelBase46.camP3a, new Sound(AudioLib.rockWalk, true, 50f, 70f, 1f)), new CameraPairSound(LevelBase46.camMid, LevelBase46.camFork0, new Sound(AudioLib.snowWalk, false, 50f, 70f, 1f)), new CameraPairSound(LevelBase46.camFork0, LevelBase46.camHouseRDoor, new Sound(AudioLib.snowWalk, true, 50f, 70f, 1f)), new CameraPairSound(LevelBase46.camFork0, LevelBase46.camRoomRDoor, new Sound(AudioLib.snowWalk, true, 50f, 70f, 1f)), new CameraPairSound(LevelBase46.camRoomRDoor, LevelBase46.camP2b, new Sound(AudioLib.rockWalk, true, 50f, 70f, 1f)), new CameraPairSound(LevelBase46.camP2b, LevelBase46.camRoomRItem, new Sound(AudioLib.rockWalk, true, 50f, 70f, 1f)), new CameraPairSound(LevelBase46.camHouseRDoor, LevelBase46.camHouseR, new Sound(AudioLib.rockWalk, true, 50f, 70f, 1f)), new CameraPairSound(LevelBase46.camHouseR, LevelBase46.camP3b, new Sound(AudioLib.rockWalk, true, 50f, 70f, 1f)), new CameraPairSound(LevelBase46.camHouseR, LevelBase46.camP4b, new Sound(AudioLib.rockWalk, true, 50f, 70f, 1f)), new CameraPairSound(LevelBase46.camHouseR, LevelBase46.camHouseRItem, new Sound(AudioLib.rockWalk, true, 50f, 70f, 1f)), new CameraPairSound(LevelBase46.camMid, LevelBase46.camDoorElev, new Sound(AudioLib.snowRockWalk, true, 50f, 70f, 1f)), new CameraPairSound(LevelBase46.camDoorElev, LevelBase46.camInElevator, new Sound(AudioLib.rockWalk, true, 50f, 70f, 1f)), new CameraPairSound(LevelBase46.camInElevator, LevelBase46.camElevatorTurn, new Sound(AudioLib.rockWalk, true, 50f, 70f, 1f)), new CameraPairSound(LevelBase46.camElevatorTurn, LevelBase46.camPortal, new Sound(AudioLib.rockWalk, true, 50f, 70f, 1f)), new CameraPairSound(LevelBase46.camPortal, LevelBase46.camPortalThrough, new Sound(AudioLib.rockWalk, true, 50f, 70f, 1f))});
    }
    /// <summary>
    /// Central handler, called with each interaction event type. Every puzzle sees the event first,
    /// so their solved and allPointedAtTwos values are current when the Update branch below reads
    /// them in the same call. The rest splits into drag handling on DragStart and DragEnd, tap
    /// handling on Up, and per-frame checks on Update.
    /// </summary>
    public static void processEvent(InteractionEventType type) {
        minePuzzle1.process(type);
        minePuzzle2.process(type);
        minePuzzle3.process(type);
        aimPuzzle1.process(type);
        aimPuzzle2.process(type);
        aimPuzzle3.process(type);
        aimPuzzle4.process(type);
        // final is true only on DragEnd. It is passed to stateOffset and gates the lock-in checks,
        // so a part only snaps open when it is released past its threshold.
        if (type == InteractionEventType.DragStart || type == InteractionEventType.DragEnd) {
            bool final = (type == InteractionEventType.DragEnd);
            // A vertical drag at half scale moves the entrance door; released above 0.7, it is
            // stamped to 1 and made unusable. The quest and the next zoom follow only when
            // stampNow returns true.
            if (LevelBase46.doorEntrance.focused) {
                LevelBase.stateOffset(LevelBase46.doorEntrance, CameraControls.difference.y * 0.5f, final);
                if (final && LevelBase46.doorEntrance.current > 0.7f && LevelBase.stampNow(LevelBase46.doorEntrance, 1f, 0, false)) {
                    LevelBase46.doorEntrance.usable = false;
                    LevelBase46.goInStartLeftZoom.usable = true;
                    LevelBase.solveQuest("OpenDoor");
                }
            }
            // The handle takes horizontal drag with its sign flipped, so a drag with a negative x
            // difference raises its state. Released above 0.7, it is stamped toward 1, and the
            // roomLDoor check in Update fires once the handle passes 0.95.
            if (LevelBase46.handle.focused) {
                LevelBase.stateOffset(LevelBase46.handle, -CameraControls.difference.x * 0.5f, final);
                if (final && LevelBase46.handle.current > 0.7f) {
                    LevelBase.stampNow(LevelBase46.handle, 1f, 0f, false);
                    LevelBase46.handle.usable = false;
                }
            }
            // The side doors only slide while doorMech's selected hotspot is index 0; otherwise
            // focusing either side handle drags doorMech itself vertically. Each side door locks
            // when released above 0.7 and hides its handle, and Update opens doorHouse1 once both
            // are stamped and still.
            if (LevelBase46.doorMechLMove.focused && LevelBase.selectedHotspot(LevelBase46.doorMech, hotspots7) == 0) {
                LevelBase.stateOffset(LevelBase46.doorMechL, CameraControls.difference.x * 0.5f, final);
                if (final && LevelBase46.doorMechL.current > 0.7f) {
                    LevelBase.stampNow(LevelBase46.doorMechL, 1f, 0, false);
                    LevelBase46.doorMechL.usable = false;
                    LevelBase46.doorMechLMove.visible = false;
                }
            } else {
                if (LevelBase46.doorMechRMove.focused && LevelBase.selectedHotspot(LevelBase46.doorMech, hotspots7) == 0) {
                    LevelBase.stateOffset(LevelBase46.doorMechR, -CameraControls.difference.x * 0.5f, final);
                    if (final && LevelBase46.doorMechR.current > 0.7f && LevelBase46.doorMechR.current > 0.7f) {
                        LevelBase.stampNow(LevelBase46.doorMechR, 1f, 0, false);
                        LevelBase46.doorMechR.usable = false;
                        LevelBase46.doorMechRMove.visible = false;
                    }
                } else {
                    if (LevelBase46.doorMechLMove.focused || LevelBase46.doorMechRMove.focused) {
                        LevelBase.stateOffset(LevelBase46.doorMech, CameraControls.difference.y * 0.5f, final);
                    }
                }
            }
            // Lever handling sits inside the drag block, so it runs only on DragStart and DragEnd
            // events.
            if (LevelBase46.leverElevator.focused) {
                // Holder speed comes from drag size: (|dy| - 0.1) * 0.002, floored at 0 and capped
                // at 0.0008. With dy 0.3 it is 0.0004; with dy 1 it would be 0.0018 and is capped
                // to 0.0008; any dy below 0.1 gives 0.
                float offset = (UnityEngine.Mathf.Abs(CameraControls.difference.y) - 0.1f) * 0.002f;
                if (offset < 0f) {
                    offset = 0f;
                }
                if (UnityEngine.Mathf.Abs(offset) > 0.0008f) {
                    offset = 0.0008f;
                }
                // The lever itself takes the full, unscaled vertical drag.
                LevelBase.stateOffset(LevelBase46.leverElevator, CameraControls.difference.y, final);
                // A lever below 0.4 raises the holder, a lever above 0.6 lowers it, and anything
                // between leaves it alone. The step is scaled by deltaTime * 120, so with an
                // offset of 0.0008 and a deltaTime of 1/60 the holder moves 0.0016.
                if (LevelBase46.leverElevator.current < 0.4f) {
                    LevelBase.stateOffset(LevelBase46.holderElevator, offset * LevelTime.deltaTime * 120f, true);
                }
                if (LevelBase46.leverElevator.current > 0.6f) {
                    LevelBase.stateOffset(LevelBase46.holderElevator, -offset * LevelTime.deltaTime * 120f, true);
                }
                // Exact comparison: this fires only when the holder state equals 1 while the lever
                // is still low. Clearing the lever's focus lets Update pull the lever back to
                // hotspots3[1].
                if (LevelBase46.holderElevator.current == 1f && LevelBase46.leverElevator.current < 0.4f) {
                    CameraControls.pushCamera(LevelBase46.camElevatorTurn, null, 1f, false, false, float.NaN);
                    LevelBase46.leverElevator.focused = false;
                }
            }
        }
        // Each focused zoom pushes its camera. The second argument is null, one camera element or
        // an array of camera elements, and the array form takes one extra false argument.
        if (type == InteractionEventType.Up) {
            if (LevelBase46.p1aZoom.focused) {
                // These are separate ifs, not else-ifs, so every focused element in the list acts
                // on the same Up event.
                CameraControls.pushCamera(LevelBase46.camMiddle2, LevelBase46.camChooseStart, 1.3f, false, false, float.NaN);
            }
            if (LevelBase46.startLeftZoom.focused) {
                CameraControls.pushCamera(LevelBase46.camDoorLeft, null, 2f, false, false, float.NaN);
            }
            if (LevelBase46.startRightZoom.focused) {
                CameraControls.pushCamera(LevelBase46.camDoorRight, null, 2f, false, false, float.NaN);
            }
            if (LevelBase46.startMidZoom.focused) {
                CameraControls.pushCamera(LevelBase46.camMiddleDoor, null, 2f, false, false, float.NaN);
            }
            if (LevelBase46.goInStartLeftZoom.focused) {
                CameraControls.pushCamera(LevelBase46.camTopBridge, new Element[]{LevelBase46.camLaddersBottom, LevelBase46.camLaddersTop, LevelBase46.camLaddersTurn}, 1f, false, false, false, float.NaN);
            }
            if (LevelBase46.startPuzzleZoom.focused) {
                CameraControls.pushCamera(LevelBase46.camPuzzleOne, null, 2f, false, false, float.NaN);
            }
            if (LevelBase46.topGoDownZoom.focused) {
                CameraControls.pushCamera(LevelBase46.camBottom2Door, new Element[]{LevelBase46.camLadders2Via, LevelBase46.camLadders2Top, LevelBase46.camLadders2Bot}, 1f, false, false, false, float.NaN);
            }
            if (LevelBase46.startRightOutZoom.focused) {
                CameraControls.pushCamera(LevelBase46.camMiddle2, null, 1f, false, false, float.NaN);
            }
            if (LevelBase46.sRZoom1.focused) {
                CameraControls.pushCamera(LevelBase46.camUpReverse2, new Element[]{LevelBase46.camLadders2Bot, LevelBase46.camLadders2Top, LevelBase46.camUpReverse}, 1f, false, false, false, float.NaN);
            }
            if (LevelBase46.upReverse1Zoom.focused) {
                CameraControls.pushCamera(LevelBase46.camTower1BottomReverse, new Element[]{LevelBase46.camTowerReverse1, LevelBase46.camLaddersTop, LevelBase46.camLaddersBottom}, 1f, false, false, false, float.NaN);
            }
            if (LevelBase46.bottom1ReverseZoom.focused) {
                CameraControls.pushCamera(LevelBase46.camMiddle2, null, 1f, false, false, float.NaN);
            }
            if (LevelBase46.goMiddleZoom.focused) {
                CameraControls.pushCamera(LevelBase46.camMid, LevelBase46.camMiddleVia, 1.3f, false, false, float.NaN);
            }
            if (LevelBase46.goLeftZoom.focused) {
                CameraControls.pushCamera(LevelBase46.camFork2, null, 2f, false, false, float.NaN);
            }
            if (LevelBase46.houseLDoorZoom.focused) {
                CameraControls.pushCamera(LevelBase46.camRightDoor, null, 2f, false, false, float.NaN);
            }
            if (LevelBase46.houseRDoorZoom.focused) {
                CameraControls.pushCamera(LevelBase46.camHouseLDoor, null, 2f, false, false, float.NaN);
            }
            if (LevelBase46.goRightZoom.focused) {
                CameraControls.pushCamera(LevelBase46.camFork0, null, 2f, false, false, float.NaN);
            }
            if (LevelBase46.right1Zoom.focused) {
                CameraControls.pushCamera(LevelBase46.camHouseRDoor, null, 2f, false, false, float.NaN);
            }
            if (LevelBase46.right2Zoom.focused) {
                CameraControls.pushCamera(LevelBase46.camRoomRDoor, null, 2f, false, false, float.NaN);
            }
            if (LevelBase46.goElevatorZoom.focused) {
                CameraControls.pushCamera(LevelBase46.camDoorElev, null, 2f, false, false, float.NaN);
            }
            if (LevelBase46.elevInsideZoom.focused) {
                CameraControls.pushCamera(LevelBase46.camInElevator, null, 2f, false, false, float.NaN);
            }
            if (LevelBase46.goInHouseZoom.focused) {
                CameraControls.pushCamera(LevelBase46.camP1b, null, 2f, false, false, float.NaN);
            }
            if (LevelBase46.p1bZoom.focused) {
                CameraControls.pushCamera(LevelBase46.camP1b, null, 1f, false, false, float.NaN);
            }
            if (LevelBase46.roomLItemZoom.focused) {
                CameraControls.pushCamera(LevelBase46.camRoomLItem, null, 1f, false, false, float.NaN);
            }
            if (LevelBase46.houseLZoom.focused) {
                CameraControls.pushCamera(LevelBase46.camHouseL, null, 1f, false, false, float.NaN);
            }
            if (LevelBase46.p2aZoom.focused) {
                CameraControls.pushCamera(LevelBase46.camP2a, null, 1f, false, false, float.NaN);
            }
            if (LevelBase46.p3aZoom.focused) {
                CameraControls.pushCamera(LevelBase46.camP3a, null, 1f, false, false, float.NaN);
            }
            if (LevelBase46.houseLItemZoom.focused) {
                CameraControls.pushCamera(LevelBase46.camHouseLItem, null, 1f, false, false, float.NaN);
            }
            if (LevelBase46.goInHouse2Zoom.focused) {
                CameraControls.pushCamera(LevelBase46.camP2b, LevelBase46.camP2bVia1, 2f, false, false, float.NaN);
            }
            if (LevelBase46.roomRItemZoom.focused) {
                CameraControls.pushCamera(LevelBase46.camRoomRItem, null, 1f, false, false, float.NaN);
            }
            if (LevelBase46.houseRZoom.focused) {
                CameraControls.pushCamera(LevelBase46.camHouseR, null, 1f, false, false, float.NaN);
            }
            if (LevelBase46.p3bZoom.focused) {
                CameraControls.pushCamera(LevelBase46.camP3b, null, 1f, false, false, float.NaN);
            }
            if (LevelBase46.p4bZoom.focused) {
                CameraControls.pushCamera(LevelBase46.camP4b, null, 1f, false, false, float.NaN);
            }
            if (LevelBase46.houseRItemZoom.focused) {
                CameraControls.pushCamera(LevelBase46.camHouseRItem, null, 1f, false, false, float.NaN);
            }
            if (LevelBase46.portalZoom.focused) {
                CameraControls.pushCamera(LevelBase46.camPortal, null, 1f, false, false, float.NaN);
            }
            // Using the gate ends the level through camPortalThrough; the gate only becomes usable
            // in the portal-key branch further down.
            if (LevelBase46.portalGate.focused) {
                CameraControls.finishLevel(LevelBase46.camPortalThrough);
            }
            // Each pickup only works after the door covering it has been stamped. The key waits on
            // triangleItemDoor (aim puzzle 1), the hex on hexItemDoor (aim puzzle 2), the triangle
            // on triangleDoor (mine puzzle 3) and the portal key on portalKeyItemDoor (aim puzzle
            // 4). Taking one hides the pickup and solves its quest; the Key pickup solves
            // GetBowtie.
            if (LevelBase46.keyPickup.focused && LevelBase.wasStamped(LevelBase46.triangleItemDoor)) {
                CameraControls.takeItem<Level46.Items>(Level46.Items.Key, true, true);
                LevelBase46.keyPickup.visible = false;
                LevelBase.solveQuest("GetBowtie");
            }
            if (LevelBase46.hexPickup.focused && LevelBase.wasStamped(LevelBase46.hexItemDoor)) {
                CameraControls.takeItem<Level46.Items>(Level46.Items.Hex, true, true);
                LevelBase46.hexPickup.visible = false;
                LevelBase.solveQuest("GetHex");
            }
            if (LevelBase46.trianglePickup.focused && LevelBase.wasStamped(LevelBase46.triangleDoor)) {
                CameraControls.takeItem<Level46.Items>(Level46.Items.Triangle, true, true);
                LevelBase46.trianglePickup.visible = false;
                LevelBase.solveQuest("SolveMine3GetTriangle");
            }
            // The front key is gated on item_keyPlacedStart being visible rather than on a stamp.
            // Taking it stamps doorFrontRight and unlocks the two start-right zooms, without
            // hiding keyInsideTake or solving a quest.
            if (LevelBase46.keyInsideTake.focused && LevelBase46.item_keyPlacedStart.visible) {
                CameraControls.takeItem<Level46.Items>(Level46.Items.FrontKey, true, true);
                LevelBase.stampNow(LevelBase46.doorFrontRight, 1f, 0f, false);
                LevelBase46.startRightOutZoom.usable = true;
                LevelBase46.sRZoom1.usable = true;
            }
            if (LevelBase46.portalKeyPickup.focused && LevelBase.wasStamped(LevelBase46.portalKeyItemDoor)) {
                CameraControls.takeItem<Level46.Items>(Level46.Items.PortalKey, true, true);
                LevelBase46.portalKeyPickup.visible = false;
                LevelBase.solveQuest("SolveAim4GetKey");
            }
            // For an item use, the held item must match and its slot must be focused. Each branch
            // consumes the item, stamps the matching door and shows the placed model. Key opens
            // roomRDoor for goInHouse2Zoom, Hex opens doorHouseR for houseRZoom, and Triangle
            // opens doorElevatorFront for elevInsideZoom.
            if (LevelBase.usingItem((int)Level46.Items.Key) && LevelBase46.keyPlace.focused) {
                CameraControls.removeUsedItem();
                LevelBase.stampNow(LevelBase46.roomRDoor, 0.9f, 0, false);
                LevelBase46.goInHouse2Zoom.usable = true;
                LevelBase46.keyPlaced.visible = true;
            }
            if (LevelBase.usingItem((int)Level46.Items.Hex) && LevelBase46.hexPlace.focused) {
                CameraControls.removeUsedItem();
                LevelBase.stampNow(LevelBase46.doorHouseR, 0.9f, 0, false);
                LevelBase46.houseRZoom.usable = true;
                LevelBase46.hexPlaced.visible = true;
            }
            if (LevelBase.usingItem((int)Level46.Items.Triangle) && LevelBase46.trianglePlace.focused) {
                CameraControls.removeUsedItem();
                LevelBase.stampNow(LevelBase46.doorElevatorFront, 1f, 0, false);
                LevelBase46.elevInsideZoom.usable = true;
                LevelBase46.trianglePlaced.visible = true;
            }
            // Placing the front key only starts keyPlacedStart2's animation, stamped at 1.2. The
            // main front door and goMiddleZoom follow in Update once that animation ends.
            if (LevelBase.usingItem((int)Level46.Items.FrontKey) && LevelBase46.keyOutTake.focused) {
                CameraControls.removeUsedItem();
                LevelBase.stampNow(LevelBase46.keyPlacedStart2, 1.2f, 0, false);
                LevelBase46.keyPlacedStart2.visible = true;
                LevelBase.solveQuest("PlaceDoorKey");
            }
            // Placing the portal key shows it and zadnji, turns on the portal effect and makes the
            // gate usable. The portalGate check above acts on it at a later Up event, since it
            // runs before this branch.
            if (LevelBase.usingItem((int)Level46.Items.PortalKey) && LevelBase46.portalKeyPlace.focused) {
                CameraControls.removeUsedItem();
                LevelBase46.portalKeyPlaced.visible = true;
                LevelBase46.zadnji.visible = true;
                portalEffect.SetActive(true);
                LevelBase46.portalGate.usable = true;
                LevelBase.solveQuest("PlaceTriangleUseKey");
            }
        }
        // Most per-frame checks pair a condition with !wasStamped(door) and then call stampNow on
        // that door. The action camera and quest fire once, and the stamp blocks any repeat on
        // later frames.
        if (type == InteractionEventType.Update) {
            // The camera stack is limited from the elevator camera while the holder is away from
            // 0, and unlocked on every other Update.
            if (CameraControls.getCurrentCamera() == LevelBase46.camInElevator && LevelBase46.holderElevator.current != 0f) {
                CameraControls.limitCameraStackFromHere();
            } else {
                CameraControls.unlockCameraStackLimit();
            }
            // Solving aim puzzle 1, 2 or 4 shows that puzzle's item camera and opens its item door
            // to 0.7, which unlocks the matching pickup in the Up branch.
            if (aimPuzzle1.solved && !LevelBase.wasStamped(LevelBase46.triangleItemDoor)) {
                CameraControls.showActionCamera(LevelBase46.camRoomLItem, 2f, 0f, 0.5f);
                LevelBase.stampNow(LevelBase46.triangleItemDoor, 0.7f, 0f, false);
            }
            if (aimPuzzle2.solved && !LevelBase.wasStamped(LevelBase46.hexItemDoor)) {
                CameraControls.showActionCamera(LevelBase46.camRoomRItem, 2f, 0f, 0.5f);
                LevelBase.stampNow(LevelBase46.hexItemDoor, 0.7f, 0f, false);
            }
            // Aim puzzle 3 works in two steps. The first Update after solving stamps p4bCover and
            // solves SolveAim3. The second check is not an else, so from then on empP4bBase is
            // stamped on every Update in which the cover is not animating.
            if (aimPuzzle3.solved) {
                if (!LevelBase.wasStamped(LevelBase46.p4bCover)) {
                    CameraControls.showActionCamera(LevelBase46.camP3bAction, 2f, 0f, 0.5f);
                    LevelBase.solveQuest("SolveAim3");
                    LevelBase.stampNow(LevelBase46.p4bCover, 1f, 0f, false);
                }
                if (LevelBase.wasStamped(LevelBase46.p4bCover)) {
                    if (!LevelBase.isAnimating(LevelBase46.p4bCover)) {
                        LevelBase.stampNow(LevelBase46.empP4bBase, 1f, 0f, false);
                    }
                }
            }
            if (aimPuzzle4.solved && !LevelBase.wasStamped(LevelBase46.portalKeyItemDoor)) {
                CameraControls.showActionCamera(LevelBase46.camHouseRItem, 2f, 0f, 0.5f);
                LevelBase.stampNow(LevelBase46.portalKeyItemDoor, 0.7f, 0f, false);
            }
            // Mine puzzle 1 opens doorTopSmall and the way down, and mine puzzle 2 opens p3aCover
            // with the longest action-camera value, 2.5. Mine puzzle 3 opens triangleDoor but
            // leaves its quest to the triangle pickup.
            if (minePuzzle1.solved && !LevelBase.wasStamped(LevelBase46.doorTopSmall)) {
                CameraControls.showActionCamera(LevelBase46.camP1Action, 1.7f, 0f, 0.5f);
                LevelBase.stampNow(LevelBase46.doorTopSmall, 0.9f, 0f, false);
                LevelBase46.topGoDownZoom.usable = true;
                LevelBase.solveQuest("SolveMine1");
            }
            if (minePuzzle2.solved && !LevelBase.wasStamped(LevelBase46.p3aCover)) {
                CameraControls.showActionCamera(LevelBase46.camP3a, 2.5f, 0f, 1f);
                LevelBase.stampNow(LevelBase46.p3aCover, 0.5f, 0f, false);
                LevelBase.solveQuest("SolveMine2");
            }
            if (minePuzzle3.solved && !LevelBase.wasStamped(LevelBase46.triangleDoor)) {
                CameraControls.showActionCamera(LevelBase46.camP3aAction, 2f, 0f, 0.5f);
                LevelBase.stampNow(LevelBase46.triangleDoor, 0.5f, 0f, false);
            }
            // doorFrontMain has no stamp guard of its own, so this runs on every Update after the
            // placed start key stops animating.
            if (LevelBase.wasStamped(LevelBase46.keyPlacedStart2) && !LevelBase.isAnimating(LevelBase46.keyPlacedStart2)) {
                LevelBase.stampNow(LevelBase46.doorFrontMain, 1f, 0f, false);
                LevelBase46.goMiddleZoom.usable = true;
            }
            // While neither side handle is held, doorMech moves toward the hotspot chosen by
            // pickHotspot at deltaTime * 0.5 per Update.
            if (!LevelBase46.doorMechLMove.focused && !LevelBase46.doorMechRMove.focused) {
                LevelBase.moveTowardsHotspot(LevelBase46.doorMech, LevelBase.pickHotspot(LevelBase46.doorMech, hotspots7), LevelTime.deltaTime * 0.5f * 1f);
            }
            // Both side doors must be stamped and finished animating. The zoom unlock and the
            // quest happen only when stampNow on doorHouse1 returns true.
            if (LevelBase.wasStamped(LevelBase46.doorMechL) && LevelBase.wasStamped(LevelBase46.doorMechR) && !LevelBase.isAnimating(LevelBase46.doorMechL) && !LevelBase.isAnimating(LevelBase46.doorMechR)) {
                if (LevelBase.stampNow(LevelBase46.doorHouse1, 1f, 0f, false)) {
                    LevelBase46.houseLZoom.usable = true;
                    LevelBase.solveQuest("OpenDoorMechanism");
                }
            }
            // A handle past 0.95 that is not held opens roomLDoor once. This stamp passes 0.02 as
            // its third argument, where the other stamps in this file pass 0.
            if (LevelBase46.handle.current > 0.95f && !LevelBase.wasStamped(LevelBase46.roomLDoor) && !LevelBase46.handle.focused) {
                LevelBase.stampNow(LevelBase46.roomLDoor, 1f, 0.02f, false);
                LevelBase46.goInHouseZoom.usable = true;
            }
            // A released lever moves back toward hotspots3[1] at deltaTime * 1.1 (2 * 0.55) per
            // Update.
            if (!LevelBase46.leverElevator.focused) {
                LevelBase.moveTowardsHotspot(LevelBase46.leverElevator, hotspots3[1], LevelTime.deltaTime * 2f * 0.55f);
            }
            // Once all four aim puzzles report allPointedAtTwos, noteHider is stamped, note3
            // becomes usable and the house-right item camera is shown. This check does not read
            // any puzzle's solved value.
            if (!LevelBase.wasStamped(LevelBase46.noteHider) && aimPuzzle1.allPointedAtTwos && aimPuzzle2.allPointedAtTwos && aimPuzzle3.allPointedAtTwos && aimPuzzle4.allPointedAtTwos) {
                LevelBase.stampNow(LevelBase46.noteHider, 1f, 0f, false);
                LevelBase46.note3.usable = true;
                CameraControls.showActionCamera(LevelBase46.camHouseRItem, 2f, 0f, 0.5f);
            }
        }
    }
}
