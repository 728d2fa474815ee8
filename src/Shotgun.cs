/*
 * Fires five pellets per trigger pull, each with its own random offset that shifts both its spawn
 * point and its raycast direction. Local shots aim every pellet at the crosshair and raycast each
 * one, so a player struck by several pellets gets one hit message per pellet. Replays of other
 * players' shots aim pellets at the given target and skip raycasting entirely.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using RiptideNetworking;

public class Shotgun : MonoBehaviour, Weapon
{
    [SerializeField] private Transform tip;
    [SerializeField] private WeaponData data;

    public GameObject Mesh => gameObject;
    public Transform Tip => tip;
    public WeaponData Data => data;
    public bool isBought { get; set; }
    private Transform cam;

    public int ammoInClip { get; set; }

    private void Start()
    {
        ammoInClip = data.clipAmmoCount;
        try
        {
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
        List<float> randomOffsets = new();
        for(int i = 0; i < 5; i++)
        {
            // Integer Random.Range returns -100 to 99; dividing by 9999 and multiplying by 9 gives
            // roughly -0.09 to 0.089, so 50 becomes about 0.045.
            randomOffsets.Add((Random.Range(-100, 100) / 9999f) * 9);
            // The offset is applied along tip.right + tip.up together, so each pellet shifts
            // diagonally rather than on independent x and y amounts.
            GameObject bullet = Instantiate(Data.bullet, tip.position + (tip.right + tip.up) * randomOffsets[i], Quaternion.identity);

            if (targetPos == null)
            {
                Vector3 worldTarget = cam.position + cam.forward * 1000f;
                bullet.transform.forward = (worldTarget - tip.position).normalized;
            }
            else
            {
                bullet.transform.forward = ((Vector3)targetPos - tip.position).normalized;
            }
            // Replays stop here, before any raycast, because cam may be null on a non-local copy
            // and only the shooter's client reports hits.
            if(targetPos != null)
            {
                continue;
            }
            if (Physics.Raycast(cam.position, cam.forward + (tip.right + tip.up) * randomOffsets[i], out RaycastHit hit, data.range))
               if (hit.transform.TryGetComponent<ClientPlayer>(out var player))
            {
               if (hit.transform.InverseTransformPoint(hit.point).y > 1.1)
                {
                    WeaponManager.SendPlayerHit(player.id, Data.damage, true);
                    WeaponManager.Singleton.PlayHeadshotPlayer();
                }
                else
                {
                    WeaponManager.SendPlayerHit(player.id, Data.damage, false);
                    WeaponManager.Singleton.PlayHitPlayer();
                
                }
                PlayerUI.Singleton.StartCoroutine(PlayerUI.Singleton.HitMarker());
            }
        }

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
