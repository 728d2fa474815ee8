/*
 * A lobby and pause menu that shows or hides its child objects and offers a start-game button to
 * the host before the game starts. Awake hides the button and the whole object, and
 * EnablePauseMenu decides whether the button is visible each time the menu opens.
 */
using UnityEngine;
using UnityEngine.UI;

public class LobbyMenu : MonoBehaviour
{
    public static LobbyMenu Singleton;

    public Button startGameBtn;

    private void Awake() {
        if(Singleton)
        {
            Destroy(this);
            return;
        }

        Singleton = this;

        startGameBtn.gameObject.SetActive(false);

        gameObject.SetActive(false);
    }

    public void DisablePauseMenu() {
        foreach (Transform child in transform) {
            child.gameObject.SetActive(false);
        }
    }

    public void EnablePauseMenu() {
        foreach (Transform child in transform) {
            child.gameObject.SetActive(true);
        }

        if(ClientPlayer.localPlayer.isServerHost && GameStateManager.currentState == GameState.NotStarted) {
            startGameBtn.gameObject.SetActive(true);
        }
        else {
            startGameBtn.gameObject.SetActive(false);
        }
    }

    public void OnStartGameClicked() {
        bool success = GameStateManager.Singleton.SendStartNewGame();

        // On failure the button stays visible so the host can try again.
        if (success) {
            startGameBtn.gameObject.SetActive(false);
        }
    }

    public void EnableStartGameButton() {
        startGameBtn.gameObject.SetActive(true);
    }
}
