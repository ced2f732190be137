/*
 * Runs a grid sliding puzzle: pieces held in DragObject records are dragged cell by cell over a
 * jagged layout of GridMark bit flags, and the second constructor adds at most two rotating
 * blockers whose occupied cells change as they turn. process handles input: on Click or DragEnd it
 * moves focused pieces along their current axis, clamped to reachable cells, and turns focused
 * blockers unless a box cast hits another piece; on Update it eases released pieces to their cell
 * positions, snaps blockers to hotspots and rewrites their cells in the layout. canMoveToPlace is
 * the shared legality check behind target choice, axis switching and the clamp bounds. isSolved
 * latches once the piece whose element is the slider rests on a Goal cell, and save and load
 * stream the state in one matching field order.
 */
using UnityEngine;

public class SlidePuzzle {

	/// <summary>
	/// Each value is a separate bit, so one cell can carry several marks, e.g. Empty plus BlockerA
	/// is 2 | 16 = 18; the code tests a mark with a bitwise AND against it.
	/// </summary>
	public enum GridMark {
		Wall = 1,
		Empty = 1 << 1,
		SliderPath = 1 << 2,
		Goal = 1 << 3,
		BlockerA = 1 << 4,
		BlockerAPivot = 1 << 5,
		BlockerB = 1 << 6,
		BlockerBPivot = 1 << 7,
	}

	/// <summary>
	/// In process, a Horizontal piece changes its grid y index and localPosition.y, and a Vertical
	/// piece changes its grid x index and localPosition.x.
	/// </summary>
	public enum SliderState {
		Horizontal,
		Vertical
	}
	
	/// <summary>
	/// Set only by the constructor that takes rotationBlockers; Update indexes it with the picked
	/// hotspot and with each blocker's remembered lastHotspot.
	/// </summary>
	private Hotspot[] hotspot4;

	/// <summary>
	/// Local position of every grid cell, indexed [x][y] the same way as puzzleLayout; cells with
	/// no element get Vector3.zero.
	/// </summary>
	private Vector3[][] positions;
	private DragObject[] objects;
	private Element slider;

	/// <summary>
	/// Reads fields in the same order save writes them and fills the existing arrays in place, so
	/// they must already exist with the saved lengths; a -1 count means the field was null at save
	/// time and leaves the current array as it is.
	/// </summary>
	public void load(System.IO.BinaryReader reader) {
		int objectCount;
		int blockerCount;
		int lastPosCount;
		int notMovingCount;
		int differenceCount;
		if (reader.ReadInt32() != -1) {
			// The count just read is only compared with -1; the loop bounds come from the already
			// allocated jagged array.
			for (int i = 0; i < positions.Length; i++) {
				for (int j = 0; j < positions[i].Length; j++) {
					positions[i][j] = UnityUtils.readVector3(reader);
				}
			}
		}
		objectCount = reader.ReadInt32();
		if (objectCount != -1) {
			for (int i = 0; i < objectCount; i++) {
				objects[i].load(reader);
			}
		}
		// Paired with CameraControls.writeElement in save, so both must agree on the element
		// encoding.
		slider = CameraControls.readElement(reader);
		dragSpeed = reader.ReadSingle();
		blockerCount = reader.ReadInt32();
		if (blockerCount != -1) {
			for (int i = 0; i < blockerCount; i++) {
				rotBlockers[i].load(reader);
			}
		}
		if (reader.ReadInt32() != -1) {
			for (int i = 0; i < puzzleLayout.Length; i++) {
				for (int j = 0; j < puzzleLayout[i].Length; j++) {
					puzzleLayout[i][j] = (GridMark)reader.ReadInt32();
				}
			}
		}
		alreadySolved = reader.ReadBoolean();
		lastPosCount = reader.ReadInt32();
		if (lastPosCount != -1) {
			for (int i = 0; i < lastPosCount; i++) {
				movedSliderLastFramePos[i] = UnityUtils.readVector3(reader);
			}
		}
		notMovingCount = reader.ReadInt32();
		if (notMovingCount != -1) {
			for (int i = 0; i < notMovingCount; i++) {
				movedSliderNotMovingFor[i] = reader.ReadSingle();
			}
		}
		differenceCount = reader.ReadInt32();
		if (differenceCount != -1) {
			for (int i = 0; i < differenceCount; i++) {
				last5FrameDifference[i] = UnityUtils.readVector3(reader);
			}
		}
		// Restoring the write index lets addNewDifference continue at the same ring slot.
		nextDifferenceIndex = reader.ReadInt32();
	}

