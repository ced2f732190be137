/*
 * Draws a marker on the UI canvas that follows a world position. Setting startTime fades it in to
 * 70% alpha over 0.1 s. Setting endTime fades it out over 0.1 s and then destroys the object.
 * Until endTime is set, Update moves the marker toward worldPosition and projects it through
 * mainCamera into the parent's local UI space.
 */
using UnityEngine;
using UnityEngine.UI;

public class RecordingPointer : MonoBehaviour
{
    public Vector3 worldPosition;
    public Vector3 worldPositionLast;
    public Camera mainCamera;
    public float startTime = -1;
    public float endTime = -1;

    void Update() {
        float modifier = 0.25f;
        if (startTime >= 0) {
            float dT = Time.time - startTime;
            float maxDt = 0.1f;
            GetComponent<Image>().color = new Color(1, 1, 1, Mathf.Min(1, dT / maxDt) * 0.7f);
            // endTime is reset on every frame while the marker is under 0.35 s old, so the
            // fade-out starts no earlier than 0.35 s after startTime. The fade-out colour below
            // overrides the fade-in colour.
            if (dT < maxDt + modifier && endTime >= 0) {
                endTime = Time.time;
            }
        }
        if (endTime >= 0) {
            float dT = Time.time - endTime;
            float maxDt = 0.1f;
            GetComponent<Image>().color = new Color(1, 1, 1, Mathf.Max(0, 1 - dT / maxDt) * 0.7f);
            if (dT > maxDt) {
                gameObject.SetActive(false);
                Destroy(gameObject);
            }
        } else {
            // Glides at 20 world units per second instead of jumping. The point is then mapped to
            // screen pixels and into parent-local coordinates through InGameUI.uiCamera.
            worldPositionLast = Vector3.MoveTowards(worldPositionLast, worldPosition, Time.deltaTime * 20);
            Vector3 screenP = mainCamera.WorldToScreenPoint(worldPositionLast);
            Vector2 localP = Vector2.zero;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(gameObject.GetComponent<RectTransform>().parent as RectTransform, screenP, InGameUI.uiCamera, out localP);
            GetComponent<RectTransform>().localPosition = new Vector3(localP.x, localP.y, 0);
        }
    }
}
