/*
 * Only stores inspector references to level objects and the lock symbol; it has no behaviour of
 * its own.
 */
using UnityEngine;

public class LockedLevels : MonoBehaviour {

    public GameObject[] smallLevels;
    public GameObject[] unlockedLevels;
    public GameObject lockSymbol;
    public GameObject all;
    public GameObject individual;
}
