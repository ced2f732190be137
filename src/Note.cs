/*
 * Holds the UI parts of one note entry and stores icon clicks in one static slot. Each click
 * overwrites the slot, so only the latest icon id since the last poll is kept. pollIconClicked
 * returns that id and clears it, and Awake also clears it.
 */
using UnityEngine;
using UnityEngine.UI;

public class Note : MonoBehaviour
{
    public Text date;
    public Text count;
    public Text text;
    public Text footer;
    public Text notFound;
    public Image border;
    public Image icon;
    public string iconId;
    private static string clickedIconId;

    public void Awake() {
        clickedIconId = "";
    }
    public void iconClick() {
        clickedIconId = iconId;
    }
    public static string pollIconClicked() {
        string clicked = clickedIconId;
        clickedIconId = "";
        return clicked;
    }
}
