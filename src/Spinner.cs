/*
 * Spins the element clockwise at 200 degrees per second of elapsed time.
 */
using UnityEngine;

public class Spinner : MonoBehaviour
{
    void Update()
    {
        GetComponent<RectTransform>().rotation = Quaternion.Euler(0, 0, -Time.time * 200);
    }
}
