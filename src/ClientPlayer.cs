/*
 * Represents one networked player on this client and keeps the static registry that the rest of
 * the game uses to look players up. Spawn builds a local or remote player from a spawnPlayer
 * message, fills in its identity and adds it to List by id. Remote players also go into
 * NonLocalPlayer.List, and OnDestroy removes the player from both. Server message handlers then
 * drive rounds, scores and damage through List, while local events such as death or dropping the
 * bomb are sent back to the server.
 */
using UnityEngine;
using System.Collections.Generic;
using RiptideNetworking;
using Steamworks;

public class ClientPlayer : MonoBehaviour
{
    /// <summary>
    /// Every spawned player, keyed by network id; the handlers below index it directly, so the id
    /// must already be registered.
    /// </summary>
    public static Dictionary<ushort, ClientPlayer> List = new Dictionary<ushort, ClientPlayer>();
    public static ClientPlayer localPlayer;

    public ushort id { get; set; }
    public bool isLocalPlayer { get { return id == NetworkManager.Singleton.Client.Id; } }
    /// <summary>
    /// Client id 1 counts as the host, and only the host's local player creates the game state
    /// manager.
    /// </summary>
    public bool isServerHost { get { return id == 1; } }
    public NonLocalPlayer nonLocalPlayer { get; private set; }
    public float health { get; set; } = 100f;
    public RoundState roundState { get; set; }
    public PlayerController controller;
    public bool isDead { get; set; }
    public bool isBombHolder { get; set; }
    public bool bombPlanted { get; set; }
    public bool hasDefuseKit { get; set; }
    [SerializeField] private GameObject gameStateManager;
    private string username;
    public int Team;
    public CSteamID steamID;
    public bool hasMustache;
    [SerializeField] private AudioClip hitSound;
    [SerializeField] private GameObject bloodParticles;
    public bool isAttacker;

    private void Awake()
    {
        controller = GetComponent<PlayerController>();
    }

    private void OnDestroy()
    {
        List.Remove(id);
        NonLocalPlayer.List.Remove(id);
    }

    /// <summary>
    /// Called for each player at round start: revives the player with 100 health and clears the
    /// planted flag.
    /// </summary>
    private void RestartRound()
    {
        List[id].isDead = false;
        List[id].health = 100f;
        bombPlanted = false;
        if(isLocalPlayer)
            GetComponent<PlayerGraphics>().RestartRound();
    }

    private void LateUpdate()
    {
        if (isBombHolder)
        {
            if (Input.GetKeyDown(KeyCode.G))
            {
                // G drops a held bomb: it removes the weapon, asks the server for a pickup, then
                // clears the holder flag.
                GetComponent<WeaponManager>().RemoveBomb();
                SendSpawnBombPickup();
                isBombHolder = false;
            }
        }

        if (isDead)
        {
            // Dead players are moved to y = -30 every frame and lose the defuse kit.
            transform.position = new Vector3(0, -30f, 0f);
            hasDefuseKit = false;
        }

        if(isLocalPlayer)
            PlayerUI.Singleton.healthBar.value = health / 100f;
    }

    public static void Spawn(ushort id, string username, Vector3 position, int team, string version, CSteamID steamid, bool hasMustache)
    {
        ClientPlayer player;
        if (id == NetworkManager.Singleton.Client.Id)
        {
            PlayerUI.Singleton = null;
            player = Instantiate(NetworkManager.Singleton.LocalPlayerPrefab, position, Quaternion.identity).GetComponent<ClientPlayer>();
        }
        else
        {
            player = Instantiate(NetworkManager.Singleton.NonLocalPlayerPrefab, position, Quaternion.identity).GetComponent<ClientPlayer>();
        }

        player.transform.SetParent(NetworkManager.Singleton.clientObjectsTransform);
        player.id = id;
        player.steamID = steamid;
        player.name = (player.isLocalPlayer ? "[LOCAL]" : "[NON LOCAL]") + string.Format(" Player {0} ({1})", id, username);
        player.username = username;
        player.Team = team;
        player.hasMustache = hasMustache;

        if (!player.isLocalPlayer)
        {
            player.nonLocalPlayer = player.GetComponent<NonLocalPlayer>();
            NonLocalPlayer.List.Add(player.id, player.nonLocalPlayer);
            player.nonLocalPlayer.usernameField.text = username;
            player.nonLocalPlayer.UpdateMaterials();
            
            // When a remote player joins, the local player resends its current weapon; List does
            // not yet hold the newcomer at this point.
            foreach (var item in List.Values)
            {
                if(item.isLocalPlayer)
                {
                    var weaponManager = item.GetComponent<WeaponManager>();
                    weaponManager.SendSwitchWeapon(weaponManager.currentWeapon);
                }
            }
        }
        else
        {
            localPlayer = player;

            if (player.isServerHost)
            {
                Instantiate(player.gameStateManager, player.transform.position, player.transform.rotation, player.transform);
            }
        }
        // Every new player starts at the pre-game spawn point, whatever position the message gave.
        player.transform.position = NetworkManager.Singleton.preGameSpawnPoint.position;

        List.Add(player.id, player);

        // The version string is checked once for each player spawned.
        VersionManager.Singleton.CheckVersion(version);
    }

