/*
 * Stacks this object's active children top to bottom and sizes mainElement to fill the height the
 * other children leave. A screen resize snaps every child into place. Setting the static dirty
 * flag instead makes the children slide at 2000 units per second, and dirty stays set until all of
 * them arrive.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LevelScreenVerticalLayout : MonoBehaviour
{
    RectTransform rectTransform;
    public RectTransform mainElement;

    int lastScreenWidth;
    int lastScreenHeight;

    /// <summary>
    /// Static, so one flag is shared by every instance of this component.
    /// </summary>
    public static bool dirty;

    DrivenRectTransformTracker tracker;

    void Start()
    {
        rectTransform = GetComponent<RectTransform>();
        track();
    }

    void track()
    {
        tracker.Clear();
        tracker.Add(this, mainElement, DrivenTransformProperties.SizeDelta);
        foreach (RectTransform rect in transform)
        {
            tracker.Add(this, rect, DrivenTransformProperties.AnchoredPosition3D);
        }
    }

    void Update()
    {
        bool forceUpdate = Screen.width != lastScreenWidth || Screen.height != lastScreenHeight;
        if (forceUpdate || dirty)
        {
            track();
            lastScreenWidth = Screen.width;
            lastScreenHeight = Screen.height;
            dirty = false;
            int activeChildCount = 0;
            float sum = 0.0f;
            foreach (RectTransform rect in transform)
            {
                if (rect.gameObject.activeSelf)
                {
                    activeChildCount++;
                    if (mainElement != rect)
                    {
                        sum = sum + rect.rect.height;
                    }
                }
            }

            // A 1000-high container whose other active children are 100 and 200 high gives
            // mainElement a height of 700; inactive children are ignored.
            mainElement.sizeDelta = new Vector2(mainElement.sizeDelta.x, rectTransform.rect.height - sum);
            float currentSum = 0.0f;
            foreach (RectTransform rect in transform)
            {
				if (rect.gameObject.activeSelf)
				{
                    // Each active child is anchored at minus the summed heights above it, so
                    // heights 100, 700 and 200 in that order give 0, -100 and -800.
                    Vector2 target = new Vector2(0.0f, -currentSum);
                    Vector2 stepped = Vector2.MoveTowards(rect.anchoredPosition, target, Time.deltaTime * 2000.0f);
                    rect.anchoredPosition = forceUpdate ? target : stepped;

                    if (rect.anchoredPosition != target)
                    {
                        dirty = true;
                    }
                    currentSum = currentSum + rect.rect.height;
                }
            }
        }
    }


    void OnDisable()
    {
        tracker.Clear();
        // Zeroing the width makes the next enable count as a resize, so the children snap.
        lastScreenWidth = 0;
    }
}
