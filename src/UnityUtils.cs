/*
 * Stateless helpers used across the game: binary read and write of vectors and quaternions,
 * quality-level checks, rectangle arithmetic, Base64 and hex colour conversion, and a broadcast to
 * every scene object. Only the write and read pairs depend on each other, and they must agree on
 * field order.
 */
using UnityEngine;

using System;
using System.IO;
using System.Text;

public static class UnityUtils {
	/// <summary>
	/// Writes x, y, z as three 4-byte floats (12 bytes), the order readVector3 expects.
	/// </summary>
	public static void writeVector3(this BinaryWriter writer, Vector3 vector) {
		writer.Write(vector.x);
		writer.Write(vector.y);
		writer.Write(vector.z);
	}

	public static Vector3 readVector3(this BinaryReader reader) {
		// C# evaluates arguments left to right, so the three reads fill x, y, z in the order
		// writeVector3 wrote them.
		return new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
	}

	/// <summary>
	/// Unlike the Vector3 helpers, these are not extension methods; the layout is x then y, 8
	/// bytes.
	/// </summary>
	public static void writeVector2(BinaryWriter writer, Vector2 vector) {
		writer.Write(vector.x);
		writer.Write(vector.y);
	}

	public static Vector2 readVector2(BinaryReader reader) {
		return new Vector2(reader.ReadSingle(), reader.ReadSingle());
	}

	/// <summary>
	/// The layout is x, y, z, w (16 bytes), which matches readQuaternion.
	/// </summary>
	public static void writeQuaternion(this BinaryWriter writer, Quaternion quaternion) {
		writer.Write(quaternion.x);
		writer.Write(quaternion.y);
		writer.Write(quaternion.z);
		writer.Write(quaternion.w);
	}

