/*
 * Holds a loaded Level and its numeric id on a GameObject.
 */
using UnityEngine;

public class LevelContainer : MonoBehaviour
{

    public Level levelData;
    public int levelId;
}
