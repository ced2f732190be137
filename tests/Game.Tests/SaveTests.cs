/*
 * Checks the binary player save, the level save's version check, store purchases and the note
 * texts, all through the game's static state. Each test either builds its own save in memory or
 * first starts Level2 with a fresh folder, because the loaded player save is shared and would
 * otherwise carry over between tests.
 */
using System.IO;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The player save, the level save, purchases and the notes' texts.
/// </summary>
public class SaveTests
{
	/// <summary>
	/// Starting with a fresh save folder also drops any loaded player save, so the level begins as
	/// at a first start.
	/// </summary>
	static void startLevel2()
	{
		Finger.start("Level2", StartTests.freshSaveFolder());
	}

	[Fact]
	public void aVersion4PlayerSaveLoadsItsFieldsAndUnlocksOldBuyers()
	{
		// The version-4 layout is written by hand in the order readSave takes it: version, a uint,
		// three bools, two 256-byte tables, a 64-byte table, a double play time, four strings and
		// a final uint.
		MemoryStream old = new MemoryStream();
		BinaryWriter w = new BinaryWriter(old);
		w.Write(4);
		w.Write(2u);
		w.Write(false);
		w.Write(true);
		w.Write(true);
		byte[] finished = new byte[256];
		// Level ids in the mapping are 1-based, so the sixth level of the first world is marked
		// finished at index id - 1.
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

		// A stream read exactly to its end shows that the old layout was read field by field, with
		// nothing skipped and nothing left over.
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
	}

	[Fact]
	public void onlyAPurchaseTheStoreReportsUnlocksTheGame()
	{
		// Asking the store to buy only shows the loading ellipses; once 0.1 s has run they are
		// gone and the game is still locked.
		startLevel2();
		Products.init();
		Products.purchase(Products.ProductAllLevels);
		Assert.True(GameObject.Find("LoadingEllipses").activeSelf);
		Finger.run(0.1f);
		Assert.Null(GameObject.Find("LoadingEllipses"));
		Assert.False(PlayerSave.current.gameUnlocked);

		// The unlock waits for the store's own report of the purchase.
		Assert.True(UnityPurchasing.reportPurchaseForTest(Products.ProductAllLevels));

		Assert.True(PlayerSave.current.gameUnlocked);
		// Dropping the loaded save and calling init reads it back from disk, so the unlock must
		// have been written out.
		PlayerSave.current = null;
		PlayerSave.init();
		Assert.True(PlayerSave.current.gameUnlocked);
	}

	[Fact]
	public void aLevelSaveOfAnotherVersionIsRefused()
	{
		startLevel2();
		// Taking cb1 first gives the level save some progress to carry.
		Finger.tap("cb1");
		MemoryStream saved = new MemoryStream();
		CameraControls.writeLevelSave(new BinaryWriter(saved), 2);

		byte[] other = saved.ToArray();
		// Overwriting the first byte gives the save another version.
		other[0] = 2;
		// Clearing the quests lets the last assertion show that a refused save restores none of
		// them.
		LevelBase.openQuests.Clear();
		Assert.False(CameraControls.readLevelSave(new BinaryReader(new MemoryStream(other)), 2));
		Assert.Empty(LevelBase.openQuests);
	}

	[Fact]
	public void levelsFiveAndSixSwapTheirNoteTexts()
	{
		UnityEngine.Player.Reset();
		GameObject go = new GameObject("Note", typeof(RectTransform));
		Text text = go.AddComponent<Text>();
		Note note = go.AddComponent<Note>();
		// One Text serves all four fields, so the assertion reads whatever assignNoteData wrote to
		// it last.
		note.date = note.count = note.text = note.footer = text;
		CameraControls.assignNoteData(note, 6, 3);
		// Levels 5 and 6 swap their note texts.
		Assert.Equal("level5Coord$", text.text);
	}
}
