/*
 * Static helpers shared by levels for quests, items, movement sounds, timers and the animation of
 * ConstraintState values. A state has a live current value and a commited value it settled at;
 * stateSet clamps or wraps every write according to repeatMode, and optionally commits it.
 * Animations record a stamp in LevelTime plus a start value, and stateAnimate01 derives the value
 * from the elapsed time. Hotspots are snap positions that drag and release code can pick and move
 * towards. Timestamps of -1 mean inactive for both stamps and timers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A snap point on a state's value range; pickHotspotIndex divides distance by radius, so a wider
/// hotspot wins from further away.
/// </summary>
public class Hotspot {

	public float position;
	public float radius;

	public Hotspot(float position, float radius){

		this.position = position;
		this.radius = radius;
	}
}

/// <summary>
/// A sound tied to a pair of camera elements; initMovementSounds places its source on whichever
/// camera is present.
/// </summary>
public class CameraPairSound {

	public Element camera1;
	public Element camera2;
	public Sound sound;

	public float stoppedTime = 0;
	public float startedTime = 0;

	public CameraPairSound(Element camera1, Element camera2, Sound sound){

		this.camera1 = camera1;
		this.camera2 = camera2;
		this.sound = sound;
	}
}
public class LevelBase
{
	public static GameObject portalParticles;

	public static string[] questNames;

	public static string[] items;
	/// <summary>
	/// initItems fills this and itemAltObjects with the same elements, so the alternates start out
	/// equal to the items.
	/// </summary>
	public static Element[] itemObjects = null;
	/// <summary>
	/// Starts as an empty array rather than null, and keeps that value when initItems gets no
	/// transforms or a mismatched count.
	/// </summary>
	public static ItemTransformOffset[] itemTransforms = new ItemTransformOffset[0];
	public static Element[] itemAltObjects = null;

	// quest remmeants
	public static string[] solvedQuests = null;
	public static int solvedQuestIndex = 0;

	public static List<string> openQuests = new List<string>();

	public static CameraPairSound[] movementSounds;

	/// <summary>
	/// The source goes on camera1's object when it is set, otherwise on camera2's. It is then made
	/// fully 2D and silent, so other code has to raise its volume for it to be heard.
	/// </summary>
	public static void initMovementSounds(params CameraPairSound[] sounds){

		movementSounds = sounds;
		foreach (CameraPairSound cp in movementSounds) {

			if (cp.camera1 != null) {
				
				AudioPlayer.create3DSource (cp.sound, cp.camera1.gameObject);
			} else if (cp.camera2 != null) {
				AudioPlayer.create3DSource (cp.sound, cp.camera2.gameObject);
			}

			cp.sound.source.spatialBlend = 0f;
			cp.sound.source.volume = 0f;
		}

	}

	/// <summary>
	/// Item names come from the enum's member names. A transform array whose length differs from
	/// that count is rejected with a logged error and the earlier itemTransforms stay.
	/// </summary>
	public static void initItems(Type itemsEnum, ItemTransformOffset[] transforms = null, params Element[] itemElements) {
		items = Enum.GetNames(itemsEnum);

		if (transforms != null) {
			if (items.Length != transforms.Length) {
				Debug.LogError("Item transforms doesn't correspond to the number of items in enum");
			} else {
				itemTransforms = transforms;
			}
		}

		if (itemElements != null) {
			itemObjects = new Element[itemElements.Length];
			itemAltObjects = new Element[itemElements.Length];
			for (int i = 0; i < itemElements.Length; ++i) {
				itemObjects[i] = itemElements[i];
				itemAltObjects[i] = itemElements[i];
			}
		}
	}

	/// <summary>
	/// Convenience overload that opens a single quest.
	/// </summary>
	public static void initQuests(string[] questNameArray, string questToOpen) {
		initQuests (questNameArray, new string[]{ questToOpen });
	}

	/// <summary>
	/// solvedQuests is created with one null slot for each quest name.
	/// </summary>
	public static void initQuests(string[] questNameArray, string[] questsToOpen) {
		questNames = questNameArray;

		// NOTE: We have to reset the open quests list since the level
		// class is static (i.e. it may hold data from a previous run)
		openQuests.Clear();
		openQuests.AddRange(questsToOpen);

		solvedQuests = new string[questNames.Length];
		Debug.Log ("OPEN: " + string.Join (" ", questsToOpen));
	}

	public static void solveQuest(string solvedQuest) {
		solveQuest (solvedQuest, new string[]{ });
	}

	public static void solveQuest(string solvedQuest, string openNewQuest) {
		solveQuest (solvedQuest, new string[]{ openNewQuest });
	}

	/// <summary>
	/// Also resets the hint timestamp. The error is logged only when new quests follow a quest that
	/// was not open, so closing an unopened quest on its own is silent. New quests are appended
	/// even if they are already open.
	/// </summary>
	public static void solveQuest(string solvedQuest, string[] openNewQuests){
		CameraControls.hintHintTimestamp = LevelTime.time;

		if (!openQuests.Remove(solvedQuest) && openNewQuests.Length != 0) {
			Debug.LogError ("Quest not open: '" + solvedQuest + "'");
		}

		openQuests.AddRange (openNewQuests);

		Debug.Log("CLOSED: " + solvedQuest);

		if (openNewQuests.Length != 0) {
			Debug.Log("OPEN: " + string.Join(" ", openNewQuests));
		}
	}

	/// <summary>
	/// Starts an animation only when none is stamped or the direction changes, so repeated calls in
	/// the same direction return false and keep the original start. Each stamp that does start
	/// counts soundSkipPlays down, so a value of 2 silences the next two activate sounds.
	/// </summary>
	public static bool stampNow(Element element, float direction = 1, float delay = 0, bool force = false) {
		if (element.stamp < 0 || element.direction != direction) {
			element.stamp = LevelTime.time;
			element.delay = delay;
			element.direction = direction;
			element.currentAtStamp = element.current;

			if (element.soundActivate != null && !element.soundActivate.isPlaying() && element.soundSkipPlays == 0) {
				AudioPlayer.play (element.soundActivate);
			}

			if (element.soundSkipPlays > 0) {
				element.soundSkipPlays--;
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// Returns whether a stamp was actually cleared.
	/// </summary>
	public static bool unstamp(Element element) {
		if (element.stamp >= 0) {
			element.stamp = -1;
			return true;
		}

		return false;
	}

	public static bool wasStamped(Element element) {
		return element.stamp >= 0;
	}

	/// <summary>
	/// Only sets an inactive timer, so calling this every frame keeps the first time.
	/// </summary>
	public static void stampTimer(ref float timestamp) {
		if (timestamp < 0) {
			timestamp = LevelTime.time;
		}
	}

	/// <summary>
	/// Fires when the elapsed time strictly exceeds waitTime: with a stamp at 10 s and a wait of 2
	/// s it is false at 12.0 s and true after that. With once set, the timer goes back to -1, so it
	/// fires a single time.
	/// </summary>
	public static bool waitForTimer(ref float timestamp, float waitTime, bool once = true) {
		if (timestamp < 0) {
			return false;
		}
		if (LevelTime.time - timestamp > waitTime) {

			if (once) {
				timestamp = -1;
			}
			return true;
		}

		return false;
	}

	/// <summary>
	/// Does not check for the -1 sentinel; an inactive timer yields LevelTime.time + 1.
	/// </summary>
	public static float timeElapsedTimer (float timestamp){

		return LevelTime.time - timestamp;
	}

	public static bool timerActive(float timestamp) {
		return timestamp >= 0;
	}

	/// <summary>
	/// Steps by Time.deltaTime * speed per frame, so a speed of 1 covers one unit per second.
	/// Success means exact equality, or within 0.01 by default.
	/// </summary>
	public static bool stateTowards(Element element, float target, float speed = 1, bool commit = true, bool exact = false) {
		stateSet(element, Mathf.MoveTowards(element.current, target, Time.deltaTime * speed), commit);

		if (exact) {
			return element.current == target;
		}

		return closeEnough (element.current, target);
	}

	/// <summary>
	/// The value moves one unit per second, scaled by |direction|, from currentAtStamp after the
	/// delay has passed. Example: a start of 0.2, direction -2 and 0.1 s past the delay give 0.2 -
	/// 0.2 = 0.0 before stateSet clamps or wraps it.
	/// </summary>
	public static void stateAnimate01(Element element, bool commit = true) {

		if (element.stamp >= 0) {

			if (!element.paused) {
				float diff = Mathf.Max(LevelTime.time - element.stamp - element.delay, 0)  * Mathf.Abs(element.direction);

				// direction must be considered inside the animation calculation
				float target = element.currentAtStamp + diff;
				float backwardTarget = element.currentAtStamp - diff;

				float current = element.current;
				stateSet(element, element.direction >= 0 ? target : backwardTarget, commit);

				if (element.animateMaterialTo != 0 && current != element.current) {
					syncHighlightMaterial (element);
				}
			}else {
				// Pushing the stamp forward by the frame time keeps the elapsed time frozen while
				// paused, so the animation resumes where it stopped.
				element.stamp += Time.deltaTime;
			}
		}
	}

	/// <summary>
	/// Mathf.Lerp clamps current to 0..1, so the highlight stays between originalHighlight and
	/// animateMaterialTo.
	/// </summary>
	public static void syncHighlightMaterial(Element element) {
		element.gameObject.GetComponent<MeshRenderer>().material.SetFloat ("_Highlight", Mathf.Lerp(element.originalHighlight, element.animateMaterialTo, element.current));
	}

	/// <summary>
	/// The end point is one unit from the start in the direction of travel. Bounded mode clamps it
	/// and reports animating until current reaches it; e.g. a start of 0.5 moving forward with max
	/// 1 ends at 1. Repeat mode always reports true.
	/// </summary>
	public static bool isAnimating(Element element) {
		if (element.stamp > 0) {
			float target = element.currentAtStamp + (element.direction >= 0 ? 1 : -1);
			float stateResult = -1;

			if (element.repeatMode == RepeatMode.Bounded) {
				stateResult = Mathf.Clamp(target, element.min, element.max);
			} else if(element.repeatMode == RepeatMode.Repeat) {
				return true;
			}

			if (stateResult != element.current) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Repeat wraps into [min, max): with 0 and 1, 1.25 becomes 0.25 and -0.25 becomes 0.75. target
	/// always mirrors current. In any other mode current is left as is, although commit still
	/// copies it.
	/// </summary>
	public static void stateSet(ConstraintState state, float current, bool commit = false) {
		if (state.repeatMode == RepeatMode.Bounded) {
			state.target = state.current = Mathf.Clamp (current, state.min, state.max);
		}
		else if (state.repeatMode == RepeatMode.Repeat) {
			state.target = state.current = Mathf.Repeat (current - state.min, state.max - state.min) + state.min;
		}

		if (commit) {
			state.commited = state.current;
		}
	}

	/// <summary>
	/// The change is applied relative to commited, not current, and the return value is the step
	/// from the previous current. Example: commited 0.3, current 0.4 and a change of 0.2 give a
	/// current of 0.5 and a return of 0.1.
	/// </summary>
	public static float stateOffset(ConstraintState state, float change, bool commit = false) {

		float oldCurrent = state.current;
		stateSet(state, state.commited + change, commit);
		return state.current - oldCurrent;
	}

	/// <summary>
	/// NaN means keep that bound. current and target are then clamped or wrapped into the new
	/// range, while commited is left unchanged.
	/// </summary>
	public static void boundsSet(ConstraintState state, float min = Single.NaN, float max = Single.NaN) {
		if (!Single.IsNaN(min)) { state.min = min; }
		if (!Single.IsNaN(max)) { state.max = max; }
		if (state.repeatMode == RepeatMode.Bounded) {
			state.current = Mathf.Clamp(state.current, state.min, state.max);
			state.target = Mathf.Clamp(state.target, state.min, state.max);
		}
		else if (state.repeatMode == RepeatMode.Repeat) {
			state.current = Mathf.Repeat(state.current - state.min, state.max - state.min) + state.min;
			state.target = Mathf.Repeat(state.target - state.min, state.max - state.min) + state.min;
		}
	}

	/// <summary>
	/// Returns count + 1 evenly spaced points covering both ends; count 4 gives 0, 0.25, 0.5, 0.75
	/// and 1, each with a radius of 0.125.
	/// </summary>
	public static Hotspot[] regularHotspots(int count) {
		Hotspot[] hotspots = new Hotspot[count + 1];
		float delta = 1f / count;
		float radius = delta * 0.5f;
		for (int i = 0; i < count + 1; ++i) {
			hotspots[i] = new Hotspot(i * delta, radius);
		}
		return hotspots;
	}

	public static Hotspot pickHotspot(ConstraintState state, Hotspot[] hotspots) {
		int hotspotIndex = pickHotspotIndex(state, hotspots);

		if (hotspotIndex == -1) {
			return null;
		}

		return hotspots[hotspotIndex];
	}

	/// <summary>
	/// Measures from commited and divides by the radius. Ties keep the earlier index, and an empty
	/// array returns -1, which pickHotspot turns into null.
	/// </summary>
	public static int pickHotspotIndex(ConstraintState state, Hotspot[] hotspots) {

		float minDiff = Single.MaxValue;
		int minDiffHotspotIndex = -1;

		for (int i = 0; i < hotspots.Length; ++i) {
			float diff = Mathf.Abs(state.commited - hotspots[i].position) / hotspots[i].radius;
			if (diff < minDiff) {
				minDiffHotspotIndex = i;
				minDiff = diff;
			}
		}

		return minDiffHotspotIndex;
	}

	/// <summary>
	/// Each call moves current by |delta| towards the hotspot without committing. Once the gap is
	/// smaller than one step, it snaps, commits and plays the hotspot sound, after which the
	/// commited check makes further calls do nothing. Example: current 0.46, a hotspot at 0.5 and
	/// delta 0.05 snap at once.
	/// </summary>
	public static void moveTowardsHotspot(ConstraintState state, Hotspot hotspot, float delta) {
		if (state.commited != hotspot.position) {
			float diff = hotspot.position - state.current;
			if (Mathf.Abs(diff) < Mathf.Abs(delta)) {
				stateSet(state, hotspot.position, true);

				if (state is Element) {			
					Element element = (Element)state;

					if (element.soundHotspot != null) {
						if (!element.soundHotspot.isPlaying ()) {
							AudioPlayer.play (element.soundHotspot);
						}
					}
				}

			} else {
				stateSet(state, state.current + (Mathf.Sign(diff) * Mathf.Abs(delta)), false);
			}
		}
	}

	/// <summary>
	/// Only a settled state, with commited equal to current, sitting exactly on a hotspot position
	/// counts as selected.
	/// </summary>
	public static int selectedHotspot(ConstraintState state, Hotspot[] hotspots) {
		if (state.commited == state.current) {
			for (int i = 0; i < hotspots.Length; ++i) {
				if (hotspots[i].position == state.commited) {
					return i;
				}
			}
		}
		return -1; // transitionin or free
	}

	/// <summary>
	/// Writes directly, without stateSet's clamping or wrapping, and leaves target unchanged.
	/// </summary>
	public static void currentToHotspot(ConstraintState state, Hotspot hotspot) {
		state.current = state.commited = hotspot.position;
	}

	protected static bool usingItem(int item) {
		// Inventory mode 1 checks the selected slot; any other mode checks the slot being dragged.
		int index = CameraControls.inventoryMode == 1 ? CameraControls.selectedItemIndex : CameraControls.draggingItemIndex;

		if (index == -1) return false;

		if (CameraControls.inventory[index] == null) return false;

		return item == CameraControls.inventory[index].itemId;
	}

	public static bool closeEnough(float numberA, float numberB, float maxDifference = 0.01f) {
		return Mathf.Abs(numberA - numberB) < maxDifference;
	}

	public static bool between(float number, float min, float max) {
		return number >= min && number <= max;
	}

	// used by all levels, should be final (tho it's not a e.g. a function that's called to run each frame
	protected static void animateTutorialObject(UnityEngine.UI.Image tutorialObject, Vector3 location, Vector3 offset, float alphaMultiplier = 1) {
		if (!tutorialObject.gameObject.activeSelf) {
			return;
		}

		Vector2 sizePx = InGameUI.canvas.GetComponent<RectTransform>().sizeDelta;
		Vector3 objLocation = Camera.main.WorldToViewportPoint(location);
		Vector3 objOffsetLocation = Camera.main.WorldToViewportPoint(location + offset);

		objLocation = new Vector3(objLocation.x * sizePx.x - sizePx.x * 0.5f, objLocation.y * sizePx.y - sizePx.y * 0.5f);
		objOffsetLocation = new Vector3(objOffsetLocation.x * sizePx.x - sizePx.x * 0.5f, objOffsetLocation.y * sizePx.y - sizePx.y * 0.5f);

		float animationProgress = Mathf.Repeat(Mathf.Max(0, LevelTime.time * 0.8f - 1.2f), 1.0f);
		float opacity = Mathf.Sin(animationProgress * Mathf.PI) * alphaMultiplier;
		tutorialObject.color = new Color(1.0f, 1.0f, 1.0f, opacity * 0.9f);
		tutorialObject.GetComponent<RectTransform>().localPosition = Vector3.Lerp(objLocation, objOffsetLocation, animationProgress);
	}

	// used by all levels, should be final (tho it's not a e.g. a function that's called to run each frame
	protected static void animateTutorialObjectScale(UnityEngine.UI.Image tutorialObject, Vector3 location, float alphaMultiplier = 1) {
		if (!tutorialObject.gameObject.activeSelf) {
			return;
		}

		Vector2 sizePx = InGameUI.canvas.GetComponent<RectTransform>().sizeDelta;
		Vector3 objLocation = Camera.main.WorldToViewportPoint(location);
		Vector3 objOffsetLocation = Camera.main.WorldToViewportPoint(location);

		objLocation = new Vector3(objLocation.x * sizePx.x - sizePx.x * 0.5f, objLocation.y * sizePx.y - sizePx.y * 0.5f);
		objOffsetLocation = new Vector3(objOffsetLocation.x * sizePx.x - sizePx.x * 0.5f, objOffsetLocation.y * sizePx.y - sizePx.y * 0.5f);

		float animationProgress = Mathf.Repeat(Mathf.Max(0, LevelTime.time * 0.8f - 1.2f), 1.0f);

		float opacityLerp = Mathf.Sin(Mathf.Repeat(LevelTime.time * 1.52f, Mathf.PI / 2f));

		tutorialObject.color = new Color(1.0f, 1.0f, 1.0f, (1.0f - opacityLerp) * alphaMultiplier);

		RectTransform tutorialObjectRectTransform = tutorialObject.GetComponent<RectTransform>();
		tutorialObjectRectTransform.localPosition = Vector3.Lerp(objLocation, objOffsetLocation, animationProgress);

		float scaleLerp = -opacityLerp * 0.5f + 1.25f;
		tutorialObjectRectTransform.localScale = new Vector3(scaleLerp, scaleLerp, scaleLerp);
	}

	/// <summary>
	/// Shared by every call, so only one dragRotate drag can be tracked at a time.
	/// </summary>
	static Vector2 dragRotateLastVector = Vector2.zero;
	/// <summary>
	/// Rotates by the signed angle between the previous and current pointer vectors from the
	/// element's screen position, with counterclockwise positive and 360 degrees equal to one unit
	/// times magnitude; e.g. 90 degrees gives 0.25. Inside deadZone pixels the reference resets, so
	/// no rotation occurs. DragEnd commits current. The change is returned even when
	/// performRotation is false.
	/// </summary>
	public static float dragRotate(InteractionEventType type, Element element, bool performRotation = true, float magnitude = 1f, float deadZone = 20) {

		float addToCurrent = 0;
		// magic number
		float rotationScale = 1f / 360f;

		Vector3 ballScreenPos = Camera.main.WorldToScreenPoint(element.gameObject.transform.position);
		Vector2 currentVector = Input.mousePosition - ballScreenPos;

		if (type == InteractionEventType.DragEnd) {
			dragRotateLastVector = Vector2.zero;

			if (performRotation) {
				LevelBase.stateSet(element, element.current, true);
			}
		} else if (type == InteractionEventType.Drag) {
			if (dragRotateLastVector == Vector2.zero || currentVector.magnitude < deadZone) {
				dragRotateLastVector = currentVector;
			}

			if (currentVector != dragRotateLastVector) {
				float angle = Vector2.Angle(dragRotateLastVector, currentVector);

				float sign = Mathf.Sign(Vector3.Cross(dragRotateLastVector, currentVector).z);

				if(sign < 0){
					angle = -angle;
				}

				addToCurrent = angle * rotationScale * magnitude;
				if (performRotation) {
					LevelBase.stateSet (element, element.current + angle * rotationScale * magnitude);
				}
				dragRotateLastVector = currentVector;
			}
		}

		return addToCurrent;
	}

	public static void registerPortalSounds(Element portal, Element insertedKey, Element energy) {
		// loop sound is played when the camera arrives at the level
		portal.soundLoop = new Sound (AudioLib.portalAmbience, true);

		// activate sound is played when the insertedKey state changes to 1
		insertedKey.soundActivate = new Sound (AudioLib.gateStoneInsert);

		// activate sound is played when the energy state changes to 1
		energy.soundActivate = new Sound (AudioLib.portalOpen);
	}
}
