using UnityEngine;

/// <summary>
/// A placed object of a level file: which object, which instance, and its pose.
/// </summary>
[System.Serializable]
public struct LevelObject
{
	public string originalName;
	public string instance;
	public Vector3 position;
	public Quaternion rotation;
	public Vector3 scale;
}
