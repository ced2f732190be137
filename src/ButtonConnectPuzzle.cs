/*
 * Runs one connect-the-buttons puzzle: the player clicks one button and then another to toggle a
 * rendered line between them. The puzzle counts as solved when the set of lines matches the pairs
 * listed in correctButtonPairs. process receives each interaction event: Up clicks select,
 * deselect or link buttons and the reset button clears all lines, while Update returns button
 * highlights to rest once nothing is selected. Each link is a ButtonLink that owns its own
 * LineRenderer object, drawn between positions captured in the constructor. save and load stream
 * the whole state and must keep the same field order.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class ButtonConnectPuzzle
{
    /// <summary>
    /// Pairs two buttons and owns the GameObject whose LineRenderer draws the line between them;
    /// that object lives until destroy is called.
    /// </summary>
    private class ButtonLink  //to connect the points and represent it - render a line
    {
        public Element startElement;
        public Element endElement;
        private GameObject linkObject;


        public ButtonLink(Element startElement, Element endElement, Material laserMaterial, ButtonConnectPuzzle parentPuzzle)
        {
            this.startElement = startElement;
            this.endElement = endElement;



            // Each link creates its own GameObject with a LineRenderer. Both end points come from
            // the positions captured when the puzzle was built, not from the buttons' current
            // transforms, so a button that is still animating does not bend the line.
            linkObject = new GameObject("ButtonLink", typeof(LineRenderer));
            LineRenderer lineRenderer = linkObject.GetComponent<LineRenderer>();
            lineRenderer.positionCount = 2;
            lineRenderer.SetPosition(0, parentPuzzle.getOriginalPosition(this.startElement));
            lineRenderer.SetPosition(1, parentPuzzle.getOriginalPosition(this.endElement));
            lineRenderer.startWidth = 0.5f;
            lineRenderer.endWidth = 0.5f;


            lineRenderer.material = laserMaterial;
        }

        /// <summary>
        /// Order does not matter: a link from A to B also connects (B, A). This lets checkSolved
        /// and the toggle in process find a link whatever order the buttons were clicked in.
        /// </summary>
        public bool connects(Element button1, Element button2)
        {
            if ((startElement == button1 && endElement == button2) || (endElement == button1 && startElement == button2))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Only the line object is destroyed; removing the link from the puzzle's list is left to
        /// the caller.
        /// </summary>
        public void destroy()
        {
            UnityEngine.Object.Destroy(linkObject);
        }
    }

    private const bool buttonAnimationOverride = false;
    /// <summary>
    /// A positive speed plays a button's highlight forward; its negation plays the highlight back.
    /// </summary>
    private const float buttonAnimationSpeed = 5f;
    private readonly Element btnReset;
    /// <summary>
    /// Static, so every puzzle shares the material loaded by the most recently built one. load also
    /// draws with it, so a constructor must have run before load.
    /// </summary>
    private static Material buttonLinkMaterial; //to render the line
    private List<ButtonLink> buttonLinks;   //manages the lines

    private Element[] buttons;
    /// <summary>
    /// One row per required link, with columns 0 and 1 holding its two ends; the row count is the
    /// exact number of links a solution must have.
    /// </summary>
    private Element[,] correctButtonPairs;
    /// <summary>
    /// Indexed the same as buttons and filled once in the constructor.
    /// </summary>
    private Vector3[] buttonOriginalPositions;
    /// <summary>
    /// Null whenever no button is waiting for a partner; both process and the Update reset read it.
    /// </summary>
    private Element currentButton;  // saves the button which is clicked first
    private Element animatingButton1;
    private Element animatingButton2;
    private bool solved;


    //save
    public void load(BinaryReader reader)
    {
        // Reads fields in exactly the order save writes them. Arrays are filled in place, so the
        // constructor must already have allocated them at the sizes held in the stream. A count of
        // -1 marks an array that was null when saved, and its contents are skipped.
        int buttonCount = reader.ReadInt32();
        int pairColumns, positionCount, linkCount;
        if (buttonCount != -1)
        {
            for (int index = 0; index < buttonCount; ++index)
                this.buttons[index] = CameraControls.readElement(reader);
        }
        int pairRows = reader.ReadInt32();
        pairColumns = reader.ReadInt32();
        if (pairRows != -1 && pairColumns != -1)
        {
            for (int row = 0; row < this.correctButtonPairs.GetLength(0); ++row)
            {
                for (int column = 0; column < this.correctButtonPairs.GetLength(1); ++column)
                    this.correctButtonPairs[row, column] = CameraControls.readElement(reader);
            }
        }
        positionCount = reader.ReadInt32();
        if (positionCount != -1)
        {
            for (int index = 0; index < positionCount; ++index)
                this.buttonOriginalPositions[index] = UnityUtils.readVector3(reader);
        }


        // The selection and animation fields follow the arrays, then the solved flag, matching the
        // tail of save.
        this.currentButton = CameraControls.readElement(reader);
        this.animatingButton1 = CameraControls.readElement(reader);
        this.animatingButton2 = CameraControls.readElement(reader);
        this.solved = reader.ReadBoolean();


        linkCount = reader.ReadInt32();
        // The link list is rebuilt from the stream: each stored pair creates a fresh ButtonLink,
        // and with it a new line object.
        this.buttonLinks = new List<ButtonConnectPuzzle.ButtonLink>();
        for (int index = 0; index < linkCount; ++index)
        {
            // C# evaluates arguments left to right, so the first element read becomes
            // startElement, matching save, which writes the start before the end.
            ButtonConnectPuzzle.ButtonLink buttonLink = new ButtonConnectPuzzle.ButtonLink(CameraControls.readElement(reader), CameraControls.readElement(reader), ButtonConnectPuzzle.buttonLinkMaterial, this);
            this.buttonLinks.Add(buttonLink);
        }

    }

    //save
    public void save(BinaryWriter writer)
    {
        // Writes a length prefix before each array, or -1 when the array is null, so load can tell
        // an absent array from an empty one. The pair matrix gets two prefixes, rows then columns.
        if (this.buttons == null)
        {
            writer.Write(-1);
        }
        else
        {
            writer.Write(this.buttons.Length);
            for (int index = 0; index < this.buttons.Length; ++index)
                CameraControls.writeElement(writer, this.buttons[index]);
        }
        if (this.correctButtonPairs == null)
        {
            writer.Write(-1);
            writer.Write(-1);
        }
        else
        {
            writer.Write(this.correctButtonPairs.GetLength(0));
            writer.Write(this.correctButtonPairs.GetLength(1));
            for (int row = 0; row < this.correctButtonPairs.GetLength(0); ++row)
            {
                for (int column = 0; column < this.correctButtonPairs.GetLength(1); ++column)
                    CameraControls.writeElement(writer, this.correctButtonPairs[row, column]);
            }
        }
        if (this.buttonOriginalPositions == null)
        {
            writer.Write(-1);
        }
        else
        {
            writer.Write(this.buttonOriginalPositions.Length);
            for (int index = 0; index < this.buttonOriginalPositions.Length; ++index)
                UnityUtils.writeVector3(writer, this.buttonOriginalPositions[index]);
        }



        CameraControls.writeElement(writer, this.currentButton);
        CameraControls.writeElement(writer, this.animatingButton1);
        CameraControls.writeElement(writer, this.animatingButton2);
        writer.Write(this.solved);
        // Links are stored only as their two end elements; load recreates the line objects.
        writer.Write(this.buttonLinks.Count);
        for (int index = 0; index < this.buttonLinks.Count; ++index)
        {
            CameraControls.writeElement(writer, this.buttonLinks[index].startElement);
            CameraControls.writeElement(writer, this.buttonLinks[index].endElement);
        }
    }




    /// <summary>
    /// Captures every button's world position at construction. These positions anchor all link
    /// lines, so the buttons should be in place when the puzzle is built. buttons must not be null,
    /// because its length sizes the position array.
    /// </summary>
    public ButtonConnectPuzzle(Element[] buttons, Element[,] correctButtonPairs, Element btnReset)  //Constructor -  initializes object
    {
        this.correctButtonPairs = correctButtonPairs;
        this.buttons = buttons;

        this.buttonOriginalPositions = new Vector3[buttons.Length];
        for (int i = 0; i < this.buttons.Length; i++)      //saves the original positions and sets the material animation target
        {
            this.buttonOriginalPositions[i] = this.buttons[i].gameObject.transform.position;
            this.buttons[i].animateMaterialTo = 1f;
        }

        ButtonConnectPuzzle.buttonLinkMaterial = UnityEngine.Resources.Load<Material>("LaserPuzzle");
        this.currentButton = null;
        this.solved = false;

        this.buttonLinks = new List<ButtonLink>();
        this.btnReset = btnReset;
    }

    /// <summary>
    /// Only Up and Update events do anything; every other type falls through both checks.
    /// </summary>
    public void process(InteractionEventType type)   //handles all interactions involving buttons
    {
        if (type == InteractionEventType.Up)            // button is clicked and released
        {
            foreach (Element element in this.buttons)     //we check all buttons
            {
                // A button that is still animating ignores the click, so a second tap during an
                // animation neither selects nor links.
                if (element.focused && !element.isAnimating())  // if the button is focused (clicked/interacted)
                {
                    // First button of a pair: its highlight is played forward at
                    // buttonAnimationSpeed, and the button is remembered until a second click.
                    if (this.currentButton == null)             // no previous element is selected to connect
                    {
                        element.unstamp();
                        element.stampNow(buttonAnimationSpeed, 0f, false);
                        if (element.soundCustom != null) AudioPlayer.play(element.soundCustom);
                        this.currentButton = element;
                        /* unstamp() - removes stamp that produce material change (unstamps the element -> gets the material back to original)
                       *  stampNow() - immediate change of the element
                       */
                    }
                    else if (element == this.currentButton)     //element is already selected
                    {
                        // Clicking the selected button again cancels the selection and plays its
                        // highlight back with a negative speed.
                        element.unstamp();
                        element.stampNow(-buttonAnimationSpeed, 0f, false);
                        this.currentButton = null;

                    }
                    else // there is a previously selected element
                    {
                        // A second, different button toggles the link between the pair: an
                        // existing link is removed, otherwise a new one is drawn.
                        bool linkExists = false;
                        foreach (ButtonLink buttonLink in this.buttonLinks)
                        {
                            if (buttonLink.connects(element, this.currentButton))
                            {
                                linkExists = true;
                                buttonLink.destroy();
                                this.buttonLinks.Remove(buttonLink);    //if connected - erase line (toggle) 
                                // Leaving the loop right after Remove is required, because
                                // continuing a foreach over a List after changing it throws.
                                break;
                            }
                        }
                        if (!linkExists)    //draw line between two buttons
                        {
                            // An existing link is removed rather than added again, so this path
                            // never puts two links for the same pair in the list.
                            this.buttonLinks.Add(new ButtonLink(element, this.currentButton, buttonLinkMaterial, this));
                        }
                        element.unstamp();
                        element.stampNow(buttonAnimationSpeed, 0f, false);
                        // Clearing the selection here lets the Update branch return every
                        // highlight to rest once this animation finishes.
                        this.currentButton = null;
                        if (element.soundCustom != null) AudioPlayer.play(element.soundCustom);
                    }
                }
            }
            if (this.btnReset.focused)
            {
                // The reset button's direction depends on its current value: at current 0.8 it
                // plays back with -1, and at 0.2 it plays forward with 1.
                this.btnReset.stampNow(this.btnReset.current > 0.5f ? -1 : 1, 0f, false);

                // Destroys and removes links from the front until the list is empty.
                while (this.buttonLinks.Count > 0)   //reset the connections
                {
                    this.buttonLinks[0].destroy();
                    this.buttonLinks.RemoveAt(0);
                }
            }
            // Recomputed after every Up event, including clicks that hit nothing.
            this.solved = this.checkSolved();
        }

        if (type == InteractionEventType.Update)
        {
            // Runs on every Update: once no button is animating and nothing is selected, every
            // button is played back to rest. As a result, a linking click's highlight lasts only
            // for its own animation.
            if (!this.isAnyButtonAnimating() && this.currentButton == null)
            {
                foreach (Element element in this.buttons)
                {
                    element.unstamp();
                    element.stampNow(-buttonAnimationSpeed, 0f, false);
                }
            }
        }
    }

    public bool isSolved()  //query if the puzzle is solved
    {
        // A solved state is not reported while any button is still animating, so the final click's
        // animation finishes first.
        if (this.isAnyButtonAnimating()) return false;
        return this.solved;
    }

    private bool checkSolved()  //logic of solving the puzzle, 
    {
        // Solved only when the link count equals the number of required pairs and each pair has a
        // matching link in either direction. Example: with 4 pairs and 4 links, one of them wrong,
        // one pair stays unmatched and the result is false. A fifth link fails the count check
        // before any pair is examined.
        int length = this.correctButtonPairs.GetLength(0);
        if (this.buttonLinks.Count == length)
        {
            for (int i = 0; i < length; i++)
            {
                bool isConnected = false;
                foreach (ButtonLink buttonLink in this.buttonLinks)
                {
                    if (buttonLink.connects(this.correctButtonPairs[i, 0], this.correctButtonPairs[i, 1]))
                    {
                        isConnected = true;
                        break;
                    }
                }
                if (!isConnected)
                {
                    return false;
                }
            }
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Counts every drawn link, correct or not.
    /// </summary>
    public int connectedPairCount()  //helper function, method to retrieve count of links
    {
        return this.buttonLinks.Count;
    }

    /// <summary>
    /// Looks the element up by reference in buttons; an element outside this puzzle falls back to
    /// its current transform position.
    /// </summary>
    private Vector3 getOriginalPosition(Element element)    //get the element's original position - for drawing the links
    {
        for (int i = 0; i < this.buttons.Length; i++)
        {
            if (this.buttons[i] == element)
            {
                return this.buttonOriginalPositions[i];
            }
        }
        return element.gameObject.transform.position;
    }

    private bool isAnyButtonAnimating()     //checks if buttons are animating and returns true if they are
    {
        foreach (Element button in this.buttons)
        {
            if (button.isAnimating())
            {
                return true;
            }
        }
        return false;
    }
}