	/// <summary>
	/// Each array is written as its length, or -1 when null, followed by its items; jagged arrays
	/// store only the outer length, so load relies on inner lengths already being allocated.
	/// </summary>
	public void save(System.IO.BinaryWriter writer) {
		if(positions == null) {
			writer.Write(-1);
		} else {
			writer.Write(positions.Length);
			for(int i = 0; i < positions.Length; i ++) {
				for(int j = 0; j < positions[i].Length; j ++) {
					UnityUtils.writeVector3(writer, positions[i][j]);
				}
			}
		}
		if(objects == null) {
			writer.Write(-1);
		} else {
			writer.Write(objects.Length);
			for(int i = 0; i < objects.Length; i ++) {
				objects[i].save(writer);
			}
		}
		CameraControls.writeElement(writer, slider);
		// rotBlockers is null when the first constructor built the puzzle, so it is written as -1
		// in that case.
		writer.Write(dragSpeed);		if(rotBlockers == null) {
			writer.Write(-1);
		} else {
			writer.Write(rotBlockers.Length);
			for(int i = 0; i < rotBlockers.Length; i ++) {
				rotBlockers[i].save(writer);
			}
		}
		if(puzzleLayout == null) {
			writer.Write(-1);
		} else {
			writer.Write(puzzleLayout.Length);
			for(int i = 0; i < puzzleLayout.Length; i ++) {
				for(int j = 0; j < puzzleLayout[i].Length; j ++) {
					writer.Write((int)puzzleLayout[i][j]);
				}
			}
		}
		writer.Write(alreadySolved);		if(movedSliderLastFramePos == null) {
			writer.Write(-1);
		} else {
			writer.Write(movedSliderLastFramePos.Length);
			for(int i = 0; i < movedSliderLastFramePos.Length; i ++) {
				UnityUtils.writeVector3(writer, movedSliderLastFramePos[i]);
			}
		}
		if(movedSliderNotMovingFor == null) {
			writer.Write(-1);
		} else {
			writer.Write(movedSliderNotMovingFor.Length);
			for(int i = 0; i < movedSliderNotMovingFor.Length; i ++) {
				writer.Write(movedSliderNotMovingFor[i]);
			}
		}
		if(last5FrameDifference == null) {
			writer.Write(-1);
		} else {
			writer.Write(last5FrameDifference.Length);
			for(int i = 0; i < last5FrameDifference.Length; i ++) {
				UnityUtils.writeVector3(writer, last5FrameDifference[i]);
			}
		}
		writer.Write(nextDifferenceIndex);
	}



	/// <summary>
	/// Builds a puzzle with no rotating blockers: rotBlockers and hotspot4 stay null, so process
	/// skips all blocker handling. Cell positions are snapshots of each element's localPosition at
	/// construction time.
	/// </summary>
	public SlidePuzzle(GridMark[][] puzzleLayout, Element[][] positionsElements, DragObject[] objects, Element slider, float dragSpeed = 1f) {
		this.puzzleLayout = puzzleLayout;

		// Both arrays run parallel to objects: index i tracks the sound state of objects[i].
		this.movedSliderLastFramePos = new Vector3[objects.Length];
		this.movedSliderNotMovingFor = new float[objects.Length];

		this.positions = new Vector3[positionsElements.Length][];
		for(int x = 0; x < positionsElements.Length; x++) {
			this.positions[x] = new Vector3[positionsElements[x].Length];
			for(int y = 0; y < positionsElements[x].Length; y++) {
				if(positionsElements[x][y] != null) {
					this.positions[x][y] = positionsElements[x][y].gameObject.transform.localPosition;
				} else {
					this.positions[x][y] = Vector3.zero;
				}
			}
		}
		this.objects = objects;
		this.slider = slider;
		this.dragSpeed = dragSpeed;

		// Must run before process, because addNewDifference and getLast5DifferenceSum index
		// last5FrameDifference.
		initLastDifferences();
	}

	private float dragSpeed;
	private RotBlocker[] rotBlockers;
	private GridMark[][] puzzleLayout;

	/// <summary>
	/// Set by isSolved; once true, process returns at once and isSolved keeps returning true.
	/// </summary>
	private bool alreadySolved = false;

	private Vector3[] movedSliderLastFramePos;
	private float[] movedSliderNotMovingFor;
	/// <summary>
	/// Ring buffer of recent CameraControls.differenceFrame values; initLastDifferences sizes it to
	/// 10 entries.
	/// </summary>
	private Vector3[] last5FrameDifference;
	private int nextDifferenceIndex = 0;

	/// <summary>
	/// One rotating blocker: x and y list the cells it covers, the pivot is its centre cell and
	/// size is the number of arm cells on each side. lastFrameCurrent, lastHotspot and
	/// returnToLastHotspot carry the snapping state from one Update to the next.
	/// </summary>
	private class RotBlocker {
		public int[] x;
		public int[] y;
		public int xPivot;
		public int yPivot;
		public int size;
		public Element element;
		public GridMark blockerType;

		public float lastFrameCurrent;
		public int lastHotspot;
		public bool returnToLastHotspot;

