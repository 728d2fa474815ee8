/*
 * A projectile launched forward at 30 units per second, destroyed after three seconds or on its
 * first collision.
 */
using UnityEngine;

public class Shell : MonoBehaviour
{
    private void Start() {
        GetComponent<Rigidbody>().AddForce(transform.forward * 30f, ForceMode.VelocityChange);
        Destroy(gameObject, 3f);
    }

    private void OnCollisionEnter(Collision other) {
        Destroy(gameObject);
    }
}
