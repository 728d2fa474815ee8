/*
 * Fires a grenade weapon: Shoot plays the sound, spawns the bullet prefab at the tip with its up
 * axis along the tip's forward, and adds a scaled muzzle particle. A local shot also tags the
 * bullet with the local player's id. Reload is a coroutine that spins the weapon and refills the
 * clip after reloadTime, holding WeaponManager's isReloading flag for that time.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class GrenadeLauncher : MonoBehaviour, Weapon
{
    [SerializeField] private Transform tip;
    [SerializeField] private WeaponData data;
    public GameObject Mesh => gameObject;
    public Transform Tip => tip;
    public WeaponData Data => data;
    public bool isBought { get; set; }

    public int ammoInClip { get; set; }

    private Transform cam;

    private void Start()
    {
        ammoInClip = data.clipAmmoCount;
        try
        {
            // Camera.main is null when no camera is tagged MainCamera, so this access throws; the
            // catch only logs and leaves cam null.
            cam = Camera.main.transform;
        }
        catch
        {
            Debug.Log("Not Local Player");
        }
    }

    public void Shoot(Vector3? targetPos = null)
    {
        GetComponent<AudioSource>().PlayOneShot(data.sound);

        GameObject bullet;
        // A null targetPos marks a shot by the local player; replays of other players' shots pass
        // a target and get no shooter id.
        if (targetPos == null)
        {
            bullet = Instantiate(Data.bullet, tip.position, Quaternion.identity);
            bullet.GetComponent<Bullet>().playerShotID = ClientPlayer.localPlayer.id;
        }
        else
        {
            bullet = Instantiate(Data.bullet, tip.position, Quaternion.identity);
        }
        bullet.transform.up = tip.forward;

        SpawnParticle();
    }

    public System.Collections.IEnumerator Reload()
    {
        WeaponManager.Singleton.isReloading = true;
        transform.DOKill(true);
        transform.DOLocalRotate(new Vector3(-360, 0, 0), data.reloadTime, RotateMode.Fast).SetRelative().SetEase(Ease.InOutSine);
        yield return new WaitForSeconds(data.reloadTime);
        ammoInClip = data.clipAmmoCount;
        WeaponManager.Singleton.isReloading = false;
    }

    public void SpawnParticle()
    {
        var particle = Instantiate(Data.particle, tip.position, Quaternion.identity);
        particle.transform.localScale *= data.particleSize;
        particle.transform.GetChild(0).localScale *= data.particleSize;
    }
}
