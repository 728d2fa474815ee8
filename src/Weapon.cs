using System.Collections;
using UnityEngine;

/// <summary>
/// What WeaponManager and WeaponSwitcher need of each gun and of the bomb.
/// </summary>
public interface Weapon
{
    GameObject Mesh { get; }
    Transform Tip { get; }
    WeaponData Data { get; }
    bool isBought { get; set; }
    int ammoInClip { get; set; }

    void Shoot(Vector3? targetPos = null);
    IEnumerator Reload();
    void SpawnParticle();
}
