/*
 * Runs the closing screen. On entry it fades a full-screen overlay out. After continueToMenu it
 * fades the overlay back in over one second and then loads the main menu scene. Start also cancels
 * pending Android notifications and ignores any exception from that call. moreGames opens a
 * cross-promotion store page, plays a click and logs an analytics event.
 */
using Assets.SimpleAndroidNotifications;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Outro : MonoBehaviour
{
    private float sceneStart = -1;
    private float sceneEnd = -1;
    private int[][] episodeCrossPromo = new[]{ new[]{1, 2}, new[]{0, 2}, new[]{0, 1}};

    public Image screenOverlay;

    void Start() {
        Menu.commonInit();
        sceneStart = Time.time;
        try {
            NotificationManager.CancelAll();
        } catch { }
    }
    void Update() {
        // Fade-in: alpha runs from 1 to 0 over half a second. At 0.25 s in, it is 1 - 0.25 * 2 =
        // 0.5.
        if (Time.time - sceneStart < 0.5f) {
            screenOverlay.color = new Color(screenOverlay.color.r, screenOverlay.color.g, screenOverlay.color.b, 1 - Mathf.Clamp01(Time.time - sceneStart) * 2);
            screenOverlay.gameObject.SetActive(true);
        } else {
            // sceneEnd stays -1 until continueToMenu runs, so the overlay is hidden. After that,
            // alpha climbs from 0 to 1 over one second and the scene switches once that second has
            // passed.
            if (sceneEnd >= 0) {
                screenOverlay.color = new Color(screenOverlay.color.r, screenOverlay.color.g, screenOverlay.color.b, Mathf.Clamp01(Time.time - sceneEnd));    
                if (Time.time - sceneEnd > 1) {
                    SceneManager.LoadScene("MainMenu");
                }
                screenOverlay.gameObject.SetActive(true);
            } else {
                screenOverlay.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Only row 0 of episodeCrossPromo is read. Index 0 opens outroFaraway[1] and index 1 opens
    /// outroFaraway[2]; any other index throws an out-of-range exception.
    /// </summary>
    public void moreGames(int index) {
        Debug.Log(Publisher.outroFaraway[episodeCrossPromo[0][index]]);
        Application.OpenURL(Publisher.outroFaraway[episodeCrossPromo[0][index]]);
        AudioPlayer.play2D(new Sound(AudioLib.buttonClick));
        Analytics.CustomEvent("CrossPromo_OutroScreen");
    }
    public void continueToMenu() {
        sceneEnd = Time.time;
        AudioPlayer.play2D(new Sound(AudioLib.buttonClick));
    }
}
