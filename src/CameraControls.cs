/*
 * Runs a level scene: it registers scene objects as Element entries, turns pointer input into tap
 * and drag events, moves the camera through via points between cameras pushed onto and popped off
 * a stack, animates inventory items, notes, lasers and sounds, and writes and reads a binary
 * per-level save. Most state lives in static fields (elements, cameraStack, escapeCamera,
 * inventory) that the static helpers read and write, and Awake resets them when the scene loads.
 * Awake runs first, then Start calls the level's init hook. Each frame Update handles input,
 * elements, the action camera and queued camera pushes and pops, then sends the level its Update
 * event. LateUpdate restores a save on its first run unless Start cleared loadLevelSignal.
 * Per-level hooks and save versions come from levelDelegates, indexed by level id minus one, and
 * readLevelSave must read fields in exactly the order writeLevelSave writes them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.IO;
using UnityEngine.Events;
using System.Text;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;
using System.Text.RegularExpressions;

/// <summary>
/// MonoBehaviour on the object that carries the scene Camera (Awake reads it with GetComponent).
/// Most members are static so level code can call the helpers directly, while instance fields keep
/// input bookkeeping such as click ids, test playback steps and transition timing.
/// </summary>
public class CameraControls : MonoBehaviour
{
    /// <summary>
    /// Bundle of per-level hooks stored in levelDelegates at index levelId - 1. The save and load
    /// hooks are null-checked before use. saveVersion is the level's own format number, written
    /// into the save header and compared when loading.
    /// </summary>
    public class LevelDelegates
    {
        public delegate void InitDelegate();
        public delegate void ProcessEventDelegate(InteractionEventType type);
        public delegate void LoadDelegate(BinaryReader reader);
        public delegate void SaveDelegate(BinaryWriter writer);

        public LevelDelegates(InitDelegate init, ProcessEventDelegate processEvent, LoadDelegate load, SaveDelegate save, int saveVersion = 0)
        {
            this.init = init;
            this.processEvent = processEvent;
            this.load = load;
            this.save = save;
            this.saveVersion = saveVersion;
        }

        /// <summary>
        /// Called from Start once the scene's statics have been reset by Awake.
        /// </summary>
        public InitDelegate init;
        /// <summary>
        /// Receives the events that the instance processEvent forwards: Update every frame, plus
        /// Up, Drag and DragEnd when the camera did not take the gesture.
        /// </summary>
        public ProcessEventDelegate processEvent;
        /// <summary>
        /// Runs right after the two version numbers are read and must consume exactly the bytes the
        /// matching save hook wrote, or every later field is misaligned.
        /// </summary>
        public LoadDelegate load;
        public SaveDelegate save;
        /// <summary>
        /// Written as the second integer of the save; readLevelSave rejects a file whose value
        /// differs from this entry.
        /// </summary>
        public int saveVersion;
    }

    /// <summary>
    /// One quadratic Bezier piece of a camera path. positionA and positionC are the end points and
    /// positionB is the control point. length is the share of travel distance this piece covers
    /// when playback walks the list by distance.
    /// </summary>
    private class CameraSegment
    {
        public Vector3 positionA;
        public Vector3 positionB;
        public Vector3 positionC;
        public float length;
        public Quaternion rotationA;
        public Quaternion rotationB;
        public Quaternion rotationC;

        // We need to know where the camera will stop given this segment
        public EscapeCamera returnPoint;
    }

    /// <summary>
    /// Orders raycast hits nearest first. syncHitObject sorts with it because the non-allocating
    /// physics queries do not return hits sorted by distance.
    /// </summary>
    private class RaycastHitComparer : IComparer<RaycastHit>
    {
        public int Compare(RaycastHit a, RaycastHit b)
        {
            return a.distance.CompareTo(b.distance);
        }
    }

    /// <summary>
    /// Reset to FlyIn in Start; decides where the camera is placed when the very first camera push
    /// is applied in Update (30 units behind the target, or on the target turned 180°).
    /// </summary>
    public static FirstCameraMode firstCameraMode;

    // Must be incremented when the save file format changes
    private const int LEVEL_SAVE_VERSION = 3;
    /// <summary>
    /// Scratch array reused every frame by Update to hold each via leg's share of the total path.
    /// Its size of 100 means a camera's via list, including the final camera, must stay at 100
    /// entries or fewer.
    /// </summary>
    private static float[] viaPercentBuffer = new float[100];

    /// <summary>
    /// removeUsedItem and the press handling in Update branch on this: in select mode a press on a
    /// filled slot toggles selectedItemIndex, in drag mode it sets draggingItemIndex.
    /// </summary>
    public static int inventoryMode = 1; // 0 = drag, 1 = select & use

    public static PlayerSave save = new PlayerSave();

    /// <summary>
    /// If this isn't up to date all the save games will be reset
    /// </summary>
    static LevelDelegates[] levelDelegates = {
        new LevelDelegates(null, null, null, null, 1),
        new LevelDelegates(Level2.init, Level2.processEvent, Level2.load, Level2.save, 1),
        new LevelDelegates(null, null, null, null, 1),
        new LevelDelegates(null, null, null, null, 1),
        new LevelDelegates(null, null, null, null, 1),
        new LevelDelegates(null, null, null, null, 2),
        new LevelDelegates(null, null, null, null, 1),
        new LevelDelegates(Level8.init, Level8.processEvent, Level8.load, Level8.save, 1),
        new LevelDelegates(null, null, null, null, 1),
        new LevelDelegates(null, null, null, null, 1),
        new LevelDelegates(null, null, null, null, 1),
        new LevelDelegates(null, null, null, null, 1),
        new LevelDelegates(null, null, null, null, 1),
        new LevelDelegates(null, null, null, null, 1),
        new LevelDelegates(null, null, null, null, 1),
        new LevelDelegates(Level16.init, Level16.processEvent, Level16.load, Level16.save, 1),
        new LevelDelegates(null, null, null, null, 1),
        new LevelDelegates(null, null, null, null, 1),
        new LevelDelegates(Level19.init, Level19.processEvent, null, null, 0),
        new LevelDelegates(null, null, null, null, 0),
        new LevelDelegates(Level21.init, Level21.processEvent, Level21.load, Level21.save, 0),
        new LevelDelegates(null, null, null, null, 0),
        new LevelDelegates(Level23.init, Level23.processEvent, Level23.load, Level23.save, 0),
        new LevelDelegates(Level24.init, Level24.processEvent, Level24.load, Level24.save, 2),
        new LevelDelegates(null, null, null, null, 2),
        new LevelDelegates(null, null, null, null, 3),
        new LevelDelegates(Level27.init, Level27.processEvent, Level27.load, Level27.save, 0),
        new LevelDelegates(Level28.init, Level28.processEvent, Level28.load, Level28.save, 0),
        new LevelDelegates(null, null, null, null, 0),
        new LevelDelegates(null, null, null, null, 2),
        new LevelDelegates(null, null, null, null, 1),
        new LevelDelegates(Level32.init, Level32.processEvent, Level32.load, Level32.save, 0),
        new LevelDelegates(null, null, null, null, 2),
        new LevelDelegates(null, null, null, null, 0),
        new LevelDelegates(null, null, null, null, 0),
        new LevelDelegates(null, null, null, null, 3),
        new LevelDelegates(null, null, null, null, 0),
        new LevelDelegates(null, null, null, null, 2),
        new LevelDelegates(null, null, null, null, 0),
        new LevelDelegates(null, null, null, null, 0),
        new LevelDelegates(null, null, null, null, 2),
        new LevelDelegates(null, null, null, null, 2),
        new LevelDelegates(Level43.init, Level43.processEvent, Level43.load, Level43.save, 2),
        new LevelDelegates(Level44.init, Level44.processEvent, Level44.load, Level44.save, 2),
        new LevelDelegates(null, null, null, null, 2),
        new LevelDelegates(Level46.init, Level46.processEvent, Level46.load, Level46.save, 2),
        new LevelDelegates(null, null, null, null, 2),
        new LevelDelegates(Level48.init, Level48.processEvent, Level48.load, Level48.save, 2),
        new LevelDelegates(null, null, null, null, 2),
        new LevelDelegates(null, null, null, null, 2),
        new LevelDelegates(null, null, null, null, 2),
        new LevelDelegates(null, null, null, null, 2),
        new LevelDelegates(Level53.init, Level53.processEvent, Level53.load, Level53.save, 2),
        new LevelDelegates(null, null, null, null, 2),
        new LevelDelegates(null, null, null, null, 2),
        new LevelDelegates(null, null, null, null, 2),
        new LevelDelegates(null, null, null, null, 2),
        new LevelDelegates(null, null, null, null, 2),
        new LevelDelegates(Level59.init, Level59.processEvent, Level59.load, Level59.save, 2),
        new LevelDelegates(Level60.init, Level60.processEvent, Level60.load, Level60.save, 2),
        new LevelDelegates(null, null, null, null, 2),
        new LevelDelegates(null, null, null, null, 0),
        new LevelDelegates(null, null, null, null, 0),
        new LevelDelegates(null, null, null, null, 0),
        new LevelDelegates(null, null, null, null, 0),
        new LevelDelegates(null, null, null, null, 0),
        new LevelDelegates(null, null, null, null, 0),
        new LevelDelegates(null, null, null, null, 0),
        new LevelDelegates(null, null, null, null, 0),
        new LevelDelegates(null, null, null, null, 0),
        new LevelDelegates(null, null, null, null, 2),
        new LevelDelegates(Level72.init, Level72.processEvent, Level72.load, Level72.save, 2),
        new LevelDelegates(null, null, null, null, 0),
        new LevelDelegates(null, null, null, null, 0),
        new LevelDelegates(null, null, null, null, 0),
        new LevelDelegates(null, null, null, null, 0),
        new LevelDelegates(null, null, null, null, 0),
        new LevelDelegates(null, null, null, null, 0),
        new LevelDelegates(null, null, null, null, 0),
        new LevelDelegates(null, null, null, null, 0),
        new LevelDelegates(null, null, null, null, 2),
        new LevelDelegates(null, null, null, null, 2),

    };

    /// <summary>
    /// Placeholder focus used when a press lands on the UI. It is neither null nor a real element,
    /// so processEvent skips camera dragging for it and the release path can skip re-running the
    /// hit test.
    /// </summary>
    static Element fakeGuiElement = new Element();

    /// <summary>
    /// History of cameras the player moved through; the last entry is the current one. back() pops
    /// toward cameraStackLockIndex, and entries are added only in Update when a queued push is
    /// applied.
    /// </summary>
    public static List<EscapeCamera> cameraStack = new List<EscapeCamera>(100);
    /// <summary>
    /// Pushes requested during the frame; Update applies them only while no transition is running,
    /// so a burst of requests plays one after another.
    /// </summary>
    static Queue<EscapeCamera> cameraSignalPush = new Queue<EscapeCamera>(100);
    /// <summary>
    /// Registry filled in order by registerElement; elementCount is the used length. An element's
    /// position here is its identity in save files (see writeElement), so registration order must
    /// be the same when saving and loading.
    /// </summary>
    public static Element[] elements = new Element[1024];
    /// <summary>
    /// Three slots filled in Start by matching game object names note1, note2 and note3;
    /// processEvent collects any of them that is focused on a tap.
    /// </summary>
    static Element[] notes = new Element[3];

    /// <summary>
    /// Inspector-assigned slot anchors; Awake copies them into the static inventorySlotPositions so
    /// the static item helpers can parent clones under slot index i.
    /// </summary>
    public GameObject[] inventorySlotsConnector;
    static GameObject[] inventorySlotPositions;
    public GameObject[] inventorySlotsConnectorWalkthrough;
    static GameObject[] inventorySlotPositionsWalkthrough;
    public GameObject screenQuadConnector;
    static GameObject screenQuad;
    public GameObject itemsGameConnector;
    static GameObject itemsGame;
    public GameObject itemsWalkthroughConnector;
    static GameObject itemsWalkthrough;
    public GameObject itemCameraConnector;
    static GameObject itemCamera;

    /// <summary>
    /// Highlight clones made by FakeFocusAllObjects; DeleteFakeFocusedObjects destroys them all and
    /// empties the list.
    /// </summary>
    static List<GameObject> clonedObjects = new List<GameObject>();

    public static bool isFakeFocusMode = false;

    /// <summary>
    /// Six slots created in Awake. null marks an empty slot, and both takeItem overloads fill the
    /// lowest-numbered empty slot.
    /// </summary>
    public static Item[] inventory;
    /// <summary>
    /// Slot whose item follows the pointer in drag mode; -1 when nothing is being dragged. Reset on
    /// every release and idle frame.
    /// </summary>
    public static int draggingItemIndex;
    /// <summary>
    /// Slot chosen in select mode, -1 for none; removeUsedItem clears it after the item is
    /// consumed.
    /// </summary>
    public static int selectedItemIndex;
    /// <summary>
    /// Slot highlighted by the walkthrough; Update resets it to -1 whenever no walkthrough is
    /// playing.
    /// </summary>
    public static int walkthroughSelectedItem;
    /// <summary>
    /// Time the rotation hint was last triggered. Negative means not yet triggered for the current
    /// camera: it is set to -100 on every push or pop, and Update stamps it 0.5 s after arrival.
    /// </summary>
    static float rotationHintTimestamp;

    /// <summary>
    /// The camera being moved to or sitting at. After a push is applied it is the same object as
    /// the top of cameraStack, and processEvent edits its axis angles during drags.
    /// </summary>
    static EscapeCamera escapeCamera;

    /// <summary>
    /// Stack top captured when an action shot starts. While it is non-null, input is blocked,
    /// queued pushes wait, and Update drives the camera from the shot instead of the via path.
    /// </summary>
    static EscapeCamera actionCamera;
    static EscapeCamera actionCameraTarget;
    /// <summary>
    /// Request set by showActionCamera and consumed at the start of the next Update's action camera
    /// step.
    /// </summary>
    static EscapeCamera actionCameraSignal;
    /// <summary>
    /// Number of back requests not yet applied; Update consumes one per finished transition.
    /// </summary>
    static int cameraSignalPop;

    /// <summary>
    /// Sound tied to the current camera pair; setMovementSound picks it and Update fades its volume
    /// by the distance still to travel.
    /// </summary>
    static CameraPairSound movementSound;

    public static int elementCount;
    /// <summary>
    /// Found in Awake on the object tagged Level. Its levelId selects the delegate entry, names the
    /// save file and indexes the PlayerSave per-level arrays.
    /// </summary>
    public static LevelContainer levelContainer;

    /// <summary>
    /// Element pressed at pointer-down. It stays fixed for the whole gesture even if the pointer
    /// moves off it, and syncFocusedState copies it into each element's focused flag.
    /// </summary>
    public static Element focusObject;
    /// <summary>
    /// Element under the pointer from the latest syncHitObject call; after forwarding this may be a
    /// different element from the one actually hit.
    /// </summary>
    public static Element hitObject;

    /// <summary>
    /// Press position in screen-quad local units (quad coordinates × 40); difference and
    /// differenceFrame are measured from here.
    /// </summary>
    public static Vector3 downPosition;
    /// <summary>
    /// Offset from the press to the last pointer position that changed, i.e. downPosition minus the
    /// current quad position; camera pan and axis drags scale this value.
    /// </summary>
    public static Vector3 difference;
    /// <summary>
    /// Movement since the previous recorded pointer position (previous minus current); crane drags
    /// add it × 15 each frame.
    /// </summary>
    public static Vector3 differenceFrame;
    /// <summary>
    /// Total path length of the drag in quad units. A release below 1.75 counts as a tap and sends
    /// Up before DragEnd.
    /// </summary>
    public static float differenceDistance;

    /// <summary>
    /// Inactive copy of the level object made in Awake before any element state changes.
    /// </summary>
    public static GameObject hiddenClone;
    /// <summary>
    /// Delay between the previous step and this press while recording tests; handed to
    /// TestRecorder.RecordStep on release.
    /// </summary>
    public static float timeToRecord = 0f;

    /// <summary>
    /// Start of the full-inventory shake animation; -1 when idle. takeItem stamps it and Update
    /// clears it after one second.
    /// </summary>
    private static float shakeItemsTimestamp = -1f;
    /// <summary>
    /// Level time carried over from a save; Update adds it to Time.time - levelStartTimestamp to
    /// form LevelTime.time.
    /// </summary>
    public static float levelElapsedTime = 0f;
    public static float levelStartTimestamp = 0f;
    /// <summary>
    /// LevelTime when finishLevel ran, -1 before that. Update fades out from it and changes scene
    /// once 2 seconds have passed.
    /// </summary>
    public static float levelEndTimestamp = 0f;
    /// <summary>
    /// Whether the level was already finished before this run; set in finishLevel and used by
    /// Update to skip choosing a next level.
    /// </summary>
    public static bool levelAlreadyCompleted = false;
    /// <summary>
    /// One-based position of this level inside its Menu.levelMapping world; 0 if the level id is
    /// not in any world. Drives note localization keys, analytics and the water tint.
    /// </summary>
    public static int levelNumber = -1;

    /// <summary>
    /// Smallest stack depth back() may pop to. 1 keeps the first camera; limitCameraStackFromHere
    /// raises it to fence a puzzle or ending.
    /// </summary>
    public static int cameraStackLockIndex = 1;

    /// <summary>
    /// Camera pose at the moment the current push or pop was applied; the first via leg starts
    /// here.
    /// </summary>
    static Vector3 transitionStartPosition;
    static Quaternion transitionStartRotation;
    /// <summary>
    /// Start pose of the via leg being played; updated to the previous via point whenever playback
    /// enters a later leg.
    /// </summary>
    static Vector3 currentPosition;
    static Quaternion currentRotation;
    /// <summary>
    /// Index of the via leg currently played; compared with the computed leg so the start pose is
    /// replaced only once per leg.
    /// </summary>
    static int currentVia;

    /// <summary>
    /// True from applying a push or pop until progress passes 88%; pushes, pops and back() wait
    /// while it is set, and a recenter holds it until the angles reach zero.
    /// </summary>
    static bool cameraInTransition;

    /// <summary>
    /// Element index to the laser key last traced. A laser is re-traced only when its key changes,
    /// its cache entry is missing, or an invalidateLaser element is involved.
    /// </summary>
    static Dictionary<int, Vector3> laserKeyCache;

    /// <summary>
    /// Bezier pieces used by cameraInsertSegment and the playback helpers; the helpers walk it by
    /// cumulative length.
    /// </summary>
    static List<CameraSegment> cameraAnimationSegments = new List<CameraSegment>();
    static RaycastHitComparer raycastHitComparer = new RaycastHitComparer();
    /// <summary>
    /// Reused result list for filterActive, so filtering allocates only the returned array.
    /// </summary>
    static List<RaycastHit> staticFilteredList = new List<RaycastHit>(100);
    /// <summary>
    /// Fixed buffer for the non-allocating casts; hits beyond 100 are dropped by the physics query.
    /// </summary>
    static RaycastHit[] sharedHits = new RaycastHit[100];
    /// <summary>
    /// Path distance at which a transition starts to get longer; shorter paths use the base
    /// duration (see distanceFactor in Update).
    /// </summary>
    public static float cameraDistanceThreshold = 60;

    /// <summary>
    /// The Camera on this object, cached in Awake; used for screen and viewport conversions by the
    /// static helpers.
    /// </summary>
    static Camera mainCamera;
    /// <summary>
    /// Note currently flying toward the screen quad after takeNote. While set it hides the gameplay
    /// UI and blocks input, and Update clears it after one second.
    /// </summary>
    static Element activeNote;
    static Vector3 activeNotePosition;
    static Quaternion activeNoteRotation;
    static Vector3 activeNoteScale;
    /// <summary>
    /// Uniform scale the note grows to while flying, computed in takeNote from its mesh bounds.
    /// </summary>
    static Vector3 activeNoteScaleTarget;
    static float activeNoteTimestamp;

    /// <summary>
    /// LevelTime until which the camera jitters; -1 means no shake.
    /// </summary>
    static float shakeTimestamp;

    /// <summary>
    /// Reference time for the hint-button pulse; the pulse shows between 60 and 90 seconds after
    /// this stamp.
    /// </summary>
    public static float hintHintTimestamp;
    /// <summary>
    /// pushCamera compares performSave against these two values. SAVE_PUSH_TRESHOLD's value of 20
    /// is also used as the drag-to-degrees multiplier in processEvent and as the debug item button
    /// height in OnGUI.
    /// </summary>
    const float SAVE_IDLE_TRESHOLD = 60;
    const float SAVE_PUSH_TRESHOLD = 20;

    /// <summary>
    /// The amount of time to wait for the "Please tell me more...?" button to pulse
    /// </summary>
    public const float hintDurationMin = 60f;

    /// <summary>
    /// The amount of time to wait until the "Please tell me more...?" button gives up
    /// </summary>
    public const float hintDurationMax = 90;

    /// <summary>
    /// Test playback state: isDragStep marks a recorded drag in progress, currentSubstepNum indexes
    /// its recorded points, and stepDone blocks the next synthetic press until the current step is
    /// released.
    /// </summary>
    bool isDragStep = false;
    int currentSubstepNum = 0;
    float timeSinceLastStep = 0;
    bool stepDone = true;

    /// <summary>
    /// Inspector reference copied into the static fakeFocusMaterial in Awake so the static
    /// FakeFocusAllObjects can use it.
    /// </summary>
    [SerializeField]
    private Material fakeFocusMaterialRef;
    static Material fakeFocusMaterial;

    // Achievements
    static int numBreakablesBroken;
    /// <summary>
    /// registerElement counts elements tagged "break" and processEvent counts the ones broken;
    /// equality awards the per-level achievement.
    /// </summary>
    static int numBreakablesOnLevel;

    public static float faraway3endingOverlay;

    public float currentCameraTime;
    public float currentCameraSpeed;
    
    /// <summary>
    /// Stores an element as its index in elements. A null element writes the index of the first
    /// empty slot, elementCount, which readElement turns back into null as long as fewer than 1024
    /// elements are registered. The element must be registered or null.
    /// </summary>
    public static void writeElement(BinaryWriter writer, Element element)
    {
        writer.Write(Array.IndexOf(elements, element));
    }

    /// <summary>
    /// Turns a saved index back into an element. This only matches the saved element if
    /// registration happened in the same order as when the file was written.
    /// </summary>
    public static Element readElement(BinaryReader reader)
    {
        int elementIndex = reader.ReadInt32();
        return elements[elementIndex];
    }

    /// <summary>
    /// Writes the whole level state for the given one-based level id, in this order: engine
    /// version, level version, level hook data, level time, open quests, per-element state, camera
    /// stack, current camera, inventory.
    /// </summary>
    public static void writeLevelSave(BinaryWriter writer, int levelSaveId)
    {
        // Check if saving is not implemented for this level
        if (levelSaveId - 1 >= levelDelegates.Length)
        {
            Debug.Log("This level can't be saved! " + levelSaveId);
            return;
        }

        // Save the save version - Must be first!
        writer.Write(LEVEL_SAVE_VERSION);
        // The level's own format number follows the engine one; readLevelSave rejects the file if
        // either differs from the running code.
        writer.Write(levelDelegates[levelSaveId - 1].saveVersion);

        // Save level specific data
        if (levelDelegates[levelSaveId - 1].save != null)
        {
            // Level data sits between the version header and the shared state, so its length must
            // be exactly what the level's load hook reads back.
            levelDelegates[levelSaveId - 1].save(writer);
        }

        // Save level time
        writer.Write(LevelTime.time);

        // Write quests
        writer.Write(LevelBase.openQuests.Count);
        // The count is written first so the reader knows how many strings follow.
        for (int i = 0; i < LevelBase.openQuests.Count; i++)
        {
            writer.Write(LevelBase.openQuests[i]);
        }

        // Save element raw state
        writer.Write(elementCount);
        // One fixed-size record per registered element. The reader requires the same elementCount
        // and reads the fields in this same order.
        for (int i = 0; i < elementCount; i++)
        {
            writer.Write(elements[i].displayed); // baked down value - matches frames (position, scale, rotation)
            writer.Write(elements[i].current); // numeric version - matches axis
            writer.Write(elements[i].target);
            writer.Write(elements[i].commited);
            writer.Write(elements[i].min);
            writer.Write(elements[i].max);
            writer.Write((Int32)elements[i].repeatMode);
            writer.Write(elements[i].stamp);
            writer.Write(elements[i].currentAtStamp);
            writer.Write(elements[i].direction);
            writer.Write(elements[i].delay);
            writer.Write(elements[i].animateMaterialTo);
            writer.Write(elements[i].craneX);
            writer.Write(elements[i].craneY);
            writer.Write(elements[i].slideStoppedTime);
            writer.Write(elements[i].slideStartedTime);
            writer.Write(elements[i].soundSkipPlays);
            writer.Write(elements[i].focused);
            writer.Write(elements[i].hit);
            writer.Write(elements[i].paused);
            writer.Write(elements[i].usable);
            writer.Write(elements[i].visible);
            writer.Write(elements[i].breakable);
            writer.Write(elements[i].dragPriority);
            writer.Write(elements[i].invalidateLaser);
            // World-space transform, stored as it stands regardless of whether the element
            // animates by frames or by axis.
            UnityUtils.writeVector3(writer, elements[i].gameObject.transform.position);
            UnityUtils.writeQuaternion(writer, elements[i].gameObject.transform.rotation);
            UnityUtils.writeVector3(writer, elements[i].gameObject.transform.localScale);
            
        }

        // Save current camera data
        writer.Write(cameraStack.Count);
        // Each stack entry is written in full, including its via lists as element indices, so a
        // restored stack can be walked back with the back button.
        for (int i = 0; i < cameraStack.Count; i++)
        {
            writeEscapeCamera(writer,cameraStack[i]);

        }
        // The current camera follows the stack. On load it is read into the existing escapeCamera
        // object, which is separate from the stack entries rebuilt from the file.
        writeEscapeCamera(writer, escapeCamera);

        // Save player inventory
        for (int i = 0; i < inventory.Length; i++)
        {
            // Each of the inventory.Length slots writes a presence flag; filled slots then write
            // item id, pickup time and the element index of the scene object the slot's clone was
            // made from.
            if (inventory[i] != null)
            {
                writer.Write(true);
                writer.Write(inventory[i].itemId);
                writer.Write(inventory[i].pickupTimestamp);
                writer.Write(Array.IndexOf(elements,inventory[i].sceneItem));
            }
            else
            {
                writer.Write(false);
            }
        }
    }

    /// <summary>
    /// Writes one camera in the field order readEscapeCamera expects. reference and each via and
    /// viaBack element are stored as element indices, and both via arrays must be non-null.
    /// </summary>
    static void writeEscapeCamera(BinaryWriter writer,EscapeCamera escapeCameraData)
    {
        writer.Write(escapeCameraData.axisX);
        writer.Write(escapeCameraData.axisY);
        writer.Write(escapeCameraData.commitedAxisX);
        writer.Write(escapeCameraData.commitedAxisY);
        writer.Write(escapeCameraData.timestamp);
        writer.Write(escapeCameraData.duration);
        writer.Write(escapeCameraData.delay);
        writer.Write(escapeCameraData.transition);
        writer.Write(escapeCameraData.distance);
        writer.Write(escapeCameraData.distanceOriginal);
        writer.Write(escapeCameraData.recenter);
        // A camera with no reference writes the first empty slot index, which reads back as null.
        writeElement(writer, escapeCameraData.reference);
        writer.Write(escapeCameraData.via.Length);
        for (int j = 0; j < escapeCameraData.via.Length; j++)
        {
            writeElement(writer, escapeCameraData.via[j]);
        }
        writer.Write(escapeCameraData.viaBack.Length);
        for (int j = 0; j < escapeCameraData.viaBack.Length; j++)
        {
            writeElement(writer, escapeCameraData.viaBack[j]);
        }
    }

    /// <summary>
    /// Restores what writeLevelSave wrote and returns true on success. It returns false on an
    /// engine or level version mismatch, before anything is changed, or on an element count
    /// mismatch; by then level hook data, elapsed time and quests have already been replaced.
    /// </summary>
    public static bool readLevelSave(BinaryReader reader, int levelIdCheck)
    {
        // Make sure the save is the expected version
        Int32 saveVersion = reader.ReadInt32();
        // Engine-wide format check. Raising LEVEL_SAVE_VERSION makes every older save fail here.
        if (saveVersion != LEVEL_SAVE_VERSION)
        {
            Debug.Log("Save level file version mismatch disk: v" + saveVersion + " engine v" + LEVEL_SAVE_VERSION);
            return false;
        }

        // Make sure the saved level is compatible with this level
        Int32 levelVersion = reader.ReadInt32();
        // A levelIdCheck of -1 skips the level version comparison.
        if (levelIdCheck != -1 && levelVersion != levelDelegates[levelIdCheck - 1].saveVersion)
        {
            Debug.Log("Save level file version mismatch disk: v" + levelVersion + " engine v" + levelDelegates[levelIdCheck - 1].saveVersion);
            return false;
        }

        // Load
        if (levelDelegates[levelIdCheck - 1].load != null)
        {
            levelDelegates[levelIdCheck - 1].load(reader);
        }

        // Read elapsed time
        levelElapsedTime = reader.ReadSingle();

        // Read quests
        int openQuestCount = reader.ReadInt32();
        // The quest list is replaced rather than appended to, so quests open before loading are
        // dropped.
        LevelBase.openQuests = new List<string>();
        for (int i = 0; i < openQuestCount; i++)
        {
            LevelBase.openQuests.Add(reader.ReadString());
        }

        // Read element raw state
        if (reader.ReadInt32() != elementCount)
        {
            // The element layout must match the running scene exactly, otherwise the per-element
            // records cannot be mapped back.
            Debug.Log("Save has the wrong number of elements");
            return false;
        }
        // Fields are read in the exact order of the writer loop; only the transform is applied to
        // the scene right away, the rest takes effect through Update's per-element pass.
        for (int i = 0; i < elementCount; i++)
        {
            elements[i].displayed = reader.ReadSingle(); // baked down value - matches frames (position, scale, rotation)
            elements[i].current = reader.ReadSingle(); // numeric version - matches axis
            elements[i].target = reader.ReadSingle();
            elements[i].commited = reader.ReadSingle();
            elements[i].min = reader.ReadSingle();
            elements[i].max = reader.ReadSingle();
            elements[i].repeatMode = (RepeatMode)reader.ReadInt32();
            elements[i].stamp = reader.ReadSingle();
            elements[i].currentAtStamp = reader.ReadSingle();
            elements[i].direction = reader.ReadSingle();
            elements[i].delay = reader.ReadSingle();
            elements[i].animateMaterialTo = reader.ReadSingle();
            elements[i].craneX = reader.ReadSingle();
            elements[i].craneY = reader.ReadSingle();
            elements[i].slideStoppedTime = reader.ReadSingle();
            elements[i].slideStartedTime = reader.ReadSingle();
            elements[i].soundSkipPlays = reader.ReadInt32();
            elements[i].focused = reader.ReadBoolean();
            elements[i].hit = reader.ReadBoolean();
            elements[i].paused = reader.ReadBoolean();
            elements[i].usable = reader.ReadBoolean();
            elements[i].visible = reader.ReadBoolean();
            elements[i].breakable = reader.ReadBoolean();
            elements[i].dragPriority = reader.ReadBoolean();
            elements[i].invalidateLaser = reader.ReadBoolean();
            elements[i].gameObject.transform.position = UnityUtils.readVector3(reader);
            elements[i].gameObject.transform.rotation = UnityUtils.readQuaternion(reader);
            elements[i].gameObject.transform.localScale = UnityUtils.readVector3(reader);

            // Elements with a highlight target get their material brought back in line with the
            // restored value.
            if (elements[i].animateMaterialTo != 0)
            {
                LevelBase.syncHighlightMaterial(elements[i]);
            }
            
        }

        // Load current camera data
        var data_cameraStackLength = reader.ReadInt32();
        // The stack is rebuilt from new objects, so references to old stack entries held elsewhere
        // no longer point into it.
        cameraStack.Clear();
        for (int i = 0; i < data_cameraStackLength; i++)
        {
            EscapeCamera data_cam = new EscapeCamera();
            readEscapeCamera(reader,ref data_cam);
            cameraStack.Add(data_cam);
        }
        // Reads into the existing escapeCamera object in place; it must already exist, which Awake
        // ensures.
        readEscapeCamera(reader,ref escapeCamera);

        // Load player inventory
        for (int i = 0; i < inventory.Length; i++)
        {
            // A true flag means a filled slot follows; a false flag empties the slot, though its
            // clone, if any, is not destroyed here.
            if (reader.ReadBoolean())
            {
                inventory[i] = new Item();
                inventory[i].itemId = reader.ReadInt32();
                inventory[i].pickupTimestamp = reader.ReadSingle();
                int sceneItem_index  = reader.ReadInt32();
                inventory[i].sceneItem = elements[sceneItem_index];
                // Rebuilds the slot's visual clone from the restored scene element, exactly as
                // takeItem does on pickup.
                setupItemFromSceneItem(i, inventory[i], inventory[i].sceneItem);
            }
            else
            {
                inventory[i] = null;
            }
        }
        return true;
    }

    /// <summary>
    /// Fills an existing camera object field by field in writeEscapeCamera's order; via arrays are
    /// replaced with new arrays sized from the stored counts.
    /// </summary>
    static void readEscapeCamera(BinaryReader reader,ref EscapeCamera newCamera)
    {
        newCamera.axisX = reader.ReadSingle();
        newCamera.axisY = reader.ReadSingle();
        newCamera.commitedAxisX = reader.ReadSingle();
        newCamera.commitedAxisY = reader.ReadSingle();
        newCamera.timestamp = reader.ReadSingle();
        newCamera.duration = reader.ReadSingle();
        newCamera.delay = reader.ReadSingle();
        newCamera.transition = reader.ReadSingle();
        newCamera.distance = reader.ReadSingle();
        newCamera.distanceOriginal = reader.ReadSingle();
        newCamera.recenter = reader.ReadBoolean();
        // Indices are resolved straight through elements, so registration order must match the
        // saved file.
        newCamera.reference = elements[reader.ReadInt32()];
        Int32 viaLength = reader.ReadInt32();
        newCamera.via = new Element[viaLength];
        for (int j = 0; j < viaLength; j++)
        {
            newCamera.via[j] = elements[reader.ReadInt32()];
        }
        Int32 viaBackLength = reader.ReadInt32();
        newCamera.viaBack = new Element[viaBackLength];
        for (int j = 0; j < viaBackLength; j++)
        {
            newCamera.viaBack[j] = elements[reader.ReadInt32()];
        }
    }

    /// <summary>
    /// Resets every static that a previous scene may have left behind, starts the audio and
    /// purchase systems, loads the GameUI scene additively if absent, clones the level object,
    /// finds levelNumber and tints water for early levels. Static fields keep their values across
    /// scene loads in Unity, which is why each one is set explicitly here.
    /// </summary>
    void Awake()
    {

        // A fresh array, so elements from the previous scene are not reused by registerElement.
        elements = new Element[1024];

        faraway3endingOverlay = 0;

        shakeItemsTimestamp = -1;
        levelElapsedTime = 0;

        // Player data has to be loaded before Start reads notesCollected and before finishLevel
        // writes levelFinished.
        PlayerSave.init();


        Products.init();

        AudioLib.load();
        AudioPlayer.init();
        AudioPlayer.playSoundtracks(AudioPlayer.gameSoundtracks);
        
        // The in-game UI lives in its own scene; loading it additively only when absent avoids a
        // second copy after a scene reload.
        if (!SceneManager.GetSceneByName("GameUI").IsValid())
        {
            SceneManager.LoadScene("GameUI", LoadSceneMode.Additive);
        }

        // The transition distance threshold is public and static, so a value changed by a previous
        // level is put back here.
        cameraDistanceThreshold = 60;
        shakeTimestamp = -1;
        LevelBase.itemTransforms = new ItemTransformOffset[0];
        LevelBase.items = null;
        activeNote = null;
        escapeCamera = new EscapeCamera();
        mainCamera = GetComponent<Camera>();
        laserKeyCache = new Dictionary<int, Vector3>();
        cameraStackLockIndex = 1;
        hintHintTimestamp = 0;
        levelStartTimestamp = -1;
        levelEndTimestamp = -1;
        levelAlreadyCompleted = false;
        showMenuTimestamp = -1;
        elementCount = 0;
        actionCamera = null;
        actionCameraTarget = null;
        actionCameraSignal = null;
        cameraSignalPop = 0;
        cameraInTransition = false;
        draggingItemIndex = -1;
        selectedItemIndex = -1;
        walkthroughSelectedItem = -1;
        rotationHintTimestamp = -100;
        cameraSignalPush.Clear();
        cameraStack.Clear();
        backButtonActiveCurrent = false;
        // Six inventory slots; later code indexes inventorySlotPositions and InGameUI.slots with
        // the same slot numbers.
        inventory = new Item[6];
        inventorySlotPositions = inventorySlotsConnector;
        inventorySlotPositionsWalkthrough = inventorySlotsConnectorWalkthrough;
        itemsGame = itemsGameConnector;
        itemsWalkthrough = itemsWalkthroughConnector;
        screenQuad = screenQuadConnector;
        itemCamera = itemCameraConnector;

        // The scene must contain exactly the object tagged Level; it is the source of
        // levelContainer and of the hidden clone.
        GameObject levelObject = GameObject.FindWithTag("Level");
        // Cloned before Start runs level init, so the copy holds the level as authored.
        hiddenClone = Instantiate(levelObject);
        hiddenClone.name = "WalkthroughClone";
        hiddenClone.SetActive(false);

        levelContainer = levelObject.GetComponent<LevelContainer>();
        // Menu.lastLevel is set to the level id, so Start's note lookups (Menu.lastLevel - 1) and
        // takeNote (levelId - 1) index the same notesCollected entry.
        Menu.lastLevel = levelContainer.levelId;
        levelNumber = 0;

        // Scans every world; if the id appears in more than one, the last world scanned decides.
        // Example: id found at position 4 of a world gives levelNumber 5.
        foreach (int[] world in Menu.levelMapping)
        {
            int i = Array.IndexOf(world, levelContainer.levelId);
            if (i != -1)
            {
                levelNumber = i + 1;
            }
        }

        AnalyticsEvent.LevelStart(levelNumber);

        // Only level ids below 20 get a tint. The table is indexed by levelNumber (position in the
        // world), not by level id.
        if (levelContainer.levelId < 20)
        {
            // Water tint color per level
            uint[] blockColors = new uint[] { 0x7FB8B478, 0x7FB8B478, 0x99ADA378, 0x99ADA378, 0x99ADA378, 0x89C9C478, 0x00EAFF78, 0x89C9C478, 0x89C9C478, 0xC7997B78, 0x70DDE778, 0xC7997B78, 0xAEB2B378, 0x6CC9D578, 0x2CC4D878, 0xA4A8A478, 0xC7997B78, 0xC7997B78, 0x5EBD8678, 0x5EBD8678, 0x5EBD8678, 0x5EBD8678, 0x5EBD8678, 0x5EBD8678, };
            // Guards both ends of the table: levelNumber 0 (not found) and positions past its last
            // entry are skipped.
            if (levelNumber - 1 < blockColors.Length && levelNumber > 0)
            {
                for (int i = 0; i < levelObject.transform.childCount; ++i)
                {
                    var rend = levelObject.transform.GetChild(i).GetComponent<Renderer>();
                    // Only direct children of the level object are checked, and only renderers
                    // whose shared material is named PWater.
                    if (rend != null && rend.sharedMaterial.name == "PWater")
                    {
                        Color32 colorp = UnityUtils.hexToColor32(blockColors[levelNumber - 1]);
                        Color color = new Color32(colorp.r, colorp.g, colorp.b, colorp.a);
                        // Renderer.material gives this renderer its own material instance, so the
                        // tint does not change the shared asset.
                        rend.material.SetColor("_TintColor", color);
                    }
                }
            }
        }

        // Copied after all other setup; FakeFocusAllObjects reads only the static copy.
        fakeFocusMaterial = fakeFocusMaterialRef;
    }

    /// <summary>
    /// Fills a note UI panel from localization keys built from the level number and note id.
    /// Example: levelNumber 6, noteId 2 becomes level 5 through the swap below and reads keys
    /// "level5NoteDate" and "level5Note2", with count text "2/3".
    /// </summary>
    public static void assignNoteData(Note note, int levelNumber, int noteId)
    {
        // so, for some reason in a few languages when you move level 5 to later level's locations, the in game header disagrees.
        // this is to fix that issue while keeping the header information that is displayed before coming to the level
        if (levelNumber == 6)
        {
            levelNumber = 5;
        }
        else if (levelNumber == 5)
        {
            levelNumber = 6;
        }
        // noteId is expected to be 1 to 3, matching the three note slots.
        note.count.text = noteId + "/3";
        note.date.text = Localization.lookupInDictionary("level" + levelNumber + "NoteDate");
        note.text.text = Localization.lookupInDictionary("level" + levelNumber + "Note" + noteId);
        // Only the third note gets a footer; the other two get an empty string.
        note.footer.text = noteId == 3 ? Localization.lookupInDictionary("level" + levelNumber + "Coord$") : "";
        note.iconId = "";
    }

    /// <summary>
    /// The app going to the background triggers a full level save, so progress survives the process
    /// being ended while paused.
    /// </summary>
    void OnApplicationPause(bool isPaused)
    {
        if (isPaused)
        {
            saveLevel();
        }
    }

    /// <summary>
    /// Runs after every Awake in the scene: resets per-run flags and timers, calls the level init
    /// hook, then handles level-specific camera setup, audio sources, skybox and note visibility.
    /// Anything scanned here (audio sources, notes) only sees elements registered before this
    /// point, for example by the init hook.
    /// </summary>
    void Start()
    {
        Menu.finishedLastLevelSignal = false;
        // Each level starts with the fly-in; level code can change this before the first push is
        // applied in Update.
        firstCameraMode = FirstCameraMode.FlyIn;
        LevelTime.deltaTime = Time.deltaTime;
        LevelTime.time = 0;
        performSave = 0;

        // Shared menu setup runs before the level timestamp and the level hooks, so level init
        // sees it already done.
        Menu.commonInit();

        // Start of the level clock; LevelTime.time counts from here plus any restored elapsed
        // time.
        levelStartTimestamp = Time.time;

        // Achievements
        numBreakablesBroken = 0;
        numBreakablesOnLevel = 0;

        // Calls level-specific init
        if (levelContainer.levelId - 1 < levelDelegates.Length) {
            // Only ids inside the table reach the init hook.
            levelDelegates[levelContainer.levelId - 1].init();
        }
        
        // Show completed loop camera on these levels
        if (levelContainer.levelId == 102 || levelContainer.levelId == 20 || levelContainer.levelId == 59)
        {
            // Clearing loadLevelSignal stops the first LateUpdate from restoring a save on these
            // three levels.
            loadLevelSignal = false;
            GameServices.saveAchievement("ACHIEVEMENT_ID_COMPLETED_PUZZLE_PASS");
        }
        if (levelContainer.levelId == 102)
        {
            // Level 102 sets up its own auto camera, which is switched to a free 360° look and
            // pushed as the first camera.
            LevelBase102.initLevel();
            // Turn on interactive camera
            LevelBase102.autoCamera.cameraType = CameraType.LookX360;
            // Queued only; Update applies it on its next run.
            pushCamera(LevelBase102.autoCamera);
        }

        // Every registered element gets 3D audio sources attached to its game object before the
        // first Update plays any of them.
        createAudioSourcesForElements();

        InGameUI.levelName.text = ""+levelNumber+".";

        // During recorded test runs the level's collected notes are cleared so every run starts
        // with all three notes present.
        if (TestRecorder.instance)
        {
            PlayerSave.current.notesCollected[Menu.lastLevel - 1] = 0;
        }

        // Works on a copy of the skybox material so Update's per-frame _Rotation change does not
        // touch the shared asset.
        RenderSettings.skybox = new Material(RenderSettings.skybox);

        // Bit n of the level's notesCollected byte stands for note n+1. Example: a value of 5
        // (bits 0 and 2) hides note1 and note3 and leaves note2 collectable.
        foreach (var element in elements)
        {
            if (element != null && element.gameObject != null)
            {
                if (element.gameObject.name == "note1")
                {
                    notes[0] = element;
                    if ((PlayerSave.current.notesCollected[Menu.lastLevel - 1] & (1 << 0)) != 0)
                    {
                        element.visible = false;
                    }
                }
                if (element.gameObject.name == "note2")
                {
                    notes[1] = element;
                    if ((PlayerSave.current.notesCollected[Menu.lastLevel - 1] & (1 << 1)) != 0)
                    {
                        element.visible = false;
                    }
                }
                if (element.gameObject.name == "note3")
                {
                    notes[2] = element;
                    if ((PlayerSave.current.notesCollected[Menu.lastLevel - 1] & (1 << 2)) != 0)
                    {
                        element.visible = false;
                    }
                }
                // Records the highlight value the material was authored with before any animation
                // changes it.
                if (element.animateMaterialTo != 0)
                {
                    var rend = element.gameObject.GetComponent<MeshRenderer>();
                    element.originalHighlight = rend.sharedMaterial.GetFloat("_Highlight");
                }
            }
        }

        // The three note entries in the notes menu are filled once per level start.
        assignNoteData(InGameUI.notesMenu[0], levelNumber, 1);
        assignNoteData(InGameUI.notesMenu[1], levelNumber, 2);
        assignNoteData(InGameUI.notesMenu[2], levelNumber, 3);
    }

    /// <summary>
    /// Returns the element of the top stack entry; the stack must hold at least one camera.
    /// </summary>
    public static Element getCurrentCamera()
    {
        return cameraStack[cameraStack.Count - 1].reference;
    }

    /// <summary>
    /// Creates a 3D audio source on each element's game object for every sound it defines. Slide
    /// sounds start muted because Update fades them in only while the element's value is changing.
    /// </summary>
    public static void createAudioSourcesForElements()
    {
        for (int i = 0; i < elementCount; i++)
        {
            var element = elements[i];
            if (element.soundSlide != null)
            {
                AudioPlayer.create3DSource(element.soundSlide, element.gameObject);
                element.soundSlide.source.volume = 0;
            }
            if (element.soundActivate != null)
            {
                AudioPlayer.create3DSource(element.soundActivate, element.gameObject);
            }
            if (element.soundLoop != null)
            {
                AudioPlayer.create3DSource(element.soundLoop, element.gameObject);
            }
            if (element.soundHotspot != null)
            {
                AudioPlayer.create3DSource(element.soundHotspot, element.gameObject);
            }
            if (element.soundGrab != null)
            {
                AudioPlayer.create3DSource(element.soundGrab, element.gameObject);
            }
            if (element.soundRelease != null)
            {
                AudioPlayer.create3DSource(element.soundRelease, element.gameObject);
            }
            if (element.soundCustom != null)
            {
                AudioPlayer.create3DSource(element.soundCustom, element.gameObject);
            }
            // Marks every element as not sliding from now, so slide volumes start from rest.
            element.slideStartedTime = LevelTime.time;
        }
    }

    /// <summary>
    /// Starts the walkthrough for the first open quest and returns that quest name, or an empty
    /// string with nothing started when no quests remain.
    /// </summary>
    public static string playWalkthrough()
    {
        string nextQuest = getNextQuest();
        if (nextQuest != "")
        {
            WalkthroughSystem.loadWalkthrough(levelContainer.levelId, nextQuest);
            WalkthroughSystem.play();
        }
        return nextQuest;
    }

    /// <summary>
    /// The first entry of LevelBase.openQuests is treated as the current quest.
    /// </summary>
    public static string getNextQuest()
    {
        if (LevelBase.openQuests.Count > 0)
            return LevelBase.openQuests[0];
        return "";
    }

    public static void closeWalkthrough()
    {
        WalkthroughSystem.stop();
    }

    /// <summary>
    /// Mirrors the walkthrough's inventory into the walkthrough slot anchors. For each slot, old
    /// children are destroyed and, for a non-negative index, a clone of that item's alternate
    /// object is placed using its ItemTransformOffset, or an identity offset when the table is
    /// shorter.
    /// </summary>
    public static void syncWalkthroughItems(int[] itemIndicies, int selectedItem)
    {
        for (int i = 0; i < Mathf.Min(inventorySlotPositionsWalkthrough.Length, itemIndicies.Length); i++)
        {
            GameObject slot = inventorySlotPositionsWalkthrough[i];
            for (int ci = 0; ci < slot.transform.childCount; ci++)
            {
                // Destroy takes effect at the end of the frame, so the old child still exists
                // while the new clone is added this frame.
                Destroy(slot.transform.GetChild(ci).gameObject);
            }
            int itemIndex = itemIndicies[i];
            // A negative index leaves the slot empty after its children are cleared.
            if (itemIndex >= 0)
            {
                Element sceneItem = LevelBase.itemAltObjects[itemIndex];
                GameObject newItem = Instantiate(sceneItem.gameObject, sceneItem.gameObject.transform.parent, true);
                newItem.SetActive(true);
                newItem.transform.SetParent(slot.transform, true);
                newItem.layer = LayerMask.NameToLayer("Item");
                Vector3 scaleFactor = Vector3.one;
                ItemTransformOffset transformData = new ItemTransformOffset(Vector3.zero, Quaternion.identity, scaleFactor);
                // Items without an entry in itemTransforms keep the identity placement built
                // above.
                if (itemIndex < LevelBase.itemTransforms.Length)
                {
                    transformData = LevelBase.itemTransforms[itemIndex];
                }
                newItem.transform.localPosition = transformData.position;
                newItem.transform.localRotation = transformData.rotation;
                newItem.transform.localScale = transformData.scale;
            }
        }
        // Update highlights this slot in both slot rows and resets it to -1 once the walkthrough
        // stops.
        walkthroughSelectedItem = selectedItem;        
    }

    /// <summary>
    /// Shows the walkthrough finger at a world position by projecting it to the screen and then
    /// into the pointer's parent rectangle; FingerState.None only makes it transparent.
    /// </summary>
    public static void syncWalkthroughPointer(Vector3 position, FingerState state)
    {
        if (state == FingerState.None)
        {
            InGameUI.pointer.color = new Color(1f, 1f, 1f, 0f);
        }
        else
        {
            InGameUI.pointer.color = Color.white;
        }
        // The world point is projected with the main camera, but the UI conversion uses the UI
        // camera, because the pointer sits on the UI canvas.
        Vector3 pointerScreenPos = mainCamera.WorldToScreenPoint(position);
        Vector2 pointerPos = Vector2.zero;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(InGameUI.pointer.gameObject.GetComponent<RectTransform>().parent as RectTransform, pointerScreenPos, InGameUI.uiCamera, out pointerPos);
        InGameUI.pointer.GetComponent<RectTransform>().localPosition = new Vector3(pointerPos.x, pointerPos.y, 0);
    }

    /// <summary>
    /// Schedules a recompute of ALL raycast/laser/slingshot result vectors.
    /// </summary>
    public static void invalidateLaserCache()
    {
        // A new empty dictionary makes every laser's cache lookup miss, so each visible laser
        // re-traces its raycast on the next Update.
        laserKeyCache = new Dictionary<int, Vector3>();
    }

    /// <summary>
    /// Collects a note element: records it in PlayerSave, moves it onto the item camera layer,
    /// stores its start pose and target scale for the fly-to-screen animation in Update, opens the
    /// note UI, and checks the note achievements.
    /// </summary>
    public static void takeNote(Element note)
    {
        string[] tokens = Regex.Split(note.name, "note");
        // The note number is the text after the last "note" in the element name. Example:
        // "shelf.note2" splits into "shelf." and "2", giving noteIndex 2 and bit index 1.
        int noteIndex = int.Parse(tokens[tokens.Length - 1]);
        int index = noteIndex - 1;
        // Sets bit index 0 to 2 in this level's byte, the same bits Start tests to hide already
        // collected notes.
        PlayerSave.current.notesCollected[levelContainer.levelId - 1] |= (byte)(1 << index);
        // Reparented under the item camera and moved to the Note layer so it renders with the
        // inventory camera while flying.
        note.gameObject.transform.SetParent(itemCamera.transform);
        note.gameObject.layer = LayerMask.NameToLayer("Note");
        activeNotePosition = note.gameObject.transform.position;
        activeNoteRotation = note.gameObject.transform.rotation;
        activeNoteScale = note.gameObject.transform.localScale;
        // Target scale grows as the mesh's world bounds shrink relative to its local scale, so
        // notes of different sizes end up about the same size on screen.
        float scaleFactor = 1.05f / (note.gameObject.GetComponent<MeshRenderer>().bounds.extents.magnitude) * note.gameObject.transform.localScale.magnitude;
        activeNoteScaleTarget = new Vector3(scaleFactor, scaleFactor, scaleFactor);
        activeNoteTimestamp = LevelTime.time;
        assignNoteData(InGameUI.note, levelNumber, noteIndex);
        activeNote = note;
        InGameUI.noteOpen();
        AudioPlayer.play2D(new Sound(AudioLib.notePickup, 0.5f));

        // Picking up the third note awards the per-level note achievement.
        if (index == 2)
        {
            GameServices.saveAchievement("ACHIEVEMENT_ID_COLLECTED_ALL_NOTES_ON_ONE_LEVEL");
        }

        // Counts collected note bits across every level of the first world; three per level means
        // every note has been found.
        int notesCount = 0;
        foreach (int notelevel in Menu.levelMapping[0])
        {
            if ((PlayerSave.current.notesCollected[notelevel - 1] & (1 << 0)) != 0)
            {
                notesCount++;
            }
            if ((PlayerSave.current.notesCollected[notelevel - 1] & (1 << 1)) != 0)
            {
                notesCount++;
            }
            if ((PlayerSave.current.notesCollected[notelevel - 1] & (1 << 2)) != 0)
            {
                notesCount++;
            }
        }
        // Example: a first world of 18 levels needs 54 set bits.
        if (notesCount == Menu.levelMapping[0].Length * 3)
        {
            GameServices.saveAchievement("ACHIEVEMENT_ID_COLLECTED_ALL_NOTES_IN_EVERY_LEVEL");
        }
    }

    /// <summary>
    /// Puts an item into the first empty inventory slot, cloning sceneItem's object as the slot
    /// visual. Returns false, and starts the inventory shake, when all slots are full.
    /// </summary>
    public static bool takeItem(Element sceneItem, int itemId, bool disableSceneItem = true, bool playTakeSound = true)
    {
        // Taking an item also restarts the hint-button pulse countdown.
        hintHintTimestamp = LevelTime.time;
        // Array.IndexOf with null finds the first empty slot, or -1 when all six are filled.
        int index = Array.IndexOf(inventory, null);
        if (index == -1)
        {
            Debug.Log("No more room in the inventory");
            // The shake runs in Update for one second.
            LevelBase.stampTimer(ref shakeItemsTimestamp);
            return false;
        }

        Item item = inventory[index] = new Item();
        item.itemId = itemId;
        item.pickupTimestamp = LevelTime.time;
        item.sceneItem = sceneItem;
        setupItemFromSceneItem(index, item, item.sceneItem);

        // Only the element's visible flag is cleared; Update's element pass then deactivates the
        // game object.
        if (disableSceneItem)
        {
            sceneItem.visible = false;
        }
        if (playTakeSound)
        {
            AudioPlayer.play2D(new Sound(AudioLib.itemPickup, false, 50, 70, 1));
        }
        return true;
    }

    /// <summary>
    /// Builds the visible inventory copy of a scene element in slot itemIndex and records the pose
    /// Update animates the copy from.
    /// </summary>
    public static void setupItemFromSceneItem(int itemIndex, Item item, Element sceneItem)
    {
        // Bounding sphere from the mesh's local bounds; Update scales the item so its radius maps
        // to a fixed slot size.
        Bounds bounds = sceneItem.gameObject.GetComponent<MeshFilter>().mesh.bounds;
        item.boundingSphere = new BoundingSphere(bounds.center, bounds.extents.magnitude);
        // The clone starts under the element's parent with the same local pose, so it first
        // appears exactly where the scene object is.
        item.gameObject = Instantiate(sceneItem.gameObject, sceneItem.gameObject.transform.parent, true);
        item.gameObject.transform.localPosition = sceneItem.gameObject.transform.localPosition;
        item.gameObject.transform.localRotation = sceneItem.gameObject.transform.localRotation;
        item.gameObject.transform.localScale = sceneItem.gameObject.transform.localScale;
        item.gameObject.SetActive(true);
        // Reparenting keeps the world pose (worldPositionStays true), so the pickup animation
        // starts from the scene position.
        item.gameObject.transform.SetParent(inventorySlotPositions[itemIndex].transform, true);
        // The Item layer is excluded from syncHitObject's mask, so inventory clones never block
        // scene hits.
        item.gameObject.layer = LayerMask.NameToLayer("Item");
        // These poses are the start values of Update's pickup animation, which runs for half a
        // second from pickupTimestamp.
        item.originalPosition = item.gameObject.transform.localPosition;
        item.originalRotation = item.gameObject.transform.localRotation;
        item.originalScale = item.gameObject.transform.localScale;
    }

    /// <summary>
    /// Enum-based pickup: the value converts to an item id that indexes both LevelBase.itemObjects
    /// (the object hidden in the scene) and LevelBase.itemAltObjects (the object cloned into the
    /// slot). Unlike the other overload it does not reset the hint timer.
    /// </summary>
    public static bool takeItem<T>(T itemEnum, bool disableSceneItem = true, bool playTakeSound = true) where T : IConvertible
    {
        int index = Array.IndexOf(inventory, null);
        int itemId = Convert.ToInt32(itemEnum);
        if (index == -1)
        {
            Debug.Log("No more room in the inventory");
            LevelBase.stampTimer(ref shakeItemsTimestamp);
            return false;
        }

        // Both tables must have an entry at itemId.
        Element sceneItem = LevelBase.itemObjects[itemId];
        Element sceneItemAlt = LevelBase.itemAltObjects[itemId];

        Item item = inventory[index] = new Item();
        item.itemId = itemId;
        item.pickupTimestamp = LevelTime.time;
        // The saved sceneItem is the alternate object, so a reload rebuilds the slot from that
        // object.
        item.sceneItem = sceneItemAlt;
        setupItemFromSceneItem(index, item, item.sceneItem);

        if (disableSceneItem)
        {
            sceneItem.visible = false;
        }
        if (playTakeSound)
        {
            AudioPlayer.play2D(new Sound(AudioLib.itemPickup, false, 50, 70, 1));
        }
        return true;
    }

    /// <summary>
    /// Destroys the clone of the item being used and empties its slot; which slot is chosen depends
    /// on inventoryMode. The chosen index must point at a filled slot.
    /// </summary>
    public static void removeUsedItem()
    {
        int index = inventoryMode == 1 ? selectedItemIndex : draggingItemIndex;
        Destroy(inventory[index].gameObject);
        inventory[index] = null;
        if (inventoryMode == 1)
        {
            selectedItemIndex = -1;
        }
    }

    /// <summary>
    /// Soft clamp: inside [min, max] the value passes through; outside it approaches the bound plus
    /// or minus 0.1 at most. Example: max + 1 gives max + 0.05, and max + 3 gives max + 0.0875.
    /// </summary>
    private float logClamp(float value, float min, float max)
    {
        if (value < min) {
            float diff = Mathf.Abs(value - min);
            return min - (1 - Mathf.Pow(0.5f, diff)) * 0.1f;
        }
        if (value > max) {
            float diff = Mathf.Abs(value - max);
            return max + (1 - Mathf.Pow(0.5f, diff)) * 0.1f;
        }
        return value;
    }

    /// <summary>
    /// While moving, the change is added to current; otherwise current eases back toward start.
    /// currentSmooth is then recomputed from the soft-clamped current.
    /// </summary>
    private void updateRotationAxis(CameraAxisRotation axis, float change, bool moving)
    {
        if (moving) {
            axis.current += change;
        } else {
            axis.current = Mathf.SmoothStep(axis.current, axis.start, Time.deltaTime * 10);
        }
        // Mathf.SmoothStep with t equal to the frame time stays very close to its first argument.
        // Example: at 60 fps, t ≈ 0.017 weighs currentSmooth by about 0.0008, so currentSmooth
        // follows the clamped value almost directly.
        axis.currentSmooth = Mathf.SmoothStep(logClamp(axis.current, axis.min, axis.max), axis.currentSmooth, Time.deltaTime);
    }

    /// <summary>
    /// Per-axis rotation state for updateRotationAxis; min and max default to ±0.25 and are soft
    /// bounds used through logClamp.
    /// </summary>
    public class CameraAxisRotation
    {
        public float start;
        public float current;
        public float currentSmooth;
        public float min = -.25f;
        public float max = .25f;
    }

    /// <summary>
    /// One entry of the camera stack. axisX and axisY are yaw and pitch offsets in degrees applied
    /// at the final via point. The committed values are the base that the next drag adds to.
    /// distance is the path length divided by speed, and via lists the path ending at reference.
    /// </summary>
    public class EscapeCamera
    {
        public float axisX;
        public float axisY;

        /// <summary>
        /// Set from axisX/axisY when a drag ends; during a drag the axis is recomputed from these
        /// plus the drag offset, so a cancelled drag loses nothing.
        /// </summary>
        public float commitedAxisX;
        public float commitedAxisY;

        /// <summary>
        /// LevelTime when this camera became current; the rotation hint waits 0.5 s after it, and
        /// action shots measure their time from it.
        /// </summary>
        public float timestamp;
        public float duration;
        public float delay;
        public float transition;
        /// <summary>
        /// Controls transition length through distanceFactor in Update; distanceOriginal keeps the
        /// push-time value because a pop copies it onto the camera returned to.
        /// </summary>
        public float distance;
        public float distanceOriginal;
        /// <summary>
        /// Set by a pop when the view can be recentered; Update then eases the angles to zero once
        /// the camera is on its last via leg.
        /// </summary>
        public bool recenter;

        public Element reference;
        /// <summary>
        /// Forward path, ending with reference. A pop rewrites the lower camera's via with the
        /// reversed path of the camera left.
        /// </summary>
        public Element[] via;
        public Element[] viaBack;
    }

    /// <summary>
    /// Requests a cut-away shot to cameraElement: after delay seconds it blends in over transition
    /// seconds, holds for duration, then blends back out. Update starts it on its next run.
    /// </summary>
    public static void showActionCamera(Element cameraElement, float duration = 4, float delay = 0, float transition = 0.5f)
    {
        actionCameraSignal = new EscapeCamera();
        actionCameraSignal.reference = cameraElement;
        actionCameraSignal.timestamp = LevelTime.time;
        actionCameraSignal.duration = duration;
        // The minimum of 0.05 s keeps the blend divisions by transition finite.
        actionCameraSignal.transition = Mathf.Max(0.05f, transition);
        actionCameraSignal.delay = delay;
    }

    /// <summary>
    /// A push is refused when the target is already the current camera or when any push or pop is
    /// still pending.
    /// </summary>
    public static bool readyToPushCam(Element cameraElement)
    {
        if (escapeCamera.reference == cameraElement)
        {
            return false;
        }
        // Pending requests are compared against queued items, so two pushes in one frame cannot
        // both be accepted.
        if (cameraSignalPush.Count > 0 || cameraSignalPop > 0)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Queues a move to cameraElement through the via elements. It measures the path from the
    /// current camera through each via point to the target and scales it by 1/speed. Update applies
    /// the request only once no transition is running.
    /// </summary>
    public static void pushCamera(Element cameraElement, Element[] via, float speed = 1, bool inheritAxisAngle = false, bool waitForFullTransition = false, bool removeLoops = false, float axisAngleOverride = float.NaN)
    {
        // When performSave has gone above 20 it is raised to 61, just past SAVE_IDLE_TRESHOLD.
        if (performSave > SAVE_PUSH_TRESHOLD)
        {
            performSave = SAVE_IDLE_TRESHOLD + 1;
        }

        if (!readyToPushCam(cameraElement))
        {
            return;
        }
        
        // With removeLoops, the stack is cut back to just below the first entry for this camera,
        // so returning to a camera already on the stack does not grow the history.
        if (removeLoops)
        {
            for (int i = 0; i < cameraStack.Count; i++)
            {
                if (cameraStack[i].reference == cameraElement) {
                    cameraStack.RemoveRange(i, cameraStack.Count - i);
                    break;
                }
            }
        }

        EscapeCamera newCamera = new EscapeCamera();
        newCamera.reference = cameraElement;

        // Carrying the yaw over only happens between two 360° cameras and only on request;
        // otherwise an explicit override, if given, sets the starting yaw.
        if (cameraElement != null && cameraElement.cameraType == CameraType.LookX360 && escapeCamera != null && escapeCamera.reference != null && escapeCamera.reference.cameraType == CameraType.LookX360 && inheritAxisAngle)
        {
            newCamera.commitedAxisX = newCamera.axisX = escapeCamera.axisX;
        }
        else if (!float.IsNaN(axisAngleOverride))
        {
            newCamera.commitedAxisX = newCamera.axisX = axisAngleOverride;
        }

        // Create via point list
        List<Element> list = new List<Element>(via);
        // The target is always the last via point, so via and viaBack are never empty.
        list.Add(cameraElement);
        // Separate arrays, so a later pop can overwrite via on the lower camera without touching
        // this camera's viaBack.
        newCamera.viaBack = list.ToArray();
        newCamera.via = list.ToArray();
        
        // With no current camera (the first push) distance stays 0, so the first transition gets
        // the base duration.
        if (escapeCamera != null && escapeCamera.reference != null)
        {
            // The same -90° yaw offset is applied wherever an element's rotation is turned into a
            // camera rotation.
            newCamera.distance = calculateCameraKeyframeDistance(
                newCamera.via[0].gameObject.transform.position,
                newCamera.via[0].gameObject.transform.rotation * Quaternion.Euler(0f, -90f, 0f),
                escapeCamera.reference.gameObject.transform.position,
                escapeCamera.reference.gameObject.transform.rotation
            );
            
            // Adds one leg per pair of consecutive via points. Example: two points 10 m apart with
            // a 30° turn add 10 + 3 = 13.
            for (int i = 0; i < newCamera.via.Length - 1; i++)
            {
                newCamera.distance += calculateCameraKeyframeDistance(
                    newCamera.via[i].gameObject.transform.position,
                    newCamera.via[i].gameObject.transform.rotation * Quaternion.Euler(0f, -90f, 0f),
                    newCamera.via[i + 1].gameObject.transform.position,
                    newCamera.via[i + 1].gameObject.transform.rotation * Quaternion.Euler(0f, -90f, 0f)
                );
            }
        }

        // Example: a path of 13 at speed 2 stores 6.5. The debug jump uses speed 1000, which
        // brings the duration down to its base.
        newCamera.distance /= speed;
        newCamera.distanceOriginal = newCamera.distance;

        // Nothing moves yet; Update dequeues this when cameraInTransition is false.
        cameraSignalPush.Enqueue(newCamera);
    }

    /// <summary>
    /// Sums the lengths of the first replacementCount segments, or of all segments when the count
    /// is negative.
    /// </summary>
    static float totalSegementsLength(int replacementCount = -1)
    {
        float len = 0;
        int count = replacementCount < 0 ? cameraAnimationSegments.Count : replacementCount;
        for (int i = 0; i < count; i++)
        {
            len += cameraAnimationSegments[i].length;
        }
        return len;
    }

    /// <summary>
    /// Finds the segment containing a travel distance and its start distance. Example: lengths [2,
    /// 3] and amountMoved 4 give index 1 with start 2. Distances past the end give the last
    /// segment, and an empty list gives -1.
    /// </summary>
    static int segmentForPlaybackTime(float amountMoved, out float segmentStartPosition)
    {
        segmentStartPosition = 0;
        float walkingPosition = 0;
        for (int i = 0; i < cameraAnimationSegments.Count; i++)
        {
            segmentStartPosition = walkingPosition;
            walkingPosition += cameraAnimationSegments[i].length;
            // Strict less-than, so a distance equal to a boundary belongs to the next segment.
            if (amountMoved < walkingPosition)
            {
                return i;
            }
        }
        return cameraAnimationSegments.Count - 1;
    }

    /// <summary>
    /// Evaluates the Bezier of the segment that contains amountMoved.
    /// </summary>
    static Vector3 positionForPlaybackTime(float amountMoved)
    {
        float segmentStartPosition;
        int segmentIndex = segmentForPlaybackTime(amountMoved, out segmentStartPosition);

        CameraSegment segment = cameraAnimationSegments[segmentIndex];

        // Local fraction within the segment, clamped to 0..1; zero-length segments evaluate at
        // their start.
        float t = Mathf.Clamp01((segment.length == 0 ? 0 : ((amountMoved - segmentStartPosition) / segment.length)));

        // Quadratic Bezier: (1-t)²A + 2t(1-t)B + t²C. Example: t = 0.5 weighs A, B and C by 0.25,
        // 0.5 and 0.25.
        return segment.positionA * (1 - t) * (1 - t) + segment.positionB * 2 * t * (1 - t) + segment.positionC * t * t;
    }

    /// <summary>
    /// Rotation counterpart of positionForPlaybackTime, using the same segment lookup.
    /// </summary>
    static Quaternion rotationForPlaybackTime(float amountMoved)
    {
        float segmentStartPosition;
        int segmentIndex = segmentForPlaybackTime(amountMoved, out segmentStartPosition);

        CameraSegment segment = cameraAnimationSegments[segmentIndex];

        float t = Mathf.Clamp01((segment.length == 0 ? 0 : ((amountMoved - segmentStartPosition) / segment.length)));

        // Blends rotationA to rotationC by t², so the turn starts slowly; rotationB is not part of
        // the blend.
        return Quaternion.Lerp(segment.rotationA, segment.rotationC, t * t);
    }

    /// <summary>
    /// Replaces the last path segment with three pieces that bend the path toward a new point, and
    /// seeds an empty list with two zero-length anchors at the point.
    /// </summary>
    static void cameraInsertSegment(Vector3 position, Quaternion rotation, EscapeCamera returnPoint)
    {
        /*
         We insert a transition segment in order to connect the current spline to the new point
         segments [0 … N]

         Before:
             (N) A    B     C  Action
         After:
             (N) A    L   M R C  Action
                   \        /
                    \      /
                     \    /
                      \  /
                       O     Action

        */

        float segmentStartPosition;
        // Lookup is fixed at distance 0, so segmentIndex is the first segment with positive
        // length, or the last one if all lengths are zero.
        float amountMoved = 0;

        int segmentIndex = segmentForPlaybackTime(amountMoved, out segmentStartPosition);

        CameraSegment lastSegment = cameraAnimationSegments.Count - 1 >= 0 ? cameraAnimationSegments[cameraAnimationSegments.Count - 1] : null;

        // First insertion: two zero-length anchors at the target, so later insertions always have
        // a last segment to replace.
        if (lastSegment == null)
        {
            // Anchors
            CameraSegment newSegment = new CameraSegment();
            newSegment.returnPoint = returnPoint;
            newSegment.positionA = newSegment.positionB = newSegment.positionC = position;
            newSegment.rotationA = newSegment.rotationB = newSegment.rotationC = rotation;
            newSegment.length = 0;
            cameraAnimationSegments.Add(newSegment);

            CameraSegment newSegment2 = new CameraSegment();
            newSegment2.positionA = newSegment2.positionB = newSegment2.positionC = position;
            newSegment2.rotationA = newSegment2.rotationB = newSegment2.rotationC = rotation;
            newSegment2.length = 0;
            cameraAnimationSegments.Add(newSegment2);
            return;
        }

        // A defaults to the start of the last segment; when the lookup lands on the last segment
        // it is instead sampled from the curve at distance 0.
        Vector3 A = lastSegment.positionA;
        Quaternion rot1 = lastSegment.rotationA;

        if (segmentIndex == cameraAnimationSegments.Count - 1)
        {
            A = positionForPlaybackTime(amountMoved);
            rot1 = rotationForPlaybackTime(amountMoved);
        }
        
        Vector3 B = lastSegment.positionC;
        Quaternion rot2 = lastSegment.rotationC;

        // The last segment is removed and replaced by the three built below.
        cameraAnimationSegments.RemoveAt(cameraAnimationSegments.Count - 1);

        // The blend distance is half the gap to the new point, capped at 0.1. Example: a gap of 4
        // gives 0.1, so M lies 0.1 from B and R lies 0.1 before the target.
        float distance = Mathf.Min(Vector3.Distance(B, position) * 0.5f, 0.1f);
        Vector3 M = Vector3.MoveTowards(B, position, distance);
        // Rotations step by the same number as the distance, used as degrees by RotateTowards.
        Quaternion rot3 = Quaternion.RotateTowards(rot2, rotation, distance);

        CameraSegment segment1 = new CameraSegment();
        segment1.returnPoint = returnPoint;
        segment1.positionA = A;
        segment1.positionB = B;
        segment1.positionC = M;
        segment1.rotationA = rot1;
        segment1.rotationB = rot2;
        segment1.rotationC = rot3;
        segment1.length = distance * 2;
        cameraAnimationSegments.Add(segment1);

        Vector3 R = Vector3.MoveTowards(position, B, distance);
        Quaternion rot4 = Quaternion.RotateTowards(rotation, rot2, distance);

        // The middle piece is straight (its control point is the midpoint). Example: with a gap of
        // 4 it is 3.8 long, while the two end pieces each count 0.2.
        float length = Vector3.Distance(M, R);

        CameraSegment segment2 = new CameraSegment();
        segment2.positionA = M;
        segment2.positionB = Vector3.Lerp(M, R, 0.5f);
        segment2.positionC = R;
        segment2.rotationA = rot3;
        segment2.rotationB = Quaternion.Lerp(rot3, rot4, 0.5f);
        segment2.rotationC = rot4;
        segment2.length = length;
        cameraAnimationSegments.Add(segment2);

        CameraSegment segment3 = new CameraSegment();
        segment3.positionA = R;
        segment3.positionB = Vector3.Lerp(R, position, 0.5f);
        segment3.positionC = position;
        segment3.rotationA = rot4;
        segment3.rotationB = Quaternion.Lerp(rot4, rotation, 0.5f);
        segment3.rotationC = rotation;
        // Ends exactly on the new pose, so the path finishes at the requested camera.
        segment3.length = distance * 2;
        cameraAnimationSegments.Add(segment3);
    }

    /// <summary>
    /// Single-via convenience form; passes an empty array when via is null, and never waits for a
    /// full transition.
    /// </summary>
    public static void pushCamera(Element cameraElement, Element via = null, float speed = 1, bool inheritAxisAngle = false, bool removeLoops = false, float axisAngleOverride = float.NaN)
    {
        pushCamera(cameraElement, via != null ? new Element[] { via } : new Element[]{}, speed, inheritAxisAngle, false, removeLoops, axisAngleOverride);
    }

    /// <summary>
    /// Only counts the request; Update consumes one per finished transition and either recenters or
    /// moves one entry down the stack.
    /// </summary>
    public static void popCamera()
    {
        cameraSignalPop += 1;
    }

    /// <summary>
    /// Swaps the current camera for another: the top entry is removed right away, then the new one
    /// is queued. If readyToPushCam refuses the push, the stack stays one entry shorter.
    /// </summary>
    public static void replaceCamera(Element cameraElement, Element via = null, float speed = 1)
    {
        cameraStack.RemoveAt(cameraStack.Count - 1);
        pushCamera(cameraElement, via, speed);
    }

    /// <summary>
    /// Samples an element's frames for a position between 0 and 1
    /// </summary>
    private static ObjectFrame sampleFrame(ObjectFrame[] frames, float samplePosition)
    {
        // Samples frames at a 0..1 position by linear blending of neighbouring frames. Example: 4
        // frames at 0.6 gives framePosition 2.4, so frames 2 and 3 blended by 0.4; at 1.0 the last
        // frame is returned.
        float clamped = Mathf.Clamp01(samplePosition);
        float framePosition = frames.Length * clamped;
        // Near the end both indices clamp to the last frame, so any blend past it returns the last
        // frame unchanged.
        int index1 = (int)framePosition + 1 >= frames.Length ? frames.Length - 1 : (int)framePosition;
        int index2 = index1 + 1 >= frames.Length ? index1 : (index1 + 1);
        // Can exceed 1 at the top of the range; the Lerp calls clamp it.
        float timePosition = framePosition - index1;
        ObjectFrame sampled = new ObjectFrame();
        sampled.position = Vector3.Lerp(frames[index1].position, frames[index2].position, timePosition);
        sampled.rotation = Quaternion.Lerp(frames[index1].rotation, frames[index2].rotation, timePosition);
        sampled.scale = Vector3.Lerp(frames[index1].scale, frames[index2].scale, timePosition);
        return sampled;
    }

    /// <summary>
    /// Makes an element rotate around axis (forceDisplayElementSync turns current × 360 degrees)
    /// with the given repeat mode and bounds. Returns the same element for chaining.
    /// </summary>
    public static Element setElementAxis(Element element, Vector3 axis, RepeatMode repeatMode = RepeatMode.Repeat, float min = float.NaN, float max = float.NaN)
    {
        element.axis = axis;
        element.repeatMode = repeatMode; // only has any impact if axis is specified
        // NaN bounds are passed through unchanged to LevelBase.boundsSet.
        LevelBase.boundsSet(element, min, max);
        return element;
    }

    /// <summary>
    /// Creates an Element for a dotted scene path, links it to the matching level data instance and
    /// scene object, reads its tags, and appends it to elements. Example: "door.handle" matches the
    /// instance with parent "door" and identifier "handle" and resolves GameObject.Find("door")
    /// then its child "handle". Returns null with a warning when any part of the path is missing.
    /// </summary>
    public static Element registerElement(string name)
    {
        Element element = new Element();

        // Add defaults
        element.cameraType = CameraType.Fixed;
        element.visible = true;
        element.usable = true;
        element.paused = false;
        element.axis = Vector3.zero;

        // Get children if name contains dot
        element.name = name;

        // Find the element spec
        foreach (Instance instance in levelContainer.levelData.instances)
        {
            // Instances without a parent match on the bare identifier; the first match wins.
            string fullName = instance.parent == "" ? instance.identifier : (instance.parent + "." + instance.identifier);
            if (fullName == name)
            {
                element.instance = instance;
                break;
            }
        }
        // "break" makes the element a breakable jar with a break sound and counts it for the
        // achievement; "fw" stores the short name that syncHitObject forwards hits to.
        foreach (Tag tag in element.instance.tags)
        {
            // The breakable count is raised as soon as the tag is read, before the scene lookup
            // below.
            if (tag.name == "break")
            {
                element.breakable = true;
                element.soundActivate = new Sound(AudioLib.jarBreak, false, 80, 200, 1);
                numBreakablesOnLevel++;
            }
            if (tag.name == "fw")
            {
                element.forwardId = tag.properties[0];
            }
        }

        // Scene mapping
        string[] parts = name.Split('.');
        // Only the first path part is searched scene-wide; later parts are looked up as children
        // of the previous object.
        element.gameObject = GameObject.Find(parts[0]);

        if (element.gameObject == null)
        {
            Debug.LogWarning("Trying to register element with bad name: " + name);
            return null;
        }

        // Break apart
        for (int i = 1; i < parts.Length; i++)
        {
            // Transform.Find searches direct children only, so every level of the hierarchy needs
            // its own part in the name.
            Transform child = element.gameObject.transform.Find(parts[i]);
            if (child == null)
            {
                Debug.LogWarning("Trying to register element with bad name: " + name);
                return null;
            }
            element.gameObject = child.gameObject;
        }

        // Create a reference back from the game object to the scene element for ease of reference resolution
        element.gameObject.AddComponent<ElementReference>().reference = element;

        // Save original rotation to allow local rotation on axis to props
        element.originalLocalRotation = element.gameObject.transform.localRotation;
        // Original local rotation and scale are the base that axis rotation and laser facing are
        // applied to.
        element.originalLocalScale = element.gameObject.transform.localScale;

        // Save element into an array
        elements[elementCount++] = element;
        // The registry index assigned here is what saves store, so elements must be registered in
        // the same order on every run.
        return element;
    }

    /// <summary>
    /// Copies current into displayed and reports whether they differed; Update uses this to rewrite
    /// an element's transform only on frames where its value changed.
    /// </summary>
    static bool tryToMarkAsChange(ConstraintState state)
    {
        bool changed = state.displayed != state.current;
        state.displayed = state.current;
        return changed;
    }

    /// <summary>
    /// Applies an element's current value to its transform: frame-animated elements sample their
    /// frames (position and rotation only), axis elements rotate current × 360 degrees from their
    /// original local rotation. Example: current 0.25 turns 90° about the axis.
    /// </summary>
    public static void forceDisplayElementSync(Element element)
    {
        // Animate according to mode
        if (element.axis == Vector3.zero)
        {
            // Animate along frames
            if (element.instance.frames.Length > 0)
            {
                // Elements with neither an axis nor frames are left as they are.
                ObjectFrame frame = sampleFrame(element.instance.frames, element.current);
                element.gameObject.transform.localPosition = frame.position;
                element.gameObject.transform.localRotation = frame.rotation;
            }
        }
        else
        {
            // Animate along an axis
            element.gameObject.transform.localRotation = element.originalLocalRotation * Quaternion.AngleAxis(element.current * 360f, element.axis);
        }
    }

    /// <summary>
    /// Refreshes every element's focused and hit flags from focusObject and hitObject, so level
    /// code reads the flags instead of comparing references.
    /// </summary>
    static void syncFocusedState()
    {
        for (int i = 0; i < elementCount; i++)
        {
            elements[i].focused = elements[i] == focusObject;
            elements[i].hit = elements[i] == hitObject;
        }
    }

    /// <summary>
    /// Keeps only hits whose collider's object has an ElementReference to a usable, visible element
    /// that shares at least one group with the current camera. Returns a new array of those hits,
    /// in their original order.
    /// </summary>
    static RaycastHit[] filterActive(RaycastHit[] hits, int hitCount, int[] cameraGroupIds)
    {
        staticFilteredList.Clear();
        for (int i = 0; i < hitCount; i++)
        {
            RaycastHit hit = hits[i];

            // Objects without the reference component, such as highlight clones or untracked
            // scenery, cannot be picked.
            var reference = hit.collider.gameObject.GetComponent<ElementReference>();

            // Check if the object is already owned by the scene, if not forget it
            if (reference == null)
            {
                continue;
            }
            if (reference.reference == null)
            {
                continue;
            }
            Element item = reference.reference;

            // Check if the object is usable and visible
            if (!item.usable || !item.visible)
            {
                continue;
            }

            // Determine priority by layers
            bool matched = false;
            // Group overlap decides what is pickable from this camera; each hit is added at most
            // once.
            foreach (int cameraGroupId in cameraGroupIds)
            {
                foreach (int ig in item.instance.groups)
                {
                    if (cameraGroupId == ig)
                    {
                        staticFilteredList.Add(hit);
                        matched = true;
                        break;
                    }
                }
                if (matched)
                {
                    break;
                }
            }
        }

        // Copies out of the shared list, so the result stays valid after the next call.
        return staticFilteredList.ToArray();
    }

    /// <summary>
    /// Replaces any previous highlight clones with fresh ones for every usable, visible element in
    /// a group of the current camera. Mesh elements get a copy scaled up by 0.01 with the highlight
    /// material; elements without a mesh renderer that are more than 5 units from the camera get a
    /// sphere.
    /// </summary>
    public static void FakeFocusAllObjects()
    {
        DeleteFakeFocusedObjects();
        for (int i = 0; i < elementCount; i++)
        {
            if (elements[i].usable && elements[i].visible)
            {
                bool handled = false;
                // Requires at least one camera on the stack, since the current camera's groups are
                // read.
                foreach (int cameraGroupId in cameraStack[cameraStack.Count - 1].reference.instance.groups)
                {
                    foreach (int ig in elements[i].instance.groups)
                    {
                        if (cameraGroupId == ig)
                        {
                            GameObject clone = null;
                            if (elements[i].gameObject.GetComponent<MeshRenderer>())
                            {
                                clone = Instantiate(elements[i].gameObject);
                                clone.transform.SetParent(elements[i].gameObject.transform.parent);
                                clone.transform.position = elements[i].gameObject.transform.position;
                                clone.transform.rotation = elements[i].gameObject.transform.rotation;
                                // Slightly larger than the original so the highlight material
                                // shows around it instead of overlapping its surface.
                                clone.transform.localScale = elements[i].gameObject.transform.localScale + new Vector3(0.01f, 0.01f, 0.01f);
                            }
                            else
                            {
                                // Nearby renderer-less elements get no marker; the handled flag is
                                // still set, so each element is looked at once.
                                if (Vector3.Distance(elements[i].gameObject.transform.position, mainCamera.transform.position) > 5)
                                {
                                    clone = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                                    clone.transform.position = elements[i].gameObject.transform.position;
                                    // A default sphere has scale 1, so adding 1 per axis doubles
                                    // its size.
                                    clone.transform.localScale += new Vector3(1, 1, 1);
                                }
                            }
                            if (clone != null)
                            {
                                Renderer rend = clone.gameObject.GetComponent<Renderer>();
                                if (rend)
                                {
                                    rend.material = fakeFocusMaterial;
                                }

                                // Only clones actually created are tracked for deletion.
                                clonedObjects.Add(clone);
                            }
                            handled = true;
                            break;
                        }
                    }
                    if (handled)
                    {
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Destroys every tracked clone and empties the list.
    /// </summary>
    public static void DeleteFakeFocusedObjects()
    {
        for (int i = 0; i < clonedObjects.Count; i++)
        {
            GameObject.DestroyObject(clonedObjects[i]);
        }
        clonedObjects.Clear();
    }

    /// <summary>
    /// Finds the element under a ray and stores it in hitObject. It casts a thin ray first and a
    /// 0.5-radius sphere only when nothing passes filterActive, then takes the nearest hit. A hit
    /// on an element with a forwardId is redirected to the element whose last name part equals that
    /// id, if that element is usable and visible.
    /// </summary>
    static void syncHitObject(Ray ray)
    {
        if (cameraStack.Count > 0)
        {
            Element currentCamera = cameraStack[cameraStack.Count - 1].reference;

            // Inventory items and slots are excluded, so items shown over the scene never block
            // scene picks.
            int mask = ~((1 << LayerMask.NameToLayer("ItemSlot")) | (1 << LayerMask.NameToLayer("Item")));
            // Triggers count as hits (QueryTriggerInteraction.Collide), so trigger-only hotspots
            // can be picked.
            int length = Physics.RaycastNonAlloc(ray, sharedHits, float.PositiveInfinity, mask, QueryTriggerInteraction.Collide);
            RaycastHit[] hits = filterActive(sharedHits, length, currentCamera.instance.groups);
            // The sphere cast runs only when the exact ray found nothing acceptable, so precise
            // hits keep priority.
            if (hits.Length == 0)
            {
                // Lenient raycast (treat a point as a small sphere)
                length = Physics.SphereCastNonAlloc(ray, 0.5f, sharedHits, float.PositiveInfinity, mask, QueryTriggerInteraction.Collide);
                hits = filterActive(sharedHits, length, currentCamera.instance.groups);
            }

            // Sorting happens after filtering, so the nearest acceptable hit wins even if
            // something unpickable is closer.
            Array.Sort(hits, raycastHitComparer);

            if (hits.Length > 0)
            {
                hitObject = hits[0].collider.gameObject.GetComponent<ElementReference>().reference;
            }
            else
            {
                hitObject = null;
            }
        }
        else
        {
            hitObject = null;
        }

        // Forwarding lets one element stand in for another. Example: a hit on an element with
        // forwardId "lid" becomes the element named "box.lid".
        if (hitObject != null && hitObject.forwardId != "")
        {
            for (int i = 0; i < elementCount; i++)
            {
                string[] parts = elements[i].name.Split('.');
                if (hitObject.forwardId == parts[parts.Length - 1])
                {
                    // If the forward target is unusable or hidden, the search stops and the
                    // original hit is kept.
                    if (!elements[i].usable || !elements[i].visible)
                    {
                        break;
                    }
                    hitObject = elements[i];
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Returns the pointer's screen position: during test playback, the recorded viewport point of
    /// the current substep converted to screen space; otherwise the real mouse position.
    /// </summary>
    Vector3 customMouseInput()
    {
        if (TestRecorder.isPlayback)
        {
            return mainCamera.ViewportToScreenPoint(TestRecorder.currentStep.stepClickLocations[currentSubstepNum]);
        }
        else
        {
            return Input.mousePosition;
        }
    }

    /// <summary>
    /// Save files live in Application.persistentDataPath with one file per level id.
    /// </summary>
    public static bool levelSaveExists(int levelIndex)
    {
        return File.Exists(Path.Combine(Application.persistentDataPath, "Faraway-LevelId" + levelIndex + ".save"));
    }

    /// <summary>
    /// Deletion errors are logged and swallowed, so finishing a level never fails over a missing or
    /// locked file.
    /// </summary>
    public static void eraseLevelSave(int levelIndex)
    {
        String savePath = Path.Combine(Application.persistentDataPath, "Faraway-LevelId" + levelIndex + ".save");
        try
        {
            File.Delete(savePath);
        }
        catch
        {
            Debug.Log("File delete failed: " + savePath);
        }
    }

    /// <summary>
    /// Writes the current level to its save file and then flushes PlayerSave; returns true when
    /// writing finishes, while I/O exceptions propagate.
    /// </summary>
    public bool saveLevel()
    {
        String savePath = Path.Combine(Application.persistentDataPath, "Faraway-LevelId" + levelContainer.levelId + ".save");
        Debug.Log("Saving file: " + savePath);
        // FileMode.Create truncates any existing file, so a shorter save leaves no stale bytes
        // behind.
        using (BinaryWriter writer = new BinaryWriter(File.Open(savePath, FileMode.Create)))
        {
            writeLevelSave(writer, levelContainer.levelId);
        }
        PlayerSave.flush();
        return true;
    }

    /// <summary>
    /// Restores the level from its save file if present, then snaps the camera to the restored
    /// camera's end point and clears pending camera work. A failed readLevelSave returns before
    /// that snap.
    /// </summary>
    void loadLevel()
    {
        String savePath = Path.Combine(Application.persistentDataPath, "Faraway-LevelId" + levelContainer.levelId + ".save");
        if (File.Exists(savePath))
        {
            using (BinaryReader reader = new BinaryReader(File.Open(savePath, FileMode.Open)))
            {
                // Returning inside the using block still closes the file.
                if (!readLevelSave(reader, levelContainer.levelId)) { return; }
            }

            // Fix scene state including camera, laser cache, etc.
            invalidateLaserCache();

            // Marks the first push as done, so the fly-in or spin is not played after a restore.
            firstCameraPush = FirstCameraPushState.Played;
            movementSound = null;
            // The camera is placed directly at the end of the restored path with the usual -90°
            // yaw offset.
            mainCamera.transform.rotation = escapeCamera.reference.gameObject.transform.rotation * Quaternion.Euler(0f, -90f, 0f);
            mainCamera.transform.localPosition = escapeCamera.via[escapeCamera.via.Length - 1].gameObject.transform.position;
            cameraSignalPop = 0;
            cameraSignalPush.Clear();
            cameraTransitionStartTimer = -1;
            // A transition time far past any duration puts progress well beyond 1, so Update's
            // clamped blends keep the camera at the last via point.
            currentTime = 1000;

            // This equals the current LevelTime.time, so Update's 0.75-second pull-back starts
            // now.
            loadShowOffTime = Time.time - levelStartTimestamp + levelElapsedTime;
            levelAlreadyCompleted = false;
        }
        else
        {
            Debug.Log("Save file not found: " + savePath);
        }
    }

    void LateUpdate()
    {
        if (Input.GetKeyDown(KeyCode.U))
        {
            saveLevel();
        }
        if (Input.GetKeyDown(KeyCode.I))
        {
            loadLevel();
        }
        // Loading after Update means the level's first Update has already run on the fresh state.
        if (loadLevelSignal)
        {
            loadLevelSignal = false;
            loadLevel();
        }
    }

    /// <summary>
    /// Path cost between two camera poses: metres of travel plus 0.1 per degree of turn, never
    /// below 0.1. Example: 3 m and 45° give 7.5; the floor keeps every via share above zero.
    /// </summary>
    static float calculateCameraKeyframeDistance(Vector3 aPosition, Quaternion aRotation, Vector3 bPosition, Quaternion bRotation)
    {
        // Distance between position (meters) + angle between rotations (degrees)
        return Mathf.Max(0.1f, Vector3.Distance(aPosition, bPosition) + Mathf.Abs(Quaternion.Angle(aRotation, bRotation)) * 0.1f);
    }

    /// <summary>
    /// Countdown used by the Spin180 opening; while it is at or above 0, input counts as in
    /// transition and drags go to the level instead of the camera.
    /// </summary>
    float cameraTransitionStartTimer = -1;
    Vector3 lastDragPos = Vector3.zero;

    Vector2 flyModeLook = new Vector2(180,0);
    Vector2 flyGoalRotation = new Vector2(180, 0);
    Vector3 lastDrag = new Vector3(-1, -1, -1);

    int currentDragId;
    float touchDistance;
    bool dispatchedDragEnd;
    int downClickId = -1;
    int currentClickId;
    /// <summary>
    /// Starts true so the first LateUpdate restores any save; Start clears it on levels 20, 59 and
    /// 102.
    /// </summary>
    bool loadLevelSignal = true;
    /// <summary>
    /// LevelTime when a save was restored; Update adds a short pull-back for 0.75 seconds after it.
    /// </summary>
    float loadShowOffTime = -1;

    bool debugFlyMode;
    bool debugHideUI;
    Vector3 flyGoalPosition;
    Vector2 flyLookVelocity;
    Vector3 flyMoveVelocity;


    /// <summary>
    /// Default value until the first push is applied; loadLevel and later pushes set Played.
    /// </summary>
    FirstCameraPushState firstCameraPush;

    /// <summary>
    /// Per-frame driver, in this order: level clock, inventory shake, exit scene choice, fades and
    /// scene change, pointer hit tests and slot layout, notes, press/hold/release handling, element
    /// and laser pass, action camera, camera stack and via playback, level Update event, then UI
    /// state, field of view and walkthrough.
    /// </summary>
    void Update()
    {
        // Level time continues from levelElapsedTime, which a restored save fills.
        LevelTime.time = Time.time - levelStartTimestamp + levelElapsedTime;
        LevelTime.deltaTime = Time.deltaTime;

        // Shake the inventory when it is full
        if (LevelBase.timerActive(shakeItemsTimestamp))
        {
            // Shake progress in seconds, capped at 1.
            float shakeProgress = Mathf.Min(1f, LevelBase.timeElapsedTimer(shakeItemsTimestamp));
            for (int i = 0; i < inventory.Length; i++)
            {
                Item item = inventory[i];
                if (item != null)
                {
                    // Each slot's phase is shifted by 0.1 per index. Example: at progress 0.5 slot
                    // 0 scales to 1 + 0.5·sin(π/2) = 1.5, and slot 3 to about 1.29; later slots
                    // settle back to 1 sooner.
                    item.gameObject.transform.parent.localScale = Vector3.one * (Mathf.Sin(Mathf.Min(Mathf.PI, Mathf.PI * (shakeProgress + i * 0.1f))) * 0.5f + 1f);
                    float wobble = Mathf.Sin(Mathf.Min(Mathf.PI, Mathf.PI * (shakeProgress + i * 0.1f))) * 0.5f;
                    item.gameObject.transform.parent.localRotation = Quaternion.Euler(0f, wobble * 30f, 0f);
                }
            }
            // After one second the timer is cleared and every slot anchor is reset to neutral
            // scale and rotation.
            if (LevelBase.waitForTimer(ref shakeItemsTimestamp, 1f, true))
            {
                shakeItemsTimestamp = -1f;
                for (int i = 0; i < inventory.Length; i++)
                {
                    Item item = inventory[i];
                    if (item != null)
                    {
                        item.gameObject.transform.parent.localScale = Vector3.one;
                        item.gameObject.transform.parent.localRotation = Quaternion.identity;
                    }
                }
            }
        }

        GameServices.update();
        PlayerSave.current.playTime += Time.deltaTime;
        timeSinceLastStep += Time.deltaTime;
        AudioPlayer.update();

        // Set by notes and action shots below, and applied to the gameplay canvas alpha at the end
        // of the frame.
        bool hideGameplayUI = false;
        string exitScene = "MainMenu";
        int nextLevelId = -1;

        // Determine where to go once the level is finished
        if (!levelAlreadyCompleted)
        {
            // The entry at index 17 of the first world is treated as its last level, which leads
            // to the outro, as does level id 63.
            int lastLevelId = Menu.levelMapping[0][17];
            if (levelContainer.levelId == lastLevelId)
            {
                exitScene = "Outro";
            }
            else if (levelContainer.levelId == 63)
            {
                exitScene = "Outro";
            }
            else
            {
                // Example: a level at index 5 gives nextIndex 6. Without levels 6 to 9 unlocked,
                // unlockedCount is 6, so unless the whole game is unlocked no next level is chosen
                // and the player returns to the main menu.
                int nextIndex = Menu.getLevelIndex(levelContainer.levelId) + 1;
                bool hasNextLevel = nextIndex <= 17;
                // Free progression reaches index 5, or index 8 once levels 6 to 9 are unlocked;
                // gameUnlocked lifts the limit.
                int unlockedCount = PlayerSave.current.areLevels6to9Unlocked() ? 9 : 6;
                if (hasNextLevel && (nextIndex < unlockedCount || PlayerSave.current.gameUnlocked))
                {
                    nextLevelId = Menu.levelMapping[0][nextIndex];
                }
            }
        }
        else
        {
            // A replayed level never chains into the next one; it only picks the outro for the
            // final levels.
            int lastLevelId = Menu.levelMapping[0][17];
            if (levelContainer.levelId == lastLevelId)
            {
                exitScene = "Outro";
            }
            else if (levelContainer.levelId == 63)
            {
                exitScene = "Outro";
            }
        }

        // Fade in at the start and out at the end of the level
        float fadeIn = Mathf.Clamp01(1f - (Time.time - levelStartTimestamp) * 0.75f);
        // The white fade-in lasts 1/0.75 ≈ 1.33 s after level start; the fade-out is only
        // evaluated once it has ended.
        if (fadeIn <= 0f)
        {
            // Fade-out runs from levelEndTimestamp and reaches full opacity after 1/1.2 ≈ 0.83 s.
            float fadeOut = levelEndTimestamp < 0f ? 0f : Mathf.Clamp01((LevelTime.time - levelEndTimestamp) * 1.2f);
            if (fadeOut <= 0f)
            {
                InGameUI.screenOverlay.gameObject.SetActive(false);
                InGameUI.screenOverlay.raycastTarget = false;
            }
            else
            {
                InGameUI.screenOverlay.gameObject.SetActive(true);
                // Loading dots fade in after 1.2 s, and only when another level follows.
                if (nextLevelId != -1 && LevelTime.time - levelEndTimestamp > 1.2f)
                {
                    float ellipsesAlpha = Mathf.Clamp01((LevelTime.time - levelEndTimestamp - 1.2f) * 1.2f);
                    InGameUI.loadingEllipses.color = new Color(1f, 1f, 1f, ellipsesAlpha);
                    InGameUI.loadingEllipses.gameObject.SetActive(true);
                }
                InGameUI.screenOverlay.color = new Color(1f, 0.84f, 0.62f, fadeOut);
                InGameUI.screenOverlay.raycastTarget = true;
            }
        }
        else
        {
            InGameUI.screenOverlay.gameObject.SetActive(true);
            InGameUI.screenOverlay.color = new Color(1f, 1f, 1f, fadeIn);
            InGameUI.screenOverlay.raycastTarget = false;
        }

        // Two seconds after finishing, the level's save is deleted and the next scene loads.
        if (LevelTime.time - levelEndTimestamp > 2f && levelEndTimestamp > 0f)
        {
            if (levelSaveExists(levelContainer.levelId))
            {
                eraseLevelSave(levelContainer.levelId);
            }
            // Level 63, or a next level with no save of its own, goes through the Ads scene, which
            // receives the level to load; otherwise the exit scene loads.
            if (nextLevelId == 63)
            {
                ShowAdAndLoadLevel.levelToLoad = nextLevelId;
                SceneManager.LoadScene("Ads");
            }
            else if (nextLevelId != -1 && !levelSaveExists(nextLevelId))
            {
                ShowAdAndLoadLevel.levelToLoad = nextLevelId;
                SceneManager.LoadScene("Ads");
            }
            else
            {
                SceneManager.LoadScene(exitScene);
            }
        }

        // UI hit test
        PointerEventData pointerData = new PointerEventData(EventSystem.current);
        // The same pointer source feeds the UI hit test, so playback clicks reach UI slots too.
        pointerData.position = new Vector2(customMouseInput().x, customMouseInput().y);
        List<RaycastResult> uiHits = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pointerData, uiHits);
        // Any UI hit counts, so presses on UI never pick scene elements.
        bool overUI = uiHits.Count > 0;

        // Distance left to the current path's end point; 0 when no camera is set.
        float transitionDistance = escapeCamera.reference == null ? 0f : Vector3.Distance(escapeCamera.via[escapeCamera.via.Length - 1].gameObject.transform.position, transform.localPosition);
        // Input counts as in transition during the opening countdown or while a transition still
        // has more than 50 units to go; shorter remaining travel no longer blocks input.
        bool inTransition = cameraTransitionStartTimer >= 0f || cameraInTransition && transitionDistance > 50f;
        // Action shots, walkthrough playback and open or flying notes block input entirely.
        bool inputBlocked = actionCamera != null || WalkthroughSystem.isPlaying() || activeNote != null || InGameUI.note.gameObject.activeSelf;
        bool inputDisabled = inTransition || inputBlocked;

        Ray ray = GetComponent<Camera>().ScreenPointToRay(customMouseInput());
        Vector3 screenPosition = Vector3.zero;
        Vector3 screenWorldPosition = Vector3.zero;
        RaycastHit hit = default(RaycastHit);
        // The screen quad is a world-space plane in front of the camera; drag coordinates are
        // measured on it.
        int screenQuadMask = 1 << LayerMask.NameToLayer("ScreenQuad");
        if (Physics.Raycast(ray, out hit, float.PositiveInfinity, screenQuadMask, QueryTriggerInteraction.Collide))
        {
            screenWorldPosition = hit.point;
            // Local quad coordinates × 40 are the units of downPosition, difference and the 1.75
            // tap threshold.
            screenPosition = screenQuad.transform.InverseTransformPoint(hit.point) * 40f;
        }

        // Keep the inventory slots aligned with the UI
        if (lastSize != InGameUI.canvas.GetComponent<RectTransform>().rect || lastFov != itemCamera.GetComponent<Camera>().fieldOfView)
        {
            // Slot anchors are re-placed only when the canvas rect or item camera field of view
            // changes; the forced canvas update makes slot rectangles current first.
            Canvas.ForceUpdateCanvases();
            lastSize = InGameUI.canvas.GetComponent<RectTransform>().rect;
            lastFov = itemCamera.GetComponent<Camera>().fieldOfView;
            for (int i = 0; i < inventorySlotPositions.Length; i++)
            {
                // Each UI slot's screen point is cast onto the screen quad, and both the game and
                // walkthrough slot anchors move to the hit point.
                Vector2 slotScreenPos = RectTransformUtility.WorldToScreenPoint(InGameUI.canvas.GetComponent<Canvas>().worldCamera, InGameUI.slots[i].GetComponent<RectTransform>().position);
                if (Physics.Raycast(GetComponent<Camera>().ScreenPointToRay(slotScreenPos), out hit, float.PositiveInfinity, screenQuadMask, QueryTriggerInteraction.Collide))
                {
                    inventorySlotPositions[i].transform.position = hit.point;
                    inventorySlotPositionsWalkthrough[i].transform.position = hit.point;
                }
            }
        }

        // Highlight selected slots
        for (int i = 0; i < InGameUI.slots.Length; i++)
        {
            // Selected or walkthrough-highlighted slots fade to full opacity and spin at 30° per
            // second; others fade to 0.4.
            bool slotSelected = selectedItemIndex == i || walkthroughSelectedItem == i;
            Image slotImage = InGameUI.slots[i].GetComponent<Image>();
            slotImage.color = new Color(1f, 1f, 1f, Mathf.MoveTowards(slotImage.color.a, slotSelected ? 1f : 0.4f, Time.deltaTime * 5f));
            InGameUI.slots[i].GetComponent<RectTransform>().localRotation = slotSelected ? Quaternion.Euler(0f, 0f, -LevelTime.time * 30f) : Quaternion.identity;
            Image walkthroughSlotImage = InGameUI.slotsWalkthrough[i].GetComponent<Image>();
            walkthroughSlotImage.color = new Color(1f, 1f, 1f, Mathf.MoveTowards(walkthroughSlotImage.color.a, walkthroughSelectedItem == i ? 1f : 0.4f, Time.deltaTime * 5f));
            InGameUI.slotsWalkthrough[i].GetComponent<RectTransform>().localRotation = walkthroughSelectedItem == i ? Quaternion.Euler(0f, 0f, -LevelTime.time * 30f) : Quaternion.identity;
        }

        // Notes
        if (InGameUI.note.gameObject.activeSelf)
        {
            hideGameplayUI = true;
        }
        // The note flies to the screen quad over half a second, then is hidden and released after
        // one second.
        if (activeNote != null)
        {
            hideGameplayUI = true;
            InGameUI.gameplay.GetComponent<CanvasGroup>().alpha = Mathf.MoveTowards(InGameUI.gameplay.GetComponent<CanvasGroup>().alpha, 0f, Time.deltaTime * 5f);
            float noteTime = LevelTime.time - activeNoteTimestamp;
            // Lerp clamps t, so the note holds at the screen quad for the second half-second.
            activeNote.gameObject.transform.position = Vector3.Lerp(activeNotePosition, screenQuad.transform.position, noteTime * 2f);
            activeNote.gameObject.transform.localScale = Vector3.Lerp(activeNoteScale, activeNoteScaleTarget, noteTime * 2f);
            activeNote.gameObject.transform.rotation = Quaternion.Slerp(activeNoteRotation, Quaternion.LookRotation(-screenQuad.transform.forward), noteTime * 2f);
            if (noteTime > 1f)
            {
                activeNote.visible = false;
                activeNote = null;
            }
        }

        FingerState fingerState = FingerState.None;
        // Middle-click logs the name of the element under the pointer.
        if (Input.GetMouseButtonDown(2))
        {
            syncHitObject(ray);
            if (hitObject != null)
            {
                Debug.Log(hitObject.gameObject.name);
            }
        }
        // currentClickId changes on every press, real or synthetic; drags and releases are
        // accepted only while it matches downClickId.
        if (Input.GetMouseButtonDown(0) || TestRecorder.isPlayback && timeSinceLastStep >= TestRecorder.currentStep.delay && !isDragStep && stepDone)
        {
            currentClickId++;
        }
        // During playback an open note is closed by triggering its button, and the step advances.
        if (TestRecorder.isPlayback && inputDisabled && timeSinceLastStep >= TestRecorder.currentStep.delay && InGameUI.note.isActiveAndEnabled)
        {
            timeSinceLastStep = 0f;
            PointerEventData notePointerData = new PointerEventData(EventSystem.current);
            ExecuteEvents.Execute(InGameUI.noteButton, notePointerData, ExecuteEvents.submitHandler);
            TestRecorder.PrepareNextStep();
        }

        // Press: records the click id, picks the element under the pointer, and decides the focus.
        // In select mode a press on the UI toggles the pressed slot's selection; in drag mode it
        // starts dragging the slot's item.
        if (GetMouseButtonDown0(inputBlocked))
        {
            // A press that GetMouseButtonDown0 refused (input blocked) leaves downClickId behind,
            // so the whole gesture is ignored.
            downClickId = currentClickId;
            dispatchedDragEnd = false;
            lastDrag = new Vector3(-1, -1, -1);
            syncHitObject(ray);
            draggingItemIndex = -1;
            if (overUI)
            {
                foreach (RaycastResult result in uiHits)
                {
                    // Only filled slots react; presses on other UI elements just set the
                    // placeholder focus.
                    int slotIndex = Array.IndexOf(InGameUI.slots, result.gameObject);
                    if (slotIndex != -1 && inventory[slotIndex] != null)
                    {
                        if (inventoryMode == 1)
                        {
                            if (selectedItemIndex == slotIndex)
                            {
                                selectedItemIndex = -1;
                                AudioPlayer.play2D(new Sound(AudioLib.itemDeselect, false, 50, 70, 1));
                            }
                            else
                            {
                                selectedItemIndex = slotIndex;
                                AudioPlayer.play2D(new Sound(AudioLib.itemSelect, false, 50, 70, 1));
                            }
                        }
                        else
                        {
                            draggingItemIndex = slotIndex;
                        }
                    }
                }
                // In drag mode a UI press without an item gets the placeholder focus, while a
                // press that grabbed an item keeps no focus; in select mode every UI press gets
                // the placeholder.
                if (inventoryMode == 0)
                {
                    if (draggingItemIndex == -1)
                    {
                        focusObject = fakeGuiElement;
                    }
                }
                else
                {
                    focusObject = fakeGuiElement;
                }
            }
            else
            {
                // A scene press focuses the hit element, or nothing on empty space, which
                // processEvent treats as a camera drag.
                focusObject = hitObject;
            }
            syncFocusedState();
            // Drag measurements restart from the press point on the screen quad.
            downPosition = screenPosition;
            differenceFrame = Vector3.zero;
            difference = Vector3.zero;
            differenceDistance = 0f;
            fingerState = FingerState.Down;
            if (focusObject != null && focusObject.soundGrab != null && !focusObject.soundGrab.isPlaying())
            {
                AudioPlayer.play(focusObject.soundGrab);
            }
        }
        else if (GetMouseButton0(inputBlocked))
        {
            // Hold: updates the drag offsets and sends Drag each frame.
            dispatchedDragEnd = false;
            // With difference still at its previous value, this equals the previous quad position
            // minus the current one, i.e. the per-frame movement.
            differenceFrame = downPosition - difference - screenPosition;
            differenceDistance += differenceFrame.magnitude;
            // difference is only refreshed when the pointer actually moved, so differenceFrame is
            // zero on frames without movement.
            if (customMouseInput() != lastDrag)
            {
                difference = downPosition - screenPosition;
                lastDrag = customMouseInput();
            }
            processEvent(InteractionEventType.Drag);
            fingerState = FingerState.Moving;
        }
        else if (GetMouseButtonUp0(inputBlocked))
        {
            // The back button enables when there is a camera to pop or a view to recenter, no
            // action shot is running, and either no transition is running or no pop is pending.
            backButtonActiveCurrent = (cameraStack.Count > cameraStackLockIndex || canBeRecentered()) && actionCamera == null && (!cameraInTransition || cameraSignalPop == 0);
            dispatchedDragEnd = true;
            lastDrag = new Vector3(-1, -1, -1);
            // With a UI press in select mode, the hit test is skipped so the placeholder focus
            // survives until Up and DragEnd are sent.
            if (inventoryMode == 0 || focusObject != fakeGuiElement)
            {
                syncHitObject(ray);
                syncFocusedState();
            }
            // Remembered before the events run, since level code may consume the item during them.
            int droppedItemIndex = draggingItemIndex;
            Item droppedItem = droppedItemIndex != -1 ? inventory[droppedItemIndex] : null;
            difference = downPosition - screenPosition;
            differenceFrame = Vector3.zero;
            // Example: a press that wandered 1.2 quad units is a tap and sends Up; one that moved
            // 3 units only sends DragEnd.
            if (differenceDistance < 1.75f)
            {
                processEvent(InteractionEventType.Up);
            }
            // DragEnd is always sent on release, after Up for taps, so camera angles are
            // committed.
            processEvent(InteractionEventType.DragEnd);
            if (focusObject != null)
            {
                if (focusObject.soundSlide != null && focusObject.soundSlide.isPlaying())
                {
                    focusObject.soundSlide.source.Stop();
                    focusObject.soundSlide.source.mute = false;
                }
                if (focusObject.soundRelease != null && !focusObject.soundRelease.isPlaying())
                {
                    AudioPlayer.play(focusObject.soundRelease);
                }
            }
            // An item dropped without being used stays in its slot and animates back from where it
            // was released.
            if (droppedItem != null && inventory[droppedItemIndex] == droppedItem)
            {
                droppedItem.pickupTimestamp = LevelTime.time;
                droppedItem.originalPosition = droppedItem.gameObject.transform.localPosition;
                droppedItem.originalRotation = droppedItem.gameObject.transform.localRotation;
                droppedItem.originalScale = droppedItem.gameObject.transform.localScale;
            }
            draggingItemIndex = -1;
            hitObject = null;
            focusObject = null;
            syncFocusedState();
            // Releasing ends camera movement, so level events are forwarded again.
            cameraMovementActive = false;
            fingerState = FingerState.Up;
        }
        else
        {
            // No accepted press or hold: refreshes the back button state and closes any gesture
            // that input blocking cut short.
            backButtonActiveCurrent = (cameraStack.Count > cameraStackLockIndex || canBeRecentered()) && actionCamera == null && !cameraInTransition;
            // A focus left over from a gesture that was cut off still gets Up when it stayed a
            // tap, and one DragEnd through dispatchedDragEnd.
            if (focusObject != null && differenceDistance < 1.75f)
            {
                processEvent(InteractionEventType.Up);
            }
            // dispatchedDragEnd ensures DragEnd is sent once per gesture, not every idle frame.
            if (!dispatchedDragEnd)
            {
                processEvent(InteractionEventType.DragEnd);
                dispatchedDragEnd = true;
            }
            if (focusObject != null)
            {
                if (focusObject.soundSlide != null && focusObject.soundSlide.isPlaying())
                {
                    focusObject.soundSlide.source.Stop();
                }
                if (focusObject.soundRelease != null && !focusObject.soundRelease.isPlaying())
                {
                    AudioPlayer.play(focusObject.soundRelease);
                }
            }
            lastDrag = new Vector3(-1, -1, -1);
            difference = Vector3.zero;
            differenceFrame = Vector3.zero;
            differenceDistance = 0f;
            draggingItemIndex = -1;
            hitObject = null;
            focusObject = null;
            syncFocusedState();
            cameraMovementActive = false;
        }

        // Update elements
        for (int i = 0; i < elementCount; i++)
        {
            // Per-element pass: syncs activation with visible, plays loop and activate sounds,
            // applies changed values to transforms, drives slide sound volume, runs
            // LevelBase.stateAnimate01, and updates lasers.
            Element element = elements[i];
            // Activation follows the visible flag; becoming visible plays the activate sound
            // unless it is already playing.
            if (element.visible != element.gameObject.activeSelf)
            {
                element.gameObject.SetActive(element.visible);
                if (element.visible && element.soundActivate != null && !element.soundActivate.isPlaying())
                {
                    AudioPlayer.play(element.soundActivate);
                }
            }
            // Loop sounds restart whenever they stop while the element is usable.
            if (element.usable && element.soundLoop != null && !element.soundLoop.isPlaying())
            {
                AudioPlayer.play(element.soundLoop);
            }
            // slideStoppedTime is stamped on frames where the value changed and slideStartedTime
            // on frames where it did not; the slide sound below reads these stamps.
            if (tryToMarkAsChange(element))
            {
                forceDisplayElementSync(element);
                element.slideStoppedTime = LevelTime.time;
            }
            else
            {
                element.slideStartedTime = LevelTime.time;
            }
            if (element.soundSlide != null)
            {
                Sound slideSound = element.soundSlide;
                AudioSource slideSource = slideSound.source;
                // Volume falls at 2 per second once 0.1 s pass without a change, and rises at 10
                // per second toward the clip's maximum while changes keep arriving.
                if (element.slideStoppedTime > 0f && LevelTime.time - element.slideStoppedTime > 0.1f)
                {
                    slideSource.volume = Mathf.MoveTowards(slideSource.volume, 0f, Time.deltaTime * 2f);
                }
                else if (element.slideStartedTime >= 0f && LevelTime.time - element.slideStartedTime > 0.01f)
                {
                    // A negative clipIndex falls back to clip 0 for the volume limit.
                    int clipIndex = slideSound.clipIndex >= 0 ? slideSound.clipIndex : 0;
                    float maxVolume = AudioPlayer.getSoundMaxVolume(slideSound, clipIndex);
                    slideSource.volume = Mathf.MoveTowards(slideSource.volume, maxVolume, Time.deltaTime * 10f);
                }
                // The source is started only when it has some volume and is not already playing.
                if (!slideSource.isPlaying && slideSource.volume > 0f)
                {
                    AudioPlayer.play(slideSound);
                }
            }
            // Runs every frame after the display sync, with the element's own animation state.
            LevelBase.stateAnimate01(element, true);

            // Lasers
            if (element.laserMaxLength > 10f && element.visible)
            {
                // Lasers are elements with laserMaxLength above 10; they shoot along their local X
                // axis.
                Vector3 laserDirection = element.gameObject.transform.right;
                // The key combines position and direction, so moving or turning the laser forces a
                // new raycast.
                Vector3 laserKey = element.gameObject.transform.right + element.gameObject.transform.position;
                Vector3 toCamera = mainCamera.transform.position - element.gameObject.transform.position;
                toCamera = element.gameObject.transform.InverseTransformDirection(toCamera).normalized;
                // Rolls the laser about its own X axis by the angle between local up and the
                // direction to the camera. This roll leaves transform.right unchanged, so the
                // laser key is not changed by camera movement.
                element.gameObject.transform.localRotation = element.originalLocalRotation * Quaternion.Euler(Vector3.Angle(Vector3.up, toCamera), 0f, 0f);

                Vector3 cachedKey;
                // A focused or hit element flagged invalidateLaser forces a re-trace every frame
                // while it is involved.
                if (!laserKeyCache.TryGetValue(i, out cachedKey) || (focusObject != null && focusObject.invalidateLaser) || (element.laserHit != null && element.laserHit.invalidateLaser))
                {
                    cachedKey = Vector3.zero;
                }
                // Example: an unmoved laser keeps its key and skips the raycast and the rescale
                // below.
                if (cachedKey != laserKey)
                {
                    laserKeyCache[i] = laserKey;
                    // Items, slots, areas and the screen quad are excluded so only scene geometry
                    // stops the beam.
                    int laserMask = ~((1 << LayerMask.NameToLayer("ItemSlot")) | (1 << LayerMask.NameToLayer("Item")) | (1 << LayerMask.NameToLayer("Area")) | (1 << LayerMask.NameToLayer("ScreenQuad")));
                    float laserLength = element.laserMaxLength;
                    Vector3 laserHitPoint = Vector3.zero;
                    RaycastHit laserRayHit;
                    Vector3 laserHitNormal = Vector3.up;
                    Element laserHitElement = null;
                    // The ray starts 5 units out along the beam, so the emitter's own collider is
                    // skipped.
                    if (Physics.Raycast(element.gameObject.transform.position + laserDirection * 5f, laserDirection, out laserRayHit, element.laserMaxLength, laserMask))
                    {
                        // The 5-unit offset is added back so the beam is drawn from the emitter to
                        // the hit point.
                        laserLength = laserRayHit.distance + 5f;
                        laserHitPoint = laserRayHit.point;
                        laserHitNormal = laserRayHit.normal;
                        ElementReference hitReference = laserRayHit.collider.gameObject.GetComponent<ElementReference>();
                        if (hitReference != null)
                        {
                            laserHitElement = hitReference.reference;
                        }
                    }
                    element.laserHit = laserHitElement;
                    // The hit effect is created on first use; levels 6, 8 and 18 use their own
                    // prefabs.
                    if (element.laserHitEffect == null)
                    {
                        GameObject effectPrefab = null;
                        if (levelContainer.levelId == 8)
                        {
                            effectPrefab = Resources.Load<GameObject>("PParticlesLaserHitLevel8");
                        }
                        else if (levelContainer.levelId == 6)
                        {
                            effectPrefab = Resources.Load<GameObject>("PParticlesLaserHitLevel6");
                        }
                        else if (levelContainer.levelId == 18)
                        {
                            effectPrefab = Resources.Load<GameObject>("PParticlesLaserHitLevel18");
                        }
                        else
                        {
                            effectPrefab = Resources.Load<GameObject>("PParticlesLaserHit");
                        }
                        element.laserHitEffect = Instantiate(effectPrefab, Vector3.zero, Quaternion.identity);
                    }
                    // A zero hit point stands for no hit and hides the effect; hits are marked
                    // 0.15 units off the surface along its normal.
                    if (laserHitPoint != Vector3.zero)
                    {
                        element.laserHitEffect.SetActive(true);
                        element.laserHitEffect.transform.position = laserHitPoint + laserHitNormal * 0.15f;
                    }
                    else
                    {
                        element.laserHitEffect.SetActive(false);
                    }
                    Debug.DrawLine(element.gameObject.transform.position, element.gameObject.transform.position + laserDirection * laserLength, Color.red, 2f);
                    float laserThickness = element.gameObject.transform.localScale.y;
                    // The X scale follows the beam length: length/100 × thickness. Example: a hit
                    // at 45 gives length 50, and with thickness 2 an X scale of 1.0.
                    element.gameObject.transform.localScale = new Vector3(laserLength / 100f * laserThickness, laserThickness, laserThickness);
                }
            }
            else
            {
                // Hidden or short lasers report no hit and hide any effect they own.
                element.laserHit = null;
                if (element.laserHitEffect != null)
                {
                    element.laserHitEffect.SetActive(false);
                }
            }
        }

        // Action camera
        if (actionCameraSignal != null)
        {
            // The current stack top becomes the shot's start, kept until the shot ends.
            actionCamera = cameraStack[cameraStack.Count - 1];
            actionCameraTarget = actionCameraSignal;
            actionCameraSignal = null;
        }
        // The shot timeline is delay, transition in, hold for duration, transition out. Example:
        // delay 0, transition 0.5 and duration 4 give a blend in over 0–0.5 s, a hold until 4.5 s
        // and a blend out until 5 s.
        if (actionCamera != null)
        {
            hideGameplayUI = true;
            // Measured from the request's own timestamp, in LevelTime.
            float actionTime = LevelTime.time - actionCameraTarget.timestamp;
            // Once the full timeline has passed, the shot ends and the frame overlay hides.
            if (actionTime < actionCameraTarget.duration + actionCameraTarget.transition * 2f + actionCameraTarget.delay)
            {
                Transform fromTransform = actionCamera.reference.gameObject.transform;
                Transform toTransform = actionCameraTarget.reference.gameObject.transform;
                float blend = 1f;
                float frameExtent = 1f;
                if (actionTime < actionCameraTarget.delay)
                {
                    blend = 0f;
                    frameExtent = actionTime / (actionCameraTarget.delay + actionCameraTarget.transition);
                }
                if (actionTime < actionCameraTarget.transition + actionCameraTarget.delay)
                {
                    blend = (actionTime - actionCameraTarget.delay) / actionCameraTarget.transition;
                    frameExtent = actionTime / (actionCameraTarget.delay + actionCameraTarget.transition);
                }
                else if (actionTime > actionCameraTarget.duration + actionCameraTarget.transition + actionCameraTarget.delay)
                {
                    blend = 1f - (actionTime - (actionCameraTarget.duration + actionCameraTarget.transition + actionCameraTarget.delay)) / actionCameraTarget.transition;
                    frameExtent = blend;
                }
                if (actionTime >= actionCameraTarget.delay)
                {
                    // Targets more than 1 unit away are cut to directly; nearer ones only rotate
                    // from the held view toward the target by blend.
                    if (Vector3.Distance(fromTransform.position, toTransform.position) > 1f)
                    {
                        transform.position = toTransform.position;
                        transform.rotation = toTransform.rotation * Quaternion.Euler(0f, -90f, 0f);
                    }
                    else
                    {
                        // The start view includes the held camera's axis offsets, so the blend
                        // starts exactly from what the player saw.
                        transform.rotation = Quaternion.Lerp(Quaternion.Euler(0f, actionCamera.axisX, 0f) * Quaternion.Euler(actionCamera.axisY, 0f, 0f) * fromTransform.rotation * Quaternion.Euler(0f, -90f, 0f), toTransform.rotation * Quaternion.Euler(0f, -90f, 0f), blend);
                    }
                }
                // frameExtent drives both the overlay's shape and its alpha, growing during delay
                // and blend-in and shrinking during blend-out.
                InGameUI.actionCameraFrame.SetActive(true);
                InGameUI.actionCameraFrame.GetComponent<ActionCameraFrame>().extent = InGameUI.actionCameraFrame.GetComponent<CanvasGroup>().alpha = frameExtent;
            }
            else
            {
                actionCamera = null;
                InGameUI.actionCameraFrame.SetActive(false);
            }
        }

        float distanceToTarget = 0f;
        // Camera playback runs only when no action shot holds the view.
        if (actionCamera == null)
        {
            // Apply pushed cameras
            while (cameraSignalPush.Count > 0 && !cameraInTransition)
            {
                // Applies queued pushes. Only the very first push leaves cameraInTransition false,
                // so at most one more queued push is applied in the same frame.
                EscapeCamera previousCamera = escapeCamera;
                escapeCamera = cameraSignalPush.Dequeue();
                escapeCamera.timestamp = LevelTime.time;
                // First push with an empty stack places the camera for the opening instead of
                // starting a transition.
                if (cameraStack.Count == 0 && firstCameraPush == default(FirstCameraPushState))
                {
                    if (firstCameraMode == FirstCameraMode.FlyIn)
                    {
                        transform.rotation = escapeCamera.reference.gameObject.transform.rotation * Quaternion.Euler(0f, -90f, 0f);
                        // FlyIn: starts 30 units behind the first camera, along its view
                        // direction, and flies forward.
                        transform.position = escapeCamera.reference.gameObject.transform.position + transform.rotation * new Vector3(0f, 0f, -30f);
                    }
                    else if (firstCameraMode == FirstCameraMode.Spin180)
                    {
                        // Spin180: starts on the camera's position facing away. The 1.5 s timer
                        // holds the turn for 0.6 s and blocks input and camera drags until it runs
                        // out.
                        transform.rotation = escapeCamera.reference.gameObject.transform.rotation * Quaternion.Euler(0f, -90f, 0f) * Quaternion.Euler(0f, 180f, 0f);
                        transform.position = escapeCamera.reference.gameObject.transform.position;
                        cameraTransitionStartTimer = 1.5f;
                    }
                    firstCameraPush = FirstCameraPushState.Playing;
                }
                else
                {
                    // Any later push starts a transition, which stops further pushes and pops
                    // until it is 88% done.
                    cameraInTransition = true;
                    firstCameraPush = FirstCameraPushState.Played;
                }
                // The stack entry is the same object as escapeCamera, so later angle changes are
                // seen in both.
                cameraStack.Add(escapeCamera);
                rotationHintTimestamp = -100f;
                // The transition starts from the camera's current pose, so an interrupted move
                // continues smoothly.
                currentPosition = transitionStartPosition = transform.position;
                currentRotation = transitionStartRotation = transform.rotation;
                currentVia = 0;
                currentVelocity = 0f;
                currentTime = 0f;
                // Looks up the movement sound for this camera pair before the move starts.
                setMovementSound(previousCamera.reference, escapeCamera.reference);
                Debug.Log("Moving to: " + escapeCamera.reference.name);
            }

            // Apply popped cameras
            if (cameraSignalPop > 0 && !cameraInTransition)
            {
                // A back request first resets a rotated view; only an unrotated view pops the
                // stack.
                if (canBeRecentered())
                {
                    escapeCamera.recenter = true;
                }
                else if (cameraStack.Count > cameraStackLockIndex)
                {
                    // Pop: the camera below becomes current and travels the leaving camera's path
                    // in reverse, reusing its push-time distance.
                    EscapeCamera leavingCamera = escapeCamera;
                    Element[] backPath = escapeCamera.viaBack;
                    float backDistance = escapeCamera.distanceOriginal;
                    cameraStack.RemoveAt(cameraStack.Count - 1);
                    escapeCamera = cameraStack[cameraStack.Count - 1];
                    escapeCamera.timestamp = LevelTime.time;
                    escapeCamera.distance = backDistance;
                    // Example: viaBack [v1, v2, B] on the leaving camera becomes via [v2, v1, A]
                    // on the camera returned to.
                    escapeCamera.via = new Element[backPath.Length];
                    for (int i = 0; i < backPath.Length - 1; i++)
                    {
                        escapeCamera.via[i] = backPath[backPath.Length - 2 - i];
                    }
                    escapeCamera.via[escapeCamera.via.Length - 1] = escapeCamera.reference;
                    rotationHintTimestamp = -100f;
                    currentPosition = transitionStartPosition = transform.position;
                    currentRotation = transitionStartRotation = transform.rotation;
                    currentVia = 0;
                    currentVelocity = 0f;
                    currentTime = 0f;
                    setMovementSound(leavingCamera.reference, escapeCamera.reference);
                }
                // The request is consumed and a transition starts even when the lock index
                // prevented the pop.
                cameraSignalPop--;
                cameraInTransition = true;
            }

            // Openings and the ending transition use 0.9 s as the base duration, other moves 0.4
            // s.
            float transitionSpeed = firstCameraPush == FirstCameraPushState.Playing || levelEndTimestamp > 0f ? 0.9f : 0.4f;
            float rotationHintDelay = 0.5f;
            // Example: a distance of 150 with threshold 60 gives factor 2.5, so a normal move
            // takes 1.0 s; distances up to 60 keep the base time.
            float distanceFactor = Mathf.Max(1f, escapeCamera.distance / cameraDistanceThreshold);
            float transitionDuration = transitionSpeed * distanceFactor;
            // SmoothDamp with the duration as smoothing time eases progress in and out; it only
            // approaches the target asymptotically.
            currentTime = Mathf.SmoothDamp(currentTime, transitionDuration, ref currentVelocity, transitionDuration);
            // Adds a small constant step of 0.001 per second toward the target on top of the
            // damping.
            currentTime = Mathf.MoveTowards(currentTime, transitionDuration, LevelTime.deltaTime * 0.001f);
            // While the opening countdown is above 0.9, progress stays at 0, holding the Spin180
            // view.
            if (cameraTransitionStartTimer >= 0f)
            {
                cameraTransitionStartTimer -= Time.deltaTime;
                if (cameraTransitionStartTimer > 0.9f)
                {
                    currentTime = 0f;
                }
            }
            // Distance from the path's end point, used for the movement sound volume.
            distanceToTarget = Vector3.Distance(escapeCamera.via[escapeCamera.via.Length - 1].gameObject.transform.position, transform.localPosition);
            // The transition state ends at 88% progress, so new pushes and input are accepted
            // before the camera fully settles.
            if (currentTime / transitionDuration > 0.88f && cameraInTransition)
            {
                cameraInTransition = false;
            }
            // The rotation hint is stamped 0.5 s after arrival on cameras that can turn, but not
            // during the opening countdown.
            if (LevelTime.time - escapeCamera.timestamp >= rotationHintDelay && rotationHintTimestamp < 0f)
            {
                if (escapeCamera.reference.cameraType != CameraType.Fixed || escapeCamera.reference.cameraCrane != null)
                {
                    if (cameraTransitionStartTimer < 0f)
                    {
                        rotationHintTimestamp = LevelTime.time;
                    }
                }
            }

            // Split the transition over the via points by their share of the total distance
            float segmentDuration = transitionDuration;
            // Splits total progress across the via legs in proportion to their path costs.
            float segmentTime = currentTime;
            int viaIndex = 0;
            // The first leg runs from the transition start pose to via[0]; each later leg connects
            // consecutive via points.
            viaPercentBuffer[0] = calculateCameraKeyframeDistance(transitionStartPosition, transitionStartRotation, escapeCamera.via[0].gameObject.transform.position, escapeCamera.via[0].gameObject.transform.rotation * Quaternion.Euler(0f, -90f, 0f));
            float totalDistance = viaPercentBuffer[0];
            for (int i = 0; i < escapeCamera.via.Length - 1; i++)
            {
                viaPercentBuffer[i + 1] = calculateCameraKeyframeDistance(escapeCamera.via[i].gameObject.transform.position, escapeCamera.via[i].gameObject.transform.rotation * Quaternion.Euler(0f, -90f, 0f), escapeCamera.via[i + 1].gameObject.transform.position, escapeCamera.via[i + 1].gameObject.transform.rotation * Quaternion.Euler(0f, -90f, 0f));
                totalDistance += viaPercentBuffer[i + 1];
            }
            // Turns the leg costs into fractions of the whole path that add up to 1.
            for (int i = 0; i < escapeCamera.via.Length; i++)
            {
                viaPercentBuffer[i] /= totalDistance;
            }
            float segmentStart = 0f;
            float segmentEnd = 0f;
            float progress = currentTime / transitionDuration;
            // Example: leg costs 2 and 6 give shares 0.25 and 0.75; at progress 0.5 leg 1 plays
            // with a local progress of (0.5 − 0.25)/0.75 ≈ 0.33.
            for (int i = 0; i < escapeCamera.via.Length; i++)
            {
                segmentEnd += viaPercentBuffer[i];
                // Progress past 1 falls into the last leg, so overshoot stays on the final via
                // point.
                if (progress >= segmentStart && (progress <= segmentEnd || i == escapeCamera.via.Length - 1))
                {
                    segmentDuration = viaPercentBuffer[i] * transitionDuration;
                    segmentTime = (progress - segmentStart) * transitionDuration;
                    viaIndex = i;
                    break;
                }
                segmentStart = segmentEnd;
            }

            // Recenter the view
            if (escapeCamera.recenter && viaIndex == escapeCamera.via.Length - 1)
            {
                // Recentering holds the transition state until the angles are back at zero.
                cameraInTransition = true;
                // Normal cameras ease both axis angles to 0 at 150° per second, updating the
                // committed values too so the next drag starts from center.
                if (escapeCamera.reference.cameraType != CameraType.LookCraneHorizontal)
                {
                    escapeCamera.axisX = escapeCamera.commitedAxisX = Mathf.MoveTowards(escapeCamera.axisX, 0f, Time.deltaTime * 150f);
                    escapeCamera.axisY = escapeCamera.commitedAxisY = Mathf.MoveTowards(escapeCamera.axisY, 0f, Time.deltaTime * 150f);
                    if (LevelBase.closeEnough(escapeCamera.axisX, 0f, 0.01f) && LevelBase.closeEnough(escapeCamera.axisY, 0f, 0.01f))
                    {
                        cameraInTransition = false;
                        escapeCamera.recenter = false;
                    }
                }
                else
                {
                    Transform craneTransform = escapeCamera.reference.cameraCrane.gameObject.transform;
                    // Horizontal crane cameras turn the crane's yaw toward 0 or 360, whichever is
                    // nearer, at 300° per second, and finish within 3°.
                    float targetY = craneTransform.eulerAngles.y < 180f ? 0f : 360f;
                    Vector3 targetEuler = new Vector3(craneTransform.eulerAngles.x, targetY, craneTransform.eulerAngles.z);
                    craneTransform.eulerAngles = Vector3.MoveTowards(craneTransform.eulerAngles, targetEuler, Time.deltaTime * 300f);
                    if (Mathf.Abs(Mathf.DeltaAngle(craneTransform.eulerAngles.y, 0f)) < 3f)
                    {
                        cameraInTransition = false;
                        escapeCamera.recenter = false;
                    }
                }
            }

            // Entering a later leg starts it from the previous via point's pose, so each leg
            // blends between known poses.
            if (currentVia != viaIndex && viaIndex > 0)
            {
                Transform previousVia = escapeCamera.via[viaIndex - 1].gameObject.transform;
                currentVia = viaIndex;
                currentPosition = previousVia.position;
                currentRotation = previousVia.rotation * Quaternion.Euler(0f, -90f, 0f);
            }
            // Local progress may exceed 1 on the last leg; the Lerp calls below clamp it.
            float segmentProgress = segmentTime / segmentDuration;
            Transform targetTransform = escapeCamera.via[viaIndex].gameObject.transform;
            Quaternion targetRotation = targetTransform.rotation * Quaternion.Euler(0f, -90f, 0f);
            // Only the final via point gets the player's yaw and pitch offsets, so intermediate
            // points keep their authored views.
            if (viaIndex + 1 == escapeCamera.via.Length)
            {
                targetRotation = Quaternion.Euler(0f, escapeCamera.axisX, 0f) * Quaternion.Euler(escapeCamera.axisY, 0f, 0f) * targetRotation;
            }
            // Linear blends in position and rotation; the easing comes from the SmoothDamp
            // progress above.
            Vector3 cameraPosition = Vector3.Lerp(currentPosition, targetTransform.position, segmentProgress);
            Quaternion cameraRotation = Quaternion.Lerp(currentRotation, targetRotation, segmentProgress);

            // Animate inventory items into their slots
            for (int i = 0; i < inventory.Length; i++)
            {
                // Items not being dragged animate from their pickup pose into the slot over half a
                // second.
                if (inventory[i] != null && draggingItemIndex != i)
                {
                    // Default slot scale comes from the bounding radius. Example: radius 0.25
                    // gives scale 2, so items fill about the same size in the slot.
                    Vector3 defaultScale = Vector3.one / inventory[i].boundingSphere.radius * 0.5f;
                    ItemTransformOffset offset = new ItemTransformOffset(Vector3.zero, Quaternion.identity, defaultScale);
                    if (inventory[i].itemId < LevelBase.itemTransforms.Length)
                    {
                        offset = LevelBase.itemTransforms[inventory[i].itemId];
                    }
                    // (now − pickup) × 2 reaches 1 after 0.5 s; a dropped item restarts this from
                    // its release pose.
                    float pickupProgress = Mathf.SmoothStep(0f, 1f, (LevelTime.time - inventory[i].pickupTimestamp) * 2f);
                    Transform itemTransform = inventory[i].gameObject.transform;
                    itemTransform.localPosition = Vector3.Lerp(inventory[i].originalPosition, offset.position, pickupProgress);
                    itemTransform.localRotation = offset.rotation;
                    itemTransform.localScale = Vector3.Lerp(inventory[i].originalScale, offset.scale, pickupProgress);
                }
            }
            // The dragged item follows the pointer's hit point on the screen quad at up to 100
            // units per second.
            if (draggingItemIndex != -1)
            {
                Transform draggedTransform = inventory[draggingItemIndex].gameObject.transform;
                draggedTransform.position = Vector3.MoveTowards(draggedTransform.position, screenWorldPosition, Time.deltaTime * 100f);
            }

            if (!debugFlyMode)
            {
                Vector3 finalPosition = cameraPosition;
                Quaternion finalRotation = cameraRotation;
                // After a restore, the camera starts 2 units back and eases forward over 0.75 s
                // along a square-root curve.
                if (loadShowOffTime >= 0f && LevelTime.time - loadShowOffTime < 0.75f)
                {
                    float showOffProgress = (LevelTime.time - loadShowOffTime) / 0.75f;
                    finalPosition += transform.rotation * Vector3.forward * -2f * (1f - Mathf.Pow(showOffProgress, 0.5f));
                }
                // Outside a shake the movement sound is updated and the exact pose is applied;
                // during a shake the position jitters within a 0.5-unit sphere.
                if (shakeTimestamp < 0f || LevelTime.time - shakeTimestamp > 0f)
                {
                    if (movementSound != null)
                    {
                        Sound sound = movementSound.sound;
                        // More than 5 units from the target stamps stoppedTime and nearer stamps
                        // startedTime, so the sound fades out 0.1 s after the camera gets within 5
                        // units and rises while it is farther away.
                        if (distanceToTarget > 5f)
                        {
                            movementSound.stoppedTime = LevelTime.time;
                        }
                        else
                        {
                            movementSound.startedTime = LevelTime.time;
                        }
                        // Fade out at 1.5 per second, fade in at 10 per second toward the clip's
                        // maximum.
                        if (movementSound.stoppedTime > 0f && LevelTime.time - movementSound.stoppedTime > 0.1f)
                        {
                            sound.source.volume = Mathf.MoveTowards(sound.source.volume, 0f, Time.deltaTime * 1.5f);
                        }
                        else if (movementSound.startedTime >= 0f && LevelTime.time - movementSound.startedTime > 0.01f)
                        {
                            int clipIndex = sound.clipIndex >= 0 ? sound.clipIndex : 0;
                            float maxVolume = AudioPlayer.getSoundMaxVolume(sound, clipIndex);
                            sound.source.volume = Mathf.MoveTowards(sound.source.volume, maxVolume, Time.deltaTime * 10f);
                        }
                        if (!sound.isPlaying() && sound.source.volume > 0f)
                        {
                            AudioPlayer.play(sound);
                        }
                        // A silent source is stopped so it restarts from the beginning next time.
                        if (sound.source.volume == 0f)
                        {
                            sound.source.Stop();
                        }
                    }
                    transform.localPosition = finalPosition;
                }
                else
                {
                    transform.localPosition = finalPosition + UnityEngine.Random.insideUnitSphere * 0.5f;
                }
                transform.localRotation = finalRotation;
            }
        }

        // The level receives its Update event every frame after camera playback, even while camera
        // drags are consuming input.
        processEvent(InteractionEventType.Update);

        // Rotation hints
        bool noRotation = escapeCamera.reference.cameraType == CameraType.Fixed && escapeCamera.reference.cameraCrane == null || focusObject != null && focusObject.dragPriority;
        // Vertical-look cameras show only the Y hint, fading from 0.5 over 2 s. Other rotatable
        // cameras show the X hint at 0.6 fading to 0.2 over 1 s, with no hint until one has been
        // stamped.
        if (escapeCamera.reference.cameraType == CameraType.LookYP40 && actionCamera == null)
        {
            InGameUI.rotationHintXImage.color = new Color(1f, 1f, 1f, 0f);
            InGameUI.rotationHintYImage.color = new Color(1f, 1f, 1f, Mathf.Clamp01(1f - (LevelTime.time - rotationHintTimestamp) * 0.5f) * 0.5f);
        }
        else if (!noRotation && actionCamera == null)
        {
            InGameUI.rotationHintXImage.color = new Color(1f, 1f, 1f, Mathf.Clamp01(1f - (LevelTime.time - rotationHintTimestamp)) * 0.5f * 0.8f + (rotationHintTimestamp >= 0f ? 0.2f : 0f));
            InGameUI.rotationHintYImage.color = new Color(1f, 1f, 1f, 0f);
        }
        else
        {
            InGameUI.rotationHintXImage.color = new Color(1f, 1f, 1f, Mathf.MoveTowards(InGameUI.rotationHintXImage.color.a, 0f, Time.deltaTime * 5f));
            InGameUI.rotationHintYImage.color = new Color(1f, 1f, 1f, Mathf.MoveTowards(InGameUI.rotationHintYImage.color.a, 0f, Time.deltaTime * 5f));
        }
        if (WalkthroughSystem.isPlaying())
        {
            InGameUI.rotationHintXImage.color = new Color(1f, 1f, 1f, 0f);
            InGameUI.rotationHintYImage.color = new Color(1f, 1f, 1f, 0f);
        }
        else
        {
            // Clearing this outside walkthroughs stops a finished walkthrough's slot highlight
            // from lingering.
            walkthroughSelectedItem = -1;
        }

        // Back button state was computed during input handling; here it only dims to 0.25 or
        // brightens to 0.9.
        bool backActive = isBackButtonActive();
        InGameUI.backButton.GetComponent<Image>().color = new Color(1f, 1f, 1f, backActive ? 0.9f : 0.25f);
        bool hasQuests = LevelBase.openQuests.Count > 0;
        if (hasQuests != InGameUI.helpButton.activeSelf)
        {
            InGameUI.helpButton.SetActive(hasQuests);
        }
        // A positive showMenuTimestamp returns to the main menu after two seconds.
        if (showMenuTimestamp > 0f && LevelTime.time - showMenuTimestamp > 2f)
        {
            SceneManager.LoadScene("MainMenu");
        }
        // The item camera is off during action shots and while the menu is open.
        itemCamera.SetActive(actionCamera == null && !InGameUI.menuActive);
        if (itemsWalkthrough.activeSelf != WalkthroughSystem.isPlaying())
        {
            itemsWalkthrough.SetActive(WalkthroughSystem.isPlaying());
        }
        // Game items hide during walkthroughs and while a note is open or flying.
        bool showGameItems = !WalkthroughSystem.isPlaying() && activeNote == null && !InGameUI.note.gameObject.activeSelf;
        if (itemsGame.activeSelf != showGameItems)
        {
            itemsGame.SetActive(showGameItems);
        }

        // Field of view by screen aspect
        float aspect = (float)Screen.width / (float)Screen.height;
        // Field of view by aspect (width/height): 90 at 0.5 and below, 82 at 0.5625, 76 at 0.75
        // and above, with linear steps between. Example: aspect 0.65 gives 82 − 6 × 0.467 ≈ 79.2.
        float fieldOfView = 82f;
        if (aspect >= 0.75f)
        {
            fieldOfView = 76f;
        }
        else if (aspect <= 0.5f)
        {
            fieldOfView = 90f;
        }
        else if (aspect <= 0.5625f && aspect >= 0.5f)
        {
            fieldOfView = Mathf.Lerp(90f, 82f, (aspect - 0.5f) / 0.0625f);
        }
        else if (aspect >= 0.5625f && aspect <= 0.75f)
        {
            fieldOfView = Mathf.Lerp(82f, 76f, (aspect - 0.5625f) / 0.1875f);
        }
        // Both cameras get the same field of view so items line up with the scene projection.
        if (GetComponent<Camera>().fieldOfView != fieldOfView)
        {
            GetComponent<Camera>().fieldOfView = fieldOfView;
        }
        if (itemCamera.GetComponent<Camera>().fieldOfView != fieldOfView)
        {
            itemCamera.GetComponent<Camera>().fieldOfView = fieldOfView;
        }

        // The skybox copy made in Start turns 1° per second of level time.
        RenderSettings.skybox.SetFloat("_Rotation", 1f * LevelTime.time);
        // The gameplay UI fades out at 5 per second whenever something hid it this frame, and back
        // in otherwise.
        InGameUI.gameplay.GetComponent<CanvasGroup>().alpha = Mathf.MoveTowards(InGameUI.gameplay.GetComponent<CanvasGroup>().alpha, hideGameplayUI ? 0f : 1f, Time.deltaTime * 5f);

        // Pulse the hint button after a while
        float timeSinceHint = LevelTime.time - hintHintTimestamp;
        // The hint button glows between 60 and 90 seconds after hintHintTimestamp, while quests
        // remain, help was clicked fewer than 5 times and the game is not unlocked; the extra
        // "hint for hints" shows only before the first click.
        if (hasQuests && InGameUI.helpClicked < 5 && !PlayerSave.current.gameUnlocked && timeSinceHint > hintDurationMin && timeSinceHint < hintDurationMax)
        {
            InGameUI.hintGlow.SetActive(true);
            InGameUI.hintForHints.gameObject.SetActive(InGameUI.helpClicked == 0);
        }
        else
        {
            InGameUI.hintGlow.SetActive(false);
            InGameUI.hintForHints.gameObject.SetActive(false);
        }

        // The final flag is true only when the pointer is over UI during an accepted press, so the
        // walkthrough sees UI taps that belong to a real gesture.
        WalkthroughSystem.update(transform, inventory, selectedItemIndex, fingerState, screenWorldPosition, overUI && downClickId == currentClickId);
    }

    /// <summary>
    /// Silences the previous movement sound and picks the sound configured for this pair of
    /// cameras, in either order; with no match, no movement sound plays.
    /// </summary>
    static void setMovementSound(Element camera1, Element camera2)
    {
        if (LevelBase.movementSounds == null)
        {
            return;
        }
        if (movementSound != null && movementSound.sound.source != null)
        {
            movementSound.sound.source.volume = 0;
            movementSound.sound.source.Stop();
        }
        movementSound = null;
        // The first matching pair wins; its timers are reset so Update fades it in from now.
        foreach (CameraPairSound snd in LevelBase.movementSounds)
        {
            if ((snd.camera1 == camera1 && snd.camera2 == camera2) || (snd.camera1 == camera2 && snd.camera2 == camera1))
            {
                movementSound = snd;
                movementSound.stoppedTime = -1;
                movementSound.startedTime = LevelTime.time;
                return;
            }
        }
    }

    /// <summary>
    /// Stores the end time; Update jitters the camera until LevelTime passes it.
    /// </summary>
    public static void shakeCamera(float duration = 1)
    {
        shakeTimestamp = LevelTime.time + duration;
    }

    /// <summary>
    /// -1 ends the shake on the next frame.
    /// </summary>
    public static void stopShake()
    {
        shakeTimestamp = -1;
    }

    /// <summary>
    /// Press source for Update. It returns false while input is blocked. In test playback it fires
    /// a synthetic press once the step delay has passed; while recording it captures the step delay
    /// and start point; otherwise it reports the real left button.
    /// </summary>
    private bool GetMouseButtonDown0(bool inputDisabled)
    {
        if (inputDisabled)
        {
            return false;
        }

        // A new playback step starts only after the previous one was released (stepDone) and no
        // drag step is still running.
        if (TestRecorder.isPlayback && timeSinceLastStep >= TestRecorder.currentStep.delay && !isDragStep && stepDone)
        {
            timeSinceLastStep = 0;

            if (TestRecorder.currentStep.isDragStart)
            {
                isDragStep = true;
            }

            // Back button
            if (TestRecorder.currentStep.uiElement == UiElements.Back)
            {
                PointerEventData pointerData = new PointerEventData(EventSystem.current);
                ExecuteEvents.Execute(InGameUI.backButton, pointerData, ExecuteEvents.submitHandler);

            }

            // Marks the step as started; GetMouseButtonUp0 finishes it and prepares the next one.
            stepDone = false;

            return true;
        }

        // The recorded step delay is the time since the previous step, measured at the real press.
        if (TestRecorder.isRecording && Input.GetMouseButtonDown(0))
        {
            timeToRecord = timeSinceLastStep;
            timeSinceLastStep = 0;
            TestRecorder.mouseStartPosition = mainCamera.ScreenToViewportPoint(Input.mousePosition);
            return true;
        }
        
        return Input.GetMouseButtonDown(0);
    }

    /// <summary>
    /// Hold source: only presses accepted by GetMouseButtonDown0 can continue, because downClickId
    /// must match the current click id.
    /// </summary>
    private bool GetMouseButton0(bool inputDisabled)
    {
        if (inputDisabled || downClickId != currentClickId)
        {
            return false;
        }

        // Each playback frame advances one recorded drag point, and customMouseInput reads the
        // point at the new index.
        if (TestRecorder.isPlayback && isDragStep)
        {
            currentSubstepNum++;

            // The drag ends when the counter reaches Length − 2. Example: 5 recorded points end
            // the drag at index 3.
            if (currentSubstepNum == TestRecorder.currentStep.stepClickLocations.Length - 2)
            {
                isDragStep = false;
            }

            return true;
        }

        // Recording stores a viewport drag point only when the pointer moved since the last stored
        // point.
        if (TestRecorder.isRecording && Input.GetMouseButton(0) && lastDragPos != mainCamera.ScreenToViewportPoint(Input.mousePosition))
        {
            TestRecorder.mouseDragPosition.Add(mainCamera.ScreenToViewportPoint(Input.mousePosition));
            lastDragPos = mainCamera.ScreenToViewportPoint(Input.mousePosition);
        }
        
         return Input.GetMouseButton(0);
    }

    /// <summary>
    /// Release source: only for the accepted press. In playback it completes the running step and
    /// resets the substep counter; while recording it stores the end point and records the step.
    /// </summary>
    private bool GetMouseButtonUp0(bool inputDisabled)
    {
        if (inputDisabled || downClickId != currentClickId)
        {
            return false;
        }

        // A synthetic release happens on the frame right after the step's hold part ends, whatever
        // the real button does.
        if (TestRecorder.isPlayback && !stepDone)
        {
            currentSubstepNum++;
            stepDone = true;
            currentSubstepNum = 0;
            TestRecorder.PrepareNextStep();

            return true;
        }

        // The step is recorded with the delay captured at press time.
        if (TestRecorder.isRecording && Input.GetMouseButtonUp(0))
        {
            TestRecorder.mouseEndPosition = mainCamera.ScreenToViewportPoint(Input.mousePosition);
            TestRecorder.RecordStep(timeToRecord);
        }

        return Input.GetMouseButtonUp(0);
    }

    /// <summary>
    /// Determines if the camera's rotation can be reset
    /// </summary>
    public static bool canBeRecentered()
    {
        // Tells whether a back request should reset the view instead of popping: a turned camera
        // other than 360° and horizontal crane types whose |axisX| + |axisY| exceeds 9° (0.025 ×
        // 360), or a horizontal crane camera whose crane yaw is more than 3° from 0. Example:
        // axisX 5 and axisY −5 sum to 10, so the view can be recentered. A recenter already
        // running returns false.
        if (escapeCamera.reference == null)
        {
            return false;
        }
        return !escapeCamera.recenter && ((escapeCamera.reference.cameraType != CameraType.Fixed && Mathf.Abs(escapeCamera.axisX) + Mathf.Abs(escapeCamera.axisY) > 0.025f * 360 && escapeCamera.reference.cameraType != CameraType.LookX360 && escapeCamera.reference.cameraType != CameraType.LookCraneHorizontal) ||
                                          (escapeCamera.reference.cameraType == CameraType.LookCraneHorizontal && Mathf.Abs(Mathf.DeltaAngle(escapeCamera.reference.cameraCrane.gameObject.transform.eulerAngles.y, 0)) > 3));
    }

    /// <summary>
    /// Cached by Update during input handling; read by isBackButtonActive and by the button's
    /// alpha.
    /// </summary>
    static bool backButtonActiveCurrent = false;

    public static bool isBackButtonActive() => backButtonActiveCurrent;

    /// <summary>
    /// Goes back to the last camera
    /// </summary>
    public static void back()
    {
        // A back request is accepted only when something can be popped or recentered and the
        // camera is idle: no action shot, no pending pop or push, no transition. While recording,
        // the UI source of the step is stored as the back button.
        if ((cameraStack.Count > cameraStackLockIndex || canBeRecentered()) && actionCamera == null && cameraSignalPop == 0 && cameraSignalPush.Count == 0 && !cameraInTransition)
        {
            popCamera();
            if (TestRecorder.isRecording)
            {
                TestRecorder.uiElement = UiElements.Back;
            }
        }
    }

    /// <summary>
    /// Locks the back camera stack for puzzle or cut scene.
    /// </summary>
    public static void limitCameraStackFromHere()
    {
        // Pending pushes are counted, so the lock lands at the depth reached after they apply.
        // Example: 3 cameras on the stack and 1 queued give lock index 4, so back cannot leave the
        // newest camera. Pending pops are dropped.
        cameraStackLockIndex = cameraStack.Count + cameraSignalPush.Count;
        cameraSignalPop = 0;
    }

    /// <summary>
    /// Locks the back camera stack for puzzle or cut scene.
    /// </summary>
    public static void limitCameraStackFromHere(int offset)
    {
        // Same as above, but offset entries lower, so back may go that many steps below the
        // current depth.
        cameraStackLockIndex = (cameraStack.Count + cameraSignalPush.Count) - offset;
        cameraSignalPop = 0;
    }

    /// <summary>
    /// Unlocks the back camera stack, allowing back button again from the top most camera.
    /// </summary>
    public static void unlockCameraStackLimit()
    {
        // 1 keeps only the first camera as the floor.
        cameraStackLockIndex = 1;
    }

    /// <summary>
    /// Handles one interaction event. On Up it breaks breakables and collects focused notes. On
    /// Drag and DragEnd it turns the current camera or its crane, depending on the camera type.
    /// Finally it forwards the event to the level's handler unless the camera took the gesture.
    /// Nothing runs before a camera is set.
    /// </summary>
    private void processEvent(InteractionEventType type)
    {
        // If the camera isn't set, forget it
        if (escapeCamera.reference == null)
        {
            return;
        }

        // Up means a tap: the release came before 1.75 quad units of movement.
        if (type == InteractionEventType.Up)
        {
            // Breaking plays the break sound, stamps every child element (LevelBase.stampNow) so
            // their animations start, spawns smoke 0.9 units above, and makes the jar unusable so
            // it breaks once.
            if (focusObject != null && focusObject.usable && focusObject.breakable)
            {
                AudioPlayer.play(focusObject.soundActivate);
                Transform breakableTransform = focusObject.gameObject.transform;
                for (int i = 0; i < breakableTransform.childCount; i++)
                {
                    var eref = breakableTransform.GetChild(i).GetComponent<ElementReference>();
                    if (eref != null)
                    {
                        LevelBase.stampNow(eref.reference);
                    }
                }
                Instantiate(Resources.Load<GameObject>("Smoke"), focusObject.gameObject.transform.position + Vector3.up * 0.9f, Quaternion.identity);
                focusObject.usable = false;

                // Achievements
                numBreakablesBroken++;
                // Breaking every counted jar on the level awards the achievement and marks the
                // level in PlayerSave.
                if (numBreakablesBroken == numBreakablesOnLevel)
                {
                    GameServices.saveAchievement("ACHIEVEMENT_ID_DESTROYED_ALL_ITEMS_IN_A_LEVEL");
                    PlayerSave.current.allBreakablesOnLevel[levelContainer.levelId - 1] = Convert.ToByte(true);
                    PlayerSave.flush();
                }

                // All levels of the first world must be marked for the whole-game achievement.
                bool gotAll = true;
                foreach (int levelId in Menu.levelMapping[0])
                {
                    if (Convert.ToBoolean(PlayerSave.current.allBreakablesOnLevel[levelId - 1]) == false)
                    {
                        gotAll = false;
                        break;
                    }
                }
                if (gotAll)
                {
                    GameServices.saveAchievement("ACHIEVEMENT_ID_DESTROYED_ALL_ITEMS_IN_GAME");
                }
            }
            // A tap collects any note whose focused flag is set, which means the press started on
            // that note.
            foreach (var n in notes)
            {
                if (n != null && n.focused)
                {
                    takeNote(n);
                }
            }
        }

        // Fixed cameras without a crane, a focused element with dragPriority, or the opening
        // countdown send drags to the level instead of the camera.
        bool forceCraneMode = (escapeCamera.reference.cameraType == CameraType.Fixed && escapeCamera.reference.cameraCrane == null) || (focusObject != null && focusObject.dragPriority) || cameraTransitionStartTimer >= 0;

        if (type == InteractionEventType.Drag || type == InteractionEventType.DragEnd)
        {
            // Camera drags are skipped while an inventory item is dragged or a UI element has
            // focus; any camera drag cancels a recenter in progress.
            if (!forceCraneMode && draggingItemIndex == -1 && focusObject != fakeGuiElement)
            {
                escapeCamera.recenter = false;

                // Rotation due to user clicking on part of the locked crane camera
                if (escapeCamera.reference.cameraCrane != null && ((focusObject == escapeCamera.reference.cameraCrane && escapeCamera.reference.cameraType == CameraType.Fixed) || escapeCamera.reference.cameraType == CameraType.LookCraneFree))
                {
                    // Dragging the crane of a fixed crane camera, or any drag on a free crane
                    // camera, turns the crane directly by the per-frame movement × 15 degrees,
                    // clamped to the camera's limits.
                    Vector3 craneEuler = escapeCamera.reference.cameraCrane.gameObject.transform.eulerAngles;
                    // Yaw follows horizontal movement and pitch follows vertical movement in the
                    // opposite direction.
                    craneEuler.y = Mathf.Clamp(craneEuler.y + differenceFrame.x * 15, escapeCamera.reference.cameraMinX, escapeCamera.reference.cameraMaxX);
                    craneEuler.x = Mathf.Clamp(craneEuler.x - differenceFrame.y * 15, escapeCamera.reference.cameraMinY, escapeCamera.reference.cameraMaxY);
                    escapeCamera.reference.cameraCrane.gameObject.transform.eulerAngles = craneEuler;
                    if (type != InteractionEventType.DragEnd)
                    {
                        rotationHintTimestamp = LevelTime.time;
                    }

                    // Once set, the level receives no Up or Drag until release.
                    cameraMovementActive = true;
                }
                // Free LookCrane
                else if (escapeCamera.reference.cameraCrane != null &&
                    (escapeCamera.reference.cameraType == CameraType.LookCraneFree2 ||
                    escapeCamera.reference.cameraType == CameraType.LookCraneFree2InvertY))
                {
                    // Free crane cameras keep their own angle totals in craneX and craneY and
                    // rebuild the crane rotation from its original local rotation; the InvertY
                    // type flips vertical movement.
                    if (difference.magnitude > 0.1f)
                    {
                        Element crane = escapeCamera.reference.cameraCrane;
                        crane.craneX += differenceFrame.x * 15;
                        crane.craneX = Mathf.Clamp(crane.craneX, escapeCamera.reference.cameraMinX, escapeCamera.reference.cameraMaxX);
                        var inverter = escapeCamera.reference.cameraType == CameraType.LookCraneFree2 ? 1 : -1;
                        crane.craneY -= differenceFrame.y * 15f * inverter;
                        crane.craneY = Mathf.Clamp(crane.craneY, escapeCamera.reference.cameraMinY, escapeCamera.reference.cameraMaxY);
                        // Yaw is applied before pitch on top of the original rotation, so pitch
                        // always tilts about the turned axis.
                        crane.gameObject.transform.localRotation = Quaternion.Euler(0, crane.craneX , 0) * Quaternion.Euler(crane.craneY, 0, 0) * crane.originalLocalRotation;

                        if (type != InteractionEventType.DragEnd)
                        {
                            rotationHintTimestamp = LevelTime.time;
                        }

                        cameraMovementActive = true;
                    }
                }
                else if (focusObject == null || difference.magnitude > 0.1f || cameraMovementActive)
                {
                    // With nothing focused, or once the drag has moved more than 0.1 or the camera
                    // is already moving, the drag becomes camera movement.
                    cameraMovementActive = true;

                    // Rotation derived from camera panning
                    if (escapeCamera.reference.cameraCrane != null && (focusObject == escapeCamera.reference.cameraCrane || escapeCamera.reference.cameraType != CameraType.Fixed))
                    {
                        // Crane panning is rate-based: the crane turns each frame by the total
                        // drag offset × frame time × 60, so holding the finger off-center keeps it
                        // turning.
                        Vector3 euler = escapeCamera.reference.cameraCrane.gameObject.transform.eulerAngles;
                        euler.y = Mathf.Clamp(euler.y + difference.x * Time.deltaTime * 40 * 1.5f, escapeCamera.reference.cameraMinX, escapeCamera.reference.cameraMaxX);
                        escapeCamera.reference.cameraCrane.gameObject.transform.eulerAngles = euler;
                        if (type != InteractionEventType.DragEnd)
                        {
                            rotationHintTimestamp = LevelTime.time;
                        }
                        cameraMovementActive = true;
                    }
                    else if (escapeCamera.reference.cameraType == CameraType.LookX50
                        || escapeCamera.reference.cameraType == CameraType.LookX100
                        || escapeCamera.reference.cameraType == CameraType.LookX150
                        || escapeCamera.reference.cameraType == CameraType.LookX200
                        || escapeCamera.reference.cameraType == CameraType.LookX250)
                    {
                        // Limits for the five horizontal look types: ±25, ±50, ±75, ±100 and ±125
                        // degrees.
                        float max = 0;
                        if (escapeCamera.reference.cameraType == CameraType.LookX50)
                        {
                            max = 25f;
                        }
                        else if (escapeCamera.reference.cameraType == CameraType.LookX100)
                        {
                            max = 50f;
                        }
                        else if (escapeCamera.reference.cameraType == CameraType.LookX150)
                        {
                            max = 75f;
                        }
                        else if (escapeCamera.reference.cameraType == CameraType.LookX200)
                        {
                            max = 100f;
                        }
                        else if (escapeCamera.reference.cameraType == CameraType.LookX250)
                        {
                            max = 125f;
                        }

                        // If the camera is upside down, invert the direction
                        if (Vector3.Dot(escapeCamera.reference.gameObject.transform.up, Vector3.down) > 0)
                        {
                            // axisX is the committed angle plus the drag offset × 20 (the value of
                            // SAVE_PUSH_TRESHOLD), mirrored when the camera is upside down.
                            // Example: committed 10 and offset 1.5 give 40, which LookX50 clamps
                            // to 25.
                            escapeCamera.axisX = Mathf.Clamp(escapeCamera.commitedAxisX - difference.x * SAVE_PUSH_TRESHOLD, -max, max);
                        }
                        else
                        {
                            escapeCamera.axisX = Mathf.Clamp(escapeCamera.commitedAxisX + difference.x * SAVE_PUSH_TRESHOLD, -max, max);
                        }

                        // DragEnd commits the angle as the base for the next drag; other drag
                        // frames re-stamp the rotation hint.
                        if (type == InteractionEventType.DragEnd)
                        {
                            escapeCamera.commitedAxisX = escapeCamera.axisX;
                        }
                        else
                        {
                            rotationHintTimestamp = LevelTime.time;
                        }
                    }

                    // Rotation derived from up-down position on the view
                    if (escapeCamera.reference.cameraType == CameraType.LookYP40)
                    {
                        // Vertical look: pitch is the committed value plus offset × 20, clamped to
                        // 0..40 degrees.
                        escapeCamera.axisY = Mathf.Clamp(escapeCamera.commitedAxisY + difference.y * SAVE_PUSH_TRESHOLD, 0, 40);
                        if (type == InteractionEventType.DragEnd)
                        {
                            escapeCamera.commitedAxisY = escapeCamera.axisY;
                        }
                        else
                        {
                            rotationHintTimestamp = LevelTime.time;
                        }
                    }

                    // Rotation derived from left-right position on the view
                    if (escapeCamera.reference.cameraType == CameraType.LookX360)
                    {
                        // Full-circle look wraps instead of clamping. Example: committed 350 plus
                        // 30 gives 20.
                        escapeCamera.axisX = Mathf.Repeat(escapeCamera.commitedAxisX + difference.x * SAVE_PUSH_TRESHOLD, 360);
                        if (type == InteractionEventType.DragEnd)
                        {
                            escapeCamera.commitedAxisX = escapeCamera.axisX;
                        }
                        else
                        {
                            rotationHintTimestamp = LevelTime.time;
                        }
                    }
                }
            }
        }

        // Update is always forwarded. Other events are forwarded only while the camera is not
        // moving, and Drag or DragEnd only when drags belong to the level (forceCraneMode).
        if (!cameraMovementActive && (forceCraneMode || (type != InteractionEventType.Drag && type != InteractionEventType.DragEnd)) || type == InteractionEventType.Update)
        {
            // Only level ids inside the table are forwarded.
            if (levelContainer.levelId - 1 < levelDelegates.Length) {
                levelDelegates[levelContainer.levelId - 1].processEvent(type);
            }
        }
    }

    /// <summary>
    /// Ends the level once: optionally moves to a portal camera, locks the stack there, empties the
    /// inventory, marks the level finished, stops the music and awards achievements. Update then
    /// fades out and changes scene from levelEndTimestamp.
    /// </summary>
    public static void finishLevel(Element portalCamera)
    {
        // A positive end timestamp means the level already finished; repeated calls do nothing.
        if (levelEndTimestamp > 0)
        {
            return;
        }

        Menu.finishedLastLevelSignal = true;

        // The push is queued before the lock, so the lock counts it and back cannot leave the
        // portal view.
        if (portalCamera != null)
        {
            pushCamera(portalCamera);
        }

        // Pending back requests are also dropped here.
        limitCameraStackFromHere();

        // Destroy inventory items
        for (int i = 0; i < inventory.Length; i++)
        {
            var item = inventory[i];
            if (item != null)
            {
                Destroy(item.gameObject);
                inventory[i] = null;
            }
        }

        levelEndTimestamp = LevelTime.time;
        // Read before the flag is set, so it tells whether this was a replay; Update then skips
        // choosing the next level.
        levelAlreadyCompleted = PlayerSave.current.levelFinished[levelContainer.levelId - 1] != 0;
        PlayerSave.current.levelFinished[levelContainer.levelId - 1] = 1;
        PlayerSave.flush();
        AudioPlayer.stopSoundtrack();
        AudioPlayer.play2D(new Sound(AudioLib.portalEnter, false, 50, 70, 1));

        AnalyticsEvent.LevelComplete(levelNumber);

        // Achievements
        if (levelNumber == 1)
        {
            GameServices.saveAchievement("ACHIEVEMENT_ID_COMPLETED_FIRST_LEVEL");
        }

        // Counts finished levels in the first world for the world and all-levels achievements.
        int totalCompletedLevels = 0;
        foreach (int levelId in Menu.levelMapping[0])
        {
            if (PlayerSave.current.levelFinished[levelId - 1] == 1)
            {
                totalCompletedLevels++;
            }
        }

        // Exactly nine finished levels awards the first-world achievement.
        if (totalCompletedLevels == 9)
        {
            GameServices.saveAchievement("ACHIEVEMENT_ID_COMPLETED_FIRST_WORLD");
        }

        if (totalCompletedLevels == Menu.levelMapping[0].Length)
        {
            GameServices.saveAchievement("ACHIEVEMENT_ID_COMPLETED_ALL_LEVELS");
        }

        // Any running walkthrough is torn down as the level ends.
        WalkthroughSystem.destroy();
    }

    /// <summary>
    /// SmoothDamp velocity for transition progress; reset to 0 with each push or pop.
    /// </summary>
    float currentVelocity;
    /// <summary>
    /// Elapsed transition progress in seconds; loadLevel sets it to 1000 so a restored camera sits
    /// at its end point.
    /// </summary>
    float currentTime;

    /// <summary>
    /// Last canvas rect and item camera field of view; Update re-aligns the slot anchors when
    /// either changes.
    /// </summary>
    Rect lastSize;
    float lastFov;

    /// <summary>
    /// Reset to 0 in Start; pushCamera raises it to 61 once it is above 20.
    /// </summary>
    private static float performSave = 0f;

    Vector3 dragCenter;

    /// <summary>
    /// Set when a drag turns the camera or crane; until release it keeps Up and Drag events from
    /// reaching the level.
    /// </summary>
    bool cameraMovementActive = false;

    bool drawDebugLevelSelect;
    bool drawDebugItems;

    /// <summary>
    /// Positive values make Update load the main menu two seconds later; Awake resets it to -1.
    /// </summary>
    static float showMenuTimestamp = -1;

    int debugScrollOffset = 0;
    GameObject debugCameraContainer;
    Camera[] debugCameras;
    Element[] debugCameraElements;

    /// <summary>
    /// Reused builder for label text. Text longer than its 2048-character maximum capacity makes
    /// Append throw.
    /// </summary>
    static StringBuilder labelBuffer = new StringBuilder(1024*2, 1024*2);

    /// <summary>
    /// Draws rich-text GUI labels, only during Repaint events. With an outline color, the text is
    /// first drawn four times shifted 2 px left, right, up and down in that color, then once on top
    /// in the main color.
    /// </summary>
    public static void label(Rect rect, string text, int size = 12, TextAnchor alignment = TextAnchor.MiddleCenter, string color = "white", string outlineColor = "", bool bold = false, string suffix = "")
    {
        // Only Repaint draws, so layout and input passes cost nothing.
        if(Event.current.type == EventType.Repaint)
        {
            GUI.skin.label.alignment = alignment;
            if (outlineColor != "")
            {
                labelBuffer.Length = 0;
                if (bold) { labelBuffer.Append("<b>"); }
                labelBuffer.Append("<color=");
                labelBuffer.Append(outlineColor);
                labelBuffer.Append("><size=");
                labelBuffer.Append(size);
                labelBuffer.Append(">");
                labelBuffer.Append(text);
                labelBuffer.Append("</size></color>");
                if (bold) { labelBuffer.Append("</b>"); }
                labelBuffer.Append(suffix);

                string encodedText = labelBuffer.ToString();

                // Each offset is undone right after its draw, so the final label uses the original
                // rect.
                rect.x += 2;
                GUI.Label(rect, encodedText);
                rect.x -= 2;
                rect.x -= 2;
                GUI.Label(rect, encodedText);
                rect.x += 2;
                rect.y += 2;
                GUI.Label(rect, encodedText);
                rect.y -= 2;
                rect.y -= 2;
                GUI.Label(rect, encodedText);
                rect.y += 2;
            }
            // The main text goes last so it sits on top of the outline copies.
            labelBuffer.Length = 0;
            if (bold) { labelBuffer.Append("<b>"); }
            labelBuffer.Append("<color=");
            labelBuffer.Append(color);
            labelBuffer.Append("><size=");
            labelBuffer.Append(size);
            labelBuffer.Append(">");
            labelBuffer.Append(text);
            labelBuffer.Append("</size></color>");
            if (bold) { labelBuffer.Append("</b>"); }
            labelBuffer.Append(suffix);

            GUI.Label(rect, labelBuffer.ToString());
        }
    }

    /// <summary>
    /// Returns true on a left-button MouseUp inside region and consumes the event, so controls
    /// drawn later in the same pass do not react to it.
    /// </summary>
    public static bool area(Rect region)
    {
        EventType type = Event.current.type;
        bool hasBeenClicked = false;

        if (type == EventType.MouseUp && Event.current.button == 0)
        {
            // Input.mousePosition has its origin at the bottom left and GUI rects at the top left,
            // so y is flipped before the test.
            if (region.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y)))
            {
                hasBeenClicked = true;
                GUI.changed = true;
                Event.current.Use();
            }
        }

        return hasBeenClicked;
    }

    /// <summary>
    /// Draws the walkthrough GUI. The debug camera grid (when drawDebugLevelSelect is set) previews
    /// camera elements in a 5×5 layout with 24 previews and a page button, and a click jumps to
    /// that camera. The debug item list (when drawDebugItems is set) adds an item per button.
    /// </summary>
    void OnGUI()
    {
        WalkthroughSystem.gui();
        if (drawDebugLevelSelect)
        {
            // The camera list is built once: elements whose name starts with "cam" or contains
            // ".cam".
            if (debugCameraElements == null)
            {
                debugScrollOffset = 0;
                var cam = new List<Element>();
                for (int i = 0; i < elementCount; i++)
                {
                    Element element = elements[i];
                    if (element.name.StartsWith("cam") || element.name.Contains(".cam"))
                    {
                        cam.Add(element);
                    }
                }
                debugCameraElements = cam.ToArray();
            }
            // Preview cameras are created lazily and destroyed when the grid closes.
            if (debugCameraContainer == null)
            {
                debugCameraContainer = new GameObject();
                debugCameras = new Camera[25];
                for (int i = 0; i < debugCameras.Length; i++)
                {
                    GameObject cameraObject = new GameObject();
                    cameraObject.SetActive(false);
                    cameraObject.transform.SetParent(debugCameraContainer.transform);
                    debugCameras[i] = cameraObject.AddComponent<Camera>();
                }
            }

            for (int i = 0; i < debugCameras.Length; i++)
            {
                // Cell column and row on a 5×5 grid in GUI coordinates.
                int cx = i % 5;
                int cy = i / 5;

                Rect screen = new Rect(0, 0, Screen.width, Screen.height);
                Rect hole = new Rect((screen.width / 5) * cx + screen.x, (screen.height / 5) * cy + screen.y, screen.width / 5, screen.height / 5);

                // Wrap around offset
                int logicalIndex = i + ((debugScrollOffset % (int)Mathf.Ceil((float)debugCameraElements.Length / (debugCameras.Length - 1)))
                    * (debugCameras.Length - 1));
                // The last cell turns pages. With n cameras there are ceil(n/24) pages and the
                // offset wraps. Example: 30 cameras give 2 pages, so offset 3 shows cameras 24 to
                // 47, and cells past 29 hide their preview.
                if (i == debugCameras.Length - 1)
                {
                    // Next page button
                    Rect labelRect2 = hole;
                    labelRect2.x += 10;
                    labelRect2.width -= 10 * 2;
                    label(labelRect2, "->", 20, TextAnchor.MiddleCenter, "white", "black", true);

                    // Show a label and translate clickiness to the page turning controls
                    if (area(hole)) { debugScrollOffset++; }
                }
                else
                {

                    // Cells past the end of the list turn their preview camera off.
                    if (logicalIndex >= debugCameraElements.Length)
                    {
                        debugCameras[i].gameObject.SetActive(false);
                        continue;
                    }

                    // Camera preview to select
                    debugCameras[i].gameObject.SetActive(true);
                    debugCameras[i].transform.rotation = debugCameraElements[logicalIndex].gameObject.transform.rotation * Quaternion.Euler(0f, -90f, 0f);
                    debugCameras[i].transform.position = debugCameraElements[logicalIndex].gameObject.transform.position;
                    // Viewport rects count rows from the bottom, so row 0 starts at y = 0.8.
                    debugCameras[i].rect = new Rect( cx * ((screen.width / Screen.width) / 5) + (screen.x / Screen.width), 1-((screen.height / Screen.height) / 5) - (cy * ((screen.height / Screen.height) / 5) + (screen.y / Screen.height)),
                        (screen.width / Screen.width) / 5, (screen.height / Screen.height) / 5);
                    
                    // Show a label
                    if (hole.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y)))
                    {
                        Rect labelRect = hole;
                        labelRect.x += 10;
                        labelRect.width -= 10 * 2;
                        // The label is the text after "cam" with a space before each capital.
                        // Example: "camBigHall" becomes "Big Hall".
                        string cameraLabel = Regex.Replace(debugCameraElements[logicalIndex].name.Split(new string[] { "cam" }, StringSplitOptions.None)[1],"([A-Z])"," $1").Trim();
                        label(labelRect, cameraLabel, 12, TextAnchor.MiddleCenter, "white", "black", true);
                    }


                    // Jump-to logic
                    if (area(hole))
                    {
                        // Speed 1000 shrinks the path distance so the jump takes the base
                        // transition time; the grid then closes.
                        pushCamera(debugCameraElements[logicalIndex], null, 1000);
                        drawDebugLevelSelect = false;
                        break;
                    }
                }
            }
        }
        else
        {
            // Leaving the grid destroys the preview camera container so the previews stop
            // rendering.
            if (debugCameraContainer != null)
            {
                Destroy(debugCameraContainer);
                debugCameraContainer = null;
            }
        }

        if (drawDebugItems)
        {
            float top = 10;
            for (int i = 0; i < LevelBase.items.Length; i++)
            {
                // Each button adds item i without hiding any scene object; buttons are 20 px tall
                // and stacked 20 px apart.
                if (GUI.Button(new Rect(10, top, 200, SAVE_PUSH_TRESHOLD), LevelBase.items[i]))
                {
                    takeItem<int>(i, false);
                }
                top += SAVE_PUSH_TRESHOLD;
            }
        }
    }
}
