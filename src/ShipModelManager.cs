/*
 * Toggles the model's child MeshRenderers through Visible, and BlowToPieces scatters the model by
 * detaching a random subset of its rendered parts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ShipModelManager : MonoBehaviour {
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

    public IEnumerable<Transform> GetSubparts() {
        // This query leaves out inactive children but takes any Renderer type, so it can differ
        // from the cached MeshRenderer list.
        var renderers = GetComponentsInChildren<Renderer>();
        return renderers.Select(r => r.transform);
    }

    public void BlowToPieces() {
        foreach (var part in GetSubparts()) {
            // The integer Random.Range excludes its maximum and returns 0 or 1, so each part
            // detaches with a one-in-two chance.
            if (Random.Range(0, 2) == 0) {
                part.transform.parent = null;
            }
        }
    }
}
