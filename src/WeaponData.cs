/*
 * Asset holding one weapon's tunable settings, created from the Assets menu and read by the weapon
 * scripts and WeaponManager.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/WeaponData", order = 1)]
public class WeaponData : ScriptableObject
{
    public WeaponType type;

    public GameObject bullet;
    public GameObject particle;

    public float range;

    public float damage;
    /// <summary>
    /// Shots per second; WeaponManager waits 1/fireRate between shots.
    /// </summary>
    public float fireRate;
    public int clipAmmoCount;
    public int cost;
    public float recoilAmount;

    public float particleSize;

    public float reloadTime;

    public AudioClip sound;
}
