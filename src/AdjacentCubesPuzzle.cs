using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class AdjacentCubesPuzzle
{
    /// <summary>
    /// The three phases of one button swap, as run by the Update branch of process: Outdent lifts
    /// the button to two units in front of its source cell (along the cell's negative forward),
    /// Move carries it to the same spot in front of the target cell, and Indent pushes it into the
    /// target cell.
    /// </summary>
    private enum DentedState
    {
        Outdent, Move, Indent
    }



    /// <summary>
    /// Reads fields in exactly the order save writes them. Each array section starts with its
    /// length or lengths, where -1 means save found that array null and no elements follow.
    /// </summary>
    public void load(BinaryReader reader)
    {
        int iLength = reader.ReadInt32();
        int jLength = reader.ReadInt32();
        // Both lengths -1 means the grid was null when saved, so nothing is read and the current
        // grid keeps its contents.
        if( iLength != -1 && jLength != -1 )
        {
            // The loop bounds come from the grid this instance already holds, not from iLength and
            // jLength. The stream stays in step only when the held grid has the saved shape.
            for( int i = 0; i < grid.GetLength(0); i++ )
            {
                for( int j = 0; j < grid.GetLength(1); j++ )
                {
                    grid[i, j] = CameraControls.readElement(reader);
                }
            }
        }

        int buttonCount = reader.ReadInt32();
        if( buttonCount != -1 )
        {
            // buttons must already hold at least buttonCount entries, since elements are written
            // into the existing array.
            for( int i = 0; i < buttonCount; i++ )
            {
                buttons[i] = CameraControls.readElement(reader);
            }
        }

        int rotatorCount = reader.ReadInt32();
        if( rotatorCount != -1 )
        {
            for( int i = 0; i < rotatorCount; i++ )
            {
                rotators[i] = CameraControls.readElement(reader);
            }
        }

        int selectRows = reader.ReadInt32();
        int selectColumns = reader.ReadInt32();
        if( selectRows != -1 && selectColumns != -1 )
        {
            for( int i = 0; i < selects.GetLength(0); i++ )
            {
                for( int j = 0; j < selects.GetLength(1); j++ )
                {
                    selects[i, j] = CameraControls.readElement(reader);
                }
            }
        }

        // counts has one slot per button from the constructor, and process rebuilds it on every
        // Update anyway.
        int countsLength = reader.ReadInt32();
        if( countsLength != -1 )
        {
            for( int i = 0; i < countsLength; i++ )
            {
                counts[i] = reader.ReadInt32();
            }
        }

        int layoutRows = reader.ReadInt32();
        int layoutColumns = reader.ReadInt32();
        if( layoutRows != -1 && layoutColumns != -1 )
        {
            // As with grid and selects, the held layout array sets the loop bounds, so its shape
            // must match the saved one.
            for( int i = 0; i < layout.GetLength(0); i++ )
            {
                for( int j = 0; j < layout.GetLength(1); j++ )
                {
                    layout[i, j] = reader.ReadInt32();
                }
            }
        }

        int solutionCount = reader.ReadInt32();
        if( solutionCount != -1 )
        {
            for( int i = 0; i < solutionCount; i++ )
            {
                solutions[i] = reader.ReadInt32();
            }
        }

        // The scalar fields follow the arrays in a fixed order that must match save.
        animating = reader.ReadBoolean();
        solved = reader.ReadBoolean();
        id = reader.ReadInt32();
        iSource = reader.ReadInt32();
        jSource = reader.ReadInt32();
        iTarget = reader.ReadInt32();
        jTarget = reader.ReadInt32();
        // state travels as its int value: Outdent 0, Move 1, Indent 2.
        state = (DentedState)reader.ReadInt32();

        // Unlike the other arrays, adjacents is rebuilt here: a new array sized from the stream,
        // with each list filled with its neighbour indices. A count of zero gives an empty array.
        int listCount = reader.ReadInt32();
        Debug.Log("L " + listCount);
        adjacents = new List<int>[listCount];
        for( int i = 0; i < listCount; i++ )
        {
            int neighbourCount = reader.ReadInt32();
            Debug.Log("L2 " + neighbourCount);
            adjacents[i] = new List<int>();
            for( int j = 0; j < neighbourCount; j++ )
            {
                adjacents[i].Add(reader.ReadInt32());
            }
        }
    }

    /// <summary>
    /// Writes each array as its length or lengths followed by its elements in row-major order (i
    /// outer, j inner). A null array writes one -1 per dimension instead.
    /// </summary>
    public void save(BinaryWriter writer)
    {
        if( grid == null )
        {
            // Two markers for a 2D array, because load always reads two ints for grid, selects and
            // layout.
            writer.Write(-1);
            writer.Write(-1);
        }
        else
        {
            writer.Write(grid.GetLength(0));
            writer.Write(grid.GetLength(1));
            for( int i = 0; i < grid.GetLength(0); i++ )
            {
                for( int j = 0; j < grid.GetLength(1); j++ )
                {
                    CameraControls.writeElement(writer, grid[i, j]);
                }
            }
        }
        if( buttons == null )
        {
            writer.Write(-1);
        }
        else
        {
            writer.Write(buttons.Length);
            for( int i = 0; i < buttons.Length; i++ )
            {
                CameraControls.writeElement(writer, buttons[i]);
            }
        }
        if( rotators == null )
        {
            writer.Write(-1);
        }
        else
        {
            writer.Write(rotators.Length);
            for( int i = 0; i < rotators.Length; i++ )
            {
                CameraControls.writeElement(writer, rotators[i]);
            }
        }
        if( selects == null )
        {
            writer.Write(-1);
            writer.Write(-1);
        }
        else
        {
            writer.Write(selects.GetLength(0));
            writer.Write(selects.GetLength(1));
            for( int i = 0; i < selects.GetLength(0); i++ )
            {
                for( int j = 0; j < selects.GetLength(1); j++ )
                {
                    CameraControls.writeElement(writer, selects[i, j]);
                }
            }
        }
        if( counts == null )
        {
            writer.Write(-1);
        }
        else
        {
            writer.Write(counts.Length);
            for( int i = 0; i < counts.Length; i++ )
            {
                writer.Write(counts[i]);
            }
        }
        if( layout == null )
        {
            writer.Write(-1);
            writer.Write(-1);
        }
        else
        {
            writer.Write(layout.GetLength(0));
            writer.Write(layout.GetLength(1));
            for( int i = 0; i < layout.GetLength(0); i++ )
            {
                for( int j = 0; j < layout.GetLength(1); j++ )
                {
                    writer.Write(layout[i, j]);
                }
            }
        }
        if( solutions == null )
        {
            writer.Write(-1);
        }
        else
        {
            writer.Write(solutions.Length);
            for( int i = 0; i < solutions.Length; i++ )
            {
                writer.Write(solutions[i]);
            }
        }

        writer.Write(animating);
        writer.Write(solved);
        writer.Write(id);
        writer.Write(iSource);
        writer.Write(jSource);
        writer.Write(iTarget);
        writer.Write(jTarget);
        writer.Write((int)state);

        // adjacents gets no null marker, since the constructor creates it. Each list is written as
        // its count followed by its neighbour indices.
        writer.Write(adjacents.Length);
        Debug.Log("WL " + adjacents.Length);
        for( int i = 0; i < adjacents.Length; i++ )
        {
            writer.Write(adjacents[i].Count);
            Debug.Log("WL2 " + adjacents[i].Count);
            for( int j = 0; j < adjacents[i].Count; j++ )
            {
                writer.Write(adjacents[i][j]);
            }
        }
    }



    /* 
    |  grid
    |  background that appears behind buttons
    |  
    |  buttons
    |  cube controls that can be swapped around
    |  cubes with no controls are colored puzzle pieces
    |  
    |  rotators
    |  cube controls that animate to set rotations on hotspot positions
    |  
    |  selects
    |  cube controls that are overlayed onto the grid and serve the role of camera controls
    |  
    |  counts
    |  ints returned from counting adjacent controls
    |  
    |  layout
    |  ints that represent whether grid positions are not occupied, occupied by a button
    |  
    |  solutions
    |  ints that compare against buttons counts to confirm correctness of puzzle
    |  
    |  adjacents
    |  lists of the buttons that sit next to each button
    |  
    |  animating
    |  whether the puzzle is still moving buttons or rotators
    |  
    |  solved
    |  whether the puzzle has the correct arrangement of cubes
    |  
    |  id
    |  the current button that is being swapped
    |  
    |  iSource
    |  jSource
    |  the last position that has a button
    |  
    |  iTarget
    |  jTarget
    |  the next position that has a button
    |  
    |  state
    |  whether the buttons is being indented, moving or outdented
    |
    */
    


    private List<int>[] adjacents;
    private Element[,] grid;
    private Element[] buttons;
    private Element[] rotators;
    private Element[,] selects;
    private int[] counts;
    /// <summary>
    /// Per grid cell, 0 marks a free cell, and only such cells can be chosen as a swap target.
    /// Finishing a swap sets the source cell to 0 and the target cell to 1.
    /// </summary>
    private int[,] layout;
    private int[] solutions;
    /// <summary>
    /// Set while a swap is in Move or Indent, or while any rotator has not reached its selected
    /// hotspot. It is cleared only in the Update branch when no button is held.
    /// </summary>
    public bool animating;
    public bool solved;

    /// <summary>
    /// Index into buttons of the button being swapped, or -1 when none is held.
    /// </summary>
    private int id;
    private int iSource, jSource;
    private int iTarget, jTarget;
    private DentedState state;

    /// <summary>
    /// Built once in the constructor. Rotators are sent to hotspots7[selection], where selection
    /// runs from 0 to 5.
    /// </summary>
    private Hotspot[] hotspots7;



    // copies the grid and selects references and sets default values
    // creates and populates the empty adjacents counting lists
    // sets the starting and animating loop positions
    public AdjacentCubesPuzzle(Element[,] grid, Element[,] selects, Element[] buttons, Element[] rotators, int[,] layout)
    {
        // These are references, so swaps write into the caller's layout array and move the
        // caller's button objects.
        this.grid = grid;
        this.buttons = buttons;
        this.rotators = rotators;
        this.selects = selects;
        this.layout = layout;

        id = -1;
        iSource = jSource = -1;
        iTarget = jTarget = -1;
        state = DentedState.Outdent;

        for( int i = 0; i < buttons.Length; i++ )
        {
            buttons[i].animateMaterialTo = 1.0f;
        }

        // There is one adjacency list and one count per button, so index k means the same button
        // in buttons, adjacents and counts.
        adjacents = new List<int>[buttons.Length];
        for( int i = 0; i < buttons.Length; i++ )
        {
            adjacents[i] = new List<int>();
        }
        // process reads counts[i] for each rotator, so there must be no more rotators than
        // buttons.
        counts = new int[buttons.Length];

        hotspots7 = LevelBase.regularHotspots(6);
    }

    // evaluates input and processes puzzle
    // button swap logic plays out a swapping out of view and back into view
    // when no button is being swapped rotators are animated to the hotspots matching the counts
    // trackers populate the adjacency lists
    // adjacency lists are counted
    // when not animating and counts are positioned, the puzzle checks if the counts are correct solutions
    public void process(InteractionEventType type)
    {
        // Once solved, every event is ignored, so nothing moves or gets recounted.
        if( solved )
        {
            return;
        }

        // Move and Indent always count as animation. That keeps the solution check off until a
        // swap finishes and the rotators settle.
        if( state == DentedState.Move || state == DentedState.Indent )
        {
            animating = true;
        }

        if( type == InteractionEventType.Up )
        {
            // On release with no swap underway, the focused select cell becomes the source. The
            // button sitting on that grid cell (squared distance near 0) becomes id. If several
            // cells are focused, the last one in row-major order wins. If no button sits there, id
            // stays -1.
            if( id == -1 && !animating )
            {
                for( int i = 0; i < selects.GetLength(0); i++ )
                {
                    for( int j = 0; j < selects.GetLength(1); j++ )
                    {
                        if( selects[i, j].focused )
                        {
                            iSource = i;
                            jSource = j;
                            for( int k = 0; k < buttons.Length; k++ )
                            {
                                if( LevelBase.closeEnough((buttons[k].gameObject.transform.position - grid[iSource, jSource].gameObject.transform.position).sqrMagnitude, 0, 0.01f) )
                                {
                                    id = k;
                                }
                            }
                        }
                    }
                }
            }
            else if( id != -1 && iTarget == -1 && jTarget == -1 )
            {
                // The next release picks the target. Releasing on the held button targets its own
                // source cell, so it drops back in place. Otherwise the target is a focused select
                // cell whose layout value is 0. If nothing qualifies, the target stays -1 and the
                // button waits in Outdent.
                if( buttons[id].focused )
                {
                    iTarget = iSource;
                    jTarget = jSource;
                }
                else
                {
                    for( int i = 0; i < selects.GetLength(0); i++ )
                    {
                        for( int j = 0; j < selects.GetLength(1); j++ )
                        {
                            if( selects[i, j].focused && layout[i, j] == 0 )
                            {
                                iTarget = i;
                                jTarget = j;
                            }
                        }
                    }
                }
            }
        }
        if( type == InteractionEventType.Update )
        {
            if( id != -1 )
            {
                Vector3 destination = Vector3.zero;
                switch( state )
                {
                case DentedState.Outdent:
                    destination = grid[iSource, jSource].gameObject.transform.position + grid[iSource, jSource].gameObject.transform.forward * -2.0f;
                    buttons[id].gameObject.transform.position = Vector3.MoveTowards(buttons[id].gameObject.transform.position, destination, LevelTime.deltaTime * 10.0f);
                    LevelBase.stampNow(buttons[id]);
                    // Outdent ends only once a target is set and the button has reached the lifted
                    // point, so a lifted button hovers until the second release.
                    if( iTarget != -1 && jTarget != -1 && LevelBase.closeEnough((buttons[id].gameObject.transform.position - destination).sqrMagnitude, 0, 0.01f) )
                    {
                        state = DentedState.Move;
                    }
                    break;
                case DentedState.Move:
                    destination = grid[iTarget, jTarget].gameObject.transform.position + grid[iTarget, jTarget].gameObject.transform.forward * -2.0f;
                    // Sideways travel runs at 17 units per second, against 10 for lifting and
                    // pushing.
                    buttons[id].gameObject.transform.position = Vector3.MoveTowards(buttons[id].gameObject.transform.position, destination, LevelTime.deltaTime * 17.0f);
                    if( LevelBase.closeEnough((buttons[id].gameObject.transform.position - destination).sqrMagnitude, 0, 0.01f) )
                    {
                        state = DentedState.Indent;
                    }
                    break;
                case DentedState.Indent:
                    destination = grid[iTarget, jTarget].gameObject.transform.position;
                    buttons[id].gameObject.transform.position = Vector3.MoveTowards(buttons[id].gameObject.transform.position, destination, LevelTime.deltaTime * 10.0f);
                    LevelBase.stampNow(buttons[id], -1.0f);
                    if( LevelBase.closeEnough((buttons[id].gameObject.transform.position - destination).sqrMagnitude, 0, 0.01f) )
                    {
                        // The source is cleared before the target is set. When a button drops back
                        // onto its own cell, source and target are the same cell, and this order
                        // leaves it marked occupied.
                        layout[iSource, jSource] = 0;
                        layout[iTarget, jTarget] = 1;
                        
                        // Resetting every index to -1 lets the next Up select a new source and
                        // allows the solution check to run.
                        iSource = jSource = iTarget = jTarget = -1;
                        id = -1;
                        state = DentedState.Outdent;
                    }
                    break;
                }
            }
            else
            {
                // With no button held, animating is recomputed from the rotators on every Update.
                animating = false;
                for( int i = 0; i < rotators.Length; i++ )
                {
                    int count = counts[i];
                    // The count is capped for the hotspot index: a count of 3 selects hotspot 3,
                    // and any count above 4, such as 7, selects hotspot 5.
                    int selection = count > 4 ? 4 + 1 : count;
                    if( LevelBase.selectedHotspot(rotators[i], hotspots7) != selection )
                    {
                        animating = true;
                    }
                    LevelBase.moveTowardsHotspot(rotators[i], hotspots7[selection], LevelTime.deltaTime * 1);
                }
            }


            // Grid spacing is the offset between the first two cells of row 0, so the grid needs
            // at least one row and two columns.
            Vector3 gridSpacing = grid[0, 0].gameObject.transform.position - grid[0, 1].gameObject.transform.position;
            // Adjacency is rebuilt from the current button positions on every Update, including
            // mid-swap, so a button in flight counts wherever it is at that moment.
            for( int i = 0; i < buttons.Length; i++ )
            {
                adjacents[i].Clear();
                counts[i] = 0;
            }
            for( int i = 0; i < buttons.Length; i++ )
            {
                for( int j = 0; j < buttons.Length; j++ )
                {
                    if( i != j )
                    {
                        // Two buttons are neighbours when their squared distance is close to the
                        // squared spacing, within the tolerance 1.0f passed to closeEnough.
                        // Comparing squared values avoids square roots.
                        if( LevelBase.closeEnough((buttons[i].gameObject.transform.position - buttons[j].gameObject.transform.position).sqrMagnitude, gridSpacing.sqrMagnitude, 1.0f) )
                        {
                            adjacents[i].Add(j);
                        }
                    }
                }
            }
            // counts[i] becomes the number of other buttons connected to button i through
            // neighbours. The visited list is seeded with i so the start is not counted. For a row
            // A-B-C, starting from A adds B (1), recurses into B, adds C (2) and skips A, so
            // counts[A] is 2.
            for( int i = 0; i < buttons.Length; i++ )
            {
                List<int> counting = new List<int>();
                counting.Add(i);
                counts[i] = increment(adjacents[i], counting, 0);
            }
            // The check runs only when nothing moves and no swap is pending. solutions must be
            // registered before this point, since its Length is read here.
            if( !animating && iSource == -1 && jSource == -1 && iTarget == -1 && jTarget == -1 )
            {
                bool[] buttonMatched = new bool[buttons.Length];
                bool[] solutionMatched = new bool[solutions.Length];

                for( int i = 0; i < buttons.Length; i++ )
                {
                    for( int j = 0; j < solutions.Length; j++ )
                    {
                        // Solutions are group sizes including the button itself, hence counts[i] +
                        // 1.
                        if( solutions[j] == counts[i] + 1 )
                        {
                            solutionMatched[j] = true;
                            buttonMatched[i] = true;
                        }
                    }
                }
                // Solved requires both directions to match: every button's group size appears in
                // solutions, and every solution value is reached by some button. For solutions
                // {3,1}, counts 2,2,2,0 give sizes 3,3,3,1 and pass. How many buttons share a size
                // is not compared. With no buttons and no solutions, solved is true at once.
                solved = true;
                for( int i = 0; i < buttonMatched.Length; i++ )
                {
                    if( !buttonMatched[i] )
                    {
                        solved = false;
                    }
                }

                for( int i = 0; i < solutionMatched.Length; i++ )
                {
                    if( !solutionMatched[i] )
                    {
                        solved = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Stores the caller's array by reference. Its values are compared as group sizes, with each
    /// button counted in its own group.
    /// </summary>
    public void registerSolution(int[] solutions)
    {
        this.solutions = solutions;
    }

    // recursive method that counts every cube connected to the starting cube
    private int increment(List<int> adjacents, List<int> counted, int count)
    {
        for( int i = 0; i < adjacents.Count; i++ )
        {
            int adjacent = adjacents[i];
            bool found = false;
            // This is a linear scan of the visited list. The whole list is scanned even after a
            // match.
            for( int j = 0; j < counted.Count; j++ )
            {
                if( counted[j] == adjacent )
                {
                    found = true;
                }
            }
            if( !found )
            {
                counted.Add(adjacent);
                count++;
                // Recursion uses the field lists (this.adjacents) because the parameter of the
                // same name holds only the current button's neighbours. The count is threaded
                // through so nested finds add up.
                count = increment(this.adjacents[adjacent], counted, count);
            }
        }
        return count;
    }
}
