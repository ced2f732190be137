/*
 * A static audio manager that plays sound effects and music, with the music crossfading between
 * two alternating sources. init must run first: it builds one persistent GameObject holding ten
 * pooled 2D effect sources and two music sources, each routed to a mixer group. update is meant to
 * run every frame; it applies the player's music and effect toggles, fades out sounds passed to
 * stop, and drives the soundtrack state machine that moves from PLAYING to IN_TRANSITION and back.
 * Effects play on their Sound's own source, which play2D borrows from the pool or create3DSource
 * attaches to a scene object.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Audio;

public class AudioPlayer
{
	const string GROUP_SFX = "Sfx";
	const string GROUP_MUSIC = "Music";

	/// <summary>
	/// These multipliers are folded into getSoundtrackMaxVolume and getSoundMaxVolume, so music
	/// plays at 30% of the level that effects with equal settings get.
	/// </summary>
	const float MUSIC_VOL_MOD = 0.3f;
	const float SFX_VOL_MOD = 1f;
	const float VOL_MOD = 1f;

	/// <summary>
	/// Each play picks its volume from the top 10% of the maximum, e.g. between 0.9 and 1.0 when
	/// the maximum is 1.
	/// </summary>
	const float VOLUME_VARIATION_PERCENTAGE = 0.1f;
	/// <summary>
	/// Seconds before a non-looping track ends at which update starts the next one; the same value
	/// is that crossfade's length.
	/// </summary>
	const float DEFAULT_CROSSFADE_TIME = 10.0f;
	/// <summary>
	/// Length in seconds of the linear fade-out that follows stop.
	/// </summary>
	const float DEFAULT_SOUND_STOP_TIME = 0.1f;

	private enum SoundtrackState {
		STOPPED, PLAYING, IN_TRANSITION
	}

	/// <summary>
	/// Makes init idempotent, so extra calls keep the existing sources and arrays.
	/// </summary>
	private static bool initialized = false;

	static AudioMixer masterMixer;
	private static AudioSource[] sources2D;

	private static SoundtrackState soundtrackState = SoundtrackState.STOPPED;
	private static Soundtrack[] soundtracks;
	public static Soundtrack[] menuSoundtracks;
	public static Soundtrack[] gameSoundtracks;
	private static int activeSoundtrack;
	/// <summary>
	/// The two music sources trade roles at the end of each crossfade: active is the one fading
	/// out, next the one fading in.
	/// </summary>
	private static AudioSource activeSoundtrackSource;
	private static AudioSource nextSoundtrackSource;
	private static float crossfadeTime;

	private static float transitionStart; // in seconds

	/// <summary>
	/// Sounds whose fade-out is in progress; update lowers their volume and removes them once they
	/// are stopped.
	/// </summary>
	private static List<Sound> stoppingSounds;

	public static void init(){

		if (!initialized) {

			GameObject container = new GameObject ();
			container.name = "AudioPlayer";
			GameObject.DontDestroyOnLoad (container);

			// prepare some empty sources to play stuff in 2D
			stoppingSounds = new List<Sound>(4);

			// prepare mixers, mixer groups and sources
			masterMixer = (AudioMixer) Resources.Load("Audio/Master");

			// 2D sounds
			sources2D = new AudioSource[10];
			// The pool is fixed at ten sources; masterMixer must already be loaded here because
			// assignSourceToGroup looks groups up in it.
			for (int i = 0; i < sources2D.Length; i++) {

				sources2D [i] = container.AddComponent<AudioSource> ();
				sources2D [i].playOnAwake = false;
				sources2D [i].spatialBlend = 0f;
				assignSourceToGroup (sources2D [i], AudioPlayer.GROUP_SFX);
			}


			// soundtracks
			menuSoundtracks = new Soundtrack[1] {
				new Soundtrack (AudioLib.menuSoundtrack1, 1.0f)
			};

			activeSoundtrackSource = container.AddComponent<AudioSource> ();
			activeSoundtrackSource.playOnAwake = false;
			activeSoundtrackSource.spatialBlend = 0f;
			assignSourceToGroup (activeSoundtrackSource, AudioPlayer.GROUP_MUSIC);

			nextSoundtrackSource = container.AddComponent<AudioSource> ();
			nextSoundtrackSource.playOnAwake = false;
			nextSoundtrackSource.spatialBlend = 0f;
			assignSourceToGroup (nextSoundtrackSource,AudioPlayer.GROUP_MUSIC);
			soundtrackState = SoundtrackState.STOPPED;

			gameSoundtracks = new Soundtrack[3] {
				new Soundtrack (AudioLib.gameSoundtrack1, 1.0f), 
				new Soundtrack (AudioLib.gameSoundtrack2, 1.0f),
				new Soundtrack (AudioLib.gameSoundtrack3, 1.0f)
			};

			initialized = true;
		}
	}
		
	public static void update(){

		if (PlayerSave.current != null) {
			// The enabled flag picks 0 or -144 for the mixer's exposed volume parameters, and this
			// is written again on every update.
			masterMixer.SetFloat ("MusicVolume", PlayerSave.current.musicEnabled ? 0 : -144);
			masterMixer.SetFloat ("SfxVolume", PlayerSave.current.soundEnabled ? 0 : -144);
		}

		// stop sounds which are supposed to stop playing
		foreach (Sound stoppingSound in stoppingSounds) {

			// Linear fade: with a played volume of 0.8, 0.05 s after stop the volume is 0.8 * 0.05
			// / 0.1 = 0.4.
			if (Time.time < stoppingSound.stopTimestamp + DEFAULT_SOUND_STOP_TIME) {
				
				stoppingSound.source.volume = stoppingSound.playedVolume * ((stoppingSound.stopTimestamp + DEFAULT_SOUND_STOP_TIME - Time.time) / DEFAULT_SOUND_STOP_TIME);
			} else {

				// The sound is only marked with -1 here and removed after the loop, because
				// removing items from a list while a foreach runs over it throws.
				stoppingSound.stopTimestamp = -1;
				stoppingSound.source.Stop ();
			}
		}

		stoppingSounds.RemoveAll (x => x.stopTimestamp == -1);

		if (soundtrackState == SoundtrackState.PLAYING) {

			// Only a non-looping track advances, wrapping round the playlist; e.g. with three
			// tracks, index 2 moves to 0 once fewer than 10 s of the clip remain.
			if (!activeSoundtrackSource.loop && (activeSoundtrackSource.clip.length - activeSoundtrackSource.time) < DEFAULT_CROSSFADE_TIME) {
				activeSoundtrack++;
				if (activeSoundtrack >= soundtracks.Length) {
					activeSoundtrack = 0;
				}
				transitionToSoundtrack (soundtracks [activeSoundtrack], DEFAULT_CROSSFADE_TIME);
				transitionStart = Time.time;
			}

		} else if (soundtrackState == SoundtrackState.IN_TRANSITION) {

			Soundtrack currentSoundtrack = getSoundtrackWithClip(activeSoundtrackSource.clip);
			Soundtrack nextSoundtrack = getSoundtrackWithClip(nextSoundtrackSource.clip);

			float maxVolume = getSoundtrackMaxVolume(currentSoundtrack);
			float nextMaxVolume = getSoundtrackMaxVolume(nextSoundtrack);

			// Mathf.Lerp clamps this to 1, so volumes stay at their end values if the swap below
			// is late.
			float fadePercentage = (Time.time - transitionStart) / crossfadeTime;

			activeSoundtrackSource.volume = Mathf.Lerp (maxVolume, 0f, fadePercentage);
			nextSoundtrackSource.volume = Mathf.Lerp (0f, nextMaxVolume, fadePercentage);

			// switch active source when fade out is terminated
			if (activeSoundtrackSource.volume < 0.15f * maxVolume) {
				AudioSource tmp = activeSoundtrackSource;
				activeSoundtrackSource = nextSoundtrackSource;
				nextSoundtrackSource = tmp;

				nextSoundtrackSource.Stop ();
				nextSoundtrackSource.volume = 0f;

				activeSoundtrackSource.volume = nextMaxVolume;
				soundtrackState = SoundtrackState.PLAYING;
			}
		}

	}

	/// <summary>
	/// Picks one of the sound's clip variations at random, sets its volume, and starts it on
	/// sound.source, which must already be assigned.
	/// </summary>
	public static void play(Sound sound){
		// if we're trying to play a non-existent sound, gracefully return
		if (sound == null) return;
		if (sound.loaded == null) {
			return;
		}

		// randomly assign a sound variation
		// their volumes should be in the AudioImporter or externally prior to import
		int randomClipIndex = Random.Range (0, sound.loaded.Length);
		LoadedAudioClip pickedLoaded = sound.loaded [randomClipIndex];

		sound.source.clip = pickedLoaded.clip;
		sound.source.loop = sound.loop;
		sound.clipIndex = randomClipIndex;

		float maxVolume = getSoundMaxVolume (sound, randomClipIndex);

		// add vol variation
		float minVolume = maxVolume - (maxVolume * VOLUME_VARIATION_PERCENTAGE);
		// The float Random.Range includes both ends; clipIndex is stored so later code can tell
		// which variation played.
		sound.playedVolume = Random.Range (minVolume, maxVolume);
		sound.source.volume = sound.playedVolume;

		// random delay
		if (sound.source.enabled && sound.source.gameObject.activeInHierarchy) {
			if (sound.randomDelayStart > 0) {
				sound.source.PlayDelayed (Random.Range (sound.randomDelayStart, sound.randomDelayEnd));
			} else {
				sound.source.Play ();
			}
		}

		// reset stopTimestamp in case the sound is being stopped
		if (stoppingSounds.Contains (sound)) {
			// Cancels a pending fade-out; otherwise update would keep lowering the volume and stop
			// the sound that was just restarted.
			sound.stopTimestamp = -1;
			stoppingSounds.Remove (sound);
		}
	}
		
	public static void stop(Sound sound){

		// A second stop while the first fade is running does not restart the fade, because the
		// timestamp is only set on the first call.
		if (!stoppingSounds.Contains (sound)) {
			sound.stopTimestamp = Time.time;
			stoppingSounds.Add (sound);
		}
	}

	/// <summary>
	/// The request is skipped when all ten pooled sources are busy.
	/// </summary>
	public static void play2D(Sound sound){

		// Overwrites sound.source with the pooled source, so the sound is tied to that source
		// until it is played again.
		AudioSource freeSource = getFree2DSource ();
		if (freeSource == null) {
			return;
		}
		sound.source = freeSource;
		play (sound);
	}

	public static void playSoundtracks(Soundtrack[] soundtracks){

		AudioPlayer.soundtracks = soundtracks;
		// The playlist starts at a random track; update then moves through it in order.
		activeSoundtrack = Random.Range (0, soundtracks.Length);

		if (soundtrackState == SoundtrackState.STOPPED) {
			
			// no soundtrack playing yet
			activeSoundtrackSource.clip = soundtracks [activeSoundtrack].loaded.clip;
			activeSoundtrackSource.volume = getSoundtrackMaxVolume (soundtracks [activeSoundtrack]);
			// Rewinds the source so a reused source starts from the beginning of its clip.
			activeSoundtrackSource.time = 0f;
			activeSoundtrackSource.Play ();
			soundtrackState = SoundtrackState.PLAYING;

		} else if (soundtrackState == SoundtrackState.PLAYING) {

			// play transition
			transitionToSoundtrack (soundtracks [activeSoundtrack]);
			transitionStart = Time.time;

		} else if (soundtrackState == SoundtrackState.IN_TRANSITION) {
			
			// transitionStart is left unchanged here, so the new clip loaded into the next source
			// takes over the fade percentage the running crossfade has already reached.
			transitionToSoundtrack (soundtracks [activeSoundtrack]);

		}
	}

	/// <summary>
	/// Loads the clip into the idle source at zero volume; update then raises it over crossfadeTime
	/// seconds, which defaults to 3.
	/// </summary>
	private static void transitionToSoundtrack(Soundtrack soundtrack, float crossfadeTime = 3f){

		nextSoundtrackSource.clip = soundtrack.loaded.clip;
		nextSoundtrackSource.volume = 0f;
		nextSoundtrackSource.time = 0f;
		nextSoundtrackSource.Play ();

		AudioPlayer.crossfadeTime = crossfadeTime;
		soundtrackState = SoundtrackState.IN_TRANSITION;
	}

	public static void stopSoundtrack (){
		activeSoundtrackSource.Stop ();
		nextSoundtrackSource.Stop ();
		soundtrackState = SoundtrackState.STOPPED;
	}

	/// <summary>
	/// Returns the first pooled source that is not playing, or null before init or when every
	/// source is busy.
	/// </summary>
	public static AudioSource getFree2DSource(){
		if (sources2D == null) {
			return null;
		}
		for (int i = 0; i < sources2D.Length; i++) {
			if (sources2D[i].isPlaying == false) {
				return sources2D[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Adds a new fully 3D source to go on each call, with linear rolloff between the sound's min
	/// and max distance and no Doppler shift.
	/// </summary>
	public static void create3DSource(Sound sound, GameObject go){

		AudioSource source = go.AddComponent<AudioSource> ();
		source.playOnAwake = false;
		source.minDistance = sound.minDistance;
		source.maxDistance = sound.maxDistance;
		source.spatialBlend = 1f;
		source.dopplerLevel = 0f;
		source.rolloffMode = AudioRolloffMode.Linear;

		// assign to a group depending on what kind of sound it is
		assignSourceToGroup (source, AudioPlayer.GROUP_SFX);

		sound.source = source;
	}

	/// <summary>
	/// Searches the menu tracks first and then the game tracks; if no track matches, it returns the
	/// first game track.
	/// </summary>
	private static Soundtrack getSoundtrackWithClip(AudioClip clip){

		for (int i = 0; i < menuSoundtracks.Length; i++) {
			if (menuSoundtracks [i].loaded.clip == clip) {
				return menuSoundtracks [i];
			}
		}

		for (int i = 0; i < gameSoundtracks.Length; i++) {
			if (gameSoundtracks [i].loaded.clip == clip) {
				return gameSoundtracks [i];
			}
		}

		// at this point, the clip wasn't found, we shouldn't be here
		// return the first game track
		return gameSoundtracks[0];
	}

	/// <summary>
	/// Example: import volume 0.8 and maxVolume 1 give 0.8 * 1 * 0.3 * 1 = 0.24.
	/// </summary>
	public static float getSoundtrackMaxVolume(Soundtrack soundtrack){
		return soundtrack.loaded.importVolume * soundtrack.maxVolume * MUSIC_VOL_MOD * VOL_MOD;
	}

	public static float getSoundMaxVolume(Sound sound, int clipIndex){
		return sound.loaded[clipIndex].importVolume * sound.maxVolume * SFX_VOL_MOD * VOL_MOD;
	}

	private static void assignSourceToGroup(AudioSource source, string group = GROUP_SFX){

		// Takes the first group that FindMatchingGroups returns for the name; an empty result
		// makes the [0] index throw.
		AudioMixerGroup mixerGroup = masterMixer.FindMatchingGroups (group) [0];
		source.outputAudioMixerGroup = mixerGroup;
	}
}
