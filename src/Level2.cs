/*
 * Runs a puzzle level where weight items are carried and set into numbered slots (cbList), with
 * blockSlots recording which weight sits in each slot. init resets that state, pre-places two
 * weights and pushes the main camera. save and load persist the same three fields in a fixed
 * order. processEvent has three jobs: Click and DragEnd events slide the table cover, Up events
 * take or place items and switch cameras, and Update events recompute doors, covers, bridges and
 * the secret bridge from blockSlots on every call.
 */
using System.IO;
using UnityEngine;

public class Level2 : LevelBase2
{
	
	/// <summary>
	/// Key is 0 and Weight1 to Weight6 are 1 to 6, so item_bpList index i corresponds to the Items
	/// value i + 1 throughout processEvent.
	/// </summary>
	private enum Items
	{
		Key,
		Weight1,
		Weight2,
		Weight3,
		Weight4,
		Weight5,
		Weight6
	}

	/// <summary>
	/// Indexed by slot number minus 10, so slot 10 drives a1 and slot 18 drives a9; the Update loop
	/// therefore needs cbList to have at most 19 entries.
	/// </summary>
	static Element[] bridges;
	static ParticleSystem pParticlesSand;

	/// <summary>
	/// One entry per cbList slot, holding the item_bpList index placed there or -1 when the slot is
	/// empty.
	/// </summary>
	static int[] blockSlots;

	/// <summary>
	/// -1 means the secret timer has not started and -2 means the secret is already revealed; other
	/// values come from stampTimer.
	/// </summary>
	static float dSecret;

	/// <summary>
	/// Passed as both arguments to initQuests and solved by name in processEvent.
	/// </summary>
	static string[] quests = new string[]
	{
		"CollectZeroBlock",
		"CollectFirstBlock",
		"CollectSecondBlock",
		"OpenDoors",
		"CrossToTheLeft",
		"CrossToTheRight",
		"OpenBox",
		"CrossToTheGate"
	};
	/// <summary>
	/// Makes OpenDoors solve only on the first entry inside.
	/// </summary>
	static bool goneInside = false;
	
	/// <summary>
	/// Reads in exactly the order save writes: a bool, a length-prefixed int array, then a float.
	/// The array length comes from the stream.
	/// </summary>
	public static void load(BinaryReader reader)
	{
		goneInside = reader.ReadBoolean();

		blockSlots = new int[reader.ReadInt32()];
		
		for (int i = 0; i < blockSlots.Length; i++)
		{
			blockSlots[i] = reader.ReadInt32();
		}

		dSecret = reader.ReadSingle();
	}
	
	public static void save(BinaryWriter writer)
	{
		writer.Write(goneInside);
		
		writer.Write(blockSlots.Length);
		
		for (int i = 0; i < blockSlots.Length; i++)
		{
			writer.Write(blockSlots[i]);
		}

		writer.Write(dSecret);
	}

