/*
 * Runs a grid puzzle in which the player moves or swaps reflector elements so that a laser from a
 * start cell reaches an end cell from the right side. `process` takes input: an Up event selects,
 * moves or schedules a swap, and each Update event finishes pending swaps, eases elements toward
 * their cells and melts frozen tiles. Each change of layout calls `updateLines`, which rebuilds
 * the beam cell by cell and sets `isFinished`. `save` and `load` stream the state in one fixed
 * field order, and `load` fills arrays that must already have the saved shape.
 */
using System.Collections.Generic;
using UnityEngine;

public class LaserReflectionPuzzle
{
  /// <summary>
  /// Bit flags, so a cell can carry several marks; the code tests Frozen, Start, End and Wall with
  /// `&amp;`, and clears Frozen from each cell once melting ends.
  /// </summary>
  public enum GridMark
  {
    Wall = 1,
    Placable = 2,
    Empty = 4,
    Start = 8,
    End = 16,
    Frozen = 32

  }

  /// <summary>
  /// Bit flags: a reflector's direction combines two of these, and `get90DegreeDirection` removes
  /// the side the beam entered from to get the way out.
  /// </summary>
  public enum Direction
  {
    Up = 1,
    Down = 2,
    Left = 4,
    Right = 8
  }

  /// <summary>
  /// A grid cell plus a direction: for the start it is the way the beam leaves, and for the end it
  /// is the side the beam must arrive from.
  /// </summary>
  public struct ShooterElement
  {
    public int x;
    public int y;
    public Direction direction;

    public void load(System.IO.BinaryReader reader)
    {
      x = reader.ReadInt32();
      y = reader.ReadInt32();
      direction = (Direction)reader.ReadInt32();
    }

    public void save(System.IO.BinaryWriter writer)
    {
      writer.Write(x);
      writer.Write(y);
      writer.Write((int)direction);
    }

    public ShooterElement(int x, int y, Direction direction)
    {
      this.x = x;
      this.y = y;
      this.direction = direction;
    }
  }

  /// <summary>
  /// One beam segment between two grid cells; `save` and `load` carry only the coordinates, not the
  /// rendered GameObject.
  /// </summary>
  public struct ElementLine
  {
    public int startX;
    public int startY;
    public int endX;
    public int endY;
    public GameObject line;

    public void load(System.IO.BinaryReader reader)
    {
      startX = reader.ReadInt32();
      startY = reader.ReadInt32();
      endX = reader.ReadInt32();
      endY = reader.ReadInt32();
    }

    public void save(System.IO.BinaryWriter writer)
    {
      writer.Write(startX);
      writer.Write(startY);
      writer.Write(endX);
      writer.Write(endY);
    }

    public ElementLine(int startX, int startY, int endX, int endY, GameObject line)
    {
      this.startX = startX;
      this.startY = startY;
      this.endX = endX;
      this.endY = endY;
      this.line = line;
    }
  }

  /// <summary>
  /// A movable piece on the grid: its scene element and the two-flag direction mask that decides
  /// how it turns the beam.
  /// </summary>
  public class SwapElement
  {
    public Direction direction;
    public Element element;

    public void load(System.IO.BinaryReader reader)
    {
      direction = (Direction)reader.ReadInt32();
      element = CameraControls.readElement(reader);
    }

    public void save(System.IO.BinaryWriter writer)
    {
      writer.Write((int)direction);
      CameraControls.writeElement(writer, element);
    }

    public SwapElement() {}

    public SwapElement(Element element, Direction direction)
    {
      this.direction = direction;
      this.element = element;
    }
  }

