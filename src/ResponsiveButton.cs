/*
 * Invokes fnCallbacks with param when the pointer presses on the element. It also invokes them
 * when the pointer enters while the left mouse button is held, so dragging a held press across
 * several buttons triggers each one. mouseOnButton follows enter and exit events so that the press
 * case only fires while the pointer is over the element.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

[System.Serializable]
public class UnityEventOneParam : UnityEvent<object> {
}

public class ResponsiveButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
{
    public object param;
    public UnityEventOneParam fnCallbacks = null;
    private bool mouseOnButton = false;

    public void OnPointerEnter(PointerEventData data) {
        mouseOnButton = true;
        if (Input.GetKey(KeyCode.Mouse0)) {
            if (fnCallbacks != null) {
                fnCallbacks.Invoke(param);
            }
        }
    }
    public void OnPointerDown(PointerEventData data) {
        if (mouseOnButton) {
            if (fnCallbacks != null) {
                fnCallbacks.Invoke(param);
            }
        }
    }

    public void OnPointerExit(PointerEventData data) {
        mouseOnButton = false;
    }
}
