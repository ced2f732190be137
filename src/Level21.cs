/*
 * Runs one puzzle level. init sets up its item, quests, sounds, hint objects and the hidden or
 * disabled objects, then pushes the main camera. processEvent handles input: drags move the door
 * and lever, taps open zoom cameras, toggle the wall buttons in gList and take or place the key.
 * Each Update frame runs the tutorial hints and a chain of stamped steps: an opened door unlocks
 * the bridge zoom, the lever slides the bridge and unlocks the island, and a button pattern opens
 * the final door or the secret lid. load and save keep the two hint timestamps in the same order.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Linq;

public class Level21 : LevelBase21
{
	/// <summary>
	/// Accepted patterns for the final door, indexed like gList. A 1 means that button must be
	/// above 0.9 and a 0 means it must be below 0.1. Matching either pattern is enough.
	/// </summary>
	static readonly int[][] correctMasks = {
		new []{
			0, 0, 1, 0, 0,
			1, 0, 1, 0, 1,
			1, 0, 0, 0, 1,
			1, 1, 0, 1, 1,
			0, 1, 1, 1, 0,
		}, new []{
			1, 1, 0, 1, 1,
			0, 1, 0, 1, 0,
			0, 1, 1, 1, 0,
			0, 0, 1, 0, 0,
			1, 0, 0, 0, 1,
		},
	};

	/// <summary>
	/// A single pattern for the secret lid over note3. It is checked separately from the door
	/// patterns, so both can fire.
	/// </summary>
	static readonly int[][] correctSecretMasks = {
		new []{
			0, 0, 1, 0, 0,
			0, 1, 1, 1, 0,
			1, 1, 0, 1, 1,
			0, 1, 1, 1, 0,
			0, 0, 1, 0, 0,
		},
	};

	enum Items
	{
		PortalKey
	}

	static ParticleSystem pParticlesFallingSand2;
	/// <summary>
	/// The last time inventory slot 0 was empty. The item hint fades in from this moment.
	/// </summary>
	static float itemInInventoryTime;
	/// <summary>
	/// The last time the key was not in use. The place-key hint scales in from this moment.
	/// </summary>
	static float itemSelectedTime;
	static string[] quests = new string[]
	{
		"OpenDoor",
		"UseLever",
		"EnterCombination",
		"GetKey",
		"UseKey",
	}; 

	/// <summary>
	/// Reads the two floats in the order save writes them, so the stream must already be positioned
	/// at them.
	/// </summary>
	public static void load(BinaryReader reader)
	{
		itemInInventoryTime = reader.ReadSingle();
		itemSelectedTime = reader.ReadSingle();
	}

	public static void save(BinaryWriter writer)
	{
		writer.Write(itemInInventoryTime);
		writer.Write(itemSelectedTime);
	}

	public static void init()
	{
		initLevel();
		initItems(typeof(Items),
					  new ItemTransformOffset[]
		              {
						  new ItemTransformOffset(0.0000f, 0.0000f,  0.0000f, 24.67200f, -90.56000f, -68.86500f, 16.30500f)
					  },
			item_portalKey);

		initQuests(quests, quests);

		// -1 means no time is recorded yet. Update overwrites these every frame while their
		// conditions hold.
		itemInInventoryTime = -1f;
		itemSelectedTime = -1f;

			// Hides or disables what later steps unlock: bridgeZoom by the door, islandZoom by the
			// bridge, doorZoom by the combination, and the portal parts by the key.
			bridgeZoom.usable = false;
			islandZoom.usable = false;
			doorZoom.usable = false;
			prednji.visible = false;
			zadnji.visible = false;
			Portal.usable = false;
			item_portalKeyPlaced.visible = false;
			note3.usable = false;

			InGameUI.tutorialDragDown.gameObject.SetActive(true);
			InGameUI.tutorialDragRight.gameObject.SetActive(true);
			InGameUI.tutorialItem.gameObject.SetActive(true);
			InGameUI.tutorialPlaceKey.gameObject.SetActive(true);

			for (int i = 0; i < gList.Length; i++)
			{
				gList[i].animateMaterialTo = 2f;
			}

			camIsland.cameraType = CameraType.LookX100;

			stateOffset(bridge, 0.1f);

		// anim particles
			pParticlesFallingSand2 = GameObject.Find("FallingSand2").GetComponent<ParticleSystem>();	
			// The sand stays stopped until the door combination matches and Play is called.
			pParticlesFallingSand2.Stop();

			// levers
			handle.soundSlide = new Sound(AudioLib.lever, true, 50f, 70f, 0.6f);
			bridge.soundSlide = new Sound(AudioLib.hugeStoneSlide, false);
			door.soundSlide = new Sound(AudioLib.hugeStoneSlide, true);

		foreach (var e in gList)
		{
			e.soundActivate = new Sound(AudioLib.stoneClick, false);
		}

		finalDoor.soundSlide = new Sound(AudioLib.hugeStoneSlide, true, 50f, 70f, 0.7f);
		note3Lid.soundSlide = new Sound(AudioLib.stoneSlide, true, 50f, 70f, 0.7f);

			// cameras
			initMovementSounds(
				new CameraPairSound(null, camMain, new Sound(AudioLib.grassWalk, true)),
				new CameraPairSound(camMain, camBridge, new Sound(AudioLib.grassRun, true)),
				new CameraPairSound(camBridge, camIsland, new Sound(AudioLib.stoneRun, true)),
				new CameraPairSound(camIsland, camWallRight, new Sound(AudioLib.grassWalk, true)),
				new CameraPairSound(camIsland, camWallLeft, new Sound(AudioLib.grassWalk, true)),
				new CameraPairSound(camIsland, camTop, new Sound(AudioLib.stoneGrassRun, true))
			);

			// items
			registerPortalSounds(Portal, item_portalKeyPlaced, prednji);

		// start camera
		CameraControls.pushCamera(camMain);
	}

	public static void processEvent(InteractionEventType type)
	{
		if (type == InteractionEventType.Down || type == InteractionEventType.DragEnd)
		{
			bool ended = type == InteractionEventType.DragEnd;

			if (door.focused)
			{
				// The door follows vertical drag at half rate. ended is true only on DragEnd.
				stateOffset(door, CameraControls.difference.y * 0.5f, ended);
			}

			if (handle.focused)
			{
				// The sign flip inverts the horizontal drag, so a difference of -1 gives a lever
				// offset of 0.95.
				float leverOffset = CameraControls.difference.x * -0.95f;
				stateOffset(handle, leverOffset, ended);
			}
		}

		if (type == InteractionEventType.Up)
		{
			if (bridgeZoom.focused)
				CameraControls.pushCamera(camBridge);

			if (islandZoom.focused)
				CameraControls.pushCamera(camIsland);

			if (symbolsZoom.focused)
				CameraControls.pushCamera(camWallRight);

			if (deviceZoom.focused)
				CameraControls.pushCamera(camWallLeft);

			if (doorZoom.focused)
				CameraControls.pushCamera(camTop);

			for (int i = 0; i < gList.Length; i++)
			{
				if (gList[i].focused)
				{
					// Toggles the button: one below half gets +2 and one at half or above gets -2,
					// pushing it toward the other end.
					stampNow(gList[i], gList[i].current < 0.5f ? 2f : -2f);
				}
			}

			// take key
			if (item_portalKey.focused)
			{
				CameraControls.takeItem<Items>(Items.PortalKey);
				solveQuest("GetKey");
			}

			// use key
			if (usingItem((int)Items.PortalKey) && portalKeyHit.hit)
			{
				// This runs only while the key is selected and its target was hit. It reveals the
				// placed key and portal, makes the portal usable and consumes the item.
				item_portalKeyPlaced.visible = true;
				prednji.visible = true;
				zadnji.visible = true;
				Portal.usable = true;
				CameraControls.removeUsedItem();
				solveQuest("UseKey");
			}

			// completing level
			if (Portal.focused)
			{
				CameraControls.finishLevel(Level21.camPortalFinish);
			}
		}

		// custom update event
		if (type == InteractionEventType.Update)
		{
			// The top of cameraStack is the active camera. Its timestamp drives the hint fade
			// below.
			var currentCamera = CameraControls.cameraStack[CameraControls.cameraStack.Count - 1];
			bool inBridgeCamera = currentCamera.reference == Level21.camBridge;
			bool inTopCamera = currentCamera.reference == Level21.camTop;

			// tutorial texts
			float stayLeverTutorialAlpha = (!Level21.islandZoom.usable && !Level21.handle.focused) && inBridgeCamera ? Mathf.Clamp01((LevelTime.time - currentCamera.timestamp) * 2f - 0.5f) : 0f;
			// The door hint fades as the door opens, as 1 - current*1.4, and is gone at about
			// 0.71.
			animateTutorialObject(InGameUI.tutorialDragDown, Level21.door.gameObject.transform.position + new Vector3(3.5f, 3.5f, 0f), new Vector2(0f, -4f), inTopCamera ? 0f : Mathf.Clamp01(1f - door.current * 1.4f));
			animateTutorialObject(InGameUI.tutorialDragRight, Level21.handle.gameObject.transform.position + new Vector3(2f, 6.35f, 0f), new Vector2(-4f, 0f), stayLeverTutorialAlpha);
			animateTutorialObjectScale(InGameUI.tutorialPlaceKey, Level21.portalKeyHit.gameObject.transform.position + new Vector3(0f, 0.35f, 0f), (inTopCamera && usingItem((int)Items.PortalKey)) ? Mathf.Clamp01((LevelTime.time - itemSelectedTime) * 5f) : 0f);
			// Keeping the timestamp at now while the condition is false makes elapsed time start
			// at zero when it turns true.
			if (CameraControls.inventory[0] == null)
				itemInInventoryTime = LevelTime.time;
			if (!usingItem((int)Items.PortalKey))
				itemSelectedTime = LevelTime.time;
			if (CameraControls.inventory[0] == null  || usingItem((int)Items.PortalKey))
			{
				InGameUI.tutorialItem.color = new Color(1f, 1f, 1f, 0f);
			}
			else
			{
				//in out
				float alpha = 0.5f + 0.5f * Mathf.Sin(LevelTime.time * 6f);
				//transition
				alpha = Mathf.Lerp(0f, alpha, (LevelTime.time - itemInInventoryTime) * 1f);
				// The alpha pulses as 0.5+0.5*sin(6t) and is scaled in over the first second after
				// the item arrives, because Lerp clamps its factor to 1.
				InGameUI.tutorialItem.color = new Color(1f, 1f, 1f, alpha);
			}

				// door opened
				if (wasStamped(door))
				{
					// Once stamped, the door can no longer be dragged.
					door.usable = false;
				}
				// The quest is solved only when the door is released past 0.4 committed and
				// stampNow also returns true.
				if (!door.focused && door.commited > 0.4f && stampNow(door, 1f, 0f))
				{
					solveQuest("OpenDoor");
					bridgeZoom.usable = true;
				}

				// bridge slide
				if (handle.focused)
				{
					if (handle.current > 0f && !wasStamped(bridge))
					{
						// While the lever is held, the bridge advances by 0.35*handle.current per
						// second. With the handle at 1 that is 0.35 per second, and it stops once
						// the bridge is stamped.
						stateOffset(bridge, 0.350f * handle.current * LevelTime.deltaTime, true);
					}
				}
				else
				{
					if (!wasStamped(bridge) || bridge.current > 0.85f)
					{
						// The lever springs back at 2*max(0.1, current) per second. The floor
						// keeps it moving near zero, at 0.2 per second at minimum.
						stateOffset(handle, -2f * Mathf.Max(0.1f, handle.current) * LevelTime.deltaTime, true);
					}
				}

				// bridge opened
				if (bridge.current > 0.5f && !islandZoom.usable && stampNow(bridge, 0.6f, 0f))
				{
					// The islandZoom.usable check makes this block run only once after the bridge
					// passes 0.5.
					solveQuest("UseLever");
					CameraControls.showActionCamera(camBridge, 1f);
					islandZoom.usable = true;
				}
	
				// final door code ok
				if (!wasStamped(finalDoor))
				{
					// This is tested every frame until finalDoor is stamped, so the combination
					// fires only once.
					if (CheckButtons(correctMasks))
					{
						solveQuest("EnterCombination");
						doorZoom.usable = true;
						stampNow(finalDoor, 0.5f, 0f); 

						CameraControls.showActionCamera(camGateAction, 1.5f);

						pParticlesFallingSand2.Play();
					}
				}

				//secret wall code ok
				if (!wasStamped(note3Lid))
				{
					if (CheckButtons(correctSecretMasks))
					{
						CameraControls.showActionCamera(camWallLeft, 0.5f);
						stampNow(note3Lid, 1f, 0f);
						note3.usable = true;
					}
				}

		} // if update end
	} // processEvent end

	static bool CheckButtons(int[][] correctMasks)
	{
		// Holds one flag per mask. The method returns true if any one mask fully matches.
		bool[] result = new bool[correctMasks.Length];
		for (int mask = 0; mask < correctMasks.Length; mask++)
		{
			result[mask] = true;

			for (int i = 0; i < gList.Length; i++)
			{
				// A button matches only if it is above 0.9 where the mask has 1 or below 0.1 where
				// it has 0. A value such as 0.5 fails both tests and rejects the mask.
				if (!(gList[i].current > 0.9f && correctMasks[mask][i] == 1))
				{
					if (!(gList[i].current < 0.1f && correctMasks[mask][i] == 0))
					{
						result[mask] = false;
						break;
					}
				}
			}
		}

		// An empty mask array gives false.
		return result.Any(o => o);
	}
}
