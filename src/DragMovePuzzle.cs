/*
 * Runs a sliding-block puzzle on a grid. A slider element is dragged along one axis at a time
 * through cells marked Empty, and parking it exactly on a configured cell stamps a set of elements
 * and opens blocker cells. The constructor copies each cell's local position from scene elements.
 * process is then fed interaction events and uses CameraControls.differenceFrame to move the
 * slider, track its current cell, switch between horizontal and vertical tracks, play or pause its
 * sound, and ease it back to its cell when released. isSolved checks whether every activated
 * element has reached 0.95, and save and load stream the state in a fixed field order.
 */
using System.IO;
using UnityEngine;

public class DragMovePuzzle
{
	/// <summary>
	/// Fills the arrays the constructor already built, looping over their existing lengths. For the
	/// layout and positions the stored length is only compared with -1; for activations it is the
	/// count of entries loaded in place. The object must therefore have the shape that was saved,
	/// and fields must be read in exactly the order save writes them.
	/// </summary>
	public void load(BinaryReader reader)
	{
		if (reader.ReadInt32() != -1)
		{
			for (int i = 0; i < this.puzzleLayout.Length; i++)
			{
				for (int j = 0; j < this.puzzleLayout[i].Length; j++)
				{
					this.puzzleLayout[i][j] = (DragMovePuzzle.GridMark)reader.ReadInt32();
				}
			}
		}
		this.slider = CameraControls.readElement(reader);
		if (reader.ReadInt32() != -1)
		{
			for (int k = 0; k < this.positions.Length; k++)
			{
				for (int l = 0; l < this.positions[k].Length; l++)
				{
					this.positions[k][l] = UnityUtils.readVector3(reader);
				}
			}
		}
		int activationCount = reader.ReadInt32();
		if (activationCount != -1)
		{
			for (int m = 0; m < activationCount; m++)
			{
				// Calling load through the array element runs it on the stored struct itself, not
				// on a copy, so the loaded values stay in the array.
				this.activations[m].load(reader);
			}
		}
		this.sliderX = reader.ReadInt32();
		this.sliderY = reader.ReadInt32();
		this.targetX = reader.ReadInt32();
		this.targetY = reader.ReadInt32();
		this.state = (DragMovePuzzle.SliderState)reader.ReadInt32();
		this.usable = reader.ReadBoolean();
		this.dragSpeed = reader.ReadSingle();
		this.sliderLastFramePos = UnityUtils.readVector3(reader);
		this.sliderStandingStillFor = reader.ReadSingle();
	}

	/// <summary>
	/// Writes -1 for a null array, otherwise its outer length followed by every element row by row;
	/// inner lengths are not written.
	/// </summary>
	public void save(BinaryWriter writer)
	{
		if (this.puzzleLayout == null)
		{
			writer.Write(-1);
		}
		else
		{
			writer.Write(this.puzzleLayout.Length);
			for (int i = 0; i < this.puzzleLayout.Length; i++)
			{
				for (int j = 0; j < this.puzzleLayout[i].Length; j++)
				{
					writer.Write((int)this.puzzleLayout[i][j]);
				}
			}
		}
		CameraControls.writeElement(writer, this.slider);
		if (this.positions == null)
		{
			writer.Write(-1);
		}
		else
		{
			writer.Write(this.positions.Length);
			for (int k = 0; k < this.positions.Length; k++)
			{
				for (int l = 0; l < this.positions[k].Length; l++)
				{
					UnityUtils.writeVector3(writer, this.positions[k][l]);
				}
			}
		}
		if (this.activations == null)
		{
			writer.Write(-1);
		}
		else
		{
			writer.Write(this.activations.Length);
			for (int m = 0; m < this.activations.Length; m++)
			{
				this.activations[m].save(writer);
			}
		}
		writer.Write(this.sliderX);
		writer.Write(this.sliderY);
		writer.Write(this.targetX);
		writer.Write(this.targetY);
		writer.Write((int)this.state);
		writer.Write(this.usable);
		writer.Write(this.dragSpeed);
		UnityUtils.writeVector3(writer, this.sliderLastFramePos);
		writer.Write(this.sliderStandingStillFor);
	}

