using UnityEngine;

[ExecuteAlways]
public class RandomRot : MonoBehaviour
{
    void Start()
    {
        // ExecuteAlways also runs this in the editor, and Rotate adds to the existing yaw.
        transform.Rotate(Vector3.up * Random.Range(0, 360));
    }

    // Update is called once per frame
    void Update()
    {
    
    }
}
