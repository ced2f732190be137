/*
 * Runs a level built around a boat. A lever and a steering wheel move the ship along a looping
 * waypoint route and four branch routes, while seven rotation puzzles, two chain puzzles, levers,
 * covers and placed items open doors that unlock further areas, items and quests. init must run
 * before anything else, because it builds the puzzle contexts, waypoint lists, dock and blocker
 * tables and sounds that processEvent, load and save all use; load then overwrites the saved
 * fields and refills the existing contexts in place. processEvent turns Down and DragEnd input
 * into element state changes, Up taps into camera pushes and item pickup or use, and each Update
 * into ship motion, puzzle evaluation through handleCurrentRotPuzzle and the reactions to solved
 * puzzles. Static fields carry the route, waypoint indexes, boat speed, dock slow-down and active
 * puzzle between frames, and updateWP advances the waypoint index from the lever position.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// All state and methods are static, so there is one shared set of puzzle, ship and camera state;
/// init resets it and load and save persist part of it.
/// </summary>
public class Level28 : LevelBase28 {
    /// <summary>
    /// Item ids passed to takeItem and usingItem are these members cast to int, so their order must
    /// match the offset array and the element list given to initItems in init, which follow the
    /// same Gem1, Gem2, Gem3, DoorKey, RotItem order.
    /// </summary>
    private enum Items {
        Gem1,
        Gem2,
        Gem3,
        DoorKey,
        RotItem
    }

    /// <summary>
    /// Paired by index with lighthouseLightsMaxs to form four open windows on
    /// lighthouseLight1.current; while the value is inside any window the big lights show instead
    /// of the small ones, e.g. 0.35 lies in (0.32, 0.44), so the big lights are visible.
    /// </summary>
    private static float[] lighthouseLightsMins = new float[] { 0.08f, 0.32f, 0.57f, 0.82f };

    private static float[] lighthouseLightsMaxs = new float[] { 0.19f, 0.44f, 0.68f, 0.94f };

    /// <summary>
    /// State of one rotation puzzle: the spinning elements, a signed spin per element, the element
    /// pairs whose hints are driven from those spins, and whether the last evaluation found it
    /// solved. Instances are built in init and then changed in place by processEvent,
    /// handleCurrentRotPuzzle and load.
    /// </summary>
    private class RotContext {
        public Element[] elements;

        /// <summary>
        /// Signed spin per element, kept in [-1, 1] by the clamp in processEvent and indexed like
        /// elements; 0 means stopped, and the sign is what the pair test compares.
        /// </summary>
        public float[] directions;

        /// <summary>
        /// Element indexes that always decay towards zero spin; a non-empty array also makes every
        /// element of the puzzle decay below 0.3 instead of below 0.1 (see handleCurrentRotPuzzle).
        /// </summary>
        public int[] slowDownIndexes;

        /// <summary>
        /// Element indexes that must spin with a positive direction for the pairs they belong to.
        /// </summary>
        public int[] rotateLeftIndexes;

        /// <summary>
        /// Pairs of element indexes, each with the hint element driven from their spins; the finish
        /// test reads each hint's current value.
        /// </summary>
        public RotPairs[] pairs;

        /// <summary>
        /// Written only by handleCurrentRotPuzzle for the current context, so a context keeps its
        /// last result while another one is current; Update reads it for every context each frame.
        /// </summary>
        public bool isFinished;

        /// <summary>
        /// Fills baseValues itself rather than a new object, replacing its arrays and flag, and
        /// returns that same instance; load relies on this in-place update and ignores the return
        /// value. Field order must stay identical to write: each array is an Int32 count followed
        /// by its entries, then the flag.
        /// </summary>
        public static RotContext read(RotContext baseValues, BinaryReader reader) {
            // RotContext is a class, so context and baseValues are the same object; a null
            // baseValues fails on the first field assignment.
            RotContext context = baseValues;
            context.elements = new Element[reader.ReadInt32()];
            for (int i = 0; i < context.elements.Length; i++)
                context.elements[i] = CameraControls.readElement(reader);
            context.directions = new float[reader.ReadInt32()];
            for (int i = 0; i < context.directions.Length; i++)
                context.directions[i] = reader.ReadSingle();
            context.slowDownIndexes = new int[reader.ReadInt32()];
            for (int i = 0; i < context.slowDownIndexes.Length; i++)
                context.slowDownIndexes[i] = reader.ReadInt32();
            context.rotateLeftIndexes = new int[reader.ReadInt32()];
            for (int i = 0; i < context.rotateLeftIndexes.Length; i++)
                context.rotateLeftIndexes[i] = reader.ReadInt32();
            context.pairs = new RotPairs[reader.ReadInt32()];
            for (int i = 0; i < context.pairs.Length; i++)
                context.pairs[i] = RotPairs.read(reader);
            context.isFinished = reader.ReadBoolean();
            return context;
        }

        /// <summary>
        /// Mirrors read exactly: elements, directions, slowDownIndexes, rotateLeftIndexes and
        /// pairs, each as an Int32 count followed by its items, then isFinished. A field added or
        /// moved here must change read the same way, or every later value in the save stream is
        /// read misaligned.
        /// </summary>
        public static void write(RotContext ctx, BinaryWriter writer) {
            writer.Write(ctx.elements.Length);
            for (int i = 0; i < ctx.elements.Length; i++)
                CameraControls.writeElement(writer, ctx.elements[i]);
            writer.Write(ctx.directions.Length);
            for (int i = 0; i < ctx.directions.Length; i++)
                writer.Write(ctx.directions[i]);
            writer.Write(ctx.slowDownIndexes.Length);
            for (int i = 0; i < ctx.slowDownIndexes.Length; i++)
                writer.Write(ctx.slowDownIndexes[i]);
            writer.Write(ctx.rotateLeftIndexes.Length);
            for (int i = 0; i < ctx.rotateLeftIndexes.Length; i++)
                writer.Write(ctx.rotateLeftIndexes[i]);
            writer.Write(ctx.pairs.Length);
            for (int i = 0; i < ctx.pairs.Length; i++)
                RotPairs.write(ctx.pairs[i], writer);
            writer.Write(ctx.isFinished);
        }
    }

    /// <summary>
    /// Links two element indexes of a RotContext to a hint element. It is a value type: the local
    /// copy in handleCurrentRotPuzzle is only read, and init edits pairs through array indexing, so
    /// those edits land in the array element itself.
    /// </summary>
    public struct RotPairs {
        public int first;

        public int second;

        public Element hint;

        /// <summary>
        /// True: the hint must reach 0.9 for the puzzle to count as solved, meaning the two
        /// elements must spin in opposite directions. False: the hint must stay at or below 0.01,
        /// so those two must not counter-rotate. The constructor defaults it to true.
        /// </summary>
        public bool required;

        public RotPairs(int first, int second, Element hint, bool required = true) {
            this.first = first;
            this.second = second;
            this.hint = hint;
            this.required = required;
        }

        /// <summary>
        /// Object-initializer members run top to bottom, so fields are read in the same order write
        /// emits them: first, second, hint, required.
        /// </summary>
        public static RotPairs read(BinaryReader reader) {
            return new RotPairs() {
                first = reader.ReadInt32(),
                second = reader.ReadInt32(),
                hint = CameraControls.readElement(reader),
                required = reader.ReadBoolean()
            };
        }

        public static void write(RotPairs pairs, BinaryWriter writer) {
            writer.Write(pairs.first);
            writer.Write(pairs.second);
            CameraControls.writeElement(writer, pairs.hint);
            writer.Write(pairs.required);
        }
    }

    /// <summary>
    /// Quest ids that solveQuest receives further down; the same array is passed as both arguments
    /// of initQuests.
    /// </summary>
    private static string[] quests = new string[] {
        "SolveRotationPuzzle2",
        "SolveRotationPuzzle1",
        "GetKey1",
        "OpenOuterTemple3Door",
        "SolveChainPuzzle1",
        "GetDoorKey",
        "UseDoorKey",
        "SolveRotationPuzzle5",
        "SolveRotationPuzzle7",
        "GetGear",
        "GetGem3",
        "SolveRotationPuzzle6",
        "GetKey2",
        "OpenFinalDoor"
    };

    /// <summary>
    /// Waypoints at which updateWP sets dockSlowDown when the ship reaches them or reverses away
    /// from them; that eases the lever back to neutral and stops the ship.
    /// </summary>
    private static Element[] docks;

    /// <summary>
    /// Top camera seen on the previous Update; a difference triggers the choice of
    /// currentContextIndex. Starts null and is not saved.
    /// </summary>
    private static Element lastFrameCamera;

    /// <summary>
    /// hotspot1, hotspot3 and hotspot6 hold the results of regularHotspots(1), regularHotspots(2)
    /// and regularHotspots(6) from init; hotspot1 serves the three pull levers, hotspot3 the speed
    /// lever and hotspot6 both chain puzzles.
    /// </summary>
    private static Hotspot[] hotspot1;

    private static Hotspot[] hotspot3;

    private static Hotspot[] hotspot6;

    /// <summary>
    /// Maps a waypoint to the door that must be stamped before the ship may head for it; while that
    /// door is not stamped, the ship holds position and boatSpeed stays at the minimum.
    /// </summary>
    private static Dictionary<Element, Element> blockers;

    /// <summary>
    /// Used both as a distance argument of many sounds and as the limit beyond which taps are
    /// ignored while looking from camInsideShip.
    /// </summary>
    const float SHIP_RANGE = 70;

    /// <summary>
    /// Four sand particle systems found by scene object name in init and played when doorMain,
    /// door1, door3 and door2 open.
    /// </summary>
    private static ParticleSystem pParticlesSand1;

    private static ParticleSystem pParticlesSand2;

    private static ParticleSystem pParticlesSand3;

    private static ParticleSystem pParticlesSand4;

    /// <summary>
    /// Stored in currentRoute as an int. Standard loops over wpStandard; A, B, C and D follow
    /// wpaList, wpbList, wpcList and wpdList without wrapping, and leaving either end of a branch
    /// puts the ship at a fixed index on another route.
    /// </summary>
    enum Route {
        Standard,
        A,
        B,
        C,
        D
    }

    /// <summary>
    /// Lower clamp of boatSpeed and its reset value whenever the ship stops. It is also the last
    /// argument of every dragRotate call and, in Update, the distance in units below which the ship
    /// slows down.
    /// </summary>
    const float MIN_BOAT_SPEED = 20f;

    /// <summary>
    /// Upper clamp of boatSpeed; gaining 20 per second from the minimum, the ship reaches it after
    /// 3 seconds.
    /// </summary>
    const float MAX_BOAT_SPEED = 80f;

    const float MAX_ROT_SPEED = 1f;

    /// <summary>
    /// Looping main route; updateWP wraps its index with Mathf.Repeat, and the branch routes rejoin
    /// it at indexes 4, 10, 13, 15 and 16.
    /// </summary>
    private static Element[] wpStandard;

    /// <summary>
    /// One entry per rotation puzzle, created in init; Update maps camBarrelPuzzle, camRotPuzz2,
    /// camRotPuzz3, camRotPuzz5, camRotPuzz6, camRotPuzz7 and camRotPuzz8 to indexes 0 to 6.
    /// </summary>
    private static RotContext[] contexts;

    /// <summary>
    /// Index into contexts for the puzzle that processEvent drags and handleCurrentRotPuzzle
    /// evaluates; it changes only when the top camera switches to one of the seven puzzle cameras.
    /// </summary>
    private static int currentContextIndex;

    /// <summary>
    /// Position in wpStandard while currentRoute is Standard; left unchanged while a branch is
    /// active and overwritten when the ship rejoins.
    /// </summary>
    private static int currentStandardWPIndex;

    /// <summary>
    /// Position in the active branch list; right after updateWP it may be -1 or the list length,
    /// which the route switch in Update turns into a route change.
    /// </summary>
    private static int currentOffWPIndex;

    private static float boatSpeed;

    /// <summary>
    /// camInsideShip's rotation and position at the last Update in which it was the top camera; the
    /// difference to its current transform is applied to the main camera so the view moves with the
    /// ship. A zero position means no earlier frame was recorded.
    /// </summary>
    private static Quaternion camInsideShipPastFrameRot;

    private static Vector3 camInsideShipPastFramePos;

    /// <summary>
    /// Set by updateWP at a dock. While it is true the lever is eased to 0.5 instead of being
    /// snapped to its hotspots; grabbing the lever clears it.
    /// </summary>
    private static bool dockSlowDown;

    /// <summary>
    /// Route value cast to int so it can be written with BinaryWriter.
    /// </summary>
    private static int currentRoute;

    /// <summary>
    /// Last lever direction seen by updateWP: -1 before any move, 1 forward, 0 backward. A change
    /// between 1 and 0 makes updateWP step at once. Not saved.
    /// </summary>
    private static int lastSwitch;

    /// <summary>
    /// Must run after init, because the loop reads into the RotContext objects init created, and
    /// the order here must match save field by field. lastSwitch, lastFrameCamera, docks, blockers
    /// and the waypoint lists keep their init values.
    /// </summary>
    public static void load(BinaryReader reader) {
        currentContextIndex = reader.ReadInt32();
        currentStandardWPIndex = reader.ReadInt32();
        currentOffWPIndex = reader.ReadInt32();
        boatSpeed = reader.ReadSingle();
        camInsideShipPastFrameRot = UnityUtils.readQuaternion(reader);
        camInsideShipPastFramePos = UnityUtils.readVector3(reader);
        dockSlowDown = reader.ReadBoolean();
        currentRoute = reader.ReadInt32();
        // RotContext.read fills each existing context in place, so its return value can be
        // dropped. The number of contexts read comes from contexts.Length and not from the stream,
        // so save and load need the same count.
        for (int i = 0; i < contexts.Length; i++)
            RotContext.read(contexts[i], reader);
    }

    /// <summary>
    /// Writes in exactly the order load reads; the context count itself is not written.
    /// </summary>
    public static void save(BinaryWriter writer) {
        writer.Write(currentContextIndex);
        writer.Write(currentStandardWPIndex);
        writer.Write(currentOffWPIndex);
        writer.Write(boatSpeed);
        UnityUtils.writeQuaternion(writer, camInsideShipPastFrameRot);
        UnityUtils.writeVector3(writer, camInsideShipPastFramePos);
        writer.Write(dockSlowDown);
        writer.Write(currentRoute);
        for (int i = 0; i < contexts.Length; i++)
            RotContext.write(contexts[i], writer);
    }

    /// <summary>
    /// Sets up all level state and must run before load, save or processEvent. Order matters where
    /// later steps use earlier ones: contexts exist before their elements get sounds, and the final
    /// pushCamera puts camMain on the stack that processEvent reads.
    /// </summary>
    public static void init() {

        initLevel();
        initQuests(quests, quests);
        // Offsets and elements follow the order of the Items enum, so entry n of each list belongs
        // to item n.
        initItems(typeof(Items),
            new ItemTransformOffset[] {
                        new ItemTransformOffset(0.0f, 0.0f, 0.0f, -36.8f, -51.1f, -29.3f, 25.0f),
                        new ItemTransformOffset(0.0f, 0.0f, 0.0f, -36.8f, -51.1f, -29.3f, 25.0f),
                        new ItemTransformOffset(0.0f, 0.0f, 0.0f, -36.8f, -51.1f, -29.3f, 25.0f),
                        new ItemTransformOffset(0.0f, 0.0f, 0.0f, -141.1f, -116.5f, 14.9f, 11.0f),
                        new ItemTransformOffset(0.0f, 0.0f, 0.0f, -48.7f, -16.0f, -61.4f, 17.0f)
            },
            gem1, gem2, gem3, doorKey, rotItem);
        hotspot3 = regularHotspots(2);
        hotspot1 = regularHotspots(1);
        hotspot6 = regularHotspots(6);
        // Each context gets its elements with Vector3.right as the axis, a zeroed directions array
        // of the same length, its pairs with animateMaterialTo set to 2 on every hint, and
        // isFinished false. processEvent and handleCurrentRotPuzzle index directions by element
        // index, so both arrays must stay the same length.
        contexts = new RotContext[7];
        for (int i = 0; i < contexts.Length; i++)
            contexts[i] = new RotContext();
        // Six elements. The pairs below form a ring 0-1-2-3-4-5-0 plus the links 0-3, 1-4 and 2-5,
        // all required; alternating signs around the ring (+, -, +, -, +, -) make every linked
        // pair counter-rotate.
        contexts[0].elements = new Element[]{
			rotPuzz11, 
			rotPuzz12, 
			rotPuzz13, 
			rotPuzz14, 
			rotPuzz15, 
			rotPuzz16
        };
        // Elements 2 and 5 always lose spin, and because the array is not empty, every element of
        // this puzzle also decays once its spin is below 0.3.
        contexts[0].slowDownIndexes = new int[] {
        2,
        5
        };
        // Empty, as in every context built here, so the rotate-left checks in
        // handleCurrentRotPuzzle only matter if loaded data fills these arrays.
        contexts[0].rotateLeftIndexes = new int[] { };
        for (int i = 0; i < contexts[0].elements.Length; i++)
            CameraControls.setElementAxis(contexts[0].elements[i], Vector3.right);
        contexts[0].directions = new float[contexts[0].elements.Length];
        contexts[0].pairs = new RotPairs[] {
			new RotPairs(0, 1, r1hint12),
			new RotPairs(1, 2, r1hint23),
			new RotPairs(2, 3, r1hint34),
			new RotPairs(3, 4, r1hint45),
			new RotPairs(4, 5, r1hint56),
			new RotPairs(5, 0, r1hint16),
			new RotPairs(0, 3, r1hint14),
			new RotPairs(2, 5, r1hint36),
			new RotPairs(1, 4, r1hint25)
        };
        for (int i = 0; i < contexts[0].pairs.Length; i++)
            contexts[0].pairs[i].hint.animateMaterialTo = 2f;
        contexts[0].isFinished = false;

        // Three elements with pairs 0-1 and 0-2, solved when element 0 spins against both others,
        // e.g. directions 0.5, -0.4, -0.4. Solving it stamps letsgo2 in Update, which unlocks
        // introButton.
        contexts[1].elements = new Element[] {
            rotPuzz21,
            rotPuzz22,
            rotPuzz23
        };
        contexts[1].slowDownIndexes = new int[] { };
        contexts[1].rotateLeftIndexes = new int[] { };
        for (int i = 0; i < contexts[1].elements.Length; i++)
            CameraControls.setElementAxis(contexts[1].elements[i], Vector3.right);
        contexts[1].directions = new float[contexts[1].elements.Length];
        contexts[1].pairs = new RotPairs[] {
            new RotPairs(0, 1, r2hint12),
            new RotPairs(0, 2, r2hint13)
        };
        for (int i = 0; i < contexts[1].pairs.Length; i++)
            contexts[1].pairs[i].hint.animateMaterialTo = 2f;
        contexts[1].isFinished = false;

        // Nine elements linked as a chain 0 to 8 plus 1-4 and 4-7; alternating signs along the
        // chain satisfy every pair.
        contexts[2].elements = new Element[]{
            rotPuzz41,
            rotPuzz42,
            rotPuzz43,
            rotPuzz44,
            rotPuzz45,
            rotPuzz46,
            rotPuzz47,
            rotPuzz48,
            rotPuzz49
        };
        // Element 4 always decays, and the non-empty array also makes every element decay below
        // 0.3.
        contexts[2].slowDownIndexes = new int[] {
            4
        };
        contexts[2].rotateLeftIndexes = new int[] { };
        for (int i = 0; i < contexts[2].elements.Length; i++)
            CameraControls.setElementAxis(contexts[2].elements[i], Vector3.right);
        contexts[2].directions = new float[contexts[2].elements.Length];
        contexts[2].pairs = new RotPairs[] {
            new RotPairs(0, 1, r4hint12),
            new RotPairs(1, 2, r4hint23),
            new RotPairs(2, 3, r4hint34),
            new RotPairs(3, 4, r4hint45),
            new RotPairs(4, 5, r4hint56),
            new RotPairs(5, 6, r4hint67),
            new RotPairs(6, 7, r4hint78),
            new RotPairs(7, 8, r4hint89),
            new RotPairs(1, 4, r4hint25),
            new RotPairs(4, 7, r4hint58)
        };
        for (int i = 0; i < contexts[2].pairs.Length; i++)
            contexts[2].pairs[i].hint.animateMaterialTo = 2f;
        contexts[2].isFinished = false;

        // Mixes required and non-required pairs: 2-3, 2-4, 0-4, 2-5 and 0-5 must counter-rotate,
        // while 0-1, 1-2, 3-4 and 3-5 must not. Signs +, +, +, -, -, - for elements 0 to 5 satisfy
        // all of them. Solving it opens door1.
        contexts[3].elements = new Element[] {
            rotPuzz50,
            rotPuzz51,
            rotPuzz52,
            rotPuzz53,
            rotPuzz54,
            rotPuzz55
        };
        contexts[3].slowDownIndexes = new int[] { };
        contexts[3].rotateLeftIndexes = new int[] { };
        for (int i = 0; i < contexts[3].elements.Length; i++)
            CameraControls.setElementAxis(contexts[3].elements[i], Vector3.right);
        contexts[3].directions = new float[contexts[3].elements.Length];
        contexts[3].pairs = new RotPairs[] {
            new RotPairs(0, 1, r5hint01, false),
            new RotPairs(1, 2, r5hint12, false),
            new RotPairs(2, 3, r5hint23),
            new RotPairs(3, 4, r5hint34, false),
            new RotPairs(3, 5, r5hint35, false),
            new RotPairs(2, 4, r5hint24),
            new RotPairs(0, 4, r5hint04),
            new RotPairs(2, 5, r5hint25),
            new RotPairs(0, 5, r5hint05)
        };
        for (int i = 0; i < contexts[3].pairs.Length; i++)
            contexts[3].pairs[i].hint.animateMaterialTo = 2f;
        contexts[3].isFinished = false;

        // Required pairs 0-1, 1-2, 2-3, 3-4 and 1-5; pairs 4-5, 5-6 and 0-6 must not
        // counter-rotate. Signs +, -, +, -, +, +, + for elements 0 to 6 satisfy them. Solving it
        // opens door3.
        contexts[4].elements = new Element[] {
            rotPuzz60,
            rotPuzz61,
            rotPuzz62,
            rotPuzz63,
            rotPuzz64,
            rotPuzz65,
            rotPuzz66
        };
        contexts[4].slowDownIndexes = new int[] { };
        contexts[4].rotateLeftIndexes = new int[] { };
        for (int i = 0; i < contexts[4].elements.Length; i++)
            CameraControls.setElementAxis(contexts[4].elements[i], Vector3.right);
        contexts[4].directions = new float[contexts[4].elements.Length];
        contexts[4].pairs = new RotPairs[] {
            new RotPairs(0, 1, r6hint01),
            new RotPairs(1, 2, r6hint12),
            new RotPairs(2, 3, r6hint23),
            new RotPairs(3, 4, r6hint34),
            new RotPairs(1, 5, r6hint15),
            new RotPairs(4, 5, r6hint45, false),
            new RotPairs(5, 6, r6hint56, false),
            new RotPairs(0, 6, r6hint06, false)
        };
        for (int i = 0; i < contexts[4].pairs.Length; i++)
            contexts[4].pairs[i].hint.animateMaterialTo = 2f;
        contexts[4].isFinished = false;

        // Two separate loops of four, 0-3 and 4-7. Signs +, +, -, - on each loop make 1-2, 0-3,
        // 5-6 and 4-7 counter-rotate and keep 0-1, 2-3, 4-5 and 6-7 apart. Solving it opens door2.
        contexts[5].elements = new Element[] {
            rotPuzz70,
            rotPuzz71,
            rotPuzz72,
            rotPuzz73,
            rotPuzz74,
            rotPuzz75,
            rotPuzz76,
            rotPuzz77
        };
        contexts[5].slowDownIndexes = new int[] { };
        contexts[5].rotateLeftIndexes = new int[] { };
        for (int i = 0; i < contexts[5].elements.Length; i++)
            CameraControls.setElementAxis(contexts[5].elements[i], Vector3.right);
        contexts[5].directions = new float[contexts[5].elements.Length];
        // Several pairs appear twice with a second hint; both hints get the same stamp and both
        // must reach 0.9.
        contexts[5].pairs = new RotPairs[] {
            new RotPairs(0, 1, r7hint01, false),
            new RotPairs(1, 2, r7hint12),
            new RotPairs(1, 2, r7hint12a),
            new RotPairs(2, 3, r7hint23, false),
            new RotPairs(0, 3, r7hint03),
            new RotPairs(0, 3, r7hint03a),
            new RotPairs(4, 5, r7hint45, false),
            new RotPairs(5, 6, r7hint56),
            new RotPairs(5, 6, r7hint56a),
            new RotPairs(6, 7, r7hint67, false),
            new RotPairs(4, 7, r7hint47),
            new RotPairs(4, 7, r7hint47a),
        };
        for (int i = 0; i < contexts[5].pairs.Length; i++)
            contexts[5].pairs[i].hint.animateMaterialTo = 2f;
        contexts[5].isFinished = false;

        // Required pairs 0-6, 2-6, 2-5 and 4-5; the others must not counter-rotate. Signs -, -, -,
        // -, -, +, + for elements 0 to 6 satisfy them. Element 2 (rotPuzz82) starts hidden and is
        // revealed by placing the rot item. Solving it opens portalkeyLid.
        contexts[6].elements = new Element[] {
            rotPuzz80,
            rotPuzz81,
            rotPuzz82,
            rotPuzz83,
            rotPuzz84,
            rotPuzz85,
            rotPuzz86
        };
        contexts[6].slowDownIndexes = new int[] { };
        contexts[6].rotateLeftIndexes = new int[] { };
        for (int i = 0; i < contexts[6].elements.Length; i++) {
            CameraControls.setElementAxis(contexts[6].elements[i], Vector3.right);
            contexts[6].elements[i].dragPriority = true;
        }
        contexts[6].directions = new float[contexts[6].elements.Length];
        contexts[6].pairs = new RotPairs[] {
            new RotPairs(0, 1, r8hint01, false),
            new RotPairs(1, 2, r8hint12, false),
            new RotPairs(2, 3, r8hint23, false),
            new RotPairs(3, 4, r8hint34, false),
            new RotPairs(0, 6, r8hint06),
            new RotPairs(1, 6, r8hint16, false),
            new RotPairs(2, 6, r8hint26),
            new RotPairs(2, 5, r8hint25),
            new RotPairs(3, 5, r8hint35, false),
            new RotPairs(4, 5, r8hint45),
            new RotPairs(5, 6, r8hint56, false)
        };
        for (int i = 0; i < contexts[6].pairs.Length; i++)
            contexts[6].pairs[i].hint.animateMaterialTo = 2f;
        contexts[6].isFinished = false;

        // Chain pieces start at 0.5 on all three state values; Update snaps them to hotspot6
        // positions and counts a chain as solved when every piece's nearest hotspot index is 0.
        for (int i = 0; i < chain1PuzzleList.Length; i++) {
            CameraControls.setElementAxis(chain1PuzzleList[i], Vector3.right);
            chain1PuzzleList[i].commited = chain1PuzzleList[i].target = chain1PuzzleList[i].current = 0.5f;
        }
        for (int i = 0; i < chain2PuzzleList.Length; i++) {
            CameraControls.setElementAxis(chain2PuzzleList[i], Vector3.right);
            chain2PuzzleList[i].commited = chain2PuzzleList[i].target = chain2PuzzleList[i].current = 0.5f;
            // The second chain stays unusable until Update finds the first chain solved.
            chain2PuzzleList[i].usable = false;
        }
        camInsideShip.cameraType = CameraType.LookX360;
        camIslandBarrelsTemple.cameraType = CameraType.LookX100;
        camKeyTempleInside.cameraType = CameraType.LookX100;
        camRotPuzz8.cameraType = CameraType.LookX200;
        camShipEnter.cameraType = CameraType.LookX100;
        // 0.5 is neutral for both: the lever drives the ship only outside 0.4 to 0.6, and the
        // wheel chooses branch routes only below 0.4 or above 0.6.
        wheelLid.commited = wheelLid.target = wheelLid.current = 0.5f;
        lever.commited = lever.target = lever.current = 0.5f;
        wheelLid.dragPriority = true;
        lever.dragPriority = true;
        // Hidden or disabled here and revealed later: insideShipZoom by introButton,
        // keyTempleInsideZoom by keyDoorLever, mainDoorKeyPlaced by the door key,
        // hiddenIslandInsideZoom by hiddenIslandLever, the placed gems by their gems, note1 by
        // barrelCover4, lighthouseInsideZoom by the three gems, islandPlatoInsideZoom by
        // lastIslandCoverHandle and rotPuzz82 by the rot item.
        insideShipZoom.usable = false;
        keyTempleInsideZoom.visible = false;
        mainDoorKeyPlaced.visible = false;
        hiddenIslandInsideZoom.visible = false;
        gem1Placed.visible = false;
        gem2Placed.visible = false;
        gem3Placed.visible = false;
        note1.usable = false;
        lighthouseInsideZoom.visible = false;
        islandPlatoInsideZoom.visible = false;
        rotPuzz82.visible = false;
        Portal.usable = false;
        // The ship starts on the Standard route, heading for wpStandard[0] at minimum speed.
        currentStandardWPIndex = 0;
        currentOffWPIndex = 0;
        currentRoute = (int)Route.Standard;
        boatSpeed = MIN_BOAT_SPEED;
        // 17 waypoints; wp5patch sits at index 5, where Standard can turn onto route A.
        wpStandard = new Element[]{
            wp0,
            wp2,
            wp3,
            wp4,
            wp5,
            wp5patch,
            wp6,
            wp7,
            wp8,
            wp9,
            wp10,
            wp11,
            wp12,
            wp13,
            wp14,
            wp15,
            wp16
        };
        // Holds branch waypoints as well as main ones; updateWP compares them by reference with
        // the waypoint currently targeted.
        docks = new Element[]{
            wp5,
            wp8,
            wp10,
            wp0,
            wpd3,
            wpb4,
            wpa1,
            wpa3,
            wpc7
        };
        dockSlowDown = false;
        lastSwitch = -1;
        // The ship cannot head for wpa1 until doorMain is stamped, for wpc2 until door1 is, for
        // wpb1 until door3 is, or for wpd1 until door2 is.
        blockers = new Dictionary<Element, Element>();
        blockers.Add(wpa1, doorMain);
        blockers.Add(wpc2, door1);
        blockers.Add(wpb1, door3);
        blockers.Add(wpd1, door2);
        // lighthouseLightSmallList is indexed with the big list's indexes, so it needs at least as
        // many entries. Both sets cycle in repeat mode, and at first only the big lights are
        // visible.
        for (int i = 0; i < lighthouseLightList.Length; i++) {
            lighthouseLightList[i].repeatMode = RepeatMode.Repeat;
            lighthouseLightSmallList[i].repeatMode = RepeatMode.Repeat;
            lighthouseLightSmallList[i].visible = false;
        }
        // GameObject.Find returns null when no active object has the name, and GetComponent on
        // that null throws, so init fails if any of the four objects is missing or inactive.
        pParticlesSand1 = GameObject.Find("FallingSand").GetComponent<ParticleSystem>();
        pParticlesSand2 = GameObject.Find("FallingSand (1)").GetComponent<ParticleSystem>();
        pParticlesSand3 = GameObject.Find("FallingSand (2)").GetComponent<ParticleSystem>();
        pParticlesSand4 = GameObject.Find("FallingSand (3)").GetComponent<ParticleSystem>();
        waterfallGO1.soundLoop = new Sound(AudioLib.waterfallLoop, false, 30, 120, 1);
        empShip.soundCustom = new Sound(AudioLib.moveLogsWater, 0.4f);
        // rotPuzz21 to rotPuzz23 are the elements of contexts[1], so the contexts[1] loop further
        // down replaces these sounds.
        rotPuzz23.soundSlide = new Sound(AudioLib.gear, false, 50, SHIP_RANGE, 1);
        rotPuzz22.soundSlide = new Sound(AudioLib.gear, false, 50, SHIP_RANGE, 1);
        rotPuzz21.soundSlide = new Sound(AudioLib.gear, false, 50, SHIP_RANGE, 1);
        letsgo2_2.soundSlide = new Sound(AudioLib.stoneCaseSlide, 0.25f);
        letsgo2_1.soundSlide = new Sound(AudioLib.stoneCaseSlide, 0.25f);
        letsgo2.soundSlide = new Sound(AudioLib.stoneCaseSlide, 0.25f);
        introButton.soundSlide = new Sound(AudioLib.stoneSlide, false, 50, SHIP_RANGE, 1);
        drawbridge.soundSlide = new Sound(AudioLib.stonePillarWaterLoop, false, 50, SHIP_RANGE, 1);
        lever.soundSlide = new Sound(AudioLib.stoneSlide, false, 50, SHIP_RANGE, 1);
        // These six are the elements of contexts[0]; the contexts[0] loop below assigns them
        // again, and that later sound is the one they keep.
        foreach (var o in new Element[] { rotPuzz14, rotPuzz15, rotPuzz13, rotPuzz12, rotPuzz16, rotPuzz11 })
            o.soundSlide = (new Sound(AudioLib.gear, false, 10, 50, 1));
        doorTempleSecond.soundSlide = new Sound(AudioLib.hugeStoneSlide, false, 50, SHIP_RANGE, 1);
        foreach (var o in barrelCoverList)
            o.soundSlide = new Sound(AudioLib.stoneCaseSlide, 0.6f);
        foreach (var o in contexts[6].elements)
            o.soundSlide = new Sound(AudioLib.gear, 0.4f);
        foreach (var o in contexts[0].elements)
            o.soundSlide = new Sound(AudioLib.gear, 0.4f);
        foreach (var o in contexts[1].elements)
            o.soundSlide = new Sound(AudioLib.gear, 0.4f);
        foreach (var o in contexts[2].elements)
            o.soundSlide = new Sound(AudioLib.gear, 0.4f);
        foreach (var o in contexts[3].elements)
            o.soundSlide = new Sound(AudioLib.gear, 0.4f);
        foreach (var o in contexts[4].elements)
            o.soundSlide = new Sound(AudioLib.gear, 0.4f);
        foreach (var o in contexts[5].elements)
            o.soundSlide = new Sound(AudioLib.gear, 0.4f);
        keyDoorLever.soundSlide = new Sound(AudioLib.stoneSlide, false, 50, SHIP_RANGE, 1);
        keyTempleGate.soundSlide = new Sound(AudioLib.hugeStoneSlide, false, 50, SHIP_RANGE, 1);
        foreach (var o in chain1PuzzleList)
            o.soundSlide = new Sound(AudioLib.gear, false, 50, SHIP_RANGE, 1);
        riser.soundSlide = new Sound(AudioLib.hugeStoneSlide, false, 50, SHIP_RANGE, 1);
        foreach (var o in chain2PuzzleList)
            o.soundSlide = new Sound(AudioLib.gear, false, 50, SHIP_RANGE, 1);
        keyInsideBoxLid.soundSlide = new Sound(AudioLib.stoneCaseSlide, false, 50, SHIP_RANGE, 1);
        gem1Placed.soundActivate = new Sound(AudioLib.stoneScrew, false, 50, SHIP_RANGE, 1);
        gem2Placed.soundActivate = new Sound(AudioLib.stoneScrew, false, 50, SHIP_RANGE, 1);
        lighthouseDoor.soundSlide = new Sound(AudioLib.hugeStoneSlide, false, 50, SHIP_RANGE, 1);
        mainDoorKeyPlaced.soundActivate = new Sound(AudioLib.gateStoneInsert, false, 50, SHIP_RANGE, 1);
        foreach (var o in doorMainList)
            o.soundSlide = new Sound(AudioLib.stonePillarWaterLoop, false, 50, SHIP_RANGE, 1);
        // These are the elements of contexts[3]; this assignment comes after the contexts[3] loop,
        // so this sound is the one they keep.
        foreach (var o in new Element[] { rotPuzz50, rotPuzz51, rotPuzz53, rotPuzz55, rotPuzz54, rotPuzz52 })
            o.soundSlide = (new Sound(AudioLib.gear, 0.4f));
        door1.soundSlide = new Sound(AudioLib.stonePillarWaterLoop, false, 50, SHIP_RANGE, 1);
        door1Side.soundSlide = new Sound(AudioLib.stonePillarWaterLoop, false, 50, SHIP_RANGE, 1);
        lastIslandCoverHandle.soundSlide = new Sound(AudioLib.stoneSlide, false, 50, SHIP_RANGE, 1);
        lastIslandCover.soundSlide = new Sound(AudioLib.hugeStoneSlide, false, 50, SHIP_RANGE, 1);
        door2Top.soundSlide = new Sound(AudioLib.hugeStoneSlide, false, 50, SHIP_RANGE, 1);
        door2Right.soundSlide = new Sound(AudioLib.stonePillarWaterLoop, false, 50, SHIP_RANGE, 1);
        door2Left.soundSlide = new Sound(AudioLib.stonePillarWaterLoop, false, 50, SHIP_RANGE, 1);
        door2.soundSlide = new Sound(AudioLib.stonePillarWaterLoop, false, 50, SHIP_RANGE, 1);
        hiddenIslandLever.soundSlide = new Sound(AudioLib.stoneSlide, false, 50, SHIP_RANGE, 1);
        hiddenIslandGate.soundSlide = new Sound(AudioLib.hugeStoneSlide, false, 50, SHIP_RANGE, 1);
        portalkeyLid.soundSlide = new Sound(AudioLib.stoneCaseSlide, false, 50, SHIP_RANGE, 1);
        // Each entry ties a walking sound to a move between two cameras; the first entry has no
        // source camera and camMain as target, matching the pushCamera call below.
        initMovementSounds(
            new CameraPairSound(null, camMain, new Sound(AudioLib.grassWalk, true, 50, SHIP_RANGE, 1)),
            new CameraPairSound(camMain, camShipEnter, new Sound(AudioLib.grassWalk, true, 50, SHIP_RANGE, 1)),
            new CameraPairSound(camMain, camRotPuzz2, new Sound(AudioLib.grassWalk, true, 50, SHIP_RANGE, 1)),
            new CameraPairSound(camShipEnter, camInsideShip, new Sound(AudioLib.stoneWalk, true, 50, SHIP_RANGE, 1)),
            new CameraPairSound(camInsideShip, camIslandBarrels, new Sound(AudioLib.stoneGrassWalk, true, 50, SHIP_RANGE, 1)),
            new CameraPairSound(camIslandBarrels, camBarrelPuzzle, new Sound(AudioLib.stoneWalk, true, 50, SHIP_RANGE, 1)),
            new CameraPairSound(camBarrelPuzzle, camIslandBarrelsTemple, new Sound(AudioLib.stoneWalk, true, 50, SHIP_RANGE, 1)),
            new CameraPairSound(camIslandBarrelsTemple, camIslandBarrelBarrel, new Sound(AudioLib.stoneWalk, true, 50, SHIP_RANGE, 1)),
            new CameraPairSound(camIslandBarrelsTemple, camIslandBarrel3, new Sound(AudioLib.stoneWalk, true, 50, SHIP_RANGE, 1)),
            new CameraPairSound(camIslandBarrelsTemple, camIslandBarrel2, new Sound(AudioLib.stoneWalk, true, 50, SHIP_RANGE, 1)),
            new CameraPairSound(camIslandBarrelsTemple, camIslandBarrel5, new Sound(AudioLib.stoneWalk, true, 50, SHIP_RANGE, 1)),
            new CameraPairSound(camIslandBarrelsTemple, camIslandBarrel4, new Sound(AudioLib.stoneWalk, true, 50, SHIP_RANGE, 1)),
            new CameraPairSound(camInsideShip, camIslandMiddleLeftTop, new Sound(AudioLib.woodWalk, true, 50, SHIP_RANGE, 1)),
            new CameraPairSound(camIslandMiddleLeftTop, camIslandMiddleLeftTopDoor, new Sound(AudioLib.grassWalk, true, 50, SHIP_RANGE, 1)),
            new CameraPairSound(camIslandMiddleLeftTopDoor, camRotPuzz8, new Sound(AudioLib.stoneWalk, true, 50, SHIP_RANGE, 1)),
            new CameraPairSound(camRotPuzz8, camPortalHint, new Sound(AudioLib.stoneWalk, true, 50, SHIP_RANGE, 1)),
            new CameraPairSound(camRotPuzz8, camHousePortalKey, new Sound(AudioLib.stoneWalk, true, 50, SHIP_RANGE, 1)),
            new CameraPairSound(camInsideShip, camIslandTempleDoorKey, new Sound(AudioLib.woodWalk, true, 50, SHIP_RANGE, 1)),
            new CameraPairSound(camIslandTempleDoorKey, camIslandTempleDoorKeyDoor, new Sound(AudioLib.stoneWalk, true, 50, SHIP_RANGE, 1)),
            new CameraPairSound(camIslandTempleDoorKeyDoor, camKeyTempleInside, new Sound(AudioLib.stoneWalk, true, 50, SHIP_RANGE, 1)),
            new CameraPairSound(camKeyTempleInside, camRotPuzz, new Sound(AudioLib.stoneWalk, true, 50, SHIP_RANGE, 1)),
            new CameraPairSound(camKeyTempleInside, camKeyPanel, new Sound(AudioLib.stoneWalk, true, 50, SHIP_RANGE, 1)),
            new CameraPairSound(camKeyTempleInside, camRotPuzz3, new Sound(AudioLib.stoneWalk, true, 50, SHIP_RANGE, 1)),
            new CameraPairSound(camInsideShip, camLighthouseEnter, new Sound(AudioLib.stoneWalk, true, 50, SHIP_RANGE, 1)),
            new CameraPairSound(camInsideShip, camDoorMainKeyhole, new Sound(AudioLib.woodWalk, true, 50, SHIP_RANGE, 1)),
            new CameraPairSound(camInsideShip, camRotPuzz5, new Sound(AudioLib.woodWalk, true, 50, SHIP_RANGE, 1)),
            new CameraPairSound(camInsideShip, camRotPuzz6, new Sound(AudioLib.woodWalk, true, 50, SHIP_RANGE, 1)),
            new CameraPairSound(camInsideShip, camIslandMain, new Sound(AudioLib.stoneWalk, true, 50, SHIP_RANGE, 1)),
            new CameraPairSound(camIslandMain, camislandInsidePlatoKey, new Sound(AudioLib.stoneWalk, true, 50, SHIP_RANGE, 1)),
            new CameraPairSound(camInsideShip, camRotPuzz7, new Sound(AudioLib.woodWalk, true, 50, SHIP_RANGE, 1)),
            new CameraPairSound(camInsideShip, camHiddenIslandMain, new Sound(AudioLib.stoneWalk, true, 50, SHIP_RANGE, 1)),
            new CameraPairSound(camHiddenIslandMain, camInsideHidden, new Sound(AudioLib.stoneWalk, true, 50, SHIP_RANGE, 1)),
            new CameraPairSound(camLighthouseEnter, camLighthouseInside, new Sound(AudioLib.stoneWalk, true, 50, SHIP_RANGE, 1))
        );
        registerPortalSounds(Portal, portalKeyPlaced, prednji);
        // Puts camMain on the camera stack; processEvent reads the top of that stack, so the stack
        // must not be empty when events arrive.
        CameraControls.pushCamera(camMain, null, 1, false, false);
    }

    /// <summary>
    /// Dispatches on the event type: Down and DragEnd apply drag input, Up handles taps and item
    /// use, Update runs the per-frame logic. The three blocks are separate ifs, but an event has
    /// only one type, so only one runs.
    /// </summary>
    public static void processEvent(InteractionEventType type) {
        if (type == InteractionEventType.Down || type == InteractionEventType.DragEnd) {
            // Passed to stateOffset; the barrel cover and intro button completion checks run only
            // when the drag ends.
            bool dragEnd = type == InteractionEventType.DragEnd;

            // Only the current puzzle's elements respond to drags; held elements of other puzzles
            // are ignored.
            var context = contexts[currentContextIndex];

            for (int i = 0; i < context.elements.Length; i++) {
                if (context.elements[i].focused) {
                    // The value returned by dragRotate is multiplied by 8, subtracted from the
                    // element's spin and clamped to [-1, 1]. For example, a return of 0.05 takes a
                    // spin of 0 to -0.4, and a return of -0.2 takes 0.5 to 2.1, clamped to 1.
                    context.directions[i] = Mathf.Clamp(context.directions[i] - 8 * dragRotate(type, context.elements[i], false, 1, MIN_BOAT_SPEED), -1, 1);
                }
            }
            // The return value is ignored here; Update springs the wheel back to 0.5 when it is
            // not held.
            if (wheelLid.focused)
                dragRotate(type, wheelLid, true, -1, MIN_BOAT_SPEED);

            // Grabbing the lever cancels the dock slow-down, so Update stops easing it to neutral;
            // the vertical drag is applied with its sign inverted.
            if (lever.focused) {
                dockSlowDown = false;
                stateOffset(lever, -CameraControls.difference.y, dragEnd);
            }

            // A cover released above 0.7 is stamped open and made unusable; released lower, it
            // stays usable and Update eases it back to 0.
            for (int i = 0; i < barrelCoverList.Length; i++) {
                if (barrelCoverList[i].focused) {
                    stateOffset(barrelCoverList[i], -CameraControls.difference.y, dragEnd);
                    if (dragEnd) {
                        if (barrelCoverList[i].current > 0.7f) {
                            stampNow(barrelCoverList[i], 1, 0, false);
                            barrelCoverList[i].usable = false;
                        }
                    }
                }
            }

            for (int i = 0; i < chain1PuzzleList.Length; i++) {
                if (chain1PuzzleList[i].focused)
                    dragRotate(type, chain1PuzzleList[i], true, -1, MIN_BOAT_SPEED);
            }

            for (int i = 0; i < chain2PuzzleList.Length; i++) {
                if (chain2PuzzleList[i].focused)
                    dragRotate(type, chain2PuzzleList[i], true, -1, MIN_BOAT_SPEED);
            }

            // These three levers move at 0.55 of the vertical drag; Update snaps them to hotspot1
            // positions and triggers their effects above 0.9.
            if (keyDoorLever.focused)
                stateOffset(keyDoorLever, CameraControls.difference.y * 0.55f, dragEnd);
            if (hiddenIslandLever.focused)
                stateOffset(hiddenIslandLever, CameraControls.difference.y * 0.55f, dragEnd);
            if (lastIslandCoverHandle.focused)
                stateOffset(lastIslandCoverHandle, CameraControls.difference.y * 0.55f, dragEnd);

            if (introButton.focused) {
                // The button moves only once letsgo2 is above 0.9, which follows the stamping done
                // when contexts[1] is solved.
                if (letsgo2.current > 0.9f) {
                    stateOffset(introButton, CameraControls.difference.y, dragEnd);

                    // Released above 0.9, the button locks and starts the ship: empShip and the
                    // drawbridge are stamped, an action camera shows the result, the ship interior
                    // zoom becomes usable and the quest is solved.
                    if (dragEnd && introButton.current > 0.9f) {
                        stampNow(introButton, 1, 0, false);
                        introButton.usable = false;
                        stampNow(empShip, 0.6f, 0.5f, false);
                        CameraControls.showActionCamera(camIntroButtonAction, 2, 0.15f, 0.5f);
                        stampNow(drawbridge, 1, 0, false);
                        insideShipZoom.usable = true;
                        solveQuest("SolveRotationPuzzle2");
                    }
                }
            }
        }

        // The top camera is read once, before any push below, so every zoom test compares against
        // the camera that was showing when the tap happened.
        if (type == InteractionEventType.Up) {
            Element currentCamera = CameraControls.cameraStack[CameraControls.cameraStack.Count - 1].reference;

            // From the ship interior, a tap on an object 70 units or more from camInsideShip is
            // dropped completely, including zooms, item pickup and item use.
            if (currentCamera == camInsideShip) {
                if (CameraControls.focusObject.gameObject != null) {
                    if (Mathf.Abs(Vector3.Distance(CameraControls.focusObject.gameObject.transform.position, camInsideShip.gameObject.transform.position)) >= SHIP_RANGE) {
                        return;
                    }
                }
            }

            if (startZoom.focused)
                CameraControls.pushCamera(camShipEnter, null, 1, false, false);
            if (wheelShipLeftZoom.focused)
                CameraControls.pushCamera(camRotPuzz2, null, 1, false, false);
            // Toggles between the boarding view and the interior: from camShipEnter it pushes
            // camInsideShip and limits the stack there; from any other camera it pushes
            // camShipEnter.
            if (insideShipZoom.focused) {
                if (currentCamera == camShipEnter)
                {
                    CameraControls.pushCamera(camInsideShip, null, 1, false, false);
                    CameraControls.limitCameraStackFromHere();
                }
                else
                    CameraControls.pushCamera(camShipEnter, null, 1, false, false);
            }
            if (islandBarrelsZoom.focused)
                CameraControls.pushCamera(camIslandBarrels, null, 1, false, false);
            if (islandBarrelsBarrels2Zoom.focused)
                CameraControls.pushCamera(camIslandBarrelBarrel, null, 1, false, false);
            if (islandBarrelsBarrels3Zoom.focused)
                CameraControls.pushCamera(camIslandBarrel2, null, 1, false, false);
            if (islandBarrelsBarrels4Zoom.focused)
                CameraControls.pushCamera(camIslandBarrel5, null, 1, false, false);
            if (islandBarrelsBarrels5Zoom.focused)
                CameraControls.pushCamera(camIslandBarrel4, null, 1, false, false);
            if (islandBarrelsTempleZoom.focused)
                CameraControls.pushCamera(camBarrelPuzzle, null, 1, false, false);
            // Entering the temple needs doorTempleSecond stamped, which happens when contexts[0]
            // is solved.
            if (insideBarrelsZoom.focused && wasStamped(doorTempleSecond))
                CameraControls.pushCamera(camIslandBarrelsTemple, null, 1, false, false);
            if (housePortalKeyHintZoom.focused)
                CameraControls.pushCamera(camPortalHint, null, 1, false, false);
            if (islandTempleDoorKeyDoorZoom.focused)
                CameraControls.pushCamera(camIslandTempleDoorKeyDoor, null, 1, false, false);
            if (islandPlatoInsideZoom.focused)
                CameraControls.pushCamera(camislandInsidePlatoKey, null, 1, false, false);
            if (hiddenIslandInsideZoom.focused)
                CameraControls.pushCamera(camInsideHidden, null, 1, false, false);
            if (islandMiddleLeftTopZoom.focused)
                CameraControls.pushCamera(camIslandMiddleLeftTop, null, 1, false, false);
            if (islandMiddleLeftTopDoorZoom.focused)
                CameraControls.pushCamera(camIslandMiddleLeftTopDoor, camIslandMiddleLeftTopDoorVia0, 0.8f, false, false);
            if (islandTempleDoorKeyZoom.focused)
                CameraControls.pushCamera(camIslandTempleDoorKey, null, 1, false, false);
            if (islandBarrelsBarrelsZoom.focused)
                CameraControls.pushCamera(camIslandBarrel3, null, 1, false, false);
            if (keyTempleInsideZoom.focused)
                CameraControls.pushCamera(camKeyTempleInside, null, 1, false, false);
            if (p1Zoom.focused)
                CameraControls.pushCamera(camRotPuzz, null, 1, false, false);
            if (p3Zoom.focused)
                CameraControls.pushCamera(camRotPuzz3, null, 1, false, false);
            if (keyPanelZoom.focused)
                CameraControls.pushCamera(camKeyPanel, null, 1, false, false);
            if (doorMainKeyholezoom.focused)
                CameraControls.pushCamera(camDoorMainKeyhole, null, 1, false, false);
            if (door1PuzzleZoom.focused)
                CameraControls.pushCamera(camRotPuzz5, null, 1, false, false);
            if (door2PuzzleZoom.focused)
                CameraControls.pushCamera(camRotPuzz7, null, 1, false, false);
            if (door3PuzzleZoom.focused)
                CameraControls.pushCamera(camRotPuzz6, null, 1, false, false);
            // Same toggle as insideShipZoom: from camHiddenIslandMain back to camInsideShip with
            // the stack limited there, otherwise on to camHiddenIslandMain.
            if (hiddenIslandZoom.focused) {
                if (currentCamera == camHiddenIslandMain) {
                    CameraControls.pushCamera(camInsideShip, null, 1, false, false);
                    CameraControls.limitCameraStackFromHere();
                } else
                    CameraControls.pushCamera(camHiddenIslandMain, null, 1, false, false);
            }
            if (islandInsideZoom.focused)
                CameraControls.pushCamera(camIslandMain, null, 1, false, false);
            if (lighthouseEnterZoom.focused)
                CameraControls.pushCamera(camLighthouseEnter, null, 1, false, false);
            if (lighthouseInsideZoom.focused)
                CameraControls.pushCamera(camLighthouseInside, null, 0.2f, false, false);
            if (houseInsideZoom.focused)
                CameraControls.pushCamera(camRotPuzz8, null, 1, false, false);
            if (housePortalKeyZoom.focused)
                CameraControls.pushCamera(camHousePortalKey, null, 1, false, false);

            // Tapping either portal part ends the level through camPortalFinish.
            if (prednji.focused || zadnji.focused)
                CameraControls.finishLevel(camPortalFinish);
            // Each gem and the door key can be taken only after the cover over it is stamped:
            // barrelCover1 for gem1, lastIslandCover for gem2, keyInsideBoxLid for the door key
            // and portalkeyLid for gem3. rotItem has no such condition.
            if (gem1.focused)
                if (wasStamped(barrelCover1)) {
                    CameraControls.takeItem(gem1, (int)Items.Gem1);
                    solveQuest("GetKey1");
                }
            if (gem2.focused)
                if (wasStamped(lastIslandCover)) {
                    CameraControls.takeItem(gem2, (int)Items.Gem2);
                    solveQuest("GetKey2");
                }
            if (doorKey.focused)
                if (wasStamped(keyInsideBoxLid)) {
                    CameraControls.takeItem(doorKey, (int)Items.DoorKey);
                    solveQuest("GetDoorKey");
                }
            if (rotItem.focused) {
                CameraControls.takeItem(rotItem, (int)Items.RotItem);
                solveQuest("GetGear");
            }
            if (gem3.focused)
                if (wasStamped(portalkeyLid)) {
                    CameraControls.takeItem(gem3, (int)Items.Gem3);
                    solveQuest("GetGem3");
                }
            // The key on the keyhole opens the four doorMain parts, pops the keyhole view, uses up
            // the key and hides the keyhole zoom; with doorMain stamped, the blocker on wpa1 no
            // longer holds the ship.
            if (usingItem((int)Items.DoorKey)) {
                if (doorMainKeyhole.hit) {
                    stampNow(doorMain, 0.6f, 0.25f, false);
                    stampNow(doorMain1, 0.6f, 0.25f, false);
                    stampNow(doorMain2, 0.6f, 0.25f, false);
                    stampNow(doorMain3, 0.6f, 0.25f, false);
                    pParticlesSand1.Play();
                    mainDoorKeyPlaced.visible = true;
                    CameraControls.showActionCamera(camDoorMainAction, 2, 0.1f, 0.5f);
                    CameraControls.popCamera();
                    CameraControls.removeUsedItem();
                    doorMainKeyholezoom.visible = false;
                    solveQuest("UseDoorKey");
                }
            }
            // Placing the rot item reveals element 2 of contexts[6], whose spin the required pairs
            // 2-5 and 2-6 depend on.
            if (usingItem((int)Items.RotItem))
                if (rotItemPlacement.hit) {
                    rotPuzz82.visible = true;
                    rotItemPlacement.visible = false;
                    CameraControls.removeUsedItem();
                }
            {
                // Any of the three gems counts, and the gem used does not decide which placement
                // fills. Placements are tested in the order 1, 2, 3, and only the first one hit
                // becomes visible.
                bool hasLightItem = false;
                if (usingItem((int)Items.Gem1))
                    hasLightItem = true;
                else if (usingItem((int)Items.Gem2))
                    hasLightItem = true;
                else if (usingItem((int)Items.Gem3))
                    hasLightItem = true;

                if (hasLightItem) {
                    bool hit = false;
                    if (gem1Placement.hit) {
                        hit = true;
                        gem1Placed.visible = true;
                    }
                    else if (gem2Placement.hit) {
                        hit = true;
                        gem2Placed.visible = true;
                    }
                    else if (gem3Placement.hit) {
                        hit = true;
                        gem3Placed.visible = true;
                    }

                    if (hit) {
                        CameraControls.removeUsedItem();
                        // Once the third placement is visible, all three are stamped; Update opens
                        // the lighthouse when all three current values pass 0.9.
                        if (gem1Placed.visible && gem2Placed.visible && gem3Placed.visible) {
                            CameraControls.showActionCamera(camLighthouseEnter, 2, 0.2f, 0.5f);
                            stampNow(gem1Placed, 1, 0, false);
                            stampNow(gem2Placed, 1, 0, false);
                            stampNow(gem3Placed, 1, 0, false);
                            solveQuest("OpenFinalDoor");
                        }
                    }
                }
            }
        }

        // Per-frame logic in an order that matters: levers and wheel settle first, then the ship
        // moves, the camera follows it, the current puzzle is chosen and evaluated, and only then
        // are puzzle results turned into door openings.
        if (type == InteractionEventType.Update) {
            if (wasStamped(barrelCover4))
                note1.usable = true;

            // Becomes true only when the lever is out of neutral and no blocker holds the ship; it
            // drives the boat sound at the end.
            bool currentShipIsMoving = false;

            // Released, the wheel returns to 0.5, so a branch choice holds only while the player
            // keeps the wheel turned.
            if (!wheelLid.focused)
                stateTowards(wheelLid, 0.5f, 1, true, false);

            // Snaps the released lever to the nearest hotspot3 position, except during a dock
            // slow-down, when the ease towards 0.5 further down applies instead.
            if (!lever.focused && !dockSlowDown) 
                moveTowardsHotspot(lever, pickHotspot(lever, hotspot3), LevelTime.deltaTime);
            
            // Released, the lever snaps to a hotspot1 position; once it rests above 0.9, the gate
            // opens and the hidden island interior becomes reachable. The block stamps the lever,
            // which the wasStamped test reads on later frames.
            if (!hiddenIslandLever.focused) {
                moveTowardsHotspot(hiddenIslandLever, pickHotspot(hiddenIslandLever, hotspot1), LevelTime.deltaTime);
                if (hiddenIslandLever.current > 0.9f) {
                    if (!wasStamped(hiddenIslandLever)) {
                        stampNow(hiddenIslandLever, 1, 0, false);
                        stampNow(hiddenIslandGate, 1, 0, false);
                        hiddenIslandInsideZoom.visible = true;
                        CameraControls.showActionCamera(camHiddenIslandMain, 0.4f, 0.0f, 0.5f);
                    }
                }
            }

            // Same pattern: opens the key temple gate and its interior zoom, and solves the outer
            // door quest.
            if (!keyDoorLever.focused) {
                moveTowardsHotspot(keyDoorLever, pickHotspot(keyDoorLever, hotspot1), LevelTime.deltaTime);
                if (keyDoorLever.current > 0.9f) {
                    if (!wasStamped(keyDoorLever)) {
                        stampNow(keyDoorLever, 1, 0, false);
                        stampNow(keyTempleGate, 1, 0, false);
                        keyTempleInsideZoom.visible = true;
                        CameraControls.showActionCamera(camIslandTempleDoorKeyDoor, 0.4f, 0.0f, 0.5f);
                        solveQuest("OpenOuterTemple3Door");
                    }
                }
            }

            // Same pattern: lifts the island cover and shows the plateau interior zoom that leads
            // to gem2.
            if (!lastIslandCoverHandle.focused) {
                moveTowardsHotspot(lastIslandCoverHandle, pickHotspot(lastIslandCoverHandle, hotspot1), LevelTime.deltaTime);
                if (lastIslandCoverHandle.current > 0.9f) {
                    if (!wasStamped(lastIslandCoverHandle)) {
                        stampNow(lastIslandCoverHandle, 1, 0, false);
                        stampNow(lastIslandCover, 1, 0, false);
                        islandPlatoInsideZoom.visible = true;
                        CameraControls.showActionCamera(camIslandMain, 0.4f, 0.0f, 0.5f);
                    }
                }
            }

            // Eases at speed 2; when the player is not in the ship view, the ease further down
            // uses speed 5.
            if (dockSlowDown)
                stateTowards(lever, 0.5f, 2, true, false);

            // The ship moves only while the lever is outside 0.4 to 0.6: above 0.6 forward through
            // the lists, below 0.4 backward. Inside that band updateWP is not called and boatSpeed
            // drops to the minimum.
            if (lever.current > 0.6f || lever.current < 0.4f) {
                // Distance of the lever from neutral, e.g. 0.8 gives 0.6 and 0.1 gives 0.8; as an
                // absolute value it is never negative, so the blocker test below depends only on
                // the waypoint and the door.
                float newSpeed = Mathf.Abs(2 * lever.current - 1);
                Element nextWP = null;
                bool canMove = true;
                // Each case advances its index with updateWP and picks nextWP, switching routes at
                // junctions or when the index leaves its list; every case sets nextWP.
                switch ((Route)currentRoute) {
                    case Route.Standard:
                        currentStandardWPIndex = updateWP(currentStandardWPIndex, wpStandard);
                        // The turn onto route A needs index 5 (wp5patch), the wheel below 0.4 and
                        // the lever forward; the ship then heads for wpaList[0] and starts again
                        // from minimum speed.
                        if (currentStandardWPIndex == 5 && wheelLid.current < 0.4f && lever.current > 0.5f) {
                            currentRoute = (int)Route.A;
                            currentOffWPIndex = 0;
                            nextWP = wpaList[currentOffWPIndex];
                            boatSpeed = MIN_BOAT_SPEED;
                        }
                        else
                            nextWP = wpStandard[currentStandardWPIndex];
                        break;
                    // Route A has two junctions, both taken only going forward: at index 3 or 4
                    // with the wheel below 0.4 it turns onto B, and at index 1 or 2 with the wheel
                    // above 0.6 and doorMain1 stamped it turns onto C. On the frame of such a
                    // switch nextWP is still wpaList[0], since the index is reset to 0 while this
                    // case still reads A's list.
                    case Route.A:
                        currentOffWPIndex = updateWP(currentOffWPIndex, wpaList, false);
                        if (currentOffWPIndex == 3 || currentOffWPIndex == 4) {
                            if (wheelLid.current < 0.4f && lever.current > 0.5f) {
                                currentRoute = (int)Route.B;
                                currentOffWPIndex = 0;
                            }
                        }
                        if (currentOffWPIndex == 1 || currentOffWPIndex == 2) {
                            if (wheelLid.current > 0.6f && wasStamped(doorMain1) && lever.current > 0.5f) {
                                currentRoute = (int)Route.C;
                                currentOffWPIndex = 0;
                            }
                        }

                        // Running past the end of A rejoins Standard at index 15; backing out
                        // before its start rejoins at index 4.
                        if (currentOffWPIndex >= wpaList.Length) {
                            currentRoute = (int)Route.Standard;
                            currentStandardWPIndex = 15;
                            nextWP = wpStandard[currentStandardWPIndex];
                        }
                        else if (currentOffWPIndex < 0) {
                            currentRoute = (int)Route.Standard;
                            currentStandardWPIndex = 4;
                            nextWP = wpStandard[currentStandardWPIndex];
                        }
                        else
                            nextWP = wpaList[currentOffWPIndex];
                        break;
                    // B ends at Standard index 16; backing out of its start returns to A at index
                    // 3.
                    case Route.B:
                        currentOffWPIndex = updateWP(currentOffWPIndex, wpbList, false);
                        if (currentOffWPIndex >= wpbList.Length) {
                            currentRoute = (int)Route.Standard;
                            currentStandardWPIndex = 16;
                            nextWP = wpStandard[currentStandardWPIndex];
                        }
                        else if (currentOffWPIndex < 0) {
                            currentRoute = (int)Route.A;
                            currentOffWPIndex = 3;
                            nextWP = wpaList[currentOffWPIndex];
                        } else
                            nextWP = wpbList[currentOffWPIndex];
                        break;
                    // At index 7 with the wheel below 0.4 going forward, C turns onto D, with
                    // nextWP still wpcList[0] for that frame. C ends at Standard index 10; backing
                    // out returns to A at index 1.
                    case Route.C:
                        currentOffWPIndex = updateWP(currentOffWPIndex, wpcList, false);
                        if (currentOffWPIndex == 7 && wheelLid.current < 0.4f && lever.current > 0.5f) {
                            currentRoute = (int)Route.D;
                            currentOffWPIndex = 0;
                        }

                        if (currentOffWPIndex >= wpcList.Length) {
                            currentRoute = (int)Route.Standard;
                            currentStandardWPIndex = 10;
                            nextWP = wpStandard[currentStandardWPIndex];
                        }
                        else if (currentOffWPIndex < 0) {
                            currentRoute = (int)Route.A;
                            currentOffWPIndex = 1;
                            nextWP = wpaList[currentOffWPIndex];
                        } else
                            nextWP = wpcList[currentOffWPIndex];
                        break;
                    // D ends at Standard index 13; backing out returns to C at index 6.
                    case Route.D:
                        currentOffWPIndex = updateWP(currentOffWPIndex, wpdList, false);
                        if (currentOffWPIndex >= wpdList.Length) {
                            currentRoute = (int)Route.Standard;
                            currentStandardWPIndex = 13;
                            nextWP = wpStandard[currentStandardWPIndex];
                        }
                        else if (currentOffWPIndex < 0)
                        {
                            currentRoute = (int)Route.C;
                            currentOffWPIndex = 6;
                            nextWP = wpcList[currentOffWPIndex];
                        }
                        else
                            nextWP = wpdList[currentOffWPIndex];
                        break;
                }

                // Stops the ship when the next waypoint has a door in blockers that is not yet
                // stamped.
                foreach (var pair in blockers) {
                    if (pair.Key == nextWP && !wasStamped(pair.Value) && newSpeed >= 0)
                        canMove = false;
                }

                if (canMove) {
                    Transform shipTransform = empShip.gameObject.transform;

                    Vector3 direction = (nextWP.gameObject.transform.position - shipTransform.position).normalized;

                    // Both branches move the ship towards the waypoint. Going forward, the ship
                    // turns so its forward axis points away from the waypoint and moves along
                    // -forward; in reverse, forward points at the waypoint and the ship moves
                    // along it. Movement follows the current heading while Slerp turns it by
                    // deltaTime * 3 each frame, so the path curves.
                    if (lever.current > 0.5f) {
                        shipTransform.rotation = Quaternion.Slerp(shipTransform.rotation, Quaternion.LookRotation(-direction), LevelTime.deltaTime * 3);
                        shipTransform.position += boatSpeed * -shipTransform.forward * LevelTime.deltaTime;
                    } else {
                        shipTransform.rotation = Quaternion.Slerp(shipTransform.rotation, Quaternion.LookRotation(direction), LevelTime.deltaTime * 3);
                        shipTransform.position += boatSpeed * shipTransform.forward * LevelTime.deltaTime;
                    }

                    // Further than 20 units from the waypoint the ship gains 20 per second;
                    // closer, it loses 10 per second, within the clamp of 20 to 80. At 80 near a
                    // waypoint it takes 6 seconds to fall back to 20.
                    if (Vector3.Distance(empShip.gameObject.transform.position, nextWP.gameObject.transform.position) > MIN_BOAT_SPEED) {
                        boatSpeed += LevelTime.deltaTime * MIN_BOAT_SPEED;
                    }
                    else {
                        boatSpeed -= LevelTime.deltaTime * 10.0f;
                    }
                    boatSpeed = Mathf.Clamp(boatSpeed, MIN_BOAT_SPEED, MAX_BOAT_SPEED);
                }
                else
                    boatSpeed = MIN_BOAT_SPEED;

                // Also false whenever a blocker held the ship.
                currentShipIsMoving = canMove;
            }
            else {
                // With the lever in the neutral band, the speed resets, so the next departure
                // starts at 20.
                boatSpeed = MIN_BOAT_SPEED;
            }

            // Unopened covers that are not held ease back to closed.
            for (int i = 0; i < barrelCoverList.Length; i++) {
                if (barrelCoverList[i].usable && !barrelCoverList[i].focused) {
                    stateTowards(barrelCoverList[i], 0, 1, true, false);
                }
            }

            // While the interior camera is on top, the main camera is moved and rotated by how far
            // camInsideShip changed since the last such frame, so the view rides along with the
            // ship. The rotation change is multiplied on the right, which applies it in the main
            // camera's local frame.
            if (CameraControls.cameraStack[CameraControls.cameraStack.Count - 1].reference == camInsideShip) {
                // Vector3.zero is the initial value and marks that no earlier frame was recorded,
                // so the first frame only records.
                if (camInsideShipPastFramePos != Vector3.zero) {
                    Camera.main.transform.position += camInsideShip.gameObject.transform.position - camInsideShipPastFramePos;
                    Camera.main.transform.rotation *= camInsideShip.gameObject.transform.rotation * Quaternion.Inverse(camInsideShipPastFrameRot);
                }

                // Recorded only while this camera is on top, so after returning to it, the first
                // frame applies the whole change since it was last shown.
                camInsideShipPastFrameRot = camInsideShip.gameObject.transform.rotation;
                camInsideShipPastFramePos = camInsideShip.gameObject.transform.position;
            }

            // Runs only when the top camera changes. The tests are separate ifs but compare
            // against distinct cameras, so at most one sets the index; any other camera leaves the
            // previous puzzle current.
            Element currentFrameCamera = CameraControls.cameraStack[CameraControls.cameraStack.Count - 1].reference;
            if (currentFrameCamera != lastFrameCamera) {
                if (currentFrameCamera == camBarrelPuzzle) {
                    currentContextIndex = 0;
                } if (currentFrameCamera == camRotPuzz2) {
                    currentContextIndex = 1;
                } if (currentFrameCamera == camRotPuzz3) {
                    currentContextIndex = 2;
                } if (currentFrameCamera == camRotPuzz5) {
                    currentContextIndex = 3;
                } if (currentFrameCamera == camRotPuzz6) {
                    currentContextIndex = 4;
                } if (currentFrameCamera == camRotPuzz7) {
                    currentContextIndex = 5;
                } if (currentFrameCamera == camRotPuzz8) {
                    currentContextIndex = 6;
                }
                lastFrameCamera = currentFrameCamera;
            }

            // Outside the ship view the lever eases to neutral at speed 5, so the ship stops once
            // the lever is back within 0.4 to 0.6.
            if (currentFrameCamera != camInsideShip)
                stateTowards(lever, 0.5f, 5, true, false);

            // Evaluates only contexts[currentContextIndex]; the isFinished tests below read the
            // other contexts' last stored results.
            handleCurrentRotPuzzle();

            // Solving the first puzzle opens doorTempleSecond once; after the door passes 0.5, its
            // elements are made unusable, so handleCurrentRotPuzzle no longer turns them.
            if (contexts[0].isFinished && !wasStamped(doorTempleSecond)) {
                stampNow(doorTempleSecond, 0.6f, 0.1f, false);
                CameraControls.showActionCamera(camBarrelPuzzle, 1.5f, 0f, 0.5f);
                solveQuest("SolveRotationPuzzle1");
            }
            else if (doorTempleSecond.current > 0.5f) {
                for (int i = 0; i < contexts[0].elements.Length; i++)
                    contexts[0].elements[i].usable = false;
            }

            // Solving contexts[1] stamps the three letsgo2 parts, which unlocks introButton; the
            // elements lock once letsgo2 passes 0.5.
            if (contexts[1].isFinished && !wasStamped(letsgo2)) {
                stampNow(letsgo2, 1, 0, false);
                stampNow(letsgo2_1, 1, 0, false);
                stampNow(letsgo2_2, 1, 0, false);
            }
            else if (letsgo2.current > 0.5f) {
                for (int i = 0; i < contexts[1].elements.Length; i++)
                    contexts[1].elements[i].usable = false;
            }

            {
                // ok stays true only when no chain piece is held and every piece's nearest
                // hotspot6 index is 0; each piece that is not held is snapped before its test.
                bool ok = true;
                for (int i = 0; i < chain1PuzzleList.Length; i++) {
                    if (chain1PuzzleList[i].focused)
                        ok = false;
                    else {
                        moveTowardsHotspot(chain1PuzzleList[i], pickHotspot(chain1PuzzleList[i], hotspot6), LevelTime.deltaTime);
                        if (pickHotspotIndex(chain1PuzzleList[i], hotspot6) != 0)
                            ok = false;
                    }
                }

                // On success the pieces are snapped a second time in the same frame. The first
                // success also locks chain1, enables chain2, raises the riser, shows its action
                // camera and solves the chain quest.
                if (ok) {
                    for (int i = 0; i < chain1PuzzleList.Length; i++)
                        moveTowardsHotspot(chain1PuzzleList[i], pickHotspot(chain1PuzzleList[i], hotspot6), LevelTime.deltaTime);
                    if (!wasStamped(riser)) {
                        for (int i = 0; i < chain1PuzzleList.Length; i++)
                            chain1PuzzleList[i].usable = false;
                        for (int i = 0; i < chain2PuzzleList.Length; i++)
                            chain2PuzzleList[i].usable = true;
                        stampNow(riser, 0.6f, 0.75f, false);
                        CameraControls.showActionCamera(camRotPuzz3Action, 2, 0.15f, 0.5f);
                        solveQuest("SolveChainPuzzle1");
                    }
                }
            }

            {
                // Same check for the second chain; success opens keyInsideBoxLid, after which the
                // door key can be taken.
                bool ok = true;
                for (int i = 0; i < chain2PuzzleList.Length; i++) {
                    if (chain2PuzzleList[i].focused)
                        ok = false;
                    else {
                        moveTowardsHotspot(chain2PuzzleList[i], pickHotspot(chain2PuzzleList[i], hotspot6), LevelTime.deltaTime);
                        if (pickHotspotIndex(chain2PuzzleList[i], hotspot6) != 0)
                            ok = false;
                    }
                }

                if (ok) {
                    for (int i = 0; i < chain2PuzzleList.Length; i++)
                        moveTowardsHotspot(chain2PuzzleList[i], pickHotspot(chain2PuzzleList[i], hotspot6), LevelTime.deltaTime);
                    if (!wasStamped(keyInsideBoxLid)) {
                        for (int i = 0; i < chain2PuzzleList.Length; i++)
                            chain2PuzzleList[i].usable = false;
                        stampNow(keyInsideBoxLid, 0.6f, 0.75f, false);
                        CameraControls.showActionCamera(camRotPuzzAction, 2, 0.15f, 0.5f);
                    }
                }
            }

            // Solving contexts[3] opens door1, which also frees the wpc2 waypoint, pops the puzzle
            // view if it is showing and disables its zoom; afterwards the elements lock once door1
            // passes 0.5.
            if (contexts[3].isFinished && !wasStamped(door1)) {
                stampNow(door1, 0.6f, 0.5f, false);
                stampNow(door1Side, 0.6f, 0.5f, false);
                stampNow(door1Bottom, 0.6f, 0.5f, false);
                pParticlesSand2.Play();
                CameraControls.showActionCamera(door1Action, 2, 0.15f, 0.5f);
                if (currentFrameCamera == camRotPuzz5)
                    CameraControls.popCamera();
                door1PuzzleZoom.usable = false;
                solveQuest("SolveRotationPuzzle5");
            }
            else if (door1.current > 0.5f) {
                for (int i = 0; i < contexts[3].elements.Length; i++)
                    contexts[3].elements[i].usable = false;
            }

            // contexts[4] opens door3 in the same way, freeing the wpb1 waypoint.
            if (contexts[4].isFinished && !wasStamped(door3)) {
                stampNow(door3, 0.6f, 0.5f, false);
                stampNow(door3Bottom, 0.6f, 0.5f, false);
                pParticlesSand3.Play();
                CameraControls.showActionCamera(door3Action, 2, 0.15f, 0.5f);
                if (currentFrameCamera == camRotPuzz6)
                    CameraControls.popCamera();
                door3PuzzleZoom.usable = false;
                solveQuest("SolveRotationPuzzle6");
            }
            else if (door3.current > 0.5f) {
                for (int i = 0; i < contexts[4].elements.Length; i++)
                    contexts[4].elements[i].usable = false;
            }



            // contexts[5] opens door2 in the same way, freeing the wpd1 waypoint.
            if (contexts[5].isFinished && !wasStamped(door2)) {
                stampNow(door2, 0.6f, 0.5f, false);
                stampNow(door2Top, 0.6f, 0.5f, false);
                stampNow(door2Left, 0.6f, 0.5f, false);
                stampNow(door2Right, 0.6f, 0.5f, false);
                pParticlesSand4.Play();
                CameraControls.showActionCamera(camDoor2Action, 2, 0.15f, 0.5f);
                if (currentFrameCamera == camRotPuzz7)
                    CameraControls.popCamera();
                door2PuzzleZoom.usable = false;
                solveQuest("SolveRotationPuzzle7");
            }
            else if (door2.current > 0.5f) {
                for (int i = 0; i < contexts[5].elements.Length; i++)
                    contexts[5].elements[i].usable = false;
            }

            // contexts[6] opens portalkeyLid, which makes gem3 collectible, and locks its elements
            // at once.
            if (contexts[6].isFinished && !wasStamped(portalkeyLid)) {
                stampNow(portalkeyLid, 0.6f, 0.5f, false);
                CameraControls.showActionCamera(camRotPuzz8Action, 2, 0.15f, 0.5f);

                for (int i = 0; i < contexts[6].elements.Length; i++)
                    contexts[6].elements[i].usable = false;
            }

            // Runs on every frame while all three placed gems are above 0.9, stamping
            // lighthouseDoor again and keeping the interior zoom visible.
            if (gem1Placed.current > 0.9f && gem2Placed.current > 0.9f && gem3Placed.current > 0.9f) {
                stampNow(lighthouseDoor, 0.6f, 0.5f, false);
                lighthouseInsideZoom.visible = true;
            }

            // The big lights show while lighthouseLight1 sits in one of the four windows; each
            // window is 0.11 or 0.12 wide, so at 0.1 per second a window lasts about 1.1 to 1.2
            // seconds.
            bool showBigLight = false;
            for (int i = 0; i < lighthouseLightsMins.Length; i++) {
                if (lighthouseLight1.current > lighthouseLightsMins[i] && lighthouseLight1.current < lighthouseLightsMaxs[i]) {
                    showBigLight = true;
                }
            }

            // Every light advances 0.1 per second in its repeat mode, but only lighthouseLight1's
            // value decides which set is visible.
            for (int i = 0; i < lighthouseLightList.Length; i++) {
                stateOffset(lighthouseLightList[i], LevelTime.deltaTime * 0.1f, true);
                stateOffset(lighthouseLightSmallList[i], LevelTime.deltaTime * 0.1f, true);

                lighthouseLightList[i].visible = showBigLight;
                lighthouseLightSmallList[i].visible = !showBigLight;
            }

            // The fade below uses a fixed step of 0.05 per frame, not deltaTime, so from volume 1
            // it reaches 0 after 20 frames, and the source is then stopped.
            var boatSound = empShip.soundCustom;

            if (currentShipIsMoving) {
                if (!boatSound.isPlaying()) {
                    AudioPlayer.play(boatSound);
                }
            }
            else {
                boatSound.source.volume = Mathf.MoveTowards(boatSound.source.volume, 0, 0.05f);
                if (boatSound.source.volume == 0)
                    boatSound.source.Stop();
            }
        }
    }

    /// <summary>
    /// Runs each Update on the current context: decays and applies element spins, recomputes
    /// isFinished from the hint values, then stamps each hint from the current spins. Because
    /// isFinished is set before the hints are stamped, it reflects hint values from earlier frames.
    /// </summary>
    private static void handleCurrentRotPuzzle() {
        for (int i = 0; i < contexts[currentContextIndex].elements.Length; i++) {
            bool decay = false;

            // With slow-down indexes present, an element decays if it is one of them or its spin
            // is below 0.3; the second condition sits inside the loop, so it applies only when the
            // array is not empty.
            for (int j = 0; j < contexts[currentContextIndex].slowDownIndexes.Length; j++) {
                if (i == contexts[currentContextIndex].slowDownIndexes[j] || Mathf.Abs(contexts[currentContextIndex].directions[i]) < 0.3f)
                    decay = true;
            }

            // Otherwise a spin below 0.1 decays. A spin of 0.5 in a puzzle without slow-down
            // indexes never decays and keeps turning its element.
            if (!decay && Mathf.Abs(contexts[currentContextIndex].directions[i]) < 0.1f)
                decay = true;

            // Decay is 0.2 per second towards 0: a slow-down element at 1 stops after 5 seconds,
            // one at 0.05 after 0.25 seconds.
            if (decay && contexts[currentContextIndex].directions[i] != 0)
                contexts[currentContextIndex].directions[i] = Mathf.MoveTowards(contexts[currentContextIndex].directions[i], 0, LevelTime.deltaTime * 0.2f * 1);

            // Locked elements keep their spin value but no longer turn; a usable element's state
            // changes by -spin per second.
            if (contexts[currentContextIndex].elements[i].usable)
                stateOffset(contexts[currentContextIndex].elements[i],
                    -contexts[currentContextIndex].directions[i] * LevelTime.deltaTime, true);
        }

        // The puzzle counts as solved only if every required hint has reached 0.9 and every other
        // hint is at or below 0.01; an empty pairs array would count as solved.
        bool finished = true;
        for (int i = 0; i < contexts[currentContextIndex].pairs.Length; i++) {
            var pair = contexts[currentContextIndex].pairs[i];

            // A rotate-left member must have a positive spin. Because of the else-if, when
            // pair.first matches an index, pair.second is not checked against that same index.
            for (int k = 0; k < contexts[currentContextIndex].rotateLeftIndexes.Length; k++) {
                if (pair.first == contexts[currentContextIndex].rotateLeftIndexes[k]) {
                    if (contexts[currentContextIndex].directions[pair.first] <= 0)
                        finished = false;
                }
                else if (pair.second == contexts[currentContextIndex].rotateLeftIndexes[k]) {
                    if (contexts[currentContextIndex].directions[pair.second] <= 0)
                        finished = false;
                }
            }

            if (pair.required) {
                if (pair.hint.current < 0.9f)
                    finished = false;
            }
            else {
                if (pair.hint.current > 0.01f)
                    finished = false;
            }
        }
        contexts[currentContextIndex].isFinished = finished;

        // A hint is active only when both elements spin in opposite directions, e.g. 0.5 and -0.2;
        // 0.5 with 0.3, or 0.5 with 0, leaves it inactive. A rotate-left member with a negative
        // spin also makes it inactive.
        for (int i = 0; i < contexts[currentContextIndex].pairs.Length; i++) {
            bool firstRotatesLeft = false;
            bool secondRotatesLeft = false;
            for (int k = 0; k < contexts[currentContextIndex].rotateLeftIndexes.Length; k++) {
                if (contexts[currentContextIndex].pairs[i].first == contexts[currentContextIndex].rotateLeftIndexes[k])
                    firstRotatesLeft = true;
                if (contexts[currentContextIndex].pairs[i].second == contexts[currentContextIndex].rotateLeftIndexes[k])
                    secondRotatesLeft = true;
            }
            float firstDir = contexts[currentContextIndex].directions[contexts[currentContextIndex].pairs[i].first];
            float secondDir = contexts[currentContextIndex].directions[contexts[currentContextIndex].pairs[i].second];

            bool active = true;
            if (firstRotatesLeft && firstDir < 0)
                active = false;
            if (secondRotatesLeft && secondDir < 0)
                active = false;
            if (!(firstDir > 0 && secondDir < 0) && !(firstDir < 0 && secondDir > 0))
                active = false;
            if (firstDir == 0)
                active = false;
            if (secondDir == 0)
                active = false;

            // Active hints are stamped with 1 and inactive ones with -1; the finish test above
            // reads the resulting current values on the next frame.
            stampNow(contexts[currentContextIndex].pairs[i].hint, active ? 1 : -1, 0, false);
        }
    }

    /// <summary>
    /// Returns the waypoint index to head for. Once the ship is within reach of wps[currentWP], or
    /// the lever direction has just reversed, it returns the next index in the lever's direction;
    /// otherwise it returns currentWP. With repeat the index wraps; without it the result can be -1
    /// or wps.Length, which callers turn into a route change. currentWP must be a valid index of
    /// wps.
    /// </summary>
    private static int updateWP(int currentWP, Element[] wps, bool repeat = true) {
        int returnWP = currentWP;
        int nextWP = currentWP;
        bool lastSwitchChange = false;

        // Going forward with repeat, index 16 of the 17 standard waypoints wraps to 0.
        if (lever.current > 0.6f) {
            if (repeat)
                nextWP = (int)Mathf.Repeat(nextWP + 1, wps.Length);
            else
                ++nextWP;

            // A change from backward (0) to forward counts as a reversal; the initial -1 never
            // does.
            if (lastSwitch == 0)
                lastSwitchChange = true;
            lastSwitch = 1;
        }
        else if (lever.current < 0.4f) {
            if (repeat)
                nextWP = (int)Mathf.Repeat(nextWP - 1, wps.Length);
            else
                --nextWP;
            if (lastSwitch == 1)
                lastSwitchChange = true;
            lastSwitch = 0;
        }
        else
            returnWP = nextWP;

        // Reach distance is 10 units, or 15 for wpc6 and wpc8.
        float reachDistance = 10f;

        if (wps[currentWP] == wpc6 || wps[currentWP] == wpc8)
            reachDistance = 15f;

        // A reversal advances at once, even far from the waypoint: going forward towards index 8
        // and pulling the lever below 0.4 returns 7 on the next call.
        if ((Vector3.Distance(empShip.gameObject.transform.position, wps[currentWP].gameObject.transform.position) < reachDistance) || lastSwitchChange) {
            bool isDock = false;
            for (int i = 0; i < docks.Length; i++) {
                if (wps[currentWP] == docks[i])
                    isDock = true;
            }

            // The dock test uses the waypoint just reached or reversed away from, so reversing
            // while headed for a dock also starts the slow-down. Reaching wp8 going forward sets
            // dockSlowDown and returns 9; Update then eases the lever to 0.5, and the ship stops
            // once the lever is inside 0.4 to 0.6.
            if (isDock)
                dockSlowDown = true;

            returnWP = nextWP;
        }

        return returnWP;
    }

}
