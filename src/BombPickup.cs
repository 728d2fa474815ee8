/*
 * Keeps one bomb pickup in the scene and hands the bomb over when an attacker touches it. A touch
 * marks the local player as bomb holder, gives the bomb weapon and asks the server to remove the
 * pickup. The server's destroyBombPickup reply then destroys whichever pickup Singleton refers to,
 * and does nothing when there is none.
 */
using UnityEngine;
using RiptideNetworking;
public class BombPickup : MonoBehaviour
{
    public static BombPickup Singleton;

    private void Awake()
    {
        // A second instance destroys itself and leaves Singleton unchanged.
        if (Singleton)
        {
            Destroy(gameObject);
            return;
        }

        Singleton = this;
    }

    /// <summary>
    /// A destroyed duplicate leaves Singleton to the live pickup.
    /// </summary>
    private void OnDestroy()
    {
        if (Singleton == this)
            Singleton = null;
    }

    private void OnCollisionEnter(Collision other)
    {
        if(other.transform.tag == "Player")
        {
            if (!other.transform.GetComponent<ClientPlayer>().isAttacker)
                return;

            ClientPlayer.localPlayer.isBombHolder = true;
            WeaponManager.Singleton.GiveBomb();
            Message msg = Message.Create(MessageSendMode.reliable, (ushort)ClientToServerId.destroyBombPickup);
            NetworkManager.Singleton.Client.Send(msg);
        }
    }

    [MessageHandler((ushort)ServerToClientId.destroyBombPickup)]
    private static void ReceiveDestroyBombPickup(Message message)
    {
        if (Singleton == null)
            return;

        Destroy(Singleton.gameObject);
    }
}
