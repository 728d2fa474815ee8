/*
 * Runs the menus around networking as a scene-wide singleton. Its public methods start a host, or
 * join the address typed in the address field, through NetworkManager. They also play a click
 * sound and swap the main menu for the pause menu once the game shows. Leaving undoes the session
 * on both the server and client side before the main menu comes back.
 */
using System.Linq;
using RiptideNetworking;
using TMPro;
using UnityEngine;

public class NetworkUIManager : MonoBehaviour
{
    public static NetworkUIManager Singleton;

    [SerializeField] private GameObject mainMenu;
    [SerializeField] private GameObject pauseMenu;
    [SerializeField] private TMP_InputField usernameField;
    [SerializeField] private TMP_InputField addressField;
    [SerializeField] private AudioSource audioSource;
    [SerializeField] private AudioClip buttonSound;

    public string Username => usernameField.text;

    private void Awake()
    {
        // A second instance removes only this component, not its GameObject, and the first one
        // stays as Singleton.
        if (Singleton)
        {
            Destroy(this);
            return;
        }

        Singleton = this;
    }

    public void HostClicked()
    {
        NetworkManager.Singleton.Host();
    }

    public void JoinClicked()
    {
        NetworkManager.Singleton.Join(addressField.text);
    }

    public void PlayButtonSound()
    {
        audioSource.PlayOneShot(buttonSound);
    }

    public void ShowGame()
    {
        mainMenu.SetActive(false);
        pauseMenu.SetActive(true);
    }

    /// <summary>
    /// The host tells everyone to leave before its server stops; every player then goes back to
    /// the main menu with no players or server objects left.
    /// </summary>
    public void LeaveClicked()
    {
        NetworkManager network = NetworkManager.Singleton;
        if (network.Server.IsRunning)
            network.Server.SendToAll(Message.Create(MessageSendMode.reliable, (ushort)ServerToClientId.leaveGame));

        network.Client.Disconnect();
        network.Server.Stop();
        ServerPlayer.List.Clear();

        // The loop runs over a copied list, so ClientPlayer.List may change while the player
        // objects are destroyed.
        foreach (ClientPlayer player in ClientPlayer.List.Values.ToList())
            Destroy(player.gameObject);
        ServerTransform.Singleton.DestroyAllChildren();

        pauseMenu.SetActive(false);
        mainMenu.SetActive(true);
    }
}
