/*
 * Handles planting the bomb for the local player. Each Shoot call counts only within
 * acceptablePlantDistance of either site while grounded; it freezes the controller and adds
 * 1/Data.fireRate to bombProgress. Every frame, BombManager resets progress and unfreezes the
 * player as soon as the left mouse button is up. When progress reaches plantTime, the weapon is
 * unbought and the plant UI is cleared. The bomb's position is then sent to the server, and
 * WeaponManager removes the bomb.
 */
using DG.Tweening;
using RiptideNetworking;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Bomb : MonoBehaviour, Weapon
{
    [SerializeField] private Transform tip;
    [SerializeField] private WeaponData data;
    [SerializeField] private ClientPlayer clientPlayer;

    private Transform cam;
    private PlayerGraphics graphics;
    private float bombProgress;
    /// <summary>
    /// Progress is compared against this value; with fireRate 10, thirty accepted Shoot calls reach
    /// 3.
    /// </summary>
    private float plantTime = 3f;
    private bool planted;
    private bool isLocal;

    public GameObject Mesh => gameObject;
    public Transform Tip => tip;
    public WeaponData Data => data;
    public bool isBought { get; set; }
    public int ammoInClip { get; set; }
    private void Start()
    {
        isLocal = clientPlayer.isLocalPlayer;
        if (isLocal)
        {
            graphics = ClientPlayer.localPlayer.GetComponent<PlayerGraphics>();
        }
    }
    public void Shoot(Vector3? targetPos = null)
    {
        // Remote copies never plant; isLocal is cached from clientPlayer in Start.
        if (!isLocal) return;

        if ((ClientPlayer.localPlayer.transform.position - ServerEnvironment.Singleton.site1.position).magnitude <
        ServerEnvironment.Singleton.acceptablePlantDistance ||
        (ClientPlayer.localPlayer.transform.position - ServerEnvironment.Singleton.site2.position).magnitude <
        ServerEnvironment.Singleton.acceptablePlantDistance)
        {
            // Off the ground the call returns before both the progress step and the completion
            // check.
            if (!ClientPlayer.localPlayer.controller.isGrounded) return;
            ClientPlayer.localPlayer.controller.freeze = true;
            bombProgress += 1f / Data.fireRate;
        }

        // Outside both site radii no progress is added, but earlier progress is still checked
        // here.
        if (bombProgress >= plantTime)
        {
            isBought = false;
            StoppedPlant();
            SendBombPlaced();
            WeaponManager.Singleton.RemoveBomb();
        }
    }

    public void SpawnParticle()
    {

    }
    public IEnumerator Reload()
    {
        WeaponManager.Singleton.isReloading = true;
        transform.DOKill(true);
        transform.DOLocalRotate(new Vector3(-360, 0, 0), data.reloadTime, RotateMode.Fast).SetEase(Ease.InOutSine).SetRelative();
        yield return new WaitForSeconds(data.reloadTime);
        ammoInClip = data.clipAmmoCount;
        WeaponManager.Singleton.isReloading = false;
    }
    private void Update()
    {
        BombManager();
    }
    private void BombManager()
    {
        if (!isLocal) return;

        ammoInClip = 10000;
        if (Input.GetKey(KeyCode.Mouse0))
        {
            // Holding the button only refreshes the fill; progress itself grows in Shoot.
            PlayerUI.Singleton.bombProgress.fillAmount = bombProgress / plantTime;
        }
        else
        {
            // Releasing cancels the plant. The player is unfrozen and progress drops to zero, so a
            // partial plant is lost.
            ClientPlayer.localPlayer.controller.freeze = false;
            bombProgress = 0;
            PlayerUI.Singleton.bombProgress.fillAmount = 0;
        }
    }
    private void StoppedPlant()
    {
        planted = true;
        ClientPlayer.localPlayer.bombPlanted = true;
        ClientPlayer.localPlayer.controller.freeze = false;
        bombProgress = 0;
        PlayerUI.Singleton.bombProgress.fillAmount = 0;
    }
    private void SendBombPlaced()
    {
        // Sent reliably, carrying only the bomb's world position.
        Message message = Message.Create(MessageSendMode.reliable, (ushort)ClientToServerId.bombPlanted, 15);
        message.Add(transform.position);
        NetworkManager.Singleton.Client.Send(message);
    }
}
