/*
 * Runs a grid puzzle of rotating elements driven by buttons, each of which turns a whole row or
 * column. The constructor turns the button layout into RotButton coordinate lists. On Up events,
 * process steps each affected cell's target hotspot index. On Update events, it eases each
 * element's current toward that hotspot's position. isSolved compares the elements with
 * targetCurrents and latches alreadySolved, after which presses are ignored; save and load stream
 * the grids and the latch in one fixed order.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class JoinedRotationPuzzle
{
    /// <summary>
    /// Normal and Inverse differ only in which way a press steps the cell. None has value 2, so the
    /// checks of grid &amp; None against 0 skip those cells in both animation and the solve check.
    /// </summary>
    public enum RotationGrid
    {
        Normal = 0,
        Inverse = 1,
        None = 2
    }

    /// <summary>
    /// One entry per button, built in the constructor; process scans every entry on each Up event.
    /// </summary>
    private List<RotButton> rotButtons;
    private Hotspot[] hotspot4;
    private RotationGrid[][] grid;
    private Element[][] objects;
    private float[][] targetCurrents;
    /// <summary>
    /// Per-cell index into hotspot4, changed only by presses or by load.
    /// </summary>
    private int[][] targetHotspots;
    private bool alreadySolved;

    /// <summary>
    /// Each pair elementsX[k], elementsY[k] gives the k-th cell the button moves, as [x][y] indices
    /// into grid and objects. Byte storage limits these indices to 255.
    /// </summary>
    private struct RotButton
    {
        public Element button;
        public byte[] elementsX;
        public byte[] elementsY;
        /// <summary>
        /// True adds one to the parity computed in process, which flips the step direction.
        /// </summary>
        public bool cloclwise;

        public RotButton(Element button, byte[] elementsX, byte[] elementsY, bool cloclwise)
        {
            this.button = button;
            this.elementsX = elementsX;
            this.elementsY = elementsY;
            this.cloclwise = cloclwise;
        }
    }

    public void load(BinaryReader reader)
    {
        // Each section starts with the outer length written by save, or -1 for null. The length is
        // only compared with -1. Values are read into the existing arrays at their current sizes,
        // so the instance must already have the saved dimensions, and sections must come in save's
        // order.
        if (reader.ReadInt32() != -1)
        {
            for (int i = 0; i < grid.Length; i++)
            {
                for (int j = 0; j < grid[i].Length; j++)
                {
                    grid[i][j] = (RotationGrid)reader.ReadInt32();
                }
            }
        }

        if(reader.ReadInt32() != -1)
        {
            for (int i = 0; i < objects.Length; i++)
            {
                for (int j = 0; j < objects[i].Length; j++)
                {
                    objects[i][j] = CameraControls.readElement(reader);
                }
            }
        }

        if (reader.ReadInt32() != -1)
        {
            for (int i = 0; i < targetCurrents.Length; i++)
            {
                for (int j = 0; j < targetCurrents[i].Length; j++)
                {
                    targetCurrents[i][j] = reader.ReadSingle();
                }
            }
        }

        if (reader.ReadInt32() != -1)
        {
            for (int i = 0; i < targetHotspots.Length; i++)
            {
                for (int j = 0; j < targetHotspots[i].Length; j++)
                {
                    targetHotspots[i][j] = reader.ReadInt32();
                }
            }
        }

        alreadySolved = reader.ReadBoolean();
    }

    public void save(BinaryWriter writer)
    {
        // A null array is written as -1 so that load skips the section; otherwise every entry is
        // written row by row after the outer length.
        if (grid == null)
        {
            writer.Write(-1);
        }
        else
        {
            writer.Write(grid.Length);
            for (int i = 0; i < grid.Length; i++)
            {
                for (int j = 0; j < grid[i].Length; j++)
                {
                    writer.Write((int)grid[i][j]);
                }
            }
        }

        if (objects == null)
        {
            writer.Write(-1);
        }
        else
        {
            writer.Write(objects.Length);
            for (int i = 0; i < objects.Length; i++)
            {
                for (int j = 0; j < objects[i].Length; j++)
                {
                    CameraControls.writeElement(writer, objects[i][j]);
                }
            }
        }

        if (targetCurrents == null)
        {
            writer.Write(-1);
        }
        else
        {
            writer.Write(targetCurrents.Length);
            for (int i = 0; i < targetCurrents.Length; i++)
            {
                for (int j = 0; j < targetCurrents[i].Length; j++)
                {
                    writer.Write(targetCurrents[i][j]);
                }
            }
        }

        if (targetHotspots == null)
        {
            writer.Write(-1);
        }
        else
        {
            writer.Write(targetHotspots.Length);
            for (int i = 0; i < targetHotspots.Length; i++)
            {
                for (int j = 0; j < targetHotspots[i].Length; j++)
                {
                    writer.Write(targetHotspots[i][j]);
                }
            }
        }

        // The latch is written last, matching the read at the end of load.
        writer.Write(alreadySolved);
    }

    public JoinedRotationPuzzle(RotationGrid[][] grid, Element[][] objects, Element[][] buttons, float[][] targetCurrents)
    {
        hotspot4 = LevelBase.regularHotspots(4);
        this.grid = grid;
        this.objects = objects;
        this.targetCurrents = targetCurrents;
        rotButtons = new List<RotButton>();
        // In the first button row, button i moves element i of every row (objects[j][i] for each
        // j) clockwise. Each row therefore needs at least buttons[0].Length elements.
        for (int i = 0; i < buttons[0].Length; i++)
        {
            byte[] elementsX = new byte[objects.Length];
            byte[] elementsY = new byte[objects.Length];
            for (byte j = 0; j < objects.Length; j++)
            {
                elementsX[j] = j;
                elementsY[j] = (byte)i;
            }
            RotButton rotButton = new RotButton(buttons[0][i], elementsX, elementsY, true);
            rotButtons.Add(rotButton);
        }
        // In each row between the first and last, button j of row i moves every element of
        // objects[i - 1]. It turns clockwise when j is odd and counterclockwise when j is even.
        for (int i = 1; i < buttons.Length - 1; i++)
        {
            for (int j = 0; j < buttons[i].Length; j++)
            {
                byte[] elementsX = new byte[objects[i - 1].Length];
                byte[] elementsY = new byte[objects[i - 1].Length];
                for (byte k = 0; k < objects[i - 1].Length; k++)
                {
                    elementsX[k] = (byte)(i - 1);
                    elementsY[k] = k;
                }
                RotButton rotButton = new RotButton(buttons[i][j], elementsX, elementsY, j % 2 == 1);
                rotButtons.Add(rotButton);
            }
        }
        // The last row repeats the first row's column pattern with cloclwise false, so its buttons
        // turn the same cells the other way.
        for (int i = 0; i < buttons[buttons.Length - 1].Length; i++)
        {
            byte[] elementsX = new byte[objects.Length];
            byte[] elementsY = new byte[objects.Length];
            for (byte j = 0; j < objects.Length; j++)
            {
                elementsX[j] = j;
                elementsY[j] = (byte)i;
            }
            RotButton rotButton = new RotButton(buttons[buttons.Length - 1][i], elementsX, elementsY, false);
            rotButtons.Add(rotButton);
        }
        // Every target starts at hotspot index 0.
        targetHotspots = new int[objects.Length][];
        for (int i = 0; i < objects.Length; i++)
        {
            targetHotspots[i] = new int[objects[i].Length];
        }
        alreadySolved = false;
    }

    public void process(InteractionEventType type)
    {
        if(type == InteractionEventType.Up)
        {
            if (alreadySolved)
            {
                return;
            }
            for (int i = 0; i < rotButtons.Count; i++)
            {
                if (rotButtons[i].button.focused)
                {
                    // Stamps the pressed button with -1 when its current is above 0.5, and with 1
                    // otherwise.
                    LevelBase.stampNow(rotButtons[i].button, rotButtons[i].button.current > 0.5f ? -1 : 1);
                    for (int j = 0; j < rotButtons[i].elementsX.Length; j++)
                    {
                        int x = rotButtons[i].elementsX[j];
                        int y = rotButtons[i].elementsY[j];
                        // Parity counts the clockwise flag plus an Inverse cell. Odd parity steps
                        // the target up and even parity steps it down, so Inverse cells turn
                        // opposite to the button's direction.
                        int parity = 0;
                        if (rotButtons[i].cloclwise)
                            parity++;
                        if (grid[x][y] == RotationGrid.Inverse)
                            parity++;

                        int targetHotspot = parity % 2 == 1 ? targetHotspots[x][y] + 1 : targetHotspots[x][y] - 1;
                        // Mathf.Repeat wraps over hotspot4.Length - 1. With four hotspots,
                        // stepping down from 0 gives -1, which wraps to 2.
                        targetHotspots[x][y] = (int)Mathf.Repeat(targetHotspot, hotspot4.Length - 1);
                    }
                }
            }
        }

        if(type == InteractionEventType.Update)
        {
            for (int i = 0; i < objects.Length; i++)
            {
                for (int j = 0; j < objects[i].Length; j++)
                {
                    if ((grid[i][j] & RotationGrid.None) == 0)
                    {
                        float current = objects[i][j].current;
                        float difference = hotspot4[targetHotspots[i][j]].position - current;
                        if(Mathf.Abs(difference) > 0.001f)
                        {
                            // Takes the short way round the unit range. With target 0.9 and
                            // current 0.1, the difference 0.8 becomes -0.2.
                            if (Mathf.Abs(difference) >= 0.5f)
                                difference += difference > 0 ? -1 : 1;
                            // Each step is clamped to 0.5 * LevelTime.deltaTime, and the result is
                            // wrapped back into [0, 1).
                            LevelBase.stateSet(objects[i][j], Mathf.Repeat(objects[i][j].current + Mathf.Clamp(difference, -0.5f * LevelTime.deltaTime, 0.5f * LevelTime.deltaTime), 1), true);
                        }
                        else
                        {
                            // Within 0.001 of the target, the element is snapped exactly to the
                            // hotspot position so it settles there.
                            LevelBase.stateSet(objects[i][j], hotspot4[targetHotspots[i][j]].position, true);
                        }
                    }
                }
            }
        }
    }

    public bool isSolved()
    {
        // Once solved, the result is latched, so later movement cannot unsolve it and process
        // ignores further presses.
        if (alreadySolved)
        {
            return true;
        }
        for(int i = 0; i < objects.Length; i++)
        {
            for(int j = 0; j < objects[i].Length; j++)
            {
                if((grid[i][j] & RotationGrid.None) == 0)
                {
                    // Cells marked None are not checked. Every other cell must be within 0.01 of
                    // its targetCurrents value according to LevelBase.closeEnough.
                    if (!LevelBase.closeEnough(objects[i][j].current, targetCurrents[i][j], 0.01f))
                        return false;
                }
            }
        }
        alreadySolved = true;
        return true;
    }
}
