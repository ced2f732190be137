/*
 * Runs a grid-filling puzzle in which each row and column can have clue elements whose count is
 * the number of grid cells that must be filled in that line. The constructor takes the grid and
 * sizes the per-row and per-column counters, and registerSolution attaches the optional clue
 * arrays. process toggles focused cells on release. On each update it recounts the lines, animates
 * the clue elements, and sets solved once every count matches and every clue has finished
 * animating. save and load handle the same fields in the same order, but load writes into arrays
 * that already exist, so the object must be constructed and given its solution first.
 */
using System.IO;
using UnityEngine;


public class ShapesPuzzle
{
  #region variables

  private Element[,] grid;
  /// <summary>
  /// Clue elements per column (top, bottom) or per row (left, right). The outer length must equal
  /// the column or row count, each inner array's length is the number of filled cells that line
  /// needs, and an empty inner array leaves that line unchecked.
  /// </summary>
  private Element[][] neededTop;
  private Element[][] neededBot;
  private Element[][] neededLeft;
  private Element[][] neededRight;

  /// <summary>
  /// Once set, process returns at once and the grid no longer changes.
  /// </summary>
  public bool solved;

  /// <summary>
  /// Filled-cell counts per column and per row, recomputed on every Update; a cell counts as filled
  /// when its current exceeds 0.9.
  /// </summary>
  private int[] columnSums;
  private int[] rowSums;

  #endregion

  #region save load

  /// <summary>
  /// For the grid and clue arrays, the stored sizes are only compared with -1 and the loops follow
  /// the existing arrays' shapes, because inner clue lengths are never stored. The sum arrays
  /// instead read as many values as the stored count says.
  /// </summary>
  public void load(BinaryReader reader)
  {
    int gridRows = reader.ReadInt32();
    int gridColumns = reader.ReadInt32();
    if (gridRows != -1 && gridColumns != -1)
    {
      for (int i = 0; i < grid.GetLength(0); ++i)
      {
        for (int j = 0; j < grid.GetLength(1); ++j)
          grid[i, j] = CameraControls.readElement(reader);
      }
    }

    int topLength = reader.ReadInt32();
    if (topLength != -1)
      for (int i = 0; i < neededTop.Length; ++i)
      {
        for (int j = 0; j < neededTop[i].Length; ++j)
          neededTop[i][j] = CameraControls.readElement(reader);
      }

     int botLength = reader.ReadInt32();
    if (botLength != -1)
      for (int i = 0; i < neededBot.Length; ++i)
      {
        for (int j = 0; j < neededBot[i].Length; ++j)
          neededBot[i][j] = CameraControls.readElement(reader);
      }

    int leftLength = reader.ReadInt32();
    if (leftLength != -1)
      for (int i = 0; i < neededLeft.Length; ++i)
      {
        for (int j = 0; j < neededLeft[i].Length; ++j)
          neededLeft[i][j] = CameraControls.readElement(reader);
      }

    int rightLength = reader.ReadInt32();
    if (rightLength != -1)
      for (int i = 0; i < neededRight.Length; ++i)
      {
        for (int j = 0; j < neededRight[i].Length; ++j)
          neededRight[i][j] = CameraControls.readElement(reader);
      }
    
    solved = reader.ReadBoolean();

    int columnSumCount = reader.ReadInt32();
    if (columnSumCount != -1)
    {
      for (int i = 0; i < columnSumCount; ++i)
        columnSums[i] = reader.ReadInt32();
    }

    int rowSumCount = reader.ReadInt32();
    if (rowSumCount != -1)
    {
      for (int i = 0; i < rowSumCount; ++i)
        rowSums[i] = reader.ReadInt32();
    }
  }

