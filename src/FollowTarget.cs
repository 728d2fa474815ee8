/*
 * Eases this object toward t each frame, and optionally blends its facing too; a higher roughness
 * closes the gap faster.
 */
using UnityEngine;

public class FollowTarget : MonoBehaviour
{
    [SerializeField] float roughness;
    [SerializeField] Transform t;
    [SerializeField] bool rotation;

    void Update()
    {
        transform.position = Vector3.Lerp(transform.position, t.position, Time.deltaTime * roughness);
        if (rotation) { transform.forward = Vector3.Lerp(transform.forward, t.forward, Time.deltaTime * roughness); }
    }
}
