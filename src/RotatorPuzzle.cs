/*
 * Tracks a set of rotating elements that the player drags; those not focused keep moving toward a
 * hotspot picked by LevelBase. The constructor sets each rotator's axis and state and builds six
 * regular hotspots. The puzzle is solved once every rotator is unfocused and sits at hotspot index
 * 0, after which process does nothing. load and save share one layout: a count, or -1 for none,
 * then the elements, then the solved flag.
 */
using System.IO;
using UnityEngine;

public class RotatorPuzzle {
/* ?3 Spinning hotspots. When all are aligned ?4 they stop and you've won. */

private Hotspot[] hotspots7;
private Element[] rotators;
public bool solved;

public void load(BinaryReader reader) {
	int numRotators = reader.ReadInt32();
	// -1 is what save writes for a null array, so no elements are read.
	if (numRotators != -1) {
		for (int i = 0; i < numRotators; i++) {
			rotators[i] = CameraControls.readElement(reader);
		}
	}
	solved = reader.ReadBoolean();
}

public void save(BinaryWriter writer) {
	if (rotators == null) {
		writer.Write(-1);
	} else {
		writer.Write(rotators.Length);
		for (int i = 0; i < rotators.Length; i++) {
			CameraControls.writeElement(writer, rotators[i]);
		}
	}
	writer.Write(solved);
}

public RotatorPuzzle(Element[] rotators) {
	this.rotators = rotators;
	solved = false;

	for (int i = 0; i < rotators.Length; i++) {
		CameraControls.setElementAxis(rotators[i], Vector3.right, RepeatMode.Repeat);
	}

	for (int i = 0; i < rotators.Length; i++) {
		LevelBase.stateSet(rotators[i], 0.5f, true);
	}

	hotspots7 = LevelBase.regularHotspots(6);
}

public void process(InteractionEventType type) {
	if (solved) {
		return;
	}

	// On Down or DragEnd, focused rotators take the drag and the rest keep easing toward their
	// hotspot.
	if (type == InteractionEventType.Down || type == InteractionEventType.DragEnd) {
		for (int i = 0; i < rotators.Length; i++) {
			if (rotators[i].focused) {
				LevelBase.dragRotate(type, rotators[i]);
			} else {
				// Not focused, so rotator will return to static position at constant velocity.
				LevelBase.moveTowardsHotspot(rotators[i], LevelBase.pickHotspot(rotators[i], hotspots7), LevelTime.deltaTime);
			}
		}
	}

	if (type == InteractionEventType.Update) {
		for (int i = 0; i < rotators.Length; i++) {
			if (!rotators[i].focused) {
				LevelBase.moveTowardsHotspot(rotators[i], LevelBase.pickHotspot(rotators[i], hotspots7), LevelTime.deltaTime);
			}
		}

		// Starts true and any focused rotator, or one whose picked index is not 0, clears it; with
		// no rotators it stays true.
		solved = true;
		for (int i = 0; i < rotators.Length; i++) {
			if (rotators[i].focused) {
				solved = false;
			} else {
				if (LevelBase.pickHotspotIndex(rotators[i], hotspots7) != 0) {
					solved = false;
				}
			}
		}
	}
}
}