  private Transform parent;
  private Material lineMaterial;
  /// <summary>
  /// Indexed [row][column] like `puzzleLayout`, `areas` and `gridPositions`; null means the cell
  /// holds no piece.
  /// </summary>
  private SwapElement[][] objects;
  private List<ElementLine> lines;
  private GridMark[][] puzzleLayout;
  private Element[][] areas;
  private Vector3[][] gridPositions;
  /// <summary>
  /// Pieces hidden one at a time, in array order, once the beam ends on a frozen cell.
  /// </summary>
  private Element[] frozenPieces;
  private ShooterElement start;
  private ShooterElement end;
  /// <summary>
  /// While false, input is ignored and no beam is drawn.
  /// </summary>
  private bool usable;
  private bool isFinished;
  private bool removeFrozen;
  private float timeUntilNextFrozenRemove;
  private int nextFrozenToRemove;
  private float timeToSwap;

  /// <summary>
  /// Saved and loaded with the rest of the state, so a loaded game uses its stored interval.
  /// </summary>
  private float MAX_UNTIL_NEXT_FROZEN_REMOVE = 0.15f;
  /// <summary>
  /// `currentX` of -1 means nothing is selected; the swap target uses `swapX` the same way, and the
  /// Y fields are only read while their X is set.
  /// </summary>
  private int currentX = -1;
  private int currentY = -1;
  private int swapX = -1;
  private int swapY = -1;

  /// <summary>
  /// Reads fields in exactly the order `save` writes them. For each 2D array the stored length only
  /// serves as a -1 null marker: the loop uses the existing array's size, so the arrays must
  /// already be allocated in the saved shape.
  /// </summary>
  public void load(System.IO.BinaryReader reader)
  {
    int count;

    if (reader.ReadInt32() != -1)
    {
      for (int i = 0; i < puzzleLayout.Length; i++)
      {
        for (int j = 0; j < puzzleLayout[i].Length; j++)
          puzzleLayout[i][j] = (GridMark)reader.ReadInt32();
      }
    }

    if (reader.ReadInt32() != -1)
    {
      for (int i = 0; i < areas.Length; i++)
      {
        for (int j = 0; j < areas[i].Length; j++)
          areas[i][j] = CameraControls.readElement(reader);
      }
    }

    if (reader.ReadInt32() != -1)
    {
      for (int i = 0; i < gridPositions.Length; i++)
      {
        for (int j = 0; j < gridPositions[i].Length; j++)
          gridPositions[i][j] = UnityUtils.readVector3(reader);
      }
    }

    // Unlike the grids, this count is used, so `frozenPieces` must hold at least that many slots.
    count = reader.ReadInt32();

    if (count != -1)
    {
      for (int i = 0; i < count; i++)
        frozenPieces[i] = CameraControls.readElement(reader);
    }

    start.load(reader);

    end.load(reader);

    usable = reader.ReadBoolean();

    isFinished = reader.ReadBoolean();

    removeFrozen = reader.ReadBoolean();

    timeUntilNextFrozenRemove = reader.ReadSingle();

    nextFrozenToRemove = reader.ReadInt32();

    MAX_UNTIL_NEXT_FROZEN_REMOVE = reader.ReadSingle();

    currentX = reader.ReadInt32();

    currentY = reader.ReadInt32();

    swapX = reader.ReadInt32();

    swapY = reader.ReadInt32();

    timeToSwap = reader.ReadSingle();

    if (reader.ReadInt32() != -1)
    {
      for (int i = 0; i < objects.Length; i++)
      {
        // A false row flag leaves that row as it was, matching `save`, which writes false for a
        // null row.
        if (reader.ReadBoolean())
        {
          for (int j = 0; j < objects[i].Length; j++)
          {
            if (reader.ReadBoolean())
            {
              objects[i][j] = new SwapElement();
              objects[i][j].load(reader);
            }
            else
              objects[i][j] = null;
          }
        }
      }
    }

    // Beam segments are not stored, so they are rebuilt from the loaded layout, or removed if the
    // puzzle is disabled.
    if (usable)
      updateLines();
    else
      deleteLines();
  }