	/// <summary>
	/// positionsElements must match puzzleLayout's shape, since process indexes both with the same
	/// [x][y]. Each cell's position is copied from its element's local position at this moment, and
	/// a null element gives Vector3.zero. The target starts on the slider's own cell.
	/// </summary>
	public DragMovePuzzle(DragMovePuzzle.GridMark[][] puzzleLayout, Element[][] positionsElements, DragMovePuzzle.DragActivation[] activations, Element slider, int sliderX, int sliderY, float dragSpeed, bool usable = true)
	{
		this.puzzleLayout = puzzleLayout;
		this.activations = activations;
		this.positions = new Vector3[positionsElements.Length][];
		for (int i = 0; i < positionsElements.Length; i++)
		{
			this.positions[i] = new Vector3[positionsElements[i].Length];
			for (int j = 0; j < positionsElements[i].Length; j++)
			{
				if (positionsElements[i][j] != null)
				{
					this.positions[i][j] = positionsElements[i][j].gameObject.transform.localPosition;
				}
				else
				{
					this.positions[i][j] = Vector3.zero;
				}
			}
		}
		this.slider = slider;
		this.sliderX = sliderX;
		this.sliderY = sliderY;
		this.targetX = sliderX;
		this.targetY = sliderY;
		this.usable = usable;
		this.dragSpeed = dragSpeed;
		this.initLastDifferences();
	}

