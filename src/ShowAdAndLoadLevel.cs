/*
 * Runs between the menu and a level: it may show a video ad, then loads the level given by the
 * static levelToLoad. Every path ends in adFinished, which loads the scene whatever the ad result
 * was. An ad is shown only when the game is not unlocked, the level is not first in the menu
 * mapping, and Unity Ads is initialized with the placement ready.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;

public class ShowAdAndLoadLevel : MonoBehaviour
{
    /// <summary>
    /// Set before this scene loads. Level 20 maps to a separately named scene, and any other value
    /// to "Level" followed by the number.
    /// </summary>
    public static int levelToLoad = -1;

    private int levelPlace = -1;
    private int rateNowWaitFrames = -1;

    public GameObject rateNowScreen;
    private bool adIsShowing = false;

    private void Awake() {
        rateNowScreen.SetActive(false);
        // Position of the level in the first menu mapping, or -1 if it is not there. Both -1 and 0
        // skip the ad.
        levelPlace = System.Array.IndexOf(Menu.levelMapping[0], levelToLoad);
    }

    private void Start()
    {
        Menu.commonInit();
        PlayerSave.init();
        // For the third mapped level, the rate screen is activated and skip runs at once, which
        // hides it again and continues to displayAd.
        if (levelPlace == 2) {
            rateNowScreen.SetActive(true);
            skip();
            return;
        }
        displayAd();
    }

    private void Update() {
        if (rateNowWaitFrames > 0) {
            rateNowWaitFrames -= 1;
            if (rateNowWaitFrames <= 0) {
                rateNowWaitFrames = -1; 
                adFinished(ShowResult.Skipped);
            }
        }
    }

    public void rateNow() {
        rateNowScreen.SetActive(false);
        Application.OpenURL(Publisher.rateUrl);
        AudioPlayer.play2D(new Sound(AudioLib.buttonClick));
        // The level loads five Update frames later, without an ad.
        rateNowWaitFrames = 5;
    }

    public void skip() {
        rateNowScreen.SetActive(false);
        displayAd();
    }

    private void displayAd() {
        if (!PlayerSave.current.gameUnlocked && levelPlace > 0) {
            // adIsShowing blocks a second Show call while an ad is already running.
            if (!adIsShowing && Advertisement.isInitialized && Advertisement.IsReady(Publisher.PlacementAdVideo)) {
                ShowOptions options = new ShowOptions();
                options.resultCallback = adFinished;
                Advertisement.Show(Publisher.PlacementAdVideo, options);
                adIsShowing = true;
            } else {
                adFinished(ShowResult.Skipped);
            }
        } else {
            adFinished(ShowResult.Skipped);
        }
    }

    private void loadLevel() {
        string levelToLoadName = "Level" + levelToLoad;
        if (levelToLoad == 20) {
            levelToLoadName = "Faraway2SecretPuzzle";
        }
        Debug.Log("Level to load: " + levelToLoadName);
        SceneManager.LoadScene(levelToLoadName);
    }

    private void adFinished(ShowResult result = ShowResult.Finished) {
        Debug.Log("Ad finish state: " + result);
        loadLevel();
    }
}
