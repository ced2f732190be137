using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Puzzle where multi-point bricks are rotated in 90 degree steps and single-point bricks slide
/// between grid nodes. It is solved when every solution point is covered by some brick point.
/// </summary>
public class TetrisPuzzle
{
  #region variables

  private Hotspot[] rotationHotspots; //hotspots used for rotating shapes to fit in the puzzle 

  private Element[][] colliders; //the colliders for the bricks that do collision checks

  //the shape of the puzzle, determines the size of the puzzle
  private Element[,] grid;

  //the bricks that the player is suppose to use
  private Element[] bricks;
  
  // if a brick has one point can be placed anywhere like a round peg
  private Element[] sliders;

  //how bricks are interacted with 
  private Vector3[][] points;
  
  //where the bricks should be placed
  private Vector3[] solutions;

  public bool animating;

  /// <summary>
  /// flag for determening when the puzzle has been completed
  /// </summary>
  public bool solved;

  /// <summary>
  /// use variable for storing the nearest node for points with 1 nodes
  /// </summary>
  private Vector3 nodeDir;

  /// <summary>
  /// stores the last orientation for each brick, updated during playback of animations
  /// </summary>
  private int[] hotspotLast;

  /// <summary>
  /// the amount of time that shp wheel is not moving
  /// </summary>
  private float timeSliderNotMoving;

  #endregion

  #region save load

  /// <summary>
  /// Mirrors save field for field. Array contents go into the existing arrays, so saved lengths
  /// must match the live ones.
  /// </summary>
  public void load(BinaryReader reader)
  {
    int w = reader.ReadInt32();
    int h = reader.ReadInt32();
    if (w != -1 && h != -1)
    {
      for (int i = 0; i < grid.GetLength(0); ++i)
      {
        for (int j = 0; j < grid.GetLength(1); ++j)
          grid[i, j] = CameraControls.readElement(reader);
      }
    }

    int l1 = reader.ReadInt32();
    if (l1 != -1)
    {
      for (int i = 0; i < l1; ++i)
        bricks[i] = CameraControls.readElement(reader);
    }

    int l2 = reader.ReadInt32();
    if (l2 != -1)
    {
      for (int i = 0; i < l2; ++i)
        sliders[i] = CameraControls.readElement(reader);
    }

    int l3 = reader.ReadInt32();
    // Inner point counts come from the live arrays, as save writes no inner lengths.
    if (l3 != -1)
      for (int i = 0; i < points.Length; ++i)
      {
        for (int j = 0; j < points[i].Length; ++j)
          points[i][j] = UnityUtils.readVector3(reader);
      }

    int l4 = reader.ReadInt32();
    if (l4 != -1)
    {
      for (int i = 0; i < l4; ++i)
        solutions[i] = UnityUtils.readVector3(reader);
    }

    animating = reader.ReadBoolean();

    solved = reader.ReadBoolean();
    
    nodeDir = UnityUtils.readVector3(reader);

    int l5 = reader.ReadInt32();
    if (l5 != -1)
    {
      for (int i = 0; i < l5; ++i)
        hotspotLast[i] = reader.ReadInt32();
    }

    timeSliderNotMoving = reader.ReadSingle();

    // Each collider slot is preceded by a flag saying whether it was non-null; when the flag is
    // false nothing more is read for that slot.
    int l6 = reader.ReadInt32();
    if (l6 != -1)
    {
      for (int i = 0; i < colliders.Length; ++i)
      {
        if (reader.ReadBoolean())
        {
          for (int j = 0; j < colliders[i].Length; ++j)
            colliders[i][j] = CameraControls.readElement(reader);
        }
      }
    }
  }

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

    if (bricks == null)
      writer.Write(-1);
    else
    {
      writer.Write(bricks.Length);
      for (int i = 0; i < bricks.Length; ++i)
        CameraControls.writeElement(writer, bricks[i]);
    }

    if (sliders == null)
      writer.Write(-1);
    else
    {
      writer.Write(sliders.Length);
      for (int i = 0; i < sliders.Length; ++i)
        CameraControls.writeElement(writer, sliders[i]);
    }

    if (points == null)
      writer.Write(-1);
    else
    {
      writer.Write(points.Length);
      for (int i = 0; i < points.Length; ++i)
      {
        for (int j = 0; j < points[i].Length; ++j)
          UnityUtils.writeVector3(writer, points[i][j]);
      }
    }

