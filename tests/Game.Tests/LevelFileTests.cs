/*
 * Checks the level loader and the binary vector helpers against bytes written by hand. writeSap
 * builds a small level file into a temp file field by field, using name for NUL-padded 64-byte
 * ASCII strings and floats for four-byte little-endian singles. The first test loads that file
 * with Level.loadLevelFromFile and checks each field after the change of axes. The second writes a
 * Vector3, a Quaternion and a Vector2 to memory and reads them back in the same order.
 */
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

public class LevelFileTests
{
	/// <summary>
	/// A string longer than 64 characters is not cut, so it would take more than 64 bytes.
	/// </summary>
	static void name(BinaryWriter w, string s) { w.Write(Encoding.ASCII.GetBytes(s.PadRight(64, '\0'))); }
	static void floats(BinaryWriter w, params float[] values) { foreach (float v in values) w.Write(v); }

	/// <summary>A .sap file with a spawn point, one geometry edge, a root and a child instance with a frame each, and one object.</summary>
	static string writeSap()
	{
		string path = Path.GetTempFileName();
		using (BinaryWriter w = new BinaryWriter(File.Create(path)))
		{
			w.Write(Encoding.ASCII.GetBytes("SAP"));
			w.Write((byte)2);
			floats(w, 1, 2, 3);
			floats(w, 0, 0, 0, 1);
			w.Write(1);
			name(w, "rock");
			w.Write(1);
			floats(w, 1, 2, 3);
			w.Write(2);
			foreach (string parent in new[] { "", "door" })
			{
				name(w, "Cube");
				name(w, parent == "" ? "door" : "handle");
				name(w, parent);
				w.Write(1);
				name(w, "fw");
				w.Write(1);
				name(w, "camA");
				w.Write(1);
				floats(w, 1, 2, 3, 0, 0, 0, 1, 1, 1, 1);
				w.Write(1);
				w.Write(7);
			}
			w.Write(0);
			w.Write(1);
			name(w, "Cube");
			name(w, "door");
			floats(w, 1, 2, 3, 0, 0, 0, 1, 2, 3, 4);
		}
		return path;
	}

	static void near(Vector3 expected, Vector3 actual)
	{
		Assert.True((expected - actual).magnitude < 1e-4f, "expected " + expected + " got " + actual);
	}

	[Fact]
	public void loadLevelFromFileConvertsTheFileAxes()
	{
		Level level = Level.loadLevelFromFile(writeSap());

		// The spawn point written as (1, 2, 3) comes back as (-1, 3, -2): x is negated, the file's
		// z becomes y, and the file's y becomes a negated z. Geometry edges and the child
		// instance's frame get only x negated, giving (-1, 2, 3).
		near(new Vector3(-1, 3, -2), level.spawnPointPosition);
		Assert.Equal("rock", level.geometry[0].originalName);
		near(new Vector3(-1, 2, 3), level.geometry[0].topEdges[0]);
		Assert.Equal(2, level.instances.Length);
		Assert.Equal("door", level.instances[1].parent);
		Assert.Equal("handle", level.instances[1].identifier);
		Assert.Equal("camA", level.instances[0].tags[0].properties[0]);
		Assert.Equal(new[] { 7 }, level.instances[0].groups);
		near(new Vector3(-1, 3, -2), level.instances[0].frames[0].position);
		near(new Vector3(-1, 2, 3), level.instances[1].frames[0].position);
		near(new Vector3(1, 1, 1), level.instances[1].frames[0].scale);
		Assert.Equal("door", level.objects[0].instance);
		near(new Vector3(-1, 3, -2), level.objects[0].position);
		// Scale is not negated: (2, 3, 4) only has y and z swapped, giving (2, 4, 3).
		near(new Vector3(2, 4, 3), level.objects[0].scale);
	}

	[Fact]
	public void vectorsAndQuaternionsRoundTripInBinary()
	{
		MemoryStream stream = new MemoryStream();
		BinaryWriter writer = new BinaryWriter(stream);
		UnityUtils.writeVector3(writer, new Vector3(1.5f, -2, 3));
		writer.writeQuaternion(new Quaternion(0.1f, 0.2f, 0.3f, 0.9f));
		UnityUtils.writeVector2(writer, new Vector2(4, 5));
		// These are three, four and two four-byte floats, so nothing else is written around them.
		Assert.Equal(12 + 16 + 8, stream.Length);

		stream.Position = 0;
		BinaryReader reader = new BinaryReader(stream);
		Assert.Equal(new Vector3(1.5f, -2, 3), reader.readVector3());
		Quaternion q = UnityUtils.readQuaternion(reader);
		Assert.Equal(new[] { 0.1f, 0.2f, 0.3f, 0.9f }, new[] { q.x, q.y, q.z, q.w });
		Assert.Equal(new Vector2(4, 5), UnityUtils.readVector2(reader));
	}
}
