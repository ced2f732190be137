using UnityEngine;

/// <summary>
/// One animation key of a level instance.
/// </summary>
[System.Serializable]
public struct ObjectFrame
{
	public Vector3 position;
	public Quaternion rotation;
	public Vector3 scale;
}