    if (solutions == null)
      writer.Write(-1);
    else
    {
      writer.Write(solutions.Length);
      for (int i = 0; i < solutions.Length; ++i)
        UnityUtils.writeVector3(writer, solutions[i]);
    }

    writer.Write(animating);

    writer.Write(solved);

    UnityUtils.writeVector3(writer, nodeDir);

    if (hotspotLast == null)
      writer.Write(-1);
    else
    {
      writer.Write(hotspotLast.Length);
      for (int i = 0; i < hotspotLast.Length; ++i)
        writer.Write(hotspotLast[i]);
    }

    writer.Write(timeSliderNotMoving);

    if (colliders == null)
      writer.Write(-1);
    else
    {
      writer.Write(colliders.Length);
      for (int i = 0; i < colliders.Length; ++i)
      {
        writer.Write(colliders[i] != null);
        if (colliders[i] != null)
        {
          for (int j = 0; j < colliders[i].Length; ++j)
            CameraControls.writeElement(writer, colliders[i][j]);
        }
      }
    }
  }

  #endregion

  //Constructor
  public TetrisPuzzle(Element[,] grid, Element[] bricks, Element[] sliders, Element[][] colliders, Vector3[][] points)
  {
    this.grid = grid;
    this.bricks = bricks;
    this.sliders = sliders;
    this.colliders = colliders;
    this.points = points;

    animating = false;
    solved = false;
    timeSliderNotMoving = 0f;

    // Every brick starts at hotspot 0, matching the unrotated layout of its points.
    hotspotLast = new int[bricks.Length];

    rotationHotspots = LevelBase.regularHotspots(4);

    for (int i = 0; i < bricks.Length; ++i)
    {
      // Only multi-point bricks rotate. Single-point bricks are moved by transform in process.
      if (points[i].Length > 1)
      {
        CameraControls.setElementAxis(bricks[i], Vector3.right, RepeatMode.Repeat, float.NaN, float.NaN);
      }
    }
  }

  /// <summary>
  /// this executes gameplay of puzzle. the main step is snapping the nearest x number of bricks to the puzzle grid and wall points based on proximity.
  /// </summary>
  /// <param name="type"></param>
  public void process(InteractionEventType type)
  {
    if(solved)
      return;

    // Each call starts with animating false. Nothing in process sets it back to true, so the
    // solution check at the end of Update runs on every frame.
    animating = false;   

    if(type == InteractionEventType.Drag||type == InteractionEventType.DragEnd)
    {
      for (int i = 0; i < bricks.Length; i++)
      {
        //if a brick is focused and has more than one interaction node, drag and drop rotation
        if(bricks[i].focused && points[i].Length > 1)
        {
          //get the current state for the brick element
          float start = bricks[i].current;
          //calculate the ideal end state
          float end = start + LevelBase.dragRotate(type, bricks[i], true, -1.0f, 20f);

          //set the safe state to the start state
          float safe = start;
          //make travel fraction for the ideal end state
          float travel = 1.0f;
          //iterate and set the temporary element state to the lerpresult of the start and ideal end states, then test for collisions
          //continue decrease the travel fraction until no collisions are detected or no alternative solutions are found
          for(int j = 1; j <= 4;j++)
          {
            float temp = Mathf.Lerp(start, end, travel);
            LevelBase.stateSet(bricks[i], temp, false);
            CameraControls.forceDisplayElementSync(bricks[i]);

            bool collision = false;
            for(int k = 0;k < colliders[i].Length;k++)
            {
              BoxCollider box = colliders[i][k].gameObject.GetComponent<BoxCollider>();
              Vector3 center = box.bounds.center;
              Quaternion rot = box.transform.rotation;
              // The half extents are scaled by 50 so the box covers the collider's world size.
              // That result depends on the prefab scale.
              var hits = Physics.OverlapBox(center, box.size * 50f, rot);
              foreach (var hit in hits)
              {
                foreach (var other in bricks)
                {
                  // Any overlap counts as a hit, except an overlap with this brick's own object.
                  if (other.gameObject != bricks[i].gameObject && hit.gameObject == other.gameObject)
                    collision = true;
                }
              }

            }

            if(collision == false)
            {
              safe = temp;
              if(j == 1)
                break;
            }

            float inc = 1.0f / Mathf.Pow(2.0f, j);
            travel += collision ? -inc : inc; 
          }

          //when an unobstructed end state has been found, the element is set to it's new state
          LevelBase.stateSet(bricks[i], safe, false);
          CameraControls.forceDisplayElementSync(bricks[i]);
        }

        //if the brick is a slider brick, perform the sliding logic
        if(sliders[i] != null && sliders[i].focused && points[i].Length == 1)
        {
          /* 
          if the brick is slider brick it has to be able to slident in any direction on a 2D grid. 
          Using the camera base orientation, it identifies the closest coarse direction to the mouse drag vector
          identified the nearest above/below or left/right node and tries to slide the brick into that position
          */
          int iNeighbour = -1;
          int jNeighbour = -1;

          // Resets the slider's logical point to (-1, -1) while it moves, so it neither blocks
          // other bricks nor meets a solution until it snaps back onto a node.
          points[i][0] = new Vector3(-1, -1, 0); 
          //if the origin point is at a node
          if (isAtNode(bricks[i].gameObject.transform.position))
          {
            //when at a node can slide any direction from origin
            nodeDir = selectOrthogonalDirection(CameraControls.differenceFrame, Vector3.zero);

            //get the grid indices in the direction of the mouse drag vector
            neighbourIndex(bricks[i], mouseToPuzzleSpace(nodeDir), out iNeighbour, out jNeighbour); 
          }
          else
          {
            //if in the middle of an axis, only can change direction based on how you pushed
            if (Mathf.Abs(nodeDir.x) > Mathf.Abs(nodeDir.y) && Mathf.Abs(CameraControls.differenceFrame.x) > 0.0005F)
            {
              Vector3 tmp = selectOrthogonalDirection(CameraControls.differenceFrame, Vector3.right);
              
              //get the grid indices in the direction of the mouse drag vector, if it doesn't conflict with travel direction
              neighbourIndex(bricks[i], mouseToPuzzleSpace(tmp), out iNeighbour, out jNeighbour);
            }
            else if (Mathf.Abs(nodeDir.y) > Mathf.Abs(nodeDir.x) && Mathf.Abs(CameraControls.differenceFrame.y) > 0.0005F)
            {
              Vector3 tmp = selectOrthogonalDirection(CameraControls.differenceFrame, Vector3.up);

              //get the grid indices in the direction of the mouse drag vector, if it doesn't conflict with travel direction
              neighbourIndex(bricks[i], mouseToPuzzleSpace(tmp), out iNeighbour, out jNeighbour);
            }
          }
          
          //if the neighour node was found 
          if (iNeighbour != -1 && jNeighbour != -1)
          {
            //and the neighnour node does not have a brick occupying it
            if (nodeEmpty(iNeighbour, jNeighbour))
            {
              //get the local x or y of the element and the neighbour node
              Vector3 brickLocal = bricks[i].gameObject.transform.localPosition;
              Vector3 nodeLocal = this.grid[iNeighbour, jNeighbour].gameObject.transform.localPosition;
              float velocity = 0.0f;

              //calculate the horizontal or vertical x or y distance and then set the manhattan distance
              float yOffset = Mathf.Abs(nodeLocal.y - brickLocal.y);
              // Local y and z are the puzzle plane axes. The larger offset picks which mouse axis
              // drives the move; the factor 6 scales mouse delta to distance.
              if(Mathf.Abs(nodeLocal.z - brickLocal.z) > yOffset)
              {
                velocity = -CameraControls.differenceFrame.y * 6;
              }
              else
              {
                velocity = CameraControls.differenceFrame.x * 6;
              }
              
              //move towards the neighbour grid node based on the difference movement magnitude
              bricks[i].gameObject.transform.position = Vector3.MoveTowards(bricks[i].gameObject.transform.position, this.grid[iNeighbour, jNeighbour].gameObject.transform.position, Mathf.Abs(velocity));              

              if (sliders[i] != null)
              {
                sliders[i].gameObject.transform.position = bricks[i].gameObject.transform.position;

                //if the sound has stopped play it again, and reset the timer
                if (sliders[i].soundCustom != null && sliders[i].soundCustom.isPlaying() == false)
                {
                  AudioPlayer.play(sliders[i].soundCustom);
                  timeSliderNotMoving = 0.0f;
                }
              }
            }
          }//if there is no node avaiable in that direction
          else
          {
            // When there is no neighbour to move toward, the slide sound pauses after 0.2 seconds
            // of no movement.
            timeSliderNotMoving += LevelTime.deltaTime;
            if (sliders[i].soundCustom != null && sliders[i].soundCustom.isPlaying() == true && timeSliderNotMoving > 0.2f)
            {
              sliders[i].soundCustom.source.Pause();
            }
          }

          if ((type == InteractionEventType.DragEnd) && (sliders[i].soundCustom != null && sliders[i].soundCustom.isPlaying() == true))
          {
            sliders[i].soundCustom.source.Pause();
          }
        } //end if the brick is a slider brick       
      }
    }

    //if the state of the element is not focused by the player, process the animation
    if(type == InteractionEventType.Update)
    {
      for(int i = 0;i < bricks.Length;i++)
      {
        //if the brick is not focused and has more than one interaction point
        if(!bricks[i].focused && points[i].Length > 1)
        {
          //get the index of the hotspot that is nearest to the current lerped rotation
          int index = LevelBase.pickHotspotIndex(bricks[i], rotationHotspots);
          //if the hotspot is valid, not obstructed, and not already in process 
          if(isHotspotIndexValid(i, index - hotspotLast[i], rotationHotspots))
          {
            //when the ideal hotspot state is reached, shift the array of points to align with the new orientation
            if(LevelBase.selectedHotspot(bricks[i],rotationHotspots) == index && hotspotLast[i] != index)
            {
              // The logical points rotate only once the brick has settled exactly on the new
              // hotspot. Until then the old layout is used for blocking and solving.
              points[i] = rotatePoints(points[i], index - hotspotLast[i]);
              hotspotLast[i] = index;
              animating = false;
            }

            //the brick is moved towards the nearest hotspot state, and points array is updated when state is reached
            LevelBase.moveTowardsHotspot(bricks[i], rotationHotspots[index], LevelTime.deltaTime);
          }
          //if the hotspot is not valid, set the state to reset to the last valid hotspot state
          else
          {
            // If the target orientation would leave the grid or overlap another brick, the brick
            // snaps back to its last accepted hotspot.
            LevelBase.stateSet(bricks[i], rotationHotspots[hotspotLast[i]].position, true);
          }
        }

        //if the player releases a brick that can slide to any node 
        if (sliders[i] != null && !sliders[i].focused && points[i].Length == 1)
        {
          //get the nearest node position to the brick
          Vector3 nearest = nearestNode(bricks[i].gameObject.transform.position);                    
          //move towards the nearest node
          bricks[i].gameObject.transform.position = Vector3.MoveTowards(bricks[i].gameObject.transform.position, nearest, LevelTime.deltaTime * 5);

          //sync the slider wheel
          if (sliders[i] != null)
          {
            sliders[i].gameObject.transform.position = bricks[i].gameObject.transform.position;
          }

          // A released slider glides to the nearest node at 5 units per second. Its logical point
          // is restored as (column, row) only when it arrives.
          if(LevelBase.closeEnough((bricks[i].gameObject.transform.position - nearest).sqrMagnitude, 0.0f))
          {
            int y, x;
            //get the nearest node from the position of the brick, and then update the point to that index
            nearestNodeIndex(bricks[i].gameObject.transform.position, out y, out x);
            points[i][0] = new Vector3(x, y, 0);

            //reset animating to false
            animating = false;
          }
        }
      }

      //if all the animated elements reach their solved state, solve the puzzle and open the exit
      if(animating == false)
      {
        int coveredCount = 0;
        solved = false;
        // Counts distinct solution points that are covered by at least one brick point.
        for(int i = 0; i < solutions.Length;i++)
        {
          bool covered = false;
          for(int a = 0;a < bricks.Length;a++)
          {
            for(int b = 0;b < points[a].Length;b++)
            {
              if(LevelBase.closeEnough((points[a][b] - solutions[i]).sqrMagnitude, 0.0f))
              {
                covered = true;
              }
            }
          }
          if (covered)
            coveredCount += 1;
        }
        if (coveredCount == solutions.Length)
        {
          solved = true;
        }        
      }
    }
  }

  /// <summary>
  /// Registers the solution.
  /// </summary>
  /// <param name="solutions">Solutions.</param>
  public void registerSolution(Vector3[] solutions)
  {
    this.solutions = solutions;
  }

  /// <summary>
  /// This function rotates points array based on a new index position
  /// </summary>
  /// <returns>The points.</returns>
  /// <param name="points">Points.</param>
  /// <param name="indexDifference">Index difference from start</param>
  private Vector3[] rotatePoints(Vector3[] points, int indexDifference)
  {    
    Vector3[] temp = new Vector3[points.Length];
    Vector3[] newPoints = new Vector3[points.Length];
    for (int i = 0; i < points.Length; i++)
    {
      temp[i] = points[i] - points[0]; 
      temp[i] = Quaternion.Euler(0, 0, 90 * indexDifference) * temp[i];
      newPoints[i] = temp[i] + points[0]; 
    }
    return newPoints; //return the shifted array
  }

  /// <summary>
  /// if the hotspot index is valid
  /// </summary>
  /// <returns><c>true</c>, if hotspot index valid was ised, <c>false</c> otherwise.</returns>
  /// <param name="id">the index of the element</param>
  /// <param name="indexDifference">the difference between the source and target hotspot indices</param>
  /// <param name="hotspots">all the hotspots being used</param>
  private bool isHotspotIndexValid(int id, int indexDifference, Hotspot[] hotspots)
  {    
    //get the adjusted point values    
    Vector3[] adjustedPoints = rotatePoints(points[id], indexDifference);

    //get the start and end dimensions of the grid
    Vector2 start = new Vector2(0, 0);
    // x is compared against dimension 1 and y against dimension 0, as nodeEmpty stores x as the
    // column and y as the row.
    Vector2 end = new Vector2(grid.GetLength(1) - 1, grid.GetLength(0) - 1);

    //for each adjusted point in the hotspots
    for (int i = 0; i < adjustedPoints.Length; i++)
    {
      bool onStartX = LevelBase.closeEnough(adjustedPoints[i].x, start.x);
      bool onEndX = LevelBase.closeEnough(adjustedPoints[i].x, end.x);
      bool onStartY = LevelBase.closeEnough(adjustedPoints[i].y, start.y);
      bool onEndY = LevelBase.closeEnough(adjustedPoints[i].y, end.y);
      
      //verify that the adjusted points are inside the playing area
      if ((adjustedPoints[i].x < start.x || adjustedPoints[i].x > end.x) && (!onStartX && !onEndX) 
          || (adjustedPoints[i].y < start.y || adjustedPoints[i].y > end.y) && (!onStartY && !onEndY))
      {
        //it is no valid and return false
        return false;
      }
    }

    //for all other bricks
    for (int i = 0; i < bricks.Length; i++)
    {
      //skip the processing for this brick
      if (bricks[i].gameObject != bricks[id].gameObject)
      {
        //iterate through all the brick points that are not this point
        for (int j = 0; j < points[i].Length; j++)
        {
          //and then all the adjusted points
          for (int k = 0; k < adjustedPoints.Length; k++)
          {
            //if the brick point is equal to the adjusted point
            if (LevelBase.closeEnough((points[i][j] - adjustedPoints[k]).sqrMagnitude, 0.0f))
            {
              //think it is not valid and return false
              return false;
            }
          }
        }
      }
    }    

    //if all the tests pass return true
    return true;
  }


  /// <summary>
  /// select orthogonal direction from the desired direction 
  /// </summary>
  /// <returns>The orthogonal direction.</returns>
  /// <param name="desired">Desired Direction</param>
  /// <param name="lockedDir">Locked direction</param>
  private Vector3 selectOrthogonalDirection(Vector3 desired, Vector3 lockedDir)
  {    
    Vector3 res = Vector3.zero;
    float max = 0.0f;
    //start on the up direction and iterate 90 degrees at a time
    Vector3 dir = Vector3.up;
    for (int i = 0; i < 4; i++)
    {      
      if(lockedDir == Vector3.zero || Mathf.Abs(Vector3.Dot(dir, lockedDir)) > 0.9f)
      {
        //dot operator to find most closely aligned direction
        float result = Vector3.Dot(desired, dir);
        if (result > max)
        {
          res = result * dir;
          max = result;
        }
      }
      
      
      //rotate 90 degrees everytime
      dir = Quaternion.AngleAxis(90f, Vector3.forward) * dir;
    }
    return res;
  }

  /// <summary>
  /// neighbours the index.
  /// </summary>
  /// <param name="item">Item.</param>
  /// <param name="direction">Direction.</param>
  /// <param name="iNeighbour">I neighbour.</param>
  /// <param name="jNeighbour">J neighbour.</param>
  private void neighbourIndex(Element item, Vector3 direction, out int iNeighbour, out int jNeighbour)
  {    
    float distance = float.MaxValue;
    iNeighbour = jNeighbour = -1;
    //iterate through all the bricks nodes
    for (int i = 0; i < grid.GetLength(0); i++)
    {
      for (int j = 0; j < grid.GetLength(1); j++)
      {        
        //if the node can be found, mark its index
        Vector3 newDir = grid[i, j].gameObject.transform.localPosition - item.gameObject.transform.localPosition;
        //dot operator to determine whether the newDir is in the same direction   
        if (Vector3.Dot(newDir.normalized, direction.normalized) > 0.9f)
        { //update your new index to the nearest position 
          if (newDir.sqrMagnitude < distance)
          {
            iNeighbour = i;
            jNeighbour = j;
            distance = newDir.sqrMagnitude;
          }
        }
      }
    }
  }

  /// <summary>
  /// mouses the puzzle space.
  /// </summary>
  /// <returns>The to puzzle space.</returns>
  /// <param name="direction">Direction.</param>
  private Vector3 mouseToPuzzleSpace(Vector3 direction)
  {
    Vector3 dir = Vector3.zero;
    if(direction.x < 0 && Mathf.Abs(direction.x) > Mathf.Abs(direction.y))
    {
      //left down back
      dir = Vector3.down * direction.magnitude;
    }
    if (direction.x > 0 && Mathf.Abs(direction.x) > Mathf.Abs(direction.y))
    {
      //up right forward
      dir = Vector3.up * direction.magnitude;
    }
    if (direction.y < 0 && Mathf.Abs(direction.y) > Mathf.Abs(direction.x))
    {
      //right back down
      dir = Vector3.forward * direction.magnitude;
    }
    if (direction.y > 0 && Mathf.Abs(direction.y) > Mathf.Abs(direction.x))
    {
      //left forward up
      dir = Vector3.back * direction.magnitude;
    }
    return dir;
  }

  /// <summary>
  /// used for determening is the brick is at a position it can select 4 ways from
  /// </summary>
  /// <returns><c>true</c>, if node was ised, <c>false</c> otherwise.</returns>
  /// <param name="p">The brick position.</param>
  private bool isAtNode(Vector3 p)
  {    
    Vector3 nearest = nearestNode(p);    
    if(LevelBase.closeEnough((p - nearest).sqrMagnitude, 0))
    {
      return true;
    }
    return false;
  }

  /// <summary>
  /// This function finds the position of the grid node nearest to a point
  /// </summary>
  /// <returns>The nearest node position.</returns>
  /// <param name="p">P.</param>
  private Vector3 nearestNode(Vector3 p)
  {    
    Vector3 direction;
    Vector3 res = Vector3.zero;
    float distance = float.MaxValue;

    //iterate through all the puzzle nodes
    for (int i = 0; i < grid.GetLength(0); i++)
    {
      for (int j = 0; j < grid.GetLength(1); j++)
      {        
        //and for each find the direction vector between the point vector and the player vector
        direction = grid[i, j].gameObject.transform.position - p;

        //if the distance is smaller than current distance singleton
        if (direction.sqrMagnitude < distance)
        {
          //update the optimized node
          res = grid[i, j].gameObject.transform.position;
          distance = direction.sqrMagnitude;
        }
      }
    }
    return res;
  }


  /// <summary>
  /// nearests the index of the node.
  /// </summary>
  /// <param name="p">P.</param>
  /// <param name="row">The row.</param>
  /// <param name="column">The column.</param>
  private void nearestNodeIndex(Vector3 p, out int row, out int column)
  {    
    Vector3 direction;    
    float distance = float.MaxValue;
    row = column = -1;
    //iterate through all the puzzle nodes
    for (int i = 0; i < grid.GetLength(0); i++)
    {
      for (int j = 0; j < grid.GetLength(1); j++)
      {
        //and for each find the direction vector between the point vector and the player vector
        direction = grid[i, j].gameObject.transform.position - p;

        //if the distance is smaller than current distance singleton
        if (direction.sqrMagnitude < distance)
        {
          //update the optimized node
          row = i;
          column = j;
          distance = direction.sqrMagnitude;
        }
      }
    }
  }

  /// <summary>
  /// A node is compared as (column, row, 0), which is the same layout used when a slider snaps into
  /// a cell.
  /// </summary>
  private bool nodeEmpty(int iNode, int jNode)
  {    
    for (int i = 0; i < points.Length; i++)
    {
      for (int j = 0; j < points[i].Length; j++)
      {
        if(points[i][j] == new Vector3(jNode, iNode, 0))
        {
          return false;
        }
      }
    }
    return true;
  }
}
