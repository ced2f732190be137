/*
 * Runs one puzzle level as a scripted sequence of steps. init finds the particle systems, sets
 * camera types, hides the path and moon-zoom elements, assigns sounds and pushes the first camera.
 * processEvent then handles each interaction event: Down and DragEnd move the focused engine
 * handles and rotors, Up pushes cameras for zoom hotspots and toggles buttons, and Update checks
 * button, handle and rotor arrangements against the fixed index tables to move doors, raise risers
 * and grow the stairs. The fly button starts take-off when the start buttons match a pattern, and
 * a later press starts the landing once doors, risers and rotors are set. All state is static and
 * shared between init and processEvent, so init must run first.
 */
using System.IO;
using UnityEngine;
using static LevelBase59;

public class Level59 : LevelBase59
{
    /// <summary>
    /// Both engine particle systems are stopped in init and started together when take-off begins.
    /// </summary>
    private static ParticleSystem engine1;
    private static ParticleSystem engine2;
    /// <summary>
    /// starDust1 plays from the start of the landing until the moon floor appears. starDust2 is
    /// played from processEvent once world.current passes 0.5 and is stopped when the moon floor
    /// appears.
    /// </summary>
    private static ParticleSystem starDust1;
    private static ParticleSystem starDust2;
    /// <summary>
    /// Stopped in init and played once, when the moon floor is revealed.
    /// </summary>
    private static ParticleSystem kadSletis;
    /// <summary>
    /// wind1 and wind2 are not stopped in init and are stopped when the landing animation ends.
    /// wind3 and wind4 are found under engine object names, stopped in init and played at that same
    /// moment.
    /// </summary>
    private static ParticleSystem wind1;
    private static ParticleSystem wind2;
    private static ParticleSystem wind3;
    private static ParticleSystem wind4;
    private static ParticleSystem wind5;
    /// <summary>
    /// Grows by one fifth of frame time while world.current exceeds 0.5 and is the Color.Lerp
    /// factor for fog and skybox tint. For example, after 2.5 s it is 0.5, halfway to the dark
    /// colour, and Color.Lerp clamps it past 1.
    /// </summary>
    private static float timeCounter;
    /// <summary>
    /// -1 means idle. Take-off sets it to 0, and Update adds LevelTime.deltaTime. Once it passes 20
    /// seconds, Update plays celling2's looping sound and sets the timer back to -1.
    /// </summary>
    private static float f04SoundtrackTimer;

    /// <summary>
    /// Indexes into btnList. The doors close when exactly buttons 0 and 7 are on (current &gt; 0.5)
    /// and every other button is off.
    /// </summary>
    private static readonly int[] closeDoorsButtons = { 0, 7 };
    /// <summary>
    /// After take-off, the doors open again when exactly buttons 3 and 6 are on and all others are
    /// off.
    /// </summary>
    private static readonly int[] openDoorsButtons = { 3, 6 };
    /// <summary>
    /// Hotspot indexes in hotspots6 where the engine handles must rest. The two handles must sit on
    /// different entries, so one is on 1 and the other on 4.
    /// </summary>
    private static readonly int[] engineLeversHotspot = { 1, 4 };
    /// <summary>
    /// Every rotor in rotoList must snap to hotspot 7 or 5 of hotspots8, and roto1 and roto2 must
    /// differ, before the landing can start.
    /// </summary>
    private static readonly int[] rotatorIndexes = { 7, 5 };
    /// <summary>
    /// Snap positions: hotspots6 serves the engine handles and hotspots8 serves the two rotors.
    /// </summary>
    private static Hotspot[] hotspots6;
    private static Hotspot[] hotspots8;
    /// <summary>
    /// Set by buttonPath and never cleared. While it is true, Update grows the stair paths one
    /// after another.
    /// </summary>
    private static bool animateStairs;

    public Level59 ()
    {

    }

    public static new void load (BinaryReader reader)
    {

    }

    public static new void save (BinaryWriter writer)
    {

    }

