/// <summary>
/// Also the index of each weapon in WeaponManager's and WeaponSwitcher's lists.
/// </summary>
public enum WeaponType
{
    AssaultRifle,
    Revolver,
    Sniper,
    Shotgun,
    GrenadeLauncher,
    Bomb
}
