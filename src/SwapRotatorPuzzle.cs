/*
 * Runs a puzzle of movable tiles on a grid, with two-state colour rotators sitting between
 * neighbouring cells. It is solved when every tile edge colour matches the facing colour of the
 * adjacent rotator and nothing is still moving. Each tile carries four edge colours and slides
 * between the cell positions in swapPositions. Each rotator flips between two hotspots, which
 * exchanges which of its two colours faces each side. process uses release events to pick a first
 * tile, pick a second tile to trade cells with, or flip focused rotators; on Update events it
 * moves tiles and rotators toward their targets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class SwapRotatorPuzzle
{
	/// <summary>
	/// Two-colour piece that turns between hotspot 0 and hotspot 1 of the shared hotspot array; the
	/// hotspot index decides which of its colours faces each neighbour.
	/// </summary>
	private class ColorRotator
	{
		private Hotspot[] hotspots;

		public SwapColors[] colors;

		public Element element;

		public int currentHotspotIndex;

		public void load(BinaryReader reader)
		{
			int colorCount = reader.ReadInt32();
			if (colorCount != -1)
			{
				for (int i = 0; i < colorCount; i++)
				{
					colors[i] = (SwapColors)reader.ReadInt32();
				}
			}
			element = CameraControls.readElement(reader);
			currentHotspotIndex = reader.ReadInt32();
		}

		public void save(BinaryWriter writer)
		{
			if (colors == null)
			{
				writer.Write(-1);
			}
			else
			{
				writer.Write(colors.Length);
				for (int i = 0; i < colors.Length; i++)
				{
					writer.Write((int)colors[i]);
				}
			}
			CameraControls.writeElement(writer, element);
			writer.Write(currentHotspotIndex);
		}

		public ColorRotator(Element element, SwapColors[] colors, Hotspot[] hotspots)
		{
			this.colors = colors;
			this.element = element;
			this.hotspots = hotspots;
			element.repeatMode = RepeatMode.Repeat;
		}

		public bool IsAnimating()
		{
			// Any distance from the target hotspot in either direction counts as animating,
			// because the difference is taken as an absolute value.
			return Mathf.Abs(element.current - hotspots[currentHotspotIndex].position) > 0.01f;
		}

		public void Update()
		{
			// Advances the element one frame toward the chosen hotspot, then sets commited to the
			// new current value so the two stay equal.
			LevelBase.moveTowardsHotspot(element, hotspots[currentHotspotIndex], LevelTime.deltaTime);
			element.commited = element.current;
		}

		public SwapColors getUpColor()
		{
			// At hotspot 0, colors[0] faces up and colors[1] faces down; at hotspot 1 they trade
			// sides, so getDownColor always returns the other colour.
			if (currentHotspotIndex == 0)
			{
				return colors[0];
			}
			return colors[1];
		}

		public SwapColors getDownColor()
		{
			if (currentHotspotIndex == 0)
			{
				return colors[1];
			}
			return colors[0];
		}

		public SwapColors getLeftColor()
		{
			// Horizontal rotators follow the same rule: at hotspot 0, colors[0] faces left and
			// colors[1] faces right.
			if (currentHotspotIndex == 0)
			{
				return colors[0];
			}
			return colors[1];
		}

		public SwapColors getRightColor()
		{
			if (currentHotspotIndex == 0)
			{
				return colors[1];
			}
			return colors[0];
		}
	}

	/// <summary>
	/// One movable tile holding four edge colours (up, down, left, right in colors[0] to colors[3])
	/// and its current grid cell (x, y). It slides toward targetPos, which is the cell's position
	/// raised along the tile's forward axis by floatLevel.
	/// </summary>
	private class Swap
	{
		private Transform transform;

		private SwapRotatorPuzzle parentPuzzle;

		/// <summary>
		/// Set only on the second-selected tile; it points at the first-selected tile this one will
		/// trade cells with.
		/// </summary>
		private Swap partner;

		private Element element;

		private Vector3 targetPos;

		/// <summary>
		/// True while this tile is the first selection and is waiting for a partner.
		/// </summary>
		private bool waitingForSwap;

		/// <summary>
		/// 0 at rest, 1 when selected first, 2 when selected second; used as the forward offset in
		/// refreshTargetPos.
		/// </summary>
		private float floatLevel;

		private int x;

		private int y;

		private SwapColors[] colors;

		/// <summary>
		/// Reads in save's order; when the saved partner flag is true, the partner's data follows
		/// inline and is read into the existing partner object.
		/// </summary>
		public void load(BinaryReader reader)
		{
			element = CameraControls.readElement(reader);
			targetPos = UnityUtils.readVector3(reader);
			waitingForSwap = reader.ReadBoolean();
			floatLevel = reader.ReadSingle();
			x = reader.ReadInt32();
			y = reader.ReadInt32();
			int colorCount = reader.ReadInt32();
			if (colorCount != -1)
			{
				for (int i = 0; i < colorCount; i++)
				{
					colors[i] = (SwapColors)reader.ReadInt32();
				}
			}
			if (reader.ReadBoolean())
			{
				partner.load(reader);
			}
		}

		public void save(BinaryWriter writer)
		{
			CameraControls.writeElement(writer, element);
			UnityUtils.writeVector3(writer, targetPos);
			writer.Write(waitingForSwap);
			writer.Write(floatLevel);
			writer.Write(x);
			writer.Write(y);
			if (colors == null)
			{
				writer.Write(-1);
			}
			else
			{
				writer.Write(colors.Length);
				for (int i = 0; i < colors.Length; i++)
				{
					writer.Write((int)colors[i]);
				}
			}
			// A flag precedes the partner's nested data so load knows whether to read it.
			writer.Write(partner != null);
			if (partner != null)
			{
				partner.save(writer);
			}
		}

		public Swap(Element element, int x, int y, SwapColors[] colors, SwapRotatorPuzzle parentPuzzle)
		{
			this.element = element;
			this.x = x;
			this.y = y;
			this.parentPuzzle = parentPuzzle;
			this.colors = colors;
			transform = element.gameObject.transform;
			waitingForSwap = false;
			// swapPositions is indexed [row, column], hence [y, x].
			targetPos = parentPuzzle.swapPositions[y, x];
      this.element.soundCustom = new Sound(AudioLib.useSmall_01_F3, false, 50f, 70f, 1f);
    }

		public void update()
		{
			// Moves at 12 units per second of level time, so each frame covers deltaTime × 12
			// toward the target.
			transform.position = Vector3.MoveTowards(transform.position, targetPos, LevelTime.deltaTime * 12f);
			// The exchange waits until both tiles have reached their raised positions. Then they
			// trade cells and retarget, and the first tile stops waiting, so both sink back
			// through the next block once they arrive.
			if (partner != null && !isAnimating() && !partner.isAnimating())
			{
				int ownCoord = x;
				x = partner.x;
				partner.x = ownCoord;
				ownCoord = y;
				y = partner.y;
				partner.y = ownCoord;
				refreshTargetPos();
				partner.refreshTargetPos();
				partner.waitingForSwap = false;
				partner = null;
			}
			// A floating tile returns to floatLevel 0 only after it has no pending exchange, is
			// not waiting, and has arrived at its current target.
			if (partner == null && !waitingForSwap && floatLevel != 0f && !isAnimating())
			{
				floatLevel = 0f;
				refreshTargetPos();
			}
		}

		public void setPosition(int x, int y)
		{
			this.x = x;
			this.y = y;
			// Snaps instantly instead of animating; setState uses this to lay out a starting
			// arrangement.
			transform.position = parentPuzzle.swapPositions[y, x];
			refreshTargetPos();
		}

		public void activateAsFirst()
		{
			floatLevel = 1f;
			waitingForSwap = true;
			refreshTargetPos();
			AudioPlayer.play(element.soundCustom);
    }

		public void activateAsSecond(Swap swapToSwapWith)
		{
			partner = swapToSwapWith;
			floatLevel = 2f;
			refreshTargetPos();
			AudioPlayer.play(element.soundCustom);
    }

		public void deactivate()
		{
			// A tile already paired for an exchange ignores deactivation.
			if (partner == null)
			{
				floatLevel = 0f;
				waitingForSwap = false;
				refreshTargetPos();
				AudioPlayer.play(element.soundCustom);
			}
		}

		public bool isFocused()
		{
			return element.focused;
		}

		public bool isAnimating()
		{
			// Uses Unity's Vector3 inequality, so this turns false once MoveTowards has brought
			// the tile onto its target.
			return transform.position != targetPos;
		}

		public bool isFloating()
		{
			return floatLevel != 0f;
		}

		public int getX()
		{
			return x;
		}

		public int getY()
		{
			return y;
		}

		public void refreshTargetPos()
		{
			// Example: floatLevel 2 places the target two units along the tile's forward direction
			// from its cell position.
			targetPos = parentPuzzle.swapPositions[y, x] + transform.forward * floatLevel;
		}

		public SwapColors getUpColor()
		{
			return colors[0];
		}

		public SwapColors getDownColor()
		{
			return colors[1];
		}

		public SwapColors getLeftColor()
		{
			return colors[2];
		}

		public SwapColors getRightColor()
		{
			return colors[3];
		}
	}

	public bool usable;

	private int width;

	private int height;

	private List<Swap> swaps;

	/// <summary>
	/// First-selected tile awaiting a second selection; null when none is pending.
	/// </summary>
	private Swap currentSwap;

	/// <summary>
	/// World position of each grid cell, indexed [row, column].
	/// </summary>
	private Vector3[,] swapPositions;

	/// <summary>
	/// Rotators between horizontally adjacent cells: [y, x] sits between columns x and x+1 of row
	/// y.
	/// </summary>
	private ColorRotator[,] horizontalRotators;

	/// <summary>
	/// Rotators between vertically adjacent cells: [y, x] sits between rows y and y+1 of column x.
	/// </summary>
	private ColorRotator[,] verticalRotators;

	/// <summary>
	/// Reads in save's order into the tiles and rotators built by the constructor. The stored swap
	/// count drives the tile loop, while the other dimension pairs only serve as the -1 absence
	/// marker.
	/// </summary>
	public void load(BinaryReader reader)
	{
		usable = reader.ReadBoolean();
		width = reader.ReadInt32();
		height = reader.ReadInt32();
		int swapCount = reader.ReadInt32();
		for (int i = 0; i < swapCount; i++)
		{
			swaps[i].load(reader);
		}
		int positionRows = reader.ReadInt32();
		int positionColumns = reader.ReadInt32();
		if (positionRows != -1 && positionColumns != -1)
		{
			for (int j = 0; j < swapPositions.GetLength(0); j++)
			{
				for (int k = 0; k < swapPositions.GetLength(1); k++)
				{
					swapPositions[j, k] = UnityUtils.readVector3(reader);
				}
			}
		}
		int horizontalRows = reader.ReadInt32();
		int horizontalColumns = reader.ReadInt32();
		if (horizontalRows != -1 && horizontalColumns != -1)
		{
			for (int l = 0; l < horizontalRotators.GetLength(0); l++)
			{
				for (int m = 0; m < horizontalRotators.GetLength(1); m++)
				{
					horizontalRotators[l, m].load(reader);
				}
			}
		}
		int verticalRows = reader.ReadInt32();
		int verticalColumns = reader.ReadInt32();
		if (verticalRows != -1 && verticalColumns != -1)
		{
			for (int n = 0; n < verticalRotators.GetLength(0); n++)
			{
				for (int o = 0; o < verticalRotators.GetLength(1); o++)
				{
					verticalRotators[n, o].load(reader);
				}
			}
		}
		if (reader.ReadBoolean())
		{
			currentSwap.load(reader);
		}
	}

	public void save(BinaryWriter writer)
	{
		writer.Write(usable);
		writer.Write(width);
		writer.Write(height);
		writer.Write(swaps.Count);
		for (int i = 0; i < swaps.Count; i++)
		{
			swaps[i].save(writer);
		}
		if (swapPositions == null)
		{
			writer.Write(-1);
			writer.Write(-1);
		}
		else
		{
			writer.Write(swapPositions.GetLength(0));
			writer.Write(swapPositions.GetLength(1));
			for (int j = 0; j < swapPositions.GetLength(0); j++)
			{
				for (int k = 0; k < swapPositions.GetLength(1); k++)
				{
					UnityUtils.writeVector3(writer, swapPositions[j, k]);
				}
			}
		}
		if (horizontalRotators == null)
		{
			writer.Write(-1);
			writer.Write(-1);
		}
		else
		{
			writer.Write(horizontalRotators.GetLength(0));
			writer.Write(horizontalRotators.GetLength(1));
			for (int l = 0; l < horizontalRotators.GetLength(0); l++)
			{
				for (int m = 0; m < horizontalRotators.GetLength(1); m++)
				{
					horizontalRotators[l, m].save(writer);
				}
			}
		}
		if (verticalRotators == null)
		{
			writer.Write(-1);
			writer.Write(-1);
		}
		else
		{
			writer.Write(verticalRotators.GetLength(0));
			writer.Write(verticalRotators.GetLength(1));
			for (int n = 0; n < verticalRotators.GetLength(0); n++)
			{
				for (int o = 0; o < verticalRotators.GetLength(1); o++)
				{
					verticalRotators[n, o].save(writer);
				}
			}
		}
		// A flag marks whether a first selection is pending, followed by that tile's data.
		writer.Write(currentSwap != null);
		if (currentSwap != null)
		{
			currentSwap.save(writer);
		}
	}

	public SwapRotatorPuzzle(Element[,] swapElements, Vector3[,] swapPositions, Element[,] horizontalRotators, Element[,] verticalRotators, SwapColors[,][] swapColors, SwapColors[,][] horizontalRotatorColors, SwapColors[,][] verticalRotatorColors, Hotspot[] rotatorHotspots)
	{
		usable = true;
		this.swapPositions = swapPositions;
		width = swapElements.GetLength(1);
		height = swapElements.GetLength(0);
		// Tiles are added row by row, so the tile built from swapElements[i, j] has list index i ×
		// width + j; setState relies on this numbering.
		swaps = new List<Swap>(width * height);
		for (int i = 0; i < height; i++)
		{
			for (int j = 0; j < width; j++)
			{
				swaps.Add(new Swap(swapElements[i, j], j, i, swapColors[i, j], this));
			}
		}
		int columns = horizontalRotators.GetLength(1);
		int rows = horizontalRotators.GetLength(0);
		this.horizontalRotators = new ColorRotator[rows, columns];
		for (int k = 0; k < columns; k++)
		{
			for (int l = 0; l < rows; l++)
			{
				this.horizontalRotators[l, k] = new ColorRotator(horizontalRotators[l, k], horizontalRotatorColors[l, k], rotatorHotspots);
			}
		}
		columns = verticalRotators.GetLength(1);
		rows = verticalRotators.GetLength(0);
		this.verticalRotators = new ColorRotator[rows, columns];
		for (int m = 0; m < columns; m++)
		{
			for (int n = 0; n < rows; n++)
			{
				this.verticalRotators[n, m] = new ColorRotator(verticalRotators[n, m], verticalRotatorColors[n, m], rotatorHotspots);
			}
		}
	}

	public void setState(int[,] swapIndexes, int[,] horizontalRotatorCurrentHotspots, int[,] verticalRotatorCurrentHotspots)
	{
		for (int i = 0; i < width; i++)
		{
			for (int j = 0; j < height; j++)
			{
				// swapIndexes[row, column] names which tile goes to that cell. In a 2-wide grid,
				// value 3 places the tile built from swapElements[1, 1].
				swaps[swapIndexes[j, i]].setPosition(i, j);
			}
		}
		for (int k = 0; k < horizontalRotatorCurrentHotspots.GetLength(1); k++)
		{
			for (int l = 0; l < horizontalRotatorCurrentHotspots.GetLength(0); l++)
			{
				// Values are hotspot indexes, 0 or 1, as read by the rotator colour getters.
				horizontalRotators[l, k].currentHotspotIndex = horizontalRotatorCurrentHotspots[l, k];
			}
		}
		for (int m = 0; m < verticalRotatorCurrentHotspots.GetLength(1); m++)
		{
			for (int n = 0; n < verticalRotatorCurrentHotspots.GetLength(0); n++)
			{
				verticalRotators[n, m].currentHotspotIndex = verticalRotatorCurrentHotspots[n, m];
			}
		}
	}

	public void process(InteractionEventType type)
	{
		if (usable && type == InteractionEventType.Up)
		{
			foreach (Swap swap in swaps)
			{
				// A focused tile that is still moving can't be selected.
				if (!swap.isFocused() || swap.isAnimating())
				{
					continue;
				}
				// With no pending tile this one becomes first; picking the pending tile again
				// cancels it; any other tile becomes second and pairs with the pending one, and
				// its update later performs the exchange.
				if (currentSwap == null)
				{
					currentSwap = swap;
					swap.activateAsFirst();
				}
				else if (swap == currentSwap)
				{
					swap.deactivate();
					currentSwap = null;
				}
				else
				{
					swap.activateAsSecond(currentSwap);
					currentSwap = null;
				}
				// At most one tile is handled per release event.
				break;
			}
			int lastRow = horizontalRotators.GetUpperBound(0);
			int lastColumn = horizontalRotators.GetUpperBound(1);
			for (int row = horizontalRotators.GetLowerBound(0); row <= lastRow; row++)
			{
				for (int i = horizontalRotators.GetLowerBound(1); i <= lastColumn; i++)
				{
					ColorRotator colorRotator = horizontalRotators[row, i];
					if (colorRotator.element.focused)
					{
						// Toggles between hotspots: 0 becomes 1, and 1 becomes (1 + 1) % 2 = 0.
						// Every focused rotator toggles, not just the first one found.
						colorRotator.currentHotspotIndex = (colorRotator.currentHotspotIndex + 1) % 2;
					}
				}
			}
			lastRow = verticalRotators.GetUpperBound(0);
			lastColumn = verticalRotators.GetUpperBound(1);
			for (int row = verticalRotators.GetLowerBound(0); row <= lastRow; row++)
			{
				for (int j = verticalRotators.GetLowerBound(1); j <= lastColumn; j++)
				{
					ColorRotator colorRotator = verticalRotators[row, j];
					if (colorRotator.element.focused)
					{
						colorRotator.currentHotspotIndex = (colorRotator.currentHotspotIndex + 1) % 2;
					}
				}
			}
		}
		// Movement only advances on Update events, so a release event returns here after its
		// selections.
		if (type != InteractionEventType.Update)
		{
			return;
		}
		foreach (Swap swap in swaps)
		{
			swap.update();
		}
		int lastHorizontalRow = horizontalRotators.GetUpperBound(0);
		int lastHorizontalColumn = horizontalRotators.GetUpperBound(1);
		for (int row = horizontalRotators.GetLowerBound(0); row <= lastHorizontalRow; row++)
		{
			for (int k = horizontalRotators.GetLowerBound(1); k <= lastHorizontalColumn; k++)
			{
				horizontalRotators[row, k].Update();
			}
		}
		int lastVerticalRow = verticalRotators.GetUpperBound(0);
		int lastVerticalColumn = verticalRotators.GetUpperBound(1);
		for (int row = verticalRotators.GetLowerBound(0); row <= lastVerticalRow; row++)
		{
			for (int l = verticalRotators.GetLowerBound(1); l <= lastVerticalColumn; l++)
			{
				verticalRotators[row, l].Update();
			}
		}
	}

	public bool isSolved()
	{
		// Tiles still sliding or raised, or rotators short of their hotspots, keep the puzzle
		// unsolved even when the colours already match.
		return IsLogicSolved() && !IsSomethingAnimating();
	}

	private bool IsSomethingAnimating()
	{
		foreach (Swap swap in swaps)
		{
			if (swap.isAnimating() || swap.isFloating())
			{
				return true;
			}
		}
		int lastRow = verticalRotators.GetUpperBound(0);
		int lastColumn = verticalRotators.GetUpperBound(1);
		for (int row = verticalRotators.GetLowerBound(0); row <= lastRow; row++)
		{
			for (int i = verticalRotators.GetLowerBound(1); i <= lastColumn; i++)
			{
				if (verticalRotators[row, i].IsAnimating())
				{
					return true;
				}
			}
		}
		lastRow = horizontalRotators.GetUpperBound(0);
		lastColumn = horizontalRotators.GetUpperBound(1);
		for (int row = horizontalRotators.GetLowerBound(0); row <= lastRow; row++)
		{
			for (int j = horizontalRotators.GetLowerBound(1); j <= lastColumn; j++)
			{
				if (horizontalRotators[row, j].IsAnimating())
				{
					return true;
				}
			}
		}
		return false;
	}

	private bool IsLogicSolved()
	{
		foreach (Swap swap in swaps)
		{
			// A raised tile is mid-selection or mid-exchange, so its x and y may not reflect the
			// final layout.
			if (swap.isFloating())
			{
				return false;
			}
			// Edges on the grid border have no rotator and are not checked. Example: a tile at y =
			// 1 compares its up colour with the down colour of verticalRotators[0, x], the rotator
			// between rows 0 and 1.
			if (swap.getY() > 0 && swap.getUpColor() != verticalRotators[swap.getY() - 1, swap.getX()].getDownColor())
			{
				return false;
			}
			if (swap.getY() < height - 1 && swap.getDownColor() != verticalRotators[swap.getY(), swap.getX()].getUpColor())
			{
				return false;
			}
			if (swap.getX() > 0 && swap.getLeftColor() != horizontalRotators[swap.getY(), swap.getX() - 1].getRightColor())
			{
				return false;
			}
			// horizontalRotators[y, x] lies between columns x and x+1, so its left colour faces
			// this tile's right edge.
			if (swap.getX() < width - 1 && swap.getRightColor() != horizontalRotators[swap.getY(), swap.getX()].getLeftColor())
			{
				return false;
			}
		}
		return true;
	}
}