  /// <summary>
  /// Each array is written as its length (two dimensions for the grid) followed by its elements in
  /// row-major order, or as -1 when null, which is the marker load checks for.
  /// </summary>
  public void save(BinaryWriter writer)
  {
    if (grid == null)
    {
      writer.Write(-1);
      writer.Write(-1);
    }
    else
    {
      writer.Write(grid.GetLength(0));
      writer.Write(grid.GetLength(1));
      for (int i = 0; i < grid.GetLength(0); ++i)
      {
        for (int j = 0; j < grid.GetLength(1); ++j)
          CameraControls.writeElement(writer, grid[i, j]);
      }
    }

    if(neededTop == null)
      writer.Write(-1);
    else
    {
      writer.Write(neededTop.Length);
      for (int i = 0; i < neededTop.Length; ++i)
      {
        for (int j = 0; j < neededTop[i].Length; ++j)
          CameraControls.writeElement(writer, neededTop[i][j]);
      }
    }

    if(neededBot == null)
      writer.Write(-1);
    else
    {
      writer.Write(neededBot.Length);
      for (int i = 0; i < neededBot.Length; ++i)
      {
        for (int j = 0; j < neededBot[i].Length; ++j)
          CameraControls.writeElement(writer, neededBot[i][j]);
      }
    }

    if(neededLeft == null)
      writer.Write(-1);
    else
    {
      writer.Write(neededLeft.Length);
      for (int i = 0; i < neededLeft.Length; ++i)
      {
        for (int j = 0; j < neededLeft[i].Length; ++j)
          CameraControls.writeElement(writer, neededLeft[i][j]);
      }
    }

    if(neededRight == null)
      writer.Write(-1);
    else
    {
      writer.Write(neededRight.Length);
      for (int i = 0; i < neededRight.Length; ++i)
      {
        for (int j = 0; j < neededRight[i].Length; ++j)
          CameraControls.writeElement(writer, neededRight[i][j]);
      }
    }

    writer.Write(solved);

    if(columnSums == null)
      writer.Write(-1);
    else
    {
      writer.Write(columnSums.Length);
      for (int i = 0; i < columnSums.Length; ++i)
        writer.Write(columnSums[i]);
    }

    if(rowSums == null)
      writer.Write(-1);
    else
    {
      writer.Write(rowSums.Length);
      for (int i = 0; i < rowSums.Length; ++i)
        writer.Write(rowSums[i]);
    }
  }

  #endregion

  /// <summary>
  /// Rows are dimension 0 and columns dimension 1, so rowSums gets one slot per row and columnSums
  /// one per column.
  /// </summary>
  public ShapesPuzzle(Element[,] grid)
  {
    this.grid = grid;
    foreach (Element cell in grid)
    {
      cell.animateMaterialTo = -1;
    }
    columnSums = new int[grid.GetLength(1)];
    rowSums = new int[grid.GetLength(0)];
  }

