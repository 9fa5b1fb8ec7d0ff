/*
 * Copies ItemFilter's text into this object's label on every OnFilterChanged event until
 * destroyed.
 */
using UnityEngine;

public class ItemFilterDisplay : MonoBehaviour
{
    void Start()
    {
        ItemFilter.OnFilterChanged += SetText;
    }

    void SetText(string str)
    {
        GetComponent<UILabel>().text = str;
    }

    void OnDestroy()
    {
        ItemFilter.OnFilterChanged -= SetText;
    }

}
