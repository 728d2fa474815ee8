/*
 * Mirrors another player's weapons on this client: server messages select which weapon object is
 * shown and replay shots toward a sent target point. Weapons are looked up by index, and
 * SwitchWeapon treats the WeaponType value as that index.
 */
using System.Collections.Generic;
using UnityEngine;
using RiptideNetworking;

public class WeaponSwitcher : MonoBehaviour
{
    [SerializeField] private GameObject[] weaponGameObjects;

    public List<Weapon> weapons = new List<Weapon>();

    private int currentWeapon;

    private void Start()
    {
        foreach (var weaponGameObject in weaponGameObjects)
        {
            var weapon = weaponGameObject.GetComponent<Weapon>();
            weapons.Add(weapon);
        }

        SwitchWeapon(WeaponType.AssaultRifle);
    }

    private void SwitchWeapon(WeaponType weaponType)
    {
        for (int i = 0; i < weaponGameObjects.Length; i++)
        {
            // Compares the index with the enum value, so weaponGameObjects must follow WeaponType
            // order.
            if (i == (int)weaponType)
            {
                weaponGameObjects[i].SetActive(true);
                currentWeapon = i;
            }
            else
            {
                weaponGameObjects[i].SetActive(false);
            }
        }
    }

    private void Shoot(Vector3 targetPos)
    {
        weapons[currentWeapon].Shoot(targetPos);
    }

    [MessageHandler((ushort)ServerToClientId.sendWeaponSwitch)]
    private static void ReceiveWeaponSwitch(Message message)
    {
        var playerId = message.GetUShort();
        var weaponType = (WeaponType)message.GetInt();

        ClientPlayer.List[playerId].GetComponent<WeaponSwitcher>().SwitchWeapon(weaponType);
    }

    [MessageHandler( (ushort)ServerToClientId.sendPlayerShot)]
    private static void ReceivePlayerShot(Message message)
    {
        var playerId = message.GetUShort();
        // The target point from the shooter's SendShot; passing it makes Shoot take its replay
        // branch, with no raycast or hit report.
        var playerPos = message.GetVector3();

        ClientPlayer.List[playerId].GetComponent<WeaponSwitcher>().Shoot(playerPos);
    }

}
