using UnityEngine;

public class LobbyManager : MonoBehaviour
{
    public static LobbyManager Singleton;

    /// <summary>
    /// While the lobby is hidden the server takes no new players.
    /// </summary>
    public bool isVisible { get; private set; } = true;

    private void Awake()
    {
        if (Singleton)
        {
            Destroy(this);
            return;
        }

        Singleton = this;
    }

    public void UpdateLobbyVisibility(bool visible)
    {
        isVisible = visible;
    }
}
