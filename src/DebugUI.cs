/*
 * Each frame, shows the networked player count with the stats panel fully visible, or hides the
 * panel when the flag is off.
 */
using TMPro;
using UnityEngine;

public class DebugUI : MonoBehaviour
{
    [SerializeField] bool displayDebugStats;
    [SerializeField] TMP_Text playerCount;
    [SerializeField] CanvasGroup canvasGroup;

    private void Update() {
        if(displayDebugStats) {
            playerCount.text = "Player Count: " + NetworkManager.playerCount.ToString();

            canvasGroup.alpha = 1;
        }
        else {
            canvasGroup.alpha = 0;
        }
    }
}
