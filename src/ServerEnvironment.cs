/*
 * Holds map data (team spawn points, two bomb sites and a 30-unit plant distance) and spawns
 * objects when the server reports a planted bomb or a bomb pickup. The static handlers reach the
 * prefabs through Singleton and parent the spawned objects under the network manager's server
 * objects transform.
 */
using System.Collections.Generic;
using RiptideNetworking;
using UnityEngine;

public class ServerEnvironment : MonoBehaviour
{
    public static ServerEnvironment Singleton;

    public List<Transform> team1SpawnPoints = new List<Transform>();
    public List<Transform> team2SpawnPoints = new List<Transform>();
    public Transform site1;
    public Transform site2;

    public float acceptablePlantDistance { get; set; } = 30f;

    [SerializeField] GameObject groundBomb;
    [SerializeField] GameObject bombPickup;

    private void Awake() {
        if(Singleton)
        {
            Destroy(this);
            return;
        }

        Singleton = this;
    }

    [MessageHandler((ushort)ServerToClientId.bombPlanted)]
	private static void ReceiveBombPlanted(Message message) {
		Vector3 plantPos = message.GetVector3();
        // The bomb sits 1.5 units below the received position, so a plant at y = 10 appears at y =
        // 8.5.
        Instantiate(Singleton.groundBomb, plantPos + Vector3.down * 1.5f, Quaternion.identity, NetworkManager.Singleton.serverObjectsTransform);
        // Planting restarts the shared countdown at the defuse time.
        NetworkManager.timerValue = CONSTANTS.defuseTime;
	}

    [MessageHandler((ushort)ServerToClientId.spawnBombPickup)]
	private static void ReceiveSpawnBombPickup(Message message) {
        Vector3 location = message.GetVector3();
        Instantiate(Singleton.bombPickup, location, Quaternion.identity, NetworkManager.Singleton.serverObjectsTransform);
	}
}