  public void save(System.IO.BinaryWriter writer)
  {
    if (puzzleLayout == null)
      writer.Write(-1);
    else
    {
      writer.Write(puzzleLayout.Length);
      for (int i = 0; i < puzzleLayout.Length; i++)
      {
        for (int j = 0; j < puzzleLayout[i].Length; j++)
          writer.Write((int)puzzleLayout[i][j]);
      }
    }

    if (areas == null)
      writer.Write(-1);
    else
    {
      writer.Write(areas.Length);
      for (int i = 0; i < areas.Length; i++)
      {
        for (int j = 0; j < areas[i].Length; j++)
          CameraControls.writeElement(writer, areas[i][j]);
      }
    }

    if (gridPositions == null)
      writer.Write(-1);
    else
    {
      writer.Write(gridPositions.Length);
      for (int i = 0; i < gridPositions.Length; i++)
      {
        for (int j = 0; j < gridPositions[i].Length; j++)
          UnityUtils.writeVector3(writer, gridPositions[i][j]);
      }
    }

    if (frozenPieces == null)
      writer.Write(-1);
    else
    {
      writer.Write(frozenPieces.Length);
      for (int i = 0; i < frozenPieces.Length; i++)
        CameraControls.writeElement(writer, frozenPieces[i]);
    }

    start.save(writer);

    end.save(writer);

    writer.Write(usable);

    writer.Write(isFinished);

    writer.Write(removeFrozen);

    writer.Write(timeUntilNextFrozenRemove);

    writer.Write(nextFrozenToRemove);
    writer.Write(MAX_UNTIL_NEXT_FROZEN_REMOVE);
    writer.Write(currentX);
    writer.Write(currentY);
    writer.Write(swapX);
    writer.Write(swapY);
    writer.Write(timeToSwap);
    // Each row gets a presence flag, then each cell gets a presence flag followed by its data if
    // present.
    writer.Write(objects.Length);
    for (int i = 0; i < objects.Length; i++)
    {
      writer.Write(objects[i] != null);
      if (objects[i] != null)
      {
        for (int j = 0; j < objects[i].Length; j++)
        {
          writer.Write(objects[i][j] != null);
          if (objects[i][j] != null)
            objects[i][j].save(writer);
        }
      }
    }
  }

  // Constructor for the laser reflection puzzle.
  //
  // Laser puzzle has a rectangle, that is build from GridMark with size_x * size_y. In the rectangle all necessary space have been marked.
  // For example empty squares have marked as GridMark.Empty.
  public LaserReflectionPuzzle(GridMark[][] puzzleLayout, SwapElement[][] objects, Element[][] areas, Vector3[][] gridPositions, ShooterElement start, ShooterElement end, bool usable = true, Element[] frozenPieces = null)
  {
    this.puzzleLayout = puzzleLayout;
    this.objects = objects;
    this.areas = areas;
    this.gridPositions = gridPositions;
    this.frozenPieces = frozenPieces;
    this.start = start;
    this.end = end;
    isFinished = false;
    removeFrozen = false;
    // Field initializers run before this body, so the first frozen piece is hidden 0.15 s after
    // melting begins.
    timeUntilNextFrozenRemove = MAX_UNTIL_NEXT_FROZEN_REMOVE;
    nextFrozenToRemove = 0;
    this.usable = usable;

    lineMaterial = Resources.Load<Material>("LaserPuzzle");

    // The line renderer maps grid positions into world space through this parent, so it must be
    // set before `updateLines` runs.
    setParent();

    lines = new List<ElementLine>();

    if (usable)
      updateLines();
  }

