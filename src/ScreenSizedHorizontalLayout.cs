/*
 * Lays out the active children side by side, each one screen wide and as tall as the parent, and
 * sizes itself to fit them. It then reports the child count to the parent PageScroll as pageCount.
 * This also runs in edit mode, but only when the screen size changes or the static dirty flag is
 * set. The tracker marks the sizes and positions it sets as driven by this component.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ScreenSizedHorizontalLayout : MonoBehaviour
{
    private RectTransform rectTransform;
    private int lastScreenWidth = 0;
    private int lastScreenHeight = 0;
    public static bool dirty;
    private DrivenRectTransformTracker tracker;

    private void Start() {
        rectTransform = GetComponent<RectTransform>();
        track();
    }

    void track() {
        tracker.Clear();
        tracker.Add(this, rectTransform, DrivenTransformProperties.SizeDelta);
        // Retracked on every relayout so that newly added children are covered too.
        foreach (RectTransform child in transform) {
            tracker.Add(this, child, DrivenTransformProperties.AnchoredPosition3D | DrivenTransformProperties.SizeDelta);
        }
    }

    private void Update() {
        if (Screen.width != lastScreenWidth || Screen.height != lastScreenHeight || dirty) {
            track();
            lastScreenWidth = Screen.width;
            lastScreenHeight = Screen.height;
            dirty = false;
            float height = rectTransform.transform.parent.GetComponent<RectTransform>().sizeDelta.y;
            int cnt = 0;
            float scaleFactor = GetComponentInParent<Canvas>().scaleFactor;
            foreach (RectTransform child in transform) {
                if (child.gameObject.activeSelf) {
                    // Widths are in canvas units: a 1080 px screen with scaleFactor 2 gives 540.
                    // Three active children then sit at 0, 540 and 1080, and the container is 1620
                    // wide. Inactive children take no slot.
                    child.anchoredPosition = new Vector2(cnt * (Screen.width / scaleFactor), 0);
                    child.sizeDelta = new Vector2(Screen.width / scaleFactor, height);
                    cnt++;
                }
            }
            rectTransform.sizeDelta = new Vector2(Screen.width / scaleFactor * cnt, height);
            GetComponentInParent<PageScroll>().pageCount = cnt;
        }
    }

    private void OnDisable() {
        tracker.Clear();
        // Zeroing the stored width forces a fresh layout when the component is enabled again.
        lastScreenWidth = 0;
    }
}
