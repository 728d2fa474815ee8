/*
 * Draws a wire sphere of radius 6 around the object in the editor.
 */
using UnityEngine;

public class DrawGizmoSphere : MonoBehaviour
{
    private void OnDrawGizmos() {
        Gizmos.DrawWireSphere(transform.position, 6f);
    }
}
