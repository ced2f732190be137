/*
 * Runs a toggle puzzle in which pressing a button flips its own selected state and the states of
 * the buttons listed for it in an adjacency table. The puzzle counts as solved once every button
 * is selected and none is still animating. process handles input events, toggleButton keeps each
 * button's selection and its stamped animation in step, and load and save persist the full state.
 */
using System.IO;

public class ButtonAdjacencyPuzzle
{
	/// <summary>
	/// Every button starts unselected. registerSolution must supply the adjacency table before
	/// process handles an Up on a focused button, because process indexes adjacents.
	/// </summary>
	public ButtonAdjacencyPuzzle(Element[] buttons, Element resetBtn)
	{
		this.buttons = buttons;
		this.resetBtn = resetBtn;
		this.selections = new bool[buttons.Length];
		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i].animateMaterialTo = 4f;
			this.selections[i] = false;
		}
	}

	/// <summary>
	/// Fields are read in the same order that save writes them. A count of -1 marks an array that
	/// was null when saved, and its entries are then skipped.
	/// </summary>
	public void load(BinaryReader reader)
	{
		int buttonCount = reader.ReadInt32();
		if (buttonCount != -1)
		{
			for (int i = 0; i < buttonCount; i++)
			{
				this.buttons[i] = CameraControls.readElement(reader);
			}
		}
		this.resetBtn = CameraControls.readElement(reader);
		int adjacentsCount = reader.ReadInt32();
		if (adjacentsCount != -1)
		{
			// The rows are filled using the shape of the already registered table, so
			// registerSolution must run before load.
			for (int j = 0; j < this.adjacents.Length; j++)
			{
				for (int k = 0; k < this.adjacents[j].Length; k++)
				{
					this.adjacents[j][k] = reader.ReadInt32();
				}
			}
		}
		int selectionCount = reader.ReadInt32();
		if (selectionCount != -1)
		{
			for (int l = 0; l < selectionCount; l++)
			{
				this.selections[l] = reader.ReadBoolean();
			}
		}
		this.animating = reader.ReadBoolean();
		this.solved = reader.ReadBoolean();
	}

	public void save(BinaryWriter writer)
	{
		if (this.buttons == null)
		{
			writer.Write(-1);
		}
		else
		{
			writer.Write(this.buttons.Length);
			for (int i = 0; i < this.buttons.Length; i++)
			{
				CameraControls.writeElement(writer, this.buttons[i]);
			}
		}
		CameraControls.writeElement(writer, this.resetBtn);
		if (this.adjacents == null)
		{
			writer.Write(-1);
		}
		else
		{
			writer.Write(this.adjacents.Length);
			for (int j = 0; j < this.adjacents.Length; j++)
			{
				for (int k = 0; k < this.adjacents[j].Length; k++)
				{
					writer.Write(this.adjacents[j][k]);
				}
			}
		}
		if (this.selections == null)
		{
			writer.Write(-1);
		}
		else
		{
			writer.Write(this.selections.Length);
			for (int l = 0; l < this.selections.Length; l++)
			{
				writer.Write(this.selections[l]);
			}
		}
		writer.Write(this.animating);
		writer.Write(this.solved);
	}

	public void process(InteractionEventType type)
	{
		if (this.solved)
		{
			return;
		}
		// animating is recomputed on every event and becomes true if any button is still
		// mid-animation.
		this.animating = false;
		for (int i = 0; i < this.buttons.Length; i++)
		{
			if (LevelBase.isAnimating(this.buttons[i]))
			{
				this.animating = true;
			}
		}
		if (type == InteractionEventType.Up)
		{
			for (int j = 0; j < this.buttons.Length; j++)
			{
				if (this.buttons[j].focused)
				{
					if (this.buttons[j].soundCustom != null)
					{
						AudioPlayer.play(this.buttons[j].soundCustom);
					}
					this.toggleButton(j);
					// For example, if adjacents[0] is {1, 3}, pressing button 0 toggles buttons 0,
					// 1 and 3. An index listed twice is toggled twice, which cancels out.
					for (int k = 0; k < this.adjacents[j].Length; k++)
					{
						this.toggleButton(this.adjacents[j][k]);
					}
				}
			}
			if (this.resetBtn.focused)
			{
				// The reset button animates toward the opposite end: a current of 0.8 gives -1,
				// and 0.2 gives 1.
				int direction = (this.resetBtn.current > 0.5f) ? -1 : 1;
				LevelBase.stampNow(this.resetBtn, (float)direction, 0f, false);
				for (int l = 0; l < this.selections.Length; l++)
				{
					this.selections[l] = false;
					LevelBase.unstamp(this.buttons[l]);
					LevelBase.stampNow(this.buttons[l], -1f, 0f, false);
				}
			}
		}
		// Solving is checked only on Update while nothing animates, so the last toggle finishes
		// before the early return at the top freezes the puzzle.
		if (type == InteractionEventType.Update && !this.animating)
		{
			this.solved = true;
			for (int m = 0; m < this.selections.Length; m++)
			{
				if (!this.selections[m])
				{
					this.solved = false;
				}
			}
		}
	}

	public void registerSolution(int[][] adjacents)
	{
		this.adjacents = adjacents;
	}

	/// <summary>
	/// Selected buttons are stamped toward 1 and unselected buttons toward -1, after any pending
	/// stamp is cleared.
	/// </summary>
	private void toggleButton(int index)
	{
		this.selections[index] = !this.selections[index];
		if (this.selections[index])
		{
			LevelBase.unstamp(this.buttons[index]);
			LevelBase.stampNow(this.buttons[index], 1f, 0f, false);
		}
		else
		{
			LevelBase.unstamp(this.buttons[index]);
			LevelBase.stampNow(this.buttons[index], -1f, 0f, false);
		}
	}

	private Element[] buttons;

	private Element resetBtn;

	private int[][] adjacents;

	private bool[] selections;

	public bool animating;

	public bool solved;
}
