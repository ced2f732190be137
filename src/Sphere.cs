using UnityEngine;

/// <summary>
/// A sphere of a level file inside which the environment is removed.
/// </summary>
[System.Serializable]
public struct Sphere
{
	public float radius;
	public Vector3 position;
}
