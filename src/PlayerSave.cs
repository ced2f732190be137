/*
 * Holds player progress and settings in one static instance and converts it to and from a
 * versioned binary layout. init creates that instance once and fills it from the save file under
 * the persistent data path when the file exists, so it must run before anything reads current.
 * readSave reads fields in the same order writeSave writes them, skipping blocks newer than the
 * file's version and deriving some flags from older data. flush writes the file, then serializes
 * the same bytes again in memory and hands them, with play time, to GameServices for the cloud.
 */
using System;
using UnityEngine;
using System.IO;

public class PlayerSave
{
    /// <summary>
    /// Written first by writeSave; readSave compares each file's version with it to decide which
    /// later blocks the file contains.
    /// </summary>
    private const int GAME_SAVE_VERSION = 7;

    public UInt32 coins = 1;
    public bool musicEnabled = true;
    public bool soundEnabled = true;
    private bool showAds = true;
	/// <summary>
	/// Array lengths are part of the file layout: readSave reads exactly 256, 256 and 64 bytes into
	/// these, and writeSave writes whole arrays with no length prefix, so resizing one shifts every
	/// later field.
	/// </summary>
	public byte[] levelFinished = new byte[256];
	public byte[] notesCollected = new byte[256];
    private byte[] unlockedPages = new byte[64];
    public double playTime = 0.0f;
	public string lastFrontImageURL = "";
	public string lastEndImageURL = "";
	public string lastPromoImageURL = "";
	public string lastAdImageURL = "";
    public UInt32 useGameServices;
    public bool gameUnlocked;
    public bool startedLevel1;
    public bool promoWasClicked;
    public bool areLevels6to9Unlocked()
    {
		return true;
    }
    /// <summary>
    /// Stored as DateTime ticks; the MinValue default is what stays in place when the file is older
    /// than version 5.
    /// </summary>
    public long promoShownTimestamp = DateTime.MinValue.Ticks;

	public byte[] allBreakablesOnLevel = new byte[256];
	public byte[] photoTakenOnLevel = new byte[256];

	public byte[] customEpisodeData = new byte[64];
    private bool legacyLevelUnlock;
    #region singleton

    /// <summary>
    /// Null until init runs; readSave, writeSave and flush all go through it without checking.
    /// </summary>
    public static PlayerSave current;

    #endregion

    #region Save game

    public static void readSave(BinaryReader reader)
    {
        // A newer file is only logged; reading carries on with this engine's layout.
        Int32 savedVersion = reader.ReadInt32();
        if(savedVersion > GAME_SAVE_VERSION) Debug.Log("Save file version mismatch disk: v" + savedVersion + " engine v"+GAME_SAVE_VERSION);
        
        current.coins = reader.ReadUInt32();
        current.musicEnabled = reader.ReadBoolean();
        current.soundEnabled = reader.ReadBoolean();
        current.showAds = reader.ReadBoolean();
        reader.Read(current.levelFinished, 0, 256);
        reader.Read(current.notesCollected, 0, 256);
        reader.Read(current.unlockedPages, 0, 64);

        // Each block below exists only in files of at least that version; when a block is absent,
        // the field keeps its default.
        if (savedVersion >= 2) {
			current.playTime = reader.ReadDouble();
		}			
		if(savedVersion >= 3) {
			current.lastFrontImageURL = reader.ReadString ();
			current.lastEndImageURL = reader.ReadString ();
			current.lastPromoImageURL = reader.ReadString ();
			current.lastAdImageURL = reader.ReadString ();
		}
        if (savedVersion >= 4) {
            current.useGameServices = reader.ReadUInt32();
        }
        if (savedVersion >= 5) {
            current.gameUnlocked = reader.ReadBoolean();
            current.startedLevel1 = reader.ReadBoolean();
            current.promoWasClicked = reader.ReadBoolean();
            current.promoShownTimestamp = reader.ReadInt64();
			reader.Read(current.allBreakablesOnLevel, 0, 256);
			reader.Read(current.photoTakenOnLevel, 0, 256);
        }
        if (savedVersion >= 6) {
            current.legacyLevelUnlock = reader.ReadBoolean();
        } else if (savedVersion < 6){
            current.legacyLevelUnlock = (current.levelFinished[Menu.levelMapping[0][5] - 1] == 1);
        }

        // gameUnlocked is also forced on when any page byte is set, coins reach 2 or more, or ads
        // are off; for example, a version 4 file with coins 3 ends with gameUnlocked true though
        // it stored none. The OR never clears a stored true.
        bool hasUnlockedPagesBefore = false;
        for (int i = 0; i < current.unlockedPages.Length; i++) {
            if (current.unlockedPages[i] != 0) {
                hasUnlockedPagesBefore = true;
                break;
            }
        }

        current.gameUnlocked |= hasUnlockedPagesBefore || current.coins >= 2 || current.showAds == false;

		// Read last to match writeSave's final write, after the unlock derivation, which does not
		// use it.
		if(savedVersion >= 7) {
			reader.Read(current.customEpisodeData, 0, 64);
		}

    }