  /// <summary>
  /// Up events act on whichever area is focused; Update events advance timers, animate pieces and
  /// the melt, and must arrive every frame for that motion to happen.
  /// </summary>
  public void process(InteractionEventType type)
  {
    if (type == InteractionEventType.Up)
    {
      if (!usable)
        return;

      // A pending swap still needs `currentX`/`currentY`, so further clicks are ignored until it
      // completes.
      if (timeToSwap > 0)
        return;

      for (int i = 0; i < areas.Length; i++)
      {
        for (int j = 0; j < areas[i].Length; j++)
        {
          if (areas[i][j] != null && areas[i][j].focused)
          {
            if (objects[i][j] != null)
              AudioPlayer.play(objects[i][j].element.soundCustom);

            if (currentX == -1) // if nothing is selected = set selected position
            {
              if (objects[i][j] != null && (puzzleLayout[i][j]
                & GridMark.Frozen) == 0) // make sure is not empty and not frozen (frozen can't be moved)
              {
                currentX = i;
                currentY = j;
              }
            }
            else if (currentX == i && currentY == j) // if selected a second time = deselect (null)
              currentX = currentY = -1;
            else if (objects[i][j] == null) // no element exist so move selected element to empty element position.
            {
              // A move into an empty cell takes effect at once and redraws the beam; only swaps
              // between two occupied cells are delayed.
              objects[i][j] = objects[currentX][currentY];
              objects[currentX][currentY] = null;
              currentX = -1;
              updateLines();
              AudioPlayer.play(objects[i][j].element.soundCustom);
            }
            else if ((puzzleLayout[i][j] & GridMark.Frozen) == 0) // If an element is selected and an element exist so swap both elements.
            {
              // The exchange itself happens in the Update branch once `timeToSwap` runs out, which
              // gives the two pieces 0.2 s of visual feedback first.
              swapX = i;
              swapY = j;
              timeToSwap = 0.2f;
            }
          }
        }
      }
    }
    else if (type == InteractionEventType.Update)
    {
      if (timeToSwap > 0)
      {
        timeToSwap -= LevelTime.deltaTime;

        if (timeToSwap <= 0)
        {
          timeToSwap = 0;
          var swapTarget = objects[swapX][swapY];
          objects[swapX][swapY] = objects[currentX][currentY];
          objects[currentX][currentY] = swapTarget;

          // Clearing the X fields alone is enough, since -1 in X already means no selection and no
          // pending swap.
          swapX = currentX = -1;

          updateLines();
        }
      }

      for (int i = 0; i < objects.Length; i++)
      {
        for (int j = 0; j < objects[i].Length; j++)
        {
          if (objects[i][j] != null)
          {
            var targetPosition = gridPositions[i][j];
            // References are compared, so only the selected piece and the swap target are offset:
            // 0.02 and 0.03 units against their local up axis.
            if (currentX != -1 && objects[i][j] == objects[currentX][currentY])
              targetPosition += objects[i][j].element.gameObject.transform.localRotation * Vector3.up * -0.02f;
            if (swapX != -1 && objects[i][j] == objects[swapX][swapY])
              targetPosition += objects[i][j].element.gameObject.transform.localRotation * Vector3.up * -0.03f;
            // Pieces glide at 0.2 units per second, so a move or swap lands gradually rather than
            // snapping.
            objects[i][j].element.gameObject.transform.localPosition = Vector3.MoveTowards(objects[i][j].element.gameObject.transform.localPosition, targetPosition, LevelTime.deltaTime * 0.2f);
          }
        }
      }

      // Check if last laser line hit a frozen tile.
      // If true = start the removing of frozen elements
      if (lines.Count > 0)
      {
        var line = lines[lines.Count - 1];
        // Only the last segment is checked, because the beam stops at a frozen cell.
        // `removeFrozen` is never reset here, so melting starts only once.
        if (!removeFrozen && (puzzleLayout[line.endX][line.endY] & GridMark.Frozen) != 0)
        {
          removeFrozen = true;
          AudioPlayer.play(frozenPieces[0].soundCustom);
        }
      }

      // Remove frozen tiles
      if (removeFrozen)
      {
        if (timeUntilNextFrozenRemove > 0)
          timeUntilNextFrozenRemove -= LevelTime.deltaTime;

        // With four frozen pieces and a 0.15 s interval, they vanish at about 0.15, 0.3, 0.45 and
        // 0.6 s.
        if (timeUntilNextFrozenRemove <= 0 && nextFrozenToRemove < frozenPieces.Length)
        {
          frozenPieces[nextFrozenToRemove].visible = false;
          ++nextFrozenToRemove;
          timeUntilNextFrozenRemove = MAX_UNTIL_NEXT_FROZEN_REMOVE;

          // After the last piece is hidden, the Frozen flag is cleared from the grid and the beam
          // is retraced, so it can continue through the formerly frozen cells.
          if (frozenPieces.Length <= nextFrozenToRemove)
          {
            //Removing frozen flag between all frozen tiles.
            for (int i = 0; i < puzzleLayout.Length; i++)
            {
              for (int j = 0; j < puzzleLayout[i].Length; j++)
              {
                if((puzzleLayout[i][j] & GridMark.Frozen) != 0)
                  puzzleLayout[i][j] &= ~GridMark.Frozen;
              }
            }
            updateLines();
          }
        }
      }
    }
  }

