/*
 * Sets up and runs one level as a set of static routines. init builds three ButtonConnectPuzzle
 * instances along with item, quest, camera and sound data and initial element states. processEvent
 * is called with each interaction event to drive the puzzles and the rest of the level. Solving a
 * puzzle opens its hint door, after which dragging that puzzle's handle moves bones, makes the
 * next zoom point usable and completes a quest. Three draggable columns must rest on fixed
 * hotspots to open the temple door, and a key taken in the level and placed at the portal finishes
 * it.
 */
using System.IO;
using UnityEngine;

public class Level53 : LevelBase53
{
    /// <summary>
    /// Reads the three puzzles in the same order save writes them. Each puzzle fills arrays it
    /// allocated in init, so init must run first.
    /// </summary>
    public static void load(BinaryReader reader)
    {
        buttonConnectPuzzle1.load(reader);
        buttonConnectPuzzle2.load(reader);
        buttonConnectPuzzle3.load(reader);
    }

    /// <summary>
    /// Only the three puzzles' state is written here.
    /// </summary>
    public static void save(BinaryWriter writer)
    {
        buttonConnectPuzzle1.save(writer);
        buttonConnectPuzzle2.save(writer);
        buttonConnectPuzzle3.save(writer);
    }

    /// <summary>
    /// PortalKey is the sole item; init passes this enum together with one offset and one element
    /// for it.
    /// </summary>
    private enum Items
    {
        PortalKey
    }

    /// <summary>
    /// Quest names that processEvent passes to LevelBase.solveQuest; the strings used there must
    /// match these.
    /// </summary>
    private static string[] quests = new string[]
    {
        "FinishPuzzle1AndMoveBones",
        "FinishPuzzle2AndMoveBones",
        "FinishPuzzle3AndMoveBones",
        "OpenPortalGate",
        "GetKey",
        "UseKey"
    };

    /// <summary>
    /// Found by name in init and kept inactive until the key is placed.
    /// </summary>
    private static GameObject portalEffect;

    private static ButtonConnectPuzzle buttonConnectPuzzle1;
    private static ButtonConnectPuzzle buttonConnectPuzzle2;
    private static ButtonConnectPuzzle buttonConnectPuzzle3;

    /// <summary>
    /// The hotspot set the columns snap to in processEvent; filled in init.
    /// </summary>
    private static Hotspot[] hotspot4;
    /// <summary>
    /// Target hotspot index for each column, by position in columnList: column 0 must rest at
    /// hotspot 4, column 1 at 2, and column 2 at 3.
    /// </summary>
    private static readonly int[] columnCorrect = { 4, 2, 3 };

