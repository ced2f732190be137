/*
 * Runs a sliding maze puzzle on a grid of world-space cell transforms: button presses set a
 * direction on the piece, and each update slides it cell by cell until a blocker, the grid edge or
 * the goal stops it. Movement checks use wall arrays indexed by row then column, wrapping across
 * edges when enabled, and teleporters relocate the piece when it lands on a source cell. A press
 * into a wall produces a short jitter offset instead of a move. Input is ignored while the piece
 * moves or after the goal is reached. load and save stream the whole state, including the piece,
 * in one fixed field order that both must follow.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;


public class MazePuzzle
{
	private const bool buttonAnimationOverride = false;

	private const float shapeMoveSpeed = 31;
	private const float shapeRotationSpeed = 180;
	private const float shapeJitterSpeed = 10;
	private const float shapeJitterDistance = .75f;
	private const float shapeInvalidMoveOffset = .5f;
	private const float buttonAnimationSpeed = 2.5f;

	/// <summary>
	/// Cell anchors indexed [y, x], with dimension 0 as rows and dimension 1 as columns; the piece
	/// takes each cell's position and rotation, so cells can lie on differently facing surfaces.
	/// </summary>
	private Transform[,] gridWorldSpaceTransforms;
	/// <summary>
	/// Each entry is a pair, source cell then destination cell, stored as floats and rounded on
	/// use; only the first matching source in the list is applied.
	/// </summary>
	private List<Vector2[]> teleporters = new List<Vector2[]>();
	/// <summary>
	/// horizontalBlockers[y, x] true walls off the edge between column x and x + 1; with wrapping
	/// on it needs a column for every x.
	/// </summary>
	private bool[,] horizontalBlockers;
	/// <summary>
	/// verticalBlockers[y, x] true walls off the edge between row y and row y + 1, where a larger y
	/// is downward.
	/// </summary>
	private bool[,] verticalBlockers;
	private Shape shape;
	private Element[] topButtons;
	private Element[] botButtons;
	private Element[] leftButtons;
	private Element[] rightButtons;
	private int endX;
	private int endY;
	private bool canWrapX;
	private bool canWrapY;

	public void load(BinaryReader reader)
	{
		// The stored sizes only mark presence (-1 for null); the arrays are not reallocated, so
		// they must already exist with the same shape as when saved.
		int horizontalLength1 = reader.ReadInt32();
		int horizontalLength2 = reader.ReadInt32();
		if (horizontalLength1 != -1 && horizontalLength2 != -1)
		{
			for (int i = 0; i < horizontalBlockers.GetLength(0); i++)
			{
				for (int j = 0; j < horizontalBlockers.GetLength(1); j++)
				{
					horizontalBlockers[i, j] = reader.ReadBoolean();
				}
			}
		}
		int verticalLength1 = reader.ReadInt32();
		int verticalLength2 = reader.ReadInt32();
		if (verticalLength1 != -1 && verticalLength2 != -1)
		{
			for (int i = 0; i < verticalBlockers.GetLength(0); i++)
			{
				for (int j = 0; j < verticalBlockers.GetLength(1); j++)
				{
					verticalBlockers[i, j] = reader.ReadBoolean();
				}
			}
		}

		shape.load(reader);

		// Button arrays are filled in place too, so each must already hold at least the saved
		// count.
		int tLength = reader.ReadInt32();
		if (tLength != -1)
		{
			for (int i = 0; i < tLength; i++)
			{
				topButtons[i] = CameraControls.readElement(reader);
			}
		}
		int bLength = reader.ReadInt32();
		if (bLength != -1)
		{
			for (int i = 0; i < bLength; i++)
			{
				botButtons[i] = CameraControls.readElement(reader);
			}
		}
		int lLength = reader.ReadInt32();
		if (lLength != -1)
		{
			for (int i = 0; i < lLength; i++)
			{
				leftButtons[i] = CameraControls.readElement(reader);
			}
		}
		int rLength = reader.ReadInt32();
		if (rLength != -1)
		{
			for (int i = 0; i < rLength; i++)
			{
				rightButtons[i] = CameraControls.readElement(reader);
			}
		}

		endX = reader.ReadInt32();
		endY = reader.ReadInt32();
		canWrapX = reader.ReadBoolean();
		canWrapY = reader.ReadBoolean();

		// Teleporters are rebuilt from scratch: a count, then for each entry a point count and
		// that many x, y float pairs.
		int teleporterDataCount = reader.ReadInt32();
		if (teleporterDataCount == -1)
			teleporters = null;
		else
		{
			teleporters = new List<Vector2[]>();
			for (int i = 0; i < teleporterDataCount; i ++)
			{
				int inner = reader.ReadInt32();
				teleporters.Add(new Vector2[inner]);
				for (int j = 0; j < inner; j ++)
				{
					teleporters[i][j] = new Vector2(reader.ReadSingle(), reader.ReadSingle());
				}
			}
		}
	}

	/// <summary>
	/// Writes fields in exactly the order load reads them, so any change here must be mirrored
	/// there.
	/// </summary>
	public void save(BinaryWriter writer)
	{
		if (horizontalBlockers == null)
		{
			writer.Write(-1);
			writer.Write(-1);
		}
		else
		{
			writer.Write(horizontalBlockers.GetLength(0));
			writer.Write(horizontalBlockers.GetLength(1));
			for (int i = 0; i < horizontalBlockers.GetLength(0); i++)
			{
				for (int j = 0; j < horizontalBlockers.GetLength(1); j++)
				{
					writer.Write(horizontalBlockers[i, j]);
				}
			}
		}
		if (verticalBlockers == null)
		{
			writer.Write(-1);
			writer.Write(-1);
		}
		else
		{
			writer.Write(verticalBlockers.GetLength(0));
			writer.Write(verticalBlockers.GetLength(1));
			for (int i = 0; i < verticalBlockers.GetLength(0); i++)
			{
				for (int j = 0; j < verticalBlockers.GetLength(1); j++)
				{
					writer.Write(verticalBlockers[i, j]);
				}
			}
		}

		// Shape.save writes grid position, direction and offsets, not its transform.
		shape.save(writer);

		if (topButtons == null)
			writer.Write(-1);
		else
		{
			writer.Write(topButtons.Length);
			for (int i = 0; i < topButtons.Length; i++)
			{
				CameraControls.writeElement(writer, topButtons[i]);
			}
		}
		if (botButtons == null)
			writer.Write(-1);
		else
		{
			writer.Write(botButtons.Length);
			for (int i = 0; i < botButtons.Length; i++)
			{
				CameraControls.writeElement(writer, botButtons[i]);
			}
		}
		if (leftButtons == null)
			writer.Write(-1);
		else
		{
			writer.Write(leftButtons.Length);
			for (int i = 0; i < leftButtons.Length; i++)
			{
				CameraControls.writeElement(writer, leftButtons[i]);
			}
		}
		if (rightButtons == null)
			writer.Write(-1);
		else
		{
			writer.Write(rightButtons.Length);
			for (int i = 0; i < rightButtons.Length; i++)
			{
				CameraControls.writeElement(writer, rightButtons[i]);
			}
		}

		writer.Write(endX);
		writer.Write(endY);
		writer.Write(canWrapX);
		writer.Write(canWrapY);

		if (teleporters == null)
		{
			writer.Write(-1);
		}
		else
		{
			writer.Write(teleporters.Count);
			for (int i = 0; i < teleporters.Count; i ++)
			{
				writer.Write(teleporters[i].Length);
				for (int j = 0; j < teleporters[i].Length; j ++)
				{
					writer.Write(teleporters[i][j].x);
					writer.Write(teleporters[i][j].y);
				}
			}
		}
	}

	/// <summary>
	/// Wraps each single button in a one-element array.
	/// </summary>
	public MazePuzzle(bool[,] horizontalBlockers, bool[,] verticalBlockers, Transform[,] gridTransforms, Element shape, Element topButton, Element botButton, Element leftButton, Element rightButton, int startX, int startY, int endX, int endY, bool canWrapX = false, bool canWrapY = false)
		: this(horizontalBlockers, verticalBlockers, gridTransforms, shape, new Element[] { topButton }, new Element[] { botButton }, new Element[] { leftButton }, new Element[] { rightButton }, startX, startY, endX, endY, canWrapX, canWrapY) {}
	public MazePuzzle(bool[,] horizontalBlockers, bool[,] verticalBlockers, Transform[,] gridTransforms, Element shape, Element[] topButtons, Element[] botButtons, Element[] leftButtons, Element[] rightButtons, int startX, int startY, int endX, int endY, bool canWrapX = false, bool canWrapY = false)
	{
		this.gridWorldSpaceTransforms = gridTransforms;
		this.horizontalBlockers = horizontalBlockers;
		this.verticalBlockers = verticalBlockers;

		this.topButtons = topButtons;
		this.botButtons = botButtons;
		this.leftButtons = leftButtons;
		this.rightButtons = rightButtons;

		this.endX = endX;
		this.endY = endY;

		this.canWrapX = canWrapX;
		this.canWrapY = canWrapY;

		// basePosition starts at the piece's current world position rather than at the start
		// cell's anchor.
		this.shape = new Shape(shape.gameObject.transform, startX, startY);
	}

	/// <summary>
	/// One-way link: landing on the source sends the piece to the destination, but not back.
	/// </summary>
	public void RegisterTeleporter(int fromX, int fromY, int toX, int toY)
	{
		teleporters.Add(new Vector2[] { new Vector2(fromX, fromY), new Vector2(toX, toY) });
	}

	public bool isSolved()
	{
		// Being at rest is required as well, so a piece still jittering on the goal does not count
		// yet.
		if (shape.x == endX && shape.y == endY && !shape.IsMoving())
			return true;
		return false;
	}

	public void process(InteractionEventType type)
	{
		// Once solved, neither presses nor updates are processed, so the piece stays where it
		// stopped.
		if (!isSolved())
		{
			// Presses count only when the piece is idle, jitter included, so a slide or bump must
			// finish before the next input.
			if (type == InteractionEventType.Up && !shape.IsMoving())
			{
				foreach (Element topButton in topButtons)
				{
					// A button fires only if focused and its press animation has finished; current
					// is reset and the animation restamped to replay it at buttonAnimationSpeed.
					if (topButton.focused && !LevelBase.isAnimating(topButton))
					{
						moveUp();
						topButton.current = 0;
						LevelBase.unstamp(topButton);
						LevelBase.stampNow(topButton, buttonAnimationSpeed, 0, false);
					}
				}
				foreach (Element botButton in botButtons)
				{
					if (botButton.focused && !LevelBase.isAnimating(botButton))
					{
						moveDown();
						botButton.current = 0;
						LevelBase.unstamp(botButton);
						LevelBase.stampNow(botButton, buttonAnimationSpeed, 0, false);
					}
				}
				foreach (Element leftButton in leftButtons)
				{
					if (leftButton.focused && !LevelBase.isAnimating(leftButton))
					{
						moveLeft();
						leftButton.current = 0;
						LevelBase.unstamp(leftButton);
						LevelBase.stampNow(leftButton, buttonAnimationSpeed, 0, false);
					}
				}
				foreach (Element rightButton in rightButtons)
				{
					if (rightButton.focused && !LevelBase.isAnimating(rightButton))
					{
						moveRight();
						rightButton.current = 0;
						LevelBase.unstamp(rightButton);
						LevelBase.stampNow(rightButton, buttonAnimationSpeed, 0, false);
					}
				}
			}

			// Update
			if (type == InteractionEventType.Update)
				updateShapePositions(LevelTime.deltaTime);
		}
	}

	/// <summary>
	/// Up lowers y, since row 0 is the top; if that step is blocked, the direction is cleared and a
	/// jitter target 0.75 units toward the wall is set instead.
	/// </summary>
	private void moveUp()
	{
		shape.moveDirectionY = -1;
		if (!canShapeMove())
		{
			shape.moveDirectionY = 0;
			shape.targetTempOffset = shapeJitterDistance * shape.transform.up;
		}
	}
	private void moveDown()
	{
		shape.moveDirectionY = 1;
		if (!canShapeMove())
		{
			shape.moveDirectionY = 0;
			shape.targetTempOffset = shapeJitterDistance * -shape.transform.up;
		}
	}
	/// <summary>
	/// Same pattern along x: left lowers x, right raises it.
	/// </summary>
	private void moveLeft()
	{
		shape.moveDirectionX = -1;
		if (!canShapeMove())
		{
			shape.moveDirectionX = 0;
			shape.targetTempOffset = shapeJitterDistance * -shape.transform.right;
		}
	}
	private void moveRight()
	{
		shape.moveDirectionX = 1;
		if (!canShapeMove())
		{
			shape.moveDirectionX = 0;
			shape.targetTempOffset = shapeJitterDistance * shape.transform.right;
		}
	}

	/// <summary>
	/// Each frame advances the piece toward its next cell, found by wrapping x and y with Repeat
	/// over the grid size. The direction stays set until canShapeMove fails, so one press slides
	/// the piece across every open cell in a row.
	/// </summary>
	private void updateShapePositions(float deltaTime = float.PositiveInfinity)
	{
		if (shape.IsMoving())
		{
			int newY = Repeat(shape.y + shape.moveDirectionY, gridWorldSpaceTransforms.GetLength(0));
			int newX = Repeat(shape.x + shape.moveDirectionX, gridWorldSpaceTransforms.GetLength(1));
			Transform targetTransform = gridWorldSpaceTransforms[newY, newX];

			// A dot product under .99 means the next cell faces another way (more than about 8
			// degrees apart): the piece first slides into the target's plane, then rotates at 180
			// degrees a second until aligned, only then reaching the else branch.
			if (Vector3.Dot(targetTransform.forward, shape.transform.forward) < .99)
			{
				Vector3 offset = shape.basePosition - targetTransform.position;
				// Removes the part of the offset along the target's forward; e.g. a target at the
				// origin facing +z and a base at (2, 0, 5) give (2, 0, 0).
				Vector3 projection = targetTransform.position + offset - Vector3.Project(offset, targetTransform.forward);
				shape.basePosition = Vector3.MoveTowards(shape.basePosition, projection, deltaTime * shapeMoveSpeed);
				if (Vector3.Distance(shape.basePosition, projection) < .01f)
				{
					shape.basePosition = projection;
					shape.transform.rotation = Quaternion.RotateTowards(shape.transform.rotation, targetTransform.rotation, deltaTime * shapeRotationSpeed);
				}
			}
			else
			{
				shape.transform.rotation = targetTransform.rotation;

				shape.basePosition = Vector3.MoveTowards(shape.basePosition, targetTransform.position, deltaTime * shapeMoveSpeed);
				// Arrival within .01 commits the new cell, and the next step is tested again from
				// there.
				if (Vector3.Distance(shape.basePosition, targetTransform.position) < .01f)
				{
					shape.x = newX;
					shape.y = newY;

					// The goal is checked before teleporters so a piece that reaches the goal
					// stays there, drawn on the end cell.
					if (shape.x == endX && shape.y == endY)
					{
						shape.moveDirectionX = 0;
						shape.moveDirectionY = 0;
						shape.transform.position = shape.basePosition + shape.tempOffset;
						return;
					}
					// A teleport swaps both grid coordinates and basePosition to the destination
					// anchor without animation; the slide then continues from there in the same
					// direction if open.
					for (int i = 0; i < teleporters.Count; i ++)
					{
						if (shape.x == teleporters[i][0].x && shape.y == teleporters[i][0].y)
						{
							shape.x = Mathf.RoundToInt(teleporters[i][1].x);
							shape.y = Mathf.RoundToInt(teleporters[i][1].y);
							shape.basePosition = gridWorldSpaceTransforms[shape.y, shape.x].position;
							break;
						}
					}

					// A blocked next step ends the slide: basePosition snaps onto the anchor and
					// both directions clear, so IsMoving turns false unless a jitter is pending.
					if (!canShapeMove())
					{
						shape.basePosition = gridWorldSpaceTransforms[shape.y, shape.x].position;
						shape.moveDirectionX = 0;
						shape.moveDirectionY = 0;
					}
				}
			}
		}

		// tempOffset moves toward its target at 10 units a second; on arrival the target resets to
		// zero so it comes back. A 0.75 bump takes 0.075 s out and 0.075 s back.
		if (shape.targetTempOffset != Vector3.zero || shape.tempOffset != Vector3.zero)
		{
			shape.tempOffset = Vector3.MoveTowards(shape.tempOffset, shape.targetTempOffset, shapeJitterSpeed * deltaTime);

			if (shape.tempOffset == shape.targetTempOffset)
				shape.targetTempOffset = Vector3.zero;
		}

		// The drawn position is the cell-aligned base plus the jitter.
		shape.transform.position = shape.basePosition + shape.tempOffset;
	}

	/// <summary>
	/// Wraps an index into [0, length) for negative values as well, so Repeat(-1, 5) gives 4 while
	/// Repeat(7, 5) gives 2.
	/// </summary>
	private int Repeat(int value, int length)
	{
		// C#'s % keeps the dividend's sign, hence adding length in the negative branch; callers
		// pass values at most one step outside the range.
		if (value >= 0)
			return value % length;
		else
			return length + value % length;
	}

	private bool canShapeMove()
	{
		// Right checks the wall on the current cell's right edge; without wrapping, x at or past
		// the blocker width is refused before indexing.
		if (shape.moveDirectionX == 1 && !((!canWrapX && shape.x >= horizontalBlockers.GetLength(1)) || horizontalBlockers[shape.y, shape.x]))
			return true;
		// Left checks the previous column's edge, wrapped so column 0 looks at the last column
		// when canWrapX is set.
		if (shape.moveDirectionX == -1 && !((!canWrapX && shape.x <= 0) || horizontalBlockers[shape.y, Repeat(shape.x - 1, horizontalBlockers.GetLength(1))]))
			return true;
		// Down and up mirror the x checks with verticalBlockers rows: down uses the current row's
		// lower edge, up the row above.
		if (shape.moveDirectionY == 1 && !((!canWrapY && shape.y >= verticalBlockers.GetLength(0)) || verticalBlockers[shape.y, shape.x]))
			return true;
		if (shape.moveDirectionY == -1 && !((!canWrapY && shape.y <= 0) || verticalBlockers[Repeat(shape.y - 1, verticalBlockers.GetLength(0)), shape.x]))
			return true;
		return false;
	}

	/// <summary>
	/// Grid position, direction and layered world position of the piece: basePosition follows the
	/// cells and tempOffset carries the jitter on top.
	/// </summary>
	class Shape
	{
		public int x;
		public int y;
		public int moveDirectionX;
		public int moveDirectionY;
		public Vector3 basePosition;
		public Vector3 tempOffset;
		public Vector3 targetTempOffset;
		public Transform transform;

		/// <summary>
		/// Reads in the order save writes; the transform is kept from construction.
		/// </summary>
		public void load(BinaryReader reader)
		{
			x = reader.ReadInt32();
			y = reader.ReadInt32();
			moveDirectionX = reader.ReadInt32();
			moveDirectionY = reader.ReadInt32();
			basePosition = UnityUtils.readVector3(reader);
			tempOffset = UnityUtils.readVector3(reader);
			targetTempOffset = UnityUtils.readVector3(reader);
		}

		public void save(BinaryWriter writer)
		{
			writer.Write(x);
			writer.Write(y);
			writer.Write(moveDirectionX);
			writer.Write(moveDirectionY);

			UnityUtils.writeVector3(writer, basePosition);
			UnityUtils.writeVector3(writer, tempOffset);
			UnityUtils.writeVector3(writer, targetTempOffset);
		}

		/// <summary>
		/// A jitter still under way (tempOffset not at its target) counts as moving, which blocks
		/// input until it settles.
		/// </summary>
		public bool IsMoving()
		{
			// True if either of these are occuring
			return moveDirectionX != 0 || moveDirectionY != 0 || tempOffset != targetTempOffset;
		}
		public Shape(Transform transform, int x, int y)
		{
			moveDirectionX = 0;
			moveDirectionY = 0;
			basePosition = transform.position;
			tempOffset = Vector3.zero;
			targetTempOffset = Vector3.zero;
			this.x = x;
			this.y = y;
			this.transform = transform;
		}
	}
}
