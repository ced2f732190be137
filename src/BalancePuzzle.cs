/*
 * Runs a tilting-board puzzle in which four focused handles tilt a board on two axes, and the tilt
 * slides a slider element along a network of crossings toward a goal. On each Update event,
 * process changes, eases and clamps the tilt, then calls slideSlider, then rotates the board
 * relative to the rotation captured at construction, and plays or pauses the board's sound.
 * slideSlider uses SliderState to keep the slider off one axis while it is away from a crossing
 * along the other. When the slider reaches a neighbour that is itself a crossing origin,
 * currentCrossing moves there. save and load write and read the same fields in the same order, and
 * Crossing serializes its five links.
 */
using UnityEngine;

public class BalancePuzzle
{
    /// <summary>
    /// Tilt limit in degrees, since the tilt values feed Quaternion.Euler; TILT_SPEED is the change
    /// per unit of LevelTime.deltaTime, so a deltaTime of 0.1 moves the tilt 3 degrees.
    /// </summary>
    private const float MAX_TILT = 15.0f;
    private const float TILT_SPEED = 30.0f;
    private Element board;
    private Element[] handles;
    private Element slider;
    private Element goal;

    private SliderState state;

    private Crossing[] crossings;
    /// <summary>
    /// Index into crossings of the crossing whose origin and neighbours the slider currently moves
    /// between.
    /// </summary>
    private int currentCrossing;

    private float tiltHorizontal = 0;
    private float tiltVertical = 0;
    
    /// <summary>
    /// Captured once at construction; tilt is applied on top of it, so zero tilt restores the board
    /// to this rotation.
    /// </summary>
    Quaternion originalRotation;

    private bool isFinished;
    private bool usable = true;

    public BalancePuzzle(Element board, Element[] handles, Element slider, Crossing[] crossings,
        int currentCrossing, Element goal)
    {
        this.board = board;
        this.handles = handles;
        this.slider = slider;
        this.goal = goal;
        this.state = SliderState.OnOrigin;
        this.crossings = crossings;
        this.currentCrossing = currentCrossing;
        originalRotation = board.gameObject.transform.rotation;
    }

    /// <summary>
    /// Fills the existing handles and crossings arrays in place rather than allocating them, so
    /// both must already hold at least the saved count, with Crossing objects present. A count of
    /// -1, written for a null array, leaves them untouched.
    /// </summary>
    public void load(System.IO.BinaryReader reader){
        board = CameraControls.readElement(reader);
        int c = reader.ReadInt32();
        if (c != -1)
        {
            for (int i = 0; i < c; i++)
            {
                handles[i] = CameraControls.readElement(reader);
            }
        }
        slider = CameraControls.readElement(reader);
        goal = CameraControls.readElement(reader);
        state = (SliderState)reader.ReadInt32();
        c = reader.ReadInt32();
        if (c != -1)
        {
            for (int i = 0; i < c; i++)
            {
                crossings[i].load(reader);
            }
        }
        currentCrossing = reader.ReadInt32();
        tiltHorizontal = reader.ReadSingle();
        tiltVertical = reader.ReadSingle();
        originalRotation = UnityUtils.readQuaternion(reader);
        isFinished = reader.ReadBoolean();
        usable = reader.ReadBoolean();
    }
    /// <summary>
    /// A length of -1 marks a null handles or crossings array so load can skip it.
    /// </summary>
    public void save(System.IO.BinaryWriter writer){
        CameraControls.writeElement(writer, board);
        if (handles == null) {
            writer.Write(-1);
        } else {
            writer.Write(handles.Length);
            for (int i = 0; i < handles.Length; i++) {
                CameraControls.writeElement(writer, handles[i]);
            }
        }

        CameraControls.writeElement(writer, slider);
        CameraControls.writeElement(writer, goal);
        writer.Write((int)state);
        if (crossings == null) {
            writer.Write(-1);
        } else {
            writer.Write(crossings.Length);
            for (int i = 0; i < crossings.Length; i++) {
                crossings[i].save(writer);
            }
        }
        writer.Write(currentCrossing);
        writer.Write(tiltHorizontal);
        writer.Write(tiltVertical);
        UnityUtils.writeQuaternion(writer, originalRotation);
        writer.Write(isFinished);
        writer.Write(usable);
    }

