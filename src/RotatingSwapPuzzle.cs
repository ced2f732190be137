/*
 * Runs a grid puzzle in which pressing a button lifts the 2x2 block of panels whose top-left cell
 * matches that button, turns the block a quarter turn about the button, swaps the four panels in
 * the grid and lowers them again. Process drives a state machine through Waiting, Lifting,
 * Rotating and Lowering, and ends in Solved once the panels listed as solution pieces all sit on
 * cells listed as solution cells. The grids of panels and buttons, each cell's rest pose, the
 * timers and the chosen block make up the state that Process advances and that save and load write
 * and read.
 */
using System.IO;
using UnityEngine;

public class RotatingSwapPuzzle {
    /// <summary>
    /// Solved has no case in Process, so once reached the puzzle ignores all further events.
    /// </summary>
    private enum State {
        Waiting,
        Lifting,
        Rotating,
        Lowering,
        Solved
    }

    /// <summary>
    /// Seconds spent lifting, and again lowering, the block.
    /// </summary>
    private const float liftTime = 0.25f;
    /// <summary>
    /// Seconds for the quarter turn.
    /// </summary>
    private const float rotateTime = 0.5f;
    /// <summary>
    /// Lift offset in local units, applied along local -x.
    /// </summary>
    private const float liftHeight = 0.01f;

    /// <summary>
    /// Checked only in Waiting, so clearing it blocks new presses but lets a move already under way
    /// finish.
    /// </summary>
    public bool usable;
    Element[,] panels, buttons;
    Element[] solutionPanels;
    /// <summary>
    /// Each row is one solution cell, with column 0 holding the column index and column 1 the row
    /// index.
    /// </summary>
    int[,] solutions;
    /// <summary>
    /// Rest poses are kept per grid cell, not per panel, so a panel moved into a new cell takes
    /// that cell's pose when lowered.
    /// </summary>
    Vector3[,] initialPositions;
    Quaternion[,] initialRotations;
    float liftTimer, rotateTimer;
    /// <summary>
    /// Column and row of the pressed button, which is the top-left cell of the 2x2 block being
    /// turned.
    /// </summary>
    int rotX, rotY;
    State state;

    /// <summary>
    /// Reads fields back in exactly the order save writes them, with a -1 count meaning that array
    /// was null. The arrays are filled in place and are not allocated here, so the instance must
    /// first be built by the constructor.
    /// </summary>
    public void load(BinaryReader reader) {
        usable = reader.ReadBoolean();
        int panelsRank0 = reader.ReadInt32();
        int panelsRank1 = reader.ReadInt32();
        if (panelsRank0 != -1 && panelsRank1 != -1) {
            for (int n1 = 0; n1 < panels.GetLength(0); n1++) {
                for (int n0 = 0; n0 < panels.GetLength(1); n0++) {
                    panels[n1, n0] = CameraControls.readElement(reader);
                }
            }
        }
        int buttonsRank0 = reader.ReadInt32();
        int buttonsRank1 = reader.ReadInt32();
        if (buttonsRank0 != -1 && buttonsRank1 != -1) {
            for (int n1 = 0; n1 < buttons.GetLength(0); n1++) {
                for (int n0 = 0; n0 < buttons.GetLength(1); n0++) {
                    buttons[n1, n0] = CameraControls.readElement(reader);
                }
            }
        }
        int solutionPanelsLength = reader.ReadInt32();
        if (solutionPanelsLength != -1) {
            for (int n0 = 0; n0 < solutionPanelsLength; n0++) {
                solutionPanels[n0] = CameraControls.readElement(reader);
            }
        }
        int solutionsRank0 = reader.ReadInt32();
        int solutionsRank1 = reader.ReadInt32();
        if (solutionsRank0 != -1 && solutionsRank1 != -1) {
            for (int n1 = 0; n1 < solutions.GetLength(0); n1++) {
                for (int n0 = 0; n0 < solutions.GetLength(1); n0++) {
                    solutions[n1, n0] = reader.ReadInt32();
                }
            }
        }
        int initialPositionsRank0 = reader.ReadInt32();
        int initialPositionsRank1 = reader.ReadInt32();
        if (initialPositionsRank0 != -1 && initialPositionsRank1 != -1) {
            for (int n1 = 0; n1 < initialPositions.GetLength(0); n1++) {
                for (int n0 = 0; n0 < initialPositions.GetLength(1); n0++) {
                    initialPositions[n1, n0] = UnityUtils.readVector3(reader);
                }
            }
        }
        int initialRotationsRank0 = reader.ReadInt32();
        int initialRotationsRank1 = reader.ReadInt32();
        if (initialRotationsRank0 != -1 && initialRotationsRank1 != -1) {
            for (int n1 = 0; n1 < initialRotations.GetLength(0); n1++) {
                for (int n0 = 0; n0 < initialRotations.GetLength(1); n0++) {
                    initialRotations[n1, n0] = UnityUtils.readQuaternion(reader);
                }
            }
        }
        liftTimer = reader.ReadSingle();
        rotateTimer = reader.ReadSingle();
        rotX = reader.ReadInt32();
        rotY = reader.ReadInt32();
        // The state is stored as its enum's int value, so reordering State would change what saved
        // data loads as.
        state = (State) reader.ReadInt32();
    }

