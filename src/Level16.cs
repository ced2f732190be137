/*
 * Runs one puzzle level from static fields. init builds each rotating-button puzzle, the item
 * tables, the starting visibility and the sounds. processEvent then handles drags and taps,
 * per-frame updates and pointer releases: it moves handles, judges puzzle solutions and unlocks
 * the next areas. Each rotating-button puzzle is three parallel arrays. handleButtonInput presses
 * and releases its buttons on release, and rotateButtons animates and judges them each frame while
 * that puzzle's camera is on top of the stack. save and load stream the puzzle arrays, the
 * counters and both timed-move queues in one fixed order, while hotspot3 and hotspot4 are set only
 * in init.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Every member is static, so only one copy of this level's state exists at a time. Calling init
/// again resets the counters, the flags and both queues, and load overwrites the fields that init
/// filled, apart from the hotspot sets and the element setup done in init.
/// </summary>
public class Level16 : LevelBase16 {

    //==========================================================
    // Load
    //==========================================================
    public static void load(BinaryReader reader) {
        // Fields are read in exactly the order save writes them. First the bool, then, for p1, p2,
        // p4, p5, p7, p8 and p9, an element array, a position array and a validate array, each
        // with its count first. Then come the rod counter and the two queues. A change in one
        // method needs the same change in the other, or every later field is read from the wrong
        // bytes.
        tookOneRotButton = reader.ReadBoolean();

        // Each array is sized from the Int32 count read just before it, so a stored count of 0
        // gives an empty array and the following loop does nothing.
        p1 = new Element[reader.ReadInt32()];
        for (int i = 0; i < p1.Length; i++)
            p1[i] = CameraControls.readElement(reader);
        // Rest positions are taken from the stream, not re-read from the scene. handleButtonInput
        // and rotateButtons compare live localPositions against them by index, so entry i must
        // belong to p1[i].
        p1OrigianlPositions = new Vector3[reader.ReadInt32()];
        for (int i = 0; i < p1OrigianlPositions.Length; i++)
            p1OrigianlPositions[i] = UnityUtils.readVector3(reader);
        // The validate list is matched against p1 by reference in rotateButtons, so readElement
        // has to return the same Element objects that appear in p1 for the check to find them.
        p1ElementsToValidate = new Element[reader.ReadInt32()];
        for (int i = 0; i < p1ElementsToValidate.Length; i++)
            p1ElementsToValidate[i] = CameraControls.readElement(reader);

        p2 = new Element[reader.ReadInt32()];
        for (int i = 0; i < p2.Length; i++)
            p2[i] = CameraControls.readElement(reader);
        p2OrigianlPositions = new Vector3[reader.ReadInt32()];
        for (int i = 0; i < p2OrigianlPositions.Length; i++)
            p2OrigianlPositions[i] = UnityUtils.readVector3(reader);
        p2ElementsToValidate = new Element[reader.ReadInt32()];
        for (int i = 0; i < p2ElementsToValidate.Length; i++)
            p2ElementsToValidate[i] = CameraControls.readElement(reader);

        p4 = new Element[reader.ReadInt32()];
        for (int i = 0; i < p4.Length; i++)
            p4[i] = CameraControls.readElement(reader);
        p4OrigianlPositions = new Vector3[reader.ReadInt32()];
        for (int i = 0; i < p4OrigianlPositions.Length; i++)
            p4OrigianlPositions[i] = UnityUtils.readVector3(reader);
        p4ElementsToValidate = new Element[reader.ReadInt32()];
        for (int i = 0; i < p4ElementsToValidate.Length; i++)
            p4ElementsToValidate[i] = CameraControls.readElement(reader);

        p5 = new Element[reader.ReadInt32()];
        for (int i = 0; i < p5.Length; i++)
            p5[i] = CameraControls.readElement(reader);
        p5OrigianlPositions = new Vector3[reader.ReadInt32()];
        for (int i = 0; i < p5OrigianlPositions.Length; i++)
            p5OrigianlPositions[i] = UnityUtils.readVector3(reader);
        p5ElementsToValidate = new Element[reader.ReadInt32()];
        for (int i = 0; i < p5ElementsToValidate.Length; i++)
            p5ElementsToValidate[i] = CameraControls.readElement(reader);

        p7 = new Element[reader.ReadInt32()];
        for (int i = 0; i < p7.Length; i++)
            p7[i] = CameraControls.readElement(reader);
        p7OrigianlPositions = new Vector3[reader.ReadInt32()];
        for (int i = 0; i < p7OrigianlPositions.Length; i++)
            p7OrigianlPositions[i] = UnityUtils.readVector3(reader);
        p7ElementsToValidate = new Element[reader.ReadInt32()];
        for (int i = 0; i < p7ElementsToValidate.Length; i++)
            p7ElementsToValidate[i] = CameraControls.readElement(reader);

        p8 = new Element[reader.ReadInt32()];
        for (int i = 0; i < p8.Length; i++)
            p8[i] = CameraControls.readElement(reader);
        p8OrigianlPositions = new Vector3[reader.ReadInt32()];
        for (int i = 0; i < p8OrigianlPositions.Length; i++)
            p8OrigianlPositions[i] = UnityUtils.readVector3(reader);
        p8ElementsToValidate = new Element[reader.ReadInt32()];
        for (int i = 0; i < p8ElementsToValidate.Length; i++)
            p8ElementsToValidate[i] = CameraControls.readElement(reader);

        p9 = new Element[reader.ReadInt32()];
        for (int i = 0; i < p9.Length; i++)
            p9[i] = CameraControls.readElement(reader);
        p9OrigianlPositions = new Vector3[reader.ReadInt32()];
        for (int i = 0; i < p9OrigianlPositions.Length; i++)
            p9OrigianlPositions[i] = UnityUtils.readVector3(reader);
        p9ElementsToValidate = new Element[reader.ReadInt32()];
        for (int i = 0; i < p9ElementsToValidate.Length; i++)
            p9ElementsToValidate[i] = CameraControls.readElement(reader);

        // numOfPlacedRod3Items decides which item rod3 accepts next in processEvent, so it has to
        // come back with the same value it had when saved.
        numOfPlacedRod3Items = reader.ReadInt32();

        // Each entry is rebuilt from three reads: remaining seconds, element, then rest position.
        // Remaining time carries over. For example, a button pressed 0.4 s before saving on a 1 s
        // delay still moves 0.6 s after loading.
        int delayLength = reader.ReadInt32();
        delayElements = new List<EffectElement>(delayLength);
        for (int i = 0; i < delayLength; i++) {
            EffectElement eff = new EffectElement();
            eff.remainingDelay = reader.ReadSingle();
            eff.reference = CameraControls.readElement(reader);
            eff.originalPosition = UnityUtils.readVector3(reader);
            delayElements.Add(eff);
        }

        // Same record layout as the delay queue. These entries put their element back at
        // originalPosition when their time runs out.
        int returnLength = reader.ReadInt32();
        returnElements = new List<EffectElement>(returnLength);
        for (int i = 0; i < returnLength; i++) {
            EffectElement eff = new EffectElement();
            eff.remainingDelay = reader.ReadSingle();
            eff.reference = CameraControls.readElement(reader);
            eff.originalPosition = UnityUtils.readVector3(reader);
            returnElements.Add(eff);
        }
    }

    //==========================================================
    // Save
    //==========================================================
    public static void save(BinaryWriter writer) {
        // Arrays are written as their Length followed by each entry, and lists as their Count
        // followed by each entry, matching the reads in load. Every array and both lists are
        // dereferenced, so init or load must have filled them before save runs.
        writer.Write(tookOneRotButton);

        writer.Write(p1.Length);
        for (int i = 0; i < p1.Length; i++)
            CameraControls.writeElement(writer, p1[i]);
        writer.Write(p1OrigianlPositions.Length);
        for (int i = 0; i < p1OrigianlPositions.Length; i++)
            UnityUtils.writeVector3(writer, p1OrigianlPositions[i]);
        writer.Write(p1ElementsToValidate.Length);
        for (int i = 0; i < p1ElementsToValidate.Length; i++)
            CameraControls.writeElement(writer, p1ElementsToValidate[i]);

        writer.Write(p2.Length);
        for (int i = 0; i < p2.Length; i++)
            CameraControls.writeElement(writer, p2[i]);
        writer.Write(p2OrigianlPositions.Length);
        for (int i = 0; i < p2OrigianlPositions.Length; i++)
            UnityUtils.writeVector3(writer, p2OrigianlPositions[i]);
        writer.Write(p2ElementsToValidate.Length);
        for (int i = 0; i < p2ElementsToValidate.Length; i++)
            CameraControls.writeElement(writer, p2ElementsToValidate[i]);

        writer.Write(p4.Length);
        for (int i = 0; i < p4.Length; i++)
            CameraControls.writeElement(writer, p4[i]);
        writer.Write(p4OrigianlPositions.Length);
        for (int i = 0; i < p4OrigianlPositions.Length; i++)
            UnityUtils.writeVector3(writer, p4OrigianlPositions[i]);
        writer.Write(p4ElementsToValidate.Length);
        for (int i = 0; i < p4ElementsToValidate.Length; i++)
            CameraControls.writeElement(writer, p4ElementsToValidate[i]);

        writer.Write(p5.Length);
        for (int i = 0; i < p5.Length; i++)
            CameraControls.writeElement(writer, p5[i]);
        writer.Write(p5OrigianlPositions.Length);
        for (int i = 0; i < p5OrigianlPositions.Length; i++)
            UnityUtils.writeVector3(writer, p5OrigianlPositions[i]);
        writer.Write(p5ElementsToValidate.Length);
        for (int i = 0; i < p5ElementsToValidate.Length; i++)
            CameraControls.writeElement(writer, p5ElementsToValidate[i]);

        writer.Write(p7.Length);
        for (int i = 0; i < p7.Length; i++)
            CameraControls.writeElement(writer, p7[i]);
        writer.Write(p7OrigianlPositions.Length);
        for (int i = 0; i < p7OrigianlPositions.Length; i++)
            UnityUtils.writeVector3(writer, p7OrigianlPositions[i]);
        writer.Write(p7ElementsToValidate.Length);
        for (int i = 0; i < p7ElementsToValidate.Length; i++)
            CameraControls.writeElement(writer, p7ElementsToValidate[i]);

        writer.Write(p8.Length);
        for (int i = 0; i < p8.Length; i++)
            CameraControls.writeElement(writer, p8[i]);
        writer.Write(p8OrigianlPositions.Length);
        for (int i = 0; i < p8OrigianlPositions.Length; i++)
            UnityUtils.writeVector3(writer, p8OrigianlPositions[i]);
        writer.Write(p8ElementsToValidate.Length);
        for (int i = 0; i < p8ElementsToValidate.Length; i++)
            CameraControls.writeElement(writer, p8ElementsToValidate[i]);

        writer.Write(p9.Length);
        for (int i = 0; i < p9.Length; i++)
            CameraControls.writeElement(writer, p9[i]);
        writer.Write(p9OrigianlPositions.Length);
        for (int i = 0; i < p9OrigianlPositions.Length; i++)
            UnityUtils.writeVector3(writer, p9OrigianlPositions[i]);
        writer.Write(p9ElementsToValidate.Length);
        for (int i = 0; i < p9ElementsToValidate.Length; i++)
            CameraControls.writeElement(writer, p9ElementsToValidate[i]);

        writer.Write(numOfPlacedRod3Items);

        // Each queue entry is written as a float delay, the element, then a Vector3 rest position,
        // matching the three reads per entry in load.
        writer.Write(delayElements.Count);
        foreach (EffectElement e in delayElements) {
            writer.Write(e.remainingDelay);
            CameraControls.writeElement(writer, e.reference);
            UnityUtils.writeVector3(writer, e.originalPosition);
        }
        writer.Write(returnElements.Count);
        foreach (EffectElement e in returnElements) {
            writer.Write(e.remainingDelay);
            CameraControls.writeElement(writer, e.reference);
            UnityUtils.writeVector3(writer, e.originalPosition);
        }

    }

    //==========================================================
    // Stuff
    //==========================================================
    private enum Items {
        /// <summary>
        /// These values are the item ids passed to takeItem and usingItem in processEvent. The
        /// offsets and pickup elements given to initItems in init are listed in this same order, so
        /// adding or moving an item means changing all three lists together.
        /// </summary>
        Puzzle2BridgeKey = 0,
        RotButton1 = 1,
        RotButton2 = 2,
        Stick = 3,
        BallPlacement = 4,
        Ball = 5,
        Key = 6
    }

    /// <summary>
    /// The quest ids that processEvent passes to solveQuest. Each call uses one of these literal
    /// strings, so renaming an entry here means renaming it at its solveQuest call as well. The
    /// same array is given as both initQuests arguments.
    /// </summary>
    private static string[] quests = {
        "OpenBridge1",
        "SolveRot1",
        "GetBridgeKey",
        "UseBridgeKey",
        "SolveRot2",
        "SolveRot4",
        "GetRotButtons",
        "SolveBridgePuzzle",
        "SolveRot7",
        "GetBall",
        "SolveRot5",
        "GetBallPlacement",
        "SolveRot8",
        "GetStick",
        "GetKey",
        "OpenPortalDoor",
        "UseKey"
    };

    /// <summary>
    /// Built in init from regularHotspots(2) and regularHotspots(4). hotspot3 is used only by the
    /// three right-bridge handles. hotspot4 serves the bridge-1 handles, the rods, the puzzle
    /// buttons and their random start values.
    /// </summary>
    private static Hotspot[] hotspot3;
    private static Hotspot[] hotspot4;

    /// <summary>
    /// Pending timed moves. handleButtonInput adds entries and the Update branch drains them, at
    /// most one per list per frame. Delay entries push a button in after their time; return entries
    /// put a pushed button back.
    /// </summary>
    private static List<EffectElement> delayElements;
    private static List<EffectElement> returnElements;
    /// <summary>
    /// Set by whichever rot-button pickup comes first, so that the second pickup, in either order,
    /// is the one that solves GetRotButtons.
    /// </summary>
    private static bool tookOneRotButton;

    /// <summary>
    /// Each pN group is parallel. pN lists the puzzle's buttons, and pNOrigianlPositions[i] is the
    /// rest localPosition of pN[i]. pNElementsToValidate is the subset that rotateButtons requires
    /// to be correct, found by reference in pN.
    /// </summary>
    private static Element[] p1;
    private static Vector3[] p1OrigianlPositions;
    private static Element[] p1ElementsToValidate;

    private static Element[] p2;
    private static Vector3[] p2OrigianlPositions;
    private static Element[] p2ElementsToValidate;

    private static Element[] p4;
    private static Vector3[] p4OrigianlPositions;
    private static Element[] p4ElementsToValidate;

    private static Element[] p5;
    private static Vector3[] p5OrigianlPositions;
    private static Element[] p5ElementsToValidate;

    private static Element[] p7;
    private static Vector3[] p7OrigianlPositions;
    private static Element[] p7ElementsToValidate;

    private static Element[] p8;
    private static Vector3[] p8OrigianlPositions;
    private static Element[] p8ElementsToValidate;

    private static Element[] p9;
    private static Vector3[] p9OrigianlPositions;
    private static Element[] p9ElementsToValidate;

    /// <summary>
    /// Items placed on rod3, from 0 to 3. The order is stick, then ball placement, then ball,
    /// because each placement requires the count to be 0, 1 or 2 respectively.
    /// </summary>
    private static int numOfPlacedRod3Items;

    /// <summary>
    /// One timed move. remainingDelay drops by Time.deltaTime on each Update, reference is the
    /// button to move, and originalPosition is its rest position, from which the target position is
    /// worked out.
    /// </summary>
    private class EffectElement {
        public float remainingDelay;
        public Element reference;
        public Vector3 originalPosition;
    }

    //==========================================================
    // Init
    //==========================================================
    public static void init() {
        // Runs before everything else in init. The rest of the method resets this level's fields,
        // so a second call discards progress in them.
        initLevel();
        // The offsets and pickup elements are listed in Items enum order (0 Puzzle2BridgeKey
        // through 6 Key, which pairs with item_chestKeyPickup).
        initItems(typeof(Items),
            new ItemTransformOffset[] {
                new ItemTransformOffset(0.1f, 0.15f, 0f, -26.98f, 53.8f, 94.3f, 15f),
                new ItemTransformOffset(-0.01f, 0.1f, 0f, -83.3f, 142.2f, 0f, 3f),
                new ItemTransformOffset(-0.01f, 0.1f, 0f, -83.3f, 142.2f, 0f, 3f),
                new ItemTransformOffset(0.02f, -0.033f, 0f, -83.3f, 142.2f, 0f, 23f),
                new ItemTransformOffset(-0.01f, -0.099f, 0f, -83.3f, 142.2f, 0f, 30f),
                new ItemTransformOffset(-0.01f, -0.027f, 0f, -83.3f, 142.2f, 0f, 35f),
                new ItemTransformOffset(0f, 0f, 0f, 165.1f, 127.2f, 42.8f, 25f)
            },
            new Element[] {
                item_puzzle2BridgeKeyPickup,
                item_rotButton1Pickup,
                item_rotButton2Pickup,
                item_stick,
                item_ballPlacement,
                item_ball,
                item_chestKeyPickup
            }
        );
        initQuests(quests, quests);

        // Cleared here and then set back to true after the first rot-button pickup; save and load
        // keep it across reloads.
        tookOneRotButton = false;

        // Both hotspot sets must exist before the button loops below, which index hotspot4 to pick
        // each button's start value.
        hotspot3 = regularHotspots(2);
        hotspot4 = regularHotspots(4);

        // New empty queues, so no timed move from an earlier run carries into this one.
        delayElements = new List<EffectElement>();
        returnElements = new List<EffectElement>();

        #region Inits interactions with elements
        // This order fixes the index shared with p1OrigianlPositions, 25 buttons in all. Only the
        // six in p1ElementsToValidate decide whether the puzzle is solved.
        p1 = new Element[]{
            p1b1,
            sp1b2,
            p1b3,
            p1b4,
            p1b5,
            p1b6,
            p1b7,
            p1b8,
            p1b9,
            p1b10,
            sp1b11,
            p1b12,
            p1b13,
            p1b14,
            p1b15,
            sp1b16,
            p1b17,
            p1b18,
            p1b19,
            p1b20,
            sp1b21,
            p1b22,
            p1b23,
            p1b24,
            p1b25
        };
        p1ElementsToValidate = new Element[]{
            sp1b2,
            p1b6,
            p1b7,
            sp1b11,
            sp1b16,
            sp1b21
        };
        // For every button, the text after the first '.' in its name is its flag string. Each
        // button gets a rotation axis and has its current localPosition recorded as its rest
        // position. Buttons without an 'n' in the flags also get a random hotspot4 value in
        // current, target and commited. Random.Range with int bounds excludes the upper bound, so
        // the index runs from 0 to Length - 1.
        p1OrigianlPositions = new Vector3[p1.Length];
        for (int i = 0; i < p1.Length; i++) {
            // A name with no '.' makes nameParts[1] throw here, before any later button is set up.
            string[] nameParts = p1[i].name.Split('.');
            string flags = nameParts[1];
            CameraControls.setElementAxis(p1[i], Vector3.forward, RepeatMode.Repeat, float.NaN, float.NaN);
            p1OrigianlPositions[i] = p1[i].gameObject.transform.localPosition;
            if (!flags.Contains("n")) p1[i].current = p1[i].target = p1[i].commited = hotspot4[Random.Range(0, hotspot4.Length)].position;
        }

        p2 = new Element[]{
            p2b1,
            np2b2,
            p2b3,
            np2b4,
            p2b5,
            p2b6,
            p2b7,
            p2b8,
            sp2b9,
            p2b10,
            p2b11,
            p2b12,
            p2b13,
            np2b14,
            p2b15,
            sp2b16,
            sp2b17,
            p2b18,
            p2b19,
            p2b20,
            sp2b21,
            p2b22,
            sp2b23,
            p2b24,
            np2b25
        };
        // Fifteen of the 25 p2 buttons must be correct. np2b14 is in this list, so it is checked
        // by rotateButtons if its flags do not start with 'n'.
        p2ElementsToValidate = new Element[]{
            p2b5,
            sp2b9,
            p2b10,
            p2b11,
            p2b12,
            p2b13,
            np2b14,
            sp2b16,
            sp2b17,
            p2b18,
            p2b19,
            sp2b21,
            p2b22,
            sp2b23,
            p2b24
        };
        p2OrigianlPositions = new Vector3[p2.Length];
        for (int i = 0; i < p2.Length; i++) {
            string[] nameParts = p2[i].name.Split('.');
            string flags = nameParts[1];
            CameraControls.setElementAxis(p2[i], Vector3.forward, RepeatMode.Repeat, float.NaN, float.NaN);
            p2OrigianlPositions[i] = p2[i].gameObject.transform.localPosition;
            if (!flags.Contains("n")) p2[i].current = p2[i].target = p2[i].commited = hotspot4[Random.Range(0, hotspot4.Length)].position;
        }

        p4 = new Element[]{
            np4b1,
            sp4b2,
            sp4b3,
            p4b4,
            p4b5,
            sp4b6,
            p4b7,
            p4b8,
            np4b9,
            p4b10,
            p4b11,
            np4b12,
            p4b13,
            sp4b14,
            p4b15,
            sp4b16,
            p4b17,
            p4b18,
            p4b19,
            np4b20,
            p4b21,
            sp4b22,
            p4b23,
            p4b24,
            p4b25
        };
        // Fifteen of the 25 p4 buttons must be correct for the hint lid to open.
        p4ElementsToValidate = new Element[]{
            sp4b2,
            sp4b3,
            p4b4,
            sp4b6,
            p4b7,
            np4b9,
            p4b11,
            np4b12,
            sp4b14,
            sp4b16,
            p4b18,
            p4b19,
            p4b21,
            sp4b22,
            p4b23
        };
        p4OrigianlPositions = new Vector3[p4.Length];
        for (int i = 0; i < p4.Length; i++) {
            string[] nameParts = p4[i].name.Split('.');
            string flags = nameParts[1];
            CameraControls.setElementAxis(p4[i], Vector3.forward, RepeatMode.Repeat, float.NaN, float.NaN);
            p4OrigianlPositions[i] = p4[i].gameObject.transform.localPosition;
            if (!flags.Contains("n")) p4[i].current = p4[i].target = p4[i].commited = hotspot4[Random.Range(0, hotspot4.Length)].position;
        }

        p5 = new Element[]{
            p5b1,
            p5b2,
            rp5b3,
            rsp5b4,
            sp5b5,
            sp5b6,
            p5b7,
            np5b8,
            sp5b9
        };
        // Every p5 button except np5b8 is listed, so eight of the nine must be correct.
        p5ElementsToValidate = new Element[]{
            p5b1,
            p5b2,
            rp5b3,
            rsp5b4,
            sp5b5,
            sp5b6,
            p5b7,
            sp5b9
        };
        p5OrigianlPositions = new Vector3[p5.Length];
        for (int i = 0; i < p5.Length; i++) {
            string[] nameParts = p5[i].name.Split('.');
            string flags = nameParts[1];
            CameraControls.setElementAxis(p5[i], Vector3.forward, RepeatMode.Repeat, float.NaN, float.NaN);
            p5OrigianlPositions[i] = p5[i].gameObject.transform.localPosition;
            if (!flags.Contains("n")) p5[i].current = p5[i].target = p5[i].commited = hotspot4[Random.Range(0, hotspot4.Length)].position;
        }

        p7 = new Element[]{
            p7b1,
            p7b2,
            p7b3,
            p7b4,
            p7b5,
            np7b6,
            p7b7,
            p7b8,
            p7b9,
            p7b10,
            p7b11,
            p7b12,
            p7b13,
            p7b14,
            p7b15,
            p7b16,
            p7b17,
            np7b18,
            p7b19,
            np7b20,
            p7b21,
            p7b22,
            p7b23,
            p7b24,
            p7b25
        };
        // Sixteen of the 25 p7 buttons are checked. The np-prefixed ones and a few others are left
        // free.
        p7ElementsToValidate = new Element[]{
            p7b1,
            p7b2,
            p7b3,
            p7b4,
            p7b7,
            p7b8,
            p7b9,
            p7b10,
            p7b11,
            p7b14,
            p7b15,
            p7b16,
            p7b17,
            p7b19,
            p7b22,
            p7b23
        };
        p7OrigianlPositions = new Vector3[p7.Length];
        for (int i = 0; i < p7.Length; i++) {
            string[] nameParts = p7[i].name.Split('.');
            string flags = nameParts[1];
            CameraControls.setElementAxis(p7[i], Vector3.forward, RepeatMode.Repeat, float.NaN, float.NaN);
            p7OrigianlPositions[i] = p7[i].gameObject.transform.localPosition;
            if (!flags.Contains("n")) p7[i].current = p7[i].target = p7[i].commited = hotspot4[Random.Range(0, hotspot4.Length)].position;
        }

        p8 = new Element[]{
            p8b1,
            rp8b2,
            rp8b3,
            p8b4,
            rp8b5,
            p8b6,
            rp8b7,
            np8b8,
            rp8b9,
            p8b10,
            p8b11,
            rp8b12,
            rp8b13,
            p8b14,
            np8b15,
            p8b16,
            rp8b17,
            p8b18,
            np8b19,
            p8b20,
            rp8b21,
            p8b22,
            sp8b23,
            p8b24,
            rp8b25
        };
        // Ten of the 25 p8 buttons are checked, including np8b15 and np8b19.
        p8ElementsToValidate = new Element[]{
            rp8b3,
            p8b4,
            rp8b9,
            p8b10,
            np8b15,
            np8b19,
            p8b20,
            p8b22,
            sp8b23,
            p8b24
        };
        p8OrigianlPositions = new Vector3[p8.Length];
        for (int i = 0; i < p8.Length; i++) {
            string[] nameParts = p8[i].name.Split('.');
            string flags = nameParts[1];
            CameraControls.setElementAxis(p8[i], Vector3.forward, RepeatMode.Repeat, float.NaN, float.NaN);
            p8OrigianlPositions[i] = p8[i].gameObject.transform.localPosition;
            if (!flags.Contains("n")) p8[i].current = p8[i].target = p8[i].commited = hotspot4[Random.Range(0, hotspot4.Length)].position;
        }

        p9 = new Element[]{
            p9b1,
            p9b2
        };
        p9ElementsToValidate = new Element[]{
            p9b1,
            p9b2
        };
        // Unlike the other puzzles, this loop reads no name flags. Both p9 buttons get
        // Vector3.right as their axis and both start at a random hotspot4 value.
        p9OrigianlPositions = new Vector3[p9.Length];
        for (int i = 0; i < p9.Length; i++) {
            CameraControls.setElementAxis(p9[i], Vector3.right, RepeatMode.Repeat, float.NaN, float.NaN);
            p9OrigianlPositions[i] = p9[i].gameObject.transform.localPosition;
            p9[i].current = p9[i].target = p9[i].commited = hotspot4[Random.Range(0, hotspot4.Length)].position;
        }

        // Start values for two of the right-bridge handles. checkIfRightBridgeDone needs handle1
        // at 0.5, handle2 at 1 and handle3 at 0, and handle1 gets no start value here.
        handle2.current = handle2.commited = 0.5f;
        handle3.current = handle3.commited = 1f;

        #endregion

        #region Attach states
        camRight1.cameraType = CameraType.LookX100;
        camMain.cameraType = camLeft1.cameraType = CameraType.MoveOneWayY;

        // Hides or disables everything the puzzles unlock later; processEvent turns each part back
        // on. For example, SolveRot4 makes both rot-button pickups and all three handles usable.
        puzzle2BridgeKeyPlaced.visible = chestKeyPlaced.visible = false;
        item_puzzle2BridgeKeyPickup.usable = item_rotButton1Pickup.usable = item_rotButton2Pickup.usable = false;

        // The p9 buttons stay hidden until their rot-button items are placed. Update and Up both
        // require both to be visible before they touch p9.
        p9b1.visible = p9b2.visible = false;
        handle1.usable = handle2.usable = handle3.usable = false;

        // The three rod3 items become visible only as pickups (after puzzle 8, 5 and 7) and as
        // placed parts (after placement on rod3).
        item_stick.visible = item_ballPlacement.visible = item_ball.visible = false;
        stickPlaced.visible = ballPlacementPlaced.visible = ballPlaced.visible = false;

        // Zoom points behind unsolved steps start unusable. puzzle1Zoom opens with bridge 1,
        // right1Zoom with the right bridge, puzzle8Zoom once both covers are off, leftForwardZoom
        // with the bridge key, and leftLeftZoom with puzzle 8.
        puzzle1Zoom.usable = right1Zoom.usable = puzzle8Zoom.usable = leftForwardZoom.usable = leftLeftZoom.usable = false;
        numOfPlacedRod3Items = 0;
        note3.usable = false;

        Debug.Log(Resources.Load("PortalParticles"));
        // The particle object is parented to portalEnergy with worldPositionStays false, so it
        // takes portalEnergy's transform. It starts inactive until the chest key is placed.
        portalParticles = Object.Instantiate(Resources.Load("PortalParticles")) as GameObject;
        portalParticles.transform.SetParent(portalEnergy.gameObject.transform, false);
        portalParticles.SetActive(false);
        portalEnergy.visible = false;
        portal.usable = false;
        #endregion

        #region Attach sounds
        // Sound setup. Which field gets the sound (soundActivate, soundSlide, soundLoop or
        // soundCustom) decides the kind of event the element uses it for.
        chestKeyPlaced.soundActivate = new Sound(AudioLib.gateStoneInsert, false, 50f, 70f, 1);
        portal.soundLoop = new Sound(AudioLib.portalAmbience, true, 50f, 70f, 1f);
        portalEnergy.soundActivate = new Sound(AudioLib.portalOpen, false, 50f, 70f, 1f);

        puzzle1BridgeHandle1.soundSlide = new Sound(AudioLib.stoneCaseSlide, true, 50f, 70f, 0.5f);
        puzzle1BridgeHandle2.soundSlide = new Sound(AudioLib.stoneCaseSlide, true, 50f, 70f, 0.5f);
        puzzle1Bridge.soundSlide = new Sound(AudioLib.hugeStoneSlide, true, 50f, 70f, 1f);
        // Every puzzle button gets the same click in soundCustom. handleButtonInput plays it when
        // a resting button is pressed.
        for (int i = 0; i < p1.Length; i++)
            p1[i].soundCustom = new Sound(AudioLib.stoneClick, false, 50f, 70f, 1f);

        puzzle2BridgeKeyCover.soundSlide = new Sound(AudioLib.stoneCaseSlide, true, 50f, 70f, 1f);
        puzzle2BridgeKeyPlaced.soundActivate = new Sound(AudioLib.smallStoneInsert, 0.7f);
        puzzle2BridgeKeyPlaced.soundSlide = new Sound(AudioLib.stoneSlide, true, 50f, 70f, 1f);
        puzzle2Bridge.soundSlide = new Sound(AudioLib.hugeStoneSlide, true, 50f, 70f, 1f);
        for (int i = 0; i < p2.Length; i++)
            p2[i].soundCustom = new Sound(AudioLib.stoneClick, false, 50f, 70f, 1f);

        for (int i = 0; i < p4.Length; i++)
            p4[i].soundCustom = new Sound(AudioLib.stoneClick, false, 50f, 70f, 1f);

        rotPuzzleHintLid.soundSlide = new Sound(AudioLib.hugeStoneSlide, true, 200f, 450f, 1);

        puzzleBridgeRightCover.soundSlide = new Sound(AudioLib.stoneCaseSlide, true, 40f, 120f, 1);
        handle1.soundSlide = new Sound(AudioLib.stoneSlide, true, 50f, 70f, 1f);
        handle2.soundSlide = new Sound(AudioLib.stoneSlide, true, 50f, 70f, 1f);
        handle3.soundSlide = new Sound(AudioLib.stoneSlide, true, 50f, 70f, 1f);
        p9b1.soundActivate = new Sound(AudioLib.stoneClick, false, 50f, 70f, 1f);
        p9b2.soundActivate = new Sound(AudioLib.stoneClick, false, 50f, 70f, 1f);
        // Both p9 buttons share the same slide sound settings, but only p9b2 also gets
        // randomDelayStart and randomDelayEnd values.
        p9b1.soundSlide = new Sound(AudioLib.stoneSlide, true, 5f, 33f, 1f);
        p9b2.soundSlide = new Sound(AudioLib.stoneSlide, true, 5f, 33f, 1f);
        p9b2.soundSlide.randomDelayStart = 0.2f;
        p9b2.soundSlide.randomDelayEnd = 0.4f;
        bridgeRight.soundSlide = new Sound(AudioLib.hugeStoneSlide, true, 50f, 140f, 1);

        for (int i = 0; i < p5.Length; i++)
            p5[i].soundCustom = new Sound(AudioLib.stoneClick, false, 50f, 70f, 1f);
        puzzle5Cover.soundSlide = new Sound(AudioLib.stoneCaseSlide, true, 50f, 70f, 1f);

        for (int i = 0; i < p7.Length; i++)
            p7[i].soundCustom = new Sound(AudioLib.stoneClick, false, 50f, 70f, 1f);
        puzzle7Cover.soundSlide = new Sound(AudioLib.stoneCaseSlide, true, 50f, 70f, 1f);

        for (int i = 0; i < p8.Length; i++)
            p8[i].soundCustom = new Sound(AudioLib.stoneClick, false, 50f, 70f, 1f);

        puzzle8Cover.soundSlide = new Sound(AudioLib.stoneCaseSlide, true, 50f, 70f, 1f);
        puzzle8Bridge.soundSlide = new Sound(AudioLib.hugeStoneSlide, true, 50f, 200f, 1f);

        bridgePortalKey.soundSlide = new Sound(AudioLib.hugeStoneSlide, true, 50f, 70f, 1f);

        stickPlaced.soundActivate = new Sound(AudioLib.stoneClickShort, false, 50f, 70f, 1f);
        ballPlacementPlaced.soundActivate = new Sound(AudioLib.ballPlacement, 0.8f);
        ballPlaced.soundActivate = new Sound(AudioLib.putBall, 0.5f);

        rod1.soundSlide = new Sound(AudioLib.stoneCaseSlide, true, 50f, 70f, 0.5f);
        rod2.soundSlide = new Sound(AudioLib.stoneCaseSlide, true, 50f, 70f, 0.5f);
        stickPlaced.soundSlide = new Sound(AudioLib.stoneCaseSlide, true, 50f, 70f, 0.5f);
        rod4.soundSlide = new Sound(AudioLib.stoneCaseSlide, true, 50f, 70f, 0.5f);
        portalDoor.soundSlide = new Sound(AudioLib.hugeStoneSlide, true, 50f, 150f, 1f);

        noteRock.soundActivate = new Sound(AudioLib.stoneDrop, 0.7f);
        flap.soundSlide = new Sound(AudioLib.stoneCaseSlide, true, 50f, 70f, 0.6f);

        // Each entry pairs a from-camera and a to-camera with the sound for that move. The first
        // entry uses null as its from-camera and camMain as its target.
        initMovementSounds(new CameraPairSound[] {
            new CameraPairSound(null, camMain, new Sound(AudioLib.stoneWalk, true, 50f, 70f, 1f)),
            new CameraPairSound(camMain, camLeft1, new Sound(AudioLib.stoneRun, true, 50f, 70f, 1f)),
            new CameraPairSound(camLeft1, camFrontLever, new Sound(AudioLib.stoneWalk, true, 50f, 70f, 1f)),
            new CameraPairSound(camLeft1, camLeft2, new Sound(AudioLib.stoneRun, true, 50f, 70f, 1f)),
            new CameraPairSound(camLeft1, camLeftForward, new Sound(AudioLib.stoneWalk, true, 50f, 70f, 1f)),
            new CameraPairSound(camLeft1, camLeftLeft, new Sound(AudioLib.stoneRun, true, 50f, 70f, 1f)),
            new CameraPairSound(camLeftForward, camPuzzle2, new Sound(AudioLib.stoneWalk, true, 50f, 70f, 1f)),
            new CameraPairSound(camLeftForward, camPuzzle4, new Sound(AudioLib.stoneWalk, true, 50f, 70f, 1f)),
            new CameraPairSound(camLeft2, camPuzzle1, new Sound(AudioLib.stoneRun, true, 50f, 70f, 1f)),
            new CameraPairSound(camMain, camPuzzleBridgeRight, new Sound(AudioLib.sandStoneWalk, true, 50f, 70f, 1f)),
            new CameraPairSound(camMain, camFrontSteps, new Sound(AudioLib.stoneRun, true, 50f, 70f, 1f)),
            new CameraPairSound(camFrontSteps, camStepsButtons, new Sound(AudioLib.sandRun, true, 50f, 70f, 1f)),
            new CameraPairSound(camFrontSteps, camStepsHint, new Sound(AudioLib.sandRun, true, 50f, 70f, 1f)),
            new CameraPairSound(camFrontSteps, camStepsUp, new Sound(AudioLib.stoneRun, true, 50f, 70f, 1f)),
            new CameraPairSound(camMain, camRight1, new Sound(AudioLib.stoneRun, true, 50f, 70f, 1f)),
            new CameraPairSound(camRight1, camPuzzle7, new Sound(AudioLib.stoneRun, true, 50f, 70f, 1f)),
            new CameraPairSound(camRight1, camPuzzle5, new Sound(AudioLib.stoneRun, true, 50f, 70f, 1f)),
            new CameraPairSound(camRight1, camPuzzle8, new Sound(AudioLib.stoneRun, true, 50f, 70f, 1f)),
            new CameraPairSound(camStepsUp, camPortal, new Sound(AudioLib.stoneWalk, true, 50f, 70f, 1f))
        });

        // camMain is pushed last, after all setup. The Update and Up branches of processEvent read
        // the top entry of cameraStack, which they index at Count - 1.
        CameraControls.pushCamera(camMain, null, 1f);
        #endregion
    }

    //==========================================================
    // ProcessEvent
    //==========================================================
    public static void processEvent(InteractionEventType type) {

        //##########################################################
        // Hotspots
        //##########################################################
        if (type == InteractionEventType.TapOrClick ||
            type == InteractionEventType.DragEnd) {

            // Taps and drag ends both go through stateOffset; endDrag tells it which of the two it
            // is handling.
            bool endDrag = type == InteractionEventType.DragEnd;

            // The vertical pointer difference is scaled and negated, so a negative difference.y
            // raises the value. The bridge-1 handles use 0.4, and the right-bridge handles and
            // rods use 0.7.
            if (puzzle1BridgeHandle1.focused) stateOffset(puzzle1BridgeHandle1, CameraControls.difference.y * -0.4f, endDrag);
            if (puzzle1BridgeHandle2.focused) stateOffset(puzzle1BridgeHandle2, CameraControls.difference.y * -0.4f, endDrag);
            if (handle1.focused) stateOffset(handle1, CameraControls.difference.y * -0.7f, endDrag);
            if (handle2.focused) stateOffset(handle2, CameraControls.difference.y * -0.7f, endDrag);
            if (handle3.focused) stateOffset(handle3, CameraControls.difference.y * -0.7f, endDrag);
            if (rod1.focused) stateOffset(rod1, CameraControls.difference.y * -0.7f, endDrag);
            if (rod2.focused) stateOffset(rod2, CameraControls.difference.y * -0.7f, endDrag);
            // rod3 is the focus target, but stickPlaced is the element whose value moves. The
            // portal-door and flap checks read stickPlaced.current.
            if (rod3.focused) stateOffset(stickPlaced, CameraControls.difference.y * -0.7f, endDrag);
            if (rod4.focused) stateOffset(rod4, CameraControls.difference.y * -0.7f, endDrag);

            if (puzzle2BridgeKeyPlaced.focused) {
                // This uses a positive 0.3 factor, so the same drag moves it the opposite way from
                // the handles above.
                stateOffset(puzzle2BridgeKeyPlaced, CameraControls.difference.y * 0.3f, endDrag);
                // Once the committed value passes 0.65, the key counts as turned. The left-forward
                // area opens, the front lever zoom closes and usable is cleared on the key.
                if (puzzle2BridgeKeyPlaced.commited > 0.65f) {
                    leftForwardZoom.usable = true; // Now you can enter the puzzle
                    frontLeverZoom.usable = false; // Can't enter this puzzle anymore
                    CameraControls.showActionCamera(camActionFrontLever, 2, 0.25f, 0.5f);
                    stampNow(puzzle2BridgeKeyPlaced, 1f, 0.75f);
                    stampNow(puzzle2Bridge, 1f, 1f);
                    puzzle2BridgeKeyPlaced.usable = false;
                    solveQuest("UseBridgeKey");
                }
            }

        }

        //##########################################################
        // Update
        //##########################################################
        if (type == InteractionEventType.Update) {

            // The top of cameraStack is the view the player is in, and each puzzle check below
            // compares against it.
            Element currentCamera = CameraControls.cameraStack[CameraControls.cameraStack.Count - 1].reference;

            // Handle puzzles in update, because you can click while rotating them
            // This way we don't have to wait till you release a click
            #region RotatingButtons
            if (currentCamera == camPuzzle1)
                if (rotateButtons(p1, p1ElementsToValidate, p1OrigianlPositions))
                    if (!wasStamped(puzzle2BridgeKeyCover))
                    {
                        // Reached only while camPuzzle1 is on top, rotateButtons reports every p1
                        // validate button correct, and puzzle2BridgeKeyCover has no stamp. The
                        // reward stamps that cover and makes the bridge key pickup usable.
                        stampNow(puzzle2BridgeKeyCover, 1f, 0f);
                        item_puzzle2BridgeKeyPickup.usable = true;
                        solveQuest("SolveRot1");
                    }
            // rotateButtons both animates and judges, and it is called only for the puzzle whose
            // camera is on top. Buttons of puzzles not in view therefore get no movement from it.
            if (currentCamera == camPuzzle2)
                if (rotateButtons(p2, p2ElementsToValidate, p2OrigianlPositions))
                    if (!wasStamped(puzzleBridgeRightCover))
                    {
                        // Each reward block checks wasStamped on the element that the same block
                        // then passes to stampNow.
                        CameraControls.showActionCamera(camActionPuzzleBridgeRight, 2, 0f, 0.5f);
                        stampNow(puzzleBridgeRightCover, 1f, 1.5f);
                        solveQuest("SolveRot2");
                    }
            if (currentCamera == camPuzzle4)
                if (rotateButtons(p4, p4ElementsToValidate, p4OrigianlPositions))
                    if (!wasStamped(rotPuzzleHintLid))
                    {
                        CameraControls.showActionCamera(camActionHint, 2, 0f, 0.5f);
                        stampNow(rotPuzzleHintLid, 1f, 1.5f);
                        // Solving puzzle 4 unlocks both rot-button pickups and the three
                        // right-bridge handles at once. The bridge check still waits until both
                        // buttons are placed.
                        item_rotButton1Pickup.usable = item_rotButton2Pickup.usable = true;
                        handle1.usable = handle2.usable = handle3.usable = true;
                        solveQuest("SolveRot4");
                    }
            if (currentCamera == camPuzzle5)
                if (rotateButtons(p5, p5ElementsToValidate, p5OrigianlPositions))
                    if (!wasStamped(puzzle5Cover))
                    {
                        // Puzzle 5 reveals the ball placement, and puzzle 7 below reveals the
                        // ball. Together with the stick from puzzle 8, these are the three rod3
                        // items.
                        item_ballPlacement.visible = true;
                        stampNow(puzzle5Cover, 1f, 0f);
                        solveQuest("SolveRot5");
                    }
            if (currentCamera == camPuzzle7)
                if (rotateButtons(p7, p7ElementsToValidate, p7OrigianlPositions))
                    if (!wasStamped(puzzle7Cover))
                    {
                        item_ball.visible = true;
                        stampNow(puzzle7Cover, 1f, 0f);
                        solveQuest("SolveRot7");
                    }
            if (currentCamera == camPuzzle8)
                if (rotateButtons(p8, p8ElementsToValidate, p8OrigianlPositions))
                    if (!wasStamped(puzzle8Cover))
                    {
                        // Puzzle 8 stamps bridgePortalKey first and its own cover with a 2.5
                        // value, reveals the stick and opens leftLeftZoom.
                        stampNow(bridgePortalKey, 1f, 0.5f);
                        CameraControls.showActionCamera(camActionBridgePortal, 1.5f, 0f, 0.5f);
                        leftLeftZoom.usable = true;
                        item_stick.visible = true;
                        stampNow(puzzle8Cover, 1f, 2.5f);
                        solveQuest("SolveRot8");
                    }
            #endregion

            // The right-bridge check runs every frame once both rot buttons are placed, whatever
            // the camera. Through rotateButtons, the p9 buttons keep moving even when
            // camPuzzleBridgeRight is not in view.
            if (p9b1.visible && p9b2.visible)
                if (!wasStamped(bridgeRight))
                    checkIfRightBridgeDone();

            #region Effect objects
            // At most one entry finishes per frame: the loop stops after the first expired one, so
            // entries after it skip their decrement that frame. An expired entry moves its button
            // 0.02 toward -z from its rest position, the same press offset handleButtonInput
            // applies at once to buttons without 'd'. For example, an entry at 1 s with deltaTime
            // 0.02 expires on its 50th frame.
            for (int i = 0; i < delayElements.Count; i++) {
                delayElements[i].remainingDelay -= Time.deltaTime;
                if (delayElements[i].remainingDelay <= 0) {
                    Vector3 pos = delayElements[i].originalPosition;
                    pos.z -= 0.02f;
                    delayElements[i].reference.gameObject.transform.localPosition = pos;

                    // The entry is removed while looping by index, which is why the loop breaks
                    // right after; going on would skip the entry that shifts into index i.
                    delayElements.Remove(delayElements[i]);
                    break;
                }
            }

            // Those require both camera cover to be fully removed
            if (puzzle5Cover.current > 0.9f && puzzle7Cover.current > 0.9f) {
                // This needs puzzle5Cover and puzzle7Cover each above 0.9 and puzzle8Bridge not
                // yet stamped. The wasStamped guard stops it from running again on later frames.
                if (!wasStamped(puzzle8Bridge)) {
                    stampNow(puzzle8Bridge, 1f, 0.75f);
                    // If the player is looking at puzzle 7, camActionPuzzle87 is shown; from any
                    // other view, including puzzle 5, camActionPuzzle85 is shown.
                    Element camAction = currentCamera == camPuzzle7 ? camActionPuzzle87 : camActionPuzzle85;
                    CameraControls.showActionCamera(camAction, 2, 0f, 0.5f);
                    puzzle8Zoom.usable = true;
                }
            }

            // Same one-per-frame pattern as the delay queue, but an expired entry puts its button
            // back on its exact rest position. With the 2 s entries from handleButtonInput at
            // deltaTime 0.02, that is 100 frames.
            for (int i = 0; i < returnElements.Count; i++) {
                returnElements[i].remainingDelay -= Time.deltaTime;
                if (returnElements[i].remainingDelay <= 0) {
                    returnElements[i].reference.gameObject.transform.localPosition = returnElements[i].originalPosition;
                    returnElements.Remove(returnElements[i]);
                    break;
                }
            }
            #endregion

            #region AutoMoveElements
            // Each bridge-1 handle that is not being dragged is moved toward the hotspot4 value
            // chosen by pickHotspot, with a step of deltaTime * 0.5.
            if (!puzzle1BridgeHandle1.focused) moveTowardsHotspot(puzzle1BridgeHandle1, pickHotspot(puzzle1BridgeHandle1, hotspot4), Time.deltaTime * 0.5f);
            if (!puzzle1BridgeHandle2.focused) moveTowardsHotspot(puzzle1BridgeHandle2, pickHotspot(puzzle1BridgeHandle2, hotspot4), Time.deltaTime * 0.5f);
            // Exact float comparisons. Bridge 1 opens only when handle 1 reads exactly 0.75 and
            // handle 2 exactly 0.5, and only once, because of the wasStamped check.
            if (puzzle1BridgeHandle1.current == 0.75f && puzzle1BridgeHandle2.current == 0.5f && !wasStamped(puzzle1Bridge)) {
                stampNow(puzzle1Bridge, 1f, 0f);
                puzzle1Zoom.usable = true;
                solveQuest("OpenBridge1");
            }

            // The right-bridge handles are moved toward hotspot3 values rather than hotspot4.
            if (!handle1.focused) moveTowardsHotspot(handle1, pickHotspot(handle1, hotspot3), Time.deltaTime * 0.5f);
            if (!handle2.focused) moveTowardsHotspot(handle2, pickHotspot(handle2, hotspot3), Time.deltaTime * 0.5f);
            if (!handle3.focused) moveTowardsHotspot(handle3, pickHotspot(handle3, hotspot3), Time.deltaTime * 0.5f);

            if (!rod1.focused) moveTowardsHotspot(rod1, pickHotspot(rod1, hotspot4), Time.deltaTime * 0.5f);
            if (!rod2.focused) moveTowardsHotspot(rod2, pickHotspot(rod2, hotspot4), Time.deltaTime * 0.5f);
            // As in the drag handler, rod3's focus state decides whether stickPlaced is moved.
            if (!rod3.focused) moveTowardsHotspot(stickPlaced, pickHotspot(stickPlaced, hotspot4), Time.deltaTime * 0.5f);
            if (!rod4.focused) moveTowardsHotspot(rod4, pickHotspot(rod4, hotspot4), Time.deltaTime * 0.5f);
            // The portal door needs rod1 at 0.75, rod2 at 0.5, stickPlaced at 0.75 and rod4 at 1,
            // all exact, then shows the steps-up camera and solves OpenPortalDoor.
            if (rod1.current == 0.75f && rod2.current == 0.5f && stickPlaced.current == 0.75f && rod4.current == 1f && !wasStamped(portalDoor)) {
                stampNow(portalDoor, 1f, 0.25f);
                CameraControls.showActionCamera(camStepsUp, 1.5f, 0f, 0.5f);

                solveQuest("OpenPortalDoor");
            }
            // && binds tighter than ||, so each of the two lines is one full rod combination.
            // Either one opens the flap once and makes note3 usable.
            if (rod1.current == 1.0f && rod2.current == 0.75f && stickPlaced.current == 0.5f && rod4.current == 0.25f ||
                rod1.current == 0.75f && rod2.current == 0.5f && stickPlaced.current == 0.25f && rod4.current == 0f)
                if (!wasStamped(flap)) {
                    stampNow(flap, 1f, 0.5f);
                    CameraControls.showActionCamera(camStepsHint, 2f, 0.25f, 0.5f);
                    note3.usable = true;
                }
            #endregion

        }

        //##########################################################
        // Up
        //##########################################################
        if (type == InteractionEventType.Up) {

            #region Hotspots
            // The rock is stamped on every release while it is focused. Nothing here checks
            // whether it was stamped before.
            if (noteRock.focused) {
                stampNow(noteRock, 1f, 0f);
            }
            #endregion

            #region Zoom
            // Each focused zoom point pushes its camera. The last argument differs per view (1,
            // 1.3, 1.6 or 2) and is passed on unchanged.
            if (left1Zoom.focused) {
                CameraControls.pushCamera(camLeft1, null, 1f);
            }
            if (left2Zoom.focused) {
                CameraControls.pushCamera(camLeft2, null, 1.3f);
            }
            if (frontLeverZoom.focused) {
                CameraControls.pushCamera(camFrontLever, null, 1f);
            }
            if (leftForwardZoom.focused) {
                CameraControls.pushCamera(camLeftForward, null, 1f);
            }
            if (leftLeftZoom.focused) {
                CameraControls.pushCamera(camLeftLeft, null, 1f);
            }

            if (puzzle1Zoom.focused) {
                CameraControls.pushCamera(camPuzzle1, null, 1.3f);
            }
            if (puzzle2Zoom.focused) {
                CameraControls.pushCamera(camPuzzle2, null, 1f);
            }
            if (puzzle4Zoom.focused) {
                CameraControls.pushCamera(camPuzzle4, null, 1f);
            }

            if (frontStepsZoom.focused) {
                CameraControls.pushCamera(camFrontSteps, null, 1.6f);
            }
            if (stepsButtonsZoom.focused) {
                CameraControls.pushCamera(camStepsButtons, null, 1.3f);
            }
            if (stepsHintZoom.focused) {
                CameraControls.pushCamera(camStepsHint, null, 2f);
            }
            if (puzzleBridgeRightZoom.focused) {
                CameraControls.pushCamera(camPuzzleBridgeRight, null, 1f);
            }

            if (right1Zoom.focused) {
                CameraControls.pushCamera(camRight1, null, 1f);
            }
            if (puzzle5Zoom.focused) {
                CameraControls.pushCamera(camPuzzle5, null, 1.3f);
            }
            if (puzzle7Zoom.focused) {
                CameraControls.pushCamera(camPuzzle7, null, 1.3f);
            }
            if (puzzle8Zoom.focused) {
                CameraControls.pushCamera(camPuzzle8, null, 1.3f);
            }

            if (stepsUpZoom.focused) {
                CameraControls.pushCamera(camStepsUp, null, 2f);
            }
            // The portal view opens only after the portal door has been stamped by the rod
            // combination.
            if (portalZoom.focused && wasStamped(portalDoor)) {
                CameraControls.pushCamera(camPortal, null, 1f);
            }
            #endregion

            #region Inventory items
            if (item_chestKeyPickup.focused) {
                // The Items value cast to int is the item id. usingItem checks for the same id
                // when the key is placed in the chest.
                CameraControls.takeItem(item_chestKeyPickup, (int)Items.Key);
                solveQuest("GetKey");
            }

            if (item_puzzle2BridgeKeyPickup.focused) {
                CameraControls.takeItem(item_puzzle2BridgeKeyPickup, (int)Items.Puzzle2BridgeKey);
                solveQuest("GetBridgeKey");
            }

            if (item_rotButton1Pickup.focused) {
                CameraControls.takeItem(item_rotButton1Pickup, (int)Items.RotButton1);
                
                // Whichever rot button is taken second solves the quest. For example, taking
                // button 2 sets the flag, and then taking button 1 solves GetRotButtons.
                if (tookOneRotButton)
                    solveQuest("GetRotButtons");
                else
                    tookOneRotButton = true;
            }
            if (item_rotButton2Pickup.focused) {
                CameraControls.takeItem(item_rotButton2Pickup, (int)Items.RotButton2);

                if (tookOneRotButton)
                    solveQuest("GetRotButtons");
                else
                    tookOneRotButton = true;
            }

            if (item_stick.focused) {
                CameraControls.takeItem(item_stick, (int)Items.Stick);
                solveQuest("GetStick");
            }

            if (item_ballPlacement.focused) {
                CameraControls.takeItem(item_ballPlacement, (int)Items.BallPlacement);
                solveQuest("GetBallPlacement");
            }

            if (item_ball.focused) {
                CameraControls.takeItem(item_ball, (int)Items.Ball);
                solveQuest("GetBall");
            }
            #endregion

            #region Item placements
            // Each placement needs its placement element focused and the matching item in use. The
            // item is then removed and the placement made unusable.
            if (puzzle2BridgeKeyPlacement.focused && usingItem((int)Items.Puzzle2BridgeKey)) {
                puzzle2BridgeKeyPlaced.visible = true;
                CameraControls.removeUsedItem();
                puzzle2BridgeKeyPlacement.usable = false;
            }
            // Each rot-button placement reveals its p9 button. Only when both p9b1 and p9b2 are
            // visible do the Update check and the p9 input handling run.
            if (rotButton2Placement.focused && usingItem((int)Items.RotButton2))
            {
                CameraControls.removeUsedItem();
                rotButton2Placement.usable = false;
                p9b2.visible = true;
            }
            if (rotButton1Placement.focused && usingItem((int)Items.RotButton1))
            {
                CameraControls.removeUsedItem();
                rotButton1Placement.usable = false;
                p9b1.visible = true;
            }
            #endregion

            // Read again for this branch. It is read after the zoom blocks above, which may have
            // pushed a camera in this same event.
            Element currentCamera = CameraControls.cameraStack[CameraControls.cameraStack.Count - 1].reference;

            #region Main chest placing items
            if (currentCamera == camMain) {
                // Once all three items are on rod3, focusing any rod from the main view opens the
                // close-up.
                if (rod1.focused || rod2.focused || rod3.focused || rod4.focused)
                    if (numOfPlacedRod3Items == 3) {
                        CameraControls.pushCamera(camCloseUp, null, 1f);
                    }

                // rod3.hit is tested rather than focused. Placement follows the counter: the stick
                // needs 0, the ball placement 1 and the ball 2, so using the ball while the
                // counter is 0 does nothing.
                if (rod3.hit) { // A bit more generous
                    if (usingItem((int)Items.Stick) && numOfPlacedRod3Items == 0) {
                        CameraControls.removeUsedItem();
                        numOfPlacedRod3Items++;
                        stickPlaced.visible = true;
                    }
                    if (usingItem((int)Items.BallPlacement) && numOfPlacedRod3Items == 1) {
                        CameraControls.removeUsedItem();
                        numOfPlacedRod3Items++;
                        ballPlacementPlaced.visible = true;
                    }
                    if (usingItem((int)Items.Ball) && numOfPlacedRod3Items == 2) {
                        CameraControls.removeUsedItem();
                        numOfPlacedRod3Items++;
                        ballPlaced.visible = true;
                        // Placing the third item pushes the close-up at once. After that, the
                        // rod-focus check above opens it on later releases.
                        CameraControls.pushCamera(camCloseUp, null, 1f);
                    }
                }
            }
            #endregion

            #region Puzzles
            // Input goes only to the puzzle whose camera is on top.
            if (currentCamera == camPuzzle1) {
                handleButtonInput(p1, p1OrigianlPositions);
            }
            if (currentCamera == camPuzzle2) {
                handleButtonInput(p2, p2OrigianlPositions);
            }
            if (currentCamera == camPuzzle4) {
                handleButtonInput(p4, p4OrigianlPositions);
            }
            if (currentCamera == camPuzzle5) {
                handleButtonInput(p5, p5OrigianlPositions);
            }
            if (currentCamera == camPuzzle7) {
                handleButtonInput(p7, p7OrigianlPositions);
            }
            if (currentCamera == camPuzzle8) {
                handleButtonInput(p8, p8OrigianlPositions);
            }
            // p9 takes input only before the right bridge is stamped and with both buttons placed.
            // changeY is true, so a pressed p9 button is raised by 0.02 in y instead of pushed in
            // z.
            if (currentCamera == camPuzzleBridgeRight && !wasStamped(bridgeRight) && p9b1.visible && p9b2.visible) {
                handleButtonInput(p9, p9OrigianlPositions, true);
            }
            #endregion

            #region End
            // Leaving through the portal also mutes the portal's ambient loop through its audio
            // source.
            if (portal.focused) {   
                CameraControls.finishLevel(camThroughPortal);
                portal.soundLoop.source.mute = true;
            }
            #endregion

            // Put the chest key in the chest
            if (usingItem((int)Items.Key) && placeKey.hit && stampNow(chestKeyPlaced, 2f, 0f)) {
                // The && chain calls stampNow only when the key is in use and placeKey was hit,
                // and its return value decides whether this block runs. The block enables the
                // portal, shows the key and the energy, activates the particles and solves UseKey.
                portal.usable = true;
                placeKey.usable = false;
                CameraControls.removeUsedItem();
                chestKeyPlaced.visible = true;
                portalEnergy.visible = true;
                // The particle object is checked before use, so a missing one skips activation
                // instead of throwing.
                if (LevelBase.portalParticles)
                    LevelBase.portalParticles.SetActive(true);
                solveQuest("UseKey");
            }

        }
    }

    #region Helper methods
    /// <summary>
    /// Called from Update for the puzzle on top, and for p9 once both its buttons are placed. It
    /// both moves the buttons and reports whether the puzzle is solved. A button at its rest
    /// position keeps turning by deltaTime * 0.2 through stateOffset, while a button moved off its
    /// rest position by handleButtonInput is moved toward a hotspot4 value. It returns true only
    /// when every listed button is both off its rest position and at a valid value.
    /// </summary>
    private static bool rotateButtons(Element[] buttons, Element[] buttonsToValidate, Vector3[] originalPositions) {
        // Starts true and is cleared by the first listed button that fails, so an empty validate
        // list reports the puzzle as solved on the first call.
        bool isAllDone = true;
        for (int i = 0; i < buttons.Length; i++) {
            // The name must contain a '.', because the text after the first dot is the flag set
            // this method reads. A name with no dot makes nameParts[1] throw.
            string[] nameParts = buttons[i].name.Split('.');
            string flags = nameParts[1];

            // Buttons whose flags start with 'n' neither move nor count here. The init loops and
            // handleButtonInput instead test whether 'n' appears anywhere in the flags.
            if (!flags.StartsWith("n")) {
                // Properly move the hotspots if you didn't click
                if (buttons[i].gameObject.transform.localPosition == originalPositions[i])
                    stateOffset(buttons[i], Time.deltaTime * 0.2f, true);
                else
                    moveTowardsHotspot(buttons[i], pickHotspot(buttons[i], hotspot4), Time.deltaTime * 0.2f);

                // Check if we're done
                for (int j = 0; j < buttonsToValidate.Length; j++) {
                    // Only buttons in the validate list are judged; the other buttons can be in
                    // any state.
                    if (buttons[i] == buttonsToValidate[j]) {
                        bool valid;

                        // With an 's' in the flags, a value of exactly 0 or 0.5 passes; otherwise
                        // only exactly 0 does. For example, an 's' button at 0.5 passes, and a
                        // plain button at 0.5 fails.
                        if (flags.Contains("s")) valid = buttons[i].current == 0 || buttons[i].current == 0.5f;
                        else valid = buttons[i].current == 0;

                        // If it's valid and you are rotating it, don't break the puzzle
                        // This is only a problem with small buttons, which snap to a half value
                        if (valid && buttons[i].gameObject.transform.localPosition != originalPositions[i])
                            break;

                        // Reached when the value is wrong, or when the button is still at its rest
                        // position, so a button at a correct value that has not been pressed still
                        // fails.
                        isAllDone = false;
                        break;
                    }
                }
            }
        }
        return isAllDone;
    }
    /// <summary>
    /// Handles a release on a puzzle button. A resting button is pressed in, at once or after a
    /// delay, and a pressed one is put back. changeY selects a +0.02 y offset instead of a -0.02 z
    /// offset, and only p9 passes true. Buttons with 'n' anywhere in the flags ignore input.
    /// </summary>
    private static void handleButtonInput(Element[] buttons, Vector3[] originalPositions, bool changeY = false) {
        for (int i = 0; i < buttons.Length; i++) {
            string[] nameParts = buttons[i].name.Split('.');
            string flags = nameParts[1];

            if (buttons[i].focused && !flags.Contains("n")) {
                // The rest check uses Unity's Vector3 ==, which treats positions as equal within a
                // very small tolerance. The exact rest value restored elsewhere therefore counts
                // as at rest.
                if (buttons[i].gameObject.transform.localPosition == originalPositions[i]) {
                    AudioPlayer.play(buttons[i].soundCustom);

                    // A 'd' button is not moved now. It is queued for 1 s, after which the Update
                    // loop pushes it in by 0.02 along z, whatever changeY says.
                    if (flags.Contains("d")) {
                        bool isQueued = false;
                        for (int j = 0; j < delayElements.Count; j++)
                            if (delayElements[j].reference == buttons[i])
                                isQueued = true;
                        // A second press while the first is still pending adds nothing, so the
                        // queue holds at most one delay entry per button.
                        if (!isQueued) delayElements.Add(new EffectElement { reference = buttons[i], remainingDelay = 1f, originalPosition = originalPositions[i] });
                    } else {
                        Vector3 pos = originalPositions[i];
                        if (changeY) pos.y += 0.02f;
                        else pos.z -= 0.02f;

                        buttons[i].gameObject.transform.localPosition = pos;

                        // An 'r' button also gets a 2 s return entry, so it comes back out on its
                        // own unless pressed again first.
                        if (flags.Contains("r"))
                            returnElements.Add(new EffectElement { reference = buttons[i], remainingDelay = 2f, originalPosition = originalPositions[i] });
                    }
                } else {
                    // A press on a button that is off its rest position puts it straight back,
                    // undoing an earlier press.
                    buttons[i].gameObject.transform.localPosition = originalPositions[i];

                    // Any pending return entry for this button is dropped, so it is not restored a
                    // second time later. Only the first matching entry is removed.
                    if (flags.Contains("r")) {
                        for (int j = 0; j < returnElements.Count; j++) {
                            if (returnElements[j].reference == buttons[i]) {
                                returnElements.Remove(returnElements[j]);
                                break;
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Called from Update only while both p9 buttons are visible and bridgeRight has no stamp; its
    /// rotateButtons call also keeps the p9 buttons moving. The bridge opens when both p9 buttons
    /// are correct and handle1, handle2 and handle3 are exactly 0.5, 1 and 0.
    /// </summary>
    private static void checkIfRightBridgeDone() {
        if (rotateButtons(p9, p9ElementsToValidate, p9OrigianlPositions))
            if (handle1.current == 0.5f && handle2.current == 1f && handle3.current == 0f) {
                // Opening the right bridge makes right1Zoom usable, which leads on to puzzles 5, 7
                // and 8.
                stampNow(bridgeRight, 1f, 0.75f);
                CameraControls.showActionCamera(camActionBridgeRight, 2, 0f, 0.5f);
                right1Zoom.usable = true;
                solveQuest("SolveBridgePuzzle");
            }
    }
    #endregion
}
