using UnityEngine;

/// <summary>
/// One clip variation and the volume factor it was imported with.
/// </summary>
[System.Serializable]
public class LoadedAudioClip
{
	public AudioClip clip;
	public float importVolume = 1f;
}
