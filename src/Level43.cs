/*
 * Runs one level as static state. init wires up scene elements, builds four sliding-block grid
 * puzzles and attaches sounds; processEvent then receives every interaction event and drives all
 * progression. Each event goes first to the four puzzles. After that, Down and DragEnd move levers
 * and doors, Up handles taps on zooms, items, item slots and the portal, and Update checks lever
 * thresholds, gate conditions and puzzle completion to unlock the next areas. Progress is mostly
 * recorded by stamping elements and toggling usable and visible flags, which later checks read
 * back through wasStamped. save and load handle the start-camera flag and the four puzzles in one
 * fixed order, and load relies on init having already created the puzzles and registered their
 * shapes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class Level43 : LevelBase43
{
    /// <summary>
    /// Looked up by name once in init and kept here, because GameObject.Find only returns active
    /// objects and init deactivates this one right after finding it; this stored reference is how
    /// the portal key placement turns it back on.
    /// </summary>
    private static GameObject portalEffect;
    /// <summary>
    /// Snow particle systems stopped in init. Each one starts when its matching shape lever passes
    /// the commit threshold in Update: the unsuffixed one for the triangle lever, L for the square
    /// lever, R for the penta lever.
    /// </summary>
    private static ParticleSystem pParticlesSnowDrop;
    private static ParticleSystem pParticlesSnowDropL;
    private static ParticleSystem pParticlesSnowDropR;

    /// <summary>
    /// False until the first Update event after init, which moves from camStart to camMain; it is
    /// saved so that a loaded game does not repeat that move.
    /// </summary>
    private static bool startCamWasTriggered;

    /// <summary>
    /// The four grid puzzles are created in init. processEvent feeds them every event, and their
    /// isSolved results unlock doors and handles in Update.
    /// </summary>
    private static SokobanPuzzle sokobanPuzzle1;
    private static SokobanPuzzle sokobanPuzzle2;
    private static SokobanPuzzle sokobanPuzzle3;
    private static SokobanPuzzle sokobanPuzzle4;
    
    /// <summary>
    /// Reads in exactly the order save writes: the start-camera flag, then puzzles 1 to 4. Must run
    /// after init, because each puzzle's load fills the shapes and button slots that init created
    /// rather than building them.
    /// </summary>
    public static void load(BinaryReader reader) {
        startCamWasTriggered = reader.ReadBoolean();
        sokobanPuzzle1.load(reader);
        sokobanPuzzle2.load(reader);
        sokobanPuzzle3.load(reader);
        sokobanPuzzle4.load(reader);
    }

    /// <summary>
    /// The field order here defines the saved layout that load reads back, so adding state means
    /// changing both methods in the same way.
    /// </summary>
    public static void save(BinaryWriter writer) {
        writer.Write(startCamWasTriggered);
        sokobanPuzzle1.save(writer);
        sokobanPuzzle2.save(writer);
        sokobanPuzzle3.save(writer);
        sokobanPuzzle4.save(writer);
    }

    /// <summary>
    /// Builds the level's starting state: base setup, quests and items, the four puzzles, camera
    /// types, hidden or disabled elements, sounds and movement sounds. It ends by pushing camStart;
    /// the move on to camMain happens on the first Update in processEvent.
    /// </summary>
    public static void init() {
        initLevel();

        initQuests(quests, quests);
        // Five offset entries for five item elements, the same count as the values of the Items
        // enum.
        initItems(typeof(Items), new[] {
            new ItemTransformOffset(0, 0, 0, 21.963f, -81.541f, -147.201f, 16),
            new ItemTransformOffset(0, 0, 0, 154.425f, 79.46f, 31.75699f, 17.5f),
            new ItemTransformOffset(0, 0, 0, -46.9f, 27.8f, -183.271f, 14.5f),
            new ItemTransformOffset(0, 0, 0, -3.216f, -52.681f, 22.837f, 33),
            new ItemTransformOffset(0, 0, 0, 15.811f, -96.447f, -64.701f, 18),
        }, item_Triangle, item_Square, item_Penta, item_Key2, item_portalKey);

        {
            // Puzzle 1 grid, indexed [row, column]. Marks are fixed target cells, while shapes
            // keep their own coordinates. The circle starts at column 0, row 0 and must reach the
            // Circle mark at row 0, column 1; the triangle starts at column 1, row 1 and must
            // reach row 1, column 0.
            GridMark[,] initialGrid = {
                { GridMark.Empty, GridMark.Circle },
                { GridMark.Triangle, GridMark.Empty }
            };
            // World positions use the same [row, column] layout as the grid, so spot1 to spot4 run
            // row by row, and a shape at column x, row y is drawn at gridPositions[y, x].
            Vector3[,] gridPositions = {
                { empP1spot1.gameObject.transform.position, empP1spot2.gameObject.transform.position },
                { empP1spot3.gameObject.transform.position, empP1spot4.gameObject.transform.position }
            };
            // process uses each button's array index as the column it moves (top, bottom lists) or
            // the row it moves (left, right lists).
            sokobanPuzzle1 = new SokobanPuzzle(initialGrid, gridPositions,
                p1bTopList, p1bBotList, p1bLeftList, p1bRightList);
            // registerShape takes the column first and the row second, the reverse of the grid's
            // [row, column] indexing.
            sokobanPuzzle1.registerShape(p1Circle, GridMark.Circle, 0, 0);
            sokobanPuzzle1.registerShape(p1Triangle, GridMark.Triangle, 1, 1);
        }
        
        {
            // In puzzle 2 the Wall at row 0, column 0 blocks every shape. The Fingers and Triangle
            // marks in row 0 and the Circle mark in row 1 each block every shape except their own.
            GridMark[,] initialGrid = {
                {GridMark.Wall, GridMark.Fingers, GridMark.Triangle},
                {GridMark.Circle, GridMark.Empty, GridMark.Empty},
                {GridMark.Empty, GridMark.Empty, GridMark.Empty}
            };
            Vector3[,] gridPositions = {
                {empP2spot1.gameObject.transform.position, empP2spot2.gameObject.transform.position, empP2spot3.gameObject.transform.position},
                {empP2spot4.gameObject.transform.position, empP2spot5.gameObject.transform.position, empP2spot6.gameObject.transform.position},
                {empP2spot7.gameObject.transform.position, empP2spot8.gameObject.transform.position, empP2spot9.gameObject.transform.position}
            };
            sokobanPuzzle2 = new SokobanPuzzle(initialGrid, gridPositions,
                p2bTopList, p2bBotList, p2bLeftList, p2bRightList);
            // Starting cells as (column, row): circle (2,1), triangle (1,1), fingers (0,2); each
            // of these cells is Empty, so no shape starts on its own mark.
            sokobanPuzzle2.registerShape(p2Circle, GridMark.Circle, 2, 1);
            sokobanPuzzle2.registerShape(p2Triangle, GridMark.Triangle, 1, 1);
            sokobanPuzzle2.registerShape(p2Fingers, GridMark.Fingers, 0, 2);
        }
        
        {
            // Puzzle 3 adds a fourth mark, T, with walls at rows 1 and 2 of column 1 and at row 2,
            // column 3.
            GridMark[,] initialGrid = {
                {GridMark.T, GridMark.Empty, GridMark.Empty, GridMark.Empty},
                {GridMark.Empty, GridMark.Wall, GridMark.Empty, GridMark.Circle},
                {GridMark.Empty, GridMark.Wall, GridMark.Empty, GridMark.Wall},
                {GridMark.Triangle, GridMark.Empty, GridMark.Empty, GridMark.Fingers}
            };
            Vector3[,] gridPositions = {
                {empP3spot1.gameObject.transform.position, empP3spot2.gameObject.transform.position, empP3spot3.gameObject.transform.position, empP3spot4.gameObject.transform.position},
                {empP3spot5.gameObject.transform.position, empP3spot6.gameObject.transform.position, empP3spot7.gameObject.transform.position, empP3spot8.gameObject.transform.position},
                {empP3spot9.gameObject.transform.position, empP3spot10.gameObject.transform.position, empP3spot11.gameObject.transform.position, empP3spot12.gameObject.transform.position},
                {empP3spot13.gameObject.transform.position, empP3spot14.gameObject.transform.position, empP3spot15.gameObject.transform.position, empP3spot16.gameObject.transform.position}
            };
            sokobanPuzzle3 = new SokobanPuzzle(initialGrid, gridPositions,
                p3bTopList, p3bBotList, p3bLeftList, p3bRightList);
            sokobanPuzzle3.registerShape(p3Circle, GridMark.Circle, 1, 3);
            sokobanPuzzle3.registerShape(p3Triangle, GridMark.Triangle, 2, 1);
            sokobanPuzzle3.registerShape(p3Fingers, GridMark.Fingers, 2, 0);
            sokobanPuzzle3.registerShape(p3T, GridMark.T, 3, 0);
        }
        
        {
            // Puzzle 4 walls off column 0 except row 2, so shapes can only enter that column
            // through row 2.
            GridMark[,] initialGrid = {
                {GridMark.Wall, GridMark.Empty, GridMark.Empty, GridMark.Empty},
                {GridMark.Wall, GridMark.Empty, GridMark.T, GridMark.Empty},
                {GridMark.Empty, GridMark.Empty, GridMark.Circle, GridMark.Fingers},
                {GridMark.Wall, GridMark.Empty, GridMark.Empty, GridMark.Triangle}
            };
            Vector3[,] gridPositions = {
                {empP4spot1.gameObject.transform.position, empP4spot2.gameObject.transform.position, empP4spot3.gameObject.transform.position, empP4spot4.gameObject.transform.position},
                {empP4spot5.gameObject.transform.position, empP4spot6.gameObject.transform.position, empP4spot7.gameObject.transform.position, empP4spot8.gameObject.transform.position},
                {empP4spot9.gameObject.transform.position, empP4spot10.gameObject.transform.position, empP4spot11.gameObject.transform.position, empP4spot12.gameObject.transform.position},
                {empP4spot13.gameObject.transform.position, empP4spot14.gameObject.transform.position, empP4spot15.gameObject.transform.position, empP4spot16.gameObject.transform.position}
            };
            sokobanPuzzle4 = new SokobanPuzzle(initialGrid, gridPositions,
                p4bTopList, p4bBotList, p4bLeftList, p4bRightList);
            sokobanPuzzle4.registerShape(p4Circle, GridMark.Circle, 3, 0);
            sokobanPuzzle4.registerShape(p4Triangle, GridMark.Triangle, 2, 0);
            sokobanPuzzle4.registerShape(p4Fingers, GridMark.Fingers, 1, 3);
            sokobanPuzzle4.registerShape(p4T, GridMark.T, 2, 3);
        }

        // The main view and the temple views get different camera types.
        camMain.cameraType = CameraType.LookX150;
        camTemple1Inside.cameraType = CameraType.LookX50;
        camTemple2Inside.cameraType = CameraType.LookX50;
        camTemple2Base.cameraType = CameraType.LookX50;

        // Reset here so a fresh start triggers the move from camStart to camMain; load overwrites
        // it when a save is read after init.
        startCamWasTriggered = false;
        leverTriangle.dragPriority = true;
        leverSquare.dragPriority = true;
        leverPenta.dragPriority = true;
        snowFlyZoom.dragPriority = true;

        // The three shape levers stay unusable until their shape is placed in the matching slot in
        // processEvent, and the placed shapes stay hidden until then.
        leverTriangle.usable = false;
        leverSquare.usable = false;
        leverPenta.usable = false;
        trianglePlaced.visible = false;
        squarePlaced.visible = false;
        pentaPlaced.visible = false;
        // lever2Gate3 appears only once Key2 is used on lever2Gate3Area. portalKeyPlaced stays
        // hidden until the portal key is used, and portalGate finishes the level only once
        // portalKeyPlaced is visible.
        lever2Gate3.visible = false;
        portalKeyPlaced.visible = false;
        
        portalEffect = GameObject.Find("portalF3Effect");
        portalEffect.SetActive(false);
        zadnji.visible = false;
        
        pParticlesSnowDrop = GameObject.Find("F3SnowDrop").GetComponent<ParticleSystem>();
        pParticlesSnowDrop.Stop();
        
        pParticlesSnowDropL = GameObject.Find("F3SnowDropL").GetComponent<ParticleSystem>();
        pParticlesSnowDropL.Stop();
        
        pParticlesSnowDropR = GameObject.Find("F3SnowDropR").GetComponent<ParticleSystem>();
        pParticlesSnowDropR.Stop();
        
        // The seven ice falls stay hidden until crack3 is tapped.
        iceFall1.visible = false;
        iceFall2.visible = false;
        iceFall3.visible = false;
        iceFall4.visible = false;
        iceFall5.visible = false;
        iceFall6.visible = false;
        iceFall7.visible = false;
        
        // Of the three cracks, only crack1 is left visible; each tap on a crack hides it and shows
        // the next one.
        crack2.visible = false;
        crack3.visible = false;

        // Zooms to later areas start disabled. Update and the Up handling enable each one when its
        // lever, gate, door or puzzle condition is met.
        acrossTemple1Zoom.usable = false;
        acrossTemple2Zoom.usable = false;
        acrossTemple3Zoom.usable = false;
        temple1InsideZoom.usable = false;
        temple2InsideZoom.usable = false;
        t1InsideRightZoom.usable = false;
        t2InsideRightZoom.usable = false;
        t1HandleZoom.usable = false;
        t3HandleZoom.usable = false;
        temple3InsideZoom.usable = false;
        t1OpenZoom.usable = false;
        t2OpenZoom.usable = false;
        note3Zoom.usable = false;
        note3.usable = false;

        // The triangle item is not disabled here. The square and penta become collectable when
        // puzzles 2 and 3 are solved, Key2 when crack3 is tapped, and the portal key after the
        // second snow clearing.
        item_Square.usable = false;
        item_Penta.usable = false;
        item_Key2.usable = false;
        item_portalKey.usable = false;

        // The level opens on camStart, and processEvent's first Update pushes camMain on top of
        // it.
        CameraControls.pushCamera(camStart);

        note3Hider.soundSlide = new Sound(AudioLib.rockSlide_04_F3);
        // Every snow element in snowHList gets the same clearing sound settings.
        foreach(Element snow in snowHList) {
            snow.soundActivate = new Sound(AudioLib.clearSnow, 0.2f);
        }
        triangleDoor.soundActivate = new Sound(AudioLib.useBig_01_F3);
        triangleDoor.soundSlide = new Sound(AudioLib.rockSlide_04_F3);
        leverTriangle.soundSlide = new Sound(AudioLib.rockSlide_03_F3);
        ice1.soundActivate = new Sound(AudioLib.lvl43batchLake_F3,false,50,500,1.0f);
        lever1Gate1.soundSlide = new Sound(AudioLib.rockSlide_04_F3);
        lever2Gate1.soundSlide = new Sound(AudioLib.rockSlide_04_F3);
        gateTemple1.soundActivate = new Sound(AudioLib.doorLarge_01_F3);
        doorT1Right.soundActivate = new Sound(AudioLib.doorLarge_01_F3);
        doorT1left.soundSlide = new Sound(AudioLib.rockSlide_05_F3);
        handle2door2.soundSlide = new Sound(AudioLib.rockSlide_04_F3);
        // Every button of puzzles 1 and 2 gets the same drag sound; puzzles 3 and 4 get the same
        // treatment further down.
        foreach(Element button in p1bTopList) {
            button.soundActivate = new Sound(AudioLib.rockDragShort);
        }
        foreach(Element button in p1bRightList) {
            button.soundActivate = new Sound(AudioLib.rockDragShort);
        }
        foreach(Element button in p1bLeftList) {
            button.soundActivate = new Sound(AudioLib.rockDragShort);
        }
        foreach(Element button in p1bBotList) {
            button.soundActivate = new Sound(AudioLib.rockDragShort);
        }
        foreach(Element button in p2bTopList) {
            button.soundActivate = new Sound(AudioLib.rockDragShort);
        }
        foreach(Element button in p2bRightList) {
            button.soundActivate = new Sound(AudioLib.rockDragShort);
        }
        foreach(Element button in p2bLeftList) {
            button.soundActivate = new Sound(AudioLib.rockDragShort);
        }
        foreach(Element button in p2bBotList) {
            button.soundActivate = new Sound(AudioLib.rockDragShort);
        }
        foreach(Element crack in crackList) {
            crack.soundActivate = new Sound(AudioLib.iceCracks);
        }
        iceFall5.soundActivate = new Sound(AudioLib.iceFall);
        squareDoor.soundActivate = new Sound(AudioLib.useBig_01_F3);
        squareDoor.soundSlide = new Sound(AudioLib.rockSlide_04_F3);
        leverSquare.soundSlide = new Sound(AudioLib.rockSlide_03_F3);
        ice9.soundActivate = new Sound(AudioLib.lvl43batchLake_F3,false,50,500,1.0f);
        lever1Gate2.soundSlide = new Sound(AudioLib.rockSlide_04_F3);
        lever2Gate2.soundSlide = new Sound(AudioLib.rockSlide_04_F3);
        gateTemple2.soundActivate = new Sound(AudioLib.doorLarge_01_F3);
        doorT2Right.soundActivate = new Sound(AudioLib.doorLarge_01_F3);
        doorT2left.soundSlide = new Sound(AudioLib.rockSlide_05_F3);
        handle3door2.soundSlide = new Sound(AudioLib.rockSlide_04_F3);
        foreach(Element button in p3bTopList) {
            button.soundActivate = new Sound(AudioLib.rockDragShort);
        }
        foreach(Element button in p3bRightList) {
            button.soundActivate = new Sound(AudioLib.rockDragShort);
        }
        foreach(Element button in p3bLeftList) {
            button.soundActivate = new Sound(AudioLib.rockDragShort);
        }
        foreach(Element button in p3bBotList) {
            button.soundActivate = new Sound(AudioLib.rockDragShort);
        }
        foreach(Element button in p4bTopList) {
            button.soundActivate = new Sound(AudioLib.rockDragShort);
        }
        foreach(Element button in p4bRightList) {
            button.soundActivate = new Sound(AudioLib.rockDragShort);
        }
        foreach(Element button in p4bLeftList) {
            button.soundActivate = new Sound(AudioLib.rockDragShort);
        }
        foreach(Element button in p4bBotList) {
            button.soundActivate = new Sound(AudioLib.rockDragShort);
        }
        pentaDoor.soundActivate = new Sound(AudioLib.useBig_01_F3);
        pentaDoor.soundSlide = new Sound(AudioLib.rockSlide_04_F3);
        leverPenta.soundSlide = new Sound(AudioLib.rockSlide_03_F3);
        ice5.soundActivate = new Sound(AudioLib.lvl43batchLake_F3,false,50,500,1.0f);
        gateTemple3.soundActivate = new Sound(AudioLib.doorLarge_01_F3);
        lever1Gate3.soundSlide = new Sound(AudioLib.rockSlide_04_F3);
        lever2Gate3.soundSlide = new Sound(AudioLib.rockSlide_04_F3);

        // This activation sound is removed again in Update just before the lever is stamped.
        lever2Gate3.soundActivate = new Sound(AudioLib.stoneButtonPress);

        registerPortalSounds(portalGate, portalKeyPlaced, zadnji);

        // Each CameraPairSound pairs a from-camera and a to-camera with a sound for moving between
        // them; the first entry has a null from-camera and covers arriving at camStart.
        initMovementSounds(new[] {
            new CameraPairSound(null, camStart, new Sound(AudioLib.snowWalkDeep, true)),
            new CameraPairSound(camStart, camMain, new Sound(AudioLib.snowWalkDeep, true)),
            new CameraPairSound(camMain, camLookTemple1, new Sound(AudioLib.snowRunDeep, true)),
            new CameraPairSound(camLookTemple1, camTemple1Door, new Sound(AudioLib.snowRockRun, true)),
            new CameraPairSound(camTemple1Door, camTemple1Inside, new Sound(AudioLib.rockWalk, true)),
            new CameraPairSound(camTemple1Inside, camt1InsideLeftVia, new Sound(AudioLib.rockWalk, true)),
            new CameraPairSound(camt1InsideLeftVia, camt1InsideLeft, new Sound(AudioLib.rockWalk, true)),
            new CameraPairSound(camTemple1Inside, camt1InsideRight, new Sound(AudioLib.rockWalk, true)),
            new CameraPairSound(camTemple1Inside, camHandle2, new Sound(AudioLib.rockWalk, true)),
            new CameraPairSound(camMain, camLookTemple2, new Sound(AudioLib.snowRunDeep, true)),
            new CameraPairSound(camLookTemple2, camTemple2Base, new Sound(AudioLib.snowRockRun, true)),
            new CameraPairSound(camTemple2Base, camHLever, new Sound(AudioLib.snowWalkDeep, true)),
            new CameraPairSound(camTemple2Base, camTemple2Door, new Sound(AudioLib.rockRun, true)),
            new CameraPairSound(camTemple2Door, camTemple2Inside, new Sound(AudioLib.rockWalk, true)),
            new CameraPairSound(camTemple2Inside, camTemple2LeftDoor, new Sound(AudioLib.rockWalk, true)),
            new CameraPairSound(camTemple2LeftDoor, camt2InsideLeft, new Sound(AudioLib.rockWalk, true)),
            new CameraPairSound(camTemple2Inside, camt2InsideRight, new Sound(AudioLib.rockWalk, true)),
            new CameraPairSound(camTemple2Inside, camHandle3, new Sound(AudioLib.snowWalkDeep, true)),
            new CameraPairSound(camMain, camLookTemple3, new Sound(AudioLib.snowRunDeep, true)),
            new CameraPairSound(camLookTemple3, camTemple3Door, new Sound(AudioLib.snowRockRun, true)),
            new CameraPairSound(camTemple3Door, camPortalGo, new Sound(AudioLib.rockWalk, true)),
            new CameraPairSound(camPortalGo, camThroughPortal, new Sound(AudioLib.rockWalk, true)),
        });
    }
    
    /// <summary>
    /// Quest names. Each one is passed to solveQuest at exactly one place in processEvent.
    /// </summary>
    private static string[] quests = new[] {
        "PlaceTriangle",
        "ReachPuzzle1",
        "SolvePuzzle1",
        "SolvePuzzle2",
        "PlaceSquare",
        "ReachPuzzle3",
        "SolvePuzzle3",
        "SolvePuzzle4",
        "PlacePenta",
        "GetKey",
        "UseKey"
    };
    
    /// <summary>
    /// Inventory item ids, passed to takeItem as they are and to usingItem cast to int.
    /// </summary>
    private enum Items {
        Triangle,
        Square,
        Penta,
        Key2,
        PortalKey
    }

    /// <summary>
    /// Cell contents of a puzzle grid. Empty and Wall are terrain; each of the other four names
    /// both a target cell and the shape that belongs on it. Marks are saved as int values, so the
    /// order of these values is part of the save format.
    /// </summary>
    private enum GridMark {
        Empty,
        Wall,
        Circle,
        Triangle,
        Fingers,
        T
    }

    /// <summary>
    /// A sliding-block grid puzzle. Grid cells never change after construction; only shape
    /// coordinates change. A button press slides every shape in one row or column by one cell. A
    /// shape blocked by an edge, a Wall, another shape's mark or another shape plays a short nudge
    /// instead. The puzzle is solved once every shape rests on its own mark.
    /// </summary>
    private class SokobanPuzzle {
        /// <summary>
        /// Passed as the last argument of every button stampNow call in process.
        /// </summary>
        private const bool buttonAnimationOverride = false;
        
        /// <summary>
        /// World units per second, multiplied by the frame time in updateShapePositions; at a
        /// deltaTime of 0.02 a shape moves at most 0.2 units per frame.
        /// </summary>
        private const float shapeMoveSpeed = 10;
        /// <summary>
        /// Distance a blocked shape is pushed out along its own up or right axis before it returns
        /// to its cell.
        /// </summary>
        private const float shapeInvalidMoveOffset = 0.5f;
        /// <summary>
        /// Speed passed to stampNow for the press animation of a puzzle button.
        /// </summary>
        private const float buttonAnimationSpeed = 2;

        /// <summary>
        /// Created lazily by the first registerShape call.
        /// </summary>
        private List<Shape> shapes;
        /// <summary>
        /// width is the column count and height the row count of grid; canMoveTo uses them for its
        /// bounds check.
        /// </summary>
        private int width;
        private int height;
        private GridMark[,] grid;
        /// <summary>
        /// Resting world position for each cell, indexed [row, column] like grid.
        /// </summary>
        private Vector3[,] gridWorldSpacePositions;

        /// <summary>
        /// Each array is indexed by the column (top, bottom) or row (left, right) that its button
        /// moves.
        /// </summary>
        private Element[] topButtons;
        private Element[] botButtons;
        private Element[] leftButtons;
        private Element[] rightButtons;

        /// <summary>
        /// Restores state in the layout save writes. Shapes are loaded by index into the entries
        /// already registered in init, so the registration order must match the saved order. The
        /// grid and position arrays are rebuilt with their saved sizes. A button count of -1 marks
        /// an array that was saved as null; otherwise at most the existing array's length of
        /// elements is read into the current array.
        /// </summary>
        public void load(BinaryReader reader) {
            int shapesCount;
            shapesCount = reader.ReadInt32();
            for(int i = 0; i < shapesCount; i++) {
                shapes[i].load(reader);
            }

            width = reader.ReadInt32();
            height = reader.ReadInt32();
            // The two sizes are read in argument order, rows then columns, matching save writing
            // GetLength(0) then GetLength(1).
            grid = new GridMark[reader.ReadInt32(), reader.ReadInt32()];
            for(int i = 0; i < grid.GetLength(0); i++) {
                for(int j = 0; j < grid.GetLength(1); j++) {
                    // Marks are stored as their int values, row by row.
                    grid[i, j] = (GridMark)reader.ReadInt32();
                }
            }
            gridWorldSpacePositions = new Vector3[reader.ReadInt32(), reader.ReadInt32()];
            for(int i = 0; i < gridWorldSpacePositions.GetLength(0); i++) {
                for(int j = 0; j < gridWorldSpacePositions.GetLength(1); j++) {
                    gridWorldSpacePositions[i, j] = UnityUtils.readVector3(reader);
                }
            }

            int count;
            count = reader.ReadInt32();
            if (count != -1) {
                for(int i = 0; i < Mathf.Min(topButtons.Length, count); i++) {
                    topButtons[i] = CameraControls.readElement(reader);
                }
            }

            count = reader.ReadInt32();
            if (count != -1) {
                for(int i = 0; i < Mathf.Min(botButtons.Length, count); i++) {
                    botButtons[i] = CameraControls.readElement(reader);
                }
            }

            count = reader.ReadInt32();
            if (count != -1) {
                for(int i = 0; i < Mathf.Min(leftButtons.Length, count); i++) {
                    leftButtons[i] = CameraControls.readElement(reader);
                }
            }

            count = reader.ReadInt32();
            if (count != -1) {
                for(int i = 0; i < Mathf.Min(rightButtons.Length, count); i++) {
                    rightButtons[i] = CameraControls.readElement(reader);
                }
            }
        }

        /// <summary>
        /// Writes the shapes, width and height, the grid with its two sizes, the world positions
        /// with their two sizes, then each button array as a count followed by its elements, or -1
        /// when the array is null.
        /// </summary>
        public void save(BinaryWriter writer) {
            writer.Write(shapes.Count);
            for(int i = 0; i < shapes.Count; i++) {
                shapes[i].save(writer);
            }

            writer.Write(width);
            writer.Write(height);
            writer.Write(grid.GetLength(0));
            writer.Write(grid.GetLength(1));
            for(int i = 0; i < grid.GetLength(0); i++) {
                for(int j = 0; j < grid.GetLength(1); j++) {
                    writer.Write((int)grid[i, j]);
                }
            }
            writer.Write(gridWorldSpacePositions.GetLength(0));
            writer.Write(gridWorldSpacePositions.GetLength(1));
            for(int i = 0; i < gridWorldSpacePositions.GetLength(0); i++) {
                for(int j = 0; j < gridWorldSpacePositions.GetLength(1); j++) {
                    UnityUtils.writeVector3(writer, gridWorldSpacePositions[i, j]);
                }
            }

            if (topButtons == null) {
                writer.Write(-1);
            } else {
                writer.Write(topButtons.Length);
                for(int i = 0; i < topButtons.Length; i++) {
                    CameraControls.writeElement(writer, topButtons[i]);
                }
            }

            if (botButtons == null) {
                writer.Write(-1);
            } else {
                writer.Write(botButtons.Length);
                for(int i = 0; i < botButtons.Length; i++) {
                    CameraControls.writeElement(writer, botButtons[i]);
                }
            }

            if (leftButtons == null) {
                writer.Write(-1);
            } else {
                writer.Write(leftButtons.Length);
                for(int i = 0; i < leftButtons.Length; i++) {
                    CameraControls.writeElement(writer, leftButtons[i]);
                }
            }

            if (rightButtons == null) {
                writer.Write(-1);
            } else {
                writer.Write(rightButtons.Length);
                for(int i = 0; i < rightButtons.Length; i++) {
                    CameraControls.writeElement(writer, rightButtons[i]);
                }
            }
        }

        /// <summary>
        /// Keeps references to the given arrays rather than copies. width comes from the column
        /// dimension and height from the row dimension, so a grid of 2 rows and 3 columns gives
        /// width 3 and height 2.
        /// </summary>
        public SokobanPuzzle(GridMark[,] initialGrid, Vector3[,] gridPositions, Element[] topButtons, Element[] botButtons,
            Element[] leftButtons, Element[] rightButtons) {
            width = initialGrid.GetLength(1);
            height = initialGrid.GetLength(0);
            grid = initialGrid;
            gridWorldSpacePositions = gridPositions;

            this.topButtons = topButtons;
            this.botButtons = botButtons;
            this.leftButtons = leftButtons;
            this.rightButtons = rightButtons;
        }

        /// <summary>
        /// x is the column and y the row of the shape's starting cell. Empty and Wall are rejected
        /// with a logged error because a shape's target must be one of the four shape marks that
        /// isSolved compares against grid.
        /// </summary>
        public void registerShape(Element shapeElement, GridMark shapeTargetMark, int x, int y) {
            if (shapeTargetMark == GridMark.Empty || shapeTargetMark == GridMark.Wall) {
                Debug.LogError("Can't place shape with target mark == Empty or Wall");
                return;
            }

            if(shapes == null) {
                shapes = new List<Shape>();
            }
            shapes.Add(new Shape(shapeElement, shapeTargetMark, x, y));
        }

        /// <summary>
        /// Once the puzzle is solved, all input is ignored, so its buttons stop moving shapes. On
        /// Up, each focused button whose previous press animation has finished moves its row or
        /// column, then restarts its own animation with unstamp and stampNow; a press during that
        /// animation does nothing. On Update, shapes are moved toward their cells using the frame
        /// time.
        /// </summary>
        public void process(InteractionEventType type) {
            if (isSolved()) return;
            if (type == InteractionEventType.Up) {
                for(int i = 0; i < topButtons.Length; i++) {
                    if(topButtons[i].focused && !LevelBase.isAnimating(topButtons[i])) {
                        moveColUp(i);
                        topButtons[i].current = 0;
                        LevelBase.unstamp(topButtons[i]);
                        LevelBase.stampNow(topButtons[i], buttonAnimationSpeed, 0, buttonAnimationOverride);
                    }
                }
                for(int i = 0; i < botButtons.Length; i++) {
                    if(botButtons[i].focused && !LevelBase.isAnimating(botButtons[i])) {
                        moveColDown(i);
                        botButtons[i].current = 0;
                        LevelBase.unstamp(botButtons[i]);
                        LevelBase.stampNow(botButtons[i], buttonAnimationSpeed, 0, buttonAnimationOverride);
                    }
                }
                for(int i = 0; i < leftButtons.Length; i++) {
                    if(leftButtons[i].focused && !LevelBase.isAnimating(leftButtons[i])) {
                        moveRowLeft(i);
                        leftButtons[i].current = 0;
                        LevelBase.unstamp(leftButtons[i]);
                        LevelBase.stampNow(leftButtons[i], buttonAnimationSpeed, 0, buttonAnimationOverride);
                    }
                }
                for(int i = 0; i < rightButtons.Length; i++) {
                    if(rightButtons[i].focused && !LevelBase.isAnimating(rightButtons[i])) {
                        moveRowRight(i);
                        rightButtons[i].current = 0;
                        LevelBase.unstamp(rightButtons[i]);
                        LevelBase.stampNow(rightButtons[i], buttonAnimationSpeed, 0, buttonAnimationOverride);
                    }
                }
            } else if (type == InteractionEventType.Update) {
                updateShapePositions(LevelTime.deltaTime);
            }
        }

        /// <summary>
        /// Returns false while any shape is still moving, so a move that puts every shape on its
        /// mark only counts once updateShapePositions has settled them. A shape is on target when
        /// grid[y, x] equals its targetMark; with one shape per mark, as registered in init, that
        /// means every mark is covered.
        /// </summary>
        public bool isSolved() {
            foreach(Shape shape in shapes) {
                if(shape.isMoving) {
                    return false;
                }

                if(shape.targetMark != grid[shape.y, shape.x]) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Moves every shape in column colNum up by numberOfMoves rows (y decreases); a negative
        /// count moves them down. Shapes are tried pass after pass until a pass moves nothing, so a
        /// shape blocked by a neighbour that moves later in the same pass gets another try.
        /// wasMoved limits each shape to one step per press.
        /// </summary>
        private void moveColUp(int colNum, int numberOfMoves = 1) {
            foreach (Shape shape in shapes) {
                shape.wasMoved = false;
            }
            
            var somethingMoved = true;

            while (somethingMoved) {
                somethingMoved = false;
                foreach (Shape shape in shapes) {
                    if (shape.x == colNum && !shape.wasMoved) {
                        if (canMoveTo(shape, shape.x, shape.y - numberOfMoves)) {
                            shape.y -= numberOfMoves;
                            shape.tempPos = Vector3.zero;
                            shape.isMoving = true;
                            shape.wasMoved = true;
                            somethingMoved = true;
                        } else {
                            // A blocked shape gets a nudge offset along its own up axis, signed by
                            // numberOfMoves; if a later pass does move the shape, tempPos is
                            // cleared again.
                            shape.tempPos = shape.element.gameObject.transform.up * shapeInvalidMoveOffset * numberOfMoves;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Calls moveColUp with the count negated, so rows increase and nudges point the other way.
        /// </summary>
        private void moveColDown(int colNum, int numberOfMoves = 1) {
            moveColUp(colNum, -numberOfMoves);
        }

        /// <summary>
        /// Example from puzzle 4, row 0: the circle at column 3 is tried first, but the triangle at
        /// column 2 blocks it, so the circle is nudged. The triangle then moves to column 1. The
        /// next pass finds column 2 free and moves the circle there. A third pass moves nothing,
        /// and the loop ends.
        /// </summary>
        private void moveRowLeft(int rowNum, int numberOfMoves = 1) {
            foreach (Shape shape in shapes) {
                shape.wasMoved = false;
            }
            
            var somethingMoved = true;

            while (somethingMoved) {
                somethingMoved = false;
                foreach (Shape shape in shapes) {
                    if (shape.y == rowNum && !shape.wasMoved) {
                        if (canMoveTo(shape, shape.x - numberOfMoves, shape.y)) {
                            shape.x -= numberOfMoves;
                            shape.tempPos = Vector3.zero;
                            shape.isMoving = true;
                            shape.wasMoved = true;
                            somethingMoved = true;
                        } else {
                            // As in moveColUp, a blocked shape is nudged along its own right axis,
                            // signed by numberOfMoves.
                            shape.tempPos = shape.element.gameObject.transform.right * shapeInvalidMoveOffset * numberOfMoves;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Calls moveRowLeft with the count negated, so columns increase and nudges flip direction.
        /// </summary>
        private void moveRowRight(int rowNum, int numberOfMoves = 1) {
            moveRowLeft(rowNum, -numberOfMoves);
        }

        /// <summary>
        /// Each shape is marked moving and stepped toward its cell position plus any nudge offset.
        /// Within 0.01 units of that point, a shape with no offset stops moving, while a shape with
        /// an offset has it cleared so it travels back to its cell; a blocked move therefore shows
        /// as a short push out and back. With the default infinite deltaTime, MoveTowards reaches
        /// the target in a single call.
        /// </summary>
        private void updateShapePositions(float deltaTime = float.PositiveInfinity) {
            foreach(Shape shape in shapes) {
                shape.isMoving = true;
                Vector3 target = gridWorldSpacePositions[shape.y, shape.x];
                shape.element.gameObject.transform.position = Vector3.MoveTowards(shape.element.gameObject.transform.position, target + shape.tempPos, deltaTime * shapeMoveSpeed);

                if(Vector3.Distance(shape.element.gameObject.transform.position, target + shape.tempPos) < 0.0100f) {
                    if(shape.tempPos == Vector3.zero) {
                        shape.isMoving = false;
                    } else {
                        shape.tempPos = Vector3.zero;
                    }
                }
            }
        }

        /// <summary>
        /// A cell is allowed when it is inside the grid, is Empty or carries the moving shape's own
        /// mark, and holds no shape with a different mark. Comparing shapes by mark also keeps the
        /// moving shape from blocking itself.
        /// </summary>
        private bool canMoveTo(Shape movingShape, int x, int y) {
            // For example, in puzzle 1 the circle at column 0, row 0 cannot move down to row 1,
            // column 0, because that cell carries the Triangle mark.
            if(x < 0 || y < 0 || x >= width || y >= height || (grid[y, x] != GridMark.Empty && grid[y, x] != movingShape.targetMark)) {
                return false;
            }
            foreach(Shape shape in shapes) {
                if(shape.targetMark != movingShape.targetMark && shape.x == x && shape.y == y) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// One movable piece: x is its column and y its row in the grid, alongside movement state
        /// that is saved with it.
        /// </summary>
        private class Shape {
            public int x;
            public int y;

            /// <summary>
            /// Nudge offset added to the cell position while a blocked move plays; cleared once
            /// that point is reached.
            /// </summary>
            public Vector3 tempPos;
            /// <summary>
            /// Set when the shape has stepped during the current row or column move; cleared at the
            /// start of each move.
            /// </summary>
            public bool wasMoved;
            public bool isMoving;

            public GridMark targetMark;
            public Element element;

            /// <summary>
            /// Reads fields in the same order save writes them.
            /// </summary>
            public void load(BinaryReader reader) {
                x = reader.ReadInt32();
                y = reader.ReadInt32();
                tempPos = UnityUtils.readVector3(reader);
                wasMoved = reader.ReadBoolean();
                isMoving = reader.ReadBoolean();
                targetMark = (GridMark)reader.ReadInt32();
                element = CameraControls.readElement(reader);
            }

            public void save(BinaryWriter writer) {
                writer.Write(x);
                writer.Write(y);
                UnityUtils.writeVector3(writer, tempPos);
                writer.Write(wasMoved);
                writer.Write(isMoving);
                writer.Write((int)targetMark);
                CameraControls.writeElement(writer, element);
            }

            public Shape(Element element, GridMark targetMark, int x, int y) {
                tempPos = Vector3.zero;
                wasMoved = false;
                isMoving = false;

                this.x = x;
                this.y = y;

                this.targetMark = targetMark;
                this.element = element;
            }
        }
    }

    /// <summary>
    /// The puzzles see each event first. The rest of the handling is split by event type: Down and
    /// DragEnd move levers and doors, Up handles taps, and Update checks progress conditions every
    /// frame.
    /// </summary>
    public static void processEvent(InteractionEventType type) {
        sokobanPuzzle1.process(type);
        sokobanPuzzle2.process(type);
        sokobanPuzzle3.process(type);
        sokobanPuzzle4.process(type);

        // Drags change lever positions while held and commit them only on DragEnd. Each lever
        // scales the drag on its own axis and with its own sign: a horizontal difference of 0.4
        // moves a shape lever by -0.3, lever1Gate1 by 0.5 and lever2Gate1 by -0.5.
        if (type == InteractionEventType.Down || type == InteractionEventType.DragEnd) {
            bool commit = type == InteractionEventType.DragEnd;
            if (leverTriangle.focused) {
                stateOffset(leverTriangle, CameraControls.difference.x * -0.75f, commit);
            }
            if (leverSquare.focused) {
                stateOffset(leverSquare, CameraControls.difference.x * -0.75f, commit);
            }
            if (leverPenta.focused) {
                stateOffset(leverPenta, CameraControls.difference.x * -0.75f, commit);
            }

            if (lever1Gate1.focused) {
                stateOffset(lever1Gate1, CameraControls.difference.x * 1.25f, commit);
            }
            if (lever2Gate1.focused) {
                stateOffset(lever2Gate1, CameraControls.difference.x * -1.25f, commit);
            }

            // The sliding doors use the vertical drag at a quarter of its size.
            if (doorT1left.focused) {
                stateOffset(doorT1left, CameraControls.difference.y * 0.25f, commit);
            }

            if (lever1Gate2.focused) {
                stateOffset(lever1Gate2, CameraControls.difference.y * 1.25f, commit);
            }
            if (lever2Gate2.focused) {
                stateOffset(lever2Gate2, CameraControls.difference.y * -1.25f, commit);
            }

            if (doorT2left.focused) {
                stateOffset(doorT2left, CameraControls.difference.y * 0.25f, commit);
            }

            // The two gate-3 levers are turned with dragRotate instead of stateOffset.
            if (lever1Gate3.focused) {
                dragRotate(type, lever1Gate3);
            }
            if (lever2Gate3.focused) {
                dragRotate(type, lever2Gate3);
            }
        }

        // Up events: camera moves for focused zooms, item pickups, item placements and the portal.
        if (type == InteractionEventType.Up) {
            if (rotator1Zoom.focused) {
                CameraControls.pushCamera(camLookTemple1, null, 1.3f, false);
            }
            if (t2InsideLeftZoom.focused) {
                CameraControls.pushCamera(camTemple2LeftDoor);
            }
            if (t2OpenZoom.focused) {
                CameraControls.pushCamera(camt2InsideLeft);
            }
            if (rotator2Zoom.focused) {
                CameraControls.pushCamera(camLookTemple2, null, 1.3f, false);
            }
            if (t2InsideRightZoom.focused) {
                CameraControls.pushCamera(camt2InsideRight);
            }
            if (t1HandleZoom.focused) {
                CameraControls.pushCamera(camHandle2);
            }
            if(note3Zoom.focused) {
                CameraControls.pushCamera(camNote3);
            }
            if(temple3InsideZoom.focused) {
                CameraControls.pushCamera(camPortalGo);
            }
            if (t3HandleZoom.focused) {
                CameraControls.pushCamera(camHandle3);
            }
            if (rotator3Zoom.focused) {
                CameraControls.pushCamera(camLookTemple3, null, 1.3f, false);
            }
            if (temple2InsideZoom.focused) {
                CameraControls.pushCamera(camTemple2Inside);
            }
            if (temple1InsideZoom.focused) {
                CameraControls.pushCamera(camTemple1Inside);
            }
            if (temple2HZoom.focused) {
                CameraControls.pushCamera(camHLever);
            }
            if (t1InsideLeftZoom.focused) {
                CameraControls.pushCamera(camt1InsideLeftVia);
            }
            if (t1OpenZoom.focused) {
                CameraControls.pushCamera(camt1InsideLeft);
            }
            if (t1InsideRightZoom.focused) {
                CameraControls.pushCamera(camt1InsideRight, camt1InsideRightVia);
            }

            // The across and up zooms pass through three via cameras on the way to their
            // destination.
            if (acrossTemple1Zoom.focused) {
                CameraControls.pushCamera(camTemple1Door, new Element[] { camTemple1AcVia1, camTemple1AcVia2, camTemple1AcVia3 }, 1.5f, false, false);
            }
            if (acrossTemple2Zoom.focused) {
                CameraControls.pushCamera(camTemple2Base, new Element[] { camTemple2AcVia1, camTemple2AcVia2, camTemple2AcVia3}, 1.45f, false, false);
            }
            if (temple2UpZoom.focused) {
                CameraControls.pushCamera(camTemple2Door, new Element[] { camTemple2DoorVia1, camTemple2DoorVia2, camTemple2DoorVia3 }, 1.4f, false, false);
            }
            if (acrossTemple3Zoom.focused) {
                CameraControls.pushCamera(camTemple3Door, new Element[] { camTemple3AcVia1, camTemple3AcVia2, camTemple3AcVia}, 2, false, false);
            }
            // The first tap stamps snowH1. A tap after snowH1 has been stamped stamps snowH2,
            // disables this zoom and makes the portal key collectable.
            if(snowFlyZoom.focused) {
                if (wasStamped(snowH1)) {
                    stampNow(snowH2, 2, 0);
                    snowFlyZoom.usable = false;
                    item_portalKey.usable = true;
                } else {
                    stampNow(snowH1, 2, 0);
                }
            }

            // Taking the portal key also disables temple2HZoom and solves GetKey.
            if (item_portalKey.focused) {
                CameraControls.takeItem<Items>(Items.PortalKey);
                temple2HZoom.usable = false;
                solveQuest("GetKey");
            }

            if (item_Key2.focused) {
                CameraControls.takeItem<Items>(Items.Key2);
            }
            if (item_Triangle.focused) {
                CameraControls.takeItem<Items>(Items.Triangle);
            }
            if (item_Square.focused) {
                CameraControls.takeItem<Items>(Items.Square);
            }
            if (item_Penta.focused) {
                CameraControls.takeItem<Items>(Items.Penta);
            }

            if (crack1.focused) {
                crack1.visible = false;
                crack2.visible = true;
            }
            if (crack2.focused) {
                crack2.visible = false;
                crack3.visible = true;
            }
            // The third crack tap makes Key2 collectable, shows all seven ice falls and stamps
            // four of them.
            if (crack3.focused) {
                crack3.visible = false;
                item_Key2.usable = true;
                
                iceFall1.visible = true;
                iceFall2.visible = true;
                iceFall3.visible = true;
                iceFall4.visible = true;
                iceFall5.visible = true;
                iceFall6.visible = true;
                iceFall7.visible = true;

                stampNow(iceFall1);
                stampNow(iceFall4);
                stampNow(iceFall2);
                stampNow(iceFall5);

            }

            // Each shape slot accepts only its own item. Placing it consumes the item, shows the
            // shape, enables its lever, stamps its door and solves the matching place quest.
            if (triangleHit.focused) {
                if (usingItem((int)Items.Triangle)) {
                    CameraControls.removeUsedItem();
                    trianglePlaced.visible = true;
                    leverTriangle.usable = true;
                    stampNow(triangleDoor);
                    solveQuest("PlaceTriangle");
                }
            }
            if (pentaHit.focused) {
                if (usingItem((int)Items.Penta)) {
                    CameraControls.removeUsedItem();
                    pentaPlaced.visible = true;
                    leverPenta.usable = true;
                    stampNow(pentaDoor);
                    solveQuest("PlacePenta");
                }
            }
            if (squareHit.focused) {
                if (usingItem((int)Items.Square)) {
                    CameraControls.removeUsedItem();
                    squarePlaced.visible = true;
                    leverSquare.usable = true;
                    stampNow(squareDoor);
                    solveQuest("PlaceSquare");
                }
            }

            // Using Key2 here replaces the empty lever socket with lever2Gate3 and disables this
            // area, which lets gate 3 be opened.
            if (lever2Gate3Area.focused) {
                if (usingItem((int)Items.Key2)) {
                    CameraControls.removeUsedItem();
                    lever2Gate3.visible = true;
                    lever2Gate3.usable = true;
                    lever2Gate3Area.usable = false;
                    lever2Gate3Place.visible = false;
                }

            }

            // Using the portal key shows it in place, turns on the stored portal effect, shows
            // zadnji and solves UseKey.
            if (portalKeyPlace.focused) {
                if (usingItem((int)Items.PortalKey)) {
                    CameraControls.removeUsedItem();
                    portalKeyPlaced.visible = true;
                    portalEffect.SetActive(true);
                    zadnji.visible = true;
                    solveQuest("UseKey");
                }
            }
            
            // portalKeyPlaced.visible is set true only by the placement above, so the portal
            // cannot finish the level before the key is placed.
            if (portalGate.focused && portalKeyPlaced.visible) {
                CameraControls.finishLevel(camThroughPortal);
            }
        }

        // Per-frame checks. Most blocks are guarded by wasStamped or a disabled flag so that their
        // effect happens only once.
        if (type == InteractionEventType.Update) {
            // On the first Update, move from camStart to camMain and limit the camera stack from
            // this point.
            if (!startCamWasTriggered) {
                startCamWasTriggered = true;
                CameraControls.pushCamera(camMain, null, 0.5f, false);
                CameraControls.limitCameraStackFromHere();
            }

            // All three shape levers resting strictly between 0.4 and 0.6 reveals note 3, once,
            // guarded by note3Hider's stamp. For example, 0.5, 0.45 and 0.55 qualify; a lever at
            // exactly 0.6 or beyond does not.
            const float leverCommitThreshold = 0.4f;
            const float leverCommitMax = 0.6f;
            if (leverPenta.commited > leverCommitThreshold && leverPenta.commited < leverCommitMax &&
                leverTriangle.commited > leverCommitThreshold && leverTriangle.commited < leverCommitMax &&
                leverSquare.commited > leverCommitThreshold && leverSquare.commited < leverCommitMax &&
                !wasStamped(note3Hider)) {
                
                stampNow(note3Hider);
                CameraControls.showActionCamera(camNote3Action);
                note3.usable = true;
                note3Zoom.usable = true;
            }

            // A shape lever that is past 0.9 and not being dragged stamps four ice pieces with
            // staggered last arguments from 0.2 to 1.0, enables its crossing zoom and starts its
            // snow particles. The focus check keeps this from happening while the lever is still
            // held.
            const float commitThreshold = 0.9f;
            const float gateCommitThreshold = 0.7f;
            if(!leverTriangle.focused && !wasStamped(leverTriangle) && leverTriangle.commited > commitThreshold) {
                stampNow(ice1, 1, 0.2f);
                stampNow(ice2, 1, 0.4f);
                stampNow(ice3, 1, 0.7f);
                stampNow(ice4, 1, 1.0f);
                acrossTemple1Zoom.usable = true;
                pParticlesSnowDrop.Play();
            }
            if(!leverSquare.focused && !wasStamped(leverSquare) && leverSquare.commited > commitThreshold) {
                stampNow(ice9, 1, 0.2f);
                stampNow(ice10, 1, 0.4f);
                stampNow(ice11, 1, 0.7f);
                stampNow(ice12, 1, 1.0f);
                acrossTemple2Zoom.usable = true;
                pParticlesSnowDropL.Play();
            }
            if(!leverPenta.focused && !wasStamped(leverPenta) && leverPenta.commited > commitThreshold) {
                stampNow(ice5, 1, 0.2f);
                stampNow(ice6, 1, 0.4f);
                stampNow(ice7, 1, 0.7f);
                stampNow(ice8, 1, 1.0f);
                acrossTemple3Zoom.usable = true;
                pParticlesSnowDropR.Play();
            }
            // A gate lever that is past 0.7 and released is stamped and disabled, which locks it
            // in place.
            if (!lever1Gate1.focused && !wasStamped(lever1Gate1) && lever1Gate1.commited > gateCommitThreshold) {
                stampNow(lever1Gate1);
                lever1Gate1.usable = false;
            }
            if (!lever2Gate1.focused && !wasStamped(lever2Gate1) && lever2Gate1.commited > gateCommitThreshold) {
                stampNow(lever2Gate1);
                lever2Gate1.usable = false;
            }
            if (!lever1Gate2.focused && !wasStamped(lever1Gate2) && lever1Gate2.commited > gateCommitThreshold) {
                stampNow(lever1Gate2);
                lever1Gate2.usable = false;
            }
            if (!lever2Gate2.focused && !wasStamped(lever2Gate2) && lever2Gate2.commited > gateCommitThreshold) {
                stampNow(lever2Gate2);
                lever2Gate2.usable = false;
            }
            if (!lever1Gate3.focused && !wasStamped(lever1Gate3) && lever1Gate3.commited > gateCommitThreshold) {
                stampNow(lever1Gate3);
                lever1Gate3.usable = false;
            }

            // soundActivate is cleared first, so the stoneButtonPress sound assigned in init is no
            // longer attached when this stamp runs.
            if (!lever2Gate3.focused && !wasStamped(lever2Gate3) && lever2Gate3.commited > gateCommitThreshold) {
                lever2Gate3.soundActivate = null;
                stampNow(lever2Gate3);
                lever2Gate3.usable = false;
            }

            // A temple gate opens once both of its levers are stamped and neither is still
            // animating, so the gate waits for the lever animations to end; opening it enables the
            // inside zoom.
            if (wasStamped(lever2Gate1) && wasStamped(lever1Gate1) && !wasStamped(gateTemple1) && !isAnimating(lever2Gate1) && !isAnimating(lever1Gate1)) {
                stampNow(gateTemple1);
                temple1InsideZoom.usable = true;
            }

            if (wasStamped(lever2Gate2) && wasStamped(lever1Gate2) && !wasStamped(gateTemple2) && !isAnimating(lever2Gate2) && !isAnimating(lever1Gate2)) {
                stampNow(gateTemple2);
                temple2InsideZoom.usable = true;
            }

            if (wasStamped(lever2Gate3) && wasStamped(lever1Gate3) && !wasStamped(gateTemple3) && !isAnimating(lever2Gate3) && !isAnimating(lever1Gate3)) {
                stampNow(gateTemple3);
                temple3InsideZoom.usable = true;
            }

            // Because of the short-circuit &&, stampNow is only called once the door passes 0.7,
            // and its result decides whether the door is disabled and the next zoom opened.
            if(doorT1left.commited > gateCommitThreshold && stampNow(doorT1left)) {
                doorT1left.usable = false;
                t1OpenZoom.usable = true;
                solveQuest("ReachPuzzle1");
            }

            if(doorT2left.commited > gateCommitThreshold && stampNow(doorT2left)) {
                doorT2left.usable = false;
                t2OpenZoom.usable = true;
                solveQuest("ReachPuzzle3");
            }

            // Solving puzzle 1 shows an action camera, stamps doorT1Right and opens the right-side
            // zoom. The wasStamped guard keeps this to a single run even though isSolved stays
            // true.
            if(!wasStamped(doorT1Right) && sokobanPuzzle1.isSolved()) {
                CameraControls.showActionCamera(camInsideLeftAction);
                stampNow(doorT1Right);
                t1InsideRightZoom.usable = true;
                solveQuest("SolvePuzzle1");
            }

            // Puzzle 4 unlocks doorT2Right in the second temple in the same way.
            if(!wasStamped(doorT2Right) && sokobanPuzzle4.isSolved()) {
                CameraControls.showActionCamera(camt2InsideLeftAction);
                stampNow(doorT2Right);
                t2InsideRightZoom.usable = true;
                solveQuest("SolvePuzzle3");
            }

            // Puzzles 2 and 3 each open a pair of handle doors and make the square or the penta
            // collectable, which then allows the next shape slot to be filled.
            if (!wasStamped(handle2door1) && sokobanPuzzle2.isSolved()) {
                CameraControls.showActionCamera(camHandle2);
                stampNow(handle2door1);
                stampNow(handle2door2);
                t1HandleZoom.usable = true;
                item_Square.usable = true;
                solveQuest("SolvePuzzle2");
            }
            if (!wasStamped(handle3door1) && sokobanPuzzle3.isSolved()) {
                CameraControls.showActionCamera(camHandle3);
                stampNow(handle3door1);
                stampNow(handle3door2);
                t3HandleZoom.usable = true;
                item_Penta.usable = true;
                solveQuest("SolvePuzzle4");
            }
        }

    }
}
