/*
 * Rocks the element up to 10 degrees each way on a sine with a period of about 2.1 s, scaled by
 * direction.
 */
using UnityEngine;

public class ShowOff : MonoBehaviour
{
    public float direction = 1;

    void Update()
    {
        GetComponent<RectTransform>().rotation = Quaternion.Euler(0, 0, direction * Mathf.Sin(Time.time * 3) * 10);
    }
}
