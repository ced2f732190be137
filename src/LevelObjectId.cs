/*
 * Attaches an integer id to a GameObject as an inspector field.
 */
using UnityEngine;

public class LevelObjectId : MonoBehaviour
{
    public int id;
}
