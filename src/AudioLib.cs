using System.Reflection;
using UnityEngine;

/// <summary>
/// The game's sound bank: every effect as its clip variations, and the music tracks. load fills each
/// field with the clip of the same name under Resources/Audio.
/// </summary>
public static class AudioLib
{
	public static LoadedAudioClip[]
		axeChop, ballPlacement, branch, buttonActivate, buttonClick, clearSnow, crossbowFire,
		doorLarge_01_F3, gateStoneInsert, gear, grassRun, grassWalk, heavyWind, hugeStoneSlide, iceCracks,
		iceFall, itemDeselect, itemPickup, itemSelect, jarBreak, laserDetect, laserLoop, laserTurnOff,
		laserTurnOn, lever, lever_01_F3, liana, lvl43batchLake_F3, moveLogsWater, notePickup, plank,
		portalAmbience, portalEnter, portalOpen, putBall, rockDragShort, rockRun, rockSlide_02_F3,
		rockSlide_03_F3, rockSlide_04_F3, rockSlide_05_F3, rockSlide_07_F3, rockWalk, rocketAudio,
		rocketIdle, rocketLand, rocketTakeOff, sandRun, sandStoneRun, sandStoneWalk, sandWalk, sfBridge,
		sfDoor, sfIndicator, smallStoneInsert, snowRockRun, snowRockWalk, snowRunDeep, snowWalk,
		snowWalkDeep, steeringWheel, stoneBlockWater, stoneButtonPress, stoneCaseSlide, stoneClick,
		stoneClickLong, stoneClickShort, stoneCubePut, stoneDrop, stoneDropGrass, stoneGrassRun,
		stoneGrassWalk, stoneKnifeInsert, stonePillarWaterLoop, stoneRun, stoneScrew, stoneSlide, stoneWalk,
		train, useBig_01_F3, useSmall_01_F3, waterfallLoop, weirdMotor, windowsOpen, woodPartDrop, woodWalk;

	public static LoadedAudioClip menuSoundtrack1, gameSoundtrack1, gameSoundtrack2, gameSoundtrack3;

	static bool loaded = false;

	/// <summary>
	/// Called at every level start; only the first call loads, later calls keep what is loaded.
	/// </summary>
	public static void load()
	{
		if (loaded) {
			return;
		}
		foreach (FieldInfo field in typeof(AudioLib).GetFields(BindingFlags.Public | BindingFlags.Static)) {
			LoadedAudioClip clip = new LoadedAudioClip();
			clip.clip = Resources.Load<AudioClip>("Audio/" + field.Name);
			field.SetValue(null, field.FieldType.IsArray ? (object)new LoadedAudioClip[] { clip } : clip);
		}
		loaded = true;
	}
}
