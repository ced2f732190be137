/*
 * Pulses this white Image's alpha between 0.2 and 0.9, about every 2.1 seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class LightFade : MonoBehaviour
{
    void Update()
    {
        GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, Mathf.Lerp(0.2f, 0.9f, Mathf.Sin(Time.time * 3.0f) * 0.5f + 0.5f));
    }
}
