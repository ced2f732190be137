/*
 * Records, in order, which buttons the player releases on. It marks the puzzle solved when the
 * latest selections, as many as the solution holds, match the solution exactly. registerSolution
 * must run before an Update event, since the check reads solution.Length. An optional selectedMax
 * clears the history once that many presses fail. load and save use the same field order, with -1
 * counts for null arrays.
 */
using System.IO;
using UnityEngine;
using System.Collections.Generic;

public class SequencePuzzle {
private Element[] buttons;
public int[] solution;
public List<int> selections;
private int selectedMax;
public int selectedCount;
public bool animating;
public bool solved;

public void load(BinaryReader reader) {
	int numButtons = reader.ReadInt32();
	if (numButtons != -1) {
		for (int i = 0; i < numButtons; i++) {
			buttons[i] = CameraControls.readElement(reader);
		}
	}

	int numSolutions = reader.ReadInt32();
	if (numSolutions != -1) {
		for (int i = 0; i < numSolutions; i++) {
			solution[i] = reader.ReadInt32();
		}
	}

	// selections is always written, so no -1 marker is checked here.
	int numSelections = reader.ReadInt32();
	selections = new List<int>(numSelections);
	for (int i = 0; i < numSelections; i++) {
		selections.Add(reader.ReadInt32());
	}

	selectedMax = reader.ReadInt32();
	selectedCount = reader.ReadInt32();
	animating = reader.ReadBoolean();
	solved = reader.ReadBoolean();
}

public void save(BinaryWriter writer) {
	if (buttons == null) {
		writer.Write(-1);
	} else {
		writer.Write(buttons.Length);
		for (int i = 0; i < buttons.Length; i++) {
			CameraControls.writeElement(writer, buttons[i]);
		}
	}

	if (solution == null) {
		writer.Write(-1);
	} else {
		writer.Write(solution.Length);
		for (int i = 0; i < solution.Length; i++) {
			writer.Write(solution[i]);
		}
	}

	writer.Write(selections.Count);
	for (int i = 0; i < selections.Count; i++) {
		writer.Write(selections[i]);
	}

	writer.Write(selectedMax);
	writer.Write(selectedCount);
	writer.Write(animating);
	writer.Write(solved);
}

public SequencePuzzle(Element[] buttons, int selectedMax = -1) {
	this.buttons = buttons;
	this.selectedMax = selectedMax;
	selections = new List<int>();
	selectedCount = 0;
	animating = false;
	solved = false;
}

public void process(InteractionEventType type) {
	if (solved) {
		return;
	}

	// Recomputed on every call: true if any button is still animating.
	animating = false;
	for (int i = 0; i < buttons.Length; i++) {
		if (LevelBase.isAnimating(buttons[i])) {
			animating = true;
		}
	}

	if (type == InteractionEventType.Up) {
		for (int i = 0; i < buttons.Length; i++) {
			if (buttons[i].focused) {
				// A press counts when nothing is animating, or when this button's current value is
				// 0.
				if (!animating || (animating && buttons[i].current == 0)) {
					LevelBase.unstamp(buttons[i]);
					LevelBase.stateSet(buttons[i], 0f);
					LevelBase.stampNow(buttons[i], 2f, 0f);
					selections.Add(i);
					selectedCount++;
				}
			}
		}
	}

	if (type == InteractionEventType.Update) {
		// Only checks once there are enough selections and all animation has finished.
		if (selections.Count >= solution.Length && !animating) {
			solved = true;
			// Compares the tail of selections. For example, with solution {2,0,1} and selections
			// [1,2,0,1], start is 1, and entries 1 to 3 give 2,0,1, so the puzzle is solved.
			int start = selections.Count - solution.Length;
			for (int i = 0; i < solution.Length; i++) {
				if (solution[i] != selections[start]) {
					solved = false;
					break;
				}
				++start;
			}

			// With the default selectedMax of -1, history is never cleared here. With 4, a wrong
			// sequence after four presses clears it.
			if (!solved && selectedMax > 0 && selectedCount >= selectedMax) {
				selections.Clear();
				selectedCount = 0;
			}
		}
	}
}

public void registerSolution(int[] solution) {
	this.solution = solution;
}

/// <summary>
/// Leaves solved unchanged.
/// </summary>
public void resetProgress() {
	selections.Clear();
	selectedCount = 0;
}
}
