/*
 * Static level clock holding elapsed time and per-frame delta, shared globally.
 */
using UnityEngine;

public class LevelTime {
	public static float time = 0;
	public static float deltaTime = 0;
}
