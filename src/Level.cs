/*
 * Parses a binary level file into a serializable Level holding a spawn pose, geometry outlines,
 * tagged instances with frames, removal spheres and placed objects. Both public loaders wrap their
 * bytes in a BinaryReader and hand it to loadLevelFromStream. That method reads each section
 * strictly in sequence, with every array preceded by an Int32 count, so the read order here
 * defines the file layout. Axis order is converted to Unity's as values are read.
 */
using UnityEngine;
using System;
using System.IO;

/// <summary>
/// A named tag with its properties; the name and each property come from a 64-char field.
/// </summary>
[Serializable]
public class Tag
{
    public string name = "";
    public string[] properties = new string[0];
}

/// <summary>
/// One placed instance: three 64-char names, tags, per-frame transforms and group ids, in that
/// stream order.
/// </summary>
[Serializable]
public class Instance
{
    public string originalName = "";
    public string identifier = "";
    public string parent = "";
    public Tag[] tags = new Tag[0];
    /// <summary>
    /// frames and groups start null; only loadLevelFromStream fills them.
    /// </summary>
    public ObjectFrame[] frames;
    public int[] groups;

}

[Serializable]
public class Entity
{
    public string originalName = "";
}

[Serializable]
public class EntityGeometry : Entity
{
    /// <summary>
    /// Points already converted to Unity axes and multiplied by importerFileScale.
    /// </summary>
    public Vector3[] topEdges = new Vector3[0];
}

[Serializable]
public class Level
{

    /// <summary>
    /// Multiplier used on spawn and removal-sphere values; at 1 it leaves them unchanged.
    /// </summary>
    public const float LEVEL_SCALE = 1f; 

    public string name = "";

    public EntityGeometry[] geometry = new EntityGeometry[0];

    public Instance[] instances = new Instance[0];

    public Sphere[] removeEnvironment = new Sphere[0];

    public LevelObject[] objects = new LevelObject[0];

    public Vector3 spawnPointPosition;
    public Quaternion spawnPointRotation;



    /// <summary>
    /// Reads exactly count characters so the stream stays aligned even for short names, then strips
    /// trailing NUL padding: "Door" followed by 60 NULs becomes "Door". ReadChars counts characters
    /// under the reader's default UTF-8 decoding, so a field spans count bytes only when every
    /// character is single-byte.
    /// </summary>
    private static string readFixedSizeString(BinaryReader binaryReader, int count)
    {
        char[] chars = binaryReader.ReadChars(count);
        return new string(chars).TrimEnd('\0');
    }

    /// <summary>
    /// Parses a TextAsset from Resources in memory and unloads the asset once the Level is built,
    /// since the Level keeps no reference to it.
    /// </summary>
    public static Level loadLevelFromResource(string resourcePath, float importerFileScale = 1.0f)
    {
        TextAsset asset = Resources.Load<TextAsset>(resourcePath);
        BinaryReader binaryStream = new BinaryReader(new MemoryStream(asset.bytes));
        Level level = loadLevelFromStream(binaryStream, importerFileScale, resourcePath);
        binaryStream.Close();
        Resources.UnloadAsset(asset);
        return level;
    }

    public static Level loadLevelFromFile(string sapPath, float importerFileScale = 1.0f)
    {
        // FileShare.Read lets other readers open the file while it is parsed.
        FileStream fileStream = File.Open(sapPath, FileMode.Open, FileAccess.Read, FileShare.Read);
        BinaryReader binaryStream = new BinaryReader(fileStream);
        Level level = loadLevelFromStream(binaryStream, importerFileScale, sapPath);
        binaryStream.Close();
        fileStream.Close();
        return level;
    }

