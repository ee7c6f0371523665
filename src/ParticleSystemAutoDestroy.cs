/*
 * Destroys its whole GameObject once the first child ParticleSystem has finished; if none is
 * found, the object stays.
 */
using UnityEngine;

public class ParticleSystemAutoDestroy : MonoBehaviour {
    ParticleSystem ps;

    public void Start() {
        ps = this.GetComponentInChildren<ParticleSystem>();
    }

    public void Update() {
        if (ps && !ps.IsAlive()) {
            Destroy(this.gameObject);
        }
    }
}