    /// <summary>
    /// Only Update events are handled; every other type is ignored.
    /// </summary>
    public void process(InteractionEventType type)
    {
        if (type == InteractionEventType.Update)
        {
            float oldTiltVertical = tiltVertical;
            float oldTiltHorizontal = tiltHorizontal;

            bool left = false;
            bool right = false;
            bool up = false;
            bool down = false;
            // Handles 0 and 1 tilt horizontally and handles 2 and 3 tilt vertically; holding both
            // handles of an axis cancels the change and also stops the easing back to zero.
            if (handles[0].focused) {
                tiltHorizontal -= LevelTime.deltaTime * TILT_SPEED;
                left = true;
            }
            if(handles[1].focused) {
                tiltHorizontal += LevelTime.deltaTime * TILT_SPEED;
                right = true;
            }
            // With neither handle of this axis focused, the tilt returns toward zero at the same
            // rate it builds, without overshooting.
            if (!left && !right)
            {
                tiltHorizontal = Mathf.MoveTowards(tiltHorizontal, 0, LevelTime.deltaTime * TILT_SPEED);
            }

            if (handles[2].focused)
            {
                tiltVertical -= LevelTime.deltaTime * TILT_SPEED;
                up = true;
            }
            if(handles[3].focused) {
                tiltVertical += LevelTime.deltaTime * TILT_SPEED;
                down = true;
            }
            if (!up && !down)
            {
                tiltVertical = Mathf.MoveTowards(tiltVertical, 0, LevelTime.deltaTime * TILT_SPEED);
            }

            // Clamping after both adjustments keeps each tilt within -15 to 15 degrees, however
            // long a handle stays focused.
            tiltHorizontal = Mathf.Clamp(tiltHorizontal, -MAX_TILT, MAX_TILT);
            tiltVertical = Mathf.Clamp(tiltVertical, -MAX_TILT, MAX_TILT);

            slideSlider();

            // Vertical tilt becomes the X rotation and horizontal tilt the Y rotation, and both
            // are applied in the frame of the original rotation.
            board.gameObject.transform.rotation = originalRotation * Quaternion.Euler(tiltVertical, tiltHorizontal, 0);

            // The sound runs while either tilt changed by 0.01 or more this update. It is paused
            // rather than stopped once the board settles or rests at a clamp limit.
            if (!LevelBase.closeEnough(oldTiltHorizontal, tiltHorizontal, 0.01f) || !LevelBase.closeEnough(oldTiltVertical, tiltVertical, 0.01f))
            {
                if (!board.soundCustom.isPlaying())
                {
                    AudioPlayer.play(board.soundCustom);
                }
            }
            else
            {
                if (board.soundCustom.isPlaying())
                {
                    board.soundCustom.source.Pause();
                }
            }
        }
    }

    /// <summary>
    /// Tilt under 1 degree in either direction is a dead zone. Speed is tilt times 0.01 per unit of
    /// deltaTime, so 15 degrees moves the slider 0.15 units per unit of time.
    /// </summary>
    private void slideSlider()
    {
        if (!usable) return;

        bool movedSlider = false;

        if (state != SliderState.Vertical)
        {
            // Positive horizontal tilt heads for the left neighbour. If there is none but a right
            // neighbour exists, the slider is assumed to be out on the right arm and is pulled
            // back to the origin.
            if (tiltHorizontal > 1)
            {
                if (crossings[currentCrossing].left != null)
                {
                    moveTowardsElement(crossings[currentCrossing].left, tiltHorizontal * 0.01f);
                    changeCurrentCrossingIfClose(crossings[currentCrossing].left);
                    movedSlider = true;
                }
                else if (crossings[currentCrossing].right != null)
                {
                    moveTowardsElement(crossings[currentCrossing].origin, tiltHorizontal * 0.01f);
                    movedSlider = true;
                }
            }
            if(tiltHorizontal < -1)
            {
                if (crossings[currentCrossing].right != null)
                {
                    moveTowardsElement(crossings[currentCrossing].right, tiltHorizontal * -0.01f);
                    changeCurrentCrossingIfClose(crossings[currentCrossing].right);
                    movedSlider = true;
                }
                else if (crossings[currentCrossing].left != null)
                {
                    moveTowardsElement(crossings[currentCrossing].origin, tiltHorizontal * -0.01f);
                    movedSlider = true;
                }
            }
            // The state becomes Horizontal only if the slider moved and is more than 0.01 from the
            // origin. If it lies within 0.01 the state becomes OnOrigin, which frees the vertical
            // axis.
            if (Vector3.Distance(slider.gameObject.transform.localPosition, crossings[currentCrossing].origin.gameObject.transform.localPosition) > 0.01)
            {
                if (movedSlider)
                {
                    state = SliderState.Horizontal;
                }
            }
            else
            {
                state = SliderState.OnOrigin;
            }
        }

        // If the horizontal block just set Horizontal, vertical movement is skipped for this
        // update, so the slider cannot leave a crossing diagonally.
        if (state != SliderState.Horizontal)
        {
            // Mirrors the horizontal case: positive tilt heads down, and negative tilt heads up.
            if (tiltVertical > 1)
            {
                if (crossings[currentCrossing].down != null)
                {
                    moveTowardsElement(crossings[currentCrossing].down, tiltVertical * 0.01f);
                    changeCurrentCrossingIfClose(crossings[currentCrossing].down);
                    movedSlider = true;
                }
                else if (crossings[currentCrossing].up != null)
                {
                    moveTowardsElement(crossings[currentCrossing].origin, tiltVertical * 0.01f);
                    movedSlider = true;
                }
            }
            if (tiltVertical < -1)
            {
                if (crossings[currentCrossing].up != null)
                {
                    moveTowardsElement(crossings[currentCrossing].up, tiltVertical * -0.01f);
                    changeCurrentCrossingIfClose(crossings[currentCrossing].up);
                    movedSlider = true;
                }
                else if (crossings[currentCrossing].down != null)
                {
                    moveTowardsElement(crossings[currentCrossing].origin, tiltVertical * -0.01f);
                    movedSlider = true;
                }
            }
            if (Vector3.Distance(slider.gameObject.transform.localPosition, crossings[currentCrossing].origin.gameObject.transform.localPosition) > 0.01)
            {
                if (movedSlider)
                {
                    state = SliderState.Vertical;
                }
            }
            else
            {
                state = SliderState.OnOrigin;
            }
        }

    }