    /// <summary>
    /// Each array is written as its dimension lengths followed by its items in row-major order. A
    /// null array is written as -1 for each dimension with no items after it.
    /// </summary>
    public void save(BinaryWriter writer) {
        writer.Write(usable);
        if (panels == null) {
            writer.Write(-1);
            writer.Write(-1);
        } else {
            writer.Write(panels.GetLength(0));
            writer.Write(panels.GetLength(1));
            for (int n1 = 0; n1 < panels.GetLength(0); n1++) {
                for (int n0 = 0; n0 < panels.GetLength(1); n0++) {
                    CameraControls.writeElement(writer, panels[n1, n0]);
                }
            }
        }
        if (buttons == null) {
            writer.Write(-1);
            writer.Write(-1);
        } else {
            writer.Write(buttons.GetLength(0));
            writer.Write(buttons.GetLength(1));
            for (int n1 = 0; n1 < buttons.GetLength(0); n1++) {
                for (int n0 = 0; n0 < buttons.GetLength(1); n0++) {
                    CameraControls.writeElement(writer, buttons[n1, n0]);
                }
            }
        }
        if (solutionPanels == null) {
            writer.Write(-1);
        } else {
            writer.Write(solutionPanels.Length);
            for (int n0 = 0; n0 < solutionPanels.Length; n0++) {
                CameraControls.writeElement(writer, solutionPanels[n0]);
            }
        }
        if (solutions == null) {
            writer.Write(-1);
            writer.Write(-1);
        } else {
            writer.Write(solutions.GetLength(0));
            writer.Write(solutions.GetLength(1));
            for (int n1 = 0; n1 < solutions.GetLength(0); n1++) {
                for (int n0 = 0; n0 < solutions.GetLength(1); n0++) {
                    writer.Write(solutions[n1, n0]);
                }
            }
        }
        if (initialPositions == null) {
            writer.Write(-1);
            writer.Write(-1);
        } else {
            writer.Write(initialPositions.GetLength(0));
            writer.Write(initialPositions.GetLength(1));
            for (int n1 = 0; n1 < initialPositions.GetLength(0); n1++) {
                for (int n0 = 0; n0 < initialPositions.GetLength(1); n0++) {
                    UnityUtils.writeVector3(writer, initialPositions[n1, n0]);
                }
            }
        }

        if (initialRotations == null) {
            writer.Write(-1);
            writer.Write(-1);
        } else {
            writer.Write(initialRotations.GetLength(0));
            writer.Write(initialRotations.GetLength(1));
            for (int n1 = 0; n1 < initialRotations.GetLength(0); n1++) {
                for (int n0 = 0; n0 < initialRotations.GetLength(1); n0++) {
                    UnityUtils.writeQuaternion(writer, initialRotations[n1, n0]);
                }
            }
        }
        writer.Write(liftTimer);
        writer.Write(rotateTimer);
        writer.Write(rotX);
        writer.Write(rotY);
        writer.Write((int) state);
    }

