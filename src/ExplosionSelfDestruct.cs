/*
 * Destroys its GameObject once the attached particle system's duration has elapsed.
 */
using UnityEngine;

public class ExplosionSelfDestruct : MonoBehaviour {
    
    void Update ()
    {
        Destroy(gameObject, particleSystem.duration);
    }
}
