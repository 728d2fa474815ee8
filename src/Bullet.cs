/*
 * Runs a launched grenade projectile. Start gives it an instant velocity of 30 along its local up
 * axis. On its first collision, only the client whose id matches playerShotID finds players within
 * 5 units and reports a hit on each. Every client then plays the explosion sound, spawns the
 * effect and destroys the projectile.
 */
using UnityEngine;

public class Bullet : MonoBehaviour
{
    public ushort playerShotID;
    public WeaponData grenadeData;
    public GameObject explosion;
    public AudioClip explosionSound;
    private Rigidbody rb;

    private void Start()
    {
        rb = GetComponent<Rigidbody>();

        // VelocityChange ignores mass, so every projectile leaves at the same speed whatever its
        // Rigidbody mass.
        rb.AddForce(transform.up.normalized * 30, ForceMode.VelocityChange);
    }

    private void OnCollisionEnter(Collision col)
    {
        // The hit report is sent only from the thrower's client, so other clients that see the
        // same collision send nothing.
        if (playerShotID == NetworkManager.Singleton.Client.Id)
        {
            Collider[] colliders = Physics.OverlapSphere(transform.position, 5f, WeaponManager.Singleton.playerMask);
            foreach (var c in colliders)
            {
                if (c.transform.TryGetComponent(out ClientPlayer player))
                {
                    WeaponManager.SendPlayerHit(player.id, grenadeData.damage, false);
                    WeaponManager.Singleton.PlayHeadshotPlayer();
                    PlayerUI.Singleton.StartCoroutine(PlayerUI.Singleton.HitMarker());
                }
            }
        }

        AudioSource.PlayClipAtPoint(explosionSound, transform.position);
        Instantiate(explosion, transform.position, Quaternion.identity);

        Destroy(gameObject);
    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(transform.position, 6f);
    }
}
