/*
 * Runs a puzzle of toggle buttons and groups of lamps: each group lights as many lamps as there
 * are selected buttons near its midpoint, and the puzzle is solved when every group's count equals
 * its registered target. The constructor wires the elements and computes the midpoints, and
 * registerSolution supplies the targets that process reads on Update. process toggles buttons on
 * release, rebuilds adjacency and relights the lamps. save and load mirror each other's field
 * order.
 */
using System.Collections.Generic;
using System;
using System.IO;

using UnityEngine;


public class MinePuzzle
{
	/// <summary>
	/// For each light group, the indices of selected buttons near its midpoint; rebuilt on each Up
	/// event.
	/// </summary>
	private List<int>[] adjacents;

	private Element[] buttons;

	private Element[][] lights;

	/// <summary>
	/// Average lamp position per group, the point button distances are measured from.
	/// </summary>
	private Vector3[] lightsMid;

	private bool[] selections;

	/// <summary>
	/// Target adjacent-button count per light group, indexed like lights.
	/// </summary>
	private int[] solutions;
	
	public bool solved;

	public bool animating;

	private float distAdjMin;

	/// <summary>
	/// Writes into arrays that already exist, so their sizes must match the stored ones. For
	/// lights, the stored outer count is only checked against -1, and the existing jagged shape
	/// decides how many elements are read. adjacents alone is rebuilt as new lists from the stored
	/// counts.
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
		if (reader.ReadInt32() != -1)
		{
			for (int j = 0; j < this.lights.Length; j++)
			{
				for (int k = 0; k < this.lights[j].Length; k++)
				{
					this.lights[j][k] = CameraControls.readElement(reader);
				}
			}
		}
		int midCount = reader.ReadInt32();
		if (midCount != -1)
		{
			for (int l = 0; l < midCount; l++)
			{
				this.lightsMid[l] = UnityUtils.readVector3(reader);
			}
		}
		int selectionCount = reader.ReadInt32();
		if (selectionCount != -1)
		{
			for (int m = 0; m < selectionCount; m++)
			{
				this.selections[m] = reader.ReadBoolean();
			}
		}
		// Filled in place, so registerSolution must already have supplied an array at least this
		// long.
		int solutionCount = reader.ReadInt32();
		if (solutionCount != -1)
		{
			for (int n = 0; n < solutionCount; n++)
			{
				this.solutions[n] = reader.ReadInt32();
			}
		}
		this.solved = reader.ReadBoolean();
		this.animating = reader.ReadBoolean();
		this.distAdjMin = reader.ReadSingle();
		int groupCount = reader.ReadInt32();
		Debug.Log("L " + groupCount);
		this.adjacents = new List<int>[groupCount];
		for (int g = 0; g < groupCount; g++)
		{
			int adjacentCount = reader.ReadInt32();
			Debug.Log("L2 " + adjacentCount);
			this.adjacents[g] = new List<int>();
			for (int b = 0; b < adjacentCount; b++)
			{
				this.adjacents[g].Add(reader.ReadInt32());
			}
		}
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
		if (this.lights == null)
		{
			writer.Write(-1);
		}
		else
		{
			// Only the outer length is written, then every lamp flattened, so load depends on the
			// same jagged shape.
			writer.Write(this.lights.Length);
			for (int j = 0; j < this.lights.Length; j++)
			{
				for (int k = 0; k < this.lights[j].Length; k++)
				{
					CameraControls.writeElement(writer, this.lights[j][k]);
				}
			}
		}
		if (this.lightsMid == null)
		{
			writer.Write(-1);
		}
		else
		{
			writer.Write(this.lightsMid.Length);
			for (int l = 0; l < this.lightsMid.Length; l++)
			{
				UnityUtils.writeVector3(writer, this.lightsMid[l]);
			}
		}
		if (this.selections == null)
		{
			writer.Write(-1);
		}
		else
		{
			writer.Write(this.selections.Length);
			for (int m = 0; m < this.selections.Length; m++)
			{
				writer.Write(this.selections[m]);
			}
		}
		if (this.solutions == null)
		{
			writer.Write(-1);
		}
		else
		{
			writer.Write(this.solutions.Length);
			for (int n = 0; n < this.solutions.Length; n++)
			{
				writer.Write(this.solutions[n]);
			}
		}
		writer.Write(this.solved);
		writer.Write(this.animating);
		writer.Write(this.distAdjMin);
		// adjacents gets no -1 marker, so it must be non-null; the constructor always creates it.
		writer.Write(this.adjacents.Length);
		Debug.Log("WL " + this.adjacents.Length);
		for (int g = 0; g < this.adjacents.Length; g++)
		{
			writer.Write(this.adjacents[g].Count);
			Debug.Log("WL2 " + this.adjacents[g].Count);
			for (int b = 0; b < this.adjacents[g].Count; b++)
			{
				writer.Write(this.adjacents[g][b]);
			}
		}
	}

	/// <summary>
	/// Keeps buttons and lights by reference and starts with nothing selected and one empty
	/// adjacency list per group; solutions stays unset until registerSolution.
	/// </summary>
	public MinePuzzle(Element[] buttons, Element[][] lights, float distAdjMin)
	{
		this.buttons = buttons;
		this.lights = lights;
		this.solved = false;
		this.animating = false;
		this.distAdjMin = distAdjMin;
		this.lightsMid = new Vector3[lights.Length];
		this.adjacents = new List<int>[lights.Length];
		this.selections = new bool[buttons.Length];
		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i].animateMaterialTo = 1f;
		}
		for (int j = 0; j < lights.Length; j++)
		{
			for (int k = 0; k < lights[j].Length; k++)
			{
				lights[j][k].animateMaterialTo = 2f;
			}
		}
		for (int l = 0; l < lights.Length; l++)
		{
			Vector3 sum = Vector3.zero;
			for (int m = 0; m < lights[l].Length; m++)
			{
				sum += lights[l][m].gameObject.transform.position;
			}
			// A group with several lamps uses their average position; with one lamp the sum is
			// that lamp's position, and with none it stays Vector3.zero.
			if (lights[l].Length >= 2)
			{
				this.lightsMid[l] = sum / (float)lights[l].Length;
			}
			else
			{
				this.lightsMid[l] = sum;
			}
		}
		for (int n = 0; n < lights.Length; n++)
		{
			this.adjacents[n] = new List<int>();
		}
	}

	public void process(InteractionEventType type)
	{
		// Once solved, every event is ignored and the state stays frozen.
		if (this.solved)
		{
			return;
		}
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
					// Releasing on a focused button flips its selection and stamps it +2 when
					// selected or -2 when cleared.
					this.selections[j] = !this.selections[j];
					if (this.selections[j])
					{
						LevelBase.stampNow(this.buttons[j], 2f, 0f, false);
					}
					else
					{
						LevelBase.stampNow(this.buttons[j], -2f, 0f, false);
					}
				}
			}
			for (int k = 0; k < this.lights.Length; k++)
			{
				this.adjacents[k].Clear();
			}
			for (int l = 0; l < this.lights.Length; l++)
			{
				for (int m = 0; m < this.buttons.Length; m++)
				{
					if (this.selections[m])
					{
						Vector3 offset = this.buttons[m].gameObject.transform.position - this.lightsMid[l];
						// A selected button counts for a group when its distance to the midpoint
						// is below distAdjMin, or when closeEnough accepts it against distAdjMin
						// with tolerance 1. One button may count for several groups.
						if (LevelBase.closeEnough(offset.magnitude, this.distAdjMin, 1f) || offset.magnitude < this.distAdjMin)
						{
							this.adjacents[l].Add(m);
						}
					}
				}
			}
			for (int n = 0; n < this.lights.Length; n++)
			{
				for (int lamp = 0; lamp < this.lights[n].Length; lamp++)
				{
					// Lights the first count lamps of a group unless the count exceeds the group's
					// lamp total, in which case all go dark: with 3 lamps, 2 adjacent buttons
					// light lamps 0 and 1, and 4 light none.
					if (lamp < this.adjacents[n].Count && this.lights[n].Length >= this.adjacents[n].Count)
					{
						LevelBase.stampNow(this.lights[n][lamp], 2f, 0f, false);
					}
					else
					{
						LevelBase.stampNow(this.lights[n][lamp], -2f, 0f, false);
					}
				}
			}
		}
		if (type == InteractionEventType.Update && !this.animating)
		{
			// Checked on each Update while no button animates: solved only when every group's
			// adjacent count equals its target, which needs one solutions entry per group.
			this.solved = true;
			for (int g = 0; g < this.lights.Length; g++)
			{
				if (this.adjacents[g].Count != this.solutions[g])
				{
					this.solved = false;
				}
			}
		}
	}

	/// <summary>
	/// Stores the array by reference; it must be set before process reaches an idle Update.
	/// </summary>
	public void registerSolution(int[] solutions)
	{
		this.solutions = solutions;
	}
}
