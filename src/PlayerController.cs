/*
 * Drives the local player's Rigidbody movement and reports it to the server. Update samples
 * keyboard input and runs bomb defusing for living defenders. Each physics step, FixedUpdate
 * applies gravity, stamina, animation and a position message. Unless the player is frozen or in
 * PreRound, it then moves, jumps, eases sprint speed and kills a player who falls below y -6. The
 * public freeze flag is also set through ClientPlayer.localPlayer.controller while planting or
 * defusing to hold the player in place.
 */
using Obmelin.Client.Management;
using Cinemachine;
using DG.Tweening;
using RiptideNetworking;
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private Rigidbody rb;
    public Transform orientation;
    [SerializeField] private Transform groundCheck;
    public LayerMask ground, death, bomb;
    public Transform cam, recoilTransform;
    private PlayerGraphics graphics;
    private ClientPlayer clientPlayer;


    [Header("Ground Movement")]
    [SerializeField] private float moveSpeed;
    [SerializeField] private float maxWalkingSpeed;
    [SerializeField] private float maxSprintingSpeed;
    [SerializeField] private float sprintAcceleration;
    [SerializeField] private float gravity;
    [SerializeField] private float staminaDrainRate;

    private float maxSpeed;
    private float maxSpeedLastFrame;

    /// <summary>
    /// Local speed on an axis at or below this gets no counter force.
    /// </summary>
    const float threshold = .01f;
    public const float drag = .175f;
    const float groundDistance = 0.45f;
    private bool isFatigued;
    private float defuseTime;
    public float stamina { get; private set; }
    public bool canSprint { get; set; }
    public bool freeze { get; set; }
    /// <summary>
    /// Recomputed on every read by a sphere overlap test against the ground layers.
    /// </summary>
    public bool isGrounded => Physics.CheckSphere(groundCheck.position, groundDistance, ground);
    public bool isMoving => Input.GetAxisRaw("Horizontal") != 0 || Input.GetAxisRaw("Vertical") != 0;
    /// <summary>
    /// Sprinting also needs movement input and ground contact, and it is false whenever stamina is
    /// zero.
    /// </summary>
    public bool isSprinting => stamina > 0 && canSprint && !isFatigued && isMoving && isGrounded;

    [Header("Jumping")]
    [SerializeField] private float jumpForce;
    private float yVelocity;
    private float xInput;
    private float yInput;
    public bool isJumping;
    public AudioClip[] footsteps;

    private void Awake()
    {
        graphics = GetComponent<PlayerGraphics>();
        clientPlayer = GetComponent<ClientPlayer>();

        maxSpeed = maxWalkingSpeed;
        stamina = 1;
    }
    private void Start()
    {
        // Each non-local player already listed refreshes its materials once this controller
        // starts.
        foreach (NonLocalPlayer player in NonLocalPlayer.List.Values)
        {
            player.UpdateMaterials();
        }
        StartCoroutine(ManageFootsteps());
    }

    private void Update()
    {
        canSprint = Input.GetKey(KeyCode.LeftShift);
        xInput = Input.GetAxisRaw("Horizontal");
        yInput = Input.GetAxisRaw("Vertical");
        // The prompt is hidden every frame, and only DefuseManager turns it back on, so it shows
        // just while the player is in range.
        PlayerUI.Singleton.defusePrompt.enabled = false;

        // Only living defenders run defusing; outside InGame, any defuse in progress is reset
        // every frame.
        if (!clientPlayer.isAttacker && !clientPlayer.isDead)
        {
            if (clientPlayer.roundState == RoundState.InGame)
            {
                DefuseManager();
            }
            else
            {
                StopDefuse();
            }
        }
    }

    private void FixedUpdate()
    {
        Gravity();
        // Stamina is neither drained nor restored while airborne.
        if (!isJumping)
        {
            ManageStamina();
        }

        ManageAnimate();
        // The position is sent before the freeze check, so it still goes out while frozen or in
        // PreRound.
        SendPosition();
        orientation.transform.forward = cam.forward;

        if (freeze || clientPlayer.roundState == RoundState.PreRound)
        {

            // Horizontal velocity is zeroed and vertical velocity kept, so a frozen player still
            // falls. Movement, jumping, sprint easing and the fall check are all skipped.
            rb.velocity = new Vector3(0, rb.velocity.y, 0);
            return;
        }

        Move();
        ManageJump();
        ManageSprint();

        if (transform.position.y < -6 && !clientPlayer.isDead && clientPlayer.roundState == RoundState.InGame)
        {
            clientPlayer.DealDamage(clientPlayer.health, false);
            clientPlayer.PlayHitSound();
        }
    }
    /// <summary>
    /// maxSpeed and the animator speed ease toward the sprint targets (maxSprintingSpeed and 10) or
    /// the walk targets (maxWalkingSpeed and 1) rather than snapping. In the air neither branch
    /// runs, so the speed from takeoff is kept.
    /// </summary>
    private void ManageSprint()
    {
        float prevSpeed = graphics.animator.speed;
        if (canSprint && isGrounded && !isFatigued)
        {
            maxSpeed = Mathf.Lerp(maxSpeed, maxSprintingSpeed, Time.deltaTime * sprintAcceleration);
            graphics.animator.speed = Mathf.Lerp(prevSpeed, 10, Time.deltaTime * sprintAcceleration);
        }
        else if (isGrounded)
        {
            maxSpeed = Mathf.Lerp(maxSpeed, maxWalkingSpeed, Time.deltaTime * sprintAcceleration);
            graphics.animator.speed = Mathf.Lerp(prevSpeed, 1, Time.deltaTime * sprintAcceleration);
        }
        maxSpeedLastFrame = maxSpeed;
    }
    private void ManageJump()
    {
        // Landing clears the jump state before the jump check, so holding Space jumps again on
        // each landing.
        if (isJumping && isGrounded)
        {
            isJumping = false;
            graphics.UpdateJumpAnim(false);
        }
        if (Input.GetKey(KeyCode.Space) && isGrounded)
        {
            Jump();
        }
    }
    private void Move()
    {
        if (clientPlayer.roundState != RoundState.PreRound)
        {
            Vector3 xzVelocity = new Vector3(rb.velocity.x, 0, rb.velocity.z);
            Vector3 localVel = orientation.InverseTransformDirection(xzVelocity);

            CounterMove(xInput, yInput, localVel);

            // An axis's input is dropped when local speed on that axis already exceeds maxSpeed in
            // the same direction, but kept when it pushes against the motion. With maxSpeed 5 and
            // localVel.x 6, xInput 1 becomes 0 while -1 stays.
            if (localVel.x > maxSpeed && xInput > 0) xInput = 0;
            if (localVel.x < -maxSpeed && xInput < 0) xInput = 0;
            if (localVel.z > maxSpeed && yInput > 0) yInput = 0;
            if (localVel.z < -maxSpeed && yInput < 0) yInput = 0;

            // Normalising stops diagonal input from pushing harder than a single axis.
            Vector3 calculatedVector = (orientation.transform.forward * yInput + orientation.transform.right * xInput).normalized;
            rb.AddForce(calculatedVector * moveSpeed * Time.deltaTime);
            rb.AddForce(calculatedVector * moveSpeed * Time.deltaTime);
        }
    }
    /// <summary>
    /// Brakes drift on each local axis whose speed passes threshold while input is absent or
    /// opposes the motion. The added force opposes that axis's velocity and scales with moveSpeed,
    /// drag and the speed itself.
    /// </summary>
    private void CounterMove(float x, float y, Vector3 localVel)
    {
        if ((Mathf.Abs(localVel.x) > threshold && x == 0) ||
            (localVel.x < -threshold && x > 0) || (localVel.x > threshold && x < 0))
        {
            rb.AddForce(moveSpeed * orientation.transform.right * Time.deltaTime * -localVel.x * drag);
        }
        if ((Mathf.Abs(localVel.z) > threshold && y == 0) ||
            (localVel.z < -threshold && y > 0) || (localVel.z > threshold && y < 0))
        {
            rb.AddForce(moveSpeed * orientation.transform.forward * Time.deltaTime * -localVel.z * drag);
        }
        // localVel is built from horizontal velocity only, and InverseTransformDirection keeps
        // length, so this compares horizontal speed. A horizontal velocity of (6, 8) with maxSpeed
        // 5 becomes (3, 4), with vertical velocity untouched.
        if (localVel.magnitude > maxSpeed)
        {
            float prevY = rb.velocity.y;
            Vector3 moveVel = new Vector3(rb.velocity.x, 0, rb.velocity.z).normalized * maxSpeed;
            rb.velocity = new Vector3(moveVel.x, prevY, moveVel.z);
        }
    }
    private void Gravity()
    {
        rb.AddForce(Vector3.down * gravity);
    }
    private void Jump()
    {
        // Zeroing y after queuing the impulse discards any fall speed. The velocity change is
        // applied in the next simulation step, so takeoff vertical speed equals jumpForce.
        rb.AddForce(Vector3.up * jumpForce, ForceMode.VelocityChange);
        rb.velocity = new Vector3(rb.velocity.x, 0f, rb.velocity.z);
        graphics.UpdateJumpAnim(true);
        isJumping = true;
    }
    /// <summary>
    /// Drains stamina while sprinting outside PreRound and restores it at the same rate otherwise,
    /// clamped to 0..1. With staminaDrainRate 0.5, a full bar lasts two seconds of sprinting. At
    /// zero the player is fatigued, which makes isSprinting false. The next step regenerates
    /// stamina and clears isFatigued once stamina is above zero.
    /// </summary>
    private void ManageStamina()
    {
        if (isSprinting && clientPlayer.roundState != RoundState.PreRound)
        {
            stamina -= Time.deltaTime * staminaDrainRate;
        }
        else if (stamina < 1)
        {
            stamina += Time.deltaTime * staminaDrainRate;
        }
        stamina = Mathf.Clamp(stamina, 0, 1);

        if (stamina == 0)
        {
            isFatigued = true;
            maxSpeed = Mathf.Lerp(maxSpeed, maxWalkingSpeed, Time.deltaTime * sprintAcceleration);
            stamina = 0;
        }
        else if (stamina >= 0)
        {
            isFatigued = false;
        }
    }
    private void ManageAnimate()
    {
        Vector3 localVelocity = orientation.InverseTransformDirection(rb.velocity);

        // Each axis is clamped to -1..1 for the blend parameters, so a forward speed of 4 animates
        // the same as 1.
        float velocityX = Mathf.Clamp(localVelocity.x, -1.0f, 1.0f);
        float velocityZ = Mathf.Clamp(localVelocity.z, -1.0f, 1.0f);
        graphics.UpdateWalkingAnim(velocityX, velocityZ);
    }
    private void DefuseManager()
    {
        // Any collider on the bomb layers within 2.5 units counts as in range.
        if (Physics.CheckSphere(transform.position, 2.5f, bomb))
        {
            PlayerUI.Singleton.defusePrompt.enabled = true;

            if (Input.GetKey(KeyCode.E) && ClientPlayer.localPlayer.roundState == RoundState.InGame)
            {
                ClientPlayer.localPlayer.controller.freeze = true;

                if (clientPlayer.hasDefuseKit)
                {
                    // A defuse kit doubles the rate: 10 seconds of holding E without one, 5 with
                    // it.
                    defuseTime += Time.deltaTime * 2;
                }
                else
                {
                    defuseTime += Time.deltaTime;
                }
                PlayerUI.Singleton.bombProgress.fillAmount = defuseTime / 10;

                // Progress is reset and the player unfrozen before the defuse request is sent; the
                // request carries this player's team.
                if (defuseTime >= 10)
                {
                    defuseTime = 0;
                    PlayerUI.Singleton.bombProgress.fillAmount = 0;
                    ClientPlayer.localPlayer.controller.freeze = false;

                    Message message = Message.Create(MessageSendMode.reliable, (ushort)ClientToServerId.defuseBomb, 15);
                    message.Add(clientPlayer.Team);
                    NetworkManager.Singleton.Client.Send(message);
                }
            }
            else
            {
                // Releasing E or leaving range discards all progress.
                StopDefuse();
            }
        }
        else
        {
            StopDefuse();
        }

    }
    private void StopDefuse()
    {
        defuseTime = 0;
        PlayerUI.Singleton.bombProgress.fillAmount = 0;
        freeze = false;
    }
    /// <summary>
    /// Plays a step sound at most every 0.3 seconds while the player moves on the ground outside
    /// PreRound, then starts a new copy of itself. Random.Range on ints excludes the upper bound,
    /// so indices 0 to 4 are used and footsteps needs at least five clips.
    /// </summary>
    private System.Collections.IEnumerator ManageFootsteps()
    {
        yield return new WaitForSeconds(.3f);

        if (isMoving && isGrounded && clientPlayer.roundState != RoundState.PreRound)
        {
            GetComponent<AudioSource>().PlayOneShot(footsteps[Random.Range(0, 5)], 0.2f);
        }
        StartCoroutine(ManageFootsteps());
    }
    private void OnDrawGizmos()
    {
        Gizmos.color = isGrounded ? Color.green : Color.red;
        Gizmos.DrawWireSphere(groundCheck.position, groundDistance);
    }
    private void SendPosition()
    {
        // Sent unreliably each physics step, carrying position, aim direction from
        // recoilTransform, and a point 1000 units along that aim.
        Message message = Message.Create(MessageSendMode.unreliable, (ushort)ClientToServerId.playerOffset, 15);
        message.Add(transform.position);
        message.Add(recoilTransform.forward);
        message.Add(recoilTransform.position + recoilTransform.forward * 1000);
        NetworkManager.Singleton.Client.Send(message);
    }
}
