/*
 * A music clip paired with a factor applied on top of its import volume.
 */
using UnityEngine;

[System.Serializable]
public class Soundtrack   {

	public LoadedAudioClip loaded;
	public float maxVolume;

	public Soundtrack(LoadedAudioClip loaded, float maxVolume = 1f) {

		this.loaded = loaded;
		this.maxVolume = maxVolume;
	}
}