	public void process(InteractionEventType type)
	{
		if (!this.usable)
		{
			return;
		}
		// Only Update and DragEnd with the slider focused move it; the Update block further down
		// also runs when it is not focused.
		if ((type == InteractionEventType.Update || type == InteractionEventType.DragEnd) && this.slider.focused)
		{
			// Each focused frame's drag enters the ring buffer that the track-switch checks below
			// read.
			this.addNewDifference(CameraControls.differenceFrame);
			if (this.state == DragMovePuzzle.SliderState.Horizontal)
			{
				// Drags of 0.01 or less leave the target alone. A positive x drag aims at column
				// sliderY - 1 and a negative one at sliderY + 1, but only if that cell exists and
				// is exactly Empty; otherwise the target stays on the current cell.
				if (Mathf.Abs(CameraControls.differenceFrame.x) > 0.01f)
				{
					if (CameraControls.differenceFrame.x > 0f)
					{
						if (this.sliderY == 0 || this.puzzleLayout[this.sliderX][this.sliderY - 1] != DragMovePuzzle.GridMark.Empty)
						{
							this.targetX = this.sliderX;
							this.targetY = this.sliderY;
						}
						else
						{
							this.targetX = this.sliderX;
							this.targetY = this.sliderY - 1;
						}
					}
					else if (this.sliderY == this.puzzleLayout[this.sliderX].Length - 1 || this.puzzleLayout[this.sliderX][this.sliderY + 1] != DragMovePuzzle.GridMark.Empty)
					{
						this.targetX = this.sliderX;
						this.targetY = this.sliderY;
					}
					else
					{
						this.targetX = this.sliderX;
						this.targetY = this.sliderY + 1;
					}
					// sliderY moves to the target only once the slider's y has reached the target
					// cell's y to within 0.01, so the current cell changes on arrival, not when
					// the drag starts. For the higher index the test expects y to have fallen,
					// matching the clamp below, which treats lower columns as larger y.
					if (this.targetY != this.sliderY)
					{
						if (this.targetY > this.sliderY)
						{
							if (this.slider.gameObject.transform.localPosition.y - this.positions[this.targetX][this.targetY].y < 0.01f)
							{
								this.sliderY = this.targetY;
							}
						}
						else if (this.positions[this.targetX][this.targetY].y - this.slider.gameObject.transform.localPosition.y < 0.01f)
						{
							this.sliderY = this.targetY;
						}
					}
				}
				// Switching to vertical needs y within 0.015 of the cell, recent drag more
				// vertical than horizontal, and an Empty cell above or below. The Vertical branch
				// is a separate if, so it then runs in this same call.
				if (Mathf.Abs(this.slider.gameObject.transform.localPosition.y - this.positions[this.sliderX][this.sliderY].y) < 0.015f)
				{
					Vector3 recentDifferenceSum = this.getRecentDifferenceSum();
					if (Mathf.Abs(recentDifferenceSum.x) < Mathf.Abs(recentDifferenceSum.y) && this.hasVerticalSibling(this.sliderX, this.sliderY))
					{
						this.state = DragMovePuzzle.SliderState.Vertical;
					}
				}
				Vector3 localPosition = this.slider.gameObject.transform.localPosition;
				// Local y moves by differenceFrame.x * 0.09 * dragSpeed; a drag of 0.2 at speed 1
				// gives 0.018. z is pinned to the cell so the slider stays on its row.
				localPosition.y += CameraControls.differenceFrame.x * 0.09f * this.dragSpeed;
				// getMostRight supplies the lower bound and getMostLeft the upper, keeping y
				// between the farthest open cells on each side.
				localPosition.y = Mathf.Clamp(localPosition.y, this.getMostRight(this.sliderX, this.sliderY), this.getMostLeft(this.sliderX, this.sliderY));
				localPosition.z = this.positions[this.sliderX][this.sliderY].z;
				this.slider.gameObject.transform.localPosition = localPosition;
			}
			if (this.state == DragMovePuzzle.SliderState.Vertical)
			{
				// Mirrors the horizontal case on rows: a negative y drag aims at sliderX - 1 and a
				// positive one at sliderX + 1, and arrival is judged on z with a 0.02 tolerance.
				if (Mathf.Abs(CameraControls.differenceFrame.y) > 0.01f)
				{
					if (CameraControls.differenceFrame.y < 0f)
					{
						if (this.sliderX == 0 || this.puzzleLayout[this.sliderX - 1][this.sliderY] != DragMovePuzzle.GridMark.Empty)
						{
							this.targetX = this.sliderX;
							this.targetY = this.sliderY;
						}
						else
						{
							this.targetX = this.sliderX - 1;
							this.targetY = this.sliderY;
						}
					}
					else if (this.sliderX == this.puzzleLayout.Length - 1 || this.puzzleLayout[this.sliderX + 1][this.sliderY] != DragMovePuzzle.GridMark.Empty)
					{
						this.targetX = this.sliderX;
						this.targetY = this.sliderY;
					}
					else
					{
						this.targetX = this.sliderX + 1;
						this.targetY = this.sliderY;
					}
					if (this.targetX != this.sliderX)
					{
						if (this.targetX > this.sliderX)
						{
							if (this.slider.gameObject.transform.localPosition.z - this.positions[this.targetX][this.targetY].z < 0.02f)
							{
								this.sliderX = this.targetX;
							}
						}
						else if (this.positions[this.targetX][this.targetY].z - this.slider.gameObject.transform.localPosition.z < 0.02f)
						{
							this.sliderX = this.targetX;
						}
					}
				}
				// Switching back needs z within 0.01 of the cell, recent drag more horizontal than
				// vertical, and an Empty cell left or right.
				if (Mathf.Abs(this.slider.gameObject.transform.localPosition.z - this.positions[this.sliderX][this.sliderY].z) < 0.01f)
				{
					Vector3 recentDifferenceSum = this.getRecentDifferenceSum();
					if (Mathf.Abs(recentDifferenceSum.x) > Mathf.Abs(recentDifferenceSum.y) && this.hasHorizontalSibling(this.sliderX, this.sliderY))
					{
						this.state = DragMovePuzzle.SliderState.Horizontal;
					}
				}
				Vector3 localPosition = this.slider.gameObject.transform.localPosition;
				// The negative factor makes a negative y drag raise z, toward lower row indices; y
				// is pinned to the cell's y.
				localPosition.z += CameraControls.differenceFrame.y * -0.09f * this.dragSpeed;
				localPosition.z = Mathf.Clamp(localPosition.z, this.getMostDown(this.sliderX, this.sliderY), this.getMostUp(this.sliderX, this.sliderY));
				localPosition.y = this.positions[this.sliderX][this.sliderY].y;
				this.slider.gameObject.transform.localPosition = localPosition;
			}
		}
		if (type == InteractionEventType.Update)
		{
			// Compares world positions between frames. Any movement calls AudioPlayer.play on the
			// slide sound if it is not playing and resets the still timer; after more than 0.2
			// seconds without movement the sound is paused.
			if (this.sliderLastFramePos != this.slider.gameObject.transform.position)
			{
				if (!this.slider.soundCustom.isPlaying())
				{
					AudioPlayer.play(this.slider.soundCustom);
				}
				this.sliderStandingStillFor = 0f;
			}
			else
			{
				this.sliderStandingStillFor += LevelTime.deltaTime;
				if (this.sliderStandingStillFor > 0.2f && this.slider.soundCustom.isPlaying())
				{
					this.slider.soundCustom.source.Pause();
				}
			}
			this.sliderLastFramePos = this.slider.gameObject.transform.position;
			// When released, the slider eases toward its current cell's stored position at 0.05
			// units per second of level time.
			if (!this.slider.focused)
			{
				Vector3 localPosition = this.slider.gameObject.transform.localPosition;
				localPosition = Vector3.MoveTowards(localPosition, this.positions[this.sliderX][this.sliderY], LevelTime.deltaTime * 0.05f);
				this.slider.gameObject.transform.localPosition = localPosition;
			}
			// An activation fires when the slider's cell equals its cell and the slider sits
			// within 0.005 of that cell's position. It repeats on every Update while the slider
			// stays there; clearing a bit that is already clear changes nothing.
			for (int i = 0; i < this.activations.Length; i++)
			{
				float distance = Vector3.Distance(this.slider.gameObject.transform.localPosition, this.positions[this.activations[i].x][this.activations[i].y]);
				if (this.sliderX == this.activations[i].x && this.sliderY == this.activations[i].y && distance < 0.005f)
				{
					for (int j = 0; j < this.activations[i].elementsToActivate.Length; j++)
					{
						LevelBase.stampNow(this.activations[i].elementsToActivate[j], 1f, 0f, false);
					}
					for (int k = 0; k < this.activations[i].xBlockers.Length; k++)
					{
						int blockerX = this.activations[i].xBlockers[k];
						int blockerY = this.activations[i].yBlockers[k];
						// Only the Blocker bit is cleared. A cell holding Empty | Blocker (9)
						// becomes 1 and opens, while plain Blocker (8) becomes 0, which still
						// differs from Empty and keeps blocking. yBlockers is read with xBlockers'
						// indices, so it must be at least as long.
						this.puzzleLayout[blockerX][blockerY] &= ~DragMovePuzzle.GridMark.Blocker;
					}
				}
			}
		}
	}