	public static Quaternion readQuaternion(this BinaryReader reader) {
		return new Quaternion(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
	}

	/// <summary>
	/// Levels are compared by their index in QualitySettings.names. An unknown name logs an error
	/// and gives index -1, so at any level this returns true and checkQualityLevelLessOrEqual
	/// returns false.
	/// </summary>
	public static bool checkQualityLevelMoreOrEqual(string levelName) {
		int levelId = Array.IndexOf(QualitySettings.names, levelName);
		if (levelId == -1)
			Debug.LogError("Quality level doesn't exist!");
		int currentLevel = QualitySettings.GetQualityLevel();
		return levelId <= currentLevel;
	}

	public static bool checkQualityLevelLessOrEqual(string levelName) {
		int levelId = Array.IndexOf(QualitySettings.names, levelName);
		if (levelId == -1)
			Debug.LogError("Quality level doesn't exist!");
		int currentLevel = QualitySettings.GetQualityLevel();
		return levelId >= currentLevel;
	}

	public static Material createMaterial(Shader shader) {
		Material mat = new Material(shader);
		// HideAndDontSave keeps the material out of the hierarchy and scene saves and stops it
		// being unloaded automatically, so the caller must destroy it.
		mat.hideFlags = HideFlags.HideAndDontSave;
		return mat;
	}

	public static void BroadcastAll(string methodName, object message) {
		GameObject[] gos = (GameObject[])UnityEngine.Object.FindObjectsOfType (typeof(GameObject));
		foreach (GameObject go in gos) {
			// Only root objects broadcast, because BroadcastMessage already reaches all their
			// children, so each object gets the message once; DontRequireReceiver skips objects
			// without the method.
			if (go && go.transform.parent == null) {
				go.BroadcastMessage (methodName, message, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public static Rect LerpRect(Rect a, Rect b, float ratio) {
		// Mathf.Lerp clamps ratio to 0..1, so ratios outside that range return a or b.
		return new Rect(
			Mathf.Lerp(a.x, b.x, ratio),
			Mathf.Lerp(a.y, b.y, ratio),
			Mathf.Lerp(a.width, b.width, ratio),
			Mathf.Lerp(a.height, b.height, ratio));
	}

	/// <summary>
	/// Scales about the centre: (0, 0, 100, 50) with scale 0.5 gives (25, 12.5, 50, 25).
	/// </summary>
	public static Rect scaleRect(Rect rect, float scale) {
		return new Rect(
			rect.x + (rect.width * (1f - scale) * 0.5f),
			rect.y + (rect.height * (1f - scale) * 0.5f),
			rect.width * scale,
			rect.height * scale
		);
	}

	/// <summary>
	/// Grows by the extents on each side: (10, 10, 20, 20) with 5, 5 gives (5, 5, 30, 30).
	/// </summary>
	public static Rect expandRect(Rect rect, float extentX, float extentY) {
		return new Rect(rect.x - extentX, rect.y - extentY, rect.width + (extentX * 2), rect.height + (extentY * 2));
	}

	public static Rect moveRect(Rect rect, float offsetX, float offsetY) {
		return new Rect(rect.x + offsetX, rect.y + offsetY, rect.width, rect.height);
	}

	public static Rect sizeRect(Rect rect, float offsetWidth, float offsetHeight) {
		return new Rect(rect.x, rect.y, rect.width + offsetWidth, rect.height + offsetHeight);
	}

	public static Rect transformRect(Rect rect, Matrix4x4 transform) {
		// min is transformed as a point, so translation applies, and size as a vector, so it does
		// not; z is dropped.
		return new Rect(transform.MultiplyPoint3x4(rect.min), transform.MultiplyVector(rect.size));
	}

	public static Vector3 vectorAbs(Vector3 vector3) {
		return new Vector3(
			Mathf.Abs(vector3.x),
			Mathf.Abs(vector3.y),
			Mathf.Abs(vector3.z)
		);
	}

	public static string Base64Encode(string plainText) {
		return Convert.ToBase64String(Encoding.UTF8.GetBytes(plainText));
	}
	
	public static string Base64Decode(string base64EncodedData) {
		var base64EncodedBytes = Convert.FromBase64String(base64EncodedData);
		return Encoding.UTF8.GetString(base64EncodedBytes);
	}


	public static string Base64SeumEncode(string plainText) {
		// Standard Base64 never outputs '-', so swapping '/' for '-' is undone exactly by
		// Base64SeumDecode; '+' and '=' are left as they are.
		return Convert.ToBase64String(Encoding.UTF8.GetBytes(plainText)).Replace("/", "-");
	}
	
	public static string Base64SeumDecode(string base64EncodedData) {
		var base64EncodedBytes = Convert.FromBase64String(base64EncodedData.Replace("-", "/"));
		return Encoding.UTF8.GetString(base64EncodedBytes);
	}
	
	public static string ColorToHex(Color32 color)
	{
		// X2 gives two uppercase hex digits per channel, so (255, 128, 0) becomes "#FF8000"; alpha
		// is dropped here, and ColorAlphaToHex appends it.
		string hex = color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
		return "#" + hex;
	}
	public static string ColorAlphaToHex(Color32 color)
	{
		string hex = color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2") + color.a.ToString("X2");
		return "#" + hex;
	}
	
	public static float minMove(float direction, float desiredMove) {
		// Keeps the sign of direction but caps its size at desiredMove: -5 with 2 gives -2, and 1
		// with 2 gives 1.
		return Mathf.Sign(direction) * Mathf.Min(Mathf.Abs(direction), desiredMove);
	}
	
	public static Color32 hexToColor32(uint hexColor) {
		// Reads the layout 0xRRGGBBAA, so 0xFF800080 gives r 255, g 128, b 0, a 128.
		byte r = (byte) ((hexColor & 0xFF000000) >> 24);
		byte g = (byte) ((hexColor & 0x00FF0000) >> 16);
		byte b = (byte) ((hexColor & 0x0000FF00) >> 8);
		byte a = (byte) ((hexColor & 0x000000FF));
		return new Color32(r, g, b, a);
	}
}
