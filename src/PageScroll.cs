/*
 * Snaps a horizontal ScrollRect to whole pages. While a drag is active, the drag handlers move the
 * normalized position directly with the pointer. OnEndDrag then picks the current or a
 * neighbouring page from the drag direction, and Update eases the scroll toward it with
 * SmoothDamp. Page p of pageCount sits at normalized position p / (pageCount - 1); page 3 of 7 is
 * 0.5.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PageScroll : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler{
    private bool dragging = false;
    /// <summary>
    /// While positive, delay counts down and pins the scroll rect at unitPosition, which holds back
    /// the easing. It is then set to 0.
    /// </summary>
    public float delay = -1;

    public float pageCount = 7;

    [HideInInspector]
    public float pagesAvailable = 0;

    private ScrollRect scrollRect;

    [HideInInspector]
    public float unitPosition = 0;

    private float beginDragPosition = 0.0f;
    private float dragChanged = 0.0f;
    public float endPosition = 0.0f;
    private float velocity = 0.0f;
    private float lastChange = 0.0f;

    private int oldPage;

    void Awake() {
        pagesAvailable = pageCount;
        scrollRect = gameObject.GetComponent<ScrollRect>();
    }

    void Update() {
        if (!dragging) {
            pagesAvailable = pageCount;
        }
        if (!dragging) {
            if (delay <= 0) {
                scrollRect.horizontalNormalizedPosition = unitPosition = Mathf.SmoothDamp(unitPosition, endPosition, ref velocity, 0.125f);
            }                
        }
        if (delay > 0) {
            delay -= Time.deltaTime;
            scrollRect.horizontalNormalizedPosition = unitPosition;
        } else {
            delay = 0;
        }
    }

    public void OnBeginDrag(PointerEventData eventData) {
        velocity = 0;
        dragChanged = 0;
        unitPosition = beginDragPosition = scrollRect.horizontalNormalizedPosition;
        // Rounds to the nearest page. With 7 pages at position 0.4, 0.4 * 6 + 0.5 = 2.9, which
        // truncates to page 2.
        oldPage = (int)Mathf.Clamp(scrollRect.horizontalNormalizedPosition * (pageCount - 1) + 0.5f, 0, pageCount - 1);
        dragging = true;
    }
    public void OnDrag(PointerEventData eventData) {
        // Converts a pixel delta to normalized units. A 100 px move on a 1000 px wide screen with
        // 7 pages gives 100 / 1000 / 7 ≈ 0.014. Subtracting it below makes a rightward drag move
        // toward earlier pages.
        lastChange = eventData.delta.x / Screen.width / pageCount;
        velocity += lastChange;
        dragChanged += lastChange;
        unitPosition = scrollRect.horizontalNormalizedPosition = beginDragPosition - dragChanged;
        dragging = true;
    }
    public void OnEndDrag(PointerEventData eventData) {
        dragging = false;
        unitPosition = scrollRect.horizontalNormalizedPosition;
        int targetPage = oldPage;

        // velocity and dragChanged are both reset on begin and summed the same way, so this
        // compares the total drag with 0.01. A positive total, from a rightward drag, goes back a
        // page.
        if (velocity > 0.01f) {
            targetPage = oldPage - 1;
        } else if (velocity < -0.01f) {
            targetPage = oldPage + 1;
        }
        // The upper bound is pagesAvailable, which Update resets to pageCount whenever no drag is
        // active.
        targetPage = Mathf.Clamp(targetPage, 0, (int)pagesAvailable - 1);

        // Reused afterwards as SmoothDamp's velocity state in Update.
        velocity = Mathf.Abs(velocity);
        endPosition = targetPage / (pageCount - 1);
    }

    public void MoveBackPage() {
        // Moves the target back one page step without clamping, so on page 0 the target becomes
        // negative.
        endPosition -= 1 / (pageCount - 1);
    }
}