    /// <summary>
    /// Panels and buttons are indexed [row, column]. Every button at [j, i] needs panels at [j+1,
    /// i+1], because pressing it turns the block from its own cell to one row and one column
    /// further.
    /// </summary>
    public RotatingSwapPuzzle(Element[,] panels, Element[,] buttons, Element[] solutionPanels, int[,] solutions) {
        this.buttons = buttons;
        this.panels = panels;
        this.solutionPanels = solutionPanels;
        this.solutions = solutions;

        for (int i=0; i<buttons.GetLength(1); i++) {
            for (int j=0; j<buttons.GetLength(0); j++) {
                buttons[j, i].animateMaterialTo = 1;
            }
        }

        // The rest pose of each cell is captured here, so the panels must already be in their
        // solved-or-start layout when the puzzle is built.
        initialPositions = new Vector3[panels.GetLength(0), panels.GetLength(1)];
        initialRotations = new Quaternion[panels.GetLength(0), panels.GetLength(1)];
        for (int i=0; i<panels.GetLength(1); i++) {
            for (int j=0; j<panels.GetLength(0); j++) {
                initialPositions[j, i] = this.panels[j, i].gameObject.transform.localPosition;
                initialRotations[j, i] = this.panels[j, i].gameObject.transform.localRotation;
            }
        }

        liftTimer = 0;
        rotateTimer = 0;
        usable = true;
        state = State.Waiting;
    }

    public void Process(InteractionEventType type) {
        switch (state) {
            case State.Waiting:
                if (!usable) break;
                // The scan does not stop at a match, so if several buttons are focused on an Up
                // event, the last one found in column-then-row order is chosen.
                for (int i=0; i<buttons.GetLength(1); i++) {
                    for (int j=0; j<buttons.GetLength(0); j++) {
                        if (type == InteractionEventType.Up && buttons[j, i].focused) {
                            LevelBase.stampNow(buttons[j, i], 3f);
                            rotX = i;
                            rotY = j;
                            liftTimer = 0;
                            state = State.Lifting;
                        }
                    }
                }
                break;
            case State.Lifting:
                if (type == InteractionEventType.Update) {
                    // Example with frames of 0.1 s: the timer goes 0.1, 0.2, then 0.3, which is
                    // clamped to 0.25. That gives a lift fraction of 1, and Rotating starts on the
                    // same frame.
                    liftTimer += LevelTime.deltaTime;
                    if (liftTimer > liftTime) {
                        liftTimer = liftTime;
                        state = State.Rotating;
                        rotateTimer = 0;
                    }
                    SetLiftPos(rotX, rotY, liftTimer / liftTime);
                    SetLiftPos(rotX + 1, rotY, liftTimer / liftTime);
                    SetLiftPos(rotX, rotY + 1, liftTimer / liftTime);
                    SetLiftPos(rotX + 1, rotY + 1, liftTimer / liftTime);
                }
                break;
            case State.Rotating:
                if (type == InteractionEventType.Update) {
                    // The pose is set before the timer advances, so the first rotating frame shows
                    // fraction 0. Each panel is first put at its lifted rest pose and then turned
                    // 90*fraction degrees about the button's position and forward axis.
                    SetRotation(rotX, rotY, rotateTimer / rotateTime, buttons[rotY, rotX].gameObject.transform);
                    SetRotation(rotX + 1, rotY, rotateTimer / rotateTime, buttons[rotY, rotX].gameObject.transform);
                    SetRotation(rotX, rotY + 1, rotateTimer / rotateTime, buttons[rotY, rotX].gameObject.transform);
                    SetRotation(rotX + 1, rotY + 1, rotateTimer / rotateTime, buttons[rotY, rotX].gameObject.transform);

                    rotateTimer += LevelTime.deltaTime;
                    if (rotateTimer > rotateTime) {
                        rotateTimer = rotateTime;
                        // The panels are snapped back to their unrotated lifted poses before the
                        // grid is reindexed. Lowering then moves each panel to its new cell's rest
                        // position, which appears continuous when a quarter turn carries one cell
                        // onto the next.
                        SetRotation(rotX, rotY, 0, buttons[rotY, rotX].gameObject.transform);
                        SetRotation(rotX + 1, rotY, 0, buttons[rotY, rotX].gameObject.transform);
                        SetRotation(rotX, rotY + 1, 0, buttons[rotY, rotX].gameObject.transform);
                        SetRotation(rotX + 1, rotY + 1, 0, buttons[rotY, rotX].gameObject.transform);
                        // rotate the panels right here
                        Element temp = panels[rotY, rotX];
                        panels[rotY, rotX] = panels[rotY + 1, rotX];
                        panels[rotY + 1, rotX] = panels[rotY + 1, rotX + 1];
                        panels[rotY + 1, rotX + 1] = panels[rotY, rotX + 1];
                        panels[rotY, rotX + 1] = temp;
                        state = State.Lowering;
                    }
                }
                break;
            case State.Lowering:
                if (type == InteractionEventType.Update) {
                    // liftTimer still holds liftTime from Lifting, so lowering counts down over
                    // the same 0.25 s.
                    liftTimer -= LevelTime.deltaTime;
                    if (liftTimer < 0) {
                        liftTimer = 0;
                        // Solved is checked only once the block is fully down, so a winning move
                        // still finishes its animation first.
                        if (CheckIsSolved()) {
                            state = State.Solved;
                        } else {
                            state = State.Waiting;
                        }
                    }
                    SetLiftPos(rotX, rotY, liftTimer / liftTime);
                    SetLiftPos(rotX + 1, rotY, liftTimer / liftTime);
                    SetLiftPos(rotX, rotY + 1, liftTimer / liftTime);
                    SetLiftPos(rotX + 1, rotY + 1, liftTimer / liftTime);

                    // Called on every Lowering update, unlike the single +3 stamp made when the
                    // button was pressed.
                    LevelBase.stampNow(buttons[rotY, rotX], -3f);
                }
                break;
        }
    }

