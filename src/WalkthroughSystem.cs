/*
 * Plays a recorded walkthrough on a hidden copy of the level. init stores the live level, the
 * clone and its LevelObjectId children, and opens the level's hints asset bundle. loadWalkthrough
 * deserializes one compressed recording from that bundle, and play swaps the live level for the
 * clone and starts the clock. While playing, each update call loops the recording time,
 * interpolates each clone object's transform, applies visibility and highlight, moves the camera,
 * and pushes inventory and pointer state to CameraControls. All state is static, so init must run
 * before the other calls, and stop brings back the live level.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using UnityEngine;

public class WalkthroughSystem {
	/// <summary>
	/// Multiplies elapsed time before it wraps, so a value of 2 plays the recording twice as fast.
	/// </summary>
	private static float replaySpeed = 1f;
	private const int SAMPLES_PER_SECOND = 30;
	private const float SAMPLE_RATE = 1f / SAMPLES_PER_SECOND;

	[Serializable]
	private struct Vector3Compressed {
		public Vector3 data;
		public ushort timestamp;
	}

	[Serializable]
	private struct QuaternionCompressed {
		public Quaternion data;
		public ushort timestamp;
	}

	[Serializable]
	private struct CameraDataCompressed {
		public Vector3 position;
		public Quaternion rotation;
		public ushort timestamp;
	}

	[Serializable]
	private struct FingerData {
		public Vector3 position;
		public byte state;
		public float timestamp;
	}

	[Serializable]
	private struct ItemData {
		public ulong items;
		public byte selected;
		public float timestamp;
	}

	[Serializable]
	private struct MetaCompressed {
		public short animateMaterialTo;
		public byte current;
		public bool visible;
		public ushort timestamp;
	}

	[Serializable]
	private struct ObjectDataCompressed {
		public Vector3Compressed[] position;
		public QuaternionCompressed[] rotation;
		public Vector3Compressed[] scale;
		public MetaCompressed[] meta;
	}

	[Serializable]
	private class RecordingCompressed {
		public ObjectDataCompressed[] data;
		public CameraDataCompressed[] camera;
		public ItemData[] inventory;
		public FingerData[] finger;
		public float duration;
	}

	private static ushort timestampToUShort(float timestamp) {
		// Uses steps of 1/256 s: 1.5 s becomes 384 and reads back as 1.5, the largest value 65535
		// is about 256 s, and finer fractions are truncated.
		return (ushort)(timestamp * 256);
	}

	private static float timestampFromUShort(ushort timestamp) {
		return timestamp / 256f;
	}

	private static short animateToToShort(float timestamp) {
		// Uses steps of 1/128, so 1.0 is stored as 128.
		return (short)(timestamp * 128);
	}

	private static float animateToFromShort(short timestamp) {
		return timestamp / 128f;
	}

	private static byte currentToByte(float current) {
		// Clamps to 0..1 first, then truncates: 0.5 becomes 127 and reads back as about 0.498.
		return (byte)(Mathf.Clamp01(current) * 255);
	}

	private static float currentFromByte(byte current) {
		return current / 255f;
	}

	public static void init(LevelContainer containerObject, GameObject hiddenCloneObject) {
		Debug.Log("initing hints");
		levelContainer = containerObject;
		hiddenClone = hiddenCloneObject;
		// Passing true includes inactive children, which matters because the clone stays inactive
		// until play. The bundle name joins its parts, so levelId 3 gives "faraway1hints3".
		playbackObjects = hiddenClone.GetComponentsInChildren<LevelObjectId>(true);
		hintsAssets = AssetBundle.LoadFromFile(Path.Combine(Application.streamingAssetsPath, "faraway" + 1 + "hints" + containerObject.levelId));
		Debug.Log(hintsAssets.AllAssetNames().Length);
	}

	/// <summary>
	/// Each slot takes one byte holding itemId + 1, so 0 means empty: item 2 in slot 0 and item 0
	/// in slot 1 give 3 + (1 &lt;&lt; 8) = 259.
	/// </summary>
	private static ulong itemArrayToUlong(Item[] inventory) {		
		ulong packed = 0;
		if (inventory.Length > 10) {
			Debug.LogError("We don't support walkthroughs for more than 10 items currently!");
		}
		for (int slot = 0; slot < inventory.Length; slot++) {
			if (inventory[slot] != null)
				packed |= (ulong)(inventory[slot].itemId + 1) << (8 * (slot));
		}
		return packed;
	}

	private static int[] ulongToItemArray(ulong packed) {
		// Always unpacks six slots and subtracts 1 from each, so 259 gives 2, 0, and then -1 for
		// each empty slot.
		int[] unpacked = new int[6];
		for (int slot = 0; slot < unpacked.Length; slot++) {
			unpacked[slot] = (int)((packed >> (8 * (slot))) & 0xFF) - 1;
		}
		return unpacked;
	}

	private static RecordingCompressed recordingCompressed;
	private static float playStartTime = 0f;
	private static LevelContainer levelContainer;
	private static GameObject hiddenClone;
	private static LevelObjectId[] playbackObjects;
	public static AssetBundle hintsAssets;

	public static void destroy() {
		// Unload(true) also destroys assets already loaded from the bundle.
		if(hintsAssets != null) hintsAssets.Unload(true);
	}

	public static void update(
		Transform cameraTransform,
		Item[] inventory,
		int selectedItemIndex,
		FingerState fingerState,
		Vector3 fingerWorld,
		bool guiConsumesEvents
	) {
		// playStartTime holds the start time while playing. It is 0 before the first play and -1 after
		// stop.
		if (playStartTime > 0 && recordingCompressed != null) {
			// Wraps elapsed time into the recording, so with a duration of 10 s, 23 s in plays at
			// 3 s.
			float timestamp = Mathf.Repeat((Time.time - playStartTime) * replaySpeed, recordingCompressed.duration);
			for (int index = 0; index < playbackObjects.Length; index++) {
				// Positions
				ObjectDataCompressed frame = recordingCompressed.data[index];
				if (frame.position.Length != 0) {
					// Finds the first sample at or after the timestamp, or the last sample if none
					// is, and takes the one before it as the left end. With samples at 1.0 and 2.0
					// and t = 1.5, right is 1, left is 0, and the ratio is 0.5.
					int closestPositionRight = 0;
					float closestPositionRightTimestamp = 0;
					for (int positionCheck = 0; positionCheck < frame.position.Length; positionCheck++) {
						closestPositionRight = positionCheck;
						if (timestampFromUShort(frame.position[positionCheck].timestamp) >= timestamp) {
							break;
						}
					}
					closestPositionRightTimestamp = timestampFromUShort(frame.position[closestPositionRight].timestamp);
					int closestPositionLeft = Mathf.Max(0, closestPositionRight - 1);
					float closestPositionLeftTimestamp = timestampFromUShort(frame.position[closestPositionLeft].timestamp);

					// Equal timestamps, such as t before the first sample where left and right are
					// both 0, use ratio 0. Past the last sample the ratio goes above 1, but Lerp
					// clamps it to the last value.
					playbackObjects[index].gameObject.transform.position = Vector3.Lerp(frame.position[closestPositionLeft].data, frame.position[closestPositionRight].data, closestPositionRightTimestamp == closestPositionLeftTimestamp ? 0 : (timestamp - closestPositionLeftTimestamp) / (closestPositionRightTimestamp - closestPositionLeftTimestamp));
				}

				// Rotations
				if (frame.rotation.Length != 0) {
					// Uses the same bracket search as positions, with Slerp between rotations.
					int closestRotationRight = 0;
					float closestRotationRightTimestamp = 0;
					for (int rotationCheck = 0; rotationCheck < frame.rotation.Length; rotationCheck++) {
						closestRotationRight = rotationCheck;
						if (timestampFromUShort(frame.rotation[rotationCheck].timestamp) >= timestamp) {
							break;
						}
					}
					closestRotationRightTimestamp = timestampFromUShort(frame.rotation[closestRotationRight].timestamp);
					int closestRotationLeft = Mathf.Max(0, closestRotationRight - 1);
					float closestRotationLeftTimestamp = timestampFromUShort(frame.rotation[closestRotationLeft].timestamp);

					playbackObjects[index].gameObject.transform.rotation = Quaternion.Slerp(frame.rotation[closestRotationLeft].data, frame.rotation[closestRotationRight].data, closestRotationRightTimestamp == closestRotationLeftTimestamp ? 0 : (timestamp - closestRotationLeftTimestamp) / (closestRotationRightTimestamp - closestRotationLeftTimestamp));
				}				

				// Scales
				if (frame.scale.Length != 0) {
					// Scales search the other way: left is the last sample at or before the
					// timestamp (0 if none), and right is the next one, clamped to the end.
					int closestScaleLeft = 0;
					float closestScaleLeftTimestamp = 0;
					for (int scaleCheck = 0; scaleCheck < frame.scale.Length; scaleCheck++) {
						if (timestampFromUShort(frame.scale[scaleCheck].timestamp) <= timestamp) {
							closestScaleLeft = scaleCheck;
							closestScaleLeftTimestamp = timestampFromUShort(frame.scale[scaleCheck].timestamp);
						}
					}
					int closestScaleRight = Mathf.Min(frame.scale.Length - 1, closestScaleLeft + 1);
					float closestScaleRightTimestamp = timestampFromUShort(frame.scale[closestScaleRight].timestamp);

					// Lerping from right to left with ratio (t − rightT)/(leftT − rightT) gives
					// the same blend as the usual order: left at t = leftT and right at t =
					// rightT.
					playbackObjects[index].gameObject.transform.localScale = Vector3.Lerp(frame.scale[closestScaleRight].data, frame.scale[closestScaleLeft].data, closestScaleLeftTimestamp == closestScaleRightTimestamp ? 0 : (timestamp - closestScaleRightTimestamp) / (closestScaleLeftTimestamp - closestScaleRightTimestamp));
				}				

				// Metas
				if(frame.meta.Length != 0) {
					// Meta is not blended; the last sample at or before the timestamp applies, or
					// sample 0 before the first.
					int closestMetaLeft = 0;
					for (int metaCheck = 0; metaCheck < frame.meta.Length; metaCheck++) {
						if(timestampFromUShort(frame.meta[metaCheck].timestamp) <= timestamp) {
							closestMetaLeft = metaCheck;
						}
					}
					MetaCompressed meta = frame.meta[closestMetaLeft];
					playbackObjects[index].gameObject.SetActive(meta.visible);
					// Zero leaves the material alone; otherwise the highlight is current times
					// target, so stored values 255 and 128 give 1.0 × 1.0 = 1.0.
					if (meta.animateMaterialTo != 0) {
						playbackObjects[index].gameObject.GetComponent<MeshRenderer>().material.SetFloat("_Highlight", ((currentFromByte(meta.current)) * animateToFromShort(meta.animateMaterialTo)));
					}
				}
			}

			// Camera
			int closestCameraRight = 0;
			// Uses the same bracket search over camera samples.
			for (int cameraCheck = 0; cameraCheck < recordingCompressed.camera.Length; cameraCheck++) {
				closestCameraRight = cameraCheck;
				if (timestampFromUShort(recordingCompressed.camera[cameraCheck].timestamp) >= timestamp) {
					break;
				}
			}
			int closestCameraLeft = Mathf.Max(0, closestCameraRight - 1);

			float closestCameraLeftTimestamp = timestampFromUShort(recordingCompressed.camera[closestCameraLeft].timestamp);
			float closestCameraRightTimestamp = timestampFromUShort(recordingCompressed.camera[closestCameraRight].timestamp);

			CameraDataCompressed closestCameraLeftData = recordingCompressed.camera[closestCameraLeft];
			CameraDataCompressed closestCameraRightData = recordingCompressed.camera[closestCameraRight];

			// Samples more than 4 units apart count as a cut, so the camera snaps to the earlier
			// sample instead of sweeping between them.
			if (Vector3.Distance(closestCameraLeftData.position, closestCameraRightData.position) > 4) {
				cameraTransform.transform.position = closestCameraLeftData.position;
				cameraTransform.transform.rotation = closestCameraLeftData.rotation;
			} else {
				cameraTransform.transform.position = Vector3.Lerp(closestCameraLeftData.position, closestCameraRightData.position, closestCameraRightTimestamp == closestCameraLeftTimestamp ? 0 : (timestamp - closestCameraLeftTimestamp) / (closestCameraRightTimestamp - closestCameraLeftTimestamp));
				cameraTransform.transform.rotation = Quaternion.Slerp(closestCameraLeftData.rotation, closestCameraRightData.rotation, closestCameraRightTimestamp == closestCameraLeftTimestamp ? 0 : (timestamp - closestCameraLeftTimestamp) / (closestCameraRightTimestamp - closestCameraLeftTimestamp));
			}

			// Inventory and finger samples use float timestamps, and CameraControls is called only
			// once one sample has been reached. For inventory, that is the last sample at or
			// before the timestamp.
			int closestInventory = -1;
			for(int i = 0; i < recordingCompressed.inventory.Length; i++) {
				if (recordingCompressed.inventory[i].timestamp > timestamp) break;
				closestInventory = i;
			}

			if(closestInventory != -1) {
				ItemData item = recordingCompressed.inventory[closestInventory];
				int[] inventoryNew = ulongToItemArray(item.items);
				// 255 encodes no selection.
				int selectedItemIndexNew = item.selected != 255 ? item.selected : -1;
				CameraControls.syncWalkthroughItems(inventoryNew, selectedItemIndexNew);
			}

			int closestFinger = -1;
			for (int i = 0; i < recordingCompressed.finger.Length; i++) {
				// Unlike inventory, a finger sample applies only once the timestamp is strictly
				// past it.
				if (recordingCompressed.finger[i].timestamp >= timestamp) break;
				closestFinger = i;
			}

			if (closestFinger != -1) {
				FingerData closest = recordingCompressed.finger[closestFinger];
				CameraControls.syncWalkthroughPointer(closest.position, (FingerState)closest.state);
			}
		}
	}

	private static System.Runtime.Serialization.SurrogateSelector surrogateForVectorsQuaternions() {
		// The formatter writes Vector3 and Quaternion through these surrogates as named float
		// fields, so reading must use the same selector for the names to match.
		var ss = new System.Runtime.Serialization.SurrogateSelector();
		Vector3SerializationSurrogate v3ss = new Vector3SerializationSurrogate();
		QuaternionSerializationSurrogate qss = new QuaternionSerializationSurrogate();
		ss.AddSurrogate(typeof(Vector3), new System.Runtime.Serialization.StreamingContext(System.Runtime.Serialization.StreamingContextStates.All), v3ss);
		ss.AddSurrogate(typeof(Quaternion), new System.Runtime.Serialization.StreamingContext(System.Runtime.Serialization.StreamingContextStates.All), qss);
		return ss;
	}

	public static void loadWalkthrough(int level, string quest) {
		try {
			// The asset name comes from levelContainer.levelId, not from the level argument:
			// levelId 3 and quest "Key" give "Level3_Key_Compressed.bytes".
			Stream openFileStream = new MemoryStream((hintsAssets.LoadAsset("Level" + levelContainer.levelId + "_" + quest + "_Compressed.bytes") as TextAsset).bytes);

			BinaryFormatter deserializer = new BinaryFormatter();
			deserializer.SurrogateSelector = surrogateForVectorsQuaternions();
			// The binder is asked about each type name read from the stream.
			deserializer.Binder = new RecordingBinder();
			// Any failure here, including a missing asset, bad data or a rejected type, is
			// logged, and no recording stays loaded.
			recordingCompressed = (RecordingCompressed)deserializer.Deserialize(openFileStream);
		} catch (Exception e) {
			Debug.LogError("Could not load walkthrough " + quest + ": " + e);
			recordingCompressed = null;
		}
	}

	public static void play() {
		levelContainer.gameObject.SetActive(false);
		hiddenClone.SetActive(true);
		// isPlaying and update read the start time as positive; this hides the live level and
		// shows the clone that update animates.
		playStartTime = Time.time;
	}

	public static void stop() {
		// Setting -1 rather than 0 keeps isPlaying false; the recording stays loaded, so play can
		// start it again.
		playStartTime = -1;
		levelContainer.gameObject.SetActive(true);
		hiddenClone.SetActive(false);
	}

	public static bool isPlaying() {
		return playStartTime > 0;
	}

	public static void gui() {
	}

	// Only lets the recording's own types through when reading a walkthrough.
	private sealed class RecordingBinder : SerializationBinder {
		public override Type BindToType(string assemblyName, string typeName) {
			// Returning null leaves the allowed names to the formatter's default lookup; nested
			// types appear as "WalkthroughSystem+Name". Any other name throws, and loadWalkthrough
			// catches it.
			if (typeName != null && (typeName.StartsWith("WalkthroughSystem+") || typeName == "UnityEngine.Vector3" || typeName == "UnityEngine.Quaternion"))
				return null;
			throw new SerializationException("Unexpected type in walkthrough data: " + typeName);
		}
	}

	private sealed class Vector3SerializationSurrogate : ISerializationSurrogate {

		// Method called to serialize a Vector3 object.
		public void GetObjectData(System.Object obj, SerializationInfo info, StreamingContext context) {
			Vector3 v3 = (Vector3)obj;
			info.AddValue("x", v3.x);
			info.AddValue("y", v3.y);
			info.AddValue("z", v3.z);
		}

		// Method called to deserialize a Vector3 object.
		public System.Object SetObjectData(System.Object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector) {
			// obj arrives boxed, and unboxing makes a copy, so the fields are set on that copy and
			// the copy is returned for the formatter to use.
			Vector3 v3 = (Vector3)obj;
			v3.x = (float)info.GetValue("x", typeof(float));
			v3.y = (float)info.GetValue("y", typeof(float));
			v3.z = (float)info.GetValue("z", typeof(float));
			obj = v3;
			return obj;
		}
	}

	private sealed class QuaternionSerializationSurrogate : ISerializationSurrogate {

		// Method called to serialize a Quaternion object.
		public void GetObjectData(System.Object obj, SerializationInfo info, StreamingContext context) {
			Quaternion q = (Quaternion)obj;
			// w is written first, but values are read back by name, so order does not matter.
			info.AddValue("w", q.w);
			info.AddValue("x", q.x);
			info.AddValue("y", q.y);
			info.AddValue("z", q.z);
		}

		// Method called to deserialize a Quaternion object.
		public System.Object SetObjectData(System.Object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector) {
			Quaternion q = (Quaternion)obj;
			q.w = (float)info.GetValue("w", typeof(float));
			q.x = (float)info.GetValue("x", typeof(float));
			q.y = (float)info.GetValue("y", typeof(float));
			q.z = (float)info.GetValue("z", typeof(float));
			obj = q;
			return obj;
		}
	}
}
