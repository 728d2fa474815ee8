/*
 * Fires, reloads and shows muzzle effects for a hitscan rifle. With no target, Shoot aims from the
 * main camera, raycasts for a hit and reports it through WeaponManager. With a target, Shoot only
 * points the bullet visual there. Reload runs as a coroutine and keeps
 * WeaponManager.Singleton.isReloading true for data.reloadTime before refilling the clip.
 */
using DG.Tweening;
using RiptideNetworking;
using System.Collections;
using UnityEngine;

public class AssaultRifle : MonoBehaviour, Weapon
{
    [SerializeField] private Transform tip;
    [SerializeField] private WeaponData data;

    private Transform cam;

    public GameObject Mesh => gameObject;
    public Transform Tip => tip;
    public WeaponData Data => data;
    public bool isBought { get; set; }
    public int ammoInClip { get; set; }
    private void Start()
    {
        ammoInClip = data.clipAmmoCount;

        // Camera.main is null when no camera is tagged MainCamera, so reading its transform
        // throws; the exception is only logged and cam stays unset.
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

        GameObject bullet = Instantiate(Data.bullet, tip.position, Quaternion.identity);
        if (targetPos == null)
        {
            // The bullet visual aims at a point 1000 units along the camera's view, so it heads
            // toward the crosshair. Hit detection is separate and uses the camera ray, limited to
            // data.range.
            Vector3 worldTarget = cam.position + cam.forward * 1000;
            bullet.transform.forward = (worldTarget - tip.position).normalized;
            if (Physics.Raycast(cam.position, cam.forward, out RaycastHit hit, data.range))
                if (hit.transform.TryGetComponent(out ClientPlayer player))
                {
                    // The hit point is taken into the hit transform's local space. A local height
                    // above 1.1 is sent as a headshot and anything lower as a body hit, both with
                    // the same Data.damage.
                    if (( hit.transform.InverseTransformPoint(hit.point)).y > 1.1)
                    {
                        WeaponManager.SendPlayerHit(player.id, Data.damage, true);
                        WeaponManager.Singleton.PlayHeadshotPlayer();
                    }
                    else
                    {
                        WeaponManager.SendPlayerHit(player.id, Data.damage, false);
                        WeaponManager.Singleton.PlayHitPlayer();
                    }

                    {
                        // The marker coroutine runs on PlayerUI's object, so it does not depend on
                        // this weapon staying active.
                        PlayerUI.Singleton.StartCoroutine(PlayerUI.Singleton.HitMarker());
                    }
                }
        }
        else
        {
            // Given a target, no raycast or hit message happens; only the bullet's direction is
            // set.
            bullet.transform.forward = (targetPos.Value - tip.position).normalized;
        }

        SpawnParticle();
    }


    public IEnumerator Reload()
    {
        WeaponManager.Singleton.isReloading = true;
        transform.DOKill(true);
        // A relative turn of -360 degrees on x over reloadTime is purely visual. Any tween
        // still running is completed first.
        transform.DOLocalRotate(new Vector3(-360, 0, 0), data.reloadTime, RotateMode.Fast).SetEase(Ease.InOutSine).SetRelative();
        yield return new WaitForSeconds(data.reloadTime);
        ammoInClip = data.clipAmmoCount;
        WeaponManager.Singleton.isReloading = false;
    }
    public void SpawnParticle()
    {
        // The root and its first child are both scaled, so the particle prefab needs at least one
        // child. With particleSize 2, each scale doubles.
        GameObject particle = Instantiate(Data.particle, tip.position, Quaternion.identity);
        particle.transform.localScale *= data.particleSize;
        particle.transform.GetChild(0).localScale *= data.particleSize;
    }
}
