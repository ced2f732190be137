/*
 * Initializes the level through initLevel and opens on the main camera; processEvent ignores every
 * event.
 */
using UnityEngine;

public class Level19 : LevelBase19
{
	static void demoStateOffset(ConstraintState state, float change)
	{
		stateOffset(state, change, true);
	}

	public static void init()
	{
		initLevel();
		CameraControls.pushCamera(camMain, null);
	}

	public static void processEvent(InteractionEventType type)
	{
	}
}
