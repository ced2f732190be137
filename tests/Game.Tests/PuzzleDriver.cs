using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives a puzzle class as a level and CameraControls would: elements registered as registerElement does, taps of
/// focus, Up then DragEnd, and frames in which time moves on, every element animates and the puzzle gets Update.
/// </summary>
static class PuzzleDriver
{
	/// <summary>A fresh engine and element table, with frames of deltaTime seconds.</summary>
	public static void begin(float deltaTime = 0.05f)
	{
		Player.Reset();
		Array.Clear(CameraControls.elements, 0, CameraControls.elements.Length);
		CameraControls.elementCount = 0;
		CameraControls.difference = CameraControls.differenceFrame = Vector3.zero;
		LevelTime.time = 1;
		LevelTime.deltaTime = deltaTime;
	}

	/// <summary>
	/// A scene element at a local position, kept in CameraControls.elements as registerElement does, so saves can
	/// name it by its index.
	/// </summary>
	public static Element el(string name, float x = 0, float y = 0, float z = 0, Transform parent = null)
	{
		GameObject go = new GameObject(name, typeof(MeshRenderer));
		if (parent != null) go.transform.SetParent(parent);
		go.transform.localPosition = new Vector3(x, y, z);
		Element e = new Element { gameObject = go, name = name, instance = new Instance(), visible = true, usable = true };
		CameraControls.elements[CameraControls.elementCount++] = e;
		return e;
	}

	public static void tap(Element e, Action<InteractionEventType> process, int times = 1)
	{
		for (int i = 0; i < times; i++)
		{
			e.focused = e.hit = true;
			process(InteractionEventType.Up);
			process(InteractionEventType.DragEnd);
			e.focused = e.hit = false;
		}
	}

	public static void frames(Action<InteractionEventType> process, int count = 1)
	{
		for (int n = 0; n < count; n++)
		{
			Player.Frame(LevelTime.deltaTime);
			LevelTime.time += LevelTime.deltaTime;
			for (int i = 0; i < CameraControls.elementCount; i++) LevelBase.stateAnimate01(CameraControls.elements[i]);
			process(InteractionEventType.Update);
		}
	}

	public static void near(Vector3 expected, Vector3 actual)
	{
		Assert.True((expected - actual).magnitude < 1e-4f, "expected " + expected + " got " + actual);
	}

	public static byte[] bytes(Action<BinaryWriter> save)
	{
		MemoryStream stream = new MemoryStream();
		using (BinaryWriter writer = new BinaryWriter(stream)) save(writer);
		return stream.ToArray();
	}

	/// <summary>
	/// Loads the saved bytes into the fresh puzzle, which saved differently before, and checks that the whole stream
	/// was read and that the fresh puzzle now saves exactly the same bytes.
	/// </summary>
	public static void roundTrip(byte[] saved, Action<BinaryWriter> saveFresh, Action<BinaryReader> loadFresh)
	{
		Assert.NotEqual(saved, bytes(saveFresh));
		MemoryStream stream = new MemoryStream(saved);
		loadFresh(new BinaryReader(stream));
		Assert.Equal(stream.Length, stream.Position);
		Assert.Equal(saved, bytes(saveFresh));
	}
}
