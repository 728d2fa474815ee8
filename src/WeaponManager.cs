/*
 * Runs the local player's weapons: it builds the weapon list from scene objects, tracks which are
 * bought and which is held, and each frame handles switching, scoping, reloading and firing.
 * Firing is gated by fire rate, round state and clip ammo; then the weapon's own Shoot runs and
 * shot, switch and hit events go out as Riptide messages. List indices double as WeaponType
 * values, so weaponGameObjects must follow that enum's order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using RiptideNetworking;
using DG.Tweening;


public partial class WeaponManager : MonoBehaviour
{
    public static WeaponManager Singleton;
    public int currentWeapon {get; set;}

    [SerializeField] private GameObject[] weaponGameObjects;
    [SerializeField] private WeaponAnimation weaponAnimation;

    public List<Weapon> weapons = new List<Weapon>();
    [HideInInspector] public List<Weapon> boughtWeapons = new List<Weapon>();

    public LayerMask playerMask;
    public static Transform Cam;

    bool canShoot
    {
        // At fireRate 4 the gap must exceed 0.25 s; a fireRate of 0 makes the limit infinite, so
        // that weapon never fires.
        get => Time.time - timeOfLastShot > 1 / weapons[currentWeapon].Data.fireRate;
    }

    private void Awake()
    {
        if (Singleton)
        {
            // Destroy(this) removes only this duplicate component, leaving its GameObject and the
            // first instance in place.
            Destroy(this);
            return;
        }

        Singleton = this;
    }

    /// <summary>
    /// Resets every weapon to unbought with a full clip, then grants the revolver if nothing is
    /// bought. The bomb is removed first and re-added only for the bomb holder, so it ends up in
    /// the list just when the local player holds it.
    /// </summary>
    public void Init()
    {
        foreach (var weapon in weapons)
        {
            weapon.isBought = false;
            weapon.ammoInClip = weapon.Data.clipAmmoCount;
        }

        if(boughtWeapons.Count == 0)
        {
            boughtWeapons.Add(weapons[(int)WeaponType.Revolver]);
            boughtWeapons[boughtWeapons.Count - 1].isBought = true;
            SwitchWeapon(boughtWeapons[0].Data.type);
        }

        if (boughtWeapons.Contains(weapons[(int)WeaponType.Bomb]))
        {
            RemoveBomb();
        }

        if (ClientPlayer.localPlayer.isBombHolder)
        {
            GiveBomb();
        }
    }

    private void Start()
    {
        Cam = Camera.main.transform;

        // weapons must be filled before Init, which indexes it by WeaponType; every mesh starts
        // hidden until SwitchWeapon shows one.
        foreach (var weaponGameObject in weaponGameObjects)
        {
            var weapon = weaponGameObject.GetComponent<Weapon>();
            weapons.Add(weapon);

            weaponGameObject.SetActive(false);
        }

        Init();
    }

    float timeOfLastShot;

    private void Update()
    {
        if (ClientPlayer.localPlayer.isDead)
        {
            // Emptying the list while dead makes the next Init hand out the revolver again.
            if(boughtWeapons.Count != 0)
            {
                boughtWeapons = new List<Weapon>();
            }

            if (Cam.GetComponent<Camera>().fieldOfView != 90f)
            {
                DisableSniper();
            }
            return;
        }

        
        // Switching and scoping run before the reload check so the player can change weapons
        // mid-reload, which cancels the spin tween.
        SwitchManager();
        SniperManager();
        if (isReloading)
            return;


        if (Input.GetKeyDown(KeyCode.R) && currentWeapon != (int)WeaponType.Bomb) 
        {
            (weapons[currentWeapon] as MonoBehaviour).StartCoroutine(weapons[currentWeapon].Reload());
            GetComponent<AudioSource>().PlayOneShot(reload);
        }
        if (Input.GetKey(KeyCode.Mouse0))
        {
            if (canShoot)
            {
                if (ClientPlayer.localPlayer.roundState == RoundState.InGame)
                {
                    var weaponData = weapons[currentWeapon].Data;

                    // An empty clip shows a message and returns without setting timeOfLastShot, so
                    // the check repeats every frame the button is held.
                    if(weapons[currentWeapon].ammoInClip <= 0)
                    {
                        VisualMessageManager.DisplayVisualMessage("Mag Empty", 2);
                        return;
                    }

                    Shoot();

                    timeOfLastShot = Time.time;

                    // Moving is checked first, so a moving airborne player gets 1.5x recoil and
                    // only a stationary airborne one gets 3x; the duration equals one shot
                    // interval.
                    if (ClientPlayer.localPlayer.controller.isMoving)
                    {
                        weaponAnimation.Recoil(1 / weaponData.fireRate, weaponData.recoilAmount * 1.5f);
                    }
                    else if (!ClientPlayer.localPlayer.controller.isGrounded)
                    {
                        weaponAnimation.Recoil(1 / weaponData.fireRate, weaponData.recoilAmount * 3);
                    }
                    else
                    {
                        weaponAnimation.Recoil(1 / weaponData.fireRate, weaponData.recoilAmount);
                    }
                }
            }
        }
     }

    private void Shoot()
    {
        weapons[currentWeapon].ammoInClip--;

        weapons[currentWeapon].Shoot();

        SendShot();
    }

    public void BuyWeapon(int gunType)
    {
        boughtWeapons.Add(weapons[gunType]);
        boughtWeapons[boughtWeapons.Count - 1].isBought = true;
    }

    private void SwitchManager()
    {
        for (int i = 0; i < boughtWeapons.Count; i++)
        {
            // Key 1 selects the first bought weapon, key 2 the second, and so on, in purchase
            // order.
            if(Input.GetKeyDown((i + 1).ToString()))
            {
                if(isReloading)
                {
                    (weapons[currentWeapon] as MonoBehaviour).transform.DOKill(true);
                    isReloading = false;
                }
                
                SwitchWeapon(boughtWeapons[i].Data.type);
            }
        }
    }

    public void SwitchWeapon(WeaponType weaponType)
    {
        for (int i = 0; i < weapons.Count; i++)
        {
            // Each weapon with a matching type sends a switch message with its index, and the last
            // match becomes currentWeapon.
            if (weapons[i].Data.type == weaponType)
            {
                currentWeapon = i;
                weapons[i].Mesh.SetActive(true);
                SendSwitchWeapon(i);
            }
            else
            {
                weapons[i].Mesh.SetActive(false);
            }
        }
    }

    public void GiveBomb()
    {
        boughtWeapons.Add(weapons[(int)WeaponType.Bomb]);
        boughtWeapons[boughtWeapons.Count - 1].isBought = true;
    }

    public void RemoveBomb()
    {
        boughtWeapons.Remove(weapons[(int)WeaponType.Bomb]);
        weapons[(int)WeaponType.Bomb].isBought = false;
        // After removal the player falls back to the first bought weapon; this throws if the list
        // is empty.
        Singleton.SwitchWeapon(Singleton.boughtWeapons[0].Data.type);
    }

    private void SniperManager()
    {
        // Any frame without the sniper held, the right button down and no reload runs
        // DisableSniper, so the unscoped state is reapplied continually.
        if (currentWeapon == (int)WeaponType.Sniper && Input.GetKey(KeyCode.Mouse1) && isReloading == false)
        {
            EnableSniper();
        }
        else
        {
            DisableSniper();
        }   
    }

    public bool isReloading;

    void EnableSniper()
    {
        (weapons[currentWeapon] as Sniper).isScoped = true;
        PlayerUI.Singleton.EnableScope();
        Cam.GetComponent<Camera>().fieldOfView = 30f;
        ClientPlayer.localPlayer.controller.cam.GetComponent<CameraController>().scoped = true;
        weapons[currentWeapon].Mesh.transform.GetChild(0).gameObject.SetActive(false);
    }
    void DisableSniper()
    {
        if (currentWeapon == (int)WeaponType.Sniper)
        {
            (weapons[currentWeapon] as Sniper).isScoped = false;
        }
            PlayerUI.Singleton.DisableScope();
        Cam.GetComponent<Camera>().fieldOfView = 120f;
        ClientPlayer.localPlayer.controller.cam.GetComponent<CameraController>().scoped = false;
        Cam.GetChild(0).GetComponent<Camera>().enabled = true;
        (weapons[currentWeapon]).Mesh.transform.GetChild(0).gameObject.SetActive(true);
    }

    public AudioClip reload;
    public AudioClip headShot;
    public AudioClip hit;

    public void PlayHitPlayer()
    {
        GetComponent<AudioSource>().PlayOneShot(hit);
    }
    public void PlayHeadshotPlayer()
    {
        GetComponent<AudioSource>().PlayOneShot(headShot);
    }

    public void SendSwitchWeapon(int weaponType)
    {
        {
            Message message = Message.Create(MessageSendMode.reliable, (ushort)ClientToServerId.sendSwitchWeapon);
            // The weapon's list index is sent, and receivers treat it as a WeaponType, so index
            // and enum order must agree.
            message.Add(weaponType);
            NetworkManager.Singleton.Client.Send(message);
        }
    }

    public void SendShot()
    {
        Message message = Message.Create(MessageSendMode.reliable, (ushort)ClientToServerId.sendShot);
        // Remote copies aim their replayed bullets at this point 1000 units ahead of the camera.
        message.Add(Cam.position + Cam.forward * 1000);
        NetworkManager.Singleton.Client.Send(message);
    }

    public static void SendPlayerHit(ushort playerHitId, float damage, bool headShot)
    {
        // Fields are written as id, damage, headshot flag and must be read back in that order.
        Message message = Message.Create(MessageSendMode.reliable, (ushort)ClientToServerId.sendPlayerHit);
        message.Add(playerHitId);
        message.Add(damage);
        message.Add(headShot);
        NetworkManager.Singleton.Client.Send(message);
    }
}