		/// <summary>
		/// HIT_MAX_MOVE caps the turn that hitSomething probes, so the look-ahead cast rotates at
		/// most 0.01 × 200 = 2 degrees. load fills x and y in place, so both arrays must already
		/// hold the saved counts.
		/// </summary>
		private const float HIT_MAX_MOVE = 0.01f;        public void load(System.IO.BinaryReader reader) {
			int xCount;
			int yCount;
			xCount = reader.ReadInt32();
			if(xCount != -1) {
				for(int i = 0; i < xCount; i++) {
					x[i] = reader.ReadInt32();
				}
			}
			yCount = reader.ReadInt32();
			if(yCount != -1) {
				for(int j = 0; j < yCount; j++) {
					y[j] = reader.ReadInt32();
				}
			}
			xPivot = reader.ReadInt32();
			yPivot = reader.ReadInt32();			size = reader.ReadInt32();
			element = CameraControls.readElement(reader);
			blockerType = (GridMark)reader.ReadInt32();			lastFrameCurrent = reader.ReadSingle();			lastHotspot = reader.ReadInt32();			returnToLastHotspot = reader.ReadBoolean();
		}		public void save(System.IO.BinaryWriter writer) {
			if(x == null) {
				writer.Write(-1);
			} else {
				writer.Write(x.Length);
				for(int i = 0; i < x.Length; i ++) {
					writer.Write(x[i]);
				}
			}
			if(y == null) {
				writer.Write(-1);
			} else {
				writer.Write(y.Length);
				for(int i = 0; i < y.Length; i ++) {
					writer.Write(y[i]);
				}
			}
			writer.Write(xPivot);
			writer.Write(yPivot);			writer.Write(size);
			CameraControls.writeElement(writer, element);
			writer.Write((int)blockerType);			writer.Write(lastFrameCurrent);			writer.Write(lastHotspot);			writer.Write(returnToLastHotspot);
		}

		public RotBlocker(int[] x, int[] y, int xPivot, int yPivot, int size, Element element, GridMark blockerType) {
			this.x = x;
			this.y = y;
			this.xPivot = xPivot;
			this.yPivot = yPivot;
			this.size = size;
			this.element = element;
			this.blockerType = blockerType;

			// Starting at -1 makes the first Update measure its movement against -1 rather than
			// against a real previous reading.
			this.lastFrameCurrent = -1f;
		}

		/// <summary>
		/// Casts the blocker's box collider twice, once turned by the clamped move and once at its
		/// present rotation, and reports a hit if either cast touches any drag piece or any other
		/// blocker.
		/// </summary>
		public bool hitSomething(DragObject[] puzzleObjects, RotBlocker[] puzzleRotObjects, float move) {
			// E.g. a move of 0.5 becomes 0.01, so a large drag step probes only the next small
			// slice of rotation.
			move = Mathf.Clamp(move, -HIT_MAX_MOVE, HIT_MAX_MOVE);

			BoxCollider col = this.element.gameObject.GetComponent<BoxCollider>();

			// The look-ahead rotation adds move × -200 degrees about y, matching the sign of the
			// -move later passed to stateOffset; box half extents are col.size × 50, cast along
			// transform.up for up to 100 units.
			RaycastHit[] hitsAfterMove = Physics.BoxCastAll(col.bounds.center, col.size * 50,
				col.transform.up,
				col.transform.rotation * Quaternion.Euler(0,move*-200,0),
				100);

			RaycastHit[] hitsNow = Physics.BoxCastAll(col.bounds.center, col.size * 50,
				col.transform.up,
				col.transform.rotation,
				100);

			if(checkHitObjects(hitsAfterMove, puzzleObjects, puzzleRotObjects)) {
				return true;
			}
			// Testing the present pose too means a blocker that already overlaps something counts
			// as blocked, even when the turn would move it away.
			if(checkHitObjects(hitsNow, puzzleObjects, puzzleRotObjects)) {
				return true;
			}

			return false;
		}

		/// <summary>
		/// Returns on the first hit whose GameObject belongs to a drag piece or to another blocker.
		/// The element != this.element test keeps the blocker's own collider from stopping it.
		/// </summary>
		private bool checkHitObjects(RaycastHit[] hits, DragObject[] puzzleObjects, RotBlocker[] puzzleRotObjects) {
			foreach(RaycastHit hit in hits) {
				for(int i = 0; i < puzzleObjects.Length; i ++) {
					if(hit.transform.gameObject == puzzleObjects[i].dragElement.gameObject) {
						return true;
					}
				}
				for(int i = 0; i < puzzleRotObjects.Length; i ++) {
					if(hit.transform.gameObject == puzzleRotObjects[i].element.gameObject && puzzleRotObjects[i].element != this.element) {
						return true;
					}
				}
			}
			return false;
		}
	}

	/// <summary>
	/// currentX/currentY is the cell the piece logically occupies, and the one canMoveToPlace
	/// treats as taken. targetX/targetY is the neighbour chosen during a drag; current moves to
	/// target only when the piece gets close enough to that cell's position.
	/// </summary>
	public class DragObject {
		public Element dragElement;
		public int currentX;
		public int currentY;
		public int targetX;
		public int targetY;

		public SlidePuzzle.SliderState state;        public void load(System.IO.BinaryReader reader) {
			dragElement = CameraControls.readElement(reader);
			currentX = reader.ReadInt32();
			currentY = reader.ReadInt32();
			targetX = reader.ReadInt32();
			targetY = reader.ReadInt32();
			state = (SlidePuzzle.SliderState)reader.ReadInt32();
		}		public void save(System.IO.BinaryWriter writer) {
			CameraControls.writeElement(writer, dragElement);
			writer.Write(currentX);
			writer.Write(currentY);
			writer.Write(targetX);
			writer.Write(targetY);
			writer.Write((int)state);
		}

