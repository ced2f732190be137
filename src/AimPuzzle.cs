/*
 * Runs a puzzle in which draggable rotators aim at capsules, and fills each capsule by how many
 * rotators point at it. process is called once per interaction event: it turns focused rotators on
 * press or drag end, and on Update it counts aims, drives each capsule toward its count over its
 * height, and marks the puzzle solved once all capsules settle nearly full. save and load write
 * and read the same fields in the same order, so the two must change together.
 */
using System.IO;

using UnityEngine;


public class AimPuzzle
{
	private Element[] rotators;

	private Element[] capsules;

	/// <summary>
	/// How many rotators each capsule needs; process divides focusCount by this to get the
	/// capsule's fill target.
	/// </summary>
	private int[] capsulesHeight;

	/// <summary>
	/// Rotators currently aimed at each capsule, reset to zero on every Update event.
	/// </summary>
	private int[] focusCount;
	
	public bool solved;

	public bool animating;

	/// <summary>
	/// True when every rotator aims at some height-2 capsule, or when no capsule has height 2 at
	/// all.
	/// </summary>
	public bool allPointedAtTwos;
	
	/// <summary>
	/// Fills the arrays the constructor already allocated instead of creating new ones, so each
	/// must be at least as long as its stored count; a stored -1 (a null array at save time) leaves
	/// the current array untouched.
	/// </summary>
	public void load(BinaryReader reader)
	{
		int rotatorCount = reader.ReadInt32();
		if (rotatorCount != -1)
		{
			for (int i = 0; i < rotatorCount; i++)
			{
				this.rotators[i] = CameraControls.readElement(reader);
			}
		}
		int capsuleCount = reader.ReadInt32();
		if (capsuleCount != -1)
		{
			for (int j = 0; j < capsuleCount; j++)
			{
				this.capsules[j] = CameraControls.readElement(reader);
			}
		}
		int heightCount = reader.ReadInt32();
		if (heightCount != -1)
		{
			for (int k = 0; k < heightCount; k++)
			{
				this.capsulesHeight[k] = reader.ReadInt32();
			}
		}
		int focusCountLength = reader.ReadInt32();
		if (focusCountLength != -1)
		{
			for (int l = 0; l < focusCountLength; l++)
			{
				this.focusCount[l] = reader.ReadInt32();
			}
		}
		this.solved = reader.ReadBoolean();
		this.animating = reader.ReadBoolean();
		this.allPointedAtTwos = reader.ReadBoolean();
	}

	/// <summary>
	/// Each array is written as its length then its items, or -1 alone when null, followed by the
	/// three flags; load reads back in exactly this order.
	/// </summary>
	public void save(BinaryWriter writer)
	{
		if (this.rotators == null)
		{
			writer.Write(-1);
		}
		else
		{
			writer.Write(this.rotators.Length);
			for (int i = 0; i < this.rotators.Length; i++)
			{
				CameraControls.writeElement(writer, this.rotators[i]);
			}
		}
		if (this.capsules == null)
		{
			writer.Write(-1);
		}
		else
		{
			writer.Write(this.capsules.Length);
			for (int j = 0; j < this.capsules.Length; j++)
			{
				CameraControls.writeElement(writer, this.capsules[j]);
			}
		}
		if (this.capsulesHeight == null)
		{
			writer.Write(-1);
		}
		else
		{
			writer.Write(this.capsulesHeight.Length);
			for (int k = 0; k < this.capsulesHeight.Length; k++)
			{
				writer.Write(this.capsulesHeight[k]);
			}
		}
		if (this.focusCount == null)
		{
			writer.Write(-1);
		}
		else
		{
			writer.Write(this.focusCount.Length);
			for (int l = 0; l < this.focusCount.Length; l++)
			{
				writer.Write(this.focusCount[l]);
			}
		}
		writer.Write(this.solved);
		writer.Write(this.animating);
		writer.Write(this.allPointedAtTwos);
	}