	/// <summary>
	/// Resets per-level state before registering items, quests, sounds and cameras.
	/// </summary>
	public static void init()
	{
		initLevel();
		
		goneInside = false;
		// -1 lets the Update check start the secret timer once its slots are filled.
		dSecret = -1f;

		// One offset per Items member in enum order, matching the element list order of key, then
		// bp1 to bp6.
		initItems(typeof(Items), new ItemTransformOffset[]
		{
			new ItemTransformOffset(0f,     0f,	  0f,   -66.4f,  4.4f,	 -152.14f,  25f),
			new ItemTransformOffset(-0.01f, -0.15f,    0f,   -83.3f,  502.2f, -0f,  26f),
			new ItemTransformOffset(-0.01f, -0.15f,    0f,   -83.3f,  502.2f, -0f,  26f),
			new ItemTransformOffset(-0.01f, -0.15f,    0f,   -83.3f,  502.2f, -0f,  26f),
			new ItemTransformOffset(-0.01f, -0.15f,    0f,   -83.3f,  502.2f, -0f,  26f),
			new ItemTransformOffset(-0.01f, -0.15f,    0f,   -83.3f,  502.2f, -0f,  26f),
			new ItemTransformOffset(-0.01f, -0.15f,    0f,   -83.3f,  502.2f, -0f,  26f),
		},
		new Element[]
		{
			itemKey,
			
			item_bp1,
			item_bp2,
			item_bp3,
			item_bp4,
			item_bp5,
			item_bp6
		});

		initQuests(quests, quests);

		bridges = new Element[] { a1, a2, a3, a4, a5, a6, a7, a8, a9 };

		// All 19 slots start empty before the two preset placements below.
		blockSlots = new int[] {-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1 };

		camMiddleStone.cameraType = CameraType.LookX200;
		
		camInside.cameraType = CameraType.LookX100;
		
		// Add particles to portal crystal
		portalParticles = (GameObject)Object.Instantiate(Resources.Load("PortalParticles"));
		portalParticles.transform.SetParent(portalEnergy.gameObject.transform, false);
		portalParticles.SetActive(false);
		
		// Hide the key and the portal energy
		chestKey.visible = false;
		portalEnergy.visible = false;

		portal.usable = false;

		// Pre-places item_bpList[1] in slot 0 and item_bpList[0] in slot 17, copying the slot
		// transforms just as a placement in processEvent does. Slot 0 counts toward the key door,
		// and slot 17 enables topZoom.
		blockSlots[0] = 1;
		item_bpList[1].gameObject.transform.position = cbList[0].gameObject.transform.position;
		item_bpList[1].gameObject.transform.rotation = cbList[0].gameObject.transform.rotation;

		blockSlots[17] = 0;
		item_bpList[0].gameObject.transform.position = cbList[17].gameObject.transform.position;
		item_bpList[0].gameObject.transform.rotation = cbList[17].gameObject.transform.rotation;

		// These stay locked until Update or processEvent unlocks them: goInside by door slots 7
		// and 8, bp1 by the table cover, bp5 and bp3 by the side covers, itemKey by the key door,
		// note3 by the secret and note1 by note2Rock.
		goInside.usable = false;
		
		item_bp1.usable = false;
		item_bp5.usable = false;
		item_bp3.usable = false;

		itemKey.usable = false;

		note3.usable = false;

		note1.usable = false;

		// Sounds
		chestKey.soundActivate = new Sound(AudioLib.gateStoneInsert);
		portal.soundLoop = new Sound(AudioLib.portalAmbience, true);
		portalEnergy.soundActivate = new Sound(AudioLib.portalOpen);

		// Every weight gets the same activation sound.
		for (int i = 0; i < item_bpList.Length; i++)
		{
			item_bpList[i].soundActivate = new Sound(AudioLib.stoneScrew);
		}

		a1.soundActivate = new Sound(AudioLib.stoneBlockWater);
		a2.soundActivate = new Sound(AudioLib.stoneBlockWater);
		a3.soundActivate = new Sound(AudioLib.stoneBlockWater, false, 50f, 80f);
		a4.soundActivate = new Sound(AudioLib.stoneBlockWater, false, 50f, 80f);
		a5.soundActivate = new Sound(AudioLib.stoneBlockWater, false, 50f, 80f);
		a6.soundActivate = new Sound(AudioLib.stoneBlockWater, false, 50f, 120f);
		a7.soundActivate = new Sound(AudioLib.stoneBlockWater, false, 50f, 120f);
		a8.soundActivate = new Sound(AudioLib.stoneBlockWater, false, 50f, 120f);
		a9.soundActivate = new Sound(AudioLib.stoneBlockWater, false, 50f, 120f);
	
		secretBridge.soundActivate = new Sound(AudioLib.stoneBlockWater, false, 50f, 120f);

		coverLeft.soundSlide = new Sound(AudioLib.stoneCaseSlide, true, 20f, 60f);
		coverRight.soundSlide = new Sound(AudioLib.stoneCaseSlide, true, 20f);
		keyDoor.soundSlide = new Sound(AudioLib.stoneCaseSlide);
		door1.soundSlide = new Sound(AudioLib.hugeStoneSlide);

		tableCover.soundSlide = new Sound(AudioLib.stoneCaseSlide);
		
		note2Rock.soundActivate = new Sound(AudioLib.stoneDrop);
		
		// Create movement sounds between camera pairs
		initMovementSounds(new CameraPairSound[]
		{
			new CameraPairSound(null,					camMain, new Sound(AudioLib.sandWalk, true, 50f, 70f)),
			new CameraPairSound(camMain,				camLeftPanel, new Sound(AudioLib.sandWalk, true, 50f, 70f)),
			new CameraPairSound(camMain,				camRightPanel, new Sound(AudioLib.sandWalk, true, 50f, 70f)),
			new CameraPairSound(camMain,				camRightWall, new Sound(AudioLib.sandRun, true, 50f, 70f)),
			new CameraPairSound(camLeftPanel,			camRightWall, new Sound(AudioLib.sandWalk, true, 50f, 70f)),
			new CameraPairSound(camLeftPanel,			camLeftWall, new Sound(AudioLib.sandWalk, true, 50f, 70f)),
			new CameraPairSound(camMain,				camLeftWall, new Sound(AudioLib.sandRun, true, 50f, 70f)),
			new CameraPairSound(camMain,				camInside, new Sound(AudioLib.stoneRun, true, 50f, 70f)),
			new CameraPairSound(camLeftPanel,			camInside, new Sound(AudioLib.stoneRun, true, 50f, 70f)),
			new CameraPairSound(camInside,				camTable, new Sound(AudioLib.stoneWalk, true, 50f, 70f)),
			new CameraPairSound(camInside,				camMiddleStone, new Sound(AudioLib.stoneRun, true, 50f, 70f)),			
			new CameraPairSound(camTable,				camMiddleStone, new Sound(AudioLib.stoneWalk, true, 50f, 70f)),
			new CameraPairSound(camMiddleStone,			camLeftIsland, new Sound(AudioLib.stoneRun, true, 50f, 70f)),
			new CameraPairSound(camMiddleStone,			camRightIsland, new Sound(AudioLib.stoneRun, true, 50f, 70f)),
			new CameraPairSound(camMiddleStone,			camTop, new Sound(AudioLib.stoneRun, true, 50f, 70f))
		});

		pParticlesSand = GameObject.Find("PParticlesSand").GetComponent<ParticleSystem>();
		pParticlesSand.Stop();

		CameraControls.pushCamera(camMain, null);
	}