  public bool isSolved()
  {
    return isFinished;
  }

  /// <summary>
  /// Keeps the selection while a swap is pending, since the swap still reads `currentX`/`currentY`.
  /// </summary>
  public void resetSelected()
  {
    if (timeToSwap <= 0)
      currentX = currentY = -1;
  }

  /// <summary>
  /// Acts only when the state actually changes; disabling also clears `isFinished`, and it can
  /// leave the old beam visible if asked to.
  /// </summary>
  public void enablePuzzle(bool enable, bool deleteLinesOnDisable = true)
  {
    if (enable && !usable)
    {
      usable = true;
      updateLines(); // Update puzzle after puzzle becomes usable again...
    }
    else if (!enable && usable)
    {
      isFinished = false;
      usable = false;
      if (deleteLinesOnDisable)
        deleteLines(); // Delete all lines when is not usable.
    }
  }

  /// <summary>
  /// Walks from the given cell toward `dir` and stops at the first cell `canLaserHitTarget`
  /// accepts. Up and Down change the first index; Left and Right change the second. If nothing is
  /// hit, or `dir` is not a single flag, it returns false with `x`,`y` left at the center.
  /// </summary>
  public bool scanForNextObject(out int x, out int y, int centerX, int centerY, Direction dir)
  {
    x = centerX;
    y = centerY;

    if (dir == Direction.Up)
    {
      for (int i = centerX - 1; i >= 0; i--)
      {
        if (canLaserHitTarget(i, centerY))
        {
          x = i;
          return true;
        }
      }
    }
    else if (dir == Direction.Down)
    {
      for (int i = centerX + 1; i < objects.Length; i++)
      {
        if (canLaserHitTarget(i, centerY))
        {
          x = i;
          return true;
        }
      }
    }
    else if (dir == Direction.Left)
    {
      for (int i = centerY - 1; i >= 0; i--)
      {
        if (canLaserHitTarget(centerX, i))
        {
          y = i;
          return true;
        }
      }
    }
    else if (dir == Direction.Right)
    {
      // Row length comes from the current row, so ragged grids are scanned per row.
      for (int i = centerY + 1; i < objects[centerX].Length; i++)
      {
        if (canLaserHitTarget(centerX, i))
        {
          y = i;
          return true;
        }
      }
    }
    return false;
  }

  /// <summary>
  /// Pieces, the start, the end and walls all stop the beam; empty and placeable cells let it pass.
  /// </summary>
  private bool canLaserHitTarget(int x, int y)
  {
    if (objects[x][y] != null)
      return true;
    else if ((puzzleLayout[x][y] & GridMark.Start) != 0)
      return true;
    else if ((puzzleLayout[x][y] & GridMark.End) != 0)
      return true;
    else if ((puzzleLayout[x][y] & GridMark.Wall) != 0)
      return true;
    return false;
  }

  /// <summary>
  /// Logs the piece layout row by row for debugging, with "_" for an empty cell and "||" between
  /// cells.
  /// </summary>
  private void printGrid()
  {
    for (int i = 0; i < objects.Length; i++)
    {
      string row = "";
      for (int j = 0; j < objects[i].Length; j++)
        row += ((objects[i][j] != null) ? objects[i][j].element.name : "_") + "||";
      Debug.Log(row);
    }
    Debug.Log("---------------");
  }