	/// <summary>
	/// Scans lower columns from y - 1 and returns the y of the cell just past the first non-Empty
	/// one, or column 0's y. For a row Empty, Wall, Empty, Empty with the slider at column 3, the
	/// scan stops at column 1 and returns column 2's y.
	/// </summary>
	private float getMostLeft(int x, int y)
	{
		for (int i = y - 1; i >= 0; i--)
		{
			if (this.puzzleLayout[x][i] != DragMovePuzzle.GridMark.Empty)
			{
				return this.positions[x][i + 1].y;
			}
		}
		return this.positions[x][0].y;
	}

	/// <summary>
	/// Same scan toward higher columns, ending at the last column when nothing blocks.
	/// </summary>
	private float getMostRight(int x, int y)
	{
		for (int i = y + 1; i < this.puzzleLayout[x].Length; i++)
		{
			if (this.puzzleLayout[x][i] != DragMovePuzzle.GridMark.Empty)
			{
				return this.positions[x][i - 1].y;
			}
		}
		return this.positions[x][this.puzzleLayout[x].Length - 1].y;
	}

	/// <summary>
	/// Scans higher rows in column y and returns the z of the last open row before a non-Empty one,
	/// or of the last row.
	/// </summary>
	private float getMostDown(int x, int y)
	{
		for (int i = x + 1; i < this.puzzleLayout.Length; i++)
		{
			if (this.puzzleLayout[i][y] != DragMovePuzzle.GridMark.Empty)
			{
				return this.positions[i - 1][y].z;
			}
		}
		return this.positions[this.puzzleLayout.Length - 1][y].z;
	}

