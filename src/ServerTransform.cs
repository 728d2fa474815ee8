using UnityEngine;

public class ServerTransform : MonoBehaviour
{
    public static ServerTransform Singleton;

    void Awake()
    {
        // Only the duplicate component is removed; its GameObject stays.
        if (Singleton)
        {
            Destroy(this);
            return;
        }

        Singleton = this;
    }

    public void DestroyAllChildren()
    {
        // Destroy is deferred to frame end, so the loop still visits every child.
        foreach (Transform child in transform)
            Destroy(child.gameObject);
    }
}
