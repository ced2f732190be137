/*
 * Plays whole levels the way a player does, through Finger's start, taps, button presses and timed
 * frames, and then checks the camera stack, quests, inventory, saves and level loading.
 * freshSaveFolder gives every start its own unused temp folder and unloads the player save, so no
 * run sees another's progress. camera reads the name of the top of the camera stack, which is the
 * active view.
 */
using System.IO;
using Xunit;

/// <summary>
/// The level jobs as the player meets them: through the start's own scene building, frames and finger.
/// </summary>
public class StartTests
{
	/// <summary>A save folder no run has used, with no player save loaded, as at a first start.</summary>
	internal static string freshSaveFolder()
	{
		// A random file name makes the folder new on every call; it is only named here, not
		// created.
		string folder = Path.Combine(Path.GetTempPath(), "game-test-" + Path.GetRandomFileName());
		// With no save loaded, the start has to load or make one from the new folder.
		PlayerSave.current = null;
		return folder;
	}

	/// <summary>
	/// The last entry of cameraStack is the camera most recently pushed.
	/// </summary>
	static string camera() { return CameraControls.cameraStack[CameraControls.cameraStack.Count - 1].reference.name; }

	[Fact]
	public void everyPresentLevelStartsAndPushesItsFirstCamera()
	{
		// The real console is kept so it can be restored after each captured start.
		TextWriter console = System.Console.Out;
		foreach (int[] world in Menu.levelMapping)
			foreach (int levelId in world)
			{
				// Output is captured during each start so that a "bad name" message from any level
				// fails the test.
				StringWriter log = new StringWriter();
				System.Console.SetOut(log);
				Finger.start("Level" + levelId, freshSaveFolder());
				System.Console.SetOut(console);
				Assert.DoesNotContain("bad name", log.ToString());
				Assert.Empty(UnityEngine.Player.exceptions);
				Assert.Equal(levelId, CameraControls.levelContainer.levelId);
				Assert.NotEmpty(CameraControls.cameraStack);
			}
	}

	[Fact]
	public void aTapReachesTheLevelAndBackPopsTheCamera()
	{
		Finger.start("Level2", freshSaveFolder());
		Assert.Equal("camMain", camera());

		// These steps expect null back from tap and pressButton.
		Assert.Null(Finger.tap("tableZoom"));
		Assert.Equal("camTable", camera());

		Assert.Null(Finger.pressButton("back"));
		Assert.Equal("camMain", camera());
		Assert.Empty(UnityEngine.Player.exceptions);
	}

	[Fact]
	public void takingAWeightClosesItsQuest()
	{
		Finger.start("Level2", freshSaveFolder());
		Assert.Contains("CollectZeroBlock", LevelBase.openQuests);

		Finger.tap("cb1");

		Assert.DoesNotContain("CollectZeroBlock", LevelBase.openQuests);
		// The item in slot 0 is looked up by its id in LevelBase.items to get its name.
		Assert.Equal("Weight2", LevelBase.items[CameraControls.inventory[0].itemId]);
	}

	[Fact]
	public void breakingEveryBreakableOfALevelRecordsIt()
	{
		Finger.start("Level2", freshSaveFolder());
		// Two taps on jar1 leave it unusable, but the level is not recorded until jar2 is broken
		// too.
		Finger.tap("jar1");
		Finger.tap("jar1");
		Assert.False(LevelBase2.jar1.usable);
		Assert.Equal(0, PlayerSave.current.allBreakablesOnLevel[1]);

		Finger.tap("jar2");

		Assert.Equal(1, PlayerSave.current.allBreakablesOnLevel[1]);
	}

	[Fact]
	public void pauseSavesTheLevelAndANewStartResumesFromIt()
	{
		string folder = freshSaveFolder();
		Finger.start("Level2", folder);
		Finger.tap("tableZoom");
		Finger.tap("item_bp1");
		// Pausing writes the level save to the folder.
		UnityEngine.Player.Pause(true);
		Assert.True(CameraControls.levelSaveExists(2));

		// The second start uses the same folder with the player save unloaded, so it can only
		// resume from what the pause wrote.
		PlayerSave.current = null;
		Finger.start("Level2", folder);

		Assert.Equal("camTable", camera());
		Assert.Equal("Weight1", LevelBase.items[CameraControls.inventory[0].itemId]);
		Assert.Empty(UnityEngine.Player.exceptions);
	}

