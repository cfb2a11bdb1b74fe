/*
 * Toggles every MeshRenderer under this object, inactive children included, through the Visible
 * property, using the list that Start collects.
 */
using UnityEngine;

public class ShipInterior : MonoBehaviour {
    private MeshRenderer[] renderers;
    private bool visible = true;

    public bool Visible {
        get { return visible; }
        set {
            visible = value;
            foreach(MeshRenderer r in renderers) {
                r.enabled = value;
            }
        }
    }

    void Start() {
        renderers = GetComponentsInChildren<MeshRenderer>(true);
    }
}