	/// <summary>
	/// Keeps the given arrays by reference and sizes focusCount to the capsules; every rotator is
	/// set to drag priority with repeat mode.
	/// </summary>
	public AimPuzzle(Element[] rotators, Element[] capsules, int[] capsulesHeight)
	{
		this.rotators = rotators;
		this.capsules = capsules;
		this.capsulesHeight = capsulesHeight;
		this.focusCount = new int[capsules.Length];
		for (int i = 0; i < rotators.Length; i++)
		{
			rotators[i].dragPriority = true;
			rotators[i].repeatMode = RepeatMode.Repeat;
		}
	}

	public void process(InteractionEventType type)
	{
		// Recomputed from scratch on each call: true while any capsule is still animating.
		this.animating = false;
		for (int i = 0; i < this.capsules.Length; i++)
		{
			if (LevelBase.isAnimating(this.capsules[i]))
			{
				this.animating = true;
			}
		}
		if (type == InteractionEventType.Down || type == InteractionEventType.DragEnd)
		{
			for (int j = 0; j < this.rotators.Length; j++)
			{
				if (this.rotators[j].focused)
				{
					// The rotator's state is shifted by half the rotation the drag returns, and
					// animating is then forced true for this call.
					float turned = LevelBase.dragRotate(type, this.rotators[j], false, 1.8f, 10f);
					LevelBase.stateOffset(this.rotators[j], turned * 0.5f, true);
				}
			}
			this.animating = true;
		}
		if (type == InteractionEventType.Update)
		{
			for (int k = 0; k < this.capsules.Length; k++)
			{
				this.focusCount[k] = 0;
			}
			this.allPointedAtTwos = true;
			for (int l = 0; l < this.rotators.Length; l++)
			{
				bool hitsHeightTwo = false;
				for (int m = 0; m < this.capsules.Length; m++)
				{
					// The capsule direction is flattened onto the rotator's turning plane (normal
					// is its forward axis) and normalized, so the dot with its left axis (-right)
					// is the cosine of the aim error; above 0.987 means within about 9 degrees.
					Vector3 toCapsule = Vector3.ProjectOnPlane(this.capsules[m].gameObject.transform.position - this.rotators[l].gameObject.transform.position, this.rotators[l].gameObject.transform.forward).normalized;
					float alignment = Vector3.Dot(toCapsule, -this.rotators[l].gameObject.transform.right);
					Debug.DrawRay(this.rotators[l].gameObject.transform.position, toCapsule * 1.5f, Color.blue);
					Debug.DrawRay(this.rotators[l].gameObject.transform.position, -this.rotators[l].gameObject.transform.right * 1.5f, Color.magenta);
					if (alignment > 0.987f)
					{
						this.focusCount[m]++;
						if (this.capsulesHeight[m] == 2)
						{
							hitsHeightTwo = true;
						}
					}
				}
				// One rotator that hits no height-2 capsule clears the flag for the whole pass.
				this.allPointedAtTwos &= hitsHeightTwo;
			}
			bool anyHeightTwo = false;
			for (int n = 0; n < this.capsules.Length; n++)
			{
				// Fill target is aimed rotators over height: a height-2 capsule with one rotator
				// aimed heads toward 0.5, and with two toward 1.
				LevelBase.stateTowards(this.capsules[n], (float)this.focusCount[n] / (float)this.capsulesHeight[n], 1f, true, false);
				if (this.capsulesHeight[n] == 2)
				{
					anyHeightTwo = true;
				}
			}
			// With no height-2 capsule present the flag is forced true.
			this.allPointedAtTwos = (this.allPointedAtTwos || !anyHeightTwo);
			if (!this.animating)
			{
				// Solved once every capsule's committed value reaches 0.95 while nothing animates;
				// nothing here ever clears it again.
				bool allFilled = true;
				for (int c = 0; c < this.capsules.Length; c++)
				{
					if (this.capsules[c].commited < 0.95f)
					{
						allFilled = false;
					}
				}
				if (allFilled && !this.solved)
				{
					this.solved = true;
				}
			}
		}
	}
}
