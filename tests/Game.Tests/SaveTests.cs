using System.IO;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The player save, the level save, purchases and the game's texts.
/// </summary>
public class SaveTests
{
	static string startLevel2()
	{
		string folder = Path.Combine(Path.GetTempPath(), "game-test-" + Path.GetRandomFileName());
		PlayerSave.current = null;
		Finger.start("Level2", folder);
		return folder;
	}

	[Fact]
	public void aVersion4PlayerSaveLoadsItsFieldsAndUnlocksOldBuyers()
	{
		MemoryStream old = new MemoryStream();
		BinaryWriter w = new BinaryWriter(old);
		w.Write(4);
		w.Write(2u);
		w.Write(false);
		w.Write(true);
		w.Write(true);
		byte[] finished = new byte[256];
		finished[Menu.levelMapping[0][5] - 1] = 1;
		w.Write(finished);
		w.Write(new byte[256]);
		w.Write(new byte[64]);
		w.Write(12.5);
		w.Write("a"); w.Write("b"); w.Write("c"); w.Write("d");
		w.Write(1u);
		old.Position = 0;

		PlayerSave.current = new PlayerSave();
		PlayerSave.readSave(new BinaryReader(old));

		Assert.Equal(old.Length, old.Position);
		Assert.False(PlayerSave.current.musicEnabled);
		Assert.Equal(12.5, PlayerSave.current.playTime);
		Assert.Equal(1u, PlayerSave.current.useGameServices);
		Assert.True(PlayerSave.current.gameUnlocked);

		MemoryStream now = new MemoryStream();
		PlayerSave.writeSave(new BinaryWriter(now));
		byte[] bytes = now.ToArray();
		// The level-unlock flag of saves before version 6 comes from the sixth level being finished.
		Assert.Equal(1, bytes[bytes.Length - 65]);
		PlayerSave.current = new PlayerSave();
		now.Position = 0;
		PlayerSave.readSave(new BinaryReader(now));
		Assert.Equal(now.Length, now.Position);
		Assert.Equal(12.5, PlayerSave.current.playTime);
		Assert.True(PlayerSave.current.gameUnlocked);
	}

	[Fact]
	public void theFlushedPlayerSaveIsReadAtTheNextStart()
	{
		string folder = startLevel2();
		PlayerSave.current.levelFinished[1] = 1;
		PlayerSave.current.musicEnabled = false;
		PlayerSave.flush();

		PlayerSave.current = null;
		PlayerSave.init();

		Assert.Equal(1, PlayerSave.current.levelFinished[1]);
		Assert.False(PlayerSave.current.musicEnabled);
		Assert.False(PlayerSave.current.gameUnlocked);
	}

	[Fact]
	public void onlyAPurchaseTheStoreReportsUnlocksTheGame()
	{
		startLevel2();
		Products.init();
		Products.purchase(Products.ProductAllLevels);
		Assert.False(PlayerSave.current.gameUnlocked);

		Assert.True(UnityPurchasing.reportPurchaseForTest(Products.ProductAllLevels));

		Assert.True(PlayerSave.current.gameUnlocked);
		PlayerSave.current = null;
		PlayerSave.init();
		Assert.True(PlayerSave.current.gameUnlocked);
	}

	[Fact]
	public void theLevelSaveRoundTripsAndRefusesAnotherVersion()
	{
		startLevel2();
		Finger.tap("cb1");
		MemoryStream saved = new MemoryStream();
		CameraControls.writeLevelSave(new BinaryWriter(saved), 2);

		LevelBase.openQuests.Clear();
		saved.Position = 0;
		Assert.True(CameraControls.readLevelSave(new BinaryReader(saved), 2));
		Assert.Equal(saved.Length, saved.Position);
		Assert.DoesNotContain("CollectZeroBlock", LevelBase.openQuests);
		Assert.Contains("OpenDoors", LevelBase.openQuests);

		byte[] other = saved.ToArray();
		other[0] = 2;
		LevelBase.openQuests.Clear();
		Assert.False(CameraControls.readLevelSave(new BinaryReader(new MemoryStream(other)), 2));
		Assert.Empty(LevelBase.openQuests);
	}

	[Fact]
	public void textsComeFromTheDictionaryAndMissingKeysAsGiven()
	{
		UnityEngine.Player.Reset();
		GameObject go = new GameObject("Sales", typeof(RectTransform));
		Text text = go.AddComponent<Text>();
		PlayerSave.current = new PlayerSave();
		go.AddComponent<SalesAlt>();
		UnityEngine.Player.Frame(0.1f);
		Assert.Equal("Unlock all levels", text.text);

		Note note = go.AddComponent<Note>();
		note.date = note.count = note.text = note.footer = text;
		CameraControls.assignNoteData(note, 6, 3);
		// Levels 5 and 6 swap their note texts.
		Assert.Equal("level5Coord$", text.text);
		Assert.Equal("level7NoteDate", Localization.translate("level7NoteDate"));
	}
}