		public DragObject(Element dragElement, int currentX, int currentY) {
			this.dragElement = dragElement;
			this.currentX = currentX;
			this.currentY = currentY;			targetX = currentX;
			targetY = currentY;
			this.state = SlidePuzzle.SliderState.Horizontal;
		}
	}

	/// <summary>
	/// Same setup as the first constructor, plus rotating blockers. It scans the layout for cells
	/// marked BlockerA or BlockerAPivot and for cells marked BlockerB or BlockerBPivot, collects
	/// their coordinates and takes the pivot from the pivot bit. If several cells carry one pivot
	/// bit, the last one in scan order wins.
	/// </summary>
	public SlidePuzzle(GridMark[][] puzzleLayout, Element[][] positionsElements, DragObject[] objects, Element slider, Element[] rotationBlockers, float dragSpeed = 1f) {
		this.puzzleLayout = puzzleLayout;

		this.movedSliderLastFramePos = new Vector3[objects.Length];
		this.movedSliderNotMovingFor = new float[objects.Length];

		this.positions = new Vector3[positionsElements.Length][];
		for(int x = 0; x < positionsElements.Length; x++) {
			this.positions[x] = new Vector3[positionsElements[x].Length];
			for(int y = 0; y < positionsElements[x].Length; y++) {
				if(positionsElements[x][y] != null) {
					this.positions[x][y] = positionsElements[x][y].gameObject.transform.localPosition;
				} else {
					this.positions[x][y] = Vector3.zero;
				}
			}
		}
		this.objects = objects;
		this.slider = slider;
		this.dragSpeed = dragSpeed;

		initLastDifferences();

		// One slot per supplied element; the Resize below trims the slots no blocker filled.
		rotBlockers = new RotBlocker[rotationBlockers.Length];

		int aX = -1;
		int aY = -1;
		var aXs = new System.Collections.Generic.List<int>();
		var aYs = new System.Collections.Generic.List<int>();
		int bX = -1;
		int bY = -1;
		var bXs = new System.Collections.Generic.List<int>();
		var bYs = new System.Collections.Generic.List<int>();
		// i is the outer index and j the inner one. A cell that has both A bits is added only
		// once, because the two tests share one branch.
		for(int i = 0; i < puzzleLayout.Length; i ++) {
			for(int j = 0; j < puzzleLayout[i].Length; j ++) {
				if((puzzleLayout[i][j] & GridMark.BlockerA) != 0 || (puzzleLayout[i][j] & GridMark.BlockerAPivot) != 0) {
					if((puzzleLayout[i][j] & GridMark.BlockerAPivot) != 0) {
						aX = i;
						aY = j;
					}
					aXs.Add(i);
					aYs.Add(j);
				}
				if((puzzleLayout[i][j] & GridMark.BlockerB) != 0 || (puzzleLayout[i][j] & GridMark.BlockerBPivot) != 0) {
					if((puzzleLayout[i][j] & GridMark.BlockerBPivot) != 0) {
						bX = i;
						bY = j;
					}
					bXs.Add(i);
					bYs.Add(j);
				}
			}
		}
		// Blocker A always takes the first element in rotationBlockers. If there is no A pivot,
		// blocker B takes element 0. The array is then trimmed to the blockers found.
		int found = 0;
		if(aX != -1) {
			// size counts the arm cells on one side, e.g. a pivot with two cells on each side
			// gives 5 cells and (5 - 1) / 2 = 2.
			rotBlockers[found] = new RotBlocker(aXs.ToArray(), aYs.ToArray(), aX, aY, (aXs.Count - 1) / 2, rotationBlockers[found], GridMark.BlockerA);
			found ++;
		}
		if(bX != -1) {
			rotBlockers[found] = new RotBlocker(bXs.ToArray(), bYs.ToArray(), bX, bY, (bXs.Count - 1) / 2, rotationBlockers[found], GridMark.BlockerB);
			found ++;
		}

		// Loops over rotBlockers then see only constructed blockers, e.g. two elements supplied
		// but only an A pivot found gives length 1.
		System.Array.Resize(ref rotBlockers, found);

		hotspot4 = LevelBase.regularHotspots(4);
	}

