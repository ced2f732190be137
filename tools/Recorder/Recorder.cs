using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

/// <summary>
/// Makes the hint bundle: dotnet run --project tools/Recorder. Starts Level2 through the start with the
/// typed commands of Level2.txt, records each quest from when it is the first open one until it is
/// solved, and writes the recordings, in WalkthroughSystem's own types, as one zip archive into the
/// start's StreamingAssets folder under the name that WalkthroughSystem.init asks for.
/// </summary>
public class Recorder : MonoBehaviour
{
	const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Static;

	public static int Main()
	{
		string start = AppContext.BaseDirectory.Replace(Path.Combine("tools", "Recorder"), "host");
		string bundle = record(File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Level2.txt")), Path.Combine(start, "StreamingAssets"));
		Console.WriteLine("Hint bundle: " + bundle);
		if (LevelBase.openQuests.Count == 0) return 0;
		Console.WriteLine("Not solved, so not recorded: " + string.Join(", ", LevelBase.openQuests));
		return 1;
	}

	/// <summary>
	/// Plays the commands through the start from a fresh save and writes the bundle into the folder;
	/// returns its path.
	/// </summary>
	public static string record(string[] commands, string folder)
	{
		string saves = Environment.GetEnvironmentVariable("GAME_SAVE_FOLDER");
		string fresh = Path.Combine(Path.GetTempPath(), "recorder-" + Path.GetRandomFileName());
		TextReader input = Console.In;
		Listing listing = new Listing(commands);
		Environment.SetEnvironmentVariable("GAME_SAVE_FOLDER", fresh);
		PlayerSave.current = null;
		Console.SetIn(listing);
		try
		{
			Program.Main(new[] { "Level2" });
		}
		finally
		{
			Console.SetIn(input);
			Environment.SetEnvironmentVariable("GAME_SAVE_FOLDER", saves);
			Directory.Delete(fresh, true);
		}
		Directory.CreateDirectory(folder);
		string path = Path.Combine(folder, listing.bundle);
		File.Delete(path);
		using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
			foreach (KeyValuePair<string, byte[]> recording in listing.recordings)
				using (Stream entry = zip.CreateEntry(recording.Key).Open())
					entry.Write(recording.Value, 0, recording.Value.Length);
		return path;
	}

	/// <summary>
	/// Hands the start its commands one at a time (a line starting with # is a note). Between commands, a
	/// quest that is no longer the first open one keeps its recording and the next one's starts.
	/// </summary>
	sealed class Listing : TextReader
	{
		Queue<string> lines;
		Recorder recorder;
		string quest = "";
		public string bundle;
		public Dictionary<string, byte[]> recordings = new Dictionary<string, byte[]>();

		public Listing(string[] commands) { lines = new Queue<string>(commands); }

		public override string ReadLine()
		{
			if (recorder == null)
			{
				WalkthroughSystem.init(CameraControls.levelContainer, CameraControls.hiddenClone);
				bundle = WalkthroughSystem.hintsAssets.name;
				// The clone's objects in the order that update pairs them with the recording, and the
				// level's own object of each.
				LevelObjectId[] clone = (LevelObjectId[])typeof(WalkthroughSystem).GetField("playbackObjects", Private).GetValue(null);
				LevelObjectId[] level = CameraControls.levelContainer.gameObject.GetComponentsInChildren<LevelObjectId>(true);
				recorder = Camera.main.gameObject.AddComponent<Recorder>();
				recorder.objects = Array.ConvertAll(clone, c => Array.Find(level, l => l.id == c.id).transform);
			}
			string open = CameraControls.getNextQuest();
			if (open != quest)
			{
				if (quest != "") recordings["Level" + CameraControls.levelContainer.levelId + "_" + quest + "_Compressed.bytes"] = recorder.finish();
				Console.WriteLine(open == "" ? "Recorded: " + recordings.Count + " quests" : "Recording " + open);
				quest = open;
				recorder.begin();
			}
			while (lines.Count > 0 && lines.Peek().StartsWith("#")) lines.Dequeue();
			return lines.Count > 0 ? lines.Dequeue() : null;
		}
	}

	Transform[] objects;
	// Keys of each object's position, rotation, scale and visibility, then of the camera, the inventory
	// and the finger, each with the value of its last key.
	List<object>[] keys;
	object[] last;
	float started;

	void begin()
	{
		keys = new List<object>[objects.Length * 4 + 3];
		for (int i = 0; i < keys.Length; i++) keys[i] = new List<object>();
		last = new object[keys.Length];
		started = Time.time;
		LateUpdate();
	}

	/// <summary>
	/// A sample each frame of the start (0.034 s, about WalkthroughSystem's 30 a second): a key wherever a
	/// value changed.
	/// </summary>
	void LateUpdate()
	{
		if (keys == null) return;
		float time = Time.time - started;
		ushort stamp = (ushort)call("timestampToUShort", time);
		for (int i = 0; i < objects.Length; i++)
		{
			Transform o = objects[i];
			key(4 * i, o.position, "Vector3Compressed", "data", o.position, "timestamp", stamp);
			key(4 * i + 1, o.rotation, "QuaternionCompressed", "data", o.rotation, "timestamp", stamp);
			key(4 * i + 2, o.localScale, "Vector3Compressed", "data", o.localScale, "timestamp", stamp);
			key(4 * i + 3, o.gameObject.activeSelf, "MetaCompressed", "visible", o.gameObject.activeSelf, "timestamp", stamp);
		}
		int n = objects.Length * 4;
		key(n, (transform.position, transform.rotation), "CameraDataCompressed", "position", transform.position, "rotation", transform.rotation, "timestamp", stamp);
		ulong items = (ulong)call("itemArrayToUlong", (object)CameraControls.inventory);
		byte selected = CameraControls.selectedItemIndex == -1 ? (byte)255 : (byte)CameraControls.selectedItemIndex;
		key(n + 1, (items, selected), "ItemData", "items", items, "selected", selected, "timestamp", time);
		FingerState state = Input.GetMouseButtonDown(0) ? FingerState.Down : Input.GetMouseButtonUp(0) ? FingerState.Up : Input.GetMouseButton(0) ? FingerState.Moving : FingerState.None;
		Vector3 finger = GetComponent<Camera>().ScreenPointToRay(Input.mousePosition).GetPoint(1f);
		key(n + 2, (state, finger), "FingerData", "position", finger, "state", (byte)state, "timestamp", time);
	}

	void key(int channel, object value, string type, params object[] fields)
	{
		if (value.Equals(last[channel])) return;
		last[channel] = value;
		keys[channel].Add(make(type, fields));
	}

	byte[] finish()
	{
		List<object> data = new List<object>();
		for (int i = 0; i < objects.Length; i++)
			data.Add(make("ObjectDataCompressed", "position", array("Vector3Compressed", keys[4 * i]), "rotation", array("QuaternionCompressed", keys[4 * i + 1]),
				"scale", array("Vector3Compressed", keys[4 * i + 2]), "meta", array("MetaCompressed", keys[4 * i + 3])));
		int n = objects.Length * 4;
		object recording = make("RecordingCompressed", "data", array("ObjectDataCompressed", data), "camera", array("CameraDataCompressed", keys[n]),
			"inventory", array("ItemData", keys[n + 1]), "finger", array("FingerData", keys[n + 2]), "duration", Time.time - started);
		BinaryFormatter formatter = new BinaryFormatter();
		formatter.SurrogateSelector = (SurrogateSelector)call("surrogateForVectorsQuaternions");
		MemoryStream bytes = new MemoryStream();
		formatter.Serialize(bytes, recording);
		return bytes.ToArray();
	}

	static object call(string method, params object[] args)
	{
		return typeof(WalkthroughSystem).GetMethod(method, Private).Invoke(null, args);
	}

	/// <summary>
	/// One of WalkthroughSystem's recording types, its fields set by name.
	/// </summary>
	static object make(string type, params object[] fields)
	{
		Type t = typeof(WalkthroughSystem).GetNestedType(type, BindingFlags.NonPublic);
		object made = Activator.CreateInstance(t);
		for (int i = 0; i < fields.Length; i += 2) t.GetField((string)fields[i]).SetValue(made, fields[i + 1]);
		return made;
	}

	static Array array(string type, List<object> items)
	{
		Array made = Array.CreateInstance(typeof(WalkthroughSystem).GetNestedType(type, BindingFlags.NonPublic), items.Count);
		for (int i = 0; i < items.Count; i++) made.SetValue(items[i], i);
		return made;
	}
}