    /// <summary>
    /// Must run before processEvent, since every static particle system, hotspot array and sound
    /// read there is assigned here.
    /// </summary>
    public new static void init ()
    {
        initLevel();

        hotspots6 = regularHotspots(5);
        hotspots8 = regularHotspots(8);

        camMain.cameraType = CameraType.LookX50;
        camAdvance1.cameraType = CameraType.LookX50;
        camAdvance2.cameraType = CameraType.LookX50;
        camAdvance3.cameraType = CameraType.LookX50;
        camInside.cameraType = CameraType.LookX50;
        camShip.cameraType = CameraType.LookX360;

        // The paths start hidden and become visible one at a time as the stairs grow. outZoom
        // stays hidden until the doors reopen after take-off.
        path1.visible = false;
        path2.visible = false;
        path3.visible = false;
        path4.visible = false;
        outZoom.visible = false;


        // Each particle system is looked up by its scene object name. If GameObject.Find returns
        // null, the GetComponent call throws, so these names must match the scene.
        kadSletis = GameObject.Find("KadSletisPartikli").GetComponent<ParticleSystem>();
        kadSletis.Stop();
        engine1 = GameObject.Find("engine1").GetComponent<ParticleSystem>();
        engine1.Stop();
        engine2 = GameObject.Find("engine2").GetComponent<ParticleSystem>();
        engine2.Stop();
        starDust2 = GameObject.Find("starDust2").GetComponent<ParticleSystem>();
        starDust2.Stop();
        starDust1 = GameObject.Find("starDust1").GetComponent<ParticleSystem>();
        starDust1.Stop();
        wind1 = GameObject.Find("WindParticles").GetComponent<ParticleSystem>();
        wind2 = GameObject.Find("WindParticles (1)").GetComponent<ParticleSystem>();
        wind3 = GameObject.Find("engine1 (1)").GetComponent<ParticleSystem>();
        wind3.Stop();
        wind4 = GameObject.Find("engine1 (2)").GetComponent<ParticleSystem>();
        wind4.Stop();



        for (int i = 0; i < btnList.Length; ++i)
        {
            btnList[i].animateMaterialTo = -0.7f;
        }
        for (int i = 0; i < startBList.Length; ++i)
        {
            startBList[i].animateMaterialTo = -0.7f;
        }

        // Both rotors turn about the vertical axis with RepeatMode.Repeat. Dragging feeds
        // dragRotate, and Update snaps them to hotspots8.
        CameraControls.setElementAxis(roto1, Vector3.up, RepeatMode.Repeat);
        CameraControls.setElementAxis(roto2, Vector3.up, RepeatMode.Repeat);

        // The level opens on camMain with a 1-second push.
        CameraControls.pushCamera(camMain, null, 1.0f, false);

        engineHandle1.soundSlide = new Sound(AudioLib.rockSlide_04_F3, false, 50.0f, 70.0f, 1.0f);
        engineHandle2.soundSlide = new Sound(AudioLib.rockSlide_04_F3, false, 50.0f, 70.0f, 1.0f);
        foreach (Element button in btnList)
            button.soundActivate = new Sound(AudioLib.rockDragShort, false, 50.0f, 1000.0f, 1.0f);
        foreach (Element button in startBList)
            button.soundActivate = new Sound(AudioLib.rockDragShort, false, 50.0f, 1000.0f, 1.0f);
        buttonFly.soundActivate = new Sound(AudioLib.rockDragShort, false, 50.0f, 1000.0f, 1.0f);
        roto1.soundSlide = new Sound(AudioLib.rockSlide_07_F3, false, 50.0f, 1000.0f, 1.0f);
        roto2.soundSlide = new Sound(AudioLib.rockSlide_07_F3, false, 50.0f, 1000.0f, 1.0f);
        hiderBtn.soundSlide = new Sound(AudioLib.rockSlide_04_F3, false, 50.0f, 1000.0f, 1.0f);
        door1.soundActivate = new Sound(AudioLib.sfDoor, false, 50.0f, 1000.0f, 1.0f);
        engineRiser2.soundActivate = new Sound(AudioLib.sfIndicator, false, 50.0f, 1000.0f, 1.0f);

        foreach (Element path in pathList)
            path.soundActivate = new Sound(AudioLib.sfBridge, false, 10000.0f, 10000.0f, 1.0f);
        spaceShit.soundCustom = new Sound(AudioLib.rocketIdle, true, 10000.0f, 10000.0f, 1.0f);
        celling1.soundCustom = new Sound(AudioLib.rocketTakeOff, false, 10000.0f, 10000.0f, 1.0f);
        celling2.soundCustom = new Sound(AudioLib.rocketAudio, true, 10000.0f, 10000.0f, 1.0f);
        celling3.soundCustom = new Sound(AudioLib.rocketLand, false, 10000.0f, 10000.0f, 1.0f);
        celling4.soundCustom = new Sound(AudioLib.heavyWind, true, 10000.0f, 10000.0f, 1.0f);
        // Sets the timer to the idle sentinel, so no delayed flight sound is pending at start.
        f04SoundtrackTimer = -1.0f;

        // Each pair names the camera move it covers. Sand sounds go with the approach, rock sounds
        // with the inside and the ship, and deep snow with the moon cameras.
        LevelBase.initMovementSounds(new CameraPairSound[]
        {
            new CameraPairSound(null, camMain, new Sound(AudioLib.sandWalk,true,50.0f,70.0f,1.0f)),
                new CameraPairSound(camMain, camAdvance1,new Sound(AudioLib.sandWalk,true,50.0f,70.0f,1.0f)),
                new CameraPairSound(camAdvance1, camAdvance2,new Sound(AudioLib.sandWalk,true,50.0f,70.0f,1.0f)),
                new CameraPairSound(camAdvance2, camAdvance3, new Sound(AudioLib.sandWalk,true,50.0f,70.0f,1.0f)),
                new CameraPairSound(camAdvance3, camInside,new Sound(AudioLib.sandWalk,true,50.0f,70.0f,1.0f)),
                new CameraPairSound(camInside, camPanel,new Sound(AudioLib.rockWalk,true,50.0f,70.0f,1.0f)),
                new CameraPairSound(camPanel, camShip,new Sound(AudioLib.rockWalk,true,50.0f,70.0f,1.0f)),
                new CameraPairSound(camShip, camWindow,new Sound(AudioLib.rockWalk,true,50.0f,70.0f,1.0f)),
                new CameraPairSound(camShip, camEngine2,new Sound(AudioLib.rockWalk,true,50.0f,70.0f,1.0f)),
                new CameraPairSound(camShip, camEngine1,new Sound(AudioLib.rockWalk,true,50.0f,70.0f,1.0f)),
                new CameraPairSound(camShip, camRoto1,new Sound(AudioLib.rockWalk,true,50.0f,70.0f,1.0f)),
                new CameraPairSound(camShip, camRoto2,new Sound(AudioLib.rockWalk,true,50.0f,70.0f,1.0f)),
                new CameraPairSound(camShip,camMoon,new Sound(AudioLib.snowWalkDeep,true,50.0f,70.0f,1.0f)),
                new CameraPairSound(camMoon,camMoon2, new Sound(AudioLib.snowWalkDeep,true,50.0f,70.0f,1.0f))
        });
    }