	/// <summary>
	/// Click and DragEnd move focused pieces and blockers; Update plays drag sounds and settles
	/// released pieces and blockers; any other event type does nothing.
	/// </summary>
	public void process(InteractionEventType type) {
		if(alreadySolved) {
			return;
		}

		if(type == InteractionEventType.Click || type == InteractionEventType.DragEnd) {
			for(int i = 0; i < objects.Length; i ++) {
				DragObject obj = objects[i];

				if(obj.dragElement.focused) {
					// The drag history is filled only while some piece is focused, once per
					// focused piece.
					addNewDifference(CameraControls.differenceFrame);
					// MOVING VERTICALY
					if(obj.state == SliderState.Horizontal) {
						// Frame deltas of 0.01 or less leave the previous target unchanged.
						// Positive x aims at grid y - 1 and negative x at y + 1, and a blocked
						// neighbour sets the target back to the current cell.
						if(Mathf.Abs(CameraControls.differenceFrame.x) > 0.01f) {
							if(CameraControls.differenceFrame.x > 0) {
								if(!canMoveToPlace(obj, obj.currentX, obj.currentY - 1)) {
									obj.targetX = obj.currentX;
									obj.targetY = obj.currentY;
								} else {
									obj.targetX = obj.currentX;
									obj.targetY = obj.currentY - 1;
								}
							} else {
								if(!canMoveToPlace(obj, obj.currentX, obj.currentY + 1)) {
									obj.targetX = obj.currentX;
									obj.targetY = obj.currentY;
								} else {
									obj.targetX = obj.currentX;
									obj.targetY = obj.currentY + 1;
								}
							}
							// currentY commits only when the piece comes within 0.01 of the target
							// cell's y on its approach side, e.g. a piece at 0.305 heading to a
							// cell at 0.30 commits, since 0.005 < 0.01.
							if(obj.targetY != obj.currentY) {
								if(obj.targetY < obj.currentY) {
									if(obj.dragElement.gameObject.transform.localPosition.y - positions[obj.targetX][obj.targetY].y < 0.01f) {
										obj.currentY = obj.targetY;
									}
								} else {
									if(positions[obj.targetX][obj.targetY].y - obj.dragElement.gameObject.transform.localPosition.y < 0.01f) {
										obj.currentY = obj.targetY;
									}
								}
							}
						}
						// CONVERT TO VERTICAL MOVE IF SIBLING IS EMPTY AND X MOVEMENT
						if(Mathf.Abs(obj.dragElement.gameObject.transform.localPosition.y - positions[obj.currentX][obj.currentY].y) < 0.015f) {
							// An axis switch is considered only while the piece sits within 0.015
							// of its cell's y, so it cannot leave the row between cells.
							Vector3 recentDrag = getLast5DifferenceSum();
							// The averaged history is only compared by magnitude. When the y part
							// dominates and a grid x neighbour is free, the piece switches to
							// Vertical, and the Vertical block below runs in this same call.
							if(Mathf.Abs(recentDrag.x) < Mathf.Abs(recentDrag.y)) {
								if(hasVerticalEmptySibling(obj, obj.currentX, obj.currentY)) {
									obj.state = SliderState.Vertical;
								}
							}
						}

						// APPLY MOVEMENT
						Vector3 pos = obj.dragElement.gameObject.transform.localPosition;
						// Drag x drives local y: with dragSpeed 1, differenceFrame.x = 1 moves
						// pos.y by -0.09. Pinning pos.x to the cell's x keeps the piece on its
						// row.
						pos.y += (CameraControls.differenceFrame.x) * -0.09f * dragSpeed;
						// The bounds are the y positions of the farthest reachable cells on each
						// side, so the piece cannot be dragged into a blocked cell.
						pos.y = Mathf.Clamp(pos.y, getMostLeft(obj, obj.currentX, obj.currentY), getMostRight(obj, obj.currentX, obj.currentY));
						pos.x = positions[obj.currentX][obj.currentY].x;
						obj.dragElement.gameObject.transform.localPosition = pos;
					}
					// MOVING HORIZONTALLY
					if(obj.state == SliderState.Vertical) {
						// Negative y aims at grid x - 1 and positive at x + 1, with the same
						// fallback to the current cell when blocked.
						if(Mathf.Abs(CameraControls.differenceFrame.y) > 0.01f) {
							if(CameraControls.differenceFrame.y < 0) {
								if(!canMoveToPlace(obj, obj.currentX - 1, obj.currentY)) {
									obj.targetX = obj.currentX;
									obj.targetY = obj.currentY;
								} else {
									obj.targetX = obj.currentX - 1;
									obj.targetY = obj.currentY;
								}
							} else {
								if(!canMoveToPlace(obj, obj.currentX + 1, obj.currentY)) {
									obj.targetX = obj.currentX;
									obj.targetY = obj.currentY;
								} else {
									obj.targetX = obj.currentX + 1;
									obj.targetY = obj.currentY;
								}
							}
							// The commit tolerance on this axis is 0.02 rather than 0.01.
							if(obj.targetX != obj.currentX) {
								if(obj.targetX > obj.currentX) {
									if(obj.dragElement.gameObject.transform.localPosition.x - positions[obj.targetX][obj.targetY].x < 0.02f) {
										obj.currentX = obj.targetX;
									}
								} else {
									if(positions[obj.targetX][obj.targetY].x - obj.dragElement.gameObject.transform.localPosition.x < 0.02f) {
										obj.currentX = obj.targetX;
									}
								}
							}
						}
						// CONVERT TO HORIZONTAL MOVE IF SIBLING IS EMPTY AND Y MOVEMENT
						if(Mathf.Abs(obj.dragElement.gameObject.transform.localPosition.x - positions[obj.currentX][obj.currentY].x) < 0.01f) {
							// Mirror of the switch above: an x-dominant recent drag with a free
							// grid y neighbour returns the piece to Horizontal, tested only within
							// 0.01 of the cell's x.
							Vector3 recentDrag = getLast5DifferenceSum();
							if(Mathf.Abs(recentDrag.x) > Mathf.Abs(recentDrag.y)) {
								if(hasHorizontalEmptySibling(obj, obj.currentX, obj.currentY)) {
									obj.state = SliderState.Horizontal;
								}
							}
						}

						// APPLY MOVEMENT
						Vector3 pos = obj.dragElement.gameObject.transform.localPosition;
						// Drag y drives local x with the same -0.09 × dragSpeed scale, clamped
						// between the farthest reachable cells in grid x.
						pos.x += (CameraControls.differenceFrame.y) * -0.09f * dragSpeed;
						pos.x = Mathf.Clamp(pos.x, getMostDown(obj, obj.currentX, obj.currentY), getMostUp(obj, obj.currentX, obj.currentY));
						pos.y = positions[obj.currentX][obj.currentY].y;
						obj.dragElement.gameObject.transform.localPosition = pos;
					}
				}
			}

			if(rotBlockers != null) {
				for(int i = 0; i < rotBlockers.Length; i ++) {
					if(rotBlockers[i].element.focused) {
						// A user drag cancels any pending snap back. The rotation from dragRotate
						// is applied, negated, only when hitSomething finds no contact.
						rotBlockers[i].returnToLastHotspot = false;

						float move = LevelBase.dragRotate(type, rotBlockers[i].element, false);

						if(!rotBlockers[i].hitSomething(objects, rotBlockers, move)) {
							LevelBase.stateOffset(rotBlockers[i].element, -move, true);
						}
					}
				}
			}
		} else if(type == InteractionEventType.Update) {
			for(int i = 0; i < objects.Length; i ++) {
				// Movement is judged on world position against the previous Update. Moving starts
				// the sound if needed and resets the idle timer; standing still adds deltaTime,
				// and after more than 0.2 seconds idle the sound is paused.
				if(objects[i].dragElement != null && movedSliderLastFramePos[i] != objects[i].dragElement.gameObject.transform.position) {
					if(!objects[i].dragElement.soundCustom.isPlaying()) {
						AudioPlayer.play(objects[i].dragElement.soundCustom);
					}
					movedSliderNotMovingFor[i] = 0;
				} else {
					movedSliderNotMovingFor[i] += LevelTime.deltaTime;
					if(movedSliderNotMovingFor[i] > 0.2f && objects[i].dragElement.soundCustom.isPlaying()) {
						objects[i].dragElement.soundCustom.source.Pause();
					}
				}
				// Stored every Update, so the next call compares against exactly one frame back.
				movedSliderLastFramePos[i] = objects[i].dragElement.gameObject.transform.position;
			}

			if(Input.GetKeyDown(KeyCode.O)) {
				printGrid();
			}

			for(int i = 0; i < objects.Length; i ++) {
				DragObject obj = objects[i];

				if(!objects[i].dragElement.focused) {
					// MOVE TO FINAL POS
					Vector3 pos = obj.dragElement.gameObject.transform.localPosition;
					// Released pieces ease toward their current cell at 0.05 units per second,
					// e.g. a 0.02 gap at deltaTime 0.1 closes in 4 steps of 0.005.
					pos = Vector3.MoveTowards(pos, positions[obj.currentX][obj.currentY], LevelTime.deltaTime * 0.05f);
					obj.dragElement.gameObject.transform.localPosition = pos;
				}
			}

			if(rotBlockers != null) {
				for(int i = 0; i < rotBlockers.Length; i ++) {
					if(!rotBlockers[i].element.focused) {
						// The layout cells are rewritten from the nearest hotspot first, so
						// canMoveToPlace sees the blocker's snapped orientation.
						updateBlockers(rotBlockers[i]);

						int pickHotspotIndex = LevelBase.pickHotspotIndex(rotBlockers[i].element, hotspot4);

						// The probe's sign depends on which side of the picked hotspot the blocker
						// sits; its size, deltaTime × 5, is clamped to 0.01 inside hitSomething.
						float push = rotBlockers[i].element.current - hotspot4[pickHotspotIndex].position > 0 ? LevelTime.deltaTime * 5 : -LevelTime.deltaTime * 5;
						bool hitSomething = rotBlockers[i].hitSomething(objects, rotBlockers, push);

						// Rotation since the previous Update; a value within 0.02 of zero is
						// treated below as the blocker having settled.
						float currentDif = rotBlockers[i].element.current - rotBlockers[i].lastFrameCurrent;
						rotBlockers[i].lastFrameCurrent = rotBlockers[i].element.current;

						// Handles the step between picked index 3 and remembered 0 (and 4 back to
						// 0) when blocked: lastHotspot is replaced and a return to it is forced.
						if(rotBlockers[i].lastHotspot == 0 && pickHotspotIndex == 3 && hitSomething) {
							Debug.LogWarning("Switching to 4");
							rotBlockers[i].lastHotspot = 4;
							rotBlockers[i].returnToLastHotspot = true;
						} else if(rotBlockers[i].lastHotspot == 4 && pickHotspotIndex == 0 && hitSomething) {
							Debug.LogWarning("Switching to 0");
							rotBlockers[i].lastHotspot = 0;
							rotBlockers[i].returnToLastHotspot = true;
						}

						// Settled and blocked forces a return to the remembered hotspot. Settled
						// and free records the picked hotspot, unless a return is already under
						// way.
						if(LevelBase.closeEnough(Mathf.Abs(currentDif), 0, 0.02f)) {
							if(hitSomething) {
								rotBlockers[i].returnToLastHotspot = true;
							} else {
								if(!rotBlockers[i].returnToLastHotspot) {
									rotBlockers[i].lastHotspot = pickHotspotIndex;
								}
							}
						}

						if(rotBlockers[i].returnToLastHotspot) {
							LevelBase.moveTowardsHotspot(rotBlockers[i].element, hotspot4[rotBlockers[i].lastHotspot], LevelTime.deltaTime);
							// The return ends once the blocker is within 0.02 of the remembered
							// hotspot's position.
							if(Mathf.Abs(rotBlockers[i].element.current - hotspot4[rotBlockers[i].lastHotspot].position) < 0.02f) {
								rotBlockers[i].returnToLastHotspot = false;
							}
						} else {
							LevelBase.moveTowardsHotspot(rotBlockers[i].element, hotspot4[pickHotspotIndex], LevelTime.deltaTime);
						}

						// Committing the current value after every unfocused update keeps the
						// element's stored state equal to where it was snapped.
						rotBlockers[i].element.commited = rotBlockers[i].element.current;
					}
				}
			}
		}
	}

