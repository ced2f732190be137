/*
 * Spins the object about local Z at 20 degrees per second, in the negative direction.
 */
using UnityEngine;

public class LightRotation : MonoBehaviour
{
    void Update()
    {
        transform.localRotation = Quaternion.Euler(0.0f, 0.0f, -Time.time * 20.0f);
    }
}
