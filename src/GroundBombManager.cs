/*
 * A client-side ground bomb that plays the buzzer when it spawns. It shrinks away once the local
 * round leaves InGame, or explodes when the server sends bombExploded. The static Singleton keeps
 * only one instance, and both exit paths clear it.
 */
using RiptideNetworking;
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class GroundBombManager : MonoBehaviour
{
    public static GroundBombManager Singleton;

    [SerializeField] GameObject explosion;
    [SerializeField] AudioClip explosionSound;

    bool alive = true;

    private void Awake() {
        if(Singleton)
        {
            Destroy(gameObject);
            return;
        }

        Singleton = this;

        NetworkManager.Singleton.AS.PlayOneShot(NetworkManager.Singleton.buzzer, 0.2f);
    }

    private void Update() {
        // The alive flag lets the shrink coroutine start only once, even though Update keeps
        // running during the one-second animation.
        if(ClientPlayer.localPlayer.roundState != RoundState.InGame) {
            if(alive)
                StartCoroutine(AnimateOut());
        }
    }

    IEnumerator AnimateOut() {
        alive = false;
        transform.DOScale(Vector3.zero, 1f).SetEase(Ease.InBack);
        yield return new WaitForSeconds(1f);
        Destroy(gameObject);
        Singleton = null;
    }

    public void Explode() {
        AudioSource.PlayClipAtPoint(explosionSound, transform.position);
        Instantiate(explosion, transform.position, Quaternion.identity);
        Destroy(gameObject);
        Singleton = null;
    }

    [MessageHandler((ushort)ServerToClientId.bombExploded)]
	private static void ReceiveExplodeBomb(Message message) {
		Singleton.Explode();
	}
}
