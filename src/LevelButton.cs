/*
 * Keeps this RectTransform's width equal to its height times the aspect ratio of its own Image
 * sprite, in edit mode too, and marks the size as driven.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class LevelButton : MonoBehaviour
{
    public Image scrolls;
    public Image check;
    public Image background;

	public Sprite[] scrollSprites;

    float lastHeight = -1;

    float ratio = 0;

    RectTransform rectTransform;

    DrivenRectTransformTracker tracker;

    void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
    }

    void Start()
    {
        Sprite sprite = GetComponent<Image>().sprite;
        // A 200x100 sprite gives ratio 2, so a height of 50 yields width 100.
        ratio = sprite.rect.width / sprite.rect.height;
        track();
    }

    void track()
    {
        tracker.Clear();
        tracker.Add(this, rectTransform, DrivenTransformProperties.SizeDelta);
    }

    void Update()
    {
        // -1 forces the first pass; OnDisable resets it so that re-enabling reapplies the width.
        if (lastHeight < 0 || lastHeight != rectTransform.sizeDelta.y)
        {
            track();
            lastHeight = rectTransform.sizeDelta.y;
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.y * ratio, rectTransform.sizeDelta.y);
        }
    }

    void OnDisable()
    {
        tracker.Clear();
        lastHeight = -1;
    }
}
