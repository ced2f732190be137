using UnityEngine;

/// <summary>
/// A value kept within min and max, either clamped or wrapped depending on repeatMode.
/// </summary>
public class ConstraintState {
	public float displayed = -1;
	public float current;
	public float target;
	/// <summary>
	/// Value drags and hotspot snapping start from; current may move away from it until it is
	/// committed.
	/// </summary>
	public float commited;
	public float min = 0;
	public float max = 1;
	public RepeatMode repeatMode;

	public float stateOffset(float change, bool commit = false) { return LevelBase.stateOffset(this, change, commit); }
	public int pickHotspotIndex(Hotspot[] hotspots) { return LevelBase.pickHotspotIndex(this, hotspots); }
	public void moveTowardsHotspot(Hotspot hotspot, float delta) { LevelBase.moveTowardsHotspot(this, hotspot, delta); }
}

/// <summary>
/// Per-object level state: value, animation stamp, sounds, camera and laser data.
/// </summary>
public class Element
    : ConstraintState
{

	public GameObject gameObject;
	public Instance instance;
	public float originalHighlight;
	public Vector3 axis;

	// canvas
	public Quaternion originalLocalRotation;
	public Vector3 originalLocalScale;

	// camera
	public CameraType cameraType;
	public string forwardId = "";
	public float currentAtStamp;
	public float delay;

	public float animateMaterialTo;


	// laser
	public float laserMaxLength;

	// CONSTRAINTS
	public float cameraMinX = Mathf.NegativeInfinity;
	public float cameraMaxX = Mathf.Infinity;
	public float cameraMinY = Mathf.NegativeInfinity;
	public float cameraMaxY = Mathf.Infinity;

	// LIMITATIONS
	public bool usable;
	public bool visible;
	public bool breakable;

	// NAME
	public string name = "";

	// marking time for animation
	public float stamp = -1;

	// in units that are passed to it into currentAtStamp
	public float direction = 1;
	public Element laserHit;
	public GameObject laserHitEffect;
	public bool invalidateLaser;

	public Element cameraCrane;
	public float craneX;
	public float craneY;

	// SOUNDS
	public int soundSkipPlays = 0;
	public Sound soundSlide;
	public Sound soundActivate;
	public Sound soundLoop;
	public Sound soundHotspot;
	public Sound soundGrab;
	public Sound soundRelease;
	public Sound soundCustom;

	// slide timestamps
	public float slideStoppedTime = -1;
	public float slideStartedTime = -1;

	public bool focused;
	public bool hit;
	public bool paused;
	public bool dragPriority;

	public bool stampNow(float direction = 1, float delay = 0, bool force = false) { return LevelBase.stampNow(this, direction, delay, force); }
	public bool unstamp() { return LevelBase.unstamp(this); }
	public bool wasStamped() { return LevelBase.wasStamped(this); }
	public bool isAnimating() { return LevelBase.isAnimating(this); }

	/// <summary>
	/// Lets pushCamera(camera, null) pick the single-via overload, which treats a null via as a direct
	/// move: a null converts better to Element than to Element[].
	/// </summary>
	public static implicit operator Element[](Element element) { return new Element[] { element }; }
}