	[Fact]
	public void finishingALevelRecordsItAndLoadsTheNextOneThroughTheAdsScene()
	{
		Finger.start("Level2", freshSaveFolder());
		CameraControls.finishLevel(LevelBase2.camThroughPortal);
		// Four seconds of frames take the game through the Ads scene and on to the next level,
		// which has id 8.
		Finger.run(4f);

		Assert.Equal(1, PlayerSave.current.levelFinished[1]);
		Assert.Equal(8, CameraControls.levelContainer.levelId);
		Assert.Empty(UnityEngine.Player.exceptions);
	}

	[Fact]
	public void aRecordingFromTheTestingScenePlaysBackAndGoesOnPastTheLevelsEnd()
	{
		try
		{
			// In the Testing scene, recording Level 2 and then quitting leaves Level2Steps.txt in
			// the working folder.
			Finger.start("Testing", freshSaveFolder());
			Assert.Null(Finger.pressButton("Recording"));
			Assert.Null(Finger.pressButton("Level 2"));
			Finger.tap("cb1");
			UnityEngine.Player.Quit();
			Assert.True(File.Exists("Level2Steps.txt"));

			// A new run of the program: the recorder's statics start over.
			TestRecorder.isRecording = false;

			Finger.start("Level2", freshSaveFolder());
			// Three seconds of frames are enough for the steps file to replay the cb1 tap.
			Finger.run(3f);
			Assert.DoesNotContain("CollectZeroBlock", LevelBase.openQuests);
			Assert.Equal("Weight2", LevelBase.items[CameraControls.inventory[0].itemId]);

			// The Ads scene has no steps file: the recorder's exception is logged and the next level loads.
			CameraControls.finishLevel(LevelBase2.camThroughPortal);
			Finger.run(4f);
			Assert.Equal(8, CameraControls.levelContainer.levelId);
		}
		finally
		{
			// Deleting the file and clearing both flags keeps later starts from recording or
			// playing back.
			File.Delete("Level2Steps.txt");
			TestRecorder.isPlayback = TestRecorder.isRecording = false;
		}
	}

	[Fact]
	public void helpPlaysTheRecordedWalkthroughOfTheFirstOpenQuestOnTheCloneAndHelpAgainStopsIt()
	{
		// A bundle recorded from the single command "tap cb1" is put where the start looks for
		// hints.
		string bundle = Recorder.record(new[] { "tap cb1" }, UnityEngine.Application.streamingAssetsPath);
		try
		{
			Finger.start("Level2", freshSaveFolder());
			UnityEngine.Transform view = UnityEngine.Camera.main.transform;
			// The recording's camera stands at camMain; the live view moves away from it.
			UnityEngine.Vector3 recorded = LevelBase2.camMain.gameObject.transform.position;
			// Moving camMain up by 10 units means the view matches the recorded position only
			// while help is playing.
			LevelBase2.camMain.gameObject.transform.position = recorded + new UnityEngine.Vector3(0f, 10f, 0f);
			Finger.run(1f);

			// The first press of help shows the hidden clone, hides the level, puts the view at
			// the recorded position and fills the walkthrough's inventory slots.
			Assert.Null(Finger.pressButton("help"));
			Assert.True(CameraControls.hiddenClone.activeSelf);
			Assert.False(CameraControls.levelContainer.gameObject.activeSelf);
			Assert.True(view.position == recorded);
			Assert.NotEqual(0, view.GetComponent<CameraControls>().inventorySlotsConnectorWalkthrough[0].transform.childCount);

			// A second press of help reverses all of these.
			Assert.Null(Finger.pressButton("help"));
			Assert.False(CameraControls.hiddenClone.activeSelf);
			Assert.True(CameraControls.levelContainer.gameObject.activeSelf);
			Assert.True(view.position != recorded);
			Assert.Empty(UnityEngine.Player.exceptions);
		}
		finally
		{
			File.Delete(bundle);
		}
	}
}