    public static void init()
    {
        LevelBase53.initLevel();
        LevelBase.initQuests(quests, quests);

        //Camera Types
        LevelBase53.camMaw.cameraType = CameraType.LookX50;
        LevelBase53.camObstacle2.cameraType = CameraType.LookX50;
        LevelBase53.camObstacle3.cameraType = CameraType.LookX50;


        LevelBase.initItems(typeof(Level53.Items), new ItemTransformOffset[]
        {
                      new ItemTransformOffset(0f,0f,0f,35.8f,-111.7f,-97.8f,22.5f)
        }, new Element[]
        {
                      LevelBase53.item_portalKey
        });


        // Puzzle 1 uses all four buttons, and its pairs form one closed loop,
        // p1b1-p1b2-p1b3-p1b4-p1b1. Link direction is ignored, so the player may draw the links in
        // any order.
        Element[] elements1 = new Element[]
        {
            p1b1, p1b2, p1b3, p1b4
        };

        Element[,] correctButtonPairs1 = new Element[,]
        {
            { p1b1, p1b2 },
            { p1b2, p1b3 },
            { p1b3, p1b4 },
            { p1b4, p1b1 }
        };
        buttonConnectPuzzle1 = new ButtonConnectPuzzle(elements1, correctButtonPairs1, p1Reset);



        // Puzzle 2 has eight buttons, but only p2b1 to p2b4 appear in the required pairs. A
        // solution needs exactly four links, so any link touching p2b5 to p2b8 keeps the puzzle
        // unsolved until it is removed.
        Element[] elements2 = new Element[]
        {
            LevelBase53.p2b1, LevelBase53.p2b2, LevelBase53.p2b3, LevelBase53.p2b4,
            LevelBase53.p2b5, LevelBase53.p2b6, LevelBase53.p2b7, LevelBase53.p2b8
        };

        Element[,] correctButtonPairs2 = new Element[,]
        {
            { p2b1, p2b2 },
            { p2b2, p2b3 },
            { p2b3, p2b4 },
            { p2b4, p2b1 }
        };
        buttonConnectPuzzle2 = new ButtonConnectPuzzle(elements2, correctButtonPairs2, p2Reset);


        Element[] elements3 = new Element[]
        {
            LevelBase53.p3b1, LevelBase53.p3b2, LevelBase53.p3b3, LevelBase53.p3b4,
            LevelBase53.p3b5, LevelBase53.p3b6, LevelBase53.p3b7, LevelBase53.p3b8,
            LevelBase53.p3b9, LevelBase53.p3b10, LevelBase53.p3b11
        };

        // Two four-link loops that share p3b1: p3b1-p3b2-p3b3-p3b4 and p3b1-p3b9-p3b10-p3b11. p3b5
        // to p3b8 belong to no pair, and exactly eight links are required.
        Element[,] correctButtonPairs3 = new Element[,]
        {
            { p3b1, p3b2 },
            { p3b2, p3b3 },
            { p3b3, p3b4 },
            { p3b4, p3b1 },
            { p3b1, p3b9 },
            { p3b9, p3b10 },
            { p3b10, p3b11 },
            { p3b11, p3b1 }
        };
        buttonConnectPuzzle3 = new ButtonConnectPuzzle(elements3, correctButtonPairs3, p3Reset);


        // These zoom points stay unusable until the matching handle is pulled in processEvent.
        obstacle2Zoom.usable = false;
        obstacle3Zoom.usable = false;
        templeOutsideZoom.usable = false;

        // note3 becomes usable only in processEvent's note3Hider branch; zadnji is shown when the
        // key is placed.
        note3.usable = false;
        zadnji.visible = false;

        portalEffect = GameObject.Find("portalF3Effect");
        portalEffect.SetActive(false);

        // portalKeyPlaced being visible is the condition for finishing the level at the portal
        // gate.
        portalKeyPlaced.visible = false;

        //move bones before puzzles are solved
        LevelBase.stateSet(bone21, 1f, true);
        // The bones of puzzles 2 and 3 start at state 1; their handles later stamp them with -1 to
        // move them back.
        LevelBase.stateSet(bone22, 1f, true);
        LevelBase.stateSet(bone31, 1f, true);
        LevelBase.stateSet(bone32, 1f, true);



        hotspot4 = LevelBase.regularHotspots(4);
        // The level opens on camMain.
        CameraControls.pushCamera(camMain, null, 1f, false, false, float.NaN);



        //Puzzle "levers"(Handles) (SOUND)
        note3Hider.soundSlide = new Sound(AudioLib.rockSlide_04_F3, false, 50f, 70f, 1f);

        // Reset buttons and puzzle buttons share the short drag sound; ButtonConnectPuzzle plays
        // each button's soundCustom when it is selected or linked.
        p1Reset.soundActivate = new Sound(AudioLib.rockDragShort, false, 50f, 70f, 1f);
        p1hintDoor.soundSlide = new Sound(AudioLib.rockSlide_04_F3, false, 50f, 70f, 1f);
        bone11.soundSlide = new Sound(AudioLib.rockSlide_05_F3, false, 50f, 70f, 1f);
        p1handle.soundSlide = new Sound(AudioLib.rockSlide_04_F3, false, 50f, 70f, 1f);
        //puzzle1 buttons (SOUND)
        foreach (Element element in p1bList)
        {
            element.soundCustom = new Sound(AudioLib.rockDragShort, false, 50f, 70f, 1f);
        }

        p2Reset.soundActivate = new Sound(AudioLib.rockDragShort, false, 50f, 70f, 1f);
        p2hintDoor.soundSlide = new Sound(AudioLib.rockSlide_04_F3, false, 50f, 70f, 1f);
        bone22.soundSlide = new Sound(AudioLib.rockSlide_05_F3, false, 50, 500, 1f);
        p2handle.soundSlide = new Sound(AudioLib.rockSlide_04_F3, false, 50f, 70f, 1f);
        //puzzle2 buttons (SOUND)
        foreach (Element element in p2bList)
        {
            element.soundCustom = new Sound(AudioLib.rockDragShort, false, 50f, 70f, 1f);
        }

        p3Reset.soundActivate = new Sound(AudioLib.rockDragShort, false, 50f, 70f, 1f);
        p3hintDoor.soundSlide = new Sound(AudioLib.rockSlide_04_F3, false, 50f, 70f, 1f);
        bone31.soundSlide = new Sound(AudioLib.rockSlide_05_F3, false, 50, 500, 1f);
        p3handle.soundSlide = new Sound(AudioLib.rockSlide_04_F3, false, 50f, 70f, 1f);
        //puzzle3 buttons (SOUND)
        foreach (Element element in p3bList)
        {
            element.soundCustom = new Sound(AudioLib.rockDragShort, false, 50f, 70f, 1f);
        }

        // column's (SOUND)
        foreach (Element element in columnList)
        {
            element.soundSlide = new Sound(AudioLib.rockSlide_05_F3, false, 50f, 70f, 1f);
        }

        // First door in the temple (SOUND)
        templeDoor.soundActivate = new Sound(AudioLib.doorLarge_01_F3, false, 50f, 500f, 1f);

        // obstacle3 bones explode (SOUND)
        explode1.soundActivate = new Sound(AudioLib.branch, false, 50f, 70f, 1f);

        // Portal
        LevelBase.registerPortalSounds(LevelBase53.portalGate, LevelBase53.portalKeyPlaced, LevelBase53.zadnji);

        // Each entry links two cameras with a looping walking sound, since the second Sound
        // argument is true throughout. The entry whose first camera is null pairs with camMain,
        // the camera pushed first in init.
        LevelBase.initMovementSounds(new CameraPairSound[]
        {
            new CameraPairSound(null, camMain, new Sound(AudioLib.snowWalkDeep, true, 50f, 70f, 1f)),
            new CameraPairSound(camMain, camMaw, new Sound(AudioLib.snowWalkDeep, true, 50f, 70f, 1f)),
            new CameraPairSound(camMaw, camP1, new Sound(AudioLib.snowWalk, true, 50, 70, 1)),
            new CameraPairSound(camMaw, camObstacle2, new Sound(AudioLib.snowWalk, true, 50, 70, 1)),
            new CameraPairSound(camObstacle2, camP2, new Sound(AudioLib.snowWalk, true, 50, 70, 1)),
            new CameraPairSound(camObstacle2, camObstacle3, new Sound(AudioLib.snowRockWalk, true, 50f, 70f, 1f)),
            new CameraPairSound(camObstacle3, camP3, new Sound(AudioLib.snowWalk, true, 50, 70, 1)),
            new CameraPairSound(camObstacle3, camTempleOutside, new Sound(AudioLib.snowRockWalk, true, 50f, 70f, 1f)),
            new CameraPairSound(camTempleOutside, camBonePuzzle, new Sound(AudioLib.snowWalk, true, 50, 70, 1)),
            new CameraPairSound(camBonePuzzle, camBone1, new Sound(AudioLib.snowWalk, true, 50, 70, 1)),
            new CameraPairSound(camBone1, camBone2, new Sound(AudioLib.snowWalk, true, 50, 70, 1)),
            new CameraPairSound(camBone2, camTempleDoor, new Sound(AudioLib.snowWalk, true, 50, 70, 1)),
            new CameraPairSound(camBonePuzzle, camMover1, new Sound(AudioLib.snowWalk, true, 50, 70, 1)),
            new CameraPairSound(camMover1, camMover2, new Sound(AudioLib.snowWalk, true, 50, 70, 1)),
            new CameraPairSound(camMover2, camMover3, new Sound(AudioLib.snowWalk, true, 50, 70, 1)),
            new CameraPairSound(camMover3, camTempleInside, new Sound(AudioLib.snowWalk, true, 50, 70, 1)),
            new CameraPairSound(camMover2, camTempleDoor, new Sound(AudioLib.snowWalk, true, 50, 70, 1)),
            new CameraPairSound(camMover1, camBone2, new Sound(AudioLib.snowWalk, true, 50, 70, 1)),
            new CameraPairSound(camTempleDoor, camTempleInside, new Sound(AudioLib.snowWalk, true, 50, 70, 1)),
            new CameraPairSound(camTempleInside, camPortal, new Sound(AudioLib.snowWalk, true, 50, 70, 1))
        });


    }

