using UnityEngine;

/// <summary>
/// Frame shown around an action camera cutaway; extent runs from 0 (hidden) to 1 (fully shown).
/// </summary>
public class ActionCameraFrame : MonoBehaviour
{
	public float extent;
}