    public bool IsSolved() {
        return state == State.Solved;
    }

    void SetLiftPos(int x, int y, float liftFraction) {
        // The fraction runs from 0 at rest to 1 at full lift, so the offset ranges from 0 to 0.01
        // along local -x.
        panels[y, x].gameObject.transform.localPosition = initialPositions[y, x] + Vector3.left * liftFraction * liftHeight;
    }
    /// <summary>
    /// rotation is a fraction of a quarter turn, not an angle. Because the pose is rebuilt from the
    /// cell's rest values each call, the turns do not add up from frame to frame.
    /// </summary>
    void SetRotation(int x, int y, float rotation, Transform centerOfRotation) {
        panels[y, x].gameObject.transform.localPosition = initialPositions[y, x] + Vector3.left * liftHeight;
        panels[y, x].gameObject.transform.localRotation = initialRotations[y, x];
        panels[y, x].gameObject.transform.RotateAround(centerOfRotation.position, centerOfRotation.forward, 90 * rotation);
    }

    /// <summary>
    /// For each cell holding any panel from solutionPanels, the code checks that its (column, row)
    /// appears among the solution rows. Any solution panel may use any solution cell, so there is
    /// no fixed pairing. An empty solutionPanels returns true. Example: a solution panel at column
    /// 2, row 1 needs a solutions row equal to {2, 1}.
    /// </summary>
    bool CheckIsSolved() {
        for (int i=0; i<panels.GetLength(1); i++) {
            for (int j=0; j<panels.GetLength(0); j++) {
                for (int k=0; k<solutionPanels.Length; k++) {
                    if (solutionPanels[k] == panels[j, i]) {
                        bool onSolution = false;
                        for(int s=0; s<solutions.GetLength(0); s++) {
                            if (solutions[s, 0] == i && solutions[s, 1] == j) {
                                onSolution = true;
                            }
                        }
                        if (!onSolution) return false;
                    }
                }
            }
        }
        return true;
    }
}
