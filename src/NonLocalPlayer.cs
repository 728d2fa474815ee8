/*
 * Shows another player on this client. Network handlers store the latest position, facing, aim
 * target and animation values, and Update eases the model toward them each frame. Handlers look
 * players up through ClientPlayer.List and its nonLocalPlayer reference, which Spawn sets for
 * remote players only. UpdateMaterials picks team and cosmetic looks once Team, Steam id and the
 * mustache flag are set, and a repeating coroutine plays footsteps while the player moves on the
 * ground.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using RiptideNetworking;
using Steamworks;

public class NonLocalPlayer : MonoBehaviour
{
    public static Dictionary<ushort, NonLocalPlayer> List = new Dictionary<ushort, NonLocalPlayer>();
    public ClientPlayer clientPlayer;

    #region Animation
    [Space]
    [Header("Animation")]
    [SerializeField] private Transform target;
    public Animator animator;
    #endregion

    #region Graphics
    [Header("Graphics")]
    public TMP_Text usernameField;
    public ChatMessageHandler chatMessage;
    public SkinnedMeshRenderer mr;
    public GameObject mustache;
    [SerializeField] private GameObject chadderbox;
    /// <summary>
    /// Indices 0 and 1 are the team colours, and index 2 is an override for one Steam id.
    /// </summary>
    public Material[] teamColors = new Material[3];
    public AudioClip[] footsteps;
    #endregion

    #region Movement
    private bool jumping;
    public Vector3 nextPosition;
    private Vector3 nextForward;
    private Vector2 nextAnimDirs;
    private Vector3 nextTargetPos;
    #endregion

    private void Awake()
    {
        clientPlayer = GetComponent<ClientPlayer>();
    }

    private void Start()
    {
        StartCoroutine(ManageFootsteps());
    }

    public void UpdateMaterials()
    {
        // Teams other than 1 or 2 keep the renderer's current material.
        if (clientPlayer.Team == 1)
            mr.material = teamColors[0];
        else if (clientPlayer.Team == 2)
            mr.material = teamColors[1];

        if (clientPlayer.steamID == new CSteamID(76561198202363825))
            mr.material = teamColors[2];

        if (clientPlayer.steamID == new CSteamID(76561198426764949))
            chadderbox.SetActive(true);
        else
            chadderbox.SetActive(false);

        if (clientPlayer.hasMustache)
            mustache.SetActive(true);
        else
            mustache.SetActive(false);
    }

    private void Update()
    {
        // Each frame closes deltaTime × 10 of the gap, about a sixth at 60 fps, so updates that
        // arrive between frames are smoothed.
        transform.position = Vector3.Lerp(transform.position, nextPosition, Time.deltaTime * 10f);
        // Facing is flattened to the horizontal plane, so the body never pitches.
        transform.forward = Vector3.Lerp(transform.forward, new Vector3(nextForward.x, 0, nextForward.z), Time.deltaTime * 10f);

        // Animation values are damped over 0.1 s.
        animator.SetFloat("VelocityX", nextAnimDirs.x, .1f, Time.deltaTime);
        animator.SetFloat("VelocityZ", nextAnimDirs.y, .1f, Time.deltaTime);
        target.position = Vector3.Lerp(target.position, nextTargetPos, Time.deltaTime * 10f);
    }

    #region Message Handlers

    #region Player Movement
    [MessageHandler((ushort)ServerToClientId.playerMovement)]
    private static void ReceivePlayerPosition(Message message)
    {
        ushort id = message.GetUShort();
        Vector3 position = message.GetVector3();
        Vector3 forward = message.GetVector3();
        Vector3 target = message.GetVector3();

        // Messages for ids that have not spawned yet are dropped.
        if (ClientPlayer.List.ContainsKey(id))
        {
            NonLocalPlayer player = ClientPlayer.List[id].nonLocalPlayer;
            player.nextTargetPos = target;
            player.nextPosition = position;
            player.nextForward = forward;
        }
    }

    [MessageHandler((ushort)ServerToClientId.playerAnim)]
    private static void ReceivePlayerAnim(Message message)
    {
        ushort id = message.GetUShort();
        float velocityX = message.GetFloat();
        float velocityZ = message.GetFloat();
        // The fourth value sets the playback speed of the whole animator.
        float speed = message.GetFloat();

        if (ClientPlayer.List.ContainsKey(id))
        {
            Animator animator = ClientPlayer.List[id].nonLocalPlayer.animator;
            ClientPlayer.List[id].nonLocalPlayer.nextAnimDirs = new Vector2(velocityX, velocityZ);
            animator.speed = speed;
        }
    }

    [MessageHandler((ushort)ServerToClientId.playerJumpAnim)]
    private static void ReceivePlayerJumpAnim(Message message)
    {
        ushort id = message.GetUShort();
        bool jumping = message.GetBool();

        if (ClientPlayer.List.ContainsKey(id))
        {
            ClientPlayer.List[id].nonLocalPlayer.jumping = jumping;
            ClientPlayer.List[id].nonLocalPlayer.animator.SetBool("Jump", jumping);
        }
    }
    #endregion
    #endregion

    private IEnumerator ManageFootsteps()
    {
        yield return new WaitForSeconds(0.3f);
        // Every 0.3 s a step plays if either axis exceeds 0.5 and the player is not jumping: (0.6,
        // 0) plays, but (0.4, 0.4) does not. The clip index runs from 0 to 4, so at least five
        // clips are needed.
        if ((Mathf.Abs(nextAnimDirs.x) > 0.5 || Mathf.Abs(nextAnimDirs.y) > 0.5) && !jumping)
            GetComponent<AudioSource>().PlayOneShot(footsteps[Random.Range(0, 5)], 0.5f);
        // Each 0.3 second step starts the next one and ends, so no chain builds up.
        StartCoroutine(ManageFootsteps());
    }
}
