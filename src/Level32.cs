/*
 * Runs one puzzle level as static handlers over scene elements held by LevelBase32. init builds
 * the starting state and the wiring, processEvent reacts to drags, clicks and per-frame updates,
 * and load and save move the mutable state to and from a binary stream. Three brick-sliding
 * puzzles, four rotator puzzles, the right_C truckles that raise pillars and open two doors,
 * pickaxe-breakable planks and a lever wheel keep their state in static fields that these handlers
 * share. Drag events only store speeds, directions and offsets; the Update event advances the
 * elements, checks each puzzle and stamps the matching door or lid. init must run before
 * processEvent, because only init fills the hotspot and particle references, and load has to
 * follow init, because init reassigns every field that load reads.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;

using UnityEngine.SceneManagement;

/// <summary>
/// Every member is static, so the level's state lives in the class itself and init resets it for a
/// new play.
/// </summary>
public class Level32 : LevelBase32 {

    /// <summary>
    /// Order matters: the values are cast to int for usingItem and line up with the offsets and
    /// pickup elements passed to initItems in init, so Pickaxe pairs with item_pickaxe, Lever with
    /// item_leverPickup and PortalKey with item_gateKeyPickup.
    /// </summary>
    private enum Items { Pickaxe, Lever, PortalKey }

    /// <summary>
    /// Starts at 1, so 0, the default of the int direction arrays, means no direction has been
    /// committed yet and never equals a required direction. Each drag axis uses its own pair, such
    /// as Up/Down for vertical drags and UpRight/DownLeft for the diagonal truckle.
    /// </summary>
    private enum RotDir { Up = 1, Down, Left, Right, UpRight, DownLeft }

    /// <summary>
    /// Quest identifiers passed to initQuests; solveQuest is later called with these same strings,
    /// so a renamed entry has to be renamed at its solveQuest call as well.
    /// </summary>
    private static string[] quests = { "RotationPuzzle1", "GetAxe", "BrickPuzzle1", "TurnOnLights", "GetHandleForRotator", "BrickPuzzle3", "RotationPuzzle2", "RotationPuzzle3", "GetPortalKey", "UsePortalKey" };

    /// <summary>
    /// Hotspot sets built in init and indexed by brick slot numbers: hotspot7 serves the first and
    /// second brick puzzles, whose slots reach 7, so it must hold at least eight hotspots; hotspot6
    /// serves the third puzzle, whose slots reach 6.
    /// </summary>
    private static Hotspot[] hotspot7;
    private static Hotspot[] hotspot6;

    /// <summary>
    /// Pillar groups for the truckles, indexed by speed rank (0 slowest, 1 middle, 2 fastest); each
    /// row lists the pillarPositions indices raised when that truckle has that rank and turns the
    /// required way. They are saved and loaded, but init sets the same layout each time.
    /// </summary>
    private static int[][] truckle0Pillars;
    /// <summary>
    /// For the third truckle the rows take pillars 6-8, 0-2 and 3-5 for ranks 0, 1 and 2, while the
    /// first truckle's rows each take every third pillar, so the two truckles can raise overlapping
    /// pillars.
    /// </summary>
    private static int[][] truckle2Pillars;

    /// <summary>
    /// Required speed rank per rotator, checked by CorrectRotationTruckles: 2 means the highest
    /// absolute speed, 0 the lowest, 1 strictly neither. The front door's {0, 1, 2} therefore needs
    /// its three rotators in rising order of speed.
    /// </summary>
    private static readonly int[] frontRotCorrectSpeedLevels = { 0, 1, 2 };
    private static readonly int[] firstRightRotCorrectSpeedLevels = { 0, 2, 1 };
    /// <summary>
    /// With two rotators at rank 1, both must lie strictly between the fastest and the slowest of
    /// the four.
    /// </summary>
    private static readonly int[] secondRightRotCorrectSpeedLevels = { 2, 1, 1, 0 };
    /// <summary>
    /// The first key rotator must turn fastest and the second slowest.
    /// </summary>
    private static readonly int[] secretCorrectSpeedLevels = { 2, 0 };

    /// <summary>
    /// Required committed direction per rotator, compared index by index with the matching
    /// Directions array in HandleRotationPuzzle. The front rotators take vertical drags with Up for
    /// a positive speed, so all three need a negative speed at release.
    /// </summary>
    private static readonly RotDir[] frontRotCorrectDirections = {RotDir.Down, RotDir.Down, RotDir.Down};
    /// <summary>
    /// For right_A, rotators 0 and 2 take horizontal drags with Right for a positive speed and
    /// rotator 1 a vertical drag with Up for a positive speed, so this needs a negative release
    /// speed on the first and positive ones on the other two.
    /// </summary>
    private static readonly RotDir[] firstRightRotCorrectDirections = {RotDir.Left, RotDir.Up, RotDir.Right};
    /// <summary>
    /// The right_B rotators all take vertical drags with the default Up/Down pair, so Up means a
    /// positive release speed and Down a negative one.
    /// </summary>
    private static readonly RotDir[] secondRightRotCorrectDirections = {RotDir.Up, RotDir.Down, RotDir.Up, RotDir.Up};
    /// <summary>
    /// Key rotators take horizontal drags with Right for a positive speed, so the first needs a
    /// negative release speed and the second a positive one.
    /// </summary>
    private static readonly RotDir[] secretCorrectDirections = {RotDir.Left, RotDir.Right};

    /// <summary>
    /// Slot of each brick: entry i is the hotspot index brick i belongs at. The starting values are
    /// permutations of the slots, and the click handling only shifts entries within that range, so
    /// each slot stays held by exactly one brick.
    /// </summary>
    private static int[] firstBrickPuzzleCurrent;
    /// <summary>
    /// Group label per brick, compared with the Correct patterns; bricks that share a label are
    /// interchangeable for the solution.
    /// </summary>
    private static int[] firstBrickPuzzleGroup;
    /// <summary>
    /// One pattern indexed by slot, giving the group each slot must hold: slots 0-3 need group 1
    /// bricks (bricks 1, 2, 3 and 5) and slots 4-7 group 0 bricks.
    /// </summary>
    private static readonly int[][] firstBrickPuzzleCorrect = { new int[] { 1, 1, 1, 1, 0, 0, 0, 0 } };

    private static int[] secondBrickPuzzleCurrent;
    private static int[] secondBrickPuzzleGroup;
    /// <summary>
    /// Two accepted patterns that alternate starting from either group, so any arrangement in which
    /// neighbouring slots hold different groups solves the second puzzle.
    /// </summary>
    private static readonly int[][] secondBrickPuzzleCorrect = { new int[] { 0, 1, 0, 1, 0, 1, 0, 1 }, new int[] { 1, 0, 1, 0, 1, 0, 1, 0 } };

    private static int[] thirdBrickPuzzleCurrent;
    private static int[] thirdBrickPuzzleGroup;
    /// <summary>
    /// Seven slots: the pattern asks for the group 1 bricks (bricks 1, 2 and 5) at slots 0, 3 and
    /// 5.
    /// </summary>
    private static readonly int[][] thirdBrickPuzzleCorrect = { new int[] { 1, 0, 0, 1, 0, 1, 0 } };

    /// <summary>
    /// Falling sand effects found by name in init and played when the first brick door, the right
    /// hall door, the stairway door or the left bridge door opens, or when the third front plank
    /// zone is hit.
    /// </summary>
    private static ParticleSystem pParticlesSand1;
    private static ParticleSystem pParticlesSand2;
    private static ParticleSystem pParticlesSand3;
    private static ParticleSystem pParticlesSand5;
    private static ParticleSystem pParticlesSand6;

    /// <summary>
    /// Signed speed of each rotator, set from the drag by rotateTruckle and applied every frame as
    /// an offset of speed times deltaTime; the sign gives the turning sense and the size stays
    /// within truckleMaxSpeed. The speed is kept after release, so a rotator keeps turning.
    /// </summary>
    private static float[] frontRotSpeeds;
    private static float[] firstRightRotSpeeds;
    private static float[] secondRightRotSpeeds;
    private static float[] secretRotSpeeds;
    /// <summary>
    /// Speeds of the right_C truckles; unlike the puzzle rotators these are advanced every frame,
    /// whatever state the level is in.
    /// </summary>
    private static float[] truckleRotSpeeds;
    /// <summary>
    /// Speed rank of each truckle from UpdatePillarPositions: 2 fastest, 0 slowest, 1 otherwise,
    /// and -1 for a stopped truckle; any -1 lowers all pillars and closes both doors.
    /// </summary>
    private static int[] truckleRotSpeedOrders;
    /// <summary>
    /// Per pillar: 1 raises it and allows its step camera, 0 lowers it.
    /// </summary>
    private static int[] pillarPositions;
    /// <summary>
    /// Upper bound on a drag-set speed in either direction.
    /// </summary>
    private static readonly float truckleMaxSpeed = 2f;

    /// <summary>
    /// Set when a truckle drag is released; the next Update rebuilds ranks and pillars instead of
    /// moving the pillars and doors in that frame.
    /// </summary>
    private static bool rotationSpeedChanged;

    private static Vector3 wheelPosition;
    /// <summary>
    /// Wheel drag bookkeeping; Update resets both to zero whenever neither the wheel nor the placed
    /// lever has focus.
    /// </summary>
    private static Vector3 initialWheelVector;
    private static float lastAngleMove;

    /// <summary>
    /// Planks broken with the pickaxe on the front and back walls. Each hit zone disables itself
    /// after its hit, so a count of 3 means all three zones of that side are broken.
    /// </summary>
    private static int plankHits;
    private static int plankHitsBack;

    private static int[] truckleRotDirections;
    private static int[] frontRotDirections;
    private static int[] firstRightRotDirections;
    private static int[] secondRightRotDirections;
    private static int[] secretRotDirections;

    /// <summary>
    /// One timer shared by all four rotation puzzles: focusing any rotator restarts it, and
    /// HandleRotationPuzzle accepts a solution only once waitForTimer passes with 0.5 on it. init
    /// sets it to -1.
    /// </summary>
    private static float touchedRotatorTimer;

    /// <summary>
    /// Restores the mutable state in exactly the order save writes it: each array is an Int32
    /// length followed by its items, jagged arrays add a length per row, and the scalar fields sit
    /// between them. A field added to save must be read here at the same position, or every later
    /// value is misread.
    /// </summary>
    public static void load(BinaryReader reader) {
        truckle0Pillars = new int[reader.ReadInt32()][];

        for (int i = 0; i < truckle0Pillars.Length; i++) {
            truckle0Pillars[i] = new int[reader.ReadInt32()];
            for (int j = 0; j < truckle0Pillars[i].Length; j++) {
                truckle0Pillars[i][j] = reader.ReadInt32();
            }
        }

        truckle2Pillars = new int[reader.ReadInt32()][];

        for (int i = 0; i < truckle2Pillars.Length; i++) {
            truckle2Pillars[i] = new int[reader.ReadInt32()];
            for (int j = 0; j < truckle2Pillars[i].Length; j++) {
                truckle2Pillars[i][j] = reader.ReadInt32();
            }
        }

        firstBrickPuzzleCurrent = new int[reader.ReadInt32()];
        for (int i = 0; i < firstBrickPuzzleCurrent.Length; i++) {
            firstBrickPuzzleCurrent[i] = reader.ReadInt32();
        }

        firstBrickPuzzleGroup = new int[reader.ReadInt32()];
        for (int i = 0; i < firstBrickPuzzleGroup.Length; i++) {
            firstBrickPuzzleGroup[i] = reader.ReadInt32();
        }

        secondBrickPuzzleCurrent = new int[reader.ReadInt32()];
        for (int i = 0; i < secondBrickPuzzleCurrent.Length; i++) {
            secondBrickPuzzleCurrent[i] = reader.ReadInt32();
        }

        secondBrickPuzzleGroup = new int[reader.ReadInt32()];
        for (int i = 0; i < secondBrickPuzzleGroup.Length; i++) {
            secondBrickPuzzleGroup[i] = reader.ReadInt32();
        }

        thirdBrickPuzzleCurrent = new int[reader.ReadInt32()];
        for (int i = 0; i < thirdBrickPuzzleCurrent.Length; i++) {
            thirdBrickPuzzleCurrent[i] = reader.ReadInt32();
        }

        thirdBrickPuzzleGroup = new int[reader.ReadInt32()];
        for (int i = 0; i < thirdBrickPuzzleGroup.Length; i++) {
            thirdBrickPuzzleGroup[i] = reader.ReadInt32();
        }

        frontRotSpeeds = new float[reader.ReadInt32()];
        for (int i = 0; i < frontRotSpeeds.Length; i++) {
            frontRotSpeeds[i] = reader.ReadSingle();
        }

        firstRightRotSpeeds = new float[reader.ReadInt32()];
        for (int i = 0; i < firstRightRotSpeeds.Length; i++) {
            firstRightRotSpeeds[i] = reader.ReadSingle();
        }

        secondRightRotSpeeds = new float[reader.ReadInt32()];
        for (int i = 0; i < secondRightRotSpeeds.Length; i++) {
            secondRightRotSpeeds[i] = reader.ReadSingle();
        }

        secretRotSpeeds = new float[reader.ReadInt32()];
        for (int i = 0; i < secretRotSpeeds.Length; i++) {
            secretRotSpeeds[i] = reader.ReadSingle();
        }

        truckleRotSpeeds = new float[reader.ReadInt32()];
        for (int i = 0; i < truckleRotSpeeds.Length; i++) {
            truckleRotSpeeds[i] = reader.ReadSingle();
        }

        truckleRotSpeedOrders = new int[reader.ReadInt32()];
        for (int i = 0; i < truckleRotSpeedOrders.Length; i++) {
            truckleRotSpeedOrders[i] = reader.ReadInt32();
        }

        pillarPositions = new int[reader.ReadInt32()];
        for (int i = 0; i < pillarPositions.Length; i++) {
            pillarPositions[i] = reader.ReadInt32();
        }

        // Restoring true makes the first Update rebuild the pillar ranks from the loaded truckle
        // speeds.
        rotationSpeedChanged = reader.ReadBoolean();

        wheelPosition = UnityUtils.readVector3(reader);
        initialWheelVector = UnityUtils.readVector3(reader);
        lastAngleMove = reader.ReadSingle();

        plankHits = reader.ReadInt32();
        plankHitsBack = reader.ReadInt32();

        truckleRotDirections = new int[reader.ReadInt32()];
        for (int i = 0; i < truckleRotDirections.Length; i++) {
            truckleRotDirections[i] = reader.ReadInt32();
        }

        frontRotDirections = new int[reader.ReadInt32()];
        for (int i = 0; i < frontRotDirections.Length; i++) {
            frontRotDirections[i] = reader.ReadInt32();
        }

        firstRightRotDirections = new int[reader.ReadInt32()];
        for (int i = 0; i < firstRightRotDirections.Length; i++) {
            firstRightRotDirections[i] = reader.ReadInt32();
        }

        secondRightRotDirections = new int[reader.ReadInt32()];
        for (int i = 0; i < secondRightRotDirections.Length; i++) {
            secondRightRotDirections[i] = reader.ReadInt32();
        }

        secretRotDirections = new int[reader.ReadInt32()];
        for (int i = 0; i < secretRotDirections.Length; i++) {
            secretRotDirections[i] = reader.ReadInt32();
        }

        touchedRotatorTimer = reader.ReadSingle();
    }

    /// <summary>
    /// Writes the state in the order load reads it, each length before its items so load can size
    /// the arrays. Element, hotspot and particle references are not written, because init rebuilds
    /// them from the scene.
    /// </summary>
    public static void save(BinaryWriter writer) {
        writer.Write(truckle0Pillars.Length);
        for (int i = 0; i < truckle0Pillars.Length; i++) {
            writer.Write(truckle0Pillars[i].Length);
            for (int j = 0; j < truckle0Pillars[i].Length; j++) {
                writer.Write(truckle0Pillars[i][j]);
            }
        }

        writer.Write(truckle2Pillars.Length);
        for (int i = 0; i < truckle2Pillars.Length; i++) {
            writer.Write(truckle2Pillars[i].Length);
            for (int j = 0; j < truckle2Pillars[i].Length; j++) {
                writer.Write(truckle2Pillars[i][j]);
            }
        }

        writer.Write(firstBrickPuzzleCurrent.Length);
        for (int i = 0; i < firstBrickPuzzleCurrent.Length; i++) {
            writer.Write(firstBrickPuzzleCurrent[i]);
        }

        writer.Write(firstBrickPuzzleGroup.Length);
        for (int i = 0; i < firstBrickPuzzleGroup.Length; i++) {
            writer.Write(firstBrickPuzzleGroup[i]);
        }

        writer.Write(secondBrickPuzzleCurrent.Length);
        for (int i = 0; i < secondBrickPuzzleCurrent.Length; i++) {
            writer.Write(secondBrickPuzzleCurrent[i]);
        }

        writer.Write(secondBrickPuzzleGroup.Length);
        for (int i = 0; i < secondBrickPuzzleGroup.Length; i++) {
            writer.Write(secondBrickPuzzleGroup[i]);
        }

        writer.Write(thirdBrickPuzzleCurrent.Length);
        for (int i = 0; i < thirdBrickPuzzleCurrent.Length; i++) {
            writer.Write(thirdBrickPuzzleCurrent[i]);
        }

        writer.Write(thirdBrickPuzzleGroup.Length);
        for (int i = 0; i < thirdBrickPuzzleGroup.Length; i++) {
            writer.Write(thirdBrickPuzzleGroup[i]);
        }

        writer.Write(frontRotSpeeds.Length);
        for (int i = 0; i < frontRotSpeeds.Length; i++) {
            writer.Write(frontRotSpeeds[i]);
        }

        writer.Write(firstRightRotSpeeds.Length);
        for (int i = 0; i < firstRightRotSpeeds.Length; i++) {
            writer.Write(firstRightRotSpeeds[i]);
        }

        writer.Write(secondRightRotSpeeds.Length);
        for (int i = 0; i < secondRightRotSpeeds.Length; i++) {
            writer.Write(secondRightRotSpeeds[i]);
        }

        writer.Write(secretRotSpeeds.Length);
        for (int i = 0; i < secretRotSpeeds.Length; i++) {
            writer.Write(secretRotSpeeds[i]);
        }

        writer.Write(truckleRotSpeeds.Length);
        for (int i = 0; i < truckleRotSpeeds.Length; i++) {
            writer.Write(truckleRotSpeeds[i]);
        }

        writer.Write(truckleRotSpeedOrders.Length);
        for (int i = 0; i < truckleRotSpeedOrders.Length; i++) {
            writer.Write(truckleRotSpeedOrders[i]);
        }

        writer.Write(pillarPositions.Length);
        for (int i = 0; i < pillarPositions.Length; i++) {
            writer.Write(pillarPositions[i]);
        }

        writer.Write(rotationSpeedChanged);

        UnityUtils.writeVector3(writer, wheelPosition);
        UnityUtils.writeVector3(writer, initialWheelVector);
        writer.Write(lastAngleMove);

        writer.Write(plankHits);
        writer.Write(plankHitsBack);

        writer.Write(truckleRotDirections.Length);
        for (int i = 0; i < truckleRotDirections.Length; i++) {
            writer.Write(truckleRotDirections[i]);
        }

        writer.Write(frontRotDirections.Length);
        for (int i = 0; i < frontRotDirections.Length; i++) {
            writer.Write(frontRotDirections[i]);
        }

        writer.Write(firstRightRotDirections.Length);
        for (int i = 0; i < firstRightRotDirections.Length; i++) {
            writer.Write(firstRightRotDirections[i]);
        }

        writer.Write(secondRightRotDirections.Length);
        for (int i = 0; i < secondRightRotDirections.Length; i++) {
            writer.Write(secondRightRotDirections[i]);
        }

        writer.Write(secretRotDirections.Length);
        for (int i = 0; i < secretRotDirections.Length; i++) {
            writer.Write(secretRotDirections[i]);
        }

        writer.Write(touchedRotatorTimer);
    }

    /// <summary>
    /// Builds the starting state: items and quests, puzzle arrays, brick placement, camera types,
    /// which zooms are usable, rotation axes, sounds and the walking sounds between cameras, and
    /// finally the main camera. Rotator arrays are sized from their element lists so that index i
    /// of each array belongs to element i of that list.
    /// </summary>
    public static void init() {
        LevelBase32.initLevel();

        // One offset per Items value, in enum order, paired with the pickup elements given in the
        // same order.
        LevelBase.initItems(typeof(Items), new ItemTransformOffset[] {new ItemTransformOffset(0, 0, 0, -38.68f, -48, 48, 17),
                                                                        new ItemTransformOffset(0.030f, 0, -0.150f, 233.7f, 29.8f, 73.3f ,40),
                                                                        new ItemTransformOffset(0, 0, 0, 0, -93, -30, 15)},
            new Element[]{LevelBase32.item_pickaxe, LevelBase32.item_leverPickup, LevelBase32.item_gateKeyPickup});

        LevelBase.initQuests(quests, quests);

        // -1 marks the shared rotator timer as not running yet.
        touchedRotatorTimer = -1;

        truckle0Pillars = new int[][] {new int[] {1, 4, 7},
                                        new int[] {0, 3, 6},
                                        new int[] {2, 5, 8}};
        truckle2Pillars = new int[][] {new int[] {6, 7, 8},
                                        new int[] {0, 1, 2},
                                        new int[] {3, 4, 5}};

        // Bricks start in order, which leaves the first puzzle unsolved: slot 0 holds brick 0 of
        // group 0, but the pattern wants group 1 there.
        firstBrickPuzzleCurrent = new int[] { 0, 1, 2, 3, 4, 5, 6, 7 };
        firstBrickPuzzleGroup = new int[] { 0, 1, 1, 1, 0, 1, 0, 0 };

        // At the start slots 0-3 hold group 0 bricks and slots 4-7 group 1 bricks, so neither
        // alternating pattern matches.
        secondBrickPuzzleCurrent = new int[] { 0, 6, 2, 4, 3, 5, 1, 7 };
        secondBrickPuzzleGroup = new int[] { 0, 1, 0, 1, 0, 1, 0, 1 };

        // Brick 0 (group 0) starts at slot 0, where the pattern wants group 1, so the third puzzle
        // also starts unsolved.
        thirdBrickPuzzleCurrent = new int[] { 0, 2, 3, 1, 4, 6, 5 };
        thirdBrickPuzzleGroup = new int[] { 0, 1, 1, 0, 0, 1, 0 };

        // Zero speeds and zero directions mean each rotator starts still with no committed
        // direction, which HandleRotationPuzzle treats as wrong.
        frontRotSpeeds = new float[LevelBase32.frontDoor_rotList.Length];
        frontRotDirections = new int[LevelBase32.frontDoor_rotList.Length];

        firstRightRotSpeeds = new float[LevelBase32.right_AList.Length];
        firstRightRotDirections = new int[LevelBase32.right_AList.Length];

        secondRightRotSpeeds = new float[LevelBase32.right_BList.Length];
        secondRightRotDirections = new int[LevelBase32.right_BList.Length];

        secretRotSpeeds = new float[LevelBase32.keyRotList.Length];
        secretRotDirections = new int[LevelBase32.keyRotList.Length];

        truckleRotSpeeds = new float[LevelBase32.right_CList.Length];
        truckleRotSpeedOrders = new int[LevelBase32.right_CList.Length];
        truckleRotDirections = new int[LevelBase32.right_CList.Length];

        // All pillars start lowered.
        pillarPositions = new int[LevelBase32.stepList.Length];

        rotationSpeedChanged = false;

        hotspot7 = LevelBase.regularHotspots(7);
        hotspot6 = LevelBase.regularHotspots(6);

        // Each brick's empty element is placed on the hotspot of its starting slot. The second
        // puzzle's bricks also start unusable until three back planks are broken.
        for (int i = 0; i < LevelBase32.empLeft_AList.Length; i++) {
            LevelBase.stateSet(LevelBase32.empLeft_AList[i], hotspot7[firstBrickPuzzleCurrent[i]].position, true);
            LevelBase32.left_AList[i].animateMaterialTo = -1;
        }
        for (int i = 0; i < LevelBase32.empLeft_BList.Length; i++) {
            LevelBase.stateSet(LevelBase32.empLeft_BList[i], hotspot7[secondBrickPuzzleCurrent[i]].position, true);
            LevelBase32.left_BList[i].usable = false;
            LevelBase32.left_BList[i].animateMaterialTo = -1;
        }
        for (int i = 0; i < LevelBase32.empLeft_CList.Length; i++) {
            LevelBase.stateSet(LevelBase32.empLeft_CList[i], hotspot6[thirdBrickPuzzleCurrent[i]].position, true);
            LevelBase32.left_CList[i].animateMaterialTo = -1;
        }

        LevelBase32.camTempleEnter.cameraType = CameraType.LookX100;
        LevelBase32.camLeftBridgePuzzle.cameraType = CameraType.LookX50;
        LevelBase32.camStep1.cameraType = CameraType.LookX360;
        LevelBase32.camStep2.cameraType = CameraType.LookX360;
        LevelBase32.camStep3.cameraType = CameraType.LookX360;
        LevelBase32.camStep4.cameraType = CameraType.LookX360;
        LevelBase32.camStep5.cameraType = CameraType.LookX360;
        LevelBase32.camStep6.cameraType = CameraType.LookX360;
        LevelBase32.camStep7.cameraType = CameraType.LookX360;
        LevelBase32.camStep8.cameraType = CameraType.LookX360;
        LevelBase32.camStep9.cameraType = CameraType.LookX360;
        LevelBase32.camEnterRightDoorSteps.cameraType = CameraType.LookX50;
        LevelBase32.camEnterLeftStepFoward.cameraType = CameraType.LookX50;

        // These zooms, the window lever and the lever pickup start disabled and are enabled in
        // processEvent by the puzzle, plank and truckle steps that unlock them.
        LevelBase32.templeEnterZoom.usable = false;
        LevelBase32.enterRightZoom.usable = false;
        LevelBase32.enterRightDoorStepsZoom.usable = false;
        LevelBase32.enterLeftZoom.usable = false;
        LevelBase32.windowLever.usable = false;
        LevelBase32.item_leverPickup.usable = false;
        LevelBase32.stepZoom1.usable = false;
        LevelBase32.bridgeCrossDoorChestEnterZoom.usable = false;
        LevelBase32.bridgeCrossDoorGateZoom.usable = false;

        wheelPosition = Vector3.zero;
        initialWheelVector = Vector3.zero;
        lastAngleMove = 0;
        plankHits = 0;
        plankHitsBack = 0;

        // The portal pieces, the placed key and the placed lever stay hidden until the matching
        // item is used; note3 becomes usable once the key rotators are solved.
        LevelBase32.Portal.usable = false;
        LevelBase32.prednji.visible = false;
        LevelBase32.zadnji.visible = false;
        LevelBase32.item_portalKeyPlaced.visible = false;
        LevelBase32.item_leverPlace.visible = false;
        LevelBase32.note3.usable = false;

        // Each rotator and the wheel is bound to a rotation axis with RepeatMode.Repeat; the
        // right_C truckles use the forward axis and take drag priority.
        for (int i = 0; i < LevelBase32.frontDoor_rotList.Length; i++) {
            CameraControls.setElementAxis(LevelBase32.frontDoor_rotList[i], Vector3.up, RepeatMode.Repeat);
        }
        for (int i = 0; i < LevelBase32.right_AList.Length; i++) {
            CameraControls.setElementAxis(LevelBase32.right_AList[i], Vector3.up, RepeatMode.Repeat);
        }
        for (int i = 0; i < LevelBase32.right_BList.Length; i++) {
            CameraControls.setElementAxis(LevelBase32.right_BList[i], Vector3.up, RepeatMode.Repeat);
        }
        for (int i = 0; i < LevelBase32.right_CList.Length; i++) {
            CameraControls.setElementAxis(LevelBase32.right_CList[i], Vector3.forward, RepeatMode.Repeat);
            LevelBase32.right_CList[i].dragPriority = true;
        }
        for (int i = 0; i < LevelBase32.keyRotList.Length; i++) {
            CameraControls.setElementAxis(LevelBase32.keyRotList[i], Vector3.up, RepeatMode.Repeat);
        }

        CameraControls.setElementAxis(LevelBase32.wheelLever, Vector3.forward, RepeatMode.Repeat);

        // Looked up by scene object name, so a renamed object makes Find return null and the
        // GetComponent call throw.
        pParticlesSand1 = GameObject.Find("FallingSand2").GetComponent<ParticleSystem>();
        pParticlesSand2 = GameObject.Find("FallingSand2 (1)").GetComponent<ParticleSystem>();
        pParticlesSand3 = GameObject.Find("FallingSand2 (2)").GetComponent<ParticleSystem>();
        pParticlesSand5 = GameObject.Find("FallingSand2 (4)").GetComponent<ParticleSystem>();
        pParticlesSand6 = GameObject.Find("FallingSand2 (5)").GetComponent<ParticleSystem>();

        LevelBase32.note3Lid.soundSlide = new Sound(AudioLib.stoneCaseSlide, false, 50f, 70f, 1f);
        LevelBase32.keyRot1.soundSlide = new Sound(AudioLib.gear, false, 50f, 70f, 1f);
        LevelBase32.keyRot2.soundSlide = new Sound(AudioLib.gear, false, 50f, 70f, 1f);
        LevelBase32.frontDoor_rot1.soundSlide = new Sound(AudioLib.gear, false, 50f, 70f, 1f);
        LevelBase32.frontDoor_rot2.soundSlide = new Sound(AudioLib.gear, false, 50f, 70f, 1f);
        LevelBase32.frontDoor_rot3.soundSlide = new Sound(AudioLib.gear, false, 50f, 70f, 1f);
        LevelBase32.frontDoor.soundSlide = new Sound(AudioLib.hugeStoneSlide, false, 50f, 70f, 1f);
        LevelBase32.pickaxeLid.soundSlide = new Sound(AudioLib.stoneCaseSlide, false, 50f, 70f, 1f);
        LevelBase32.hallRightDoor.soundSlide = new Sound(AudioLib.hugeStoneSlide, false, 50f, 70f, 1f);
        LevelBase32.right_A1.soundSlide = new Sound(AudioLib.gear, false, 50f, 70f, 1f);
        LevelBase32.right_A2.soundSlide = new Sound(AudioLib.gear, false, 50f, 70f, 1f);
        LevelBase32.right_A3.soundSlide = new Sound(AudioLib.gear, false, 50f, 70f, 1f);
        foreach (Element element in LevelBase32.left_AList) { element.soundSlide = new Sound(AudioLib.stoneSlide, false, 50f, 70f, 1f); }
        foreach (Element element in LevelBase32.left_BList) { element.soundSlide = new Sound(AudioLib.stoneSlide, false, 50f, 70f, 1f); }
        foreach (Element element in LevelBase32.left_CList) { element.soundSlide = new Sound(AudioLib.stoneSlide, false, 50f, 70f, 1f); }
        LevelBase32.hallLeftDoor.soundSlide = new Sound(AudioLib.hugeStoneSlide, false, 50f, 70f, 1f);
        foreach (Element element in LevelBase32.woodList) { element.soundActivate = new Sound(AudioLib.woodPartDrop, false, 50f, 70f, 1f); }
        LevelBase32.windowLever.soundSlide = new Sound(AudioLib.stoneSlide, false, 50f, 70f, 1f);
        LevelBase32.windowsLid.soundActivate = new Sound(AudioLib.windowsOpen, false, 50f, 70f, 1f);
        LevelBase32.leftBridgeDoor.soundSlide = new Sound(AudioLib.hugeStoneSlide, false, 50f, 70f, 1f);
        foreach (Element element in LevelBase32.right_BList) { element.soundSlide = new Sound(AudioLib.gear, false, 50f, 70f, 1f); }
        LevelBase32.rightStairwayDoor.soundSlide = new Sound(AudioLib.hugeStoneSlide, false, 50f, 70f, 1f);
        foreach (Element element in LevelBase32.right_CList) { element.soundSlide = new Sound(AudioLib.gear, false, 50f, 70f, 1f); }
        foreach (Element element in LevelBase32.stepList) { element.soundSlide = new Sound(AudioLib.stonePillarWaterLoop, false, 100f, 250f, 1f); }
        LevelBase32.portalDoor.soundSlide = new Sound(AudioLib.hugeStoneSlide, false, 50f, 300f, 1f);
        LevelBase32.portalKeyDoor.soundSlide = new Sound(AudioLib.hugeStoneSlide, false, 50f, 300f, 1f);
        LevelBase32.item_leverPlace.soundActivate = new Sound(AudioLib.smallStoneInsert, false, 50f, 70f, 1f);
        LevelBase32.wheelLever.soundSlide = new Sound(AudioLib.stoneSlide, false, 50f, 70f, 1f);
        LevelBase32.keyBox.soundSlide = new Sound(AudioLib.stoneCaseSlide, false, 50f, 70f, 1f);

        // Every unordered pair of the nine step cameras gets a stone walking sound: 9 * 8 / 2 = 36
        // pairs.
        Element[] stepCams = { LevelBase32.camStep1, LevelBase32.camStep2, LevelBase32.camStep3,
                              LevelBase32.camStep4, LevelBase32.camStep5, LevelBase32.camStep6,
                              LevelBase32.camStep7, LevelBase32.camStep8, LevelBase32.camStep9
        };

        List<CameraPairSound> cameraPairSounds = new List<CameraPairSound>();

        for (int i = 0; i < stepCams.Length; i++) {
            for (int j = i + 1; j < stepCams.Length; j++) {
                cameraPairSounds.Add(new CameraPairSound(stepCams[i], stepCams[j], new Sound(AudioLib.stoneWalk, true, 50f, 70f, 1f)));
            }
        }

        // The pairs below list single camera moves with their own walking or running sound, 19 in
        // all, for 55 pairs in total.
        cameraPairSounds.Add(new CameraPairSound(null, LevelBase32.camMain, new Sound(AudioLib.grassWalk, true, 50f, 70f, 1f)));
        cameraPairSounds.Add(new CameraPairSound(LevelBase32.camMain, LevelBase32.camFrontDoor, new Sound(AudioLib.grassWalk, true, 50f, 70f, 1f)));
        cameraPairSounds.Add(new CameraPairSound(LevelBase32.camFrontDoor, LevelBase32.camTempleEnter, new Sound(AudioLib.grassRun, true, 50f, 70f, 1f)));

        cameraPairSounds.Add(new CameraPairSound(LevelBase32.camTempleEnter, LevelBase32.camTempleHallwayDoorLeft, new Sound(AudioLib.grassWalk, true, 50f, 70f, 1f)));
        cameraPairSounds.Add(new CameraPairSound(LevelBase32.camTempleEnter, LevelBase32.camTempleHallwayHint, new Sound(AudioLib.grassWalk, true, 50f, 70f, 1f)));
        cameraPairSounds.Add(new CameraPairSound(LevelBase32.camTempleEnter, LevelBase32.camTempleHallwayDoorRight, new Sound(AudioLib.grassWalk, true, 50f, 70f, 1f)));
        cameraPairSounds.Add(new CameraPairSound(LevelBase32.camTempleHallwayDoorRight, LevelBase32.camEnterRightDoors, new Sound(AudioLib.stoneRun, true, 50f, 70f, 1f)));

        cameraPairSounds.Add(new CameraPairSound(LevelBase32.camTempleHallwayDoorLeft, LevelBase32.camEnterLeft, new Sound(AudioLib.grassWalk, true, 50f, 70f, 1f)));
        cameraPairSounds.Add(new CameraPairSound(LevelBase32.camEnterLeft, LevelBase32.camLeftRocksLever, new Sound(AudioLib.grassWalk, true, 50f, 70f, 1f)));
        cameraPairSounds.Add(new CameraPairSound(LevelBase32.camEnterLeft, LevelBase32.camEnterLeftCorner, new Sound(AudioLib.grassWalk, true, 50f, 70f, 1f)));
        cameraPairSounds.Add(new CameraPairSound(LevelBase32.camEnterLeftCorner, LevelBase32.camEnterLeftStepFoward, new Sound(AudioLib.grassRun, true, 50f, 70f, 1f)));
        cameraPairSounds.Add(new CameraPairSound(LevelBase32.camEnterLeftStepFoward, LevelBase32.camLeftBridgePuzzle, new Sound(AudioLib.grassWalk, true, 50f, 70f, 1f)));
        cameraPairSounds.Add(new CameraPairSound(LevelBase32.camEnterLeftStepFoward, LevelBase32.camLeftPuzzleHint, new Sound(AudioLib.grassWalk, true, 50f, 70f, 1f)));
        cameraPairSounds.Add(new CameraPairSound(LevelBase32.camLeftPuzzleHint, LevelBase32.camLeftPuzzleFoward, new Sound(AudioLib.grassWalk, true, 50f, 70f, 1f)));

        cameraPairSounds.Add(new CameraPairSound(LevelBase32.camEnterRightDoors, LevelBase32.camEnterRightDoorSteps, new Sound(AudioLib.stoneWalk, true, 50f, 70f, 1f)));

        cameraPairSounds.Add(new CameraPairSound(LevelBase32.camLeftBridgePuzzle, LevelBase32.camStep1, new Sound(AudioLib.stoneWalk, true, 50f, 70f, 1f)));
        cameraPairSounds.Add(new CameraPairSound(LevelBase32.camStep6, LevelBase32.camBridgeCrossDoorChest, new Sound(AudioLib.grassWalk, true, 50f, 70f, 1f)));
        cameraPairSounds.Add(new CameraPairSound(LevelBase32.camBridgeCrossDoorChest, LevelBase32.camBridgeCrossDoorChestEnter, new Sound(AudioLib.grassWalk, true, 50f, 70f, 1f)));
        cameraPairSounds.Add(new CameraPairSound(LevelBase32.camStep8, LevelBase32.camBridgeCrossDoorGate, new Sound(AudioLib.grassWalk, true, 50f, 70f, 1f)));

        LevelBase.initMovementSounds(cameraPairSounds.ToArray());

        LevelBase.registerPortalSounds(LevelBase32.Portal, LevelBase32.item_portalKeyPlaced, LevelBase32.prednji);

        CameraControls.pushCamera(LevelBase32.camMain, null);
    }

    /// <summary>
    /// Handles one interaction event. Move and DragEnd turn drags into rotator speeds or element
    /// offsets, with DragEnd committing them; Up handles clicks for navigation, brick pushes,
    /// pickaxe hits and items; Update advances everything by LevelTime.deltaTime and tests the
    /// puzzles.
    /// </summary>
    public static void processEvent(InteractionEventType type) {
        if (type == InteractionEventType.Move || type == InteractionEventType.DragEnd) {
            // The camera on top of the stack picks which rotator set a drag applies to, so focused
            // rotators of another view are ignored.
            Element reference = CameraControls.cameraStack[CameraControls.cameraStack.Count - 1].reference;
            bool commit = type == InteractionEventType.DragEnd;
            // Half the drag distance becomes the speed before rotateTruckle clamps it; for example
            // a vertical drag of -6 gives -6 * -0.5 = 3, which is clamped to 2.
            float scale = 0.5f;
            if (reference == LevelBase32.camFrontDoor) {
                for (int i = 0; i < LevelBase32.frontDoor_rotList.Length; i++) {
                    if (LevelBase32.frontDoor_rotList[i].focused) {
                        rotateTruckle(LevelBase32.frontDoor_rotList[i], CameraControls.difference.y * -scale, commit, ref frontRotSpeeds[i], ref frontRotDirections[i]);
                    }
                }
            }
            if (reference == LevelBase32.camTempleHallwayDoorRight) {
                for (int i = 0; i < LevelBase32.right_AList.Length; i++) {
                    if (LevelBase32.right_AList[i].focused) {
                        if (i == 1) {
                            rotateTruckle(LevelBase32.right_AList[i], CameraControls.difference.y * -scale, commit, ref firstRightRotSpeeds[i], ref firstRightRotDirections[i]);
                        } else {
                            rotateTruckle(LevelBase32.right_AList[i], CameraControls.difference.x * -scale, commit, ref firstRightRotSpeeds[i], ref firstRightRotDirections[i], RotDir.Right, RotDir.Left);
                        }
                    }
                }
            }
            if (reference == LevelBase32.camEnterRightDoors) {
                for (int i = 0; i < LevelBase32.right_BList.Length; i++) {
                    if (LevelBase32.right_BList[i].focused) {
                        rotateTruckle(LevelBase32.right_BList[i], CameraControls.difference.y * -scale, commit, ref secondRightRotSpeeds[i], ref secondRightRotDirections[i]);
                    }
                }
            }
            if (reference == LevelBase32.camEnterRightDoorSteps) {
                if (LevelBase32.right_C1.focused) {
                    // Each truckle release sets rotationSpeedChanged so the ranks and pillars are
                    // rebuilt; a Move alone only changes the speed.
                    rotateTruckle(LevelBase32.right_C1, CameraControls.difference.y * -scale, commit, ref truckleRotSpeeds[0], ref truckleRotDirections[0]);
                    if (commit) {
                        rotationSpeedChanged = true;
                    }
                }
                if (LevelBase32.right_C2.focused) {
                    // The drag is projected onto the diagonal, so unitSum * mag equals dx + dy. For
                    // example, dx = 3 and dy = 4 give mag 5, unitSum 1.4, and 0.5 * 7 = 3.5, which
                    // is then clamped to 2.
                    float mag = Mathf.Pow(Mathf.Pow(CameraControls.difference.x, 2) + Mathf.Pow(CameraControls.difference.y, 2), 0.5f);
                    // A zero-length drag gives zero speed instead of dividing by zero.
                    float unitSum = (mag != 0) ? CameraControls.difference.y / mag + CameraControls.difference.x / mag : 0;
                    rotateTruckle(LevelBase32.right_C2, scale * unitSum * mag, commit, ref truckleRotSpeeds[1], ref truckleRotDirections[1], RotDir.DownLeft, RotDir.UpRight);
                    if (commit) {
                        rotationSpeedChanged = true;
                    }
                }
                if (LevelBase32.right_C3.focused) {
                    // Unlike the other horizontal drags this value is not negated, and a positive
                    // speed counts as Left.
                    rotateTruckle(LevelBase32.right_C3, CameraControls.difference.x * scale, commit, ref truckleRotSpeeds[2], ref truckleRotDirections[2], RotDir.Left, RotDir.Right);
                    if (commit) {
                        rotationSpeedChanged = true;
                    }
                }
            }
            // The pickaxe lid and the window lever follow vertical drags from any camera; Update
            // decides when they count as opened.
            if (LevelBase32.pickaxeLid.focused) {
                LevelBase.stateOffset(LevelBase32.pickaxeLid, CameraControls.difference.y * 0.5f, commit);
            }
            if (LevelBase32.windowLever.focused) {
                LevelBase.stateOffset(LevelBase32.windowLever, CameraControls.difference.y * -0.5f, commit);
            }
            // The wheel responds only after the lever has been placed. Only negative results from
            // dragRotate move it, so turning the other way does nothing, and the key box follows
            // the wheel until it is stamped, on the first drag event where its state reaches 0.45.
            if (LevelBase32.wheelLever.focused || LevelBase32.item_leverPlace.focused) {
                if (LevelBase32.item_leverPlace.visible) {
                    float difference = LevelBase.dragRotate(type, LevelBase32.wheelLever, false, 1f, 20f);
                    if (difference < 0) {
                        if (!LevelBase.wasStamped(LevelBase32.keyBox)) {
                            LevelBase.stateOffset(LevelBase32.keyBox, LevelBase32.keyBox.current - difference, commit);
                        }
                        LevelBase.stateOffset(LevelBase32.wheelLever, LevelBase32.wheelLever.current - difference, commit);
                    }

                    if (LevelBase32.keyBox.current >= 0.45) {
                        LevelBase.stampNow(LevelBase32.keyBox, 1f, 0f);
                    }
                }
            }
            // Key rotators take drags only after the portal key is placed; a positive speed counts
            // as Right.
            if (LevelBase32.item_portalKeyPlaced.visible) {
                for (int i = 0; i < LevelBase32.keyRotList.Length; i++) {
                    if (LevelBase32.keyRotList[i].focused) {
                        rotateTruckle(LevelBase32.keyRotList[i], CameraControls.difference.x * -scale, commit, ref secretRotSpeeds[i], ref secretRotDirections[i], RotDir.Right, RotDir.Left);
                    }
                }
            }
        }

        // Each focused check below runs on its own, and door zooms wait until their door has
        // stopped animating.
        if (type == InteractionEventType.Up) {
            if (LevelBase32.frontDoorZoom.focused) {
                CameraControls.pushCamera(LevelBase32.camFrontDoor, null);
            }
            if (LevelBase32.templeEnterZoom.focused && !LevelBase.isAnimating(LevelBase32.frontDoor)) {
                CameraControls.pushCamera(LevelBase32.camTempleEnter, null);
            }
            if (LevelBase32.templeHallwayDoorLeftZoom.focused) {
                CameraControls.pushCamera(LevelBase32.camTempleHallwayDoorLeft, null);
            }
            if (LevelBase32.templeHallwayDoorRightZoom.focused) {
                CameraControls.pushCamera(LevelBase32.camTempleHallwayDoorRight, null);
            }
            if (LevelBase32.templeHallwayHintZoom.focused) {
                CameraControls.pushCamera(LevelBase32.camTempleHallwayHint, null);
            }
            if (LevelBase32.enterRightZoom.focused && !LevelBase.isAnimating(LevelBase32.hallRightDoor)) {
                CameraControls.pushCamera(LevelBase32.camEnterRightDoors, LevelBase32.camEnterRightDoorVia1);
            }
            if (LevelBase32.enterRightDoorStepsZoom.focused && !LevelBase.isAnimating(LevelBase32.rightStairwayDoor)) {
                CameraControls.pushCamera(LevelBase32.camEnterRightDoorSteps, null);
            }
            if (LevelBase32.enterLeftZoom.focused && !LevelBase.isAnimating(LevelBase32.hallLeftDoor)) {
                CameraControls.pushCamera(LevelBase32.camEnterLeft, null);
            }
            if (LevelBase32.stepZoomBack.focused) {
                // Going back to the bridge view uses the same extra camera settings as the step
                // cameras.
                CameraControls.pushCamera(LevelBase32.camLeftBridgePuzzle, null, 1.5f, true, true);
            }
            if (LevelBase32.enterLeftCornerZoom.focused) {
                CameraControls.pushCamera(LevelBase32.camEnterLeftCorner, null);
            }
            if (LevelBase32.leftRocksLeverZoom.focused) {
                CameraControls.pushCamera(LevelBase32.camLeftRocksLever, null);
            }
            if (LevelBase32.enterLeftStepFowardZoom.focused) {
                CameraControls.pushCamera(LevelBase32.camEnterLeftStepFoward, null);
            }
            if (LevelBase32.leftPuzzleHintZoom.focused) {
                CameraControls.pushCamera(LevelBase32.camLeftPuzzleHint, null);
            }
            if (LevelBase32.leftPuzzleFowardZoom.focused) {
                CameraControls.pushCamera(LevelBase32.camLeftPuzzleFoward, null);
            }
            if (LevelBase32.leftBridgePuzzleZoom.focused) {
                CameraControls.pushCamera(LevelBase32.camLeftBridgePuzzle, null);
            }
            if (LevelBase32.bridgeCrossDoorChestZoom.focused) {
                CameraControls.pushCamera(LevelBase32.camBridgeCrossDoorChest, null);
            }
            if (LevelBase32.bridgeCrossDoorChestEnterZoom.focused) {
                CameraControls.pushCamera(LevelBase32.camBridgeCrossDoorChestEnter, null);
            }
            if (LevelBase32.bridgeCrossDoorGateZoom.focused) {
                CameraControls.pushCamera(LevelBase32.camBridgeCrossDoorGate, null);
            }
            // A step camera can be reached only while its pillar is raised and the left bridge
            // door is not animating.
            for (int i = 0; i < LevelBase32.stepZoomList.Length; i++) {
                if (LevelBase32.stepZoomList[i].focused && pillarPositions[i] == 1 && !LevelBase.isAnimating(LevelBase32.leftBridgeDoor)) {
                    CameraControls.pushCamera(LevelBase32.camStepList[i], null, 1.5f, true, true);
                }
            }

            Element reference = CameraControls.cameraStack[CameraControls.cameraStack.Count - 1].reference;
            if (LevelBase32.item_pickaxe.focused) {
                CameraControls.takeItem(Items.Pickaxe, true);
                LevelBase.solveQuest("GetAxe");
            }
            // Bricks accept a click only from their camera, before the door opens and while no
            // brick is away from its slot. Clicking brick i at slot s moves it to slot 0 and
            // shifts the bricks in slots 0 to s-1 up by one: with slots {0,1,2,3,...}, clicking
            // brick 3 gives {1,2,3,0,...}. A brick already at slot 0 is ignored.
            if (reference == LevelBase32.camTempleHallwayDoorLeft && !LevelBase.wasStamped(LevelBase32.hallLeftDoor) && CountMovingBricks(LevelBase32.empLeft_AList, hotspot7, firstBrickPuzzleCurrent) == 0) {
                for (int i = 0; i < LevelBase32.left_AList.Length; i++) {
                    if (LevelBase32.left_AList[i].focused && firstBrickPuzzleCurrent[i] != 0) {
                        for (int j = 0; j < firstBrickPuzzleCurrent.Length; j++) {
                            if (firstBrickPuzzleCurrent[j] < firstBrickPuzzleCurrent[i]) {
                                firstBrickPuzzleCurrent[j]++;
                            }
                        }
                        pushBrick(i, 0, LevelBase32.empLeftPush_AList, LevelBase32.left_AList, firstBrickPuzzleCurrent);
                    }
                }
            }
            // The second puzzle sends the clicked brick to the last slot and moves each brick
            // above its slot down by one: from {0,6,2,4,3,5,1,7}, clicking brick 1 (slot 6) gives
            // {0,7,2,4,3,5,1,6}. A brick already in the last slot keeps it but is still pushed.
            if (reference == LevelBase32.camLeftPuzzleFoward && !LevelBase.wasStamped(LevelBase32.leverLid) && CountMovingBricks(LevelBase32.empLeft_BList, hotspot7, secondBrickPuzzleCurrent) == 0) {
                for (int i = 0; i < LevelBase32.empLeft_BList.Length; i++) {
                    if (LevelBase32.left_BList[i].focused) {
                        for (int j = 0; j < secondBrickPuzzleCurrent.Length; j++) {
                            if (secondBrickPuzzleCurrent[j] > secondBrickPuzzleCurrent[i]) {
                                secondBrickPuzzleCurrent[j]--;
                            }
                        }
                        pushBrick(i, LevelBase32.left_BList.Length - 1, LevelBase32.empLeftPush_BList, LevelBase32.left_BList, secondBrickPuzzleCurrent);
                    }
                }
            }
            // Same move-to-front rule as the first puzzle, over the slots of hotspot6.
            if (reference == LevelBase32.camLeftBridgePuzzle && !LevelBase.wasStamped(LevelBase32.leftBridgeDoor) && CountMovingBricks(LevelBase32.empLeft_CList, hotspot6, thirdBrickPuzzleCurrent) == 0) {
                for (int i = 0; i < LevelBase32.left_CList.Length; i++) {
                    if (LevelBase32.left_CList[i].focused && thirdBrickPuzzleCurrent[i] != 0) {
                        for (int j = 0; j < thirdBrickPuzzleCurrent.Length; j++) {
                            if (thirdBrickPuzzleCurrent[j] < thirdBrickPuzzleCurrent[i]) {
                                thirdBrickPuzzleCurrent[j]++;
                            }
                        }
                        pushBrick(i, 0, LevelBase32.empLeftPush_CList, LevelBase32.left_CList, thirdBrickPuzzleCurrent);
                    }
                }
            }
            // Each pickaxe hit breaks its planks, plays the chop and disables the zone; the third
            // front hit enables the window lever.
            if (LevelBase32.rocksHitZone2.focused && LevelBase.usingItem((int)Items.Pickaxe)) {
                plankHits++;
                LevelBase.stampNow(LevelBase32.wood4, 1f, 0f);
                LevelBase.stampNow(LevelBase32.wood5, 1f, 0f);
                LevelBase32.rocksHitZone2.usable = false;
                if (plankHits == 3) { LevelBase32.windowLever.usable = true; }
                AudioPlayer.play2D(new Sound(AudioLib.axeChop, false, 50f, 70f, 1f));
            }
            if (LevelBase32.rocksHitZone1.focused && LevelBase.usingItem((int)Items.Pickaxe)) {
                plankHits++;
                LevelBase.stampNow(LevelBase32.wood3, 1f, 0f);
                LevelBase32.rocksHitZone1.usable = false;
                if (plankHits == 3) { LevelBase32.windowLever.usable = true; }
                AudioPlayer.play2D(new Sound(AudioLib.axeChop, false, 50f, 70f, 1f));
            }
            if (LevelBase32.rocksHitZone3.focused && LevelBase.usingItem((int)Items.Pickaxe)) {
                plankHits++;
                LevelBase.stampNow(LevelBase32.wood1, 1f, 0f);
                LevelBase.stampNow(LevelBase32.wood2, 1f, 0f);
                pParticlesSand1.Play();
                LevelBase32.rocksHitZone3.usable = false;
                if (plankHits == 3) { LevelBase32.windowLever.usable = true; }
                AudioPlayer.play2D(new Sound(AudioLib.axeChop, false, 50f, 70f, 1f));
            }
            // The back zones are counted separately, and their third hit makes the second puzzle's
            // bricks clickable.
            if (LevelBase32.rocksHitZone4.focused && LevelBase.usingItem((int)Items.Pickaxe)) {
                plankHitsBack++;
                LevelBase.stampNow(LevelBase32.wood6, 1f, 0f);
                LevelBase.stampNow(LevelBase32.wood7, 1f, 0f);
                LevelBase32.rocksHitZone4.usable = false;
                if (plankHitsBack == 3) { foreach (Element element in LevelBase32.left_BList) { element.usable = true; } }
                AudioPlayer.play2D(new Sound(AudioLib.axeChop, false, 50f, 70f, 1f));
            }
            if (LevelBase32.rocksHitZone5.focused && LevelBase.usingItem((int)Items.Pickaxe)) {
                plankHitsBack++;
                LevelBase.stampNow(LevelBase32.wood10, 1f, 0f);
                LevelBase32.rocksHitZone5.usable = false;
                if (plankHitsBack == 3) { foreach (Element element in LevelBase32.left_BList) { element.usable = true; } }
                AudioPlayer.play2D(new Sound(AudioLib.axeChop, false, 50f, 70f, 1f));
            }
            if (LevelBase32.rocksHitZone6.focused && LevelBase.usingItem((int)Items.Pickaxe)) {
                plankHitsBack++;
                LevelBase.stampNow(LevelBase32.wood8, 1f, 0f);
                LevelBase.stampNow(LevelBase32.wood9, 1f, 0f);
                LevelBase.stampNow(LevelBase32.wood11, 1f, 0f);
                LevelBase32.rocksHitZone6.usable = false;
                if (plankHitsBack == 3) { foreach (Element element in LevelBase32.left_BList) { element.usable = true; } }
                AudioPlayer.play2D(new Sound(AudioLib.axeChop, false, 50f, 70f, 1f));
            }
            if (LevelBase32.item_leverPickup.focused) {
                CameraControls.takeItem(Items.Lever, true);
                LevelBase.solveQuest("GetHandleForRotator");
            }
            // Using the lever item on the wheel consumes it and shows the placed lever, which
            // unlocks wheel dragging.
            if (LevelBase32.wheelLever.hit && LevelBase.usingItem((int)Items.Lever)) {
                CameraControls.removeUsedItem();
                LevelBase32.item_leverPlace.visible = true;
            }
            // The key can be taken only after turning the wheel has stamped the key box.
            if (LevelBase32.item_gateKeyPickup.focused && LevelBase.wasStamped(LevelBase32.keyBox)) {
                CameraControls.takeItem(Items.PortalKey, true);
                LevelBase.solveQuest("GetPortalKey");
            }
            // Placing the key consumes it, shows the portal pieces and the placed key, which also
            // enables the key rotators, and hides the hit zone so it cannot be used again.
            if (LevelBase.usingItem((int)Items.PortalKey) && LevelBase32.portalKeyHit.hit) {
                CameraControls.removeUsedItem();
                LevelBase32.item_portalKeyPlaced.visible = true;
                LevelBase32.prednji.visible = true;
                LevelBase32.zadnji.visible = true;
                LevelBase.solveQuest("UsePortalKey");
                LevelBase32.portalKeyHit.visible = false;
            }
            // Clicking either shown portal piece ends the level.
            if (LevelBase32.prednji.focused || LevelBase32.zadnji.focused) {
                CameraControls.finishLevel(LevelBase32.camPortalFinish);
            }
        }
        // Per-frame work. Each brick puzzle animates and, when no brick is away from its slot,
        // tests its patterns; a solved puzzle stamps its door or lid, which ends further animation
        // and clicks for it.
        if (type == InteractionEventType.Update) {
            // UpdateBrickPuzzle runs first and returns the count from before this frame's
            // movement; IsBrickPuzzleSolved is evaluated only when that count is 0.
            if (!LevelBase.wasStamped(LevelBase32.hallLeftDoor) && UpdateBrickPuzzle(
                LevelBase32.empLeftPush_AList, LevelBase32.empLeft_AList, LevelBase32.left_AList, hotspot7, 0, firstBrickPuzzleCurrent) == 0
                && IsBrickPuzzleSolved(firstBrickPuzzleCurrent, firstBrickPuzzleGroup, firstBrickPuzzleCorrect)) {
                LevelBase.stampNow(LevelBase32.hallLeftDoor, 1f, 0);
                LevelBase.solveQuest("BrickPuzzle1");
                pParticlesSand2.Play();
                LevelBase32.enterLeftZoom.usable = true;
                CameraControls.showActionCamera(LevelBase32.camTempleHallwayDoorLeft, 0.2f);
            }
            // This puzzle pushes bricks to slot 7, so 7 is its destination index; solving it opens
            // the lever lid and lets the lever be picked up, without a quest.
            if (!LevelBase.wasStamped(LevelBase32.leverLid) && UpdateBrickPuzzle(
                LevelBase32.empLeftPush_BList, LevelBase32.empLeft_BList, LevelBase32.left_BList, hotspot7, 7, secondBrickPuzzleCurrent) == 0
                && IsBrickPuzzleSolved(secondBrickPuzzleCurrent, secondBrickPuzzleGroup, secondBrickPuzzleCorrect)) {
                LevelBase.stampNow(LevelBase32.leverLid, 1f, 0f);
                LevelBase32.item_leverPickup.usable = true;
            }
            if (!LevelBase.wasStamped(LevelBase32.leftBridgeDoor) && UpdateBrickPuzzle(
                LevelBase32.empLeftPush_CList, LevelBase32.empLeft_CList, LevelBase32.left_CList, hotspot6, 0, thirdBrickPuzzleCurrent) == 0
                && IsBrickPuzzleSolved(thirdBrickPuzzleCurrent, thirdBrickPuzzleGroup, thirdBrickPuzzleCorrect)) {
                LevelBase.stampNow(LevelBase32.leftBridgeDoor, 1f, 0);
                LevelBase.solveQuest("BrickPuzzle3");
                pParticlesSand6.Play();
                LevelBase32.stepZoom1.usable = true;
                CameraControls.showActionCamera(LevelBase32.camLeftBridgePuzzleAction, 1f);
            }
            // Each rotation puzzle is advanced and checked only until its door is stamped, so its
            // rotators stop turning once it is solved. The quest is solved only when stampNow
            // returns true.
            if (!LevelBase.wasStamped(LevelBase32.frontDoor) && HandleRotationPuzzle(LevelBase32.frontDoor_rotList, frontRotSpeeds, frontRotDirections, frontRotCorrectDirections, frontRotCorrectSpeedLevels)) {
                CameraControls.showActionCamera(LevelBase32.camFrontDoor, 0.2f);
                if (LevelBase.stampNow(LevelBase32.frontDoor, 1f, 0)) {
                    LevelBase.solveQuest("RotationPuzzle1");
                }
                LevelBase32.templeEnterZoom.usable = true;
            }
            if (!LevelBase.wasStamped(LevelBase32.hallRightDoor) && HandleRotationPuzzle(LevelBase32.right_AList, firstRightRotSpeeds, firstRightRotDirections, firstRightRotCorrectDirections, firstRightRotCorrectSpeedLevels)) {
                if (LevelBase.stampNow(LevelBase32.hallRightDoor, 1f, 0)) {
                    LevelBase.solveQuest("RotationPuzzle2");
                }
                CameraControls.showActionCamera(LevelBase32.camTempleHallwayDoorRight, 0.2f);
                pParticlesSand3.Play();
                LevelBase32.enterRightZoom.usable = true;
            }
            if (!LevelBase.wasStamped(LevelBase32.rightStairwayDoor) && HandleRotationPuzzle(LevelBase32.right_BList, secondRightRotSpeeds, secondRightRotDirections, secondRightRotCorrectDirections, secondRightRotCorrectSpeedLevels)) {
                if (LevelBase.stampNow(LevelBase32.rightStairwayDoor, 1f, 0)) {
                    LevelBase.solveQuest("RotationPuzzle3");
                }
                pParticlesSand5.Play();
                LevelBase32.enterRightDoorStepsZoom.usable = true;
                CameraControls.showActionCamera(LevelBase32.camEnterRightDoors, 0.2f);
            }
            // Truckles turn every frame at their stored speeds, including frames where the pillars
            // are rebuilt.
            for (int i = 0; i < LevelBase32.right_CList.Length; i++) {
                LevelBase.stateOffset(LevelBase32.right_CList[i], truckleRotSpeeds[i] * LevelTime.deltaTime, true);
            }
            // In a frame where a truckle was released the ranks and pillars are rebuilt; pillars
            // and doors move again from the next frame on.
            if (rotationSpeedChanged) {
                UpdatePillarPositions();
                rotationSpeedChanged = false;
            } else {
                float pillarSpeed = 0.9f;
                float portalDoorSpeed = 0.7f;
                for (int i = 0; i < pillarPositions.Length; i++) {
                    // Raised pillars move up at 0.9 per second and the rest move down at the same
                    // rate.
                    int direction = pillarPositions[i] == 1 ? 1 : -1;
                    LevelBase.stateOffset(LevelBase32.stepList[i], direction * pillarSpeed * LevelTime.deltaTime, true);
                }
                // The gate door opens while all truckles turn, the second is fastest and turns
                // DownLeft, and closes otherwise, both at 0.7 per second; its zoom is usable only
                // in that state. The chest door below needs the second truckle slowest and turning
                // UpRight, so the two conditions cannot hold together and at most one door opens
                // in a frame.
                if (!truckleRotSpeedOrders.Any(o => o == -1) && truckleRotSpeedOrders[1] == 2 && truckleRotDirections[1] == (int)RotDir.DownLeft) {
                    LevelBase32.bridgeCrossDoorGateZoom.usable = true;
                    LevelBase.stateOffset(LevelBase32.portalDoor, portalDoorSpeed * LevelTime.deltaTime, true);
                } else {
                    LevelBase32.bridgeCrossDoorGateZoom.usable = false;
                    LevelBase.stateOffset(LevelBase32.portalDoor, -portalDoorSpeed * LevelTime.deltaTime, true);
                }
                if (!truckleRotSpeedOrders.Any(o => o == -1) && truckleRotSpeedOrders[1] == 0 && truckleRotDirections[1] == (int)RotDir.UpRight) {
                    LevelBase32.bridgeCrossDoorChestEnterZoom.usable = true;
                    LevelBase.stateOffset(LevelBase32.portalKeyDoor, portalDoorSpeed * LevelTime.deltaTime, true);
                } else {
                    LevelBase32.bridgeCrossDoorChestEnterZoom.usable = false;
                    LevelBase.stateOffset(LevelBase32.portalKeyDoor, -portalDoorSpeed * LevelTime.deltaTime, true);
                }
            }

            // The pickaxe lid opens for good once it is released with its committed state above
            // 0.3, and then can no longer be dragged.
            if (!LevelBase32.pickaxeLid.focused && !LevelBase.wasStamped(LevelBase32.pickaxeLid) && LevelBase32.pickaxeLid.commited > 0.3f) {
                LevelBase.stampNow(LevelBase32.pickaxeLid, 1f, 0f);
                LevelBase32.pickaxeLid.usable = false;
            }
            // Releasing the window lever past 0.8 opens the windows, starts the light animation,
            // solves TurnOnLights and shows an action camera; the lever stamp keeps this from
            // repeating.
            if (!LevelBase32.windowLever.focused && !LevelBase.wasStamped(LevelBase32.windowLever) && LevelBase32.windowLever.commited > 0.8) {
                LevelBase.stampNow(LevelBase32.windowLever, 1f, 0f);
                LevelBase.stampNow(LevelBase32.windowsLid, 1f, 0f);
                LevelBase.stampNow(LevelBase32.lightAnim, 1f, 0f);
                LevelBase.solveQuest("TurnOnLights");
                CameraControls.showActionCamera(LevelBase32.camActionWindows, 1f);
            }
            if (!LevelBase32.wheelLever.focused && !LevelBase32.item_leverPlace.focused) {
                initialWheelVector = Vector3.zero;
                lastAngleMove = 0;
            }
            // The key rotators count only after the portal key is placed; solving them opens the
            // note3 lid and makes note3 usable.
            if (!LevelBase.wasStamped(LevelBase32.note3Lid) && LevelBase32.item_portalKeyPlaced.visible && HandleRotationPuzzle(LevelBase32.keyRotList, secretRotSpeeds, secretRotDirections, secretCorrectDirections, secretCorrectSpeedLevels)) {
                LevelBase.stampNow(LevelBase32.note3Lid, 1f, 0f);
                LevelBase32.note3.usable = true;
                CameraControls.showActionCamera(LevelBase32.camBridgeCrossDoorGate, 0.5f);
            }
        }
    }

    /// <summary>
    /// Ranks the truckles by absolute speed and rebuilds the raised pillars. IndexOf returns the
    /// first match, so ties go to the lowest index: speeds {1, 1, 1} make truckle 0 fastest (2),
    /// because the fastest test comes first, and the other two 1.
    /// </summary>
    private static void UpdatePillarPositions() {
        List<float> absSpeeds = truckleRotSpeeds.Select(x => Mathf.Abs(x)).ToList();
        int fastestIndex = absSpeeds.IndexOf(absSpeeds.Max());
        int slowestIndex = absSpeeds.IndexOf(absSpeeds.Min());
        for (int i = 0; i < truckleRotSpeeds.Length; i++) {
            // A stopped truckle gets -1 and the loop stops. Later entries keep their old ranks,
            // but a -1 already lowers every pillar and closes both doors, so those entries go
            // unread.
            if (truckleRotSpeeds[i] == 0) {
                truckleRotSpeedOrders[i] = -1;
                break;
            } else if (i == fastestIndex) {
                truckleRotSpeedOrders[i] = 2;
            } else if (i == slowestIndex) {
                truckleRotSpeedOrders[i] = 0;
            } else {
                truckleRotSpeedOrders[i] = 1;
            }
        }
        Debug.Log("" + truckleRotSpeedOrders[0] + " " + truckleRotSpeedOrders[1] + " " + truckleRotSpeedOrders[2]);
        // All pillars are lowered first, then the row picked by truckle 0 (when turning Up) and by
        // truckle 2 (when turning Right) is raised. Example: truckle 0 slowest and Up raises
        // pillars 1, 4 and 7; truckle 2 fastest and Right adds 3, 4 and 5, with pillar 4 in both.
        Array.Clear(pillarPositions, 0, pillarPositions.Length);
        if (!truckleRotSpeedOrders.Any(o => o == -1)) {
            if (truckleRotDirections[0] == (int)RotDir.Up) {
                foreach (int i in truckle0Pillars[truckleRotSpeedOrders[0]]) {
                    pillarPositions[i] = 1;
                }
            }
            if (truckleRotDirections[2] == (int)RotDir.Right) {
                foreach (int i in truckle2Pillars[truckleRotSpeedOrders[2]]) {
                    pillarPositions[i] = 1;
                }
            }
        }
    }

    /// <summary>
    /// Sets the rotator speed straight from the drag amount, clamped to plus or minus
    /// truckleMaxSpeed, on every drag event, and stores the direction only on commit. A positive
    /// speed records rotationTop and a zero or negative one rotationBottom, so releasing without
    /// movement stores the bottom direction with zero speed, which the puzzles and pillar ranks
    /// treat as stopped.
    /// </summary>
    private static void rotateTruckle(Element truckle, float difference, bool commit, ref float rotSpeeed, ref int rotDirection, RotDir rotationTop=RotDir.Up,  RotDir rotationBottom=RotDir.Down) {
        rotSpeeed = Mathf.Clamp(difference, -truckleMaxSpeed, truckleMaxSpeed);
        if (commit) {
            Debug.Log(rotSpeeed);
            if (rotSpeeed > 0) {
                rotDirection =  (int)rotationTop;
            } else {
                rotDirection = (int)rotationBottom;
            }
        }
    }

    /// <summary>
    /// Animates one brick puzzle for a frame and returns how many bricks were off their slots
    /// before this frame's movement. The pushed brick is the one whose slot equals
    /// clickedBrickDestIndex; the slots form a permutation, so FindIndex finds exactly one. Its
    /// push element runs from the 0.001 set by pushBrick past 0.5 at 2 per second, and only then do
    /// the bricks slide to their slots.
    /// </summary>
    private static int UpdateBrickPuzzle(Element[] empPushBrickList, Element[] empBrickList, Element[] brickList, Hotspot[] hotspots, int clickedBrickDestIndex, int[] brickCurrent) {
        int movedBrickIndex = Array.FindIndex(brickCurrent, o => o == clickedBrickDestIndex);
        int movingBricks = CountMovingBricks(empBrickList, hotspots, brickCurrent);
        for (int i = 0; i < empBrickList.Length; i++) {
            //Smooth movements
            float speed = 0.3f;
            // Other bricks wait until the pushed brick's push element passes 0.5, so the shove
            // plays before they shift, then slide at 0.3 per second.
            if (brickCurrent[i] != clickedBrickDestIndex) {
                if (empPushBrickList[movedBrickIndex].current > 0.5f) {
                    LevelBase.moveTowardsHotspot(empBrickList[i], hotspots[brickCurrent[i]], speed * LevelTime.deltaTime);
                }
                continue;
            } else {
                int selectedHotspotIndex = LevelBase.pickHotspotIndex(empBrickList[i], hotspots);
                float pushSpeed = 2f;
                // The pushed brick moves faster the more bricks are displaced: four displaced
                // bricks give 0.3 * 4 = 1.2 per second, and none give 0.
                float pushedBrickSpeed = speed * movingBricks;
                // Values at or below 0.0001 mean no push is under way.
                if (empPushBrickList[i].current>0.0001 && empPushBrickList[i].current <= 0.5f) {
                    LevelBase.stateOffset(empPushBrickList[i], pushSpeed * LevelTime.deltaTime, true);
                }
                if (empPushBrickList[i].current > 0.5f && selectedHotspotIndex == clickedBrickDestIndex) {
                    LevelBase.stateOffset(empPushBrickList[i], pushSpeed * LevelTime.deltaTime, true);
                    LevelBase.stampNow(brickList[i], -1, 0);
                }
                if (empPushBrickList[i].current > 0.5f) {
                    LevelBase.moveTowardsHotspot(empBrickList[i], hotspots[clickedBrickDestIndex], pushedBrickSpeed * LevelTime.deltaTime);
                }
            }
        }

        return movingBricks;
    }

    /// <summary>
    /// Starts a push: records the new slot, sets the push element just above the 0.0001 threshold
    /// that UpdateBrickPuzzle uses to start the shove, and stamps the brick. The caller must
    /// already have shifted the other bricks' slots.
    /// </summary>
    private static void pushBrick(int i, int destination, Element[] empPushList, Element[] brickList, int[] brickCurrent) {
        brickCurrent[i] = destination;
        LevelBase.stateSet(empPushList[i], 0.001f, true);
        LevelBase.stampNow(brickList[i], 1f, 0f);
    }

    /// <summary>
    /// Counts bricks whose empty element's selected hotspot differs from its assigned slot; 0 means
    /// every brick rests on its slot, which both gates new clicks and allows the solution check.
    /// </summary>
    private static int CountMovingBricks(Element[] empBrickList, Hotspot[] hotspots, int[] brickCurrent) {
        int counter = 0;
        for (int i = 0; i < empBrickList.Length; i++) {
            if (LevelBase.selectedHotspot(empBrickList[i], hotspots) != brickCurrent[i]) {
                counter++;
            }
        }
        return counter;
    }

    /// <summary>
    /// Checks each accepted pattern: brick j with group g at slot s matches when the pattern's
    /// entry at s equals g. A pattern fails at its first mismatch, and the puzzle is solved when
    /// any pattern matches every brick.
    /// </summary>
    private static bool IsBrickPuzzleSolved(int[] brickCurrent, int[] brickGroup, int[][] brickCorrect) {
        bool[] correctMatch = new bool[brickCorrect.Length];

        for (int i = 0; i < brickCorrect.Length; i++) {
            correctMatch[i] = true;
            for (int j = 0; j < brickCurrent.Length; j++) {
                if (brickGroup[j] != brickCorrect[i][brickCurrent[j]]) {
                    correctMatch[i] = false;
                    break;
                }
            }
        }

        return correctMatch.Any(x => x);
    }

    /// <summary>
    /// Advances every rotator by its speed for this frame, then reports a solution only when no
    /// rotator is focused, each has a non-zero speed and the right committed direction, the shared
    /// timer check passes and the speed ranks match. A focused rotator resets and restarts the
    /// timer in each frame it is held.
    /// </summary>
    private static bool HandleRotationPuzzle(Element[] rotList, float[] rotSpeeds, int[] rotDirections, RotDir[] rotCorrectDirections, int[] rotCorrectSpeedLevels) {
        bool puzzleCorrect = true;
        for (int i = 0; i < rotList.Length; i++) {
            LevelBase.stateOffset(rotList[i], rotSpeeds[i] * LevelTime.deltaTime, true);
            if (!rotList[i].focused) {
                if ((rotSpeeds[i] == 0) || (rotDirections[i] != (int)rotCorrectDirections[i])) {
                    puzzleCorrect = false;
                }
            } else {
                puzzleCorrect = false;
                touchedRotatorTimer = -1;
                LevelBase.stampTimer(ref touchedRotatorTimer);
            }
        }
        // The && order consults the timer only when every rotator is already correct, and the
        // speed ranks only after that.
        if(puzzleCorrect && LevelBase.waitForTimer(ref touchedRotatorTimer, 0.5f) && CorrectRotationTruckles(rotSpeeds, rotCorrectSpeedLevels)) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Compares absolute speeds with the required ranks: rank 2 must equal the highest, rank 0 the
    /// lowest, rank 1 neither. With speeds {-0.5, 1, 2} and levels {0, 1, 2}, the highest is 2 and
    /// the lowest 0.5, so every entry passes. Ties count for each tied rotator, so a rank 1 rotator
    /// tied with the fastest fails.
    /// </summary>
    private static bool CorrectRotationTruckles(float[] rotSpeeds, int[] rotCorrectSpeedLevels) {
        float[] speeds = new float[rotSpeeds.Length];
        for (int i = 0; i < speeds.Length; i++) {
            speeds[i] = Mathf.Abs(rotSpeeds[i]);
        }
        float highestSpeed = speeds.Max();
        float smallestSpeed = speeds.Min();

        for (int i = 0; i < rotCorrectSpeedLevels.Length; i++) {
            if (rotCorrectSpeedLevels[i] == 2 && highestSpeed != speeds[i] ||
                (rotCorrectSpeedLevels[i] == 1 && (highestSpeed == speeds[i] || smallestSpeed == speeds[i])) ||
                rotCorrectSpeedLevels[i] == 0 && smallestSpeed != speeds[i]) {
                return false;
            }
        }

        return true;
    }
}