  public void process(InteractionEventType type)
  {
    if(solved)
      return;
    
    if (type == InteractionEventType.Up)
    {
      for (int i = 0; i < grid.GetLength(0); i++)
      {
        for (int j = 0; j < grid.GetLength(1); j++)
        {
          if (grid[i,j].focused)
          {
            // On release, a focused cell past the halfway state is stamped with -6 and any other
            // with 6, toggling it between empty and filled.
            LevelBase.stampNow(grid[i,j], grid[i,j].current > 0.5f ? -6 : 6);
          }
        }
      }
    }

    if (type == InteractionEventType.Update)
    {
      bool won = true;
      for (int i = 0; i < grid.GetLength(0); i++)
      {
        for (int j = 0; j < grid.GetLength(1); j++)
        {
          // The loop runs row by row, so a row's sum is reset at its first column and complete at
          // its last. A column's sum is reset in row 0 and only complete in the last row, and the
          // checks below rely on these positions.
          if (j == 0)
            rowSums[i] = 0;
          
          if (i == 0)
            columnSums[j] = 0;
          
          if (grid[i, j].current > 0.9f)
          {
            rowSums[i]++;
            columnSums[j]++;
          }
          
          if (j == grid.GetLength(1) - 1)
          {
            // A clue whose length differs from the count fails the line unless the clue is empty;
            // for example, a left clue of length 2 with 3 filled cells clears won.
            if (neededLeft != null && (neededLeft[i].Length != rowSums[i] && neededLeft[i].Length != 0))
            {
              won = false;
            }
            if (neededRight != null && (neededRight[i].Length != rowSums[i] && neededRight[i].Length != 0))
            {
              won = false;
            }
          }
          
          if (i == grid.GetLength(0) - 1)
          {
            if (neededTop != null && (neededTop[j].Length != columnSums[j] && neededTop[j].Length != 0))
            {
              won = false;
            }
            if (neededBot != null && (neededBot[j].Length != columnSums[j] && neededBot[j].Length != 0))
            {
              won = false;
            }
          }
        }
      }
      
      updateNeededAnimations(neededBot, columnSums);
      updateNeededAnimations(neededTop, columnSums);
      updateNeededAnimations(neededLeft, rowSums);
      updateNeededAnimations(neededRight, rowSums);

      // Matching counts are not enough: every clue element must also have animated to at least
      // 0.95, so solved is only set on a later Update once the clue animations have caught up. A
      // null clue array counts as finished.
      if (won == true)
      {
        won = isAllAnimated(neededTop);
        if (won == true)
          won = isAllAnimated(neededBot);
        if (won == true)
          won = isAllAnimated(neededLeft);
        if (won == true)
          won = isAllAnimated(neededRight);

        if (won == true)
          solved = true;
      }

    }
  }
  
  private bool isAllAnimated(Element[][] elements)
  {
    if (elements == null)
      return true;

    for (int i = 0; i < elements.Length; ++i)
    {
      for (int j = 0; j < elements[i].Length; ++j)
      {
        if (elements[i][j].current < 0.95f)
          return false;
      }
    }
    return true;
  }

  /// <summary>
  /// Moves clue element j (counted from 1) of line i towards 1 when the line holds at least j
  /// filled cells and towards -1 otherwise. When the count exceeds the clue length, every element
  /// of the line moves towards 0.5 instead. For a clue of 3 with 2 filled cells the targets are 1,
  /// 1, -1; with 4 filled they are all 0.5.
  /// </summary>
  private void updateNeededAnimations(Element[][] elements, int[] sums)
  {
    if (elements == null) return;
    for (int i = 0; i < elements.Length; ++i)
    {
      float state = 0;
      for (int j = 1; j < elements[i].Length + 1; ++j)
      {
        if (sums[i] > elements[i].Length)
        {
          state = 0.5f;
        }
        else
        {
          if (sums[i] >= j)
          {
            state = 1;
          }
          else
          {
            state = -1;
          }
        }
        LevelBase.stateTowards(elements[i][j - 1], state, 5.0f, true);
        LevelBase.syncHighlightMaterial(elements[i][j - 1]);
      }
    }
  }

  /// <summary>
  /// Any side left null is skipped by both the win check and the clue animations in process.
  /// </summary>
  public void registerSolution(Element[][] neededTop = null, Element[][] neededBot = null, Element[][] neededLeft = null, Element[][] neededRight = null)
  {
    this.neededTop = neededTop;
    if (neededTop != null)
      setAnimateTo(this.neededTop);
    this.neededBot = neededBot;
    if (neededBot != null)
      setAnimateTo(this.neededBot);
    this.neededLeft = neededLeft;
    if (neededLeft != null)
      setAnimateTo(this.neededLeft);
    this.neededRight = neededRight;
    if (neededRight != null)
      setAnimateTo(this.neededRight);
  }

  private void setAnimateTo(Element[][] elements)
  {
    for (int i = 0; i < elements.Length; i++)    
      for (int j = 0; j < elements[i].Length; j++)
        elements[i][j].animateMaterialTo = -1;
  }
}
