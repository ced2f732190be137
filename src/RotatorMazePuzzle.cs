/*
 * A sliding-token maze on a grid of rotating pieces. A mover steps between neighbouring empties
 * only when both rotators face each other and the connection list allows the step. Process is
 * driven by interaction events. On Update it animates the lifter panel through its states, eases
 * every rotator and the mover toward their targets, and sets solved once the mover reaches the end
 * empty. On Up it turns focused rotators, applies at most one directional step, and can start the
 * panel cycle, which also rotates the four connections around the panel. save and load write and
 * read every field in one fixed order, using -1 as the marker for a null array or list.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

// Mechanism: This puzzle has a grid box composed of rotators (rotational
// hotspots) that are connected to each other to form a path. This puzzle
// affects the "Mover" who walks on this path from its start to the end goal
// empty. The end of the path has a panel (empty + button). Pressing on the
// panel lifts and rotates the element in the middle 90 degrees. This causes
// the path underneath to expand or shrink. If there exists a connection to a
// rotator that was on the end of the panel, movement from the mover will still
// happen otherwise the mover is stops on the element on the opposite end of
// the panel.
// 
// Input: Press the panel to initiate lift and rotation. Press any one of the
// directional buttons to move the mover to the next empty.

public class RotatorMazePuzzle {
    /// <summary>
    /// Panel cycle run by Process on Update: Idle, then Lifting, Rotating and Returning, then Idle
    /// again. Any state other than Idle keeps animating true, and that blocks all moves and panel
    /// presses.
    /// </summary>
    private enum PanelState {
        Idle,
        Lifting,
        Rotating,
        Returning
    }

    /// <summary>
    /// Rates are scaled by LevelTime.deltaTime. The lift uses 2 units per second, so a full lift
    /// from 0 to 1 takes half a second.
    /// </summary>
    private const float moverSpeed = 10f;
    private const float panelLiftSpeed = 2f;
    private const float panelRotateSpeed = 0.5f;

    /// <summary>
    /// Each entry is read as an undirected pair from connection[0] to connection[1], in grid
    /// coordinates (x, y). rotatePathAroundPanel removes and adds entries here, so the list changes
    /// as the panel turns.
    /// </summary>
    List<Vector2[]> path;                  // Connection between each empty, null if empty is free to move anywhere
    Element mover;                         // Mover prop

    Hotspot[] hotspots4;                   // 4-ways rotatational hotspots
    Element startEmpty, endEmpty;          // Start and end empties of the mover on the grid
    Element[,] empties;                    // (Y, X)
    Element[,] rotators;                   // (Y, X)
    Element[] buttons;                     // Directional buttons that move the mover
    Vector2 panelPosition;                 // Position of the lifter panel in the grid
    Element panelButton;                   // Push button of the lifter
    Element panelLifter;                   // Lifter that lifts the middle element up
    Element panelRotator;                  // Rotates the lifted element by a quarter turn
    bool[] panelOuterPaths;                // Are there paths that are around the panel?

    Vector2 moverStartPos = new Vector2(-1, 0);     // Position on the grid where the mover starts
    Vector2 moverEndPos = new Vector2(0, -1);       // Position on the grid where the mover ends if it is reachable

    Element moverTarget;                   // On which empty the mover should be
    Vector2 moverCurrentPos;               // Visually, on which empty the mover is
    /// <summary>
    /// Indexed in the order foreach visits rotators, which is row by row. With 3 columns, the
    /// rotator at (y 1, x 2) is index 5. Both arrays hold 12 entries, which limits the grid to 12
    /// rotators.
    /// </summary>
    float[] rotatorCurrent = new float[12];// Current floating angles of the rotators
    float[] rotatorTarget = new float[12]; // Target floating angles of the rotators
    /// <summary>
    /// Grows by 0.2475 on each panel cycle: 0, 0.2475, 0.495, 0.7425, then 0.99. At 0.99 it is over
    /// 0.9, so it resets to 0. The panelOuterPaths checks compare against these four stops within
    /// 0.01.
    /// </summary>
    float panelTargetRotation;             // Target rotation angle of the panelRotator

    bool solved;                           // Is the mover at the endEmpty?
    bool animating;                        // Is something animating?
    PanelState panelState;                 // State of the panel

    /// <summary>
    /// Reads fields in exactly the order save writes them, so the two methods must change together.
    /// For each array, the stored count is compared only against -1. Values then go into the arrays
    /// this instance already holds rather than into newly allocated ones.
    /// </summary>
    public void load(BinaryReader reader) {
        moverStartPos = UnityUtils.readVector2(reader);
        moverEndPos = UnityUtils.readVector2(reader);

        // For a block of floats, the stored count sets how many values are read into the existing
        // rotator arrays.
        int angleCount = reader.ReadInt32();
        if (angleCount != -1) {
            for (int i = 0; i < angleCount; i++) {
                rotatorCurrent[i] = reader.ReadSingle();
            }
        }
        angleCount = reader.ReadInt32();
        if (angleCount != -1) {
            for (int i = 0; i < angleCount; i++) {
                rotatorTarget[i] = reader.ReadSingle();
            }
        }

        mover = CameraControls.readElement(reader);
        startEmpty = CameraControls.readElement(reader);
        endEmpty = CameraControls.readElement(reader);

        // The row and column counts only decide whether the block is present. The loops run over
        // the dimensions of the existing empties array.
        int emptyRows = reader.ReadInt32();
        int emptyColumns = reader.ReadInt32();
        if (emptyRows != -1 && emptyColumns != -1) {
            for (int y = 0; y < empties.GetLength(0); y++) {
                for (int x = 0; x < empties.GetLength(1); x++) {
                    empties[y, x] = CameraControls.readElement(reader);
                }
            }
        }

        int rotatorRows = reader.ReadInt32();
        int rotatorColumns = reader.ReadInt32();
        if (rotatorRows != -1 && rotatorColumns != -1) {
            for (int y = 0; y < rotators.GetLength(0); y++) {
                for (int x = 0; x < rotators.GetLength(1); x++) {
                    rotators[y, x] = CameraControls.readElement(reader);
                }
            }
        }

        int buttonCount = reader.ReadInt32();
        if (buttonCount != -1) {
            for (int i = 0; i < buttonCount; i++) {
                buttons[i] = CameraControls.readElement(reader);
            }
        }

        panelPosition = UnityUtils.readVector2(reader);
        panelButton = CameraControls.readElement(reader);
        panelLifter = CameraControls.readElement(reader);
        panelRotator = CameraControls.readElement(reader);

        int outerPathCount = reader.ReadInt32();
        if (outerPathCount != -1) {
            for (int i = 0; i < outerPathCount; i++) {
                panelOuterPaths[i] = reader.ReadBoolean();
            }
        }

        moverTarget = CameraControls.readElement(reader);
        moverCurrentPos = UnityUtils.readVector2(reader);
        panelTargetRotation = reader.ReadSingle();

        solved = reader.ReadBoolean();
        animating = reader.ReadBoolean();
        panelState = (PanelState)reader.ReadInt32();

        // A -1 count restores a null path, which means moves ignore connections. Otherwise each
        // connection is stored as its length followed by x, y pairs.
        int connectionCount = reader.ReadInt32();
        if (connectionCount == -1) {
            path = null;
        } else {
            path = new List<Vector2[]>();
            for (int i = 0; i < connectionCount; i++) {
                int length = reader.ReadInt32();
                path.Add(new Vector2[length]);
                for (int j = 0; j < length; j++) {
                    path[i][j] = new Vector2(reader.ReadSingle(), reader.ReadSingle());
                }
            }
        }
    }

    /// <summary>
    /// Writes an array's length before its values, or -1 when it is null. Two-dimensional arrays
    /// write rows, then columns, then their elements row by row.
    /// </summary>
    public void save(BinaryWriter writer) {
        UnityUtils.writeVector2(writer, moverStartPos);
        UnityUtils.writeVector2(writer, moverEndPos);
        if (rotatorCurrent == null) {
            writer.Write(-1);
        } else {
            writer.Write(rotatorCurrent.Length);
            for (int i = 0; i < rotatorCurrent.Length; i++) {
                writer.Write(rotatorCurrent[i]);
            }
        }
        if (rotatorTarget == null) {
            writer.Write(-1);
        } else {
            writer.Write(rotatorTarget.Length);
            for (int i = 0; i < rotatorTarget.Length; i++) {
                writer.Write(rotatorTarget[i]);
            }
        }

        CameraControls.writeElement(writer, mover);
        CameraControls.writeElement(writer, startEmpty);
        CameraControls.writeElement(writer, endEmpty);
        if (empties == null) {
            writer.Write(-1);
            writer.Write(-1);
        } else {
            writer.Write(empties.GetLength(0));
            writer.Write(empties.GetLength(1));
            for (int y = 0; y < empties.GetLength(0); y++) {
                for (int x = 0; x < empties.GetLength(1); x++) {
                    CameraControls.writeElement(writer, empties[y, x]);
                }
            }
        }
        if (rotators == null) {
            writer.Write(-1);
            writer.Write(-1);
        } else {
            writer.Write(rotators.GetLength(0));
            writer.Write(rotators.GetLength(1));
            for (int y = 0; y < rotators.GetLength(0); y++) {
                for (int x = 0; x < rotators.GetLength(1); x++) {
                    CameraControls.writeElement(writer, rotators[y, x]);
                }
            }
        }
        if (buttons == null) {
            writer.Write(-1);
        } else {
            writer.Write(buttons.Length);
            for (int i = 0; i < buttons.Length; i++) {
                CameraControls.writeElement(writer, buttons[i]);
            }
        }

        UnityUtils.writeVector2(writer, panelPosition);
        CameraControls.writeElement(writer, panelButton);
        CameraControls.writeElement(writer, panelLifter);
        CameraControls.writeElement(writer, panelRotator);
        if (panelOuterPaths == null) {
            writer.Write(-1);
        } else {
            writer.Write(panelOuterPaths.Length);
            for (int i = 0; i < panelOuterPaths.Length; i++) {
                writer.Write(panelOuterPaths[i]);
            }
        }

        CameraControls.writeElement(writer, moverTarget);
        UnityUtils.writeVector2(writer, moverCurrentPos);
        writer.Write(panelTargetRotation);

        writer.Write(this.solved);
        writer.Write(animating);
        writer.Write((int) panelState);

        // Each connection is written as its length, then x and y for each point, matching the
        // nested loop in load.
        if (path == null) {
            writer.Write(-1);
        } else {
            writer.Write(path.Count);
            for (int i = 0; i < path.Count; i++) {
                writer.Write(path[i].Length);
                for (int j = 0; j < path[i].Length; j++) {
                    writer.Write(path[i][j].x);
                    writer.Write(path[i][j].y);
                }
            }
        }
    }

    /// <summary>
    /// Builds the base puzzle through the other constructor, then adds the lifter panel.
    /// panelPosition is the top-left cell of the 2×2 block the panel turns. panelOuterPaths is
    /// indexed 0 to 7 by isOnPanelOutherPath and the start and end checks in Process.
    /// </summary>
    public RotatorMazePuzzle(Element mover, Element startEmpty, Element endEmpty, Element[,] empties, Element[,] rotators, Element[] buttons,
        List<Vector2[]> path, Vector2 panelPosition, Element panelButton, Element panelLifter, Element panelRotator, bool[] panelOuterPaths) : 
        this (mover, startEmpty, endEmpty, empties, rotators, buttons, path) {
        this.panelPosition = panelPosition;
        this.panelButton = panelButton;
        this.panelLifter = panelLifter;
        this.panelRotator = panelRotator;
        this.panelOuterPaths = panelOuterPaths;
    }

    /// <summary>
    /// Leaving path null makes pathExists accept every step, so only rotator facing limits
    /// movement. The mover begins on startEmpty, at grid position moverStartPos.
    /// </summary>
    public RotatorMazePuzzle(Element mover, Element startEmpty, Element endEmpty, Element[,] empties, Element[,] rotators, Element[] buttons,
        List<Vector2[]> path = null) {
        this.mover = mover;
        this.startEmpty = startEmpty;
        this.endEmpty = endEmpty;
        this.empties = empties;
        this.rotators = rotators;
        this.buttons = buttons;
        this.path = path;

        // Each rotator turns about the forward axis in Repeat mode, so its state can keep growing
        // past a full turn. Process adds 0.25 per quarter turn and never wraps the value.
        foreach (Element rotator in rotators) {
            CameraControls.setElementAxis(rotator, Vector3.forward, RepeatMode.Repeat, float.NaN, float.NaN);
            rotator.repeatMode = RepeatMode.Repeat;
        }

        // Four evenly spaced hotspots let isRotatorInDirection map a rotator's angle to one of
        // four directions.
        hotspots4 = LevelBase.regularHotspots(4);
        moverTarget = startEmpty;
        moverCurrentPos = moverStartPos;
        panelState = PanelState.Idle;
        animating = false;
        solved = false;
    }

    /// <summary>
    /// Update animates the scene and settles solved. Up handles input but only reads the animating
    /// and solved values left by the last Update. Every Update call advances all animations,
    /// whatever the panel state.
    /// </summary>
    public void Process(InteractionEventType type) {
        if (type == InteractionEventType.Update) {
            switch (panelState) {
                // The rotation target is set only when the lift reaches exactly 1, which
                // MoveTowards lands on without overshooting.
                case PanelState.Lifting:
                    panelLifter.current = Mathf.MoveTowards(panelLifter.current, 1, LevelTime.deltaTime * panelLiftSpeed);
                    if (panelLifter.current == 1) {
                        panelTargetRotation = panelRotator.current + 0.2475f;
                        panelState = PanelState.Rotating;
                    }
                    break;
                case PanelState.Rotating:
                    panelRotator.current = Mathf.MoveTowards(panelRotator.current, panelTargetRotation, LevelTime.deltaTime * panelRotateSpeed);
                    if (panelRotator.current == panelTargetRotation) {
                        panelState = PanelState.Returning;
                        // After the fourth cycle, current and target are both 0.99. Both reset to
                        // 0, so the four comparison stops repeat.
                        if (panelRotator.current > 0.9f) {
                            panelRotator.current = 0;
                            panelTargetRotation = 0;
                        }
                    }
                    break;
                case PanelState.Returning:
                    panelLifter.current = Mathf.MoveTowards(panelLifter.current, 0, LevelTime.deltaTime * panelLiftSpeed);
                    if (panelLifter.current == 0) {
                        panelState = PanelState.Idle;
                    }
                    break;
            }

            // Rotators ease toward their targets at one unit per second of Time.deltaTime. A 0.25
            // turn therefore takes a quarter second.
            int rotatorIndex = 0;
            foreach (Element rotator in rotators) {
                rotatorCurrent[rotatorIndex] = Mathf.MoveTowards(rotatorCurrent[rotatorIndex], rotatorTarget[rotatorIndex], Time.deltaTime);
                LevelBase.stateSet(rotator, rotatorCurrent[rotatorIndex], true);
                rotatorIndex++;
            }

            // The mover glides between empty positions in world space. moverCurrentPos has already
            // jumped to the new cell in Up.
            mover.gameObject.transform.position = Vector3.MoveTowards(
                mover.gameObject.transform.position,
                moverTarget.gameObject.transform.position,
                moverSpeed * LevelTime.deltaTime);

            // Recomputed every Update. Moves and panel presses on Up are ignored until the panel
            // is Idle and the mover stands exactly on its target.
            animating = (panelState != PanelState.Idle) || (mover.gameObject.transform.position != moverTarget.gameObject.transform.position);

            // solved is only ever set to true here and never cleared, so later Up events skip all
            // moves.
            if (mover.gameObject.transform.position == endEmpty.gameObject.transform.position) {
                solved = true;
            }
        }

        if (type == InteractionEventType.Up) {
            // Turn each focused rotator a quarter turn
            int rotatorIndex = 0;
            // This turning runs before the solved and animating check, so rotators can be turned
            // even while the mover or panel is moving.
            foreach (Element rotator in rotators) {
                if (rotator.focused) {
                    rotatorTarget[rotatorIndex] += 0.25f;
                }
                rotatorIndex++;
            }

            // All input below needs the puzzle unsolved and idle. Because of the else-if chain, at
            // most one directional step happens per event, and buttons[0] is checked first.
            if (!solved && !animating) {
                // Restarts the press animation of each focused button that isn't already
                // animating, from 0 toward 1.
                for (int i = 0; i < buttons.Length; i++) {
                    if (buttons[i].focused && !LevelBase.isAnimating(buttons[i])) {
                        LevelBase.unstamp(buttons[i]);
                        buttons[i].current = buttons[i].commited = 0;
                        LevelBase.stampNow(buttons[i], 1, 0, false);
                    }
                }

                // Directions are numbered 0 to 3: 0 is y−1, 1 is x+1, 2 is y+1 and 3 is x−1. A
                // step needs the current rotator facing the move direction and the target rotator
                // facing back. For example, direction 0 pairs with 2. At the start position only
                // buttons[1] can move the mover.
                if (buttons[0].focused && moverCurrentPos != moverStartPos) {
                    Vector2 position = moverCurrentPos + new Vector2(0, -1);
                    if (pathExists(moverCurrentPos, position) && position.y >= 0 && isRotatorInDirection(moverCurrentPos, 0) && isRotatorInDirection(position, 2)) {
                        moverCurrentPos = position;
                    }
                } else if (buttons[1].focused) {
                    // buttons[1] has three cases. From the start it enters cell (0,0). From the
                    // last row and column it exits to moverEndPos. Anywhere else it is an ordinary
                    // x+1 step.
                    Vector2 position = moverCurrentPos + new Vector2(1, 0);
                    if (moverCurrentPos == moverStartPos) {
                        // Entering (0,0) from the start needs its rotator facing direction 3. When
                        // the panel sits at (0,0), it also needs the panelOuterPaths entry for the
                        // current stop: index 7 at rotation 0, then 5, 3 and 1 for the later
                        // stops.
                        if (isRotatorInDirection(new Vector2(0, 0), 3) && (panelOuterPaths == null || panelPosition != new Vector2(0, 0) ||
                        (LevelBase.closeEnough(panelTargetRotation, 0.0000f, 0.01f) && panelOuterPaths[7]) ||
                        (LevelBase.closeEnough(panelTargetRotation, 0.2475f, 0.01f) && panelOuterPaths[5]) ||
                        (LevelBase.closeEnough(panelTargetRotation, 0.4950f, 0.01f) && panelOuterPaths[3]) ||
                        (LevelBase.closeEnough(panelTargetRotation, 0.7425f, 0.01f) && panelOuterPaths[1]))) {
                            moverCurrentPos = new Vector2(0, 0);
                        }
                    } else if (moverCurrentPos.x == empties.GetLength(1) - 1 && moverCurrentPos.y == empties.GetLength(0) - 1) {
                        // Leaving to moverEndPos needs the last cell's rotator facing direction 1.
                        // The panel check uses the same (0,0) panel position with entries 3, 1, 7
                        // and 5.
                        if (isRotatorInDirection(new Vector2(empties.GetLength(1) - 1, empties.GetLength(0) - 1), 1) && (panelOuterPaths == null || panelPosition != new Vector2(0, 0) ||
                        (LevelBase.closeEnough(panelTargetRotation, 0.0000f, 0.01f) && panelOuterPaths[3]) ||
                        (LevelBase.closeEnough(panelTargetRotation, 0.2475f, 0.01f) && panelOuterPaths[1]) ||
                        (LevelBase.closeEnough(panelTargetRotation, 0.4950f, 0.01f) && panelOuterPaths[7]) ||
                        (LevelBase.closeEnough(panelTargetRotation, 0.7425f, 0.01f) && panelOuterPaths[5]))) {
                            moverCurrentPos = moverEndPos;
                        }
                    } else if (pathExists(moverCurrentPos, position) && position.x < empties.GetLength(1) && isRotatorInDirection(moverCurrentPos, 1) && isRotatorInDirection(position, 3)) {
                        moverCurrentPos = position;
                    }
                } else if (buttons[2].focused && moverCurrentPos != moverStartPos) {
                    Vector2 position = moverCurrentPos + new Vector2(0, 1);
                    if (pathExists(moverCurrentPos, position) && position.y < empties.GetLength(0) && isRotatorInDirection(moverCurrentPos, 2) && isRotatorInDirection(position, 0)) {
                        moverCurrentPos = position;
                    }
                } else if (buttons[3].focused && moverCurrentPos != moverStartPos) {
                    Vector2 position = moverCurrentPos + new Vector2(-1, 0);
                    if (pathExists(moverCurrentPos, position) && position.x >= 0 && isRotatorInDirection(moverCurrentPos, 3) && isRotatorInDirection(position, 1)) {
                        moverCurrentPos = position;
                    }
                }

                // Starting the cycle changes path at once, but panelTargetRotation only changes
                // once the lift finishes. The panel checks therefore see the new stop only after
                // the cycle ends, and moves are blocked until then.
                if (panelButton != null && panelButton.focused) {
                    panelState = PanelState.Lifting;
                    rotatePathAroundPanel();
                }
            }

            // Positions are floating-point vectors, so they are rounded to get array indices.
            // empties is indexed as (y, x).
            if (moverCurrentPos == moverStartPos) {
                moverTarget = startEmpty;
            } else if (moverCurrentPos == moverEndPos) {
                moverTarget = endEmpty;
            } else {
                moverTarget = empties[Mathf.RoundToInt(moverCurrentPos.y), Mathf.RoundToInt(moverCurrentPos.x)];
            }
        }
    }

    public bool IsSolved() {
        return solved;
    }

    /// <summary>
    /// The rotator at the given grid cell faces the direction whose hotspot is picked for it. A
    /// picked index of 4 is treated as 0.
    /// </summary>
    private bool isRotatorInDirection(Vector2 position, int direction) {
        int index = LevelBase.pickHotspotIndex(rotators[Mathf.RoundToInt(position.y), Mathf.RoundToInt(position.x)], hotspots4);
        if (index == 4) {
            index = 0;
        }
        return index == direction;
    }

    /// <summary>
    /// Steps leaving the start or reaching the end always pass, as does every step when path is
    /// null. Otherwise the step must pass the panel edge check and match a stored connection in
    /// either order.
    /// </summary>
    private bool pathExists(Vector2 from, Vector2 to) {
        if (path == null || from == moverStartPos || to == moverEndPos) {
            return true;
        } else if (!isOnPanelOutherPath(from, to)) {
            return false;
        }

        return path.Exists(connection => {
            return (connection[0] == from && connection[1] == to) || 
            (connection[1] == from && connection[0] == to);
        });
    }

    /// <summary>
    /// Returns how many entries were removed. Matching ignores order, so any duplicates of a pair
    /// are all removed at once.
    /// </summary>
    private int removeConnectionFromPath(Vector2 from, Vector2 to) {
        return path.RemoveAll(connection => {
            return (connection[0] == from && connection[1] == to) || 
            (connection[1] == from && connection[0] == to);
        });
    }

    private void addConnectionToPath(Vector2 from, Vector2 to) {
        path.Add(new Vector2[] {from, to});
    }

    /// <summary>
    /// The 2×2 block at panelPosition has four edges: top, right, bottom and left. Each present
    /// edge moves one place round the ring, so top becomes right, right becomes bottom, bottom
    /// becomes left and left becomes top. All four are removed before any is added, so a newly
    /// added edge can't be removed again in the same call.
    /// </summary>
    private void rotatePathAroundPanel() {
        if (path == null) {
            return;
        }
        bool hadTop = removeConnectionFromPath(panelPosition + new Vector2(0, 0), panelPosition + new Vector2(1, 0)) != 0;
        bool hadRight = removeConnectionFromPath(panelPosition + new Vector2(1, 0), panelPosition + new Vector2(1, 1)) != 0;
        bool hadBottom = removeConnectionFromPath(panelPosition + new Vector2(0, 1), panelPosition + new Vector2(1, 1)) != 0;
        bool hadLeft = removeConnectionFromPath(panelPosition + new Vector2(0, 0), panelPosition + new Vector2(0, 1)) != 0;

        if (hadTop) {
            addConnectionToPath(panelPosition + new Vector2(1, 0), panelPosition + new Vector2(1, 1));
        }
        if (hadRight) {
            addConnectionToPath(panelPosition + new Vector2(0, 1), panelPosition + new Vector2(1, 1));
        }
        if (hadBottom) {
            addConnectionToPath(panelPosition + new Vector2(0, 0), panelPosition + new Vector2(0, 1));
        }
        if (hadLeft) {
            addConnectionToPath(panelPosition + new Vector2(0, 0), panelPosition + new Vector2(1, 0));
        }
    }

    /// <summary>
    /// Only two edges are checked: into the block's top-left cell and into its bottom-left cell,
    /// each from the cell to its left. Each is allowed only if the panelOuterPaths entry for the
    /// current rotation stop is true. All other steps are allowed here.
    /// </summary>
    private bool isOnPanelOutherPath(Vector2 from, Vector2 to) {
        if (panelOuterPaths == null) {
            return true;
        }

        bool allowed = true;

        // For the top-left cell the entries are 7, 5, 3 and 1 for the stops 0, 0.2475, 0.495 and
        // 0.7425. At a rotation of 0.495, for example, only panelOuterPaths[3] decides.
        if ((from == panelPosition + new Vector2(-1, 0) && to == panelPosition) ||
            (to == panelPosition + new Vector2(-1, 0) && from == panelPosition)) {
            allowed = LevelBase.closeEnough(panelTargetRotation, 0.0000f, 0.01f) && panelOuterPaths[7] ||
                LevelBase.closeEnough(panelTargetRotation, 0.2475f, 0.01f) && panelOuterPaths[5] ||
                LevelBase.closeEnough(panelTargetRotation, 0.4950f, 0.01f) && panelOuterPaths[3] ||
                LevelBase.closeEnough(panelTargetRotation, 0.7425f, 0.01f) && panelOuterPaths[1];
        }
        // For the bottom-left cell the entries drop by 2 per quarter turn: 6, 4, 2 and 0. If
        // panelTargetRotation is at none of the four stops, the step is refused.
        if ((from == panelPosition + new Vector2(-1, 1) && to == panelPosition + new Vector2(0, 1)) ||
            (to == panelPosition + new Vector2(-1, 1) && from == panelPosition + new Vector2(0, 1))) {
            allowed = LevelBase.closeEnough(panelTargetRotation, 0.0000f, 0.01f) && panelOuterPaths[6] ||
                LevelBase.closeEnough(panelTargetRotation, 0.2475f, 0.01f) && panelOuterPaths[4] ||
                LevelBase.closeEnough(panelTargetRotation, 0.4950f, 0.01f) && panelOuterPaths[2] ||
                LevelBase.closeEnough(panelTargetRotation, 0.7425f, 0.01f) && panelOuterPaths[0];
        }

        return allowed;
    }
};
