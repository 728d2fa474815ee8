/*
 * Forces the lowest quality level, index 0, when the object wakes.
 */
using UnityEngine;

public class GraphicsSettings : MonoBehaviour
{
    private void Awake()
    {
        QualitySettings.SetQualityLevel(0);
    }
    private void Update()
    {
    }
}
