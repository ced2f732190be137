/*
 * Tracks a grid of toggle buttons and reports when their pressed pattern equals one of the
 * registered solution patterns. The constructor takes the button elements and reads each button's
 * starting state from its material value. RegisterSolution adds target patterns, and Process
 * handles release events by flipping focused, idle buttons and re-checking the pattern. IsSolved
 * also waits for every button animation to finish. save and load share one field order, with a -1
 * dimension pair marking an absent array.
 */
using System.Collections.Generic;
using System.IO;

public class GridInputPuzzle
{
	private const float buttonAnimationSpeed = 5f;

	/// <summary>
	/// Each pattern is indexed [row, column] like buttonPressed, and updateSolved accepts a match
	/// with any one of them.
	/// </summary>
	private List<bool[,]> solutions;

	public bool usable;

	private Element[,] buttons;

	private int width;

	private int height;

	private bool[,] buttonPressed;

	private bool solved;

	/// <summary>
	/// Reads fields in the order save writes them; the dimension pairs are only tested for the -1
	/// marker, and the loops fill the arrays this object already holds.
	/// </summary>
	public void load(BinaryReader reader)
	{
		usable = reader.ReadBoolean();
		int buttonRows = reader.ReadInt32();
		int buttonColumns = reader.ReadInt32();
		if (buttonRows != -1 && buttonColumns != -1)
		{
			for (int i = 0; i < buttons.GetLength(0); i++)
			{
				for (int j = 0; j < buttons.GetLength(1); j++)
				{
					buttons[i, j] = CameraControls.readElement(reader);
				}
			}
		}
		width = reader.ReadInt32();
		height = reader.ReadInt32();
    int pressedRows = reader.ReadInt32();
    int pressedColumns = reader.ReadInt32();
		if (pressedRows != -1 && pressedColumns != -1)
		{
			for (int k = 0; k < buttonPressed.GetLength(0); k++)
			{
				for (int l = 0; l < buttonPressed.GetLength(1); l++)
				{
					buttonPressed[k, l] = reader.ReadBoolean();
				}
			}
		}
		solved = reader.ReadBoolean();
	}

	public void save(BinaryWriter writer)
	{
		writer.Write(usable);
		if (buttons == null)
		{
			writer.Write(-1);
			writer.Write(-1);
		}
		else
		{
			writer.Write(buttons.GetLength(0));
			writer.Write(buttons.GetLength(1));
			for (int i = 0; i < buttons.GetLength(0); i++)
			{
				for (int j = 0; j < buttons.GetLength(1); j++)
				{
					CameraControls.writeElement(writer, buttons[i, j]);
				}
			}
		}
		writer.Write(width);
		writer.Write(height);
		if (buttonPressed == null)
		{
			writer.Write(-1);
			writer.Write(-1);
		}
		else
		{
			writer.Write(buttonPressed.GetLength(0));
			writer.Write(buttonPressed.GetLength(1));
			for (int k = 0; k < buttonPressed.GetLength(0); k++)
			{
				for (int l = 0; l < buttonPressed.GetLength(1); l++)
				{
					writer.Write(buttonPressed[k, l]);
				}
			}
		}
		writer.Write(solved);
	}

	public GridInputPuzzle(Element[,] buttons)
	{
		usable = true;
		solutions = new List<bool[,]>();
		solved = false;
		this.buttons = buttons;
		width = buttons.GetLength(1);
		height = buttons.GetLength(0);
		int lastRow = buttons.GetUpperBound(0);
		int lastColumn = buttons.GetUpperBound(1);
		for (int i = buttons.GetLowerBound(0); i <= lastRow; i++)
		{
			for (int j = buttons.GetLowerBound(1); j <= lastColumn; j++)
			{
				buttons[i, j].animateMaterialTo = 1f;
			}
		}
		// Rows come from dimension 0 and columns from dimension 1, so a 2×3 button array gives
		// height 2, width 3 and a 2×3 pressed grid.
		buttonPressed = new bool[height, width];
		for (int k = 0; k < width; k++)
		{
			for (int l = 0; l < height; l++)
			{
				// A button counts as pressed only when its current value is exactly 1; any other
				// value, including one partway through an animation, reads as unpressed.
				buttonPressed[l, k] = ((buttons[l, k].current != 1f) ? false : true);
			}
		}
	}

	public void RegisterSolution(bool[,] newSolution)
	{
		solutions.Add(newSolution);
	}

	public void Process(InteractionEventType type)
	{
		// Only release events change state, and a solved or unusable puzzle ignores them.
		if (!usable || solved || type != InteractionEventType.Up)
		{
			return;
		}
		bool toggled = false;
		for (int i = 0; i < width; i++)
		{
			for (int j = 0; j < height; j++)
			{
				// A button that is still animating is skipped, so a quick second release can't
				// flip it back mid-motion.
				if (!LevelBase.isAnimating(buttons[j, i]) && buttons[j, i].focused)
				{
					if (!buttonPressed[j, i])
					{
						// A positive speed animates toward pressed; the negative speed in the
						// other branch animates back.
						LevelBase.stampNow(buttons[j, i], buttonAnimationSpeed, 0f, false);
						buttonPressed[j, i] = true;
						toggled = true;
					}
					else
					{
						LevelBase.stampNow(buttons[j, i], -buttonAnimationSpeed, 0f, false);
						buttonPressed[j, i] = false;
						toggled = true;
					}
				}
			}
		}
		// The solution check runs only when some button changed.
		if (toggled)
		{
			updateSolved();
		}
	}

	public bool IsSolved()
	{
		int lastRow = buttons.GetUpperBound(0);
		int lastColumn = buttons.GetUpperBound(1);
		for (int i = buttons.GetLowerBound(0); i <= lastRow; i++)
		{
			for (int j = buttons.GetLowerBound(1); j <= lastColumn; j++)
			{
				// A logically solved grid still reports unsolved until every button has finished
				// animating.
				if (LevelBase.isAnimating(buttons[i, j]))
				{
					return false;
				}
			}
		}
		return solved;
	}

	private void updateSolved()
	{
		foreach (bool[,] solution in solutions)
		{
			if (checkSolution(solution))
			{
				// The first matching pattern ends the search; with no registered solutions, solved
				// stays false.
				solved = true;
				return;
			}
		}
		solved = false;
	}

	private bool checkSolution(bool[,] solution)
	{
		for (int i = 0; i < width; i++)
		{
			for (int j = 0; j < height; j++)
			{
				// Each solution must be at least height by width, and every cell must match: a
				// true entry requires that button to be pressed, a false entry requires it to be
				// released.
				if (solution[j, i] != buttonPressed[j, i])
				{
					return false;
				}
			}
		}
		return true;
	}
}
