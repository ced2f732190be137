/*
 * Keeps the anchors of panel matched to the screen's safe area, and applies them again whenever
 * Screen.safeArea changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetCanvasBounds : MonoBehaviour
{
    Rect lastSafeArea = new Rect(0, 0, 0, 0);  

    public RectTransform canvas;
    public RectTransform panel;

    Rect GetSafeArea()
    {
        return Screen.safeArea;
    }

    void ApplySafeArea(Rect area)
    {
        Vector2 anchorMin = area.position;
        Vector2 anchorMax = area.position + area.size;

        // Converts the pixel rectangle to normalized anchors. On a 2340 px tall screen with a safe
        // area from y 80 to 2280, the anchor y values are about 0.034 and 0.974.
        anchorMin.x /= Screen.width;
        anchorMin.y /= Screen.height;
        anchorMax.x /= Screen.width;
        anchorMax.y /= Screen.height;

        panel.anchorMin = anchorMin;
        panel.anchorMax = anchorMax;

        lastSafeArea = area;
    }

    void Update()
    {
        Rect safeArea = GetSafeArea();
        
        if (safeArea != lastSafeArea)
            ApplySafeArea(safeArea);
    }
}
