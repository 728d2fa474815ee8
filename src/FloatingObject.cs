/*
 * Bobs the object up and down around its start position on a sine wave.
 */
using UnityEngine;

public class FloatingObject : MonoBehaviour
{
    [SerializeField] private float speed;
    [SerializeField] private float amplitude;
    private float offset;

    private Vector3 posOnStart;

    private void Start()
    {
        posOnStart = transform.position;
    }
    private void Update()
    {
        // With an amplitude of 0.5, the object stays within 0.5 units of its start height.
        offset = Mathf.Sin(Time.time * speed) * amplitude;
        transform.position = posOnStart + Vector3.up * offset;
    }
}
