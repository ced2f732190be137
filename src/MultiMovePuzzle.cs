/*
 * Runs a sliding grid puzzle in which one button press tries to shift every registered shape one
 * cell in the same direction, then animates each shape's transform toward the world position of
 * its cell. Callers build it from a grid and a same-shaped position array, register shapes, then
 * pass interaction events to process. Up events on a focused button change grid coordinates, and
 * Update events turn those changes into motion. save and load stream the whole state in one fixed
 * order.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class MultiMovePuzzle {

    /// <summary>
    /// width is the column count and height the row count; both arrays are indexed [y, x].
    /// </summary>
    private int width, height;
    private GridMark[,] grid;
    private Vector3[,] gridWorldSpacePositions;
    private List<Shape> shapes = new List<Shape>();
    private Element buttonUp, buttonDown, buttonLeft, buttonRight;

    /// <summary>
    /// Reads fields in exactly the order save writes them, so any change to one side must be
    /// mirrored in the other.
    /// </summary>
    public void load (BinaryReader reader) {
        width = reader.ReadInt32();
        height = reader.ReadInt32();

        int gridLength0 = reader.ReadInt32();
        int gridLength1 = reader.ReadInt32();
        // A pair of -1 values is what save writes for a null array; otherwise the cells are read
        // using the dimensions of the array already held.
        if (gridLength0 != -1 && gridLength1 != -1) {
            for (int y = 0; y < grid.GetLength(0); y++) {
                for (int x = 0; x < grid.GetLength(1); x++) {
                    grid[y, x] = (GridMark)reader.ReadInt32();
                }
            }
        }

        int gridWorldSpacePositionsLength = reader.ReadInt32();
        int gridWorldSpacePositionsLength1 = reader.ReadInt32();
        if (gridWorldSpacePositionsLength != -1 && gridWorldSpacePositionsLength1 != -1) {
            for (int y = 0; y < gridWorldSpacePositions.GetLength(0); y++) {
                for (int x = 0; x < gridWorldSpacePositions.GetLength(1); x++) {
                    gridWorldSpacePositions[y, x] = UnityUtils.readVector3(reader);
                }
            }
        }

        int shapesCount = reader.ReadInt32();
        for (int i = 0; i < shapesCount; i++) {
            shapes[i].load(reader);
        }

        buttonUp = CameraControls.readElement(reader);
        buttonDown = CameraControls.readElement(reader);
        buttonLeft = CameraControls.readElement(reader);
        buttonRight = CameraControls.readElement(reader);
    }

    public void save (BinaryWriter writer) {
        writer.Write(width);
        writer.Write(height);

        // Null arrays are written as -1, -1 with no cells; otherwise both dimensions come first,
        // then the cells row by row as ints.
        if (grid == null) {
            writer.Write(-1);
            writer.Write(-1);
        } else {
            writer.Write(grid.GetLength(0));
            writer.Write(grid.GetLength(1));
            for (int y = 0; y < grid.GetLength(0); y++) {
                for (int x = 0; x < grid.GetLength(1); x++) {
                    writer.Write((int)grid[y, x]);
                }
            }
        }

        if (gridWorldSpacePositions == null) {
            writer.Write(-1);
            writer.Write(-1);
        } else {
            writer.Write(gridWorldSpacePositions.GetLength(0));
            writer.Write(gridWorldSpacePositions.GetLength(1));
            for (int y = 0; y < gridWorldSpacePositions.GetLength(0); y++) {
                for (int x = 0; x < gridWorldSpacePositions.GetLength(1); x++) {
                    UnityUtils.writeVector3(writer, gridWorldSpacePositions[y, x]);
                }
            }
        }

        // The count comes first so load knows how many Shape records follow.
        writer.Write(shapes.Count);
        for (int i = 0; i < shapes.Count; i++) {
            shapes[i].save(writer);
        }

        CameraControls.writeElement(writer, buttonUp);
        CameraControls.writeElement(writer, buttonDown);
        CameraControls.writeElement(writer, buttonLeft);
        CameraControls.writeElement(writer, buttonRight);
    }

    private const bool buttonAnimationOverride = false;
    /// <summary>
    /// Scaled by deltaTime, this gives world units per second; 10 units per second with a 0.1 s
    /// frame moves a shape up to 1 unit.
    /// </summary>
    private const float shapeMoveSpeed = 10f;
    /// <summary>
    /// How far a blocked shape is nudged before it springs back to its cell.
    /// </summary>
    private const float shapeInvalidMoveOffset = 0.5f;
    private const float buttonAnimationSpeed = 2f;

    /// <summary>
    /// Dimension 0 of initialGrid gives the rows and dimension 1 the columns; both arrays are kept
    /// by reference, not copied.
    /// </summary>
    public MultiMovePuzzle (GridMark[,] initialGrid, Vector3[,] gridPositions, Element buttonUp, Element buttonDown, Element buttonLeft, Element buttonRight) {

        width = initialGrid.GetLength(1);
        height = initialGrid.GetLength(0);
        grid = initialGrid;

        gridWorldSpacePositions = gridPositions;
        this.buttonUp = buttonUp;
        this.buttonDown = buttonDown;
        this.buttonLeft = buttonLeft;
        this.buttonRight = buttonRight;

    }

    /// <summary>
    /// x and y are grid coordinates and must lie inside the grid, because updateShapePositions
    /// indexes the position array with them.
    /// </summary>
    public void registerShape (Transform shapeTransform, int x, int y) {
        shapes.Add(new Shape(shapeTransform, x, y));
    }

    /// <summary>
    /// Once isSolved returns true, both input and animation stop.
    /// </summary>
    public void process (InteractionEventType type) {

        if (!isSolved()) {

            // A press counts only on release and only while none of the four buttons is animating,
            // so a new press cannot start during a button's animation.
            if (type == InteractionEventType.Up && !LevelBase.isAnimating(buttonUp) && !LevelBase.isAnimating(buttonDown) && !LevelBase.isAnimating(buttonLeft) && !LevelBase.isAnimating(buttonRight)) {
                
                if (buttonUp.focused) {
                    moveUp();
                    buttonUp.current = 0;
                    LevelBase.unstamp(buttonUp);
                    LevelBase.stampNow(buttonUp, buttonAnimationSpeed, 0, false);
                }
                if (buttonDown.focused) {
                    moveDown();
                    buttonDown.current = 0;
                    LevelBase.unstamp(buttonDown);
                    LevelBase.stampNow(buttonDown, buttonAnimationSpeed, 0, false);
                }
                if (buttonLeft.focused) {
                    moveLeft();
                    buttonLeft.current = 0;
                    LevelBase.unstamp(buttonLeft);
                    LevelBase.stampNow(buttonLeft, buttonAnimationSpeed, 0, false);
                }
                if (buttonRight.focused) {
                    moveRight();
                    buttonRight.current = 0;
                    LevelBase.unstamp(buttonRight);
                    LevelBase.stampNow(buttonRight, buttonAnimationSpeed, 0, false);
                }
            }

            // Advances shape animation once per frame; the move methods only set targets.
            if (type == InteractionEventType.Update) {
                updateShapePositions(LevelTime.deltaTime);
            }

        }
    }

    /// <summary>
    /// Solved means every shape has stopped and sits on a Dot cell. With no shapes registered, it
    /// returns true.
    /// </summary>
    public bool isSolved () {
        foreach (Shape s in shapes) {
            if (s.isMoving || grid[s.y, s.x] != GridMark.Dot) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// numberOfMoves may be negative, which is how moveDown reuses this code; a positive value
    /// lowers y.
    /// </summary>
    private void moveUp(int numberOfMoves = 1) {
        foreach (Shape s in shapes) {
            s.wasMoved = false;
        }

        bool moved = true;
        // Passes repeat until one pass moves nothing, so a shape blocked by one that moves later
        // can still move. For example, if B at y=2 comes before A at y=1, B is blocked and nudged,
        // A moves to y=0, and on the next pass B moves to y=1 and its nudge is cleared. wasMoved
        // keeps each shape to one step per press.
        while (moved) {
            moved = false;
            foreach (Shape s in shapes) {
                if (!s.wasMoved) {
                    if (canMoveTo(s, s.x, s.y - numberOfMoves)) {
                        s.y -= numberOfMoves;
                        s.tempPos = Vector3.zero;
                        s.isMoving = true;
                        s.wasMoved = true;
                        moved = true;
                    } else {
                       // The nudge follows the sign of numberOfMoves, so moveDown nudges against
                       // transform.up.
                       s.tempPos = s.transform.up * shapeInvalidMoveOffset * numberOfMoves;
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Passing a negated count makes moveUp raise y instead.
    /// </summary>
    private void moveDown(int numberOfMoves = 1) {
        moveUp(-numberOfMoves);
    }

    /// <summary>
    /// Same repeated-pass scheme as moveUp, along x. A blocked shape is nudged along
    /// transform.right.
    /// </summary>
    private void moveLeft(int numberOfMoves = 1) {
        foreach (Shape s in shapes) {
            s.wasMoved = false;
        }
        
        bool moved = true;
        while (moved) {
            moved = false;
            foreach (Shape s in shapes) {
                if (! s.wasMoved) {
                    if (canMoveTo(s, s.x - numberOfMoves, s.y)) {
                        s.x -= numberOfMoves;
                        s.tempPos = Vector3.zero;
                        s.isMoving = true;
                        s.wasMoved = true;
                        moved = true;
                    } else {
                        s.tempPos = s.transform.right * shapeInvalidMoveOffset * numberOfMoves;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Passing a negated count makes moveLeft raise x instead.
    /// </summary>
    private void moveRight(int numberOfMoves = 1) {
        moveLeft(-numberOfMoves);
    }

    private void updateShapePositions(float deltaTime = Mathf.Infinity) {
        foreach (Shape s in shapes) {
            // Set on every call and cleared only once a shape settles with no nudge, so isSolved
            // stays false while any shape is still travelling.
            s.isMoving = true;
            Vector3 targetPos = gridWorldSpacePositions[s.y, s.x];
            s.transform.position = Vector3.MoveTowards(s.transform.position, targetPos + s.tempPos, deltaTime * shapeMoveSpeed);
            // Reaching a nudge point clears the offset so the shape heads back to its cell on
            // later frames; reaching the cell itself ends the movement.
            if (Vector3.Distance(s.transform.position, targetPos + s.tempPos) < 0.01f) {
                if (s.tempPos == Vector3.zero) {
                    s.isMoving = false;
                } else {
                    s.tempPos = Vector3.zero;
                }
            }
        }
    }

    /// <summary>
    /// Cells outside the grid and any cell that is neither Empty nor Dot are blocked.
    /// </summary>
    private bool canMoveTo (Shape movingShape, int x, int y) {
        if (x < 0 || y < 0 || x >= width || y >= height || grid[y, x] != GridMark.Empty && grid[y, x] != GridMark.Dot) {
            return false;
        }
        // Compares against positions already changed earlier in the same pass, which is why two
        // shapes can never end up in the same cell.
        foreach (Shape s in shapes) {
            if (s != movingShape && s.x == x && s.y == y) {
                return false;
            }
        }
        return true;
    }

    public enum GridMark { Empty, Wall, Dot };

    /// <summary>
    /// Holds one movable piece, with its grid cell, its animation state and the transform it
    /// drives.
    /// </summary>
    private class Shape {
        public int x, y;
        /// <summary>
        /// Offset added to the target position. It is nonzero only while a blocked shape shows its
        /// nudge.
        /// </summary>
        public Vector3 tempPos = Vector3.zero;
        public bool wasMoved = false;
        public bool isMoving = false;
        public Transform transform;

        public void load (BinaryReader reader) {
            x = reader.ReadInt32();
            y = reader.ReadInt32();
            tempPos = UnityUtils.readVector3(reader);
            wasMoved = reader.ReadBoolean();
            isMoving = reader.ReadBoolean();
        }

        public void save(BinaryWriter writer) {
            writer.Write(x);
            writer.Write(y);
            UnityUtils.writeVector3(writer, tempPos);
            writer.Write(wasMoved);
            writer.Write(isMoving);
        }

        public Shape (Transform transform, int x, int y) {
            this.x = x;
            this.y = y;
            this.transform = transform;
        }
    }
}