    public static void processEvent(InteractionEventType type)
    {
        // Every event goes to all three puzzles first, so their selection, links and solved flags
        // are current before the level checks below read them.
        buttonConnectPuzzle1.process(type);
        buttonConnectPuzzle2.process(type);
        buttonConnectPuzzle3.process(type);

        if (type == InteractionEventType.Update)
        {
            // 28 is C(8,2) and 55 is C(11,2), the number of distinct pairs among puzzle 2's eight
            // and puzzle 3's eleven buttons. The toggle never doubles a link and a button cannot
            // link to itself, so these counts mean every possible pair is linked. The camera cut
            // and note3 unlock run only when stampNow returns true.
            if (buttonConnectPuzzle2.connectedPairCount() == 28 || buttonConnectPuzzle3.connectedPairCount() == 55)
            {
                if (note3Hider.stampNow(1f, 0f, false))
                {
                    CameraControls.showActionCamera(camTempleDoor, 2f, 0f, 0.5f);
                    note3.usable = true;
                }
            }

            // A hint door opens once its puzzle reports solved. The doors for puzzles 1 and 2 are
            // guarded by wasStamped, while puzzle 3's door is stamped on every Update while that
            // puzzle is solved.
            if (buttonConnectPuzzle1.isSolved() && !p1hintDoor.wasStamped())
            {
                p1hintDoor.stampNow();
            }
            if (buttonConnectPuzzle2.isSolved() && !p2hintDoor.wasStamped())
            {
                p2hintDoor.stampNow();
            }
            if (buttonConnectPuzzle3.isSolved())
            {
                p3hintDoor.stampNow();
            }

            // A column counts as ready only when it is not being dragged, has settled, and sits at
            // its columnCorrect hotspot; one failing column keeps the door shut.
            bool allColumnsReady = true;
            for (int i = 0; i < columnList.Length; i++)
            {
                if (!columnList[i].focused)
                {
                    // A released column keeps easing toward the hotspot chosen by
                    // pickHotspotIndex, stepping 2 × deltaTime per frame.
                    int hotspotIndex = columnList[i].pickHotspotIndex(Level53.hotspot4);
                    columnList[i].moveTowardsHotspot(Level53.hotspot4[hotspotIndex], LevelTime.deltaTime * (2f));

                    if (hotspotIndex != columnCorrect[i] || columnList[i].isAnimating())
                    {
                        allColumnsReady = false;
                    }
                }
                else
                {
                    allColumnsReady = false;
                }
            }

            // Checked on every Update, but wasStamped limits the camera cut, the door and the
            // quest to the first time all columns line up.
            if (allColumnsReady && !templeDoor.wasStamped())
            {
                CameraControls.showActionCamera(camTempleDoorAction, 1.5f, 0.25f, 0.5f);
                templeDoor.stampNow(1f, 0.5f, false);
                LevelBase.solveQuest("OpenPortalGate");
            }
        }

        if (type == InteractionEventType.Click || type == InteractionEventType.DragEnd)
        {
            // Click applies drag offsets without committing; only DragEnd passes commit, and the
            // handle checks compare commited against 0.75.
            bool commit = type == InteractionEventType.DragEnd;

            // A handle moves only after its hint door has been stamped and has finished animating.
            // It follows horizontal drag at half scale with the sign inverted.
            if (p1handle.focused && p1hintDoor.wasStamped() && !p1hintDoor.isAnimating())
            {
                p1handle.stateOffset(-CameraControls.difference.x * 0.5f, commit);
                // Crossing 0.75 fires once: the handle is stamped, the bones move, a cut to the
                // action camera plays, the handle is disabled and the next zoom point becomes
                // usable.
                if (p1handle.commited > 0.75f && !p1handle.wasStamped())
                {
                    p1handle.stampNow(1f, 0f, false);
                    bone11.stampNow(1f, 0.5f, false);
                    bone12.stampNow(1f, 0.5f, false);
                    snowRov1.stampNow(1f, 0.6f, false);
                    snowRov2.stampNow(1f, 0.6f, false);
                    CameraControls.showActionCamera(camP1Action, 2f, 0f, 0.5f);
                    p1handle.usable = false;
                    obstacle2Zoom.usable = true;
                    LevelBase.solveQuest("FinishPuzzle1AndMoveBones");
                }
            }

            if (p2handle.focused && p2hintDoor.wasStamped() && !p2hintDoor.isAnimating())
            {
                p2handle.stateOffset(-CameraControls.difference.x * 0.5f, commit);
                if (p2handle.commited > 0.75f && !p2handle.wasStamped())
                {
                    p2handle.stampNow(1f, 0f, false);
                    // The bones of puzzles 2 and 3 are stamped with -1, back from the state 1 set
                    // in init, whereas puzzle 1's bones are stamped forward.
                    bone21.stampNow(-1f, 0.5f, false);
                    bone22.stampNow(-1f, 0.5f, false);
                    CameraControls.showActionCamera(camP2Action, 2f, 0f, 0.5f);
                    p2handle.usable = false;
                    obstacle3Zoom.usable = true;
                    LevelBase.solveQuest("FinishPuzzle2AndMoveBones");
                }
            }

            if (p3handle.focused && p3hintDoor.wasStamped() && !p3hintDoor.isAnimating())
            {
                p3handle.stateOffset(-CameraControls.difference.x * 0.5f, commit);
                if (p3handle.commited > 0.75f && !p3handle.wasStamped())
                {
                    p3handle.stampNow(1f, 0f, false);
                    bone31.stampNow(-1f, 0.5f, false);
                    bone32.stampNow(-1f, 0.5f, false);
                    CameraControls.showActionCamera(camP3Action, 2f, 0f, 0.5f);
                    p3handle.usable = false;
                    templeOutsideZoom.usable = true;
                    LevelBase.solveQuest("FinishPuzzle3AndMoveBones");
                }
            }

            for (int j = 0; j < columnList.Length; j++)
            {
                if (columnList[j].focused)
                {
                    // Columns follow vertical drag at 0.3 scale, inverted; the Update branch snaps
                    // them once released.
                    columnList[j].stateOffset(-CameraControls.difference.y * 0.3f, commit);
                }
            }
        }

        if (type == InteractionEventType.Up)
        {
            // Up on a zoom hotspot moves the camera there, passing along any via elements given
            // for that target.
            if (mawZoom.focused) CameraControls.pushCamera(camMaw, camMawVia1, 1f, false, false, float.NaN);
            if (p1Zoom.focused) CameraControls.pushCamera(camP1, camP1Via1, 0.5f, false, false, float.NaN);
            if (obstacle2Zoom.focused) CameraControls.pushCamera(camObstacle2, new Element[] { camObstacle2Via1, camObstacle2Via2 }, 1.2f, false, false, false, float.NaN);
            if (p2Zoom.focused) CameraControls.pushCamera(camP2, null, 1f, false, false, float.NaN);
            if (obstacle3Zoom.focused) CameraControls.pushCamera(camObstacle3, null, 1.4f, false, false, float.NaN);
            if (p3Zoom.focused) CameraControls.pushCamera(camP3, null, 1.1f, false, false, float.NaN);
            if (templeOutsideZoom.focused) CameraControls.pushCamera(camTempleOutside, new Element[] { camTempleOutsideVia1 }, 1.6f, false, false, false, float.NaN);
            if (bonePuzzleZoom.focused) CameraControls.pushCamera(camBonePuzzle, null, 1f, false, false, float.NaN);
            // The temple interior is reachable only after templeDoor has been stamped by the
            // column check.
            if (templeInsideZoom.focused && LevelBase53.templeDoor.wasStamped()) CameraControls.pushCamera(camTempleInside, null, 1.6f, false, false, float.NaN);
            if (portalZoom.focused) CameraControls.pushCamera(camPortal, null, 1.7f, false, false, float.NaN);

            if (column1MoveZoom.focused) CameraControls.pushCamera(camMover1, null, 1.5f, false, false, float.NaN);
            if (column1MidZoom.focused) CameraControls.pushCamera(camBone1, null, 1.5f, false, false, float.NaN);
            if (column2MoveZoom.focused) CameraControls.pushCamera(camMover2, null, 1.5f, false, false, float.NaN);
            if (column2MidZoom.focused) CameraControls.pushCamera(camBone2, null, 1.5f, false, false, float.NaN);
            if (column3MoveZoom.focused) CameraControls.pushCamera(camMover3, null, 1.5f, false, false, float.NaN);
            if (column3MidZoom.focused) CameraControls.pushCamera(camTempleDoor, null, 1.5f, false, false, float.NaN);

            if (keyPickup.focused)
            {
                // Picking up the key adds PortalKey to the inventory and completes GetKey.
                CameraControls.takeItem<Level53.Items>(Level53.Items.PortalKey);
                LevelBase.solveQuest("GetKey");
            }

            if (explodeBones.focused)
            {
                // The bone pile hotspot stamps its three explode elements and is then hidden.
                explode3.stampNow(1f, 0f, false);
                explode2.stampNow(1f, 0f, false);
                explode1.stampNow(1f, 0f, false);
                explodeBones.visible = false;

            }

            // Finishing requires portalKeyPlaced to be visible, and only the key placement below
            // makes it visible.
            if (portalGate.focused && portalKeyPlaced.visible)
            {
                CameraControls.finishLevel(camPortalFinish);
            }

            // Placing the key needs PortalKey in use and placeKey focused. It shows the placed key
            // and zadnji, consumes the item, activates the portal effect and completes UseKey.
            if (LevelBase.usingItem((int)Level53.Items.PortalKey) && placeKey.focused)
            {
                portalKeyPlaced.visible = true;
                CameraControls.removeUsedItem();
                zadnji.visible = true;
                portalEffect.SetActive(true);
                LevelBase.solveQuest("UseKey");
            }

        }



    }

}