    /// <summary>
    /// Returns the first crossing whose origin equals the element under ==, or -1 when no crossing
    /// starts there.
    /// </summary>
    private int findCrossingIndexWithOrigin(Element origin) {
        for(int i = 0; i < crossings.Length; i++) {
            if (crossings[i].origin == origin)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Vector3.MoveTowards never passes the target, so the slider stops exactly on the element
    /// instead of overshooting; tiltAmount is always positive here.
    /// </summary>
    private void moveTowardsElement(Element element, float tiltAmount) {
        Vector3 position = slider.gameObject.transform.localPosition;
        position = Vector3.MoveTowards(position, element.gameObject.transform.localPosition, LevelTime.deltaTime * tiltAmount);
        slider.gameObject.transform.localPosition = position;
    }

    /// <summary>
    /// The slider switches crossings only once it is within 0.01 of a neighbour that is some
    /// crossing's origin. At any other endpoint it stays put and currentCrossing is unchanged.
    /// </summary>
    private void changeCurrentCrossingIfClose(Element element) {
        if(isSliderClose(element)) {
            int i = findCrossingIndexWithOrigin(element);
            if(i != -1) {
                currentCrossing = i;
            }
        }
    }

    /// <summary>
    /// Compares local positions, so the slider and its targets are matched in their own parents'
    /// spaces.
    /// </summary>
    private bool isSliderClose(Element element) {
        if(Vector3.Distance(slider.gameObject.transform.localPosition, element.gameObject.transform.localPosition) < 0.01f) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Solved whenever the slider sits within 0.01 of the goal's local position, checked on demand
    /// rather than stored in isFinished.
    /// </summary>
    public bool isSolved()
    {
        return isSliderClose(goal);
    }

    /// <summary>
    /// Tracks which axis the slider is away from a crossing on; OnOrigin allows either.
    /// </summary>
    private enum SliderState {
        OnOrigin,
        Horizontal,
        Vertical
    }

    /// <summary>
    /// When set to false, slideSlider returns early: the board still tilts and makes sound, but the
    /// slider does not move.
    /// </summary>
    public void togglePuzzle(bool usable) {
        this.usable = usable;
    }

}

/// <summary>
/// One junction of the slider's path, with an origin and up to four neighbours, where null means no
/// path that way; the add methods return this so neighbours can be chained.
/// </summary>
public class Crossing
{
    public Element origin;
    public Element up;
    public Element down;
    public Element left;
    public Element right;

    /// <summary>
    /// Reads in the order origin, up, down, left, right, which must match save.
    /// </summary>
    public void load(System.IO.BinaryReader reader){
        origin = CameraControls.readElement(reader);
        up = CameraControls.readElement(reader);
        down = CameraControls.readElement(reader);
        left = CameraControls.readElement(reader);
        right = CameraControls.readElement(reader);
    }
    public void save(System.IO.BinaryWriter writer){
        CameraControls.writeElement(writer, origin);
        CameraControls.writeElement(writer, up);
        CameraControls.writeElement(writer, down);
        CameraControls.writeElement(writer, left);
        CameraControls.writeElement(writer, right);
    }

    public Crossing(Element origin)
    {
        this.origin = origin;
    }

    public Crossing addUp(Element up)
    {
        this.up = up;
        return this;
    }
    public Crossing addDown(Element down)
    {
        this.down = down;
        return this;
    }
    public Crossing addLeft(Element left)
    {
        this.left = left;
        return this;
    }
    public Crossing addRight(Element right)
    {
        this.right = right;
        return this;
    }

}