	/// <summary>
	/// Scans lower rows and returns the z of the first open row after a non-Empty one, or of row 0.
	/// </summary>
	private float getMostUp(int x, int y)
	{
		for (int i = x - 1; i >= 0; i--)
		{
			if (this.puzzleLayout[i][y] != DragMovePuzzle.GridMark.Empty)
			{
				return this.positions[i + 1][y].z;
			}
		}
		return this.positions[0][y].z;
	}

	private bool hasVerticalSibling(int x, int y)
	{
		// The check is x - 1 >= 0, so row 0 counts as a sibling from row 1. The
		// same holds for column 0 in hasHorizontalSibling.
		return (x - 1 >= 0 && this.puzzleLayout[x - 1][y] == DragMovePuzzle.GridMark.Empty) || (x + 1 < this.puzzleLayout.Length && this.puzzleLayout[x + 1][y] == DragMovePuzzle.GridMark.Empty);
	}

	/// <summary>
	/// True when the cell to the left or right exists and is exactly Empty; it gates the switch
	/// back to horizontal movement.
	/// </summary>
	private bool hasHorizontalSibling(int x, int y)
	{
		return (y - 1 >= 0 && this.puzzleLayout[x][y - 1] == DragMovePuzzle.GridMark.Empty) || (y + 1 < this.puzzleLayout[x].Length && this.puzzleLayout[x][y + 1] == DragMovePuzzle.GridMark.Empty);
	}

	private void initLastDifferences()
	{
		// The buffer holds 10 entries, and the sum is divided by 5. Only
		// the ratio of x to y is used, so the scale does not change the comparison.
		this.recentDifferences = new Vector3[10];
		this.resetDifferences();
	}

	/// <summary>
	/// The index keeps counting and the modulo picks the slot, so from the eleventh entry on the
	/// oldest is overwritten.
	/// </summary>
	private void addNewDifference(Vector3 difference)
	{
		this.recentDifferences[this.nextDifferenceIndex++ % this.recentDifferences.Length] = difference;
	}

	/// <summary>
	/// Adds all ten slots, including zeros left by resetDifferences before the buffer has filled.
	/// </summary>
	private Vector3 getRecentDifferenceSum()
	{
		Vector3 sum = Vector3.zero;
		for (int i = 0; i < this.recentDifferences.Length; i++)
		{
			sum += this.recentDifferences[i];
		}
		sum /= 5f;
		return sum;
	}

	private void resetDifferences()
	{
		for (int i = 0; i < this.recentDifferences.Length; i++)
		{
			this.recentDifferences[i] = Vector3.zero;
		}
		this.nextDifferenceIndex = 0;
	}

