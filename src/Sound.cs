/*
 * A playable effect: a set of clip variations, the AudioSource it plays on, and the loop,
 * distance, volume and random-delay settings that AudioPlayer reads when playing, placing or
 * fading it.
 */
using UnityEngine;

[System.Serializable]
public class Sound {

	// DEFAULT VALUES
	private const bool DEFAULT_LOOP = false;
	private const float DEFAULT_MIN_DISTANCE = 50f;
	private const float DEFAULT_MAX_DISTANCE = 70f;
	private const float DEFAULT_MAX_VOLUME = 1f;
	/// <summary>
	/// A delay start of -1 means no delay, since AudioPlayer.play only uses PlayDelayed when
	/// randomDelayStart is above zero.
	/// </summary>
	private const float DEFAULT_DELAY_START = -1f;
	private const float DEFAULT_DELAY_END = -1f;

	public LoadedAudioClip[] loaded;

	// how the sound behaves
	public AudioSource source;
	public bool loop;
	public float minDistance;
	public float maxDistance;
	public float maxVolume;
	public float randomDelayStart;
	public float randomDelayEnd;
	/// <summary>
	/// Holds the Time.time at which a fade-out began; AudioPlayer sets it to -1 when the fade
	/// finishes or when play cancels it.
	/// </summary>
	public float stopTimestamp = 0;
	public float playedVolume;
	// -1 means it wasn't played
	public int clipIndex = -1;

	public Sound(LoadedAudioClip[] loaded,
		bool loop = false,
		float minDistance = DEFAULT_MIN_DISTANCE,
		float maxDistance = DEFAULT_MAX_DISTANCE,
		float maxVolume = DEFAULT_MAX_VOLUME){

		this.loaded = loaded;
		this.loop = loop;
		this.minDistance = minDistance;
		this.maxDistance = maxDistance;
		this.maxVolume = maxVolume;
		randomDelayStart = DEFAULT_DELAY_START;
		randomDelayEnd = DEFAULT_DELAY_END;
	}

	public Sound(LoadedAudioClip[] loaded, float maxVolume) {

		this.loaded = loaded;
		this.loop = DEFAULT_LOOP;
		this.minDistance = DEFAULT_MIN_DISTANCE;
		this.maxDistance = DEFAULT_MAX_DISTANCE;
		this.maxVolume = maxVolume;
		randomDelayStart = DEFAULT_DELAY_START;
		randomDelayEnd = DEFAULT_DELAY_END;
	}

	public Sound(LoadedAudioClip[] loaded, float randomDelayStart, float randomDelayEnd) {

		this.loaded = loaded;
		this.loop = DEFAULT_LOOP;
		this.minDistance = DEFAULT_MIN_DISTANCE;
		this.maxDistance = DEFAULT_MAX_DISTANCE;
		this.maxVolume = DEFAULT_MAX_VOLUME;
		this.randomDelayStart = randomDelayStart;
		this.randomDelayEnd = randomDelayEnd;
	}

	/// <summary>
	/// False while no source has been assigned, so callers can test this before play2D or
	/// create3DSource has run.
	/// </summary>
	public bool isPlaying(){
		return source != null && source.isPlaying;
	}
}
