/*
 * Deactivates its own GameObject when Start runs, after Awake has already run.
 */
using UnityEngine;

public class DisableOnStart : MonoBehaviour
{
    void Start()
    {
        gameObject.SetActive(false);
    }
}
