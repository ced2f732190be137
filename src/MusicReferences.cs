/*
 * init copies the inspector-assigned music clips into the static musicRefs array for global
 * access.
 */
using UnityEngine;

public class MusicReferences : MonoBehaviour
{
    public AudioClip[] music;
    public static AudioClip[] musicRefs;

    public void init() {
        musicRefs = music;
    }
}