    public static void writeSave(BinaryWriter writer)
    {
        // Always writes the current version and every field, so a file written here goes through
        // every version branch when read back.
        writer.Write(GAME_SAVE_VERSION);

        writer.Write(current.coins);
        writer.Write(current.musicEnabled);
        writer.Write(current.soundEnabled);
        writer.Write(current.showAds);
        writer.Write(current.levelFinished);
        writer.Write(current.notesCollected);
        writer.Write(current.unlockedPages);
        writer.Write(current.playTime);
        writer.Write(current.lastFrontImageURL);
        writer.Write(current.lastEndImageURL);
        writer.Write(current.lastPromoImageURL);
        writer.Write(current.lastAdImageURL);
        writer.Write(current.useGameServices);
        writer.Write(current.gameUnlocked);
        writer.Write(current.startedLevel1);
        writer.Write(current.promoWasClicked);
        writer.Write(current.promoShownTimestamp);
		writer.Write(current.allBreakablesOnLevel);
		writer.Write(current.photoTakenOnLevel);
        writer.Write(current.legacyLevelUnlock);
		writer.Write(current.customEpisodeData);
	}
    #endregion

    #region Save file

    private const String GameSaveFile = "Faraway.save";


    public static void init()
    {
        // Later calls return at once, so state already in memory is never reloaded from disk.
        if (current != null) return;
        current = new PlayerSave();


        var localPath = Path.Combine(Application.persistentDataPath, GameSaveFile);
        if (File.Exists(localPath))
        {
            Debug.Log("Loading save file: " + localPath);
            // The using block closes the file even if readSave throws, but the exception still
            // reaches the caller.
            using (BinaryReader reader = new BinaryReader(File.Open(localPath, FileMode.Open)))
            {
                readSave(reader);
            }
        }
        else
        {
            Debug.Log("Save file not found: " + localPath);
        }


    }

    public static void flush()
    {
        var localPath = Path.Combine(Application.persistentDataPath, GameSaveFile);
        try
        {
            // FileMode.Create truncates an existing file before writing.
            using (BinaryWriter writer = new BinaryWriter(File.Open(localPath, FileMode.Create)))
            {
                writeSave(writer);
            }

            byte[] dataToSave;
            // A second pass into memory produces the same bytes for the cloud copy without reading
            // the file back.
            using (MemoryStream memoryStream = new MemoryStream()) {
                using (BinaryWriter writer = new BinaryWriter(memoryStream)) {
                    writeSave(writer);
                    dataToSave = memoryStream.ToArray();
                }
            }

            GameServices.dataToWriteToCloud = dataToSave;
            GameServices.dataToWriteToCloudPlayTime = current.playTime;
        }
        catch
        {
            // Any failure, on disk or in memory, is only logged, and the GameServices fields are
            // then not updated.
            Debug.Log("Saving file failed: " + localPath);
        }

    }

    #endregion
}