	/// <summary>
	/// Every element of every activation needs current of 0.95 or more; with no activations, or
	/// only empty element lists, this returns true.
	/// </summary>
	public bool isSolved()
	{
		for (int i = 0; i < this.activations.Length; i++)
		{
			for (int j = 0; j < this.activations[i].elementsToActivate.Length; j++)
			{
				if (this.activations[i].elementsToActivate[j].current < 0.95f)
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// While false, process returns at once: the slider neither moves nor eases back, and no
	/// activation fires.
	/// </summary>
	public void enablePuzzle(bool usable)
	{
		this.usable = usable;
	}

	/// <summary>
	/// Indexed [x][y]: x is the row, changed by vertical drags, and y the column, changed by
	/// horizontal drags. Only cells equal to Empty let the slider pass.
	/// </summary>
	private DragMovePuzzle.GridMark[][] puzzleLayout;

	private Element slider;

	/// <summary>
	/// Local position of each cell, same shape as puzzleLayout; horizontal moves use its y
	/// component and vertical moves its z.
	/// </summary>
	private Vector3[][] positions;

	private DragMovePuzzle.DragActivation[] activations;

	/// <summary>
	/// Cell the slider counts as being in; it changes only once the slider reaches a neighbour's
	/// position.
	/// </summary>
	private int sliderX;

	private int sliderY;

	/// <summary>
	/// Neighbour the current drag aims at, or the slider's own cell when the way is blocked.
	/// </summary>
	private int targetX;

	private int targetY;

	private DragMovePuzzle.SliderState state;

	private bool usable;

	private float dragSpeed;

	/// <summary>
	/// World position from the previous Update, used to detect movement for the sound.
	/// </summary>
	private Vector3 sliderLastFramePos;

	private float sliderStandingStillFor;

	private Vector3[] recentDifferences;

	private int nextDifferenceIndex;

	/// <summary>
	/// Values are bit flags, and process clears Blocker with a bitwise mask.
	/// </summary>
	public enum GridMark
	{
		Empty = 1,
		Wall,
		Blocker = 8
	}

	private enum SliderState
	{
		Horizontal,
		Vertical
	}

	/// <summary>
	/// A target cell. When the slider rests there, its elements are stamped and the cells at
	/// matching xBlockers and yBlockers indices lose their Blocker bit.
	/// </summary>
	public struct DragActivation
	{
		/// <summary>
		/// Like the outer load, writes into arrays that already exist and uses each stored count
		/// only as a loop bound, skipping on -1.
		/// </summary>
		public void load(BinaryReader reader)
		{
			this.x = reader.ReadInt32();
			this.y = reader.ReadInt32();
			int elementCount = reader.ReadInt32();
			if (elementCount != -1)
			{
				for (int i = 0; i < elementCount; i++)
				{
					this.elementsToActivate[i] = CameraControls.readElement(reader);
				}
			}
			int xBlockerCount = reader.ReadInt32();
			if (xBlockerCount != -1)
			{
				for (int j = 0; j < xBlockerCount; j++)
				{
					this.xBlockers[j] = reader.ReadInt32();
				}
			}
			int yBlockerCount = reader.ReadInt32();
			if (yBlockerCount != -1)
			{
				for (int k = 0; k < yBlockerCount; k++)
				{
					this.yBlockers[k] = reader.ReadInt32();
				}
			}
		}

		public void save(BinaryWriter writer)
		{
			writer.Write(this.x);
			writer.Write(this.y);
			if (this.elementsToActivate == null)
			{
				writer.Write(-1);
			}
			else
			{
				writer.Write(this.elementsToActivate.Length);
				for (int i = 0; i < this.elementsToActivate.Length; i++)
				{
					CameraControls.writeElement(writer, this.elementsToActivate[i]);
				}
			}
			if (this.xBlockers == null)
			{
				writer.Write(-1);
			}
			else
			{
				writer.Write(this.xBlockers.Length);
				for (int j = 0; j < this.xBlockers.Length; j++)
				{
					writer.Write(this.xBlockers[j]);
				}
			}
			if (this.yBlockers == null)
			{
				writer.Write(-1);
			}
			else
			{
				writer.Write(this.yBlockers.Length);
				for (int k = 0; k < this.yBlockers.Length; k++)
				{
					writer.Write(this.yBlockers[k]);
				}
			}
		}

		public DragActivation(int x, int y, Element[] elements, int[] xBlockers, int[] yBlockers)
		{
			this.x = x;
			this.y = y;
			this.elementsToActivate = elements;
			this.xBlockers = xBlockers;
			this.yBlockers = yBlockers;
		}

		/// <summary>
		/// Builds an activation that opens no cells; the empty blocker arrays make the clearing
		/// loop in process run zero times.
		/// </summary>
		public DragActivation(int x, int y, Element[] elements)
		{
			this.x = x;
			this.y = y;
			this.elementsToActivate = elements;
			this.xBlockers = new int[0];
			this.yBlockers = new int[0];
		}

		public int x;

		public int y;

		public Element[] elementsToActivate;

		public int[] xBlockers;

		public int[] yBlockers;
	}
}