	public static void processEvent(InteractionEventType type)
	{
		if (type == InteractionEventType.Click || type == InteractionEventType.DragEnd)
		{
			// Both event types feed the drag into the cover, but only DragEnd passes true as the
			// end flag.
			bool end = type == InteractionEventType.DragEnd;

			if (latch.focused)
			{
				// The vertical drag is scaled by -0.2, so a difference.y of -5 gives an offset of
				// +1.
				stateOffset(tableCover, CameraControls.difference.y * -0.2f, end);
				
				// Once the cover is committed past 0.45 and stampNow reports true, the latch
				// locks, bp1 becomes takeable and sand starts falling.
				if (tableCover.commited > 0.45f && stampNow(tableCover, 1f))
				{
					latch.usable = false;
					item_bp1.usable = true;

					pParticlesSand.Play();
				}
			}
		}

		if (type == InteractionEventType.Up)
		{
			if (portal.focused)
			{
				CameraControls.finishLevel(camThroughPortal);
				portal.soundLoop.source.mute = true;
			}
			
			if (itemKey.focused)
			{
				CameraControls.takeItem(Items.Key);
				solveQuest("OpenBox");
			}
			
			// Needs the key in use and a hit on placeKey. Disabling placeKey afterwards keeps this
			// block from running twice.
			if (usingItem((int)Items.Key) && placeKey.hit && stampNow(chestKey, 2f))
			{
				solveQuest("CrossToTheGate");
				
				portal.usable = true;
				placeKey.usable = false;

				CameraControls.removeUsedItem();
				
				chestKey.visible = true;
				portalEnergy.visible = true;
				
				// Uses Unity's object truth test, so a destroyed or missing particle object is
				// skipped.
				if (portalParticles)
				{
					portalParticles.SetActive(true);
				}
			}

			if (note2Rock.focused && stampNow(note2Rock, 1f))
			{
				note2Rock.usable = false;
				note1.usable = true;
			}

			// Button Zooms
			if (tableZoom.focused)
			{
				CameraControls.pushCamera(camTable, null);
			}

			if (leftWallZoom.focused)
			{
				CameraControls.pushCamera(camLeftWall, null);
			}

			if (rightWallZoom.focused)
			{
				CameraControls.pushCamera(camRightWall, null);
			}
			
			if (leftPanel.focused)
			{
				CameraControls.pushCamera(camLeftPanel, null);
			}

			if (rightPanel.focused)
			{
				CameraControls.pushCamera(camRightPanel, null);
			}

			if (goInside.focused)
			{
				// The top of the camera stack decides the route: arriving from the left panel goes
				// through camLeftPanelVia with 0.75, and any other camera pushes camInside
				// directly.
				if (CameraControls.cameraStack[CameraControls.cameraStack.Count - 1].reference == camLeftPanel)
				{
					CameraControls.pushCamera(camInside, camLeftPanelVia, 0.75f);	
				}
				else
				{
					CameraControls.pushCamera(camInside, null);
				}

				if (goneInside == false)
				{
					goneInside = true;
					solveQuest("OpenDoors");
				}
			}

			// Each zoom needs its bridge slot filled: 13 (a4) for the middle stone, 12 (a3) for
			// the left island, 14 and 15 (a5, a6) for the right island and 17 (a8) for the top.
			if (middleStoneZoom.focused)
			{
				if (blockSlots[13] != -1)
				{
					CameraControls.pushCamera(camMiddleStone, null);
				}
			}

			if (leftIslandZoom.focused)
			{
				if (blockSlots[12] != -1)
				{
					CameraControls.pushCamera(camLeftIsland, null);
				}
			}

			if (rightIslandZoom.focused)
			{
				if (blockSlots[14] != -1 && blockSlots[15] != -1)
				{
					CameraControls.pushCamera(camRightIsland, null);
				}
			}

			if (topZoom.focused)
			{
				if (blockSlots[17] != -1)
				{
					CameraControls.pushCamera(camTop, null, 1.65f);
				}
			}

			// Index of the weight currently in use, or -1; if several match, the last one found
			// wins.
			int useId = -1;

			for (int i = 0; i < item_bpList.Length; i++)
			{
				// For example, i = 0 maps to Items.Weight1.
				int weightItem = 1 + i;
				
				if (item_bpList[i].focused && CameraControls.takeItem((Items)weightItem))
				{
					item_bpList[i].usable = false;
					
					if (i == 5)
					{
						solveQuest("CrossToTheLeft");
					}

					if (i == 3)
					{
						solveQuest("CrossToTheRight");
					}

					if (i == 4)
					{
						solveQuest("CollectFirstBlock");
					}

					if (i == 2)
					{
						solveQuest("CollectSecondBlock");
					}
				}

				if (usingItem(weightItem))
				{
					useId = i;
				}
			}

			// Clicking a filled slot while no weight is in use picks up its weight as Items 1 +
			// index. A hit on an empty slot while a weight is in use places that weight there.
			// Occupied slots never accept a placement.
			for (int i = 0; i < cbList.Length; i++)
			{
				if (cbList[i].focused && useId == -1 && blockSlots[i] != -1)
				{
					if (CameraControls.takeItem((Items)(1 + blockSlots[i])))
					{
						if (blockSlots[i] == 1)
						{
							// Value 1 is the weight pre-placed in slot 0 by init.
							Level2.solveQuest("CollectZeroBlock");
						}

						blockSlots[i] = -1;
					}
				}
				else
				{
					if (cbList[i].hit && useId != -1 && blockSlots[i] == -1)
					{
						blockSlots[i] = useId;

						Element item = item_bpList[useId];

						item.gameObject.transform.position = cbList[i].gameObject.transform.position;
						item.gameObject.transform.rotation = cbList[i].gameObject.transform.rotation;

						item.visible = true;
						
						CameraControls.removeUsedItem();
					}
				}
			}
		}

		if (type == InteractionEventType.Update)
		{
			// Starts the secret timer only once slots 16, 10, 11 and 18 are all filled and dSecret
			// is still -1.
			if (blockSlots[16] != -1 && blockSlots[10] != -1 && blockSlots[11] != -1 && blockSlots[18] != -1 && dSecret == -1f)
			{
				stampTimer(ref dSecret);
			}

			// Each slot from 10 up raises bridge i - 10 while filled and lowers it with -1 while
			// empty.
			for (int i = 10; i < cbList.Length; i++)
			{
				if (blockSlots[i] != -1)
				{
					// One time bridges 10, 11 and 15
					bool first = i == 10;
					bool second = i == 15 || i == 11;
					bool isOneTime = first || second;

					// One-time bridges pass 0.5 as the extra argument and show an overview camera
					// when stampNow reports true: camOverview1 for slot 10 and camOverview2 for
					// slots 11 and 15.
					if (stampNow(bridges[i - 10], 1f, isOneTime?0.5f:0f))
					{
						if (isOneTime)
						{
							CameraControls.showActionCamera(first ? camOverview1 : camOverview2, 1.5f, 0f, 0.5f);
						}
					}
				}
				else
				{
					stampNow(bridges[i-10], -1f);
				}
			}
			
			// Counts the key-door slots 0 to 4 and 9, giving 0 to 6; the preset in slot 0 makes it
			// start at 1.
			int filledKeyDoorSlots = (blockSlots[0] == -1 ? 0 : 1) + (blockSlots[1] == -1 ? 0 : 1) + (blockSlots[2] == -1 ? 0 : 1) + (blockSlots[3] == -1 ? 0 : 1) + (blockSlots[4] == -1 ? 0 : 1) + (blockSlots[9] == -1 ? 0 : 1);
			
			// Indexed by counts 0 to 5. With 3 slots filled the door moves toward 0.8 * 0.2 =
			// 0.16, and only all six filled drive it to 1 and unlock the key.
			float[] keyDoorOpenings = new float[] { 0f, 0.4f, 0.7f, 0.8f, 0.9f, 1f };

			if (filledKeyDoorSlots == 6)
			{
				itemKey.usable = true;

				stateTowards(keyDoor, 1f, 1f);
			}
			else
			{
				stateTowards(keyDoor, keyDoorOpenings[filledKeyDoorSlots] * 0.2f, 1f);

				itemKey.usable = false;
			}

			// Filling slot 5 opens the left cover and unlocks bp5; emptying it closes the cover
			// and relocks bp5. Slot 6 does the same for the right cover and bp3.
			if (blockSlots[5] != -1)
			{
				if (stampNow(coverLeft, 1f))
				{
					item_bp5.usable = true;
				}
			}
			else
			{
				if (stampNow(coverLeft, -1f))
				{
					item_bp5.usable = false;
				}
			}

			if (blockSlots[6] != -1)
			{
				if (stampNow(coverRight, 1f))
				{
					item_bp3.usable = true;
				}
			}
			else
			{
				if (stampNow(coverRight, -1f))
				{
					item_bp3.usable = false;
				}
			}

			// The main door targets 0 for no filled slots, 0.3 for one and 1 for both, and it
			// allows going inside only with both filled.
			int filledDoorSlots = (blockSlots[7] == -1 ? 0 : 1) + (blockSlots[8] == -1 ? 0 : 1);

			if (filledDoorSlots == 0)
			{
				stateTowards(door1, 0f, 1f);
				goInside.usable = false;
			}
			else if (filledDoorSlots == 1)
			{
				stateTowards(door1, 0.3f, 1f);
				goInside.usable = false;
			}
			else
			{
				stateTowards(door1, 1f, 1f);
				goInside.usable = true;
			}

			// When waitForTimer reports true, the secret bridge rises, its camera plays and note3
			// unlocks. Setting dSecret to -2 keeps both this block and the timer start from
			// running again.
			if (waitForTimer(ref dSecret, 1f))
			{
				stampNow(secretBridge, 0.5f);

				CameraControls.showActionCamera(camSecret, 1.5f, 0f, 0.5f);

				note3.usable = true;

				dSecret = -2f;
			}
		}
	}
}