    /// <summary>
    /// Called with every interaction event. The animation checks after the Up branch run for every
    /// event type, and the Update branch holds the per-frame puzzle checks.
    /// </summary>
    public static new void processEvent (InteractionEventType type)
    {
        if ((type == InteractionEventType.Down) || (type == InteractionEventType.DragEnd))
        {
            // triggerSound is true only on DragEnd, so a Down event moves a handle without asking
            // stateOffset for its sound.
            bool triggerSound = (type == InteractionEventType.DragEnd);
            if (engineHandle1.focused)
            {
                // The handle moves by the vertical drag distance scaled by 0.3. For example, a
                // difference.y of 10 moves it by 3.
                stateOffset(engineHandle1, CameraControls.difference.y * 0.3f, triggerSound);
            }
            if (engineHandle2.focused)
            {
                stateOffset(engineHandle2, CameraControls.difference.y * 0.3f, triggerSound);
            }
            if (roto1.focused)
            {
                // Rotors use dragRotate's angular offset instead, and pass true for sound on both
                // Down and DragEnd.
                float rotorOffset = dragRotate(type, roto1, false);
                stateOffset(roto1, rotorOffset, true);
            }
            if (roto2.focused)
            {
                float rotorOffset = dragRotate(type, roto2, false);
                stateOffset(roto2, rotorOffset, true);
            }
        }

        if (type == InteractionEventType.Up)
        {
            // Each focused zoom hotspot pushes its camera. Moves between areas last 2 seconds, and
            // close-ups inside the ship last 1 second.
            if (outZoom.focused)
            {
                CameraControls.pushCamera(camMoon, null, 2.0f);
            }

            if (outZoom2.focused)
            {
                CameraControls.pushCamera(camMoon2, null, 2.0f);
            }
            if (go1Zoom.focused)
            {
                CameraControls.pushCamera(camAdvance1, null, 2.0f);
            }
            if (go2Zoom.focused)
            {
                CameraControls.pushCamera(camAdvance2, null, 2.0f);
            }
            if (go3Zoom.focused)
            {
                CameraControls.pushCamera(camAdvance3, null, 2.0f);
            }
            if (go4Zoom.focused)
            {
                // The move to camInside travels via camVia1 and camVia2.
                CameraControls.pushCamera(camInside, new Element[] { camVia1, camVia2 }, 2.0f, false, false);
            }
            if (goClickZoom.focused)
            {
                CameraControls.pushCamera(camPanel, null, 2.0f);
            }
            if (buttonPath.focused)
            {
                // Starts the stair growth in Update and sets the button's material target.
                animateStairs = true;
                buttonPath.animateMaterialTo = -0.7f;
            }
            // Entering the ship only works once path4's x scale exceeds 9000, which means the last
            // stair has nearly reached its 10000 target.
            if (goShipZoom.focused && path4.gameObject.transform.localScale.x > 9000.0f)
            {
                CameraControls.pushCamera(camShip, camVias, 2.0f);
            }
            if (lever1Zoom.focused)
            {
                CameraControls.pushCamera(camEngine1, null, 1.0f);
            }
            if (lever3Zoom.focused)
            {
                CameraControls.pushCamera(camEngine2, null, 1.0f);
            }
            if (windowZoom.focused)
            {
                CameraControls.pushCamera(camWindow, null, 1.0f);
            }
            if (lever4Zoom.focused)
            {
                CameraControls.pushCamera(camRoto1, null, 1.0f);
            }
            if (lever2Zoom.focused)
            {
                CameraControls.pushCamera(camRoto2, null, 1.0f);
            }

            // A button counts as on when current > 0.5. Clicking stamps toward -1 if it is on and
            // +1 if it is off. Start buttons use ±3 instead.
            for (int i = 0; i < btnList.Length; ++i)
            {
                if (btnList[i].focused)
                    stampNow(btnList[i], (btnList[i].current > 0.5f) ? -1.0f : 1.0f);
            }
            for (int i = 0; i < startBList.Length; ++i)
            {
                if (startBList[i].focused)
                    stampNow(startBList[i], (startBList[i].current > 0.5f) ? -3.0f : 3.0f);
            }

            if (buttonFly.focused)
            {
                // Take-off needs start buttons 0, 1, 3 and 5 on and buttons 2 and 4 off. Any
                // mismatch clears go.
                bool go = true;
                if (startBList[2].current > 0.5f)
                {
                    go = false;
                }
                if (startBList[1].current < 0.5f)
                {
                    go = false;
                }
                if (startBList[0].current < 0.5f)
                {
                    go = false;
                }
                if (startBList[3].current < 0.5f)
                {
                    go = false;
                }
                if (startBList[4].current > 0.5f)
                {
                    go = false;
                }
                if (startBList[5].current < 0.5f)
                {
                    go = false;
                }

                // Take-off happens once, because empAnim1 is stamped here and the guard checks it.
                // It plays the take-off sound, stops the idle loop started when the doors closed,
                // and starts the 20-second timer for the flight loop.
                if ((go) && (!wasStamped(empAnim1)))
                {
                    CameraControls.showActionCamera (camAnim1, 24.0f);
                    engine1.Play();
                    engine2.Play(); 
                    stampNow(empShaker2, 2.0f);
                    empShaker2.repeatMode = RepeatMode.Repeat;
                    stampNow(empAnim1, 0.04f);
                    stampNow(celling1, 0.2f, 2.0f);
                    stampNow(celling2, 0.2f, 2.0f);
                    stampNow(celling3, 0.2f, 2.0f);
                    stampNow(celling4, 0.2f, 2.0f);
                    stampNow(celling5, 0.2f, 2.0f);
                    stampNow(celling6, 0.2f, 2.0f);
                    stampNow(open1, 0.2f, 3.0f);
                    stampNow(open2, 0.2f, 3.0f);
                    stampNow(world, 0.03f, 4.0f);
                    AudioPlayer.play2D(celling1.soundCustom);
                    AudioPlayer.stop(spaceShit.soundCustom);

                    f04SoundtrackTimer = 0.0f;

                }
                // The fly button toggles on every press, whether or not take-off started.
                stampNow(buttonFly, (buttonFly.current > 0.5f) ? -1.0f : 1.0f);
                // Landing needs door1 and engineRiser1 past 0.5 and all start buttons on. Buttons
                // 2 and 4 had to be off for take-off, so the player must switch them on
                // afterwards.
                if (wasStamped(empAnim1))
                {
                    bool allStartButtonsDown = true;
                    for (int i = 0; i < startBList.Length; ++i)
                    {
                        if (startBList[i].current < 0.5f)
                            allStartButtonsDown = false;
                    }
                    if (door1.current > 0.5f & allStartButtonsDown == true & engineRiser1.current > 0.5f)
                    {
                        bool rotosLocked = true;
                        for (int i = 0; i < rotoList.Length; ++i)
                        {
                            // The rotor's nearest hotspot index must appear in rotatorIndexes,
                            // otherwise the rotors count as not locked.
                            int pos = pickHotspotIndex(rotoList[i], hotspots8);
                            bool lockedHere = false;
                            for (int j = 0; j < rotatorIndexes.Length; ++j)
                            {
                                if ((pos == rotatorIndexes[j]))
                                {
                                    lockedHere = true;
                                }
                            }
                            if (lockedHere == false)
                            {
                                rotosLocked = false;
                            }
                        }
                        if (rotosLocked)
                        {
                            int posRoto1 = pickHotspotIndex(roto1, hotspots8);
                            int posRoto2 = pickHotspotIndex(roto2, hotspots8);

                            // Both rotors on the same allowed hotspot fails. For example, 7 and 5
                            // pass, but 7 and 7 do not.
                            if (posRoto1 != posRoto2)
                            {
                                stampNow(empAnim2, 0.02f);
                                stampNow(moon, 0.024f);
                                CameraControls.showActionCamera(camAnim1, 50.0f);
                                starDust1.Play();
                                AudioPlayer.play2D(celling3.soundCustom);
                            }
                        }
                    }
                }            
            }
        }

        // Runs on every event type. Once the landing animation passes 0.8, the moon floor is shown
        // and stamped a single time, because moonFloor is stamped here.
        if ((empAnim2.current > 0.8f) && (!wasStamped(moonFloor)))
        {
            kadSletis.Play();
            moonFloor.visible = true;
            stampNow(moonFloor, 0.1f);
            stampNow(empShaker3, 2.0f);
            empShaker3.repeatMode = RepeatMode.Repeat;
            starDust1.Stop();
            starDust2.Stop();
        }

        // After the landing animation stops, this stops the shakers, replaces the wind effects and
        // hides the paths. The check repeats on each later event.
        if ((wasStamped(empAnim2)) && (isAnimating(empAnim2) == false))
        {
            unstamp(empShaker1);
            unstamp(empShaker3);
            wind1.Stop();
            wind2.Stop();
            wind4.Play();
            wind3.Play();
            path1.visible = false;
            path2.visible = false;
            path3.visible = false;
            path4.visible = false;
        }

        // The take-off shaker stops once the world animation passes 0.3.
        if (world.current > 0.3f)
        {
            unstamp(empShaker2);
        }

        if (world.current > 0.5f)
        {
            starDust2.Play();

        }

        // The world element is hidden after its stamped animation finishes, and the visible check
        // stops this from repeating.
        if (wasStamped(world) && (isAnimating(world) == false) && world.visible)
        {
            world.visible = false;
        }

        if (type == InteractionEventType.Update)
        {
            // allOk stays true only when the buttons listed in closeDoorsButtons are on and every
            // other button is off. For example, buttons 0 and 7 on with the rest off closes the
            // doors.
            bool allOk = true;
            for (int i = 0; i < btnList.Length; ++i)
            {
                bool shouldBeClosed = false;

                for (int j = 0; j < closeDoorsButtons.Length; ++j)
                {
                    if (i == closeDoorsButtons[j])
                    {
                        shouldBeClosed = true;
                    }
                }

                if (shouldBeClosed && btnList[i].current < 0.5f)
                {
                    allOk = false;
                }

                if (!shouldBeClosed && btnList[i].current > 0.5f)
                {
                    allOk = false;
                }
            }


            // The wasStamped guard makes the door closing happen once.
            if (allOk && !wasStamped(door1))
            {
                // Make previous commands non-backtrackable.
                CameraControls.limitCameraStackFromHere();

                // Both doors are stamped toward 1 with a 0.25 second argument. The idle rocket
                // loop starts and the soundtrack stops.
                stampNow(door1, 1.0f, 0.25f);
                stampNow(door2, 1.0f, 0.25f);

                // Buttons 0 and 7 are stamped back toward off, so the panel is clear for the
                // opening pattern.
                for (int i = 0; i < closeDoorsButtons.Length; ++i)
                {
                    stampNow(btnList[closeDoorsButtons[i]], -1.0f);
                }
                AudioPlayer.play2D(spaceShit.soundCustom);
                AudioPlayer.stopSoundtrack();
            }

            // This runs each frame while world.current exceeds 0.5, darkening the fog and skybox
            // tint as timeCounter rises.
            if (world.current > 0.5f)
            {
                timeCounter += Time.deltaTime / 5;
                RenderSettings.fogColor = Color.Lerp(new Color(0.996f, 0.582f, 0.359f), new Color(0.050f, 0.050f, 0.050f), timeCounter);
                RenderSettings.skybox.SetColor("_Tint", Color.Lerp(new Color(0.863f, 0.613f, 0.519f), new Color(0.050f, 0.050f, 0.050f), timeCounter));
            }
            // Only checked after take-off. This uses the same rule as the closing check, but with
            // openDoorsButtons.
            if (wasStamped(empAnim1))
            {
                bool allOk1 = true;
                for (int i = 0; i < btnList.Length; ++i)
                {
                    bool shouldBeOpen = false;

                    for (int j = 0; j < openDoorsButtons.Length; ++j)
                    {
                        if (i == openDoorsButtons[j])
                        {
                            shouldBeOpen = true;
                        }
                    }

                    if (shouldBeOpen && btnList[i].current < 0.5f)
                    {
                        allOk1 = false;
                    }

                    if (!shouldBeOpen && btnList[i].current > 0.5f)
                    {
                        allOk1 = false;
                    }
                }
                if (allOk1)
                {
                    // Make previous commands non-backtrackable.
                    CameraControls.limitCameraStackFromHere();

                    // The doors are stamped back toward -1, and buttons 3 and 6 are reset. The
                    // heavy wind loop plays, and outZoom becomes clickable.
                    stampNow(door1, -1.0f, 0.25f);
                    stampNow(door2, -1.0f, 0.25f);

                    for (int i = 0; i < openDoorsButtons.Length; ++i)
                    {
                        stampNow(btnList[openDoorsButtons[i]], -1.0f);
                    }
                    AudioPlayer.play2D(celling4.soundCustom);
                    outZoom.visible = true;
                }
            }

            if (animateStairs)
            {
                for (int i = 0; i < pathList.Length; ++i)
                {
                    // Path i grows only after the previous path passes a scale of 9000. At 40000
                    // units per second, a 10000-unit gap takes 0.25 s. MoveTowards does not
                    // overshoot, so growth stops at 10000.
                    if (i == 0 || pathList[i - 1].gameObject.transform.localScale.x > 9000.0f)
                    {
                        pathList[i].visible = true;
                        if (pathList[i].gameObject.transform.localScale.x <= 10000.0f)
                        {
                            pathList[i].gameObject.transform.localScale = Vector3.MoveTowards (pathList[i].gameObject.transform.localScale, Vector3.one * 10000.0f, Time.deltaTime * 40000.0f);
                        }
                    }
                }
            }

            // Rotors and engine handles that are not being dragged ease toward their nearest
            // hotspot. Rotors move at 2 units per second and handles at 3.
            if (!roto1.focused)
            {
                Hotspot pos = pickHotspot(roto1, hotspots8);
                moveTowardsHotspot(roto1, pos, Time.deltaTime * 2.0f);
            }
            if (!roto2.focused)
            {
                Hotspot pos = pickHotspot(roto2, hotspots8);
                moveTowardsHotspot(roto2, pos, Time.deltaTime * 2.0f);
            }

            if (!engineHandle1.focused)
            {
                Hotspot pos = pickHotspot(engineHandle1, hotspots6);
                moveTowardsHotspot(engineHandle1, pos, Time.deltaTime * 3.0f);
            }
            if (!engineHandle2.focused)
            {
                Hotspot pos = pickHotspot(engineHandle2, hotspots6);
                moveTowardsHotspot(engineHandle2, pos, Time.deltaTime * 3.0f);
            }
            // Both handles must sit on entries of engineLeversHotspot, and on different ones. The
            // risers then rise, and the handles are made unusable so they stay locked.
            int posEngine1 = pickHotspotIndex(engineHandle1, hotspots6);
            int posEngine2 = pickHotspotIndex(engineHandle2, hotspots6);
            bool engineHandle1Check = false;
            bool engineHandle2Check = false;
            for (int i = 0; i < engineLeversHotspot.Length; i++)
            {
                if (engineLeversHotspot[i] == posEngine1)
                {
                    engineHandle1Check = true;
                }
                if (engineLeversHotspot[i] == posEngine2)
                {
                    engineHandle2Check = true;
                }
            }
            if (engineHandle1Check && engineHandle2Check && posEngine1 != posEngine2)
            {
                stampNow(engineRiser1, 1.0f, 0.25f);
                stampNow(engineRiser2, 1.0f, 0.25f);
                engineHandle2.usable = false;
                engineHandle1.usable = false;
            }

            // Once both engineRiser1 and door1 pass 0.9, hiderBtn is raised and a repeating shaker
            // starts. The hiderBtn stamp keeps this to a single run.
            if ((engineRiser1.current > 0.9f) && (door1.current > 0.9f) && !wasStamped(hiderBtn))
            {
                stampNow(hiderBtn, 1.0f, 0.5f);
                stampNow(empShaker1, 3.0f, 0.0f);
                empShaker1.repeatMode = RepeatMode.Repeat;
            }


            // While the timer is not at its -1 idle value, it counts toward the delayed flight
            // loop.
            if (f04SoundtrackTimer != -1.0)
            {
                f04SoundtrackTimer += LevelTime.deltaTime;
                if (f04SoundtrackTimer > 20)
                {
                    AudioPlayer.play2D(celling2.soundCustom);
                    f04SoundtrackTimer = -1.0f;
                }
            }

        }
    }
}