    public void DealDamage(float damage, bool headShot)
    {
        if (isDead)
            return;


        // A headshot multiplies damage by 20: 10 damage takes 200, which kills from a full 100
        // health.
        health -= headShot ? damage * 20 : damage;
        Instantiate(bloodParticles, transform.position, Quaternion.identity);
        PlayHitSound();

        if (isLocalPlayer)
            StartCoroutine(PlayerUI.Singleton.HitOverlay());


        // Only the local player's own death is reported to the server; a dying bomb holder drops
        // the bomb unless it is planted.
        if (health <= 0f)
        {
            isDead = true;
            if (isLocalPlayer)
                SendPlayerKilled();

            if(isBombHolder && !bombPlanted)
            {
                isBombHolder = false;
                SendSpawnBombPickup();
            }
        }
    }

    public void PlayHitSound()
    {
        if (!isLocalPlayer)
            return;

        GetComponent<AudioSource>().PlayOneShot(hitSound);
    }

    #region Message

    #region Player Spawn
    [MessageHandler((ushort)ServerToClientId.spawnPlayer)]
    private static void ReceiveSpawnPlayer(Message _message)
    {
        // Read order must match the server's write order: id, username, position, team, version,
        // Steam id, mustache flag.
        Spawn
        (
            _message.GetUShort(),
            _message.GetString(),
            _message.GetVector3(),
            _message.GetInt(),
            _message.GetString(),
            _message.GetCSteamID(),
            _message.GetBool()
        );
    }
    #endregion

    [MessageHandler((ushort)ServerToClientId.leaveGame)]
    private static void LeaveGame(Message message)
    {
        NetworkUIManager.Singleton.LeaveClicked();
    }

    #region Start Game / Round
    [MessageHandler((ushort)ServerToClientId.startGame)]
    private static void ReceiveStartGame(Message message)
    {
        // Fields are read as id, position, bomb-holder flag, then attacker flag; all players are
        // reset before the position is used.
        ushort id = message.GetUShort();

        foreach(var item in List.Values)
        {
            item.RestartRound();
        }

        Vector3 nextPos = message.GetVector3();
        if (NonLocalPlayer.List.ContainsKey(id))
        {
            NonLocalPlayer.List[id].nextPosition = nextPos;
        }
        else if (List.ContainsKey(id))
        {
            // The local player is placed at once, with velocity cleared and height forced to 25;
            // remote players lerp toward nextPosition instead.
            Transform transform = List[id].transform;
            transform.GetComponent<Rigidbody>().velocity = Vector3.zero;
            transform.position = nextPos;
            transform.position = new Vector3(transform.position.x, 25f, transform.position.z);
        }

        List[id].isBombHolder = message.GetBool();
        List[id].isAttacker = message.GetBool();

        WeaponManager.Singleton.Init();
        NetworkManager.timerValue = CONSTANTS.preRoundTime;
    }

    [MessageHandler((ushort)ServerToClientId.preRoundState)]
    private static void ReceivePreRoundState(Message message)
    {
        // Reads the pre-game flag, then the team 1 and team 2 scores. Pre-round also removes the
        // ground bomb, and in-game starts the pre-plant timer.
        bool inPreGame = message.GetBool();
        PlayerUI.Singleton.team1Score.text = message.GetInt().ToString();
        PlayerUI.Singleton.team2Score.text = message.GetInt().ToString();
        if(inPreGame)
        {
            localPlayer.roundState = RoundState.PreRound;
            if(GroundBombManager.Singleton != null)
                Destroy(GroundBombManager.Singleton.gameObject);
        }
        else
        {
            localPlayer.roundState = RoundState.InGame;
            NetworkManager.timerValue = CONSTANTS.prePlantTime;
        }
    }
    #endregion

    #region Damage Related
    [MessageHandler((ushort)ServerToClientId.playerIsHit)]
    private static void ReceivePlayerHit(Message message)
    {
        ushort id = message.GetUShort();
        float dmg = message.GetFloat();
        bool headShot = message.GetBool();

        List[id].DealDamage(dmg, headShot);
    }
    #endregion

    [MessageHandler((ushort)ServerToClientId.exitMatch)]
    private static void ReceiveGameOver(Message message)
    {
        NetworkUIManager.Singleton.LeaveClicked();
    }
    #endregion

    #region Send Message
    private void SendPlayerKilled()
    {
        // Dying adds 500 money before the death report is sent.
        ShopManager.Money += 500f;
        Message message = Message.Create(MessageSendMode.reliable, (ushort)ClientToServerId.playerIsDead);
        NetworkManager.Singleton.Client.Send(message);
    }
    private void SendSpawnBombPickup()
    {
        Message message = Message.Create(MessageSendMode.reliable, (ushort)ClientToServerId.spawnBombPickup);
        // Places the pickup one unit in front of the player, since forward has length 1.
        message.Add(transform.position + transform.forward);
        NetworkManager.Singleton.Client.Send(message);
    }
    #endregion
}