  /// <summary>
  /// Takes the transform parent of the first piece found in row order; it stays null if the grid
  /// holds no piece.
  /// </summary>
  private void setParent()
  {
    for (int i = 0; i < objects.Length; i++)
    {
      for (int j = 0; j < objects[i].Length; j++)
      {
        if (objects[i][j] != null)
        {
          parent = objects[i][j].element.gameObject.transform.parent;
          return;
        }
      }
    }
  }

  /// <summary>
  /// If the start finds nothing, x,y stay at the start cell, so the single segment has zero length
  /// and tracing stops.
  /// </summary>
  private void updateLines()
  {
    deleteLines();

    int x, y;

    bool hit = scanForNextObject(out x, out y, start.x, start.y, start.direction);

    addNewLine(start.x, start.y, x, y);

    if (hit)
      addNewLineIfHitObject(x, y, getOppositeDirection(start.direction));
  }

  /// <summary>
  /// A missing beam cannot be a solution, so `isFinished` is cleared together with the segments.
  /// </summary>
  public void deleteLines()
  {
    isFinished = false;
    for (int i = 0; i < lines.Count; i++)
      Object.Destroy(lines[i].line);
    lines.Clear();
  }

  /// <summary>
  /// Recursive step: an unfrozen piece turns the beam and tracing continues from the next hit. A
  /// frozen piece ends the beam, and a cell marked exactly End (no other flags) sets `isFinished`
  /// when entered from `end.direction`.
  /// </summary>
  private void addNewLineIfHitObject(int startX, int startY, Direction hitFromWhere)
  {
    var currentObj = objects[startX][startY];

    if (currentObj != null && (puzzleLayout[startX][startY] & GridMark.Frozen) == 0)
    {
      int x, y;

      // Example: travelling Down, a piece is entered from Up (1); with direction Up|Right (9), 9 &
      // ~1 = 8, so the beam leaves Right. With mask Down|Left (6) the result stays 6, no scan
      // branch matches, and the beam stops.
      if (scanForNextObject(out x, out y, startX, startY, get90DegreeDirection(currentObj, hitFromWhere)))
      {
        addNewLine(startX, startY, x, y);
        addNewLineIfHitObject(x, y, getOppositeDirection(get90DegreeDirection(currentObj, hitFromWhere)));
      }
    }
    else if (puzzleLayout[startX][startY] == GridMark.End)
      isFinished = end.direction == hitFromWhere;
  }

  private void addNewLine(int startX, int startY, int endX, int endY)
  {
    // The name concatenates the coordinates without a separator, so cell (1,2) gives "LaserLink
    // 12".
    var lineObject = new GameObject("LaserLink " + startX + startY, typeof(LineRenderer));
    var line = lineObject.GetComponent<LineRenderer>();

    line.positionCount = 2;
    line.SetPosition(0, parent.TransformPoint(gridPositions[startX][startY]));
    line.SetPosition(1, parent.TransformPoint(gridPositions[endX][endY]));
    line.startWidth = 0.5f;
    line.endWidth = 0.5f;
    line.material = lineMaterial;

    lines.Add(new ElementLine(startX, startY, endX, endY, lineObject));
  }

  /// <summary>
  /// Any value that is not a single flag maps to Up.
  /// </summary>
  private Direction getOppositeDirection(Direction dir)
  {
    if (dir == Direction.Up)
      return Direction.Down;
    else if (dir == Direction.Down)
      return Direction.Up;
    else if (dir == Direction.Left)
      return Direction.Right;
    else if (dir == Direction.Right)
      return Direction.Left;
    else
      return Direction.Up;
  }

  private Direction get90DegreeDirection(SwapElement element, Direction hitFromWhere)
  {
    return (Direction)((int)element.direction & ~(int)hitFromWhere);
  }

    
}