	/// <summary>
	/// Debug dump, triggered by the O key in Update: one log line per grid x listing every cell's
	/// index and position, followed by a separator.
	/// </summary>
	private void printGrid() {
		for(int i = 0; i < positions.Length; i ++) {
			string line = "";
			for(int j = 0; j < positions[i].Length; j ++) {
				line += "i: " + i + "j: " + j + "pos: " + positions[i][j];
			}
			Debug.Log(line);
		}
		Debug.Log("-------------------");
	}

	/// <summary>
	/// The bounds checks come first, so the later layout indexing stays inside the arrays. Only the
	/// slider needs SliderPath, and every other piece needs Empty. Any piece whose current cell
	/// matches blocks the move, including obj itself.
	/// </summary>
	private bool canMoveToPlace(DragObject obj, int newTargetX, int newTargetY) {
		if(newTargetX < 0 || newTargetX >= puzzleLayout.Length) {
			return false;
		}
		if(newTargetY < 0 || newTargetY >= puzzleLayout[newTargetX].Length) {
			return false;
		}

		// Check if empty
		if(obj.dragElement != slider && (puzzleLayout[newTargetX][newTargetY] & GridMark.Empty) == 0) {
			return false;
		}
		// Check if slider and on slider path
		if(obj.dragElement == slider && (puzzleLayout[newTargetX][newTargetY] & GridMark.SliderPath) == 0) {
			return false;
		}

		// Check if is blocker
		if(puzzleLayout[newTargetX][newTargetY] >= GridMark.BlockerA && puzzleLayout[newTargetX][newTargetY] <= GridMark.BlockerBPivot) {
			return false;
		}


		for(int i = 0; i < objects.Length; i ++) {
			if(objects[i].currentX == newTargetX && objects[i].currentY == newTargetY) {
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// True when the cell at grid x - 1 or x + 1 in the same y accepts obj.
	/// </summary>
	private bool hasVerticalEmptySibling(DragObject obj, int x, int y) {
		if(x - 1 >= 0 && canMoveToPlace(obj, x - 1, y)) {
			return true;
		}
		if(x + 1 < puzzleLayout.Length && canMoveToPlace(obj, x + 1, y)) {
				return true;
		}
		return false;
	}

	/// <summary>
	/// True when the cell at grid y - 1 or y + 1 in the same x accepts obj.
	/// </summary>
	private bool hasHorizontalEmptySibling(DragObject obj, int x, int y) {
		if(y - 1 >= 0 && canMoveToPlace(obj, x, y - 1)) {
			return true;
		}
		if(y + 1 < puzzleLayout[x].Length && canMoveToPlace(obj, x, y + 1)) {
				return true;
		}
		return false;
	}

	/// <summary>
	/// Walks down from y - 1 and returns the y of the last free cell, e.g. from y = 3 with cell 1
	/// blocked it returns cell 2's y. If y - 1 is blocked it returns the piece's own cell, and with
	/// no block it returns cell 0's y.
	/// </summary>
	private float getMostLeft(DragObject obj, int x, int y) {
		for(int j = y - 1; j >= 0; j --) {
			if(!canMoveToPlace(obj, x, j)) {
				return positions[x][j + 1].y;
			}
		}
		return positions[x][0].y;
	}

	/// <summary>
	/// Mirror of getMostLeft toward higher y, ending at the row's last cell when nothing blocks.
	/// </summary>
	private float getMostRight(DragObject obj, int x, int y) {
		for(int j = y + 1; j < puzzleLayout[x].Length; j ++) {
			if(!canMoveToPlace(obj, x, j)) {
				return positions[x][j - 1].y;
			}
		}
		return positions[x][puzzleLayout[x].Length - 1].y;
	}

	/// <summary>
	/// Walks toward higher grid x and returns the x position of the last free cell before a block.
	/// </summary>
	private float getMostDown(DragObject obj, int x, int y) {
		for(int i = x + 1; i < puzzleLayout.Length; i ++) {
			if(!canMoveToPlace(obj, i, y)) {
				return positions[i - 1][y].x;
			}
		}
		return positions[puzzleLayout.Length - 1][y].x;
	}

	/// <summary>
	/// Walks toward lower grid x; with no block it returns the x position of row 0.
	/// </summary>
	private float getMostUp(DragObject obj, int x, int y) {
		for(int i = x - 1; i >= 0; i --) {
			if(!canMoveToPlace(obj, i, y)) {
				return positions[i + 1][y].x;
			}
		}
		return positions[0][y].x;
	}

	/// <summary>
	/// Clears this blocker's bit from every recorded cell, then marks size cells on each side of
	/// the pivot: along grid y when the nearest hotspot index is odd, along grid x when it is even.
	/// The pivot cell keeps its separate pivot bit. Example: pivot (3,3), size 2, odd index marks
	/// (3,4), (3,2), (3,5) and (3,1).
	/// </summary>
	private void updateBlockers(RotBlocker blocker) {
		for(int i = 0; i < blocker.x.Length; i ++) {
			puzzleLayout[blocker.x[i]][blocker.y[i]] &= ~blocker.blockerType;
		}

		if(LevelBase.pickHotspotIndex(blocker.element, hotspot4) % 2 != 0) {
			// Entries 0 to 2 × size - 1 of x and y are rewritten in pairs. The pivot must sit at
			// least size cells from the grid edges on both axes for these indices to exist.
			for(int i = 0; i < blocker.size; i ++) {
				int pX = blocker.xPivot;
				int pY = blocker.yPivot + (i + 1);

				int mX = blocker.xPivot;
				int mY = blocker.yPivot - (i + 1);

				puzzleLayout[pX][pY] |= blocker.blockerType;
				puzzleLayout[mX][mY] |= blocker.blockerType;

				blocker.x[2 * i] = pX;
				blocker.y[2 * i] = pY;
				blocker.x[2 * i + 1] = mX;
				blocker.y[2 * i + 1] = mY;
			}
		} else {
			for(int i = 0; i < blocker.size; i ++) {
				int pX = blocker.xPivot + (i + 1);
				int pY = blocker.yPivot;

				int mX = blocker.xPivot - (i + 1);
				int mY = blocker.yPivot;

				puzzleLayout[pX][pY] |= blocker.blockerType;
				puzzleLayout[mX][mY] |= blocker.blockerType;

				blocker.x[2 * i] = pX;
				blocker.y[2 * i] = pY;
				blocker.x[2 * i + 1] = mX;
				blocker.y[2 * i + 1] = mY;
			}
		}
	}

	/// <summary>
	/// Returns false while the slider is being dragged. Otherwise it succeeds once any piece whose
	/// element is the slider stands on a cell with the Goal bit, and latches alreadySolved.
	/// </summary>
	public bool isSolved() {
		if(alreadySolved) {
			return true;
		}
		if(slider.focused) {
			return false;
		}
		for(int i = 0; i < objects.Length; i ++) {
			if(objects[i].dragElement == slider && (puzzleLayout[objects[i].currentX][objects[i].currentY] & GridMark.Goal) != 0) {
				alreadySolved = true;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Allocates the 10-slot history and zeroes it.
	/// </summary>
	private void initLastDifferences() {
		this.last5FrameDifference = new Vector3[10];
		resetDifferences();
	}

	private void addNewDifference(Vector3 difference) {
		// Writes at the index modulo the buffer length before incrementing, e.g.
		// nextDifferenceIndex 12 writes slot 2.
		last5FrameDifference[(nextDifferenceIndex++) % last5FrameDifference.Length] = difference;
	}

	/// <summary>
	/// Sums all 10 slots and divides by 5; callers only compare the x and y magnitudes, so the
	/// divisor does not change their decision.
	/// </summary>
	private Vector3 getLast5DifferenceSum() {
		Vector3 sum = Vector3.zero;
		for (int i = 0; i < last5FrameDifference.Length; i++) {
			sum += last5FrameDifference[i];
		}
		sum /= 5;
		return sum;
	}

	/// <summary>
	/// Zeroes every slot and restarts the write index at 0.
	/// </summary>
	private void resetDifferences() {
		for (int i = 0; i < last5FrameDifference.Length; i++) {
			last5FrameDifference[i] = Vector3.zero;
		}
		nextDifferenceIndex = 0;
	}
}
