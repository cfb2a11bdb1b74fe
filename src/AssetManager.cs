/*
 * Exposes the last AssetManager to run Awake through a static field.
 */
using UnityEngine;

public class AssetManager : MonoBehaviour {

    public static AssetManager instance = null;

    void Awake () {
        // A duplicate that wakes later replaces this reference.
        instance = this;
    }
}
