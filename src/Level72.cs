/*
 * Runs one puzzle level as a set of static fields and methods: init builds the starting state,
 * processEvent reacts to clicks, drags and per-frame updates, and save/load write and read the
 * mutable state. Clicks move between cameras, pick up keys and place them into slots, and those
 * slots open doors and stairs. Drags work levers, a sliding door and three button puzzles and
 * three tile puzzles. The puzzles are solved through handleLightPuzzle and handleLightPuzzleTiles,
 * which read the pointer through objectRaycast. Once the tracks are aligned, the wheel room leads
 * to the portal, where placing the portal key finishes the level.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using System.IO;
using static CameraControls;
using UnityEngine.Video;

public class Level72 : LevelBase72
{
    /// <summary>
    /// Quest names passed to LevelBase.initQuests as both arguments; every solveQuest call below
    /// must use one of these exact strings.
    /// </summary>
    private static string[] quests = { "Puzzle1", "PlaceKey1", "Puzzle2", "Puzzle3", "PlaceKey2",
    "Puzzle4", "PlaceKey3", "Puzzle5", "PortalRoomDoor", "Stairs", "PlacePortalKey" };
    /// <summary>
    /// The order here must match the ItemTransformOffset array and the element arguments in the
    /// initItems call. The int values are what usingItem receives and what keySlotCurrentKeys
    /// stores.
    /// </summary>
    enum Items
    {
        Key1,
        Key2,
        Key3,
        PortalKey
    };

    /// <summary>
    /// Parallel to keyWorldElements and keySlotCurrentKeys: index i is one key slot, its clickable
    /// area, the key model shown in it and the item id it holds.
    /// </summary>
    private static Element[] keyInteractionAreas;
    private static Element[] keyWorldElements;
    /// <summary>
    /// Each puzzle's buttons and connectors are looked up by name against the raycast result; a
    /// button's index is also its index in the matching litButtons array.
    /// </summary>
    private static Element[] puzzle1Buttons;
    private static Element[] puzzle1Connectors;
    private static Element[] puzzle2Buttons;
    private static Element[] puzzle2Connectors;
    private static Element[] puzzle3Buttons;
    private static Element[] puzzle3Connectors;
    /// <summary>
    /// These alias the p1/p2/p3 light lists; a tile's index here is its index in litTiles1/2/3 and
    /// in the always-lit index lists.
    /// </summary>
    private static Element[] puzzle1Tiles;
    private static Element[] puzzle2Tiles;
    private static Element[] puzzle3Tiles;

    /// <summary>
    /// Four regular hotspots that a released stairs track drifts toward in Update.
    /// </summary>
    private static Hotspot[] stairsHotspot;

    /// <summary>
    /// Cleared the first time the three stairs tracks line up, so the "Stairs" quest is solved at
    /// most once per init.
    /// </summary>
    private static bool stairsQuestPending;
    /// <summary>
    /// Name of the button or connector under the pointer at the last puzzle check; "None" marks a
    /// reset. It is compared with element names so that a button toggles only when the pointer
    /// enters it.
    /// </summary>
    private static string currentFocusButton;
    private static string currentFocusTile;

    /// <summary>
    /// One entry per key slot: -1 means empty, otherwise the inventory itemId of the key placed
    /// there.
    /// </summary>
    private static int[] keySlotCurrentKeys;
    /// <summary>
    /// Previous tile in the current tile path; it is the reference point for the distance test that
    /// decides whether the next tile is adjacent. It is null at the start of a path.
    /// </summary>
    private static Element lastLitTile;
    /// <summary>
    /// Lit flags for puzzle buttons, sized 4, 5 and 8 in init to match the button arrays.
    /// </summary>
    private static bool[] litButtons1;
    private static bool[] litButtons2;
    private static bool[] litButtons3;
    /// <summary>
    /// Lit flags for puzzle tiles, sized 16, 23 and 24 in init; they must be at least as long as
    /// the tile lists because they are indexed by tile index.
    /// </summary>
    private static bool[] litTiles1;
    private static bool[] litTiles2;
    private static bool[] litTiles3;
    /// <summary>
    /// Set false in init and carried through save/load.
    /// </summary>
    private static bool activatedPortalLevel;
    /// <summary>
    /// Seconds lever 3 has been held above 0.6 in the wheel room; reaching 6 opens the secret. It
    /// is reset to 0 on every drag end.
    /// </summary>
    private static float secretLeverHolding;

    /// <summary>
    /// Reads the fields in exactly the order save writes them. The arrays are filled in place, so
    /// init must already have allocated them with at least the saved lengths.
    /// </summary>
    public static void load(BinaryReader reader)
    {
        currentFocusButton = reader.ReadString();
        currentFocusTile = reader.ReadString();
        int length = reader.ReadInt32();
        // -1 is save's marker for a null array; in that case the array init allocated is kept as
        // is.
        if (length != -1)
        {
            for (int i = 0; i < length; i++)
            {
                keySlotCurrentKeys[i] = reader.ReadInt32();
            }
        }
        // Counterpart of CameraControls.writeElement in save; lastLitTile may come back null.
        lastLitTile = CameraControls.readElement(reader);
        int size1 = reader.ReadInt32();
        if (size1 != -1)
        {
            for (int i = 0; i < size1; i++)
            {
                litButtons1[i] = reader.ReadBoolean();
            }
        }
        int size2 = reader.ReadInt32();
        if (size2 != -1)
        {
            for (int i = 0; i < size2; i++)
            {
                litButtons2[i] = reader.ReadBoolean();
            }
        }
        int size3 = reader.ReadInt32();
        if (size3 != -1)
        {
            for (int i = 0; i < size3; i++)
            {
                litButtons3[i] = reader.ReadBoolean();
            }
        }
        int size4 = reader.ReadInt32();
        if (size4 != -1)
        {
            for (int i = 0; i < size4; i++)
            {
                litTiles1[i] = reader.ReadBoolean();
            }
        }
        int size5 = reader.ReadInt32();
        if (size5 != -1)
        {
            for (int i = 0; i < size5; i++)
            {
                litTiles2[i] = reader.ReadBoolean();
            }
        }
        int size6 = reader.ReadInt32();
        if (size6 != -1)
        {
            for (int i = 0; i < size6; i++)
            {
                litTiles3[i] = reader.ReadBoolean();
            }
        }

        // The last two values match the two writes at the end of save.
        activatedPortalLevel = reader.ReadBoolean();
        secretLeverHolding = reader.ReadSingle();

    }

    /// <summary>
    /// Format, in order: two strings; for each of the seven arrays an Int32 length (or -1 for null)
    /// followed by its elements; the last lit tile; a bool; a float. Any change here has to be made
    /// in load as well.
    /// </summary>
    public static void save(BinaryWriter writer)
    {
        // BinaryWriter.Write(string) rejects null, so these two fields must be non-null. init sets
        // them to "".
        writer.Write(currentFocusButton);
        writer.Write(currentFocusTile);
        // Writing -1 instead of a length lets load tell that this array was null.
        if(keySlotCurrentKeys == null)
        {
            writer.Write(-1);
        } else
        {
            writer.Write(keySlotCurrentKeys.Length);
            for(int i = 0; i < keySlotCurrentKeys.Length; i++)
            {
                writer.Write(keySlotCurrentKeys[i]);
            }
        }
        // Elements go through CameraControls' own helpers so load can rebuild the reference with
        // readElement.
        CameraControls.writeElement(writer, lastLitTile);
        if (litButtons1 == null)
        {
            writer.Write(-1);
        }
        else
        {
            writer.Write(litButtons1.Length);
            for (int i = 0; i < litButtons1.Length; i++)
            {
                writer.Write(litButtons1[i]);
            }
        }
        if (litButtons2 == null)
        {
            writer.Write(-1);
        }
        else
        {
            writer.Write(litButtons2.Length);
            for (int i = 0; i < litButtons2.Length; i++)
            {
                writer.Write(litButtons2[i]);
            }
        }
        if (litButtons3 == null)
        {
            writer.Write(-1);
        }
        else
        {
            writer.Write(litButtons3.Length);
            for (int i = 0; i < litButtons3.Length; i++)
            {
                writer.Write(litButtons3[i]);
            }
        }
        if (litTiles1 == null)
        {
            writer.Write(-1);
        }
        else
        {
            writer.Write(litTiles1.Length);
            for (int i = 0; i < litTiles1.Length; i++)
            {
                writer.Write(litTiles1[i]);
            }
        }
        if (litTiles2 == null)
        {
            writer.Write(-1);
        }
        else
        {
            writer.Write(litTiles2.Length);
            for (int i = 0; i < litTiles2.Length; i++)
            {
                writer.Write(litTiles2[i]);
            }
        }
        if (litTiles3 == null)
        {
            writer.Write(-1);
        }
        else
        {
            writer.Write(litTiles3.Length);
            for (int i = 0; i < litTiles3.Length; i++)
            {
                writer.Write(litTiles3[i]);
            }
        }

        // Written last, so load must read them last.
        writer.Write(activatedPortalLevel);
        writer.Write(secretLeverHolding);
    }

    /// <summary>
    /// Sets up the whole level: base level data, quests, cameras, items, levers, stairs, puzzle
    /// arrays, sounds and movement sounds. LevelBase72.initLevel runs first, so the scene elements
    /// used below are available.
    /// </summary>
    public static void init()
    {
        LevelBase72.initLevel();
        LevelBase.initQuests(quests, quests);

        // The stairs quest becomes available again on every init.
        stairsQuestPending = true;

        // These start empty rather than "None"; both values just fail to match any element name.
        currentFocusButton = currentFocusTile = "";
        // These two cameras get the LookX50 camera type; the others keep their default.
        camInt2_2.cameraType = CameraType.LookX50;
        camMiddleDown.cameraType = CameraType.LookX50;
        // Starting view; the Up handler pushes every later camera from here.
        CameraControls.pushCamera(camMain, (Element)null, 1);

        activatedPortalLevel = false;
        // The placed portal key stays hidden until the portal key is used on portalKeyHit; the
        // level can finish only while it is visible.
        item_portalKeyPlaced.visible = false;
        prednji.visible = false;
        zadnji.visible = false;

        secretLeverHolding = 0;

        // Sizes must equal the button counts (4, 5, 8) and the tile list lengths, because the
        // handlers index these arrays by element index.
        litButtons1 = new bool[4];
        litButtons2 = new bool[5];
        litButtons3 = new bool[8];
        litTiles1 = new bool[16];
        litTiles2 = new bool[23];
        litTiles3 = new bool[24];

        // Slot 0 is placeKeyDoor (opens doorBig1), slot 1 placeKeyDoor2 (opens doorYardRight),
        // slot 2 placeKey3 (reveals the right stairs).
        keyInteractionAreas = new Element[] { placeKeyDoor, placeKeyDoor2, placeKey3 };
        keyWorldElements = new Element[] { item1Placed, item2Placed, item3Placed };

        // All three slots start empty, and their key models are hidden until a key is placed.
        keySlotCurrentKeys = new int[] {-1, -1, -1};
        foreach(Element e in keyWorldElements)
        {
            e.visible = false;
        }

        // Offsets and elements are given in enum order: Key1 → item_1, Key2 → item_2, Key3 →
        // item_pickup3, PortalKey → item_pKey.
        LevelBase.initItems(typeof(Items), new ItemTransformOffset[]
            {new ItemTransformOffset(0, 0, 0, -32.677f, -49.855f, -35.556f, 26),
                new ItemTransformOffset(0, 0, 0, -32.677f, -49.855f, -35.556f, 14),
                new ItemTransformOffset(0, 0, 0, -32.677f, -49.855f, -35.556f, 26),
                new ItemTransformOffset(0, 0, 0, -45.796f, 22.86f, 266f, 16)},
            item_1, item_2, item_pickup3, item_pKey);

        // Levers rest at 0.5. In the wheel room above 0.6 drives a track forward and below 0.4
        // drives it back, so 0.4–0.6 is a dead band.
        lev1.current = lev1.commited = 0.5f;
        lev2.current = lev2.commited = 0.5f;
        lev3.current = lev3.commited = 0.5f;

        // The tracks start at different values, so the 0.1 alignment test used for the stairs
        // quest and the portal is not met at the start.
        stairs1.current = stairs1.commited = 0;
        stairs2.current = stairs2.commited = 0.25f;
        stairs3.current = stairs3.commited = 0.75f;

        //************************************************************************************
        //INITIALIZE PUZZLE TILES AND BUTTONS

        puzzle1Buttons = new Element[] { int1_1, int1_2, int1_3, int1_4 };
        // Connectors take focus in handleLightPuzzle without toggling anything.
        puzzle1Connectors = new Element[] { dontLeave1, dontLeave2, dontLeave3, dontLeave4 };

        puzzle2Buttons = new Element[] { int2_1, int2_2, int2_3, int2_4, int2_5 };
        puzzle2Connectors = new Element[] { dontLeave2_1, dontLeave2_2, dontLeave2_3, dontLeave2_4 };

        puzzle3Buttons = new Element[] { int3_1, int3_2, int3_3, int3_4, int3_5, int3_6, int3_7, int3_8 };
        puzzle3Connectors = new Element[] { dontLeave3_1, dontLeave3_2, dontLeave3_3, dontLeave3_4, dontLeave3_5, dontLeave3_6, dontLeave3_7, dontLeave3_8 };

        // Every button starts with an animateMaterialTo value of -0.5.
        for (int i = 0; i < puzzle1Buttons.Length; i++)
        {
            puzzle1Buttons[i].animateMaterialTo = -0.5f;
        }
        for(int i = 0; i < puzzle2Buttons.Length; i++)
        {
            puzzle2Buttons[i].animateMaterialTo = -0.5f;
        }
        for(int i = 0; i < puzzle3Buttons.Length; i++)
        {
            puzzle3Buttons[i].animateMaterialTo = -0.5f;
        }

        // The tile arrays are the same arrays as the light lists, not copies, so the sound loops
        // below apply to these tiles.
        puzzle1Tiles = p1LightList;
        puzzle2Tiles = p2LightList;
        puzzle3Tiles = p3LightList;

        for (int i = 0; i < puzzle1Tiles.Length; i++)
        {
            puzzle1Tiles[i].animateMaterialTo = -0.5f;
        }
        // Tiles 5 and 11 are permanently lit in puzzle 1; the same indices are passed as
        // alwaysLitTiles in processEvent and re-lit in its reset branch.
        litTiles1[5] = true;
        litTiles1[11] = true;
        LevelBase.stampNow(puzzle1Tiles[5], 1);
        LevelBase.stampNow(puzzle1Tiles[11], 1);

        for (int i = 0; i < puzzle2Tiles.Length; i++)
        {
            puzzle2Tiles[i].animateMaterialTo = -0.5f;
        }
        // Puzzle 2's fixed tiles are 6, 12 and 20, which must match the {6, 12, 20} list used in
        // processEvent.
        litTiles2[6] = true;
        litTiles2[12] = true;
        litTiles2[20] = true;
        LevelBase.stampNow(puzzle2Tiles[6], 1);
        LevelBase.stampNow(puzzle2Tiles[12], 1);
        LevelBase.stampNow(puzzle2Tiles[20], 1);

        // Puzzle 3 has no fixed tiles, so all 24 must be lit by the player.
        for (int i = 0; i < puzzle3Tiles.Length; i++)
        {
            puzzle3Tiles[i].animateMaterialTo = -0.5f;
        }

        // Gives stairs1–3 four snap positions for use in the wheel-room Update code.
        stairsHotspot = LevelBase.regularHotspots(4);

        //register sounds
        i1Hider.soundSlide = new Sound(AudioLib.rockSlide_03_F3, false);
        item1Placed.soundActivate = new Sound(AudioLib.useSmall_01_F3, false);
        item1Placed.soundSlide = new Sound(AudioLib.rockSlide_03_F3, false);
        doorBig1.soundSlide = new Sound(AudioLib.rockSlide_05_F3, false);
        foreach (Element e in int1_List) { e.soundCustom = new Sound(AudioLib.buttonActivate, false); }
        doorBig2.soundSlide = new Sound(AudioLib.rockSlide_05_F3, false);
        foreach (Element e in int2_List) { e.soundCustom = new Sound(AudioLib.buttonActivate, false); }
        doorMid.soundSlide = new Sound(AudioLib.rockSlide_05_F3, false);
        foreach (Element e in int3_List) { e.soundCustom = new Sound(AudioLib.buttonActivate, false); }
        // Only the three stairs tracks pass the extra 50 and 1000 arguments to Sound.
        stairs1.soundSlide = new Sound(AudioLib.rockSlide_05_F3, false, 50, 1000);
        stairs2.soundSlide = new Sound(AudioLib.rockSlide_05_F3, false, 50, 1000);
        stairs3.soundSlide = new Sound(AudioLib.rockSlide_05_F3, false, 50, 1000);
        dooryLeft.soundSlide = new Sound(AudioLib.rockSlide_05_F3, false);
        p1Hider.soundSlide = new Sound(AudioLib.rockSlide_03_F3, false);
        foreach (Element e in p1LightList) { e.soundCustom = new Sound(AudioLib.buttonActivate, false); }
        item2Placed.soundActivate = new Sound(AudioLib.useSmall_01_F3, false);
        item2Placed.soundSlide = new Sound(AudioLib.rockSlide_03_F3, false);
        doorYardRight.soundSlide = new Sound(AudioLib.rockSlide_05_F3, false);
        item3Placed.soundActivate = new Sound(AudioLib.useSmall_01_F3, false);
        item3Placed.soundSlide = new Sound(AudioLib.rockSlide_03_F3, false);
        stairsHider1.soundSlide = new Sound(AudioLib.rockSlide_02_F3, false);
        stairsLeft.soundSlide = new Sound(AudioLib.rockSlide_05_F3, false);
        stairsHider2.soundSlide = new Sound(AudioLib.rockSlide_02_F3, false);
        stairsRight.soundSlide = new Sound(AudioLib.rockSlide_05_F3, false);
        p3Hider.soundSlide = new Sound(AudioLib.rockSlide_03_F3, false);
        foreach (Element e in p2LightList) { e.soundCustom = new Sound(AudioLib.buttonActivate, false); }
        foreach (Element e in p3LightList) { e.soundCustom = new Sound(AudioLib.buttonActivate, false); }

        // Portal, the placed portal key and prednji get their sounds from the shared LevelBase
        // helper.
        LevelBase.registerPortalSounds(Portal, item_portalKeyPlaced, prednji);

        // Each pair gives the footstep loop that plays when moving between two cameras. The first
        // pair (null → camMain) covers the first push from init; the outdoor moves use grass and
        // the rest use stone.
        LevelBase.initMovementSounds(new CameraPairSound[]{new CameraPairSound(null, camMain, new Sound(AudioLib.grassWalk, true)),
            new CameraPairSound(camMain, camInt1, new Sound(AudioLib.grassWalk, true)),
            new CameraPairSound(camMain, camDoorBig, new Sound(AudioLib.stoneWalk, true)),
            new CameraPairSound(camDoorBig, camInt2, new Sound(AudioLib.stoneWalk, true)), new CameraPairSound(camInt2, camInt2_2, new Sound(AudioLib.stoneWalk, true)), new CameraPairSound(camInt2_2, camYardLeft, new Sound(AudioLib.stoneWalk, true)),
            new CameraPairSound(camYardLeft, camPuzzle1, new Sound(AudioLib.stoneWalk, true)), new CameraPairSound(camInt2_2, camDoorRightYard, new Sound(AudioLib.stoneWalk, true)),
            new CameraPairSound(camDoorRightYard, camMiddleDown, new Sound(AudioLib.stoneWalk, true)), new CameraPairSound(camMiddleDown, camPuzzle2, new Sound(AudioLib.stoneWalk, true)),
            new CameraPairSound(camMiddleDown, camItem3, new Sound(AudioLib.stoneWalk, true)), new CameraPairSound(camMiddleDown, camKey3, new Sound(AudioLib.stoneWalk, true)), new CameraPairSound(camMiddleDown, camPuzzle3, new Sound(AudioLib.stoneWalk, true)),
            new CameraPairSound(camInt2_2, camInt2_3, new Sound(AudioLib.stoneWalk, true)),
            new CameraPairSound(camInt2_3, camWheel, new Sound(AudioLib.stoneWalk, true)), new CameraPairSound(camWheel, camPortal, new Sound(AudioLib.stoneWalk, true)), new CameraPairSound(camPortal, camPortalFinish, new Sound(AudioLib.stoneWalk, true)) });
    }

    /// <summary>
    /// Handles one input event. Up covers clicks for navigation, pickups and key slots;
    /// DragStart/DragEnd cover levers, the sliding door and the light puzzles; Update covers
    /// per-frame animation and the wheel room.
    /// </summary>
    public static void processEvent(InteractionEventType type)
    {
        
        // Every check in this block is a separate if, so one click can trigger more than one of
        // them.
        if (type == InteractionEventType.Up)
        {
            // The level finishes only after the portal key has been placed.
            if(Portal.focused && item_portalKeyPlaced.visible == true)
            {
                CameraControls.finishLevel(camPortalFinish);
            }

            //Doors
            if (bottomInt1Zoom.focused)
            {
                CameraControls.pushCamera(camInt1);
            }

            if (rightHintBottomZoom.focused)
            {
                CameraControls.pushCamera(camDoorBig);
            }

            // A door counts as open once it is stamped and has stopped animating, so the player
            // cannot walk through while it is still sliding.
            if (goEntranceZoom.focused && LevelBase.wasStamped(doorBig1) && !LevelBase.isAnimating(doorBig1))
            {
                CameraControls.pushCamera(camInt2);
            }

            if (yardEntranceZoom.focused && LevelBase.wasStamped(doorBig2) && !LevelBase.isAnimating(doorBig2))
            {
                CameraControls.pushCamera(camInt2_2);
            }

            if (yardLeftZoom.focused)
            {
                CameraControls.pushCamera(camYardLeft, camViaLeft);
            }

            // This check has no animation test, so the puzzle camera is reachable as soon as the
            // door is stamped.
            if (goP1Zoom.focused && LevelBase.wasStamped(dooryLeft))
            {
                CameraControls.pushCamera(camPuzzle1, (Element)null, 1);
            }

            if (yardMidZoom.focused)
            {
                CameraControls.pushCamera(camInt2_3, camViaMid);
            }

            if (goWheelZoom.focused && LevelBase.wasStamped(doorMid) && !LevelBase.isAnimating(doorMid))
            {
                CameraControls.pushCamera(camWheel, camWheelVia);
            }

            if (yardRightZoom.focused)
            {
                CameraControls.pushCamera(camDoorRightYard, camViaRight);
            }

            if (goDownZoom.focused && LevelBase.wasStamped(doorYardRight) && !LevelBase.isAnimating(doorYardRight))
            {
                CameraControls.pushCamera(camMiddleDown, new Element[] { camRightVia1, camRightVia2 });
            }

            if (p2Zoom.focused)
            {
                CameraControls.pushCamera(camPuzzle2);
            }
            
            if (p2Zoom.focused)
            {
                CameraControls.pushCamera(camPuzzle2);
            }

            if (placeKey3Zoom.focused)
            {
                CameraControls.pushCamera(camKey3);
            }

            //Stairs

            if (downLeftUpZoom.focused && LevelBase.wasStamped(stairsHider1))
            {
                CameraControls.pushCamera(camItem3, camStairsBottomLeft);
            }

            if (downRightUpZoom.focused && LevelBase.wasStamped(stairsHider2))
            {
                CameraControls.pushCamera(camPuzzle3, camStairsBottomRight);
            }

            // Aligned tracks (stairs1 within 0.1 of both others) lead to the portal. Otherwise, if
            // stairs3 is farther than the 0.3 tolerance from both other tracks and sLeft has been
            // stamped, the secret camera opens. sLeft is stamped only after lever 3 has been held
            // for 6 seconds.
            if (goUpStairsZoom.focused)
            {


                if (LevelBase.closeEnough(stairs1.current, stairs2.current, 0.1f) && LevelBase.closeEnough(stairs1.current, stairs3.current, 0.1f))
                {
                    CameraControls.pushCamera(camPortal, new Element[] { camStairs1, camStairs2 });
                } else if ((LevelBase.closeEnough(stairs3.current, stairs2.current, 0.3f) == false && LevelBase.closeEnough(stairs3.current, stairs1.current, 0.3f) == false) && LevelBase.wasStamped(sLeft))
                {
                    CameraControls.pushCamera(camSecret);
                }
                
            }

            //PlaceKeys
            
            if (item_1.focused && i1Hider.current > 0.5f)
            {
                CameraControls.takeItem<Items>(Items.Key1, true, true);
                LevelBase.solveQuest("Puzzle1");
            }

            // Key2 depends on p1Hider, which the tile puzzle in camPuzzle1 stamps.
            if (item_2.focused && p1Hider.current > 0.5f)
            {
                CameraControls.takeItem<Items>(Items.Key2, true, true);
                LevelBase.solveQuest("Puzzle3");
            }

            // Key3 becomes available once stairsHider1 is stamped by tile puzzle 2; no quest is
            // solved here.
            if (item_pickup3.focused && LevelBase.wasStamped(stairsHider1))
            {
                CameraControls.takeItem<Items>(Items.Key3, true, true);
            }

            // Clicking a filled slot empties it. Clicking an empty slot while Key1, Key2 or Key3
            // is in use fills it with the selected item, so any key fits any slot. Slot 0's area
            // becomes unusable once a key is placed.
            for (int i = 0; i < keyInteractionAreas.Length; i++)
            {
                if (keyInteractionAreas[i].focused)
                {
                    if (keySlotCurrentKeys[i] != -1)
                    {
                        keySlotCurrentKeys[i] = -1;
                    }
                    else if (usingItem((int)Items.Key1)||usingItem((int)Items.Key2)|| usingItem((int)Items.Key3))
                    {
                        if (i == 0)
                        {
                            keyInteractionAreas[i].usable = false;
                        }
                        keyWorldElements[i].visible = true;
                        // The item id is read before removeUsedItem, because removing the item
                        // changes the inventory entry at selectedItemIndex.
                        keySlotCurrentKeys[i] = CameraControls.inventory[CameraControls.selectedItemIndex].itemId;
                        CameraControls.removeUsedItem();
                    }

                    
                }
            }

            // Placing the portal key shows it and zadnji; the first Up check in this handler then
            // lets a click on Portal finish the level.
            if (usingItem((int)Items.PortalKey) && portalKeyHit.focused)
            {
                CameraControls.removeUsedItem();
                item_portalKeyPlaced.visible = true;
                zadnji.visible = true;
                LevelBase.solveQuest("PlacePortalKey");
            }

            //Place keys in slot

            if (keySlotCurrentKeys[0] != -1 && !LevelBase.isAnimating(doorBig1))
            {
                LevelBase.stampNow(item1Placed);
                LevelBase.stampNow(doorBig1, 1, 1);
                LevelBase.solveQuest("PlaceKey1");
            }

            if (keySlotCurrentKeys[1] != -1 && LevelBase.wasStamped(doorYardRight) == false)
            {
                LevelBase.stampNow(item2Placed);
                LevelBase.stampNow(doorYardRight, 1, 1);
                LevelBase.solveQuest("PlaceKey2");
            }

            if (keySlotCurrentKeys[2] != -1 && !LevelBase.wasStamped(stairsHider2))
            {
                LevelBase.stampNow(item3Placed);
                // The action camera is shown before the hider and stairs start their stamped
                // animations.
                CameraControls.showActionCamera(camActionStairsRight, 3, 1, 0.5f);
                LevelBase.stampNow(stairsHider2, 1, 2);
                LevelBase.stampNow(stairsRight, 1, 3);
                LevelBase.solveQuest("PlaceKey3");
            }

            // Taking the portal key solves "Puzzle5"; the key itself comes from item_pKey.
            if (item_pKey.focused)
            {
                CameraControls.takeItem<Items>(Items.PortalKey, true, true);
                LevelBase.solveQuest("Puzzle5");
            }
        }

        // DragStart and DragEnd share this code; end tells the handlers whether to commit a value
        // or to judge a puzzle.
        if (type == InteractionEventType.DragStart || type == InteractionEventType.DragEnd)
        {
            bool end = type == InteractionEventType.DragEnd;
            if (end)
            {
                // Releasing any drag resets the secret-lever timer, so the 6 seconds must be held
                // in one drag.
                secretLeverHolding = 0;
            }

            // Vertical drag moves the left yard door at 0.4 of the pointer difference. At release,
            // a value past 0.5 stamps the door open and locks it; otherwise stateOffset commits
            // the dragged value.
            if (CameraControls.getCurrentCamera() == camYardLeft && dooryLeft.usable)
            {
                LevelBase.stateOffset(dooryLeft, CameraControls.difference.y * 0.4f, end);
                if (end && dooryLeft.current > 0.5f)
                {
                    LevelBase.stampNow(dooryLeft);
                    dooryLeft.usable = false;
                }
            }

            // Horizontal drag moves a lever at twice the pointer difference, negated. Update reads
            // lever values above 0.6 or below 0.4 to drive the stairs.
            if (lHold1_handleFw.focused)
            {
                LevelBase.stateOffset(lev1, -CameraControls.difference.x * 2, end);

            }

            if (lHold2_handleFw.focused)
            {
                LevelBase.stateOffset(lev2, -CameraControls.difference.x * 2, end);

            }

            if (lHold3_handleFw.focused)
            {
                LevelBase.stateOffset(lev3, -CameraControls.difference.x * 2, end);

            }

            // handleLightPuzzle runs on both DragStart and DragEnd because it sits left of &&. A
            // solved state counts only at DragEnd; any other DragEnd clears the puzzle.
            if (CameraControls.getCurrentCamera() == camInt1)
            {
                if (handleLightPuzzle(puzzle1Buttons, puzzle1Connectors, ref litButtons1) && end)
                {
                    LevelBase.stampNow(i1Hider);
                }
                else
                {
                    if (end)
                    {
                        foreach (Element b in puzzle1Buttons)
                        {
                            LevelBase.stampNow(b, -5);
                        }
                        // A new array resets every button to unlit; "None" makes the next button
                        // entered toggle.
                        litButtons1 = new bool[litButtons1.Length];
                        currentFocusButton = "None";
                    }
                }
            }

            if (CameraControls.getCurrentCamera() == camInt2)
            {
                // Solving puzzle 2 opens doorBig2, the gate to camInt2_2 in the Up handler.
                if (handleLightPuzzle(puzzle2Buttons, puzzle2Connectors, ref litButtons2) && end)
                {
                    LevelBase.stampNow(doorBig2);
                    LevelBase.solveQuest("Puzzle2");
                }
                else
                {
                    if (end)
                    {
                        foreach (Element b in puzzle2Buttons)
                        {
                            LevelBase.stampNow(b, -5);
                        }
                        litButtons2 = new bool[litButtons2.Length];
                        currentFocusButton = "None";
                    }
                }
            }

            if (CameraControls.getCurrentCamera() == camInt2_3)
            {
                // Solving puzzle 3 opens doorMid, which the Up handler requires before the wheel
                // room.
                if (handleLightPuzzle(puzzle3Buttons, puzzle3Connectors, ref litButtons3) && end)
                {
                    LevelBase.stampNow(doorMid);
                    LevelBase.solveQuest("PortalRoomDoor");
                }
                else
                {
                    if (end)
                    {
                        foreach (Element b in puzzle3Buttons)
                        {
                            LevelBase.stampNow(b, -5);
                        }
                        litButtons3 = new bool[litButtons3.Length];
                        currentFocusButton = "None";
                    }
                }
            }

            if (CameraControls.getCurrentCamera() == camPuzzle1)
            {
                // The fixed tiles {5, 11} here must match init and the reset below. Completion
                // stamps p1Hider, which gates the Key2 pickup.
                if (handleLightPuzzleTiles(puzzle1Tiles, new string[] { "p1Light", "p1Background" }, new int[] { 5, 11 }, ref litTiles1) && end)
                {
                    LevelBase.stampNow(p1Hider);
                }
                else
                {
                    if (end)
                    {
                        // Reset: fixed tiles 5 and 11 are stamped lit with their sound, if it is
                        // not already playing, and all other tiles are unlit.
                        for (int i = 0; i < puzzle1Tiles.Length; i++)
                        {
                            switch (i)
                            {
                                case 5:
                                    LevelBase.stampNow(puzzle1Tiles[i], 5);
                                    if(!puzzle1Tiles[i].soundCustom.isPlaying())
                                    {
                                        AudioPlayer.play(puzzle1Tiles[i].soundCustom);
                                    }
                                    break;
                                case 11:
                                    LevelBase.stampNow(puzzle1Tiles[i], 5);
                                    if (!puzzle1Tiles[i].soundCustom.isPlaying())
                                    {
                                        AudioPlayer.play(puzzle1Tiles[i].soundCustom);
                                    }
                                    break;
                                default:
                                    LevelBase.stampNow(puzzle1Tiles[i], -5);
                                    break;
                            }
                        }
                        // A new array followed by setting the fixed flags gives the same state
                        // init built.
                        litTiles1 = new bool[litTiles1.Length];
                        litTiles1[5] = true;
                        litTiles1[11] = true;
                        currentFocusTile = "None";
                    }
                }
            }

            if (CameraControls.getCurrentCamera() == camPuzzle2)
            {
                // This also requires stairsHider1 to be unstamped, so it can succeed only once.
                // After that, each DragEnd on this camera goes to the reset branch.
                if (handleLightPuzzleTiles(puzzle2Tiles, new string[] { "p2Light", "p2Block", "p2Background" }, new int[] { 6, 12, 20 }, ref litTiles2) && !LevelBase.wasStamped(stairsHider1) && end)
                {
                    // Shows the stairs through an action camera while stairsHider1 and stairsLeft
                    // animate; stampNow(stairsLeft, 1, 1) passes an extra 1 where the hider uses
                    // defaults.
                    CameraControls.showActionCamera(camActionStairs1, 2, 0, 0.5f);
                    LevelBase.stampNow(stairsHider1);
                    LevelBase.stampNow(stairsLeft, 1, 1);
                    LevelBase.solveQuest("Puzzle4");
                }

                else
                {
                    if (end)
                    {
                        // Same reset as puzzle 1, with fixed tiles 6, 12 and 20.
                        for (int i = 0; i < puzzle2Tiles.Length; i++)
                        {
                            switch (i)
                            {
                                case 6:
                                    LevelBase.stampNow(puzzle2Tiles[i], 5);
                                    if (!puzzle2Tiles[i].soundCustom.isPlaying())
                                    {
                                        AudioPlayer.play(puzzle2Tiles[i].soundCustom);
                                    }
                                    break;
                                case 12:
                                    LevelBase.stampNow(puzzle2Tiles[i], 5);
                                    if (!puzzle2Tiles[i].soundCustom.isPlaying())
                                    {
                                        AudioPlayer.play(puzzle2Tiles[i].soundCustom);
                                    }
                                    break;
                                case 20:
                                    LevelBase.stampNow(puzzle2Tiles[i], 5);
                                    if (!puzzle2Tiles[i].soundCustom.isPlaying())
                                    {
                                        AudioPlayer.play(puzzle2Tiles[i].soundCustom);
                                    }
                                    break;
                                default:
                                    LevelBase.stampNow(puzzle2Tiles[i], -5);
                                    break;
                            }
                        }
                        litTiles2 = new bool[litTiles2.Length];
                        litTiles2[6] = true;
                        litTiles2[12] = true;
                        litTiles2[20] = true;
                        currentFocusTile = "None";
                    }
                }
            }

            if (CameraControls.getCurrentCamera() == camPuzzle3)
            {
                // With an empty fixed list, completion needs all 24 tiles lit. It stamps p3Hider.
                if (handleLightPuzzleTiles(puzzle3Tiles, new string[] { "p3Light", "p3Block", "p3Background" }, new int[] { }, ref litTiles3) && end)
                {
                    LevelBase.stampNow(p3Hider);
                }
                else
                {
                    if (end)
                    {
                        // With no fixed tiles, the reset simply unlights every tile.
                        foreach (Element b in puzzle3Tiles)
                        {
                            LevelBase.stampNow(b, -5);
                        }
                        litTiles3 = new bool[litTiles3.Length];
                        currentFocusTile = "None";
                    }
                }
            }


        }

        // Runs every frame: the stairs quest check, the idle pulse on puzzle 1's buttons and the
        // wheel-room controls.
        if (type == InteractionEventType.Update)
        {
            // This is the same 0.1 alignment test as the goUpStairs click; stairsQuestPending makes
            // the quest fire a single time.
            if (LevelBase.closeEnough(stairs1.current, stairs2.current, 0.1f) && LevelBase.closeEnough(stairs1.current, stairs3.current, 0.1f)&&stairsQuestPending)
            {
                stairsQuestPending = false;
                LevelBase.solveQuest("Stairs");
            }

            //HandleLightPuzzle focuses
            if (!LevelBase.wasStamped(i1Hider))
            {
                for(int i = 0; i < puzzle1Buttons.Length; i++)
                {
                    if (litButtons1[i] == false)
                    {
                        if (puzzle1Buttons[i].current == 0)
                        {
                            LevelBase.stampNow(puzzle1Buttons[i], 1.5f);
                            AudioPlayer.play(puzzle1Buttons[i].soundCustom);
                            break;
                        } else if(puzzle1Buttons[i].current == 1)
                        {
                            LevelBase.stampNow(puzzle1Buttons[i], -1.5f);
                            break;
                        } else
                        {
                            break;
                        }
                    }
                }
            }


            //Wheel and lever controls
            if (CameraControls.getCurrentCamera() == camWheel)
            {
                //Auto rotation and operation for stairs 1
                if (lHold1_handleFw.focused)
                {
                    // While lever 1 is held, stairs1 moves 0.5 per second in the lever's
                    // direction; for example, at 60 fps deltaTime ≈ 0.0167 gives ≈ 0.0083 per
                    // frame. In the 0.4–0.6 band the track does not move.
                    if (lev1.current > 0.6f)
                    {
                        LevelBase.stateOffset(stairs1, Time.deltaTime * 0.5f, true);
                    }
                    else if (lev1.current < 0.4f)
                    {
                        LevelBase.stateOffset(stairs1, -Time.deltaTime * 0.5f, true);
                    }

                } else
                {
                    // Released: the lever springs back to 0.5 and the track drifts at 0.5 per
                    // second toward the hotspot pickHotspot chooses from stairsHotspot.
                    LevelBase.stateTowards(lev1, 0.5f, 1, true);
                    LevelBase.moveTowardsHotspot(stairs1, LevelBase.pickHotspot(stairs1, stairsHotspot), Time.deltaTime * 0.5f);
                }

                //Auto rotation and operation for stairs 2
                if (lHold2_handleFw.focused)
                {
                    if (lev2.current > 0.6f)
                    {
                        LevelBase.stateOffset(stairs2, Time.deltaTime * 0.5f, true);
                    }
                    else if (lev2.current < 0.4f)
                    {
                        LevelBase.stateOffset(stairs2, -Time.deltaTime * 0.5f, true);
                    }

                }
                else
                {
                    LevelBase.stateTowards(lev2, 0.5f, 1, true);
                    LevelBase.moveTowardsHotspot(stairs2, LevelBase.pickHotspot(stairs2, stairsHotspot), Time.deltaTime * 0.5f);
                }

                //Auto rotation and operation for stairs 3
                if (lHold3_handleFw.focused)
                {
                    // Holding lever 3 forward also adds to secretLeverHolding. After 6 seconds it
                    // stamps sRight and sLeft and makes note3 usable, once, because of the
                    // wasStamped(sRight) guard. sLeft is what the Up handler requires for the
                    // secret camera.
                    if (lev3.current > 0.6f)
                    {
                        secretLeverHolding += Time.deltaTime;

                        if (secretLeverHolding >= 6 && !LevelBase.wasStamped(sRight))
                        {
                            LevelBase.stampNow(sRight);
                            LevelBase.stampNow(sLeft);
                            note3.usable = true;
                        }

                        LevelBase.stateOffset(stairs3, Time.deltaTime * 0.5f, true);
                    }
                    else if (lev3.current < 0.4f)
                    {
                        LevelBase.stateOffset(stairs3, -Time.deltaTime * 0.5f, true);
                    }

                } else
                {
                    LevelBase.stateTowards(lev3, 0.5f, 1, true);
                    LevelBase.moveTowardsHotspot(stairs3, LevelBase.pickHotspot(stairs3, stairsHotspot), Time.deltaTime * 0.5f);
                }
            }
        }
    }

    /// <summary>
    /// Handles all of the logic for selecting/deselecting tiles in sub Puzzles 1-3
    /// </summary>
    /// <param name="puzzleTiles">All tiles associated with a sub puzzle</param>
    /// <param name="raycastTags">The key words used to perform the raycast (object raycast)</param>
    /// <param name="alwaysLitTiles">All tiles that are always lit (0-indexed)</param>
    /// <param name="litTiles">Reference to a bool array that saves the state of all tiles lit (true) or not lit (false)</param>
    /// <returns>
    /// bool (returns true if the sub puzzle is complete, false otherwise)
    /// </returns>
    private static bool handleLightPuzzleTiles(Element[] puzzleTiles, string[] raycastTags, int[] alwaysLitTiles, ref bool[] litTiles)
    {
        // Choose the first tile the user clicks on and save its position if in Sub Puzzle 2
        string raycast = objectRaycast(raycastTags);
        // raycast is the full name of a hit object whose name contains one of raycastTags,
        // preferring earlier tags, or "None".
        Debug.Log(raycast);
        // Nothing hit, or a hit on a p2 Block object, clears all tiles except the fixed ones,
        // which are re-lit with sound. Setting focus to "None" also triggers the full reset at the
        // end of this call.
        if (raycast == "None" || raycast.Contains("Block")) // Clear all tiles if stop raycasting at a block (Sub Puzzle 2)
        {
            currentFocusTile = "None";
            
            litTiles = new bool[litTiles.Length];
            foreach (int tile in alwaysLitTiles)
            {
                litTiles[tile] = true;
                LevelBase.stampNow(puzzleTiles[tile], 5);
                if (!puzzleTiles[tile].soundCustom.isPlaying())
                {
                    AudioPlayer.play(puzzleTiles[tile].soundCustom);
                }
            }
        }

        // Check if we are done: all tiles are selected
        bool allLit = true;
        // Completion is checked before this event's hit is applied, so the hit that lights the
        // last tile reports success only on the next call; for puzzle 1 that is the DragEnd, which
        // processEvent requires.
        foreach (bool lit in litTiles)
        {
            if (!lit)
            {
                allLit = false;
            }
        }
        if (allLit)
            return true;  // Sub Puzzle Completed

        // A tile matches when the part of its element name after the first '.' equals the hit
        // object's name.
        for (int i = 0; i < puzzleTiles.Length; i++)
        {
            if (puzzleTiles[i].name.Split('.')[1] == raycast)
            {
                // The tile toggles only when focus moves onto it, so repeated calls over the same
                // tile do not flip it back and forth.
                if (currentFocusTile != puzzleTiles[i].name)
                {
                    // Update state and tile position
                    if (lastLitTile == null)
                    {
                        litTiles[i] = !litTiles[i];
                        lastLitTile = puzzleTiles[i];
                        currentFocusTile = puzzleTiles[i].name;
                    }
                    else
                    {
                        // The first tile of a path is always accepted. A later tile is accepted if
                        // its distance from lastLitTile is close to 4.9 (tolerance 0.25); in
                        // puzzles 2 and 3, close to 2.6 (tolerance 0.8) is accepted as well. Any
                        // other tile sets focus to "None", which resets the path below.
                        if (((raycastTags[0] == "p2Light" || raycastTags[0] == "p3Light")
                            && LevelBase.closeEnough(Vector3.Distance(lastLitTile.gameObject.transform.position, puzzleTiles[i].gameObject.transform.position), 2.6f, 0.8f))
                            || LevelBase.closeEnough(Vector3.Distance(lastLitTile.gameObject.transform.position, puzzleTiles[i].gameObject.transform.position), 4.9f, 0.25f))
                        {
                            litTiles[i] = !litTiles[i];
                            lastLitTile = puzzleTiles[i];
                            currentFocusTile = puzzleTiles[i].name;
                        }
                        else
                        {
                            currentFocusTile = "None";
                        }
                    }
                }

                // Light tile and sound
                if (litTiles[i])
                {
                    lastLitTile = puzzleTiles[i];
                    LevelBase.stampNow(puzzleTiles[i], 5);
                    if (!puzzleTiles[i].soundCustom.isPlaying() && puzzleTiles[i].current < 1)
                    {
                        AudioPlayer.play(puzzleTiles[i].soundCustom);
                    }
                }
                else // Unlight tile
                {
                    LevelBase.stampNow(puzzleTiles[i], -5);
                }
            }
        }


        // Stopped clicking on tiles: deselect all tiles and start over
        if (currentFocusTile == "None")
        {
            litTiles = new bool[litTiles.Length];
            lastLitTile = null;
            for(int i = 0; i < puzzleTiles.Length; i++)
            {
                LevelBase.stampNow(puzzleTiles[i], -5);
            }
            foreach (int tile in alwaysLitTiles)
            {
                litTiles[tile] = true;
                LevelBase.stampNow(puzzleTiles[tile], 5);
                if (!puzzleTiles[tile].soundCustom.isPlaying() && puzzleTiles[tile].current < 1)
                {
                    AudioPlayer.play(puzzleTiles[tile].soundCustom);
                }
            }
        }

        // Every path that is not complete ends here, including right after a reset.
        return false;  // Not yet completed
    }

    /// <summary>
    /// Handles all of the logic for selecting/deselecting buttons in sub Puzzles 1-3
    /// </summary>
    /// <param name="puzzleButtons">All buttons associated with a sub puzzle</param>
    /// <param name="puzzleConnectors">All connectors associated with a sub puzzle</param>
    /// <param name="litButtons">Reference to a bool array that saves the state of all buttons lit (true) or not lit (false)</param>
    /// <returns>
    /// bool (returns true if the sub puzzle is complete, false otherwise)
    /// </returns>
    private static bool handleLightPuzzle(Element[] puzzleButtons, Element[] puzzleConnectors, ref bool[] litButtons)
    {
        // Counts the true entries with LINQ's Count(predicate).
        Debug.Log("Number of lit buttons: " + litButtons.Count(c => c));

        // Choose the first button the user clicks on and save its position
        string raycast = objectRaycast(new string[] { "int", "dont" });
        // Hits on buttons ("int") take priority over connectors ("dont"). A miss clears the flags
        // but leaves the visuals to the nothingHit reset below.
        if (raycast == "None") // Clear all buttons if the ray hits no button or connector
        {
            currentFocusButton = "None";
            litButtons = new bool[litButtons.Length];
        }

        // Indicates if all buttons are lit
        bool allLit = true;
        // As with tiles, completion is judged from the flags before this call's hit is applied.
        foreach(bool isLit in litButtons)
        {
            if (!isLit)
            {
                allLit = false;
            }
        }

        if (allLit)
            return true;  // Sub Puzzle Completed
        
        bool nothingHit = true;

        // Search for clicked button
        for (int i = 0; i < puzzleButtons.Length; i++)
        {
            Debug.Log("raycast " + raycast);
            // Contains, not equality: any button whose name contains the hit object's name counts
            // as hit.
            if (puzzleButtons[i].name.Contains(raycast))
            {
                // Toggles only when focus arrives from elsewhere. Because a connector takes focus
                // without toggling, crossing a connector and re-entering a lit button unlights it.
                if (currentFocusButton != puzzleButtons[i].name)
                {
                    litButtons[i] = !litButtons[i];
                    currentFocusButton = puzzleButtons[i].name;
                }

                // Light button
                if (litButtons[i])
                {
                    LevelBase.stampNow(puzzleButtons[i], 5);
                    if (!puzzleButtons[i].soundCustom.isPlaying() && puzzleButtons[i].current < 1)
                    {
                        AudioPlayer.play(puzzleButtons[i].soundCustom);
                    }
                }
                else
                {
                    LevelBase.stampNow(puzzleButtons[i], -5);
                }
                nothingHit = false;
            }
        }

        // Passing over a connector keeps the drag alive without lighting anything, and nothingHit
        // stays false.
        for (int i = 0; i < puzzleConnectors.Length; i++)
        {
            if (puzzleConnectors[i].name.Contains(raycast))
            {
                currentFocusButton = puzzleConnectors[i].name;
                nothingHit = false;
            }
        }

        // Reverted everything: everything off
        if (nothingHit)
        {
                currentFocusButton = "None";
                litButtons = new bool[litButtons.Length];

                for (int i = 0; i < puzzleButtons.Length; i++)
                {
                    LevelBase.stampNow(puzzleButtons[i], -5);
                }

        }

        // Puzzle success is reported only through the all-lit check above.
        return false;  // Not yet completed
    }

    /// <summary>
    /// Returns the first object found when casting a ray forward in the world. Requires a keyword
    /// option to specify what object you are looking for
    /// </summary>
    /// <param name="keyWords">(Required) The keywords of the name of the object you are looking for</param>
    /// <returns>
    /// string (The keyword found while raycasting) None if not found.
    /// </returns>
    private static string objectRaycast(string[] keyWords)
    {// Check only if these words are in the object name. Pass in the type of object you need to search for

        // Casts one ray from the main camera through the mouse position and collects every
        // collider along it, not just the nearest.
        RaycastHit[] hits = Physics.RaycastAll(Camera.main.ScreenPointToRay(Input.mousePosition));

        if (hits.Length > 0)
        {
            // One slot per keyword. A later hit that contains the same keyword overwrites an
            // earlier one, so which object wins for a keyword depends on the order RaycastAll
            // returns hits in, which Unity does not guarantee.
            string[] keywordMatches = new string[keyWords.Length];
            foreach(RaycastHit rayHit in hits)
            {
                for (int i = 0; i < keyWords.Length; i++)
                {
                    if (rayHit.collider.gameObject.name.Contains(keyWords[i]))
                    {
                        keywordMatches[i] = rayHit.collider.gameObject.name;
                    }
                }
            }
            // Returns the match for the earliest keyword that had any hit, so keyword order sets
            // the priority.
            foreach (String word in keywordMatches)
            {
                if (word != null)
                {
                    return word;
                }
            }
            // Hits that contain none of the keywords give the same "None" as no hit at all.
            return "None";
        }
        else
        {
            return "None";
        }

    }
}
