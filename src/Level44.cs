/*
 * Sets up and runs one level's puzzles: three ring-laser puzzles and three push-grid puzzles, plus
 * the doors, bridges, camera moves, one item and the quests tied to them. init builds every puzzle
 * object from scene elements and wires up cameras and sounds. processEvent then receives each
 * interaction event, passes it to every puzzle's process method, and on Update checks each
 * puzzle's solved state to stamp the scene element that puzzle opens. The puzzle objects live in
 * static fields that these methods share. load and save walk them in one fixed order, and init
 * must have built them before either is called.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class Level44 : LevelBase44
{
    /// <summary>
    /// Each solveQuest call in processEvent names one of these strings, and initQuests receives the
    /// array as both of its arguments.
    /// </summary>
    static string[] quests = new string[]
    {
        "SolveLaserPuzzle1",
        "OpenDoor",
        "SolvePuzzle1",
        "SolvePuzzle2",
        "SolveLaserPuzzle2",
        "SolvePuzzle2AndGetKey",
        "SolveLaserPuzzle3",
        "UseKey"
    };
    
    /// <summary>
    /// Item indices. Key is cast to int (0) for takeItem and usingItem; initItems receives this
    /// enum type together with one transform offset and one element.
    /// </summary>
    enum Items
    {
        Key
    }

    /// <summary>
    /// Found by name in init and kept inactive until the key is placed at portalKeyPlace.
    /// </summary>
    static GameObject portalEffect;
    /// <summary>
    /// Stopped in init and started only when the third laser puzzle is solved.
    /// </summary>
    static ParticleSystem particlesSnowDrop;

    /// <summary>
    /// A grid of cells filled by pushing charges in from its edges. Each edge has one PushButton
    /// per column or row. Pressing one shifts the run of charges at that edge one cell inward and
    /// puts the button's next charge in the entry cell, provided the line still has an empty Normal
    /// cell before any Broken one. The puzzle is solved once every Normal cell holds a charge and
    /// all charges have finished gliding to their cell positions. The reset button spins and
    /// shrinks every placed charge away, then empties the grid and gives every button back its
    /// charges.
    /// </summary>
    public class PushPuzzle
    {
        /// <summary>
        /// Normal cells must be filled to solve. Broken cells never need a charge, and they end the
        /// search for a free cell in getFirstEmptyForDirection.
        /// </summary>
        public enum GridMark
        {
            Normal,
            Broken
        }
        
        /// <summary>
        /// The way a charge travels into the grid: top buttons push Down, bottom buttons Up, left
        /// buttons Right and right buttons Left.
        /// </summary>
        enum Direction
        {
            Up,
            Down,
            Left,
            Right
        }
        
        /// <summary>
        /// One edge button with its stock of charges and one light per charge; usedCharges counts
        /// how many have gone into the grid. An edge slot with no button is built as (null, null,
        /// null), and the press, update, reset and mute paths pass over it.
        /// </summary>
        public class PushButton
        {
            public Element button;
            public Element[] charges;
            public Element[] lights;
            public int usedCharges;
            
            /// <summary>
            /// Reads in the order save writes: button, charge count and charges, light count and
            /// lights, then usedCharges. A count of -1 stands for a null array. Charges and lights
            /// are read into the arrays this object already holds, so the constructor must have
            /// created them first.
            /// </summary>
            public void load(BinaryReader reader)
            {
                button = CameraControls.readElement(reader);
                var len = reader.ReadInt32();
                if (len != -1) {
                    // Fills no more entries than the existing array has.
                    for (var i = 0; i < Mathf.Min(charges.Length, len); i++) {
                        charges[i] = CameraControls.readElement(reader);
                    }
                }
                len = reader.ReadInt32();
                if (len != -1) {
                    for (var i = 0; i < Mathf.Min(lights.Length, len); i++) {
                        lights[i] = CameraControls.readElement(reader);
                    }
                }
                usedCharges = reader.ReadInt32();
            }
            
            /// <summary>
            /// Writes -1 in place of a count when an array is null, so load can tell a missing
            /// array from an empty one.
            /// </summary>
            public void save(BinaryWriter writer)
            {
                CameraControls.writeElement(writer, button);
                if (charges == null) {
                    writer.Write(-1);
                }
                else {
                    writer.Write(charges.Length);
                    foreach (var item in charges) {
                        CameraControls.writeElement(writer, item);
                    }
                }
                if (lights == null) {
                    writer.Write(-1);
                }
                else {
                    writer.Write(lights.Length);
                    foreach (var item in lights) {
                        CameraControls.writeElement(writer, item);
                    }
                }
                writer.Write(usedCharges);
            }

            /// <summary>
            /// Charges start hidden and each matching light gets animateMaterialTo -1. Charges and
            /// lights share the index i, so lights needs at least as many entries as charges.
            /// </summary>
            public PushButton(Element button, Element[] charges, Element[] lights)
            {
                this.button = button;
                this.charges = charges;
                this.lights = lights;
                if (charges != null) {
                    for (var i = 0; i < charges.Length; i++) {
                        charges[i].visible = false;
                        lights[i].animateMaterialTo = -1;
                    }
                }
                usedCharges = 0;
            }

            /// <summary>
            /// processButtons calls this on every Update. Charges at index usedCharges and above
            /// are not in the grid yet: they stay hidden and glide toward the button at 2 units per
            /// second, so a charge pushed later starts its trip from the button. Their lights are
            /// stamped toward 1 and the lights of pushed charges toward -1. Example: with 3 charges
            /// and usedCharges 1, charge 0's light goes to -1, and charges 1 and 2 are parked at
            /// the button with lights at 1.
            /// </summary>
            public void updateHiddenChargesAndLights()
            {
                if (charges == null)
                    return;
                for (var i = 0; i < charges.Length; i++) {
                    if (i >= usedCharges) {
                        charges[i].visible = false;
                        var pos = charges[i].gameObject.transform.localPosition;
                        pos = Vector3.MoveTowards(pos, button.gameObject.transform.localPosition, LevelTime.deltaTime * 2);
                        charges[i].gameObject.transform.localPosition = pos;
                        stampNow(lights[i], 1);
                    }
                    else {
                        stampNow(lights[i], -1);
                    }
                }
                // Once every charge has been used, the button is unstamped and moved toward state
                // 0.5.
                if (usedCharges == charges.Length) {
                    unstamp(button);
                    stateTowards(button, 0.5f, 1, true);
                }
            }
        }

        /// <summary>
        /// Indexed [row][column]. Its shape also sets the shape of pushedElements.
        /// </summary>
        GridMark[][] grid;
        /// <summary>
        /// Local target position of each cell, taken from scene elements at construction; cells
        /// with no element get Vector3.zero.
        /// </summary>
        Vector3[][] positions;
        Element resetBtn;
        /// <summary>
        /// The charge sitting in each cell, or null when the cell is empty. It has the same shape
        /// as grid.
        /// </summary>
        Element[][] pushedElements;
        PushButton[] topBtns;
        PushButton[] botBtns;
        PushButton[] leftBtns;
        PushButton[] rightBtns;
        /// <summary>
        /// -1 while no reset is running; counts from 0 up to 1 while the reset animation plays.
        /// </summary>
        float resetTimer;
        public bool isSolved;

        /// <summary>
        /// Cleared on each Update while any placed charge is still moving. This blocks button and
        /// reset presses until every charge has settled.
        /// </summary>
        bool canPress;
        
        /// <summary>
        /// Replaces grid, positions and pushedElements with new arrays sized from the stream. The
        /// four button arrays, however, are loaded into the PushButton objects already held, so the
        /// constructor must have run. Field order matches save exactly.
        /// </summary>
        public void load(BinaryReader reader)
        {
            var len = reader.ReadInt32();
            grid = new GridMark[len][];
            for (var x = 0; x < grid.Length; x++) {
                var len2 = reader.ReadInt32();
                grid[x] = new GridMark[len2];
                for (var y = 0; y < grid[x].Length; y++) {
                    grid[x][y] = (GridMark)reader.ReadInt32();
                }
            }
            len = reader.ReadInt32();
            positions = new Vector3[len][];
            for (var x = 0; x < positions.Length; x++) {
                var len2 = reader.ReadInt32();
                positions[x] = new Vector3[len2];
                for (var y = 0; y < positions[x].Length; y++) {
                    positions[x][y] = UnityUtils.readVector3(reader);
                }
            }
            resetBtn = CameraControls.readElement(reader);
            var topBtnsLen = reader.ReadInt32();
            if (topBtnsLen != -1) {
                for (var i = 0; i < Mathf.Min(topBtns.Length, topBtnsLen); i++) {
                    topBtns[i].load(reader);
                }
            }
            var botBtnsLen = reader.ReadInt32();
            if (botBtnsLen != -1) {
                for (var i = 0; i < Mathf.Min(botBtns.Length, botBtnsLen); i++) {
                    botBtns[i].load(reader);
                }
            }
            var leftBtnsLen = reader.ReadInt32();
            if (leftBtnsLen != -1) {
                for (var i = 0; i < Mathf.Min(leftBtns.Length, leftBtnsLen); i++) {
                    leftBtns[i].load(reader);
                }
            }
            var rightBtnsLen = reader.ReadInt32();
            if (rightBtnsLen != -1) {
                for (var i = 0; i < Mathf.Min(rightBtns.Length, rightBtnsLen); i++) {
                    rightBtns[i].load(reader);
                }
            }
            resetTimer = reader.ReadSingle();
            isSolved = reader.ReadBoolean();
            var pushedElementsLen = reader.ReadInt32();
            pushedElements = new Element[pushedElementsLen][];
            for (var x = 0; x < pushedElements.Length; x++) {
                var len2 = reader.ReadInt32();
                pushedElements[x] = new Element[len2];
                for (var y = 0; y < pushedElements[x].Length; y++) {
                    pushedElements[x][y] = CameraControls.readElement(reader);
                }
            }
            canPress = reader.ReadBoolean();
        }
        
        /// <summary>
        /// Writes each jagged array as a row count, then each row's length and its items. Button
        /// arrays use -1 for null, the same way PushButton.save does.
        /// </summary>
        public void save(BinaryWriter writer)
        {
            writer.Write(grid.Length);
            for (var i = 0; i < grid.Length; i++) {
                writer.Write(grid[i].Length);
                for (var j = 0; j < grid[i].Length; j++) {
                    writer.Write((int)grid[i][j]);
                }
            }
            writer.Write(positions.Length);
            foreach (var row in positions) {
                writer.Write(row.Length);
                foreach (var pos in row) {
                    UnityUtils.writeVector3(writer, pos);
                }
            }
            CameraControls.writeElement(writer, resetBtn);
            if (topBtns == null) {
                writer.Write(-1);
            }
            else {
                writer.Write(topBtns.Length);
                foreach (var btn in topBtns) {
                    btn.save(writer);
                }
            }
            if (botBtns == null) {
                writer.Write(-1);
            }
            else {
                writer.Write(botBtns.Length);
                foreach (var btn in botBtns) {
                    btn.save(writer);
                }
            }
            if (leftBtns == null) {
                writer.Write(-1);
            }
            else {
                writer.Write(leftBtns.Length);
                foreach (var btn in leftBtns) {
                    btn.save(writer);
                }
            }
            if (rightBtns == null) {
                writer.Write(-1);
            }
            else {
                writer.Write(rightBtns.Length);
                foreach (var btn in rightBtns) {
                    btn.save(writer);
                }
            }
            writer.Write(resetTimer);
            writer.Write(isSolved);
            writer.Write(pushedElements.Length);
            foreach (var row in pushedElements) {
                writer.Write(row.Length);
                foreach (var element in row) {
                    CameraControls.writeElement(writer, element);
                }
            }
            writer.Write(canPress);
        }

        /// <summary>
        /// Button arrays come in the order top, bottom, left, right. processButtons indexes the top
        /// and bottom arrays by column and the left and right arrays by row. The puzzle starts with
        /// no reset running, an all-null pushedElements of the grid's shape, and presses allowed.
        /// </summary>
        public PushPuzzle(GridMark[][] grid, Element[][] positionElements, PushButton[] topBtns, PushButton[] botBtns,
            PushButton[] leftBtns, PushButton[] rightBtns, Element resetBtn)
        {
            resetTimer = -1;
            this.grid = grid;
            positions = new Vector3[positionElements.Length][];
            for (int x = 0; x < positionElements.Length; x++) {
                var rowPositions = new Vector3[positionElements[x].Length];
                for (var y = 0; y < positionElements[x].Length; y++) {
                    // Cells with no scene element, such as some Broken cells in init's layouts,
                    // get a zero position.
                    if (positionElements[x][y] == null) {
                        rowPositions[y] = Vector3.zero;
                        continue;
                    }
                    rowPositions[y] = positionElements[x][y].gameObject.transform.localPosition;
                }
                positions[x] = rowPositions;
            }
            this.topBtns = topBtns;
            this.botBtns = botBtns;
            this.leftBtns = leftBtns;
            this.rightBtns = rightBtns;
            this.resetBtn = resetBtn;
            // Sized from grid, not from positionElements, so the two inputs must have matching
            // shapes for process to index positions safely alongside it.
            pushedElements = new Element[grid.Length][];
            for (int x = 0; x < grid.Length; x++) {
                pushedElements[x] = new Element[grid[x].Length];
            }
            isSolved = false;
            canPress = true;
        }

        /// <summary>
        /// Handles one interaction event. While a reset runs, the event first advances the reset
        /// animation. Otherwise, Up events may press an edge button or the reset button, and Update
        /// events glide placed charges toward their cells and recompute canPress and isSolved.
        /// </summary>
        public void process(InteractionEventType type)
        {
            // Reset animation: each placed charge turns resetTimer*200 degrees about Y and scales
            // by (1 - t)^2. At t = 0.5 a charge is turned 100 degrees and drawn at a quarter of
            // its size.
            if (resetTimer >= 0) {
                for (var x = 0; x < pushedElements.Length; x++) {
                    for (var y = 0; y < pushedElements[x].Length; y++) {
                        if (pushedElements[x][y] != null) {
                            pushedElements[x][y].gameObject.transform.localRotation =
                                pushedElements[x][y].originalLocalRotation *
                                Quaternion.Euler(0, resetTimer * 200, 0);
                            pushedElements[x][y].gameObject.transform.localScale =
                                pushedElements[x][y].originalLocalScale * Mathf.Pow(1 - resetTimer, 2);
                        }
                    }
                }
                // At the end, the charges get their original rotation and scale back before being
                // hidden and deactivated, so they look unchanged if shown again. Then every cell
                // is emptied and every button's charges are restored.
                if (resetTimer >= 1) {
                    resetTimer = -1;
                    for (var x = 0; x < pushedElements.Length; x++) {
                        for (var y = 0; y < pushedElements[x].Length; y++) {
                            if (pushedElements[x][y] != null) {
                                pushedElements[x][y].gameObject.transform.localRotation =
                                    pushedElements[x][y].originalLocalRotation;
                                pushedElements[x][y].gameObject.transform.localScale =
                                    pushedElements[x][y].originalLocalScale;
                                pushedElements[x][y].visible = false;
                                pushedElements[x][y].gameObject.SetActive(false);
                            }
                        }
                    }
                    for (var x = 0; x < pushedElements.Length; x++) {
                        for (var y = 0; y < pushedElements[x].Length; y++) {
                            pushedElements[x][y] = null;
                        }
                    }
                    resetButtons(topBtns);
                    resetButtons(botBtns);
                    resetButtons(leftBtns);
                    resetButtons(rightBtns);
                }
                else {
                    // Counts up by 3 times LevelTime.deltaTime for each event processed during the
                    // reset, so the animation ends after about a third of a second of frames.
                    resetTimer += LevelTime.deltaTime * 3;
                }
            }
            // A separate check rather than an else, so the event that finishes a reset also goes
            // on to handle input and movement.
            if (resetTimer < 0) {
                if (canPress) {
                    processButtons(type, topBtns, Direction.Down);
                    processButtons(type, botBtns, Direction.Up);
                    processButtons(type, leftBtns, Direction.Right);
                    processButtons(type, rightBtns, Direction.Left);
                    if (type == InteractionEventType.Up) {
                        // A reset is refused once the puzzle is solved. Button sounds are muted
                        // first; processButtons unmutes a button's sound the next time it is
                        // pressed.
                        if (resetBtn.focused && !isSolved) {
                            muteButtons(topBtns);
                            muteButtons(botBtns);
                            muteButtons(leftBtns);
                            muteButtons(rightBtns);
                            // Toggles the reset button's stamp toward the end opposite its current
                            // state: 1 when current is 0.5 or below, otherwise -1.
                            stampNow(resetBtn, resetBtn.current > 0.5f ? -1 : 1);
                            resetTimer = 0;
                        }
                    }
                }
                if (type == InteractionEventType.Update) {
                    // solved starts true and is cleared by any Normal cell still empty. canPress
                    // starts true and is cleared by any charge that moved more than 0.0005 this
                    // update. isSolved is set only when both hold, and process never sets it back
                    // to false.
                    var solved = true;
                    canPress = true;
                    for (var x = 0; x < pushedElements.Length; x++) {
                        for (var y = 0; y < pushedElements[x].Length; y++) {
                            if (pushedElements[x][y] != null) {
                                var pos = pushedElements[x][y].gameObject.transform.localPosition;
                                // Charges glide toward their cell's position at 0.1 units per
                                // second of LevelTime.
                                var newPos = Vector3.MoveTowards(pos, positions[x][y], LevelTime.deltaTime * 0.1f);
                                pushedElements[x][y].gameObject.transform.localPosition = newPos;
                                if (Vector3.Distance(pos, newPos) > 0.0005f) {
                                    canPress = false;
                                }
                            }
                            if (pushedElements[x][y] == null && grid[x][y] == GridMark.Normal) {
                                solved = false;
                            }
                        }
                    }
                    if (solved && canPress) {
                        isSolved = true;
                    }
                }
            }
        }

        /// <summary>
        /// On Up, presses the focused edge button if it is not animating and still has charges: it
        /// unmutes the button, toggles its stamp to the end opposite its current state, and pushes
        /// a charge in from that edge. Start coordinates follow the push direction: Down starts at
        /// row 0 of column i, Right at column 0 of row i, and Up and Left pass one past the last
        /// index. On Update, every button's parked charges and lights are refreshed.
        /// </summary>
        void processButtons(InteractionEventType type, PushButton[] buttons, Direction direction)
        {
            if (buttons == null)
                return;
            for (var i = 0; i < buttons.Length; i++) {
                if (type == InteractionEventType.Up) {
                    if (buttons[i].button != null && !isAnimating(buttons[i].button)) {
                        if (buttons[i].button.focused) {
                            // A button with no unused charges ignores presses.
                            if (buttons[i].usedCharges < buttons[i].charges.Length) {
                                if (buttons[i].button.soundActivate.source != null) {
                                    buttons[i].button.soundActivate.source.mute = false;
                                }
                                stampNow(buttons[i].button, buttons[i].button.current > 0.5f ? -1 : 1);
                                if (direction == Direction.Down) {
                                    pushCharge(0, i, buttons[i], direction);
                                }
                                if (direction == Direction.Up) {
                                    // x is grid.Length here. getFirstEmptyForDirection ignores it
                                    // for Up, and moveAllInColumn starts its scan one row before
                                    // it, at the last row.
                                    pushCharge(grid.Length, i, buttons[i], direction);
                                }
                                if (direction == Direction.Right) {
                                    pushCharge(i, 0, buttons[i], direction);
                                }
                                if (direction == Direction.Left) {
                                    pushCharge(i, grid[i].Length, buttons[i], direction);
                                }
                            }
                        }
                    }
                }
                else if (type == InteractionEventType.Update) {
                    // Slots built with null charges return immediately inside this call.
                    buttons[i].updateHiddenChargesAndLights();                    
                }
            }
        }

        /// <summary>
        /// Gives each button back its full stock by zeroing usedCharges; later Updates then hide
        /// and park the charges again. Each button that exists is stamped toward the end its state
        /// is already nearer to: 1 above 0.5, otherwise -1.
        /// </summary>
        void resetButtons(PushButton[] buttons)
        {
            if (buttons == null)
                return;
            for (var i = 0; i < buttons.Length; i++) {
                buttons[i].usedCharges = 0;
                if (buttons[i].button != null) {
                    stampNow(buttons[i].button, buttons[i].button.current > 0.5 ? 1 : -1);
                }
            }
        }

        /// <summary>
        /// Takes the button's next unused charge; the caller has already checked that usedCharges
        /// is below charges.Length. If the line has no empty Normal cell before a Broken one,
        /// nothing changes and no charge is spent, even though processButtons has already stamped
        /// the button. Otherwise the charge is shown and counted, the run of charges at the entry
        /// edge shifts one cell inward, and the charge takes the entry cell. It then glides there
        /// from the button on later Updates.
        /// </summary>
        void pushCharge(int x, int y, PushButton btn, Direction direction)
        {
            var charge = btn.charges[btn.usedCharges];
            if (getFirstEmptyForDirection(x, y, direction) != -1) {
                charge.visible = true;
                btn.usedCharges++;
                if (direction == Direction.Down) {
                    moveAllInColumn(x, y, direction);
                    // The entry cell is row 0 for Down, the last row for Up, column 0 for Right
                    // and the last column for Left.
                    pushedElements[0][y] = charge;
                }
                if (direction == Direction.Right) {
                    moveAllInRow(x, y, direction);
                    pushedElements[x][0] = charge;
                }
                if (direction == Direction.Up) {
                    moveAllInColumn(x, y, direction);
                    pushedElements[pushedElements.Length - 1][y] = charge;
                }
                if (direction == Direction.Left) {
                    moveAllInRow(x, y, direction);
                    pushedElements[x][pushedElements[x].Length - 1] = charge;
                }
            }
        }

        /// <summary>
        /// Walks the line from its entry edge and returns the index of the first Normal cell with
        /// no charge. It returns -1 if a Broken cell or the far end comes first. Example for a
        /// column reading Normal-occupied, Normal-empty, Broken: pushing Down returns 1; if row 1
        /// were occupied too, the walk would reach the Broken row and return -1. Up ignores x and
        /// Left ignores y, and both always start from the last index.
        /// </summary>
        int getFirstEmptyForDirection(int x, int y, Direction direction)
        {
            if (direction == Direction.Down) {
                for (var i = x; i < grid.Length; i++) {
                    if (grid[i][y] == GridMark.Normal && pushedElements[i][y] == null) {
                        return i;
                    }
                    if (grid[i][y] == GridMark.Broken) {
                        break;
                    }
                }
            }
            if (direction == Direction.Up) {
                for (var i = grid.Length - 1; i >= 0; i--) {
                    if (grid[i][y] == GridMark.Normal && pushedElements[i][y] == null) {
                        return i;
                    }
                    if (grid[i][y] == GridMark.Broken) {
                        break;
                    }
                }
            }
            if (direction == Direction.Right) {
                for (var i = y; i < grid[x].Length; i++) {
                    if (grid[x][i] == GridMark.Normal && pushedElements[x][i] == null) {
                        return i;
                    }
                    if (grid[x][i] == GridMark.Broken) {
                        break;
                    }
                }
            }
            if (direction == Direction.Left) {
                for (var i = grid[x].Length - 1; i >= 0; i--) {
                    if (grid[x][i] == GridMark.Normal && pushedElements[x][i] == null) {
                        return i;
                    }
                    if (grid[x][i] == GridMark.Broken) {
                        break;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Shifts the unbroken run of charges at the entry edge one cell inward, freeing the entry
        /// cell for pushCharge. Down example: rows 0 and 1 occupied and row 2 empty give lastIndex
        /// 1; row 1 is copied into 2 and row 0 into 1, and the new charge then overwrites row 0. Up
        /// example on 4 rows with rows 2 and 3 occupied: firstIndex is 2, row 2 is copied into 1
        /// and row 3 into 2, and row 3 is then overwritten. getFirstEmptyForDirection has already
        /// confirmed that the cell just past the run is empty and Normal.
        /// </summary>
        void moveAllInColumn(int x, int y, Direction direction)
        {
            if (direction == Direction.Down) {
                var lastIndex = -1;
                for (var i = x; i < pushedElements.Length; i++) {
                    if (pushedElements[i][y] == null) {
                        break;
                    }
                    lastIndex = i;
                }
                for (var i = lastIndex; i >= 0; i--) {
                    pushedElements[i + 1][y] = pushedElements[i][y];
                }
            }
            if (direction == Direction.Up) {
                // 999 means no charge sits next to the edge; the copy loop then starts past the
                // end and does nothing for any grid shorter than that.
                var firstIndex = 999;
                for (var i = x-1; i >= 0; i--) {
                    if (pushedElements[i][y] == null) {
                        break;
                    }
                    firstIndex = i;
                }
                for (var i = firstIndex; i < pushedElements.Length; i++) {
                    pushedElements[i - 1][y] = pushedElements[i][y];
                }
            }
        }

        /// <summary>
        /// Same shifting as moveAllInColumn, along row x. Right scans from column 0 and ignores y;
        /// Left scans back from the last column.
        /// </summary>
        void moveAllInRow(int x, int y, Direction direction)
        {
            if (direction == Direction.Right) {
                var lastIndex = -1;
                for (var i = 0; i < pushedElements[x].Length; i++) {
                    if (pushedElements[x][i] == null) {
                        break;
                    }
                    lastIndex = i;
                }
                for (var i = lastIndex; i >= 0; i--) {
                    pushedElements[x][i + 1] = pushedElements[x][i];
                }
            }
            if (direction == Direction.Left) {
                var firstIndex = 999;
                for (var i = pushedElements[x].Length - 1; i >= 0; i--) {
                    if (pushedElements[x][i] == null) {
                        break;
                    }
                    firstIndex = i;
                }
                for (var i = firstIndex; i < pushedElements[x].Length; i++) {
                    pushedElements[x][i - 1] = pushedElements[x][i];
                }
            }
        }

        /// <summary>
        /// Mutes the activate sound of every button that has one; called just before a reset
        /// starts.
        /// </summary>
        void muteButtons(PushButton[] buttons)
        {
            if (buttons != null) {
                foreach (var b in buttons) {
                    if (b.button != null && b.button.soundActivate.source != null) {
                        b.button.soundActivate.source.mute = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// A chain of laser beams between fixed points, with each ring gating the next beam. Dragging a
    /// ring changes its state, and a ring counts as correct when its state is within 0.05 of 0 or
    /// 1. The beams are rebuilt from scratch whenever a ring's correctness or the lock changes. The
    /// first beam always shows; ring i adds the beam from point i+1 to point i+2 only while it and
    /// every earlier ring are correct. An optional lock ends the chain at a wall position.
    /// </summary>
    public class RingLaserPuzzle
    {
        /// <summary>
        /// Beams after the first; firstLine is tracked apart from this list.
        /// </summary>
        List<LineRenderer> lines;
        LineRenderer firstLine;
        
        Material lineMaterial;
        /// <summary>
        /// The first ring. Its transform's parent converts the local point positions into world
        /// space for the beams.
        /// </summary>
        Element parentElement;
        /// <summary>
        /// Beam end points. There must be rings.Length + 2 of them, because ring i's beam ends at
        /// index i+2.
        /// </summary>
        Element[] ringPositions;
        Element[] rings;
        int[] directions;
        /// <summary>
        /// The last correctness seen for each ring. updateLaser compares against it, so beams are
        /// rebuilt only when a ring crosses into or out of the correct band.
        /// </summary>
        bool[] correctRings;
        /// <summary>
        /// int.MaxValue when there is no lock, so neither lock test in updateAllLasers ever
        /// matches.
        /// </summary>
        int lockIndex;
        Element lockPosition;
        
        /// <summary>
        /// Reads into the arrays the constructor built, filling no more entries than each already
        /// has, with -1 standing for a null array. It then rebuilds the beams from the loaded
        /// state. Field order matches save.
        /// </summary>
        public void load(BinaryReader reader)
        {
            parentElement = CameraControls.readElement(reader);
            var ringPositionsLen = reader.ReadInt32();
            if (ringPositionsLen != -1) {
                for (var i = 0; i < Mathf.Min(ringPositions.Length, ringPositionsLen); i++) {
                    ringPositions[i] = CameraControls.readElement(reader);
                }
            }
            var ringsLen = reader.ReadInt32();
            if (ringsLen != -1) {
                for (var i = 0; i < Mathf.Min(rings.Length, ringsLen); i++) {
                    rings[i] = CameraControls.readElement(reader);
                }
            }
            var directionsLen = reader.ReadInt32();
            if (directionsLen != -1) {
                for (var i = 0; i < Mathf.Min(directions.Length, directionsLen); i++) {
                    directions[i] = reader.ReadInt32();
                }
            }
            var correctRingsLen = reader.ReadInt32();
            if (correctRingsLen != -1) {
                for (var i = 0; i < Mathf.Min(correctRings.Length, correctRingsLen); i++) {
                    correctRings[i] = reader.ReadBoolean();
                }
            }
            lockIndex = reader.ReadInt32();
            lockPosition = CameraControls.readElement(reader);
            updateAllLasers();
        }
        
        /// <summary>
        /// Writes -1 in place of a count for any null array, the same convention load reads.
        /// </summary>
        public void save(BinaryWriter writer)
        {
            CameraControls.writeElement(writer, parentElement);
            if (ringPositions == null) {
                writer.Write(-1);
            }
            else {
                writer.Write(ringPositions.Length);
                foreach (var pos in ringPositions) {
                    CameraControls.writeElement(writer, pos);
                }
            }
            if (rings == null) {
                writer.Write(-1);
            }
            else {
                writer.Write(rings.Length);
                foreach (var ring in rings) {
                    CameraControls.writeElement(writer, ring);
                }
            }
            if (directions == null) {
                writer.Write(-1);
            }
            else {
                writer.Write(directions.Length);
                foreach (var d in directions) {
                    writer.Write(d);
                }
            }
            if (correctRings == null) {
                writer.Write(-1);
            }
            else {
                writer.Write(correctRings.Length);
                foreach (var c in correctRings) {
                    writer.Write(c);
                }
            }
            writer.Write(lockIndex);
            CameraControls.writeElement(writer, lockPosition);
        }

        /// <summary>
        /// Copies the point elements, gives each one a laser loop sound and makes only the first
        /// point usable. Each ring's current and commited state is set to a random value from 0.15
        /// to 0.8, so no ring starts inside the bands that count as correct. Every correctRings
        /// entry starts false, the beam material is loaded from Resources, and the first beam is
        /// drawn.
        /// </summary>
        public RingLaserPuzzle(Element[] laserRingPositions, Element[] rings, int[] directions)
        {
            ringPositions = new Element[laserRingPositions.Length];
            for (int i = 0; i < laserRingPositions.Length; i++) {
                ringPositions[i] = laserRingPositions[i];
                laserRingPositions[i].soundLoop = new Sound(AudioLib.laserLoop, 0.4f);
                ringPositions[i].usable = false;
            }
            this.rings = rings;
            for (var i = 0; i < rings.Length; i++) {
                rings[i].current = rings[i].commited = UnityEngine.Random.Range(0.15f, 0.8f);
            }
            parentElement = rings[0];
            correctRings = new bool[rings.Length];
            for (var i = 0; i < rings.Length; i++) {
                correctRings[i] = false;
            }
            this.directions = directions;
            lockIndex = int.MaxValue;
            lineMaterial = Resources.Load<Material>("LaserPuzzle");
            lines = new List<LineRenderer>();
            ringPositions[0].usable = true;
            updateAllLasers();
        }

        /// <summary>
        /// Ends the chain at lockPosition. With index 0, rings 0 and 1 still draw their beams, but
        /// ring 1's beam goes to lockPosition and nothing after it is drawn.
        /// </summary>
        public void addLock(int index, Element lockPosition)
        {
            lockIndex = index;
            this.lockPosition = lockPosition;
            updateAllLasers();
        }
        
        /// <summary>
        /// Restores int.MaxValue and a null position, so hasLock turns false and the full chain can
        /// draw again.
        /// </summary>
        public void removeLock()
        {
            lockIndex = int.MaxValue;
            lockPosition = null;
            updateAllLasers();
        }

        /// <summary>
        /// Only Drag and DragEnd matter. Each focused ring's state moves by the vertical frame
        /// delta times -0.15, and updateLaser then checks whether it crossed a correct band.
        /// </summary>
        public void process(InteractionEventType type)
        {
            if (type == InteractionEventType.Drag || type == InteractionEventType.DragEnd) {
                for (int i = 0; i < rings.Length; i++) {
                    if (rings[i].focused) {
                        stateOffset(rings[i], -CameraControls.differenceFrame.y * 0.15f, true);
                        updateLaser(i);
                    }
                }
            }
        }

        public bool hasLock()
        {
            return lockPosition != null;
        }

        /// <summary>
        /// Example: a state of 0.97 or 0.02 is correct and 0.9 is not. Beams are rebuilt only when
        /// this result differs from the stored one.
        /// </summary>
        void updateLaser(int ringIndex)
        {
            bool correctRing = rings[ringIndex].current > 0.95f || rings[ringIndex].current < 0.05f;
            if (correctRing != correctRings[ringIndex]) {
                correctRings[ringIndex] = correctRing;
                updateAllLasers();
            }
        }

        /// <summary>
        /// Destroys every beam and redraws them. The first goes from point 0 to point 1. Then, in
        /// order, each ring i that is correct and not past the lock adds a beam from point i+1 to
        /// point i+2, ending at lockPosition instead when i-1 equals lockIndex. Example with four
        /// rings, lockIndex 0 and all rings correct: beams 0 to 1, 1 to 2, and 2 to the wall; at
        /// ring 2 the loop stops because 0 &lt; 1.
        /// </summary>
        void updateAllLasers()
        {
            removeLasers();
            firstLine = addLineRenderer(ringPositions[0].gameObject.transform.localPosition,
                ringPositions[1].gameObject.transform.localPosition, false);
            for (int i = 0; i < rings.Length; i++) {
                if (lockIndex < i - 1 || !correctRings[i]) {
                    break;
                }
                var beamEnd = ringPositions[i + 2].gameObject.transform.localPosition;
                if (i - 1 == lockIndex) {
                    beamEnd = lockPosition.gameObject.transform.localPosition;
                }
                addLineRenderer(ringPositions[i + 1].gameObject.transform.localPosition,
                    beamEnd);
            }
        }

        /// <summary>
        /// Destroys the GameObjects of all beams, firstLine included, and empties the list.
        /// </summary>
        public void removeLasers()
        {
            for (var i = 0; i < lines.Count; i++) {
                UnityEngine.Object.Destroy(lines[i].gameObject);
            }
            lines.Clear();
            if (firstLine != null) {
                UnityEngine.Object.Destroy(firstLine.gameObject);
                firstLine = null;
            }
        }

        /// <summary>
        /// Creates a new GameObject holding a two-point LineRenderer, 1.5 wide, with the laser
        /// material. Points are given in local space and turned into world positions through
        /// parentElement's parent transform. The first beam passes addToList false and is kept in
        /// firstLine instead.
        /// </summary>
        LineRenderer addLineRenderer(Vector3 start, Vector3 end, bool addToList = true)
        {
            var lr = new GameObject("LaserLink " + start.x + start.y, typeof(LineRenderer)).GetComponent<LineRenderer>();
            lr.positionCount = 2;
            lr.SetPosition(0, parentElement.gameObject.transform.parent.TransformPoint(start));
            lr.SetPosition(1, parentElement.gameObject.transform.parent.TransformPoint(end));
            lr.startWidth = 1.5f;
            lr.endWidth = 1.5f;
            lr.material = lineMaterial;
            if (addToList) {
                lines.Add(lr);
            }
            return lr;
        }

        /// <summary>
        /// True only when no lock is set, every ring is correct and no ring is focused, so no solve
        /// is reported while a ring is still being dragged.
        /// </summary>
        public bool isSolved()
        {
            if (lockPosition != null)
                return false;
            for (var i = 0; i < correctRings.Length; i++) {
                if (!correctRings[i]) {
                    return false;
                }
                if (rings[i].focused) {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Reads the puzzles in the same order save writes them; each one loads into the objects init
    /// created.
    /// </summary>
    public static void load(BinaryReader reader)
    {
        puzzle1.load(reader);
        puzzle2.load(reader);
        puzzle3.load(reader);
        push1.load(reader);
        push2.load(reader);
        push3.load(reader);
    }

    public static void save(BinaryWriter writer)
    {
        puzzle1.save(writer);
        puzzle2.save(writer);
        puzzle3.save(writer);
        push1.save(writer);
        push2.save(writer);
        push3.save(writer);
    }

    /// <summary>
    /// Built by init and driven by processEvent, load and save.
    /// </summary>
    static RingLaserPuzzle puzzle1;
    static RingLaserPuzzle puzzle2;
    static RingLaserPuzzle puzzle3;
    static PushPuzzle push1;
    static PushPuzzle push2;
    static PushPuzzle push3;
    
    /// <summary>
    /// Builds the level: the base level, quests and items first, then the three laser puzzles and
    /// three push puzzles from scene elements, then camera types, hidden objects, effects, the
    /// starting camera and sounds. It must run before processEvent, load or save, which all use the
    /// objects created here.
    /// </summary>
    public static void init()
    {
        initLevel();
        initQuests(quests, quests);
        initItems(typeof(Items), new ItemTransformOffset[]
        {
            new ItemTransformOffset(0,0,0,  -0.5f,-1.92f,-45.29f, s:22)
        }, new Element[]
        {
            item_PortalKey,
        });

        // Four points for two rings, matching the rings.Length + 2 that RingLaserPuzzle requires.
        Element[] points = {
            empP1Laser1, empP1Laser2, empLaser1Static2, empP1Laser4
        };
        var rings1 = new[] {
            p1Ring1,
            p1Ring2
        };
        var dirs = new[] {
            -1,
            1
        };
        // Each ring rotates about the forward axis, with its state repeating.
        for (var i = 0; i < rings1.Length; i++) {
            CameraControls.setElementAxis(rings1[i], Vector3.forward, RepeatMode.Repeat);
        }
        puzzle1 = new RingLaserPuzzle(points, rings1, dirs);
        
        Element[] points2 = {
            empP2Laser1, empP2Laser2, empP2Laser3, empP2Laser4, empP2Laser5, empP2Laser6
        };
        var rings2 = new[] {
            p2Ring1, p2Ring2, p2Ring3, p2Ring4
        };
        var dirs2 = new[] {
            -1,
            1,1,1
        };
        for (var i = 0; i < rings2.Length; i++) {
            CameraControls.setElementAxis(rings2[i], Vector3.forward, RepeatMode.Repeat);
        }
        puzzle2 = new RingLaserPuzzle(points2, rings2, dirs2);
        // Puzzle 2 starts locked at index 0, so its beam ends on the wall after ring 1 until
        // leverRings2 moves rings2Mover past 0.38 in processEvent.
        puzzle2.addLock(0, empRings2Wall);
        
        Element[] points3 = {
            empP3Laser1, empP3Laser2, empP3Laser3, empP3Laser4, empP3Laser5, empP3Laser6, empP3Laser7, empP3Laser8
        };
        var rings3 = new[] {
            p3Ring1, p3Ring2, p3Ring3, p3Ring4, p3Ring5, p3Ring6
        };
        var dirs3 = new[] {
            -1,
            1,-1,1,-1,1
        };
        for (var i = 0; i < rings3.Length; i++) {
            CameraControls.setElementAxis(rings3[i], Vector3.forward, RepeatMode.Repeat);
        }
        puzzle3 = new RingLaserPuzzle(points3, rings3, dirs3);

        // A 4 by 4 layout with three Broken cells, which leaves 13 Normal cells to fill before
        // push1 is solved.
        var grid1 = new [] {
            new PushPuzzle.GridMark[] {
                PushPuzzle.GridMark.Normal, PushPuzzle.GridMark.Normal, PushPuzzle.GridMark.Normal,  PushPuzzle.GridMark.Normal
            },
            new PushPuzzle.GridMark[] {
                PushPuzzle.GridMark.Normal, PushPuzzle.GridMark.Normal, PushPuzzle.GridMark.Normal,  PushPuzzle.GridMark.Broken 
            },
            new PushPuzzle.GridMark[] {
                PushPuzzle.GridMark.Normal, PushPuzzle.GridMark.Broken, PushPuzzle.GridMark.Broken,  PushPuzzle.GridMark.Normal 
            },
            new PushPuzzle.GridMark[] {
                PushPuzzle.GridMark.Normal, PushPuzzle.GridMark.Normal, PushPuzzle.GridMark.Normal,  PushPuzzle.GridMark.Normal 
            }
        };
        var pos1 = new [] {
            new [] {empP1_5,empP1_6,empP1_7,empP1_8},
            new [] {empP1_11,empP1_12,empP1_13,empP1_14},
            new [] {empP1_15,empP1_16,empP1_17,empP1_18},
            new [] {empP1_20,empP1_21,empP1_22,empP1_23},
        };
        // The vertically pushing edges have one entry per column and the horizontal edges one per
        // row; (null, null, null) marks a slot with no button.
        var up1 = new[] {
            new PushPuzzle.PushButton(p2b1, new [] {p2b1_mover1,p2b1_mover2,p2b1_mover3},
                new [] {p2b1_h1,p2b1_h2,p2b1_h3}),
            new PushPuzzle.PushButton(p2b2, new [] {p2b2_mover1}
                , new [] {p2b2_h1}),
            new PushPuzzle.PushButton(p2b3, new [] {p2b3_mover1,p2b3_mover2},
                new [] {p2b3_h1,p2b3_h2}),
            new PushPuzzle.PushButton(p2b4, new [] {p2b4_mover1}, new [] {p2b4_h1}),
        };
        var down1 = new[] {
            new PushPuzzle.PushButton(null, null, null),
            new PushPuzzle.PushButton(p2b8, new [] {p2b8_mover1}, new [] {p2b8_h1}),
            new PushPuzzle.PushButton(null, null, null),
            new PushPuzzle.PushButton(p2b9,
                new [] {p2b9_mover1},
                new [] {p2b9_h1}),
        };
        var left1 = new[] {
            new PushPuzzle.PushButton(p2b5, new [] {p2b5_mover1},
                new [] {p2b5_h1}),
            new PushPuzzle.PushButton(null, null, null),
            new PushPuzzle.PushButton(null, null, null),
            new PushPuzzle.PushButton(null, null, null),
        };
        var right1 = new[] {
            new PushPuzzle.PushButton(null, null, null),
            new PushPuzzle.PushButton(p2b6, new [] {p2b6_mover1},
                new [] {p2b6_h1}),
            new PushPuzzle.PushButton(null, null, null),
            new PushPuzzle.PushButton(p2b7, new [] {p2b7_mover1, p2b7_mover2},
                new [] {p2b7_h1, p2b7_h2}), 
        };
        // The constructor takes top, bottom, left, right. Here up1 fills the top slot, down1 the
        // bottom, right1 the left and left1 the right.
        push1 = new PushPuzzle(grid1, pos1, up1, down1, right1, left1, p2Reset);
        
        // 2 rows by 3 columns. The Broken cells at row 1, columns 0 and 2, have no position
        // element, so four Normal cells must be filled.
        var grid2 = new [] {
            new PushPuzzle.GridMark[] {
                PushPuzzle.GridMark.Normal, PushPuzzle.GridMark.Normal, PushPuzzle.GridMark.Normal,
            },
            new PushPuzzle.GridMark[] {
                PushPuzzle.GridMark.Broken, PushPuzzle.GridMark.Normal, PushPuzzle.GridMark.Broken,
            }
        };
        var pos2 = new [] {
            new [] {empP2_4, empP2_5, empP2_6},
            new [] {null, empP2_8, null}
        };
        var up2 = new[] {
            new PushPuzzle.PushButton(p1b1, new [] {p1b1_mover1}, new [] {p1b1_h1}),
            new PushPuzzle.PushButton(p1b2, new [] {p1b2_mover1}, new [] {p1b2_h1}),
            new PushPuzzle.PushButton(null, null, null),
        };
        var down2 = new[] {
            new PushPuzzle.PushButton(p1b3, new [] {p1b3_mover1}, new [] {p1b3_h1}),
            new PushPuzzle.PushButton(null, null, null)
        };
        var right2 = new[] {
            new PushPuzzle.PushButton(p1b4, new [] {p1b4_mover1}, new [] {p1b14h1}),
            new PushPuzzle.PushButton(null, null, null)
        };
        // No bottom buttons. up2 fills the top slot, down2 the left slot (indexed by row) and
        // right2 the right slot.
        push2 = new PushPuzzle(grid2, pos2, up2, null, down2, right2, p1Reset);
        
        // 3 by 3 with two Broken corners, leaving seven Normal cells to fill.
        var grid3 = new [] {
            new PushPuzzle.GridMark[] {
                PushPuzzle.GridMark.Normal, PushPuzzle.GridMark.Normal,  PushPuzzle.GridMark.Broken
            },
            new PushPuzzle.GridMark[] {
                PushPuzzle.GridMark.Normal, PushPuzzle.GridMark.Normal,  PushPuzzle.GridMark.Normal
            },
            new PushPuzzle.GridMark[] {
                PushPuzzle.GridMark.Broken, PushPuzzle.GridMark.Normal,  PushPuzzle.GridMark.Normal
            },
        };
        var pos3 = new [] {
            new [] {empP3_3, empP3_4, null},
            new [] {empP3_6, empP3_7, empP3_8},
            new [] {null, empP3_11, empP3_12},
        };
        var up3 = new[] {
            new PushPuzzle.PushButton(p3b1, new [] {p3b1_mover1,p3b1_mover2}, new [] {p3b1_h1,p3b1_h2}),
            new PushPuzzle.PushButton(null, null, null),
            new PushPuzzle.PushButton(null, null, null)
        };
        var down3 = new[] {
            new PushPuzzle.PushButton(null, null, null),
            new PushPuzzle.PushButton(null, null, null),
            new PushPuzzle.PushButton(p3b5, new [] {p3b5_mover1,p3b5_mover2}, new [] {p3b5_h1,p3b5_h2}),
        };
        var right3 = new[] {
            new PushPuzzle.PushButton(null, null, null),
            new PushPuzzle.PushButton(p3b3, new [] {p3b3_mover1}, new [] {p3b3_h1}),
            new PushPuzzle.PushButton(p3b4, new [] {p3b4_mover1}, new [] {p3b4_h1}),
        };
        var left3 = new[] {
            new PushPuzzle.PushButton(p3b2, new [] {p3b2_mover1}, new [] {p3b2_h1}),
            new PushPuzzle.PushButton(null, null, null),
            new PushPuzzle.PushButton(null, null, null)
        };
        // Passed in constructor order: up3 top, down3 bottom, left3 left, right3 right.
        push3 = new PushPuzzle(grid3, pos3, up3, down3, left3, right3, p3Reset);

        camPuzzle3Choose.cameraType = CameraType.LookX50;
        camChoose1.cameraType = CameraType.LookX50;
        camTempleInside.cameraType = CameraType.LookX50;
        camAcrossBridge2.cameraType = CameraType.LookX150;

        // The placed key and zadnji stay hidden until the key is used at portalKeyPlace.
        zadnji.visible = portalKeyPlaced.visible = false;
        
        // GameObject.Find returns null when no active object has that name, so both objects must
        // be present and active in the scene when init runs.
        portalEffect = GameObject.Find("portalF3Effect");
        portalEffect.SetActive(false);
        particlesSnowDrop = GameObject.Find("F3SnowDrop").GetComponent<ParticleSystem>();
        particlesSnowDrop.Stop();
        
        // Starts the level at the main camera.
        CameraControls.pushCamera(camMain, null, 1);
        // note3 becomes usable only when the ring states match the targets checked on Update.
        note3.usable = false;
        //SOUNDS:
        note3Hider.soundSlide = new Sound(AudioLib.rockSlide_04_F3, false, 50, 70, 1);
        bridge1.soundSlide = new Sound(AudioLib.rockSlide_05_F3, false, 50, 500, 1);
        doorLeft.soundSlide = new Sound(AudioLib.rockSlide_05_F3, false, 50, 70, 1);
        doorTempleIn.soundSlide = new Sound(AudioLib.rockSlide_05_F3, false, 50, 70, 1);
        p1Reset.soundActivate = new Sound(AudioLib.rockDragShort, false, 50, 70, 1);
        // Every push button in these lists gets the same short drag sound as its reset button.
        foreach (var item in p1bList) {
            item.soundActivate = new Sound(AudioLib.rockDragShort, false, 50, 70, 1);
        }
        p2Hider.soundSlide = new Sound(AudioLib.rockSlide_05_F3, false, 50, 70, 1);
        p3Reset.soundActivate = new Sound(AudioLib.rockDragShort, false, 50, 70, 1);
        foreach (var item in p3bList) {
            item.soundActivate = new Sound(AudioLib.rockDragShort, false, 50, 70, 1);
        }
        bridge2.soundSlide = new Sound(AudioLib.rockSlide_05_F3, false, 50, 500, 1);
        p2Hider.soundSlide = new Sound(AudioLib.rockSlide_05_F3, false, 50, 70, 1);
        leverRings2.soundSlide = new Sound(AudioLib.rockSlide_04_F3, false, 50, 70, 1);
        rings2Mover.soundSlide = new Sound(AudioLib.rockSlide_05_F3, false, 50, 70, 1);
        p2Reset.soundActivate = new Sound(AudioLib.rockDragShort, false, 50, 70, 1);
        foreach (var item in p2bList) {
            item.soundActivate = new Sound(AudioLib.rockDragShort, false, 50, 70, 1);
        }
        portalKeyHider.soundSlide = new Sound(AudioLib.rockSlide_04_F3, false, 50, 70, 1);
        doorTower.soundActivate = new Sound(AudioLib.rockSlide_02_F3, false, 50, 70, 1);
        
        registerPortalSounds(portalGate, portalKeyPlaced, zadnji);
        // Each pair names a starting camera, a target camera and the footstep sound for that move;
        // the first pair has no starting camera.
        initMovementSounds(new [] {
            new CameraPairSound(null, camMain, new Sound(AudioLib.snowWalkDeep, true, 50, 70, 1)),
            new CameraPairSound(camMain, camChoose1, new Sound(AudioLib.snowRunDeep, true, 50, 70, 1)),
            new CameraPairSound(camChoose1, camPuzzle1, new Sound(AudioLib.snowWalkDeep, true, 50, 70, 1)),
            new CameraPairSound(camChoose1, camBridge1, new Sound(AudioLib.snowWalkDeep, true, 50, 70, 1)),
            new CameraPairSound(camBridge1, camTempleFront, new Sound(AudioLib.rockRun, true, 50, 70, 1)),
            new CameraPairSound(camTempleFront, camTempleInside, new Sound(AudioLib.rockWalk, true, 50, 70, 1)),
            new CameraPairSound(camTempleInside, camKey2, new Sound(AudioLib.rockWalk, true, 50, 70, 1)),
            new CameraPairSound(camTempleInside, camWindowsPuzzle, new Sound(AudioLib.rockWalk, true, 50, 70, 1)),
            new CameraPairSound(camTempleInside, camTempleInsideDoor, new Sound(AudioLib.rockWalk, true, 50, 70, 1)),
            new CameraPairSound(camTempleInsideDoor, camp2Via, new Sound(AudioLib.snowWalk, true, 50, 70, 1)),
            new CameraPairSound(camp2Via, camPuzzle2_1, new Sound(AudioLib.snowWalk, true, 50, 70, 1)),
            new CameraPairSound(camp2Via, camRingsMover, new Sound(AudioLib.snowWalk, true, 50, 70, 1)),
            new CameraPairSound(camp2Via, camPuzzle2_2, new Sound(AudioLib.snowWalk, true, 50, 70, 1)),
            new CameraPairSound(camp2Via, camAcrossBridge2, new Sound(AudioLib.rockRun, true, 50, 70, 1)),
            new CameraPairSound(camAcrossBridge2, camPuzzle3Choose, new Sound(AudioLib.rockWalk, true, 50, 70, 1)),
            new CameraPairSound(camPuzzle3Choose, camPuzzle3_1, new Sound(AudioLib.rockWalk, true, 50, 70, 1)),
            new CameraPairSound(camPuzzle3Choose, camPuzzle3_2, new Sound(AudioLib.rockWalk, true, 50, 70, 1)),
            new CameraPairSound(camPuzzle3Choose, camPuzzle3_3, new Sound(AudioLib.rockWalk, true, 50, 70, 1)),
            new CameraPairSound(camAcrossBridge2, camPkey, new Sound(AudioLib.rockWalk, true, 50, 70, 1)),
            new CameraPairSound(camAcrossBridge2, camTowerDoor, new Sound(AudioLib.rockWalk, true, 50, 70, 1)),
            new CameraPairSound(camTowerDoor, camLaddersTop, new Sound(AudioLib.rockRun, true, 50, 70, 1)),
            new CameraPairSound(camLaddersTop, camPortal, new Sound(AudioLib.rockRun, true, 50, 70, 1)),
            new CameraPairSound(camPortal, camThroughPortal, new Sound(AudioLib.rockWalk, true, 50, 70, 1)),
            new CameraPairSound(camAcrossBridge2, camPuzzle3_1, new Sound(AudioLib.rockWalk, true, 50, 70, 1)),
            new CameraPairSound(camAcrossBridge2, camPuzzle3_2, new Sound(AudioLib.rockWalk, true, 50, 70, 1)),
            new CameraPairSound(camAcrossBridge2, camPuzzle3_3, new Sound(AudioLib.rockWalk, true, 50, 70, 1)),
            new CameraPairSound(camAcrossBridge2, camTowerDoor, new Sound(AudioLib.rockWalk, true, 50, 70, 1)),
            new CameraPairSound(camTowerDoor, camLaddersTop, new Sound(AudioLib.rockWalk, true, 50, 70, 1))
        });
    }

    /// <summary>
    /// Entry point for every interaction event. It forwards the event to each puzzle, handles drags
    /// of the door and the ring lever, handles zoom and item clicks on Up, and on Update turns
    /// newly solved puzzles into opened scene elements and solved quests.
    /// </summary>
    public static void processEvent(InteractionEventType type)
    {
        puzzle1.process(type);
        puzzle3.process(type);
        puzzle2.process(type);
        push1.process(type);
        push2.process(type);
        // push3 ignores events until p2Hider has been stamped, which happens when push2 is solved.
        if (wasStamped(p2Hider)) {
            push3.process(type);
        }
        if (type == InteractionEventType.Drag || type == InteractionEventType.DragEnd) {
            bool isEnd = type == InteractionEventType.DragEnd;

            // The door follows vertical drag at 0.8 times the delta. Releasing it above 0.6 stamps
            // it fully open, and OpenDoor is solved only when that stampNow call returns true.
            if (doorLeft.focused) {
                stateOffset(doorLeft, CameraControls.difference.y * 0.8f, isEnd);
                if (isEnd) {
                    if (doorLeft.current > 0.6f) {
                        if (stampNow(doorLeft, 1f)) {
                            solveQuest("OpenDoor");
                        }
                    }
                }
            }
            // The lever and rings2Mover move together by the same horizontal amount. Above 0.38
            // the lock on puzzle2 is lifted; at or below it, the lock is put back at index 0, so
            // moving the lever back can cut the beam again. The hasLock checks keep the beams from
            // being rebuilt on every drag frame.
            if (leverRings2.focused) {
                stateOffset(leverRings2, -CameraControls.difference.x * 0.8f, isEnd);
                stateOffset(rings2Mover, -CameraControls.difference.x * 0.8f, isEnd);
                if (rings2Mover.current > 0.38f) {
                    if (puzzle2.hasLock()) {
                        puzzle2.removeLock();
                    }
                }
                else {
                    if (!puzzle2.hasLock()) {
                        puzzle2.addLock(0, empRings2Wall);
                    }
                }
            }
        }
        // Clicking a zoom hotspot moves the camera; some moves wait until the matching door or
        // bridge has been stamped.
        if (type == InteractionEventType.Up) {
            if (startZoom.focused) {
                CameraControls.pushCamera(camChoose1, camStartVia, 3.5f);
            }
            if (laser1Zoom.focused) {
                CameraControls.pushCamera(camPuzzle1);
            }
            if (bridge1Zoom.focused) {
                CameraControls.pushCamera(camBridge1);
            }
            if (bridgeCrossZoom.focused) {
                if (wasStamped(bridge1)) {
                    CameraControls.pushCamera(camTempleFront, camAcrossBridge1);
                }
            }
            if (temple1InsideZoom.focused) {
                if (wasStamped(doorLeft)) {
                    CameraControls.pushCamera(camTempleInside);
                }
            }
            if (windowsZoom.focused) {
               CameraControls.pushCamera(camWindowsPuzzle); 
            }
            if (templePanelZoom.focused) {
                CameraControls.pushCamera(camKey2);
            }
            if (templeDoorInsideZoom.focused) {
                CameraControls.pushCamera(camTempleInsideDoor);
            }
            if (p2GoToZoom.focused) {
                if (wasStamped(doorTempleIn)) {
                    CameraControls.pushCamera(camp2Via, null, 2);
                }
            }
            if (rings2MoverZoom.focused) {
                CameraControls.pushCamera(camRingsMover, null, 2);
            }
            if (p2RightZoom.focused) {
                CameraControls.pushCamera(camPuzzle2_2, null, 2);
            }
            if (p2LeftZoom.focused) {
                CameraControls.pushCamera(camPuzzle2_1, null, 2);
            }
            if (acrossBridge2Zoom.focused) {
                if (wasStamped(bridge2)) {
                    CameraControls.pushCamera(camAcrossBridge2);
                }
            }
            if (puzzle3_1Zoom.focused) {
                CameraControls.pushCamera(camPuzzle3_1, null, 1);
            }
            if (puzzle3_2Zoom.focused) {
                CameraControls.pushCamera(camPuzzle3_2, null, 1);
            }
            if (puzzle3_3Zoom.focused) {
                CameraControls.pushCamera(camPuzzle3_3, null, 1);    
            }
            if (RightPanelZoom.focused) {
                CameraControls.pushCamera(camPkey);
            }
            if (towerZoom.focused) {
                CameraControls.pushCamera(camTowerDoor);
            }
            if (goUpZoom.focused) {
                if (wasStamped(doorTower)) {
                    CameraControls.pushCamera(camLaddersTop, camLaddersVia1);
                }
            }
            if (portalZoom.focused) {
                CameraControls.pushCamera(camPortal, null, 1);
            }
            // Leaving through the portal requires the key to be placed first.
            if (portalGate.focused && portalKeyPlaced.visible) {
                CameraControls.finishLevel(camThroughPortal);
            }
            // The key can be taken only after push1 has stamped portalKeyHider.
            if (item_PortalKey.focused && wasStamped(portalKeyHider)) {
                CameraControls.takeItem(item_PortalKey, (int)Items.Key, true, true);
                solveQuest("SolvePuzzle2AndGetKey");
            }
            // Placing the key uses up the held item, shows the placed key and zadnji, and turns
            // the portal effect on.
            if (portalKeyPlace.hit) {
                if (usingItem((int)Items.Key)) {
                    portalKeyPlaced.visible = true;
                    CameraControls.removeUsedItem();
                    portalEffect.SetActive(true);
                    zadnji.visible = true;
                    solveQuest("UseKey");
                }
            }
        }
        // Each check below is skipped once wasStamped reports its element stamped, so its camera,
        // stamp and quest are not repeated. The mapping is: puzzle1 opens bridge1, puzzle2
        // bridge2, puzzle3 doorTower, push2 p2Hider, push3 doorTempleIn, and push1 portalKeyHider.
        if (type == InteractionEventType.Update) {
            if (!wasStamped(bridge1)) {
                if (puzzle1.isSolved()) {
                    CameraControls.showActionCamera(camPuzzle1Action, 1.5f, 0.25f);
                    stampNow(bridge1, 1, 0.5f);
                    solveQuest("SolveLaserPuzzle1");
                }
            }
            if (!wasStamped(bridge2)) {
                if (puzzle2.isSolved()) {
                    CameraControls.showActionCamera(camPuzzle2Action, 1.5f, 0.5f);
                    stampNow(bridge2, 0.8f, 0.8f);
                    solveQuest("SolveLaserPuzzle2");
                }
            }
            if (!wasStamped(doorTower)) {
                if (puzzle3.isSolved()) {
                    CameraControls.showActionCamera(camPuzzle3Action, 1.5f, 0.5f);
                    stampNow(doorTower, 0.8f, 0.8f);
                    particlesSnowDrop.Play();
                    solveQuest("SolveLaserPuzzle3");
                }
            }
            if (!wasStamped(p2Hider)) {
                if (push2.isSolved) {
                    CameraControls.showActionCamera(camKey2Action, 1.5f, 0.25f);
                    stampNow(p2Hider, 1f, 0.5f);
                    solveQuest("SolvePuzzle1");
                }  
            }
            if (!wasStamped(doorTempleIn)) {
                if (push3.isSolved) {
                    CameraControls.showActionCamera(camWindowsPuzzleAction, 1.5f, 0.25f);
                    stampNow(doorTempleIn, 1f, 0.5f);
                    solveQuest("SolvePuzzle2");
                }
            }
            if (!wasStamped(portalKeyHider)) {
                if (push1.isSolved) {
                    stampNow(portalKeyHider, 1f, 0.5f);
                }
            }
            // Compares the committed state of all twelve rings with fixed targets, using
            // closeEnough with a tolerance of 0.06 each; note3Hider is stamped only when every
            // comparison passes.
            if (closeEnough(p1Ring1.commited, 0.2452558f, 0.06f) &&
                closeEnough(p1Ring2.commited, 0.4827798f, 0.06f) &&
                
                closeEnough(p2Ring1.commited, 0.2417595f, 0.06f) &&
                closeEnough(p2Ring2.commited, 0.4967524f, 0.06f) &&
                closeEnough(p2Ring3.commited, 0.2491754f, 0.06f) &&
                closeEnough(p2Ring4.commited, 0.5037344f, 0.06f) &&
                
                closeEnough(p3Ring1.commited, 0.2451146f, 0.06f) &&
                closeEnough(p3Ring2.commited, 0.6178641f, 0.06f) &&
                closeEnough(p3Ring3.commited, 0.1188244f, 0.06f) &&
                closeEnough(p3Ring4.commited, 0.4931447f, 0.06f) &&
                closeEnough(p3Ring5.commited, 0.6031557f, 0.06f) &&
                closeEnough(p3Ring6.commited, 0.4975314f, 0.06f)) {
                // Runs only when stampNow returns true. It shows the portal camera and makes note3
                // usable.
                if (stampNow(note3Hider)) {
                    CameraControls.showActionCamera(camPortal, 2, 0);
                    note3.usable = true;
                }
            }
        }
    }
}
