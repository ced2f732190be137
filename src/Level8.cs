/*
 * Drives one puzzle level. It sets up the scene's elements, sounds and cameras, then reacts to tap
 * and per-frame events to run two rings of rotating stones, two sets of four turning pieces that
 * release small ball lasers, four front lasers and a chain of keys that ends at the portal. All
 * state lives in static fields shared by load, save, init and processEvent, and init is the
 * routine that builds the element arrays and resets the timestamps to -1. load and save stream the
 * same fields in the same order, so a change to one needs the same change to the other. Each stage
 * unlocks the next through usable and visible flags, and through timestamp fields that delay a
 * reveal by a fixed wait.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using static LevelBase;
using static LevelBase8;

public class Level8 : LevelBase8
{
    #region SetOnLoadElements

    /// <summary>
    /// Quest identifiers passed to initQuests. processEvent marks each one solved by passing the
    /// same string to solveQuest, so a renamed entry must also be renamed at its solveQuest call.
    /// </summary>
    private static readonly string[] quests = {
        "SolvePipes1",
        "SolvePipes2",
        "GetScrew",
        "LeftRotationLaser",
        "RightRotationLaser",
        "LaserSnake",
        "LaserRocket",
        "LaserHang",
        "GetKey",
        "PlaceKey",
    };

    /// <summary>
    /// Six hotspots from regularHotspots, filled in init. setNextHotspot6 reads them to pick the
    /// next stop for every rotating element.
    /// </summary>
    private static Hotspot[] hotspots6;

    /// <summary>
    /// firstRot and secondRot hold the stones of the first and second ring. p1 and p2 hold the four
    /// turning pieces whose alignment reveals the left and right ball laser. init builds each
    /// array, and load rebuilds each one from the stream.
    /// </summary>
    private static Element[] firstRot;
    private static Element[] secondRot;
    private static Element[] p1;
    private static Element[] p2;

    /// <summary>
    /// Inventory items, in the same order as the offsets and item elements given to initItems in
    /// init.
    /// </summary>
    private enum Items
    {
        Key,
        Shelfkey,
    }

    /// <summary>
    /// Names for the values 1 to 4 stored in leftHit and rightHit. A value selects which front
    /// laser a matching pair of hits turns on, and None (0) means no detector is hit.
    /// </summary>
    private enum LaserHit
    {
        None,
        First,
        Second,
        Third,
        Fourth,
    }

    /// <summary>
    /// Which detector the left ball laser is on: 1 to 4 for l1 to l4, and 0 for none. It lets
    /// processEvent stamp a detector when a hit starts and stamp it back when the hit ends.
    /// </summary>
    private static int leftHit;
    /// <summary>
    /// Which detector the right ball laser is on, coded so it can equal leftHit: r3 gives 1, r4
    /// gives 2, r2 gives 3, r1 gives 4, and 0 means none.
    /// </summary>
    private static int rightHit;

    /// <summary>
    /// Restores level state from a stream written by save. For each element array it reads a count,
    /// then that many elements, then the two hit codes, then the six timestamps. Reads must follow
    /// save's order exactly, since the stream holds no field names.
    /// </summary>
    public static void load(BinaryReader reader)
    {
        firstRot = new Element[reader.ReadInt32()];
        for (int i = 0; i < firstRot.Length; i++)
        {
            firstRot[i] = CameraControls.readElement(reader);
        }

        secondRot = new Element[reader.ReadInt32()];
        for (int i = 0; i < secondRot.Length; i++)
        {
            secondRot[i] = CameraControls.readElement(reader);
        }

        p1 = new Element[reader.ReadInt32()];
        for (int i = 0; i < p1.Length; i++)
        {
            p1[i] = CameraControls.readElement(reader);
        }

        p2 = new Element[reader.ReadInt32()];
        for (int i = 0; i < p2.Length; i++)
        {
            p2[i] = CameraControls.readElement(reader);
        }

        leftHit = reader.ReadInt32();
        rightHit = reader.ReadInt32();

        dFirstGate = reader.ReadSingle();
        dSecondGate = reader.ReadSingle();
        dLeftLaser = reader.ReadSingle();
        dRightLaser = reader.ReadSingle();
        dFrontLasers = reader.ReadSingle();
        dPortalKeyholeCover = reader.ReadSingle();
    }

    /// <summary>
    /// Writes the state that load reads back, in the same order. It reads the Length of all four
    /// arrays, so init or load must have filled them first.
    /// </summary>
    public static void save(BinaryWriter writer)
    {
        writer.Write(firstRot.Length);
        for (int i = 0; i < firstRot.Length; i++)
        {
            CameraControls.writeElement(writer, firstRot[i]);
        }

        writer.Write(secondRot.Length);
        for (int i = 0; i < secondRot.Length; i++)
        {
            CameraControls.writeElement(writer, secondRot[i]);
        }

        writer.Write(p1.Length);
        for (int i = 0; i < p1.Length; i++)
        {
            CameraControls.writeElement(writer, p1[i]);
        }

        writer.Write(p2.Length);
        for (int i = 0; i < p2.Length; i++)
        {
            CameraControls.writeElement(writer, p2[i]);
        }

        writer.Write(leftHit);
        writer.Write(rightHit);

        writer.Write(dFirstGate);
        writer.Write(dSecondGate);
        writer.Write(dLeftLaser);
        writer.Write(dRightLaser);
        writer.Write(dFrontLasers);
        writer.Write(dPortalKeyholeCover);
    }

    #endregion

    #region TimeStamp

    /// <summary>
    /// Timestamps for the delayed reveals, where -1 means not started. init sets each to -1.
    /// processEvent calls stampTimer on dFirstGate, dSecondGate, dLeftLaser and dRightLaser only
    /// while they still hold -1, so each of those four stages starts once. waitForTimer takes these
    /// fields by ref, together with a delay.
    /// </summary>
    private static float dFirstGate;
    private static float dSecondGate;
    private static float dLeftLaser;
    private static float dRightLaser;
    private static float dFrontLasers;
    private static float dPortalKeyholeCover;

    #endregion

    #region AfterLoad

    /// <summary>
    /// Sets up the level: items, quests, default flags, the start value of every rotating element,
    /// cameras, portal particles and sounds. Pushing the main camera is its last step.
    /// </summary>
    public static void init()
    {
        CameraControls.cameraDistanceThreshold = 80f;
        initLevel();
        // Offsets and item elements are listed in Items order, Key first and Shelfkey second.
        LevelBase.initItems(typeof(Items), new ItemTransformOffset[]
            {
                new ItemTransformOffset(0f, 0f, 0f, 165.1f, 127.2f, 42.8f, 25f),
                new ItemTransformOffset(-0.01f, -0.15f, 0f, -83.3f, 502.2f, 0f, 26f)
            }, item_chestKeyFloor,
            item_shelfKey);
        LevelBase.initQuests(quests, quests);

        #region Set.Default.Props

        camMain.cameraType = CameraType.LookX50;

        camFinalRing.cameraType = camStepsSecondRing.cameraType = camSecondRingPuzzle.cameraType =
            CameraType.LookX55;

        // Start state: the portal view, the floor key and the portal cover keyhole are locked. The
        // ball lasers and three of the front lasers are hidden, and the views past the first ring
        // stay locked until the ring puzzles open them.
        portalZoom.usable = item_chestKeyFloor.usable = portalCoverKeyhole.usable = false;
        smallBallLaserLeft.visible = smallBallLaserRight.visible = false;
        laserFirst.visible = laserThird.visible = laserFourth.visible = false;
        stepsSecondRingZoom.usable = finalRingZoom.usable = false;

        #endregion

        hotspots6 = LevelBase.regularHotspots(6);

        // The first ring's seven stones. processEvent counts this ring solved only when every
        // stone has current 0.
        firstRot = new[] {gateFirstRot_1, gateFirstRot_2, gateFirstRot_3, gateFirstRot_4, gateFirstRot_5, gateFirstRot_6, gateFirstRot_7};

        foreach (Element element in firstRot)
        {
            CameraControls.setElementAxis(element, Vector3.up, RepeatMode.Repeat);
        }

        // No stone starts at 0, so the ring does not start solved. commited, current and target
        // are set alike, so the animation loop has nothing to move at start.
        gateFirstRot_1.commited = gateFirstRot_1.current = gateFirstRot_1.target = 0.5f;
        gateFirstRot_2.commited = gateFirstRot_2.current = gateFirstRot_2.target = 0.33f;
        gateFirstRot_3.commited = gateFirstRot_3.current = gateFirstRot_3.target = 0.5f;
        gateFirstRot_4.commited = gateFirstRot_4.current = gateFirstRot_4.target = 0.66f;
        gateFirstRot_5.commited = gateFirstRot_5.current = gateFirstRot_5.target = 0.83f;
        gateFirstRot_6.commited = gateFirstRot_6.current = gateFirstRot_6.target = 0.66f;
        gateFirstRot_7.commited = gateFirstRot_7.current = gateFirstRot_7.target = 0.33f;

        // Detector elements. processEvent stamps a detector with 2 when a ball laser starts
        // hitting it, and with -2 when that hit ends.
        l1.animateMaterialTo = -1f;
        l2.animateMaterialTo = -1f;
        l3.animateMaterialTo = -1f;
        l4.animateMaterialTo = -1f;

        r1.animateMaterialTo = -1f;
        r2.animateMaterialTo = -1f;
        r3.animateMaterialTo = -1f;
        r4.animateMaterialTo = -1f;

        smallBallLaserLeft.laserMaxLength = 10000f;
        smallBallLaserRight.laserMaxLength = 10000f;

        // Both ball cameras orbit their ball within min and max X and Y limits. The right camera
        // allows a narrower X range (140 to 225) than the left one (140 to 250).
        camLeftBall.cameraType = CameraType.LookCraneFree;
        camLeftBall.cameraCrane = smallBallLeft;
        camLeftBall.cameraMinX = 140f;
        camLeftBall.cameraMaxX = 250f;
        camLeftBall.cameraMinY = 290f;
        camLeftBall.cameraMaxY = 355f;

        camRightBall.cameraType = CameraType.LookCraneFree;
        camRightBall.cameraCrane = smallBallRight;
        camRightBall.cameraMinX = 140f;
        camRightBall.cameraMaxX = 225f;
        camRightBall.cameraMinY = 290f;
        camRightBall.cameraMaxY = 355f;

        // The second ring's twenty stones. Whether the ring is solved is decided per stone by
        // checkIfSecondRotElementInGoodPlace.
        secondRot = new[]
        {
            gateSecondRot_1, gateSecondRot_2, gateSecondRot_3, gateSecondRot_4, gateSecondRot_5, gateSecondRot_6,
            gateSecondRot_7, gateSecondRot_8, gateSecondRot_9, gateSecondRot_10, gateSecondRot_11, gateSecondRot_12,
            gateSecondRot_13, gateSecondRot_14, gateSecondRot_15, gateSecondRot_16, gateSecondRot_17, gateSecondRot_18,
            gateSecondRot_19, gateSecondRot_20
        };

        foreach (Element element in secondRot)
        {
            CameraControls.setElementAxis(element, Vector3.right, RepeatMode.Repeat);
        }

        // Start values for the second ring; none of them is 0.
        gateSecondRot_1.commited = gateSecondRot_1.current = gateSecondRot_1.target = 0.5f;
        gateSecondRot_2.commited = gateSecondRot_2.current = gateSecondRot_2.target = 0.33f;
        gateSecondRot_3.commited = gateSecondRot_3.current = gateSecondRot_3.target = 0.5f;
        gateSecondRot_4.commited = gateSecondRot_4.current = gateSecondRot_4.target = 0.66f;
        gateSecondRot_5.commited = gateSecondRot_5.current = gateSecondRot_5.target = 0.83f;
        gateSecondRot_6.commited = gateSecondRot_6.current = gateSecondRot_6.target = 0.66f;
        gateSecondRot_7.commited = gateSecondRot_7.current = gateSecondRot_7.target = 0.33f;
        gateSecondRot_8.commited = gateSecondRot_8.current = gateSecondRot_8.target = 0.5f;
        gateSecondRot_9.commited = gateSecondRot_9.current = gateSecondRot_9.target = 0.33f;
        gateSecondRot_10.commited = gateSecondRot_10.current = gateSecondRot_10.target = 0.5f;
        gateSecondRot_11.commited = gateSecondRot_11.current = gateSecondRot_11.target = 0.66f;
        gateSecondRot_12.commited = gateSecondRot_12.current = gateSecondRot_12.target = 0.83f;
        gateSecondRot_13.commited = gateSecondRot_13.current = gateSecondRot_13.target = 0.66f;
        gateSecondRot_14.commited = gateSecondRot_14.current = gateSecondRot_14.target = 0.33f;
        gateSecondRot_15.commited = gateSecondRot_15.current = gateSecondRot_15.target = 0.33f;
        gateSecondRot_16.commited = gateSecondRot_16.current = gateSecondRot_16.target = 0.5f;
        gateSecondRot_17.commited = gateSecondRot_17.current = gateSecondRot_17.target = 0.66f;
        gateSecondRot_18.commited = gateSecondRot_18.current = gateSecondRot_18.target = 0.83f;
        gateSecondRot_19.commited = gateSecondRot_19.current = gateSecondRot_19.target = 0.66f;
        gateSecondRot_20.commited = gateSecondRot_20.current = gateSecondRot_20.target = 0.33f;

        // Four pieces for the left ball laser here, and four for the right below, all turning
        // about the forward axis. A set counts as solved when all four pieces agree, not when they
        // reach one particular value.
        p1 = new[] {p1c1, p1c2, p1c3, p1c4};

        foreach (Element element in p1)
        {
            CameraControls.setElementAxis(element, Vector3.forward, RepeatMode.Repeat);
        }

        // p1 and p2 start at the same mixed values, so neither set starts aligned.
        p1[0].commited = p1[0].current = p1[0].target = 0.5f;
        p1[1].commited = p1[1].current = p1[1].target = 0.33f;
        p1[2].commited = p1[2].current = p1[2].target = 0.5f;
        p1[3].commited = p1[3].current = p1[3].target = 0.66f;

        p2 = new[] {p2c1, p2c2, p2c3, p2c4};

        foreach (Element element in p2)
        {
            CameraControls.setElementAxis(element, Vector3.forward, RepeatMode.Repeat);
        }

        p2[0].commited = p2[0].current = p2[0].target = 0.5f;
        p2[1].commited = p2[1].current = p2[1].target = 0.33f;
        p2[2].commited = p2[2].current = p2[2].target = 0.5f;
        p2[3].commited = p2[3].current = p2[3].target = 0.66f;

        dFirstGate = -1f;
        dSecondGate = -1f;
        dLeftLaser = -1f;
        dRightLaser = -1f;
        dFrontLasers = -1f;
        dPortalKeyholeCover = -1f;

        // Neither ball laser starts on a detector.
        leftHit = 0;
        rightHit = 0;

        // The portal particles are parented to the portal energy element, keeping their local
        // transform. They stay hidden until the chest key is placed.
        LevelBase.portalParticles = (GameObject) Object.Instantiate(Resources.Load("PortalParticles"));
        LevelBase.portalParticles.transform.SetParent(portalEnergy.gameObject.transform, false);
        LevelBase.portalParticles.SetActive(false);

        chestKey.visible = false;
        portalEnergy.visible = false;
        portal.usable = false;

        chestKey.soundActivate = new Sound(AudioLib.gateStoneInsert);
        portal.soundLoop = new Sound(AudioLib.portalAmbience, true);
        portalEnergy.soundActivate = new Sound(AudioLib.portalOpen);

        foreach (var element in gateFirstRot_List)
        {
            element.soundSlide = new Sound(AudioLib.stoneClickLong, true);
        }

        foreach (var element in gateSecondRot_List)
        {
            element.soundSlide = new Sound(AudioLib.stoneClickLong, true);
        }

        // laserSecond gets a loop sound and no activate sound. The other three front lasers get
        // activate sounds, and init hides them at start.
        r1l1.soundLoop = new Sound(AudioLib.laserLoop, true, 70f, 80f, 0.8f);
        r2l1.soundLoop = new Sound(AudioLib.laserLoop, true, 90f, 100f, 0.8f);
        laserSecond.soundLoop = new Sound(AudioLib.laserLoop, true, 100f, 110f, 0.7f);

        laserFirst.soundActivate = new Sound(AudioLib.laserTurnOn, false, 50f, 150f, 1f);
        laserThird.soundActivate = new Sound(AudioLib.laserTurnOn, false, 50f, 150f, 1f);
        laserFourth.soundActivate = new Sound(AudioLib.laserTurnOn, false, 50f, 150f, 1f);

        smallBallLaserLeft.soundActivate = new Sound(AudioLib.laserTurnOn, 0.7f);
        smallBallLaserLeft.soundLoop = new Sound(AudioLib.laserLoop, true, 70f, 80f, 0.8f);

        smallBallLaserRight.soundActivate = new Sound(AudioLib.laserTurnOn, 0.7f);
        smallBallLaserRight.soundLoop = new Sound(AudioLib.laserLoop, true, 70f, 80f, 0.8f);

        foreach (var element in p1cList)
        {
            element.soundSlide = new Sound(AudioLib.stoneCaseSlide, true, 50f, 70f, 0.8f);
        }

        foreach (var element in p2cList)
        {
            element.soundSlide = new Sound(AudioLib.stoneCaseSlide, true, 50f, 70f, 0.8f);
        }

        shelfCover.soundSlide = new Sound(AudioLib.stoneCaseSlide, true);
        portalCover.soundSlide = new Sound(AudioLib.stoneCaseSlide, true);
        portalKeyholeCoverCover.soundSlide = new Sound(AudioLib.stoneCaseSlide, true);
        item_shelfKey.soundActivate = new Sound(AudioLib.stoneScrew);

        foreach (var element in lList)
        {
            element.soundActivate = new Sound(AudioLib.laserDetect, false, 50f, 250f, 1f);
        }

        foreach (var element in rList)
        {
            element.soundActivate = new Sound(AudioLib.laserDetect, false, 50f, 250f, 1f);
        }

        noteRock.soundActivate = new Sound(AudioLib.stoneDrop);

        flap.soundSlide = new Sound(AudioLib.stoneCaseSlide, 0.6f);

        // Movement sounds for travel between camera pairs. The first entry pairs a null start
        // camera with camMain.
        LevelBase.initMovementSounds(new[]
        {
            new CameraPairSound(null, camMain, new Sound(AudioLib.sandStoneWalk, true)),
            new CameraPairSound(camMain, camFirstRingPuzzle, new Sound(AudioLib.sandStoneRun, true)),
            new CameraPairSound(camMain, camShelf, new Sound(AudioLib.sandStoneRun, true)),
            new CameraPairSound(camMain, camStepsSecondRing, new Sound(AudioLib.sandStoneRun, true)),
            new CameraPairSound(camStepsSecondRing, camSecondRingPuzzle, new Sound(AudioLib.stoneWalk, true)),
            new CameraPairSound(camStepsSecondRing, camFinalRing, new Sound(AudioLib.stoneRun, true)),
            new CameraPairSound(camFinalRing, camFinalRingPuzzleRight, new Sound(AudioLib.stoneWalk, true)),
            new CameraPairSound(camFinalRing, camFinalRingPuzzleLeft, new Sound(AudioLib.stoneWalk, true)),
            new CameraPairSound(camFinalRing, camRightBall, new Sound(AudioLib.stoneRun, true)),
            new CameraPairSound(camFinalRing, camLeftBall, new Sound(AudioLib.stoneRun, true)),
            new CameraPairSound(camFinalRing, camDiamond, new Sound(AudioLib.stoneWalk, true)),
            new CameraPairSound(camDiamond, camPortal, new Sound(AudioLib.stoneWalk, true)),
        });

        CameraControls.pushCamera(camMain);
    }

    #endregion

    #region EventsMethod

    /// <summary>
    /// Handles one input event. The Up case handles taps: zooms, item pickup and use, and stepping
    /// rotating elements. The Update case tracks the ball lasers, compares their hit codes and
    /// animates the first ring. The code after the switch runs on every call, whatever the type: it
    /// animates the second ring and both turner sets, checks whether they are solved, and fires the
    /// timed reveals.
    /// </summary>
    public static void processEvent(InteractionEventType type)
    {
        switch (type)
        {
            case InteractionEventType.Up:
            {
                if (noteRock.focused)
                {
                    stampNow(noteRock);
                }

                if (firstRingPuzzleZoom.focused)
                {
                    CameraControls.pushCamera(camFirstRingPuzzle);
                }

                if (shelfZoom.focused)
                {
                    CameraControls.pushCamera(camShelf);
                }

                if (stepsSecondRingZoom.focused)
                {
                    CameraControls.pushCamera(camStepsSecondRing);
                }

                if (secondRingPuzzleZoom.focused)
                {
                    CameraControls.pushCamera(camSecondRingPuzzle);
                }

                if (finalRingZoom.focused)
                {
                    CameraControls.pushCamera(camFinalRing);
                }

                if (finalRingPuzzleLeftZoom.focused)
                {
                    CameraControls.pushCamera(camFinalRingPuzzleLeft);
                }

                if (finalRingPuzzleRightZoom.focused)
                {
                    CameraControls.pushCamera(camFinalRingPuzzleRight);
                }

                if (rightBallZoom.focused)
                {
                    CameraControls.pushCamera(camRightBall);
                }

                if (leftBallZoom.focused)
                {
                    CameraControls.pushCamera(camLeftBall);
                }

                if (diamondZoom.focused)
                {
                    CameraControls.pushCamera(camDiamond);
                }

                if (portalZoom.focused)
                {
                    CameraControls.pushCamera(camPortal, camPortalVia);
                }

                // The shelf key opens whichever cover it is placed in. Taking it back closes any
                // cover that is more than 0.9 open, locks what that cover guarded and makes its
                // keyhole usable again. This lets the key move between the shelf and the portal
                // cover.
                if (item_shelfKey.focused)
                {
                    if (shelfCover.current > 0.9f)
                    {
                        stampNow(shelfCover, -1f);
                        shelfKeyhole.usable = true;
                        item_chestKeyFloor.usable = false;
                    }

                    if (portalCover.current > 0.9f)
                    {
                        stampNow(portalCover, -1f);
                        portalCoverKeyhole.usable = true;
                        portalZoom.usable = false;
                    }

                    // GetScrew is solved only when takeItem reports success.
                    if (CameraControls.takeItem<Items>(Items.Shelfkey, true, true))
                    {
                        LevelBase.solveQuest("GetScrew");
                    }
                }

                // The floor key can be focused only after the shelf key is placed, because only
                // that step makes item_chestKeyFloor usable.
                if (item_chestKeyFloor.focused)
                {
                    CameraControls.takeItem<Items>(Items.Key, true, true);
                    LevelBase.solveQuest("GetKey");
                }

                // Using the shelf key on the shelf keyhole spends the item and opens the shelf
                // cover. It leaves the key model standing in the keyhole, where tapping it takes
                // the key back.
                if (usingItem((int) Items.Shelfkey) && shelfKeyhole.hit)
                {
                    CameraControls.removeUsedItem();
                    stampNow(shelfCover);
                    // Copying the keyhole's transform places the key model in the keyhole.
                    item_shelfKey.gameObject.transform.position = shelfKeyhole.gameObject.transform.position;
                    item_shelfKey.gameObject.transform.rotation = shelfKeyhole.gameObject.transform.rotation;
                    item_shelfKey.gameObject.transform.localScale = shelfKeyhole.gameObject.transform.localScale;
                    item_shelfKey.visible = item_shelfKey.usable = item_chestKeyFloor.usable = true;
                    shelfKeyhole.usable = false;
                }

                // The same steps for the portal cover, where placing the key unlocks the portal
                // view. portalCoverKeyhole first becomes usable only after all four front lasers
                // are lit and the delayed cover step has run.
                if (usingItem((int) Items.Shelfkey) && portalCoverKeyhole.hit)
                {
                    CameraControls.removeUsedItem();
                    stampNow(portalCover);
                    item_shelfKey.gameObject.transform.position = portalCoverKeyhole.gameObject.transform.position;
                    item_shelfKey.gameObject.transform.rotation = portalCoverKeyhole.gameObject.transform.rotation;
                    item_shelfKey.gameObject.transform.localScale = shelfKeyhole.gameObject.transform.localScale;
                    item_shelfKey.visible = item_shelfKey.usable = portalZoom.usable = true;
                    portalCoverKeyhole.usable = false;
                }

                // Tapping the portal ends the level through camThroughPortal and mutes the
                // portal's ambient loop.
                if (portal.focused)
                {
                    CameraControls.finishLevel(camThroughPortal);
                    portal.soundLoop.source.mute = true;
                }

                // Placing the chest key counts only when stampNow on chestKey reports true. The
                // portal then opens, placeKey is locked so the step cannot repeat, and the
                // particles are shown if they exist.
                if (usingItem((int) Items.Key) && placeKey.hit)
                {
                    if (stampNow(chestKey, 2f))
                    {
                        portal.usable = true;
                        placeKey.usable = false;
                        CameraControls.removeUsedItem();
                        chestKey.visible = true;
                        portalEnergy.visible = true;
                        if (LevelBase.portalParticles)
                        {
                            LevelBase.portalParticles.SetActive(true);
                        }

                        LevelBase.solveQuest("PlaceKey");
                    }
                }

                // A tapped rotating element steps to its next stop only when it is usable and at
                // rest (current equals target), so taps during a turn are ignored. All four loops
                // share setNextHotspot6.
                for (int i = 0; i < firstRot.Length; i++)
                {
                    if (firstRot[i].focused && firstRot[i].usable && firstRot[i].current == firstRot[i].target)
                    {
                        setNextHotspot6(firstRot[i]);
                    }
                }

                for (int i = 0; i < secondRot.Length; i++)
                {
                    if (secondRot[i].focused && secondRot[i].usable && secondRot[i].current == secondRot[i].target)
                    {
                        setNextHotspot6(secondRot[i]);
                    }
                }

                for (int i = 0; i < p1.Length; i++)
                {
                    if (p1[i].focused && p1[i].usable && p1[i].current == p1[i].target)
                    {
                        setNextHotspot6(p1[i]);
                    }
                }

                for (int i = 0; i < p2.Length; i++)
                {
                    if (p2[i].focused && p2[i].usable && p2[i].current == p2[i].target)
                    {
                        setNextHotspot6(p2[i]);
                    }
                }

                break;
            }
            // Per-frame work: track what each ball laser hits, compare the two hit codes, and
            // animate the first ring while its lasers show.
            case InteractionEventType.Update:
            {
                // Left ball laser. A hit on l1 to l4 records that detector's code, and stamps the
                // detector with 2 only if leftHit was 0 before. Leaving all four detectors stamps
                // the last one back with -2 and resets the code to 0. A hit on r2 stamps r2 on
                // every such frame, which the flap check below relies on.
                if (smallBallLaserLeft.visible)
                {
                    if (smallBallLaserLeft.laserHit == r2)
                    {
                        stampNow(r2, 2f);
                    }

                    if (smallBallLaserLeft.laserHit == l1)
                    {
                        if (leftHit == 0)
                        {
                            stampNow(l1, 2f);
                        }

                        leftHit = 1;
                    }
                    else if (smallBallLaserLeft.laserHit == l2)
                    {
                        if (leftHit == 0)
                        {
                            stampNow(l2, 2f);
                        }

                        leftHit = 2;
                    }
                    else if (smallBallLaserLeft.laserHit == l3)
                    {
                        if (leftHit == 0)
                        {
                            stampNow(l3, 2f);
                        }

                        leftHit = 3;
                    }
                    else if (smallBallLaserLeft.laserHit == l4)
                    {
                        if (leftHit == 0)
                        {
                            stampNow(l4, 2f);
                        }

                        leftHit = 4;
                    }
                    else
                    {
                        // The laser is on none of l1 to l4, so the detector it left (known from
                        // last frame's code) is stamped back before the code is cleared.
                        if (leftHit == 1)
                        {
                            stampNow(l1, -2f);
                        }

                        if (leftHit == 2)
                        {
                            stampNow(l2, -2f);
                        }

                        if (leftHit == 3)
                        {
                            stampNow(l3, -2f);
                        }

                        if (leftHit == 4)
                        {
                            stampNow(l4, -2f);
                        }

                        leftHit = 0;
                    }
                }

                // Right ball laser, same pattern. The codes are remapped so r3, r4, r2 and r1 give
                // 1, 2, 3 and 4 and can match the left codes.
                if (smallBallLaserRight.visible)
                {
                    if (smallBallLaserRight.laserHit == r1)
                    {
                        if (rightHit == 0)
                        {
                            stampNow(r1, 2f);
                        }

                        rightHit = 4;
                    }
                    else if (smallBallLaserRight.laserHit == r2)
                    {
                        if (rightHit == 0)
                        {
                            stampNow(r2, 2f);
                        }

                        rightHit = 3;
                    }
                    else if (smallBallLaserRight.laserHit == r3)
                    {
                        if (rightHit == 0)
                        {
                            stampNow(r3, 2f);
                        }

                        rightHit = 1;
                    }
                    else if (smallBallLaserRight.laserHit == r4)
                    {
                        if (rightHit == 0)
                        {
                            stampNow(r4, 2f);
                        }

                        rightHit = 2;
                    }
                    else
                    {
                        if (rightHit == 1)
                        {
                            stampNow(r3, -2f);
                        }

                        if (rightHit == 2)
                        {
                            stampNow(r4, -2f);
                        }

                        // r2 stays stamped while the left laser still hits it, so the right laser
                        // leaving r2 does not undo the left laser's hit there.
                        if (rightHit == 3 && smallBallLaserLeft.laserHit != r2)
                        {
                            stampNow(r2, -2f);
                        }

                        if (rightHit == 4)
                        {
                            stampNow(r1, -2f);
                        }

                        rightHit = 0;
                    }
                }

                // Matching nonzero codes pick a front laser. For example, left on l3 gives 3 and
                // right on r2 gives 3, which selects Third. If that laser is not yet lit,
                // stampTimer is called on dFrontLasers and the final ring camera is shown. This
                // repeats on each frame the match holds while that laser is still off.
                if (rightHit == leftHit && rightHit != ((int) LaserHit.None))
                {
                    bool frontLaserOff = true;

                    switch ((LaserHit) rightHit)
                    {
                        case LaserHit.First:
                            if (laserFirst.visible)
                            {
                                frontLaserOff = false;
                            }

                            break;
                        case LaserHit.Second:
                            if (laserSecond.visible)
                            {
                                frontLaserOff = false;
                            }

                            break;
                        case LaserHit.Third:
                            if (laserThird.visible)
                            {
                                frontLaserOff = false;
                            }

                            break;
                        case LaserHit.Fourth:
                            if (laserFourth.visible)
                            {
                                frontLaserOff = false;
                            }

                            break;
                    }

                    if (frontLaserOff)
                    {
                        LevelBase.stampTimer(ref dFrontLasers);
                        CameraControls.showActionCamera(camFinalRing);
                    }
                }

                // The first ring animates only while r1l1 shows. That stops once the first gate
                // timer hides the ring's lasers.
                if (r1l1.visible)
                {
                    bool solved = true;

                    for (int i = 0; i < firstRot.Length; i++)
                    {
                        // A stone moves toward its target by deltaTime, so one unit per second.
                        // Going from 0.5 to 0.66 takes about 0.16 s.
                        if (firstRot[i].current < firstRot[i].target)
                        {
                            firstRot[i].current += Time.deltaTime;
                        }

                        // On overshoot the stone snaps to its target. A target of 1 means a full
                        // turn, so target, current and commited all wrap to 0. For example,
                        // current 0.99 plus a 0.02 step gives 1.01, which is past 1, so all three
                        // become 0.
                        if (firstRot[i].current > firstRot[i].target)
                        {
                            if (firstRot[i].target != 1f)
                            {
                                firstRot[i].current = firstRot[i].target;
                                firstRot[i].commited = firstRot[i].target;
                            }
                            else
                            {
                                firstRot[i].target = 0f;
                                firstRot[i].current = 0f;
                                firstRot[i].commited = 0f;
                            }
                        }

                        // The first ring is solved only when every stone rests at 0.
                        if (firstRot[i].current != 0f)
                        {
                            solved = false;
                        }
                    }

                    // The -1 check makes this fire once. It starts the gate timer, shows the
                    // ring's action camera, opens the steps to the second ring and solves
                    // SolvePipes1.
                    if (solved && dFirstGate == -1f)
                    {
                        LevelBase.stampTimer(ref dFirstGate);
                        CameraControls.showActionCamera(camActionFirstRing);
                        stepsSecondRingZoom.usable = true;
                        LevelBase.solveQuest("SolvePipes1");
                    }
                }

                break;
            }
        }

        // The second ring animates once the first ring's lasers are hidden, and only while its own
        // lasers show. It uses the same stepping and wrap as the first ring.
        if (!r1l1.visible && r2l1.visible)
        {
            bool solved = true;

            for (int i = 0; i < secondRot.Length; i++)
            {
                if (secondRot[i].current < secondRot[i].target)
                {
                    secondRot[i].current += Time.deltaTime;
                }

                if (secondRot[i].current > secondRot[i].target)
                {
                    if (secondRot[i].target != 1f)
                    {
                        secondRot[i].current = secondRot[i].target;
                        secondRot[i].commited = secondRot[i].target;
                    }
                    else
                    {
                        secondRot[i].target = 0f;
                        secondRot[i].current = 0f;
                        secondRot[i].commited = 0f;
                    }
                }

                // After the first stone out of place, the remaining stones still animate but are
                // no longer checked.
                if (solved)
                {
                    solved = checkIfSecondRotElementInGoodPlace(secondRot[i]);
                }
            }

            // Fires once, unlocking the final ring view and solving SolvePipes2.
            if (solved && dSecondGate == -1f)
            {
                LevelBase.stampTimer(ref dSecondGate);
                CameraControls.showActionCamera(camActionSecondRing);
                finalRingZoom.usable = true;
                LevelBase.solveQuest("SolvePipes2");
            }
        }

        // The left turners animate while the left ball laser is hidden, so showing that laser
        // stops them.
        if (!smallBallLaserLeft.visible)
        {
            for (int i = 0; i < p1.Length; i++)
            {
                if (p1[i].current < p1[i].target)
                {
                    p1[i].current += Time.deltaTime;
                }

                if (p1[i].current > p1[i].target)
                {
                    if (p1[i].target != 1f)
                    {
                        p1[i].current = p1[i].target;
                        p1[i].commited = p1[i].target;
                    }
                    else
                    {
                        p1[i].target = 0f;
                        p1[i].current = 0f;
                        p1[i].commited = 0f;
                    }
                }
            }

            // Solved when all four pieces are close enough to the first piece's value, whatever
            // that value is. The pieces are then locked, and the left ball laser appears once the
            // timer passes.
            if (p1.All(x => LevelBase.closeEnough(x.current, p1[0].current)) && dLeftLaser == -1f)
            {
                LevelBase.stampTimer(ref dLeftLaser);
                p1c1.usable = p1c2.usable = p1c3.usable = p1c4.usable = false;
                CameraControls.showActionCamera(camLeftBall);
                LevelBase.solveQuest("LeftRotationLaser");
            }
        }

        // The right turners mirror the left set, with the same alignment rule, and reveal the
        // right ball laser.
        if (!smallBallLaserRight.visible)
        {
            for (int i = 0; i < p2.Length; i++)
            {
                if (p2[i].current < p2[i].target)
                {
                    p2[i].current += Time.deltaTime;
                }

                if (p2[i].current > p2[i].target)
                {
                    if (p2[i].target != 1f)
                    {
                        p2[i].current = p2[i].target;
                        p2[i].commited = p2[i].target;
                    }
                    else
                    {
                        p2[i].target = 0f;
                        p2[i].current = 0f;
                        p2[i].commited = 0f;
                    }
                }
            }

            if (p2.All(x => LevelBase.closeEnough(x.current, p2[0].current)) && dRightLaser == -1f)
            {
                LevelBase.stampTimer(ref dRightLaser);
                p2c1.usable = p2c2.usable = p2c3.usable = p2c4.usable = false;
                CameraControls.showActionCamera(camRightBall);
                LevelBase.solveQuest("RightRotationLaser");
            }
        }

        // Timed reveals, each acting when waitForTimer reports true for its field and delay.
        // Hiding the first ring's lasers ends the first ring animation and lets the second ring
        // start.
        if (LevelBase.waitForTimer(ref dFirstGate, 1f))
        {
            r1l1.visible = r1l2.visible = r1l3.visible = r1l4.visible = false;
            AudioPlayer.play2D(new Sound(AudioLib.laserTurnOff, 0.7f));
        }

        if (LevelBase.waitForTimer(ref dSecondGate, 1f))
        {
            r2l1.visible = r2l2.visible = r2l3.visible = r2l4.visible = false;
            AudioPlayer.play2D(new Sound(AudioLib.laserTurnOff, 0.7f));
        }

        // The ball lasers appear only after their turner set has been solved. From then on the
        // Update case tracks their hits.
        if (LevelBase.waitForTimer(ref dRightLaser, 1f))
        {
            smallBallLaserRight.visible = true;
        }

        if (LevelBase.waitForTimer(ref dLeftLaser, 1f))
        {
            smallBallLaserLeft.visible = true;
        }

        // Lights the front laser chosen by rightHit at the moment the timer fires, then checks
        // whether all four now show. Each case first checks that its laser is still off. The
        // Second case solves no quest.
        if (LevelBase.waitForTimer(ref dFrontLasers, 1f))
        {
            switch ((LaserHit) rightHit)
            {
                case LaserHit.First:
                    if (!laserFirst.visible)
                    {
                        laserFirst.visible = true;
                        openKeyPillarIfCorrect();
                        LevelBase.solveQuest("LaserSnake");
                    }

                    break;
                case LaserHit.Second:
                    if (!laserSecond.visible)
                    {
                        laserSecond.visible = true;
                        openKeyPillarIfCorrect();
                    }

                    break;
                case LaserHit.Third:
                    if (!laserThird.visible)
                    {
                        laserThird.visible = true;
                        openKeyPillarIfCorrect();
                        LevelBase.solveQuest("LaserRocket");
                    }

                    break;
                case LaserHit.Fourth:
                    if (!laserFourth.visible)
                    {
                        laserFourth.visible = true;
                        openKeyPillarIfCorrect();
                        LevelBase.solveQuest("LaserHang");
                    }

                    break;
            }
        }

        // When both ball lasers hit r2 and stampNow on the flap reports true, note3 becomes usable
        // and the first ring puzzle view is shown.
        if (smallBallLaserLeft.laserHit == r2 && smallBallLaserRight.laserHit == r2 && stampNow(flap, 1f, 0.75f))
        {
            note3.usable = true;
            CameraControls.showActionCamera(camFirstRingPuzzle, 2f, 0.5f);
        }

        // Second half of the opening begun by openKeyPillarIfCorrect: after the 0.5 wait, the key
        // placement cover moves and the portal cover keyhole becomes usable.
        if (LevelBase.waitForTimer(ref dPortalKeyholeCover, 0.5f))
        {
            stampNow(portalKeyPlacementCover);
            portalCoverKeyhole.usable = true;
        }
    }

    #endregion

    #region LaserHit

    /// <summary>
    /// Runs each time a front laser is lit. Once all four show, it moves portalKeyholeCoverCover
    /// and starts dPortalKeyholeCover. The wasStamped check on portalKeyPlacementCover stops this
    /// from starting again once the second step has run.
    /// </summary>
    private static void openKeyPillarIfCorrect()
    {
        if (laserFirst.visible && laserSecond.visible && laserThird.visible && laserFourth.visible &&
            !wasStamped(portalKeyPlacementCover))
        {
            stampNow(portalKeyholeCoverCover);
            LevelBase.stampTimer(ref dPortalKeyholeCover);
        }
    }

    /// <summary>
    /// Checks one second-ring stone by its name. Names ending in 8, 9, 17 or 1 pass at 0 or 0.5,
    /// and every other name passes only at 0. EndsWith("1") also matches any name whose last
    /// character is 1, such as one ending in 11. The comparison is exact, and a resting stone's
    /// current equals its target because the animation loop copies the target into it.
    /// </summary>
    private static bool checkIfSecondRotElementInGoodPlace(Element element)
    {
        if (element.name.EndsWith("8") || element.name.EndsWith("9") || element.name.EndsWith("17") ||
            element.name.EndsWith("1"))
        {
            if (element.current != 0f && element.current != 0.5f)
            {
                return false;
            }
        }
        else
        {
            if (element.current != 0f)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Moves the element to the next of the six regular hotspots. At the last index the target
    /// becomes 1 instead, and the Update loop wraps that to 0. With 6 hotspots, if pickHotspotIndex
    /// returns 4, then next is 5, which is at least Length minus 1, so the target is 1.
    /// </summary>
    private static void setNextHotspot6(Element element)
    {
        int next = pickHotspotIndex(element, hotspots6) + 1;
        if (next >= hotspots6.Length - 1)
        {
            element.target = 1f;
            return;
        }

        element.target = hotspots6[next].position;
    }

    #endregion
}
