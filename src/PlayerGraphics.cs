/*
 * Keeps the player's animation, weapon sway, stamina bar and name tags in step with
 * PlayerController, and forwards animation state to the server. PlayerController calls
 * UpdateWalkingAnim each physics step and UpdateJumpAnim on jump and landing. Update handles the
 * per-frame work.
 */
using DG.Tweening;
using RiptideNetworking;
using UnityEngine;
using UnityEngine.UI;
using Obmelin.Client.Management;

[RequireComponent(typeof(PlayerController))]
public class PlayerGraphics : MonoBehaviour
{

    [SerializeField] private WeaponAnimation sway;
    public float plantAmount { get; set; }
    public Animator animator;
    private Slider sprintSlider;
    [SerializeField] private PlayerUI playerUI;
    private PlayerController controller;
    private ClientPlayer clientPlayer;
    private void Awake()
    {
        controller = GetComponent<PlayerController>();
        sprintSlider = playerUI.staminaBar;
        clientPlayer = GetComponent<ClientPlayer>();
    }
    public void RestartRound()
    {
        plantAmount = 0;
    }
    private void Update()
    {
        if (clientPlayer.roundState == RoundState.PreRound)
        {
            // In PreRound the blend parameters are also damped toward zero each frame over 0.1
            // seconds.
            animator.SetFloat("VelocityX", 0f, 0.1f, Time.deltaTime);
            animator.SetFloat("VelocityZ", 0f, 0.1f, Time.deltaTime);
        }

        UpdateStaminaBar();
        RotateNametags();
        AnimateWeapon();
    }
    public void AnimateWeapon()
    {
        // ManageSprint eases animator speed toward 1 when walking and 10 when sprinting, so 1.1
        // separates the two. Sway speed eases to 2 or 10 to match.
        if (animator.speed < 1.1f)
        {
            sway.speed = Mathf.Lerp(sway.speed, 2, Time.deltaTime * 10);
        }
        else
        {
            sway.speed = Mathf.Lerp(sway.speed, 10, Time.deltaTime * 10);
        }
    }
    public void RotateNametags()
    {
        foreach (NonLocalPlayer player in NonLocalPlayer.List.Values)
        {
            // Each remote player's name tag turns gradually, at rate 5, toward the direction from
            // that player to this one.
            player.usernameField.transform.forward = Vector3.Slerp(player.usernameField.transform.forward,
                                             (transform.position - player.transform.position).normalized,
                                             Time.deltaTime * 5);
        }
    }

    private void UpdateStaminaBar()
    {
        sprintSlider.value = controller.stamina;
    }
    public void UpdateWalkingAnim(float x, float z)
    {
        // The walking state is sent only on ticks flagged fifthTick, while the local animator is
        // updated on every call.
        if (GameManager.Instance.fifthTick)
        {
            SendWalkingAnim(x, z, animator.speed);
        }

        animator.SetFloat("VelocityX", x, 0.1f, Time.deltaTime);
        animator.SetFloat("VelocityZ", z, 0.1f, Time.deltaTime);
    }
    public void UpdateJumpAnim(bool state)
    {
        animator.SetBool("Jump", state);
        // Animator speed resets to 1 on both jump and landing, and ManageSprint eases it up again
        // from there.
        animator.speed = 1;
        SendJumpAnim(state);
    }
    private void SendWalkingAnim(float x, float z, float speed)
    {
        // Walking state is sent unreliably and repeats on later ticks, while jump changes go
        // reliably.
        Message message = Message.Create(MessageSendMode.unreliable, (ushort)ClientToServerId.playerWalkAnim, 15);
        message.Add(x);
        message.Add(z);
        message.Add(speed);
        NetworkManager.Singleton.Client.Send(message);


    }
    private void SendJumpAnim(bool state)
    {
        Message message = Message.Create(MessageSendMode.reliable, (ushort)ClientToServerId.playerJumpAnim, 15);
        message.Add(state);
        NetworkManager.Singleton.Client.Send(message);
    }
}
