/*
 * Holds one Riptide server and one client for the scene. Awake creates both and hooks their
 * events, FixedUpdate ticks them, and quitting disconnects and stops them. Host starts the server
 * and connects over loopback; Join only connects. Once connected, the client sends its player
 * info.
 */
using RiptideNetworking;
using Steamworks;
using UnityEngine;

public class NetworkManager : MonoBehaviour
{
    public static NetworkManager Singleton;

    public static int playerCount => ClientPlayer.List.Count;
    /// <summary>
    /// Counts down every frame; the server's state machine ends a round when it goes below 0.
    /// </summary>
    public static float timerValue;

    public Client Client { get; private set; }
    public Server Server { get; private set; }

    [SerializeField] private ushort port = 7777;
    [SerializeField] private ushort maxClientCount = 10;

    public Transform clientObjectsTransform, serverObjectsTransform;
    public GameObject LocalPlayerPrefab, NonLocalPlayerPrefab;
    public Transform preGameSpawnPoint;
    public AudioSource AS;
    public AudioClip buzzer;

    private void Awake()
    {
        // A second instance removes only this component and skips all setup.
        if (Singleton)
        {
            Destroy(this);
            return;
        }

        Singleton = this;

        Server = new Server();
        // When a client disconnects, the server drops that client's ServerPlayer entry.
        Server.ClientDisconnected += (sender, e) => ServerPlayer.List.Remove(e.Id);

        Client = new Client();
        Client.Connected += (sender, e) => DidConnect();
        Client.ConnectionFailed += (sender, e) => VisualMessageManager.DisplayVisualMessage("Could not connect.", 2f);
        Client.Disconnected += (sender, e) => NetworkUIManager.Singleton.LeaveClicked();
        Client.ClientDisconnected += (sender, e) =>
        {
            // Only players the client knows are destroyed; unknown ids are skipped.
            if (ClientPlayer.List.TryGetValue(e.Id, out ClientPlayer player))
                Destroy(player.gameObject);
        };
    }

    private void Update()
    {
        timerValue -= Time.deltaTime;
    }

    private void FixedUpdate()
    {
        // The server ticks only once Host has started it; the client ticks every fixed step.
        if (Server.IsRunning)
            Server.Tick();

        Client.Tick();
    }

    private void OnApplicationQuit()
    {
        Client.Disconnect();
        Server.Stop();
    }

    /// <summary>
    /// The host runs the server and joins it with its own client, which gets id 1.
    /// </summary>
    public void Host()
    {
        LobbyManager.Singleton.UpdateLobbyVisibility(true);
        Server.Start(port, maxClientCount);
        Join("127.0.0.1");
    }

    public void Join(string address)
    {
        Client.Connect(address + ":" + port);
    }

    private void DidConnect()
    {
        NetworkUIManager.Singleton.ShowGame();

        // Written in this order: the username, the Steam id as a ulong, then a flag that is true
        // only when the Sellout preference is 1 (a missing preference reads as 0).
        Message message = Message.Create(MessageSendMode.reliable, (ushort)ClientToServerId.playerInfo);
        message.Add(NetworkUIManager.Singleton.Username);
        message.Add(SteamUser.GetSteamID().m_SteamID);
        message.Add(PlayerPrefs.GetInt("Sellout") == 1);
        Client.Send(message);
    }
}
