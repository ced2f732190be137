/*
 * Sets its Text once at Start to a localized sales string, using the "sales1alt" key when
 * areLevels6to9Unlocked is true.
 */
using UnityEngine;
using UnityEngine.UI;

public class SalesAlt : MonoBehaviour
{
    void Start()
    {
        string name = PlayerSave.current.areLevels6to9Unlocked() ? Localization.lookupInDictionary("sales1alt") : Localization.lookupInDictionary("sales1");
        GetComponent<Text>().text = name;
    }
}