    /// <summary>
    /// Reads the whole format in one pass without seeking, so a section read out of order or with a
    /// wrong size shifts every later value; debugPath only labels the error message.
    /// </summary>
    private static Level loadLevelFromStream(BinaryReader binaryStream, float importerFileScale, string debugPath)
    {
        Level level = new Level();

        // magic + version number
        var magic = binaryStream.ReadChars(3);
        byte version = binaryStream.ReadByte();
        // The header must be the chars SAP followed by version byte 2, otherwise an error naming
        // the file is logged.
        if (new string(magic) != "SAP" || version != 2)
        {
            Debug.LogError(".sap file is not correct! for file: " + debugPath);
        }

        // Components arrive as x, z, y, and the double rotation below amounts to 180 degrees about
        // Y, negating x and z: file floats (1, 2, 3) become (1, 3, 2), then (-1, 3, -2).
        level.spawnPointPosition.x = binaryStream.ReadSingle();
        level.spawnPointPosition.z = binaryStream.ReadSingle();
        level.spawnPointPosition.y = binaryStream.ReadSingle();
        level.spawnPointPosition = Quaternion.Euler(180.0f, 0.0f, 0.0f) * Quaternion.Euler(0.0f, 0.0f, 180.0f) * (level.spawnPointPosition * LEVEL_SCALE);

        // Read in x, y, z, w order as stored, then pre-multiplied by the same 180-degree Y turn,
        // rotating it in world space.
        level.spawnPointRotation.x = binaryStream.ReadSingle();
        level.spawnPointRotation.y = binaryStream.ReadSingle();
        level.spawnPointRotation.z = binaryStream.ReadSingle();
        level.spawnPointRotation.w = binaryStream.ReadSingle();

        level.spawnPointRotation = Quaternion.Euler(180.0f, 0.0f, 0.0f) * Quaternion.Euler(0.0f, 0.0f, 180.0f) * level.spawnPointRotation;

        int geometryCount = binaryStream.ReadInt32();
        level.geometry = new EntityGeometry[geometryCount];
        for (int geometryIndex = 0; geometryIndex < geometryCount; ++geometryIndex)
        {
            EntityGeometry geometry = new EntityGeometry();
            level.geometry[geometryIndex] = geometry;
            geometry.originalName = readFixedSizeString(binaryStream, 64);

            int topEdgesCount = binaryStream.ReadInt32();
            geometry.topEdges = new Vector3[topEdgesCount];
            for (int topEdgeIndex = 0; topEdgeIndex < topEdgesCount; ++topEdgeIndex)
            {
                geometry.topEdges[topEdgeIndex].x = binaryStream.ReadSingle() * importerFileScale;
                geometry.topEdges[topEdgeIndex].z = binaryStream.ReadSingle() * importerFileScale;
                geometry.topEdges[topEdgeIndex].y = binaryStream.ReadSingle() * importerFileScale;
                // Euler(90,0,0) then Euler(0,0,180) maps (x, y, z) to (-x, z, y), undoing the y/z
                // swap of the reads: file (1, 2, 3) with scale 1 is stored as (1, 3, 2) and ends
                // as (-1, 2, 3).
                geometry.topEdges[topEdgeIndex] = Quaternion.Euler(0f, 0f, 180f) * Quaternion.Euler(90f, 0f, 0f) * geometry.topEdges[topEdgeIndex];
            }
        }

        int instanceCount = binaryStream.ReadInt32();
        level.instances = new Instance[instanceCount];
        for (int instanceIndex = 0; instanceIndex < instanceCount; ++instanceIndex)
        {
            Instance instance = new Instance();
            level.instances[instanceIndex] = instance;

            instance.originalName = readFixedSizeString(binaryStream, 64);
            instance.identifier = readFixedSizeString(binaryStream, 64);
            // parent must be read before the frames, because whether it is empty picks how each
            // frame is decoded.
            instance.parent = readFixedSizeString(binaryStream, 64);

            int tagCount = binaryStream.ReadInt32();
            instance.tags = new Tag[tagCount];
            for (int tagIndex = 0; tagIndex < tagCount; ++tagIndex)
            {
                Tag tag = new Tag();
                instance.tags[tagIndex] = tag;

                tag.name = readFixedSizeString(binaryStream, 64);
                int propertyCount = binaryStream.ReadInt32();
                tag.properties = new string[propertyCount];
                for (int propertyIndex = 0; propertyIndex < propertyCount; ++propertyIndex)
                {
                    tag.properties[propertyIndex] = readFixedSizeString(binaryStream, 64);
                }
            }

            int frameCount = binaryStream.ReadInt32();
            instance.frames = new ObjectFrame[frameCount];
            for (int frameIndex = 0; frameIndex < frameCount; ++frameIndex)
            {
                // Child frames keep the file's axis order: position x is negated and scaled,
                // rotation y and z are negated, so file position (1, 2, 3) at scale 1 becomes (-1,
                // 2, 3).
                if (instance.parent != "")
                {

                    instance.frames[frameIndex].position.x = -binaryStream.ReadSingle() * importerFileScale;
                    instance.frames[frameIndex].position.y = binaryStream.ReadSingle() * importerFileScale;
                    instance.frames[frameIndex].position.z = binaryStream.ReadSingle() * importerFileScale;

                    instance.frames[frameIndex].rotation.x = binaryStream.ReadSingle();
                    instance.frames[frameIndex].rotation.y = -binaryStream.ReadSingle();
                    instance.frames[frameIndex].rotation.z = -binaryStream.ReadSingle();
                    instance.frames[frameIndex].rotation.w = binaryStream.ReadSingle();
                }
                else
                {
                    // Root frames are read x, z, y and turned 180 degrees about Y with no
                    // importerFileScale: file (1, 2, 3) becomes (-1, 3, -2).
                    instance.frames[frameIndex].position.x = binaryStream.ReadSingle();
                    instance.frames[frameIndex].position.z = binaryStream.ReadSingle();
                    instance.frames[frameIndex].position.y = binaryStream.ReadSingle();

                    instance.frames[frameIndex].position = Quaternion.Euler(180.0f, 0.0f, 0.0f) * Quaternion.Euler(0.0f, 0.0f, 180.0f) * level.instances[instanceIndex].frames[frameIndex].position;

                    instance.frames[frameIndex].rotation.x = binaryStream.ReadSingle();
                    instance.frames[frameIndex].rotation.z = binaryStream.ReadSingle();
                    instance.frames[frameIndex].rotation.y = -binaryStream.ReadSingle();
                    instance.frames[frameIndex].rotation.w = binaryStream.ReadSingle();

                    // Post-multiplying by Euler(-90, 0, 0) applies that turn in the instance's
                    // local space.
                    instance.frames[frameIndex].rotation = level.instances[instanceIndex].frames[frameIndex].rotation * Quaternion.Euler(-90f, 0f, 0f);
                }
                // Scale is read x, z, y for both kinds of frame, so file (1, 2, 3) becomes (1, 3,
                // 2).
                instance.frames[frameIndex].scale.x = binaryStream.ReadSingle();
                instance.frames[frameIndex].scale.z = binaryStream.ReadSingle();
                instance.frames[frameIndex].scale.y = binaryStream.ReadSingle();
            }

            int groupCount = binaryStream.ReadInt32();
            level.instances[instanceIndex].groups = new int[groupCount];

            for (int groupIndex = 0; groupIndex < groupCount; ++groupIndex)
            {
                level.instances[instanceIndex].groups[groupIndex] = binaryStream.ReadInt32();
            }
        }

        // Each sphere is a radius followed by a centre read x, z, y and turned like the spawn
        // point.
        int removeEnvCount = binaryStream.ReadInt32();
        level.removeEnvironment = new Sphere[removeEnvCount];
        for (int removeEnvIdex = 0; removeEnvIdex < removeEnvCount; ++removeEnvIdex)
        {
            level.removeEnvironment[removeEnvIdex].radius = (binaryStream.ReadSingle() * LEVEL_SCALE ) * LEVEL_SCALE;
            level.removeEnvironment[removeEnvIdex].position.x = binaryStream.ReadSingle();
            level.removeEnvironment[removeEnvIdex].position.z = binaryStream.ReadSingle();
            level.removeEnvironment[removeEnvIdex].position.y = binaryStream.ReadSingle();

            level.removeEnvironment[removeEnvIdex].position = Quaternion.Euler(180.0f, 0.0f, 0.0f) * Quaternion.Euler(0.0f, 0.0f, 180.0f) * (level.removeEnvironment[removeEnvIdex].position * LEVEL_SCALE);
        }

        // Each object has two 64-char names, a position turned like the spawn point, a rotation
        // read x, z, negated y, w with no further turn, and a scale read x, z, y;
        // importerFileScale is not applied.
        int objectCount = binaryStream.ReadInt32();
        level.objects = new LevelObject[objectCount];
        for (int objectIndex = 0; objectIndex < objectCount; ++objectIndex)
        {
            level.objects[objectIndex].originalName = readFixedSizeString(binaryStream, 64);
            level.objects[objectIndex].instance = readFixedSizeString(binaryStream, 64);

            level.objects[objectIndex].position.x = binaryStream.ReadSingle();
            level.objects[objectIndex].position.z = binaryStream.ReadSingle();
            level.objects[objectIndex].position.y = binaryStream.ReadSingle();
            level.objects[objectIndex].position = Quaternion.Euler(180.0f, 0.0f, 0.0f) * Quaternion.Euler(0.0f, 0.0f, 180.0f) * level.objects[objectIndex].position;

            level.objects[objectIndex].rotation.x = binaryStream.ReadSingle();
            level.objects[objectIndex].rotation.z = binaryStream.ReadSingle();
            level.objects[objectIndex].rotation.y = -binaryStream.ReadSingle();
            level.objects[objectIndex].rotation.w = binaryStream.ReadSingle();

            level.objects[objectIndex].rotation = level.objects[objectIndex].rotation; 

            level.objects[objectIndex].scale.x = binaryStream.ReadSingle();
            level.objects[objectIndex].scale.z = binaryStream.ReadSingle();
            level.objects[objectIndex].scale.y = binaryStream.ReadSingle();
        }

        return level;
    }


}
