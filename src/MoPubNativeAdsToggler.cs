/*
 * Only in edit mode, each Update hides this object from the Hierarchy and Inspector and
 * deactivates its direct children; Awake disables the component in play mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MoPubNativeAdsToggler : MonoBehaviour {

    void Awake()
    {
        if (Application.isPlaying)
        {
            this.enabled = false;
        }
    }

    void Update()
    {
        this.gameObject.hideFlags = HideFlags.HideInHierarchy | HideFlags.HideInInspector;

        foreach (Transform child in this.transform)
        {
            child.gameObject.SetActive(false);
        }
    }

}
