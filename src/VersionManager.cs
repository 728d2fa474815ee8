/*
 * Keeps one scene instance that compares the server's version string with the running build. On a
 * mismatch it shows its first child panel and writes both versions into the warning text, adding
 * which side is behind. It then leaves the session through NetworkUIManager.
 */
using UnityEngine;
using TMPro;

public class VersionManager : MonoBehaviour
{
    public static VersionManager Singleton;

    [SerializeField]
    private TMP_Text warningText;

    private void Awake()
    {
        if (Singleton)
        {
            Destroy(this);
            return;
        }
        Singleton = this;
    }

    public void CheckVersion(string latestVersion) { 
        if (Application.version == latestVersion) { return; }
        string[] sVersion = latestVersion.Split(".");
        string[] cVersion = Application.version.Split(".");
        transform.GetChild(0).gameObject.SetActive(true);
        warningText.text = "Your Version: " + Application.version + ".\n Server Version: " + 
            latestVersion + ". \n";

        // Compares the first three dot-separated parts as integers. For example, server 1.4.0
        // against client 1.3.9 decides at the second part and tells the client to update.
        for (int i = 0; i < 3; i++) {
            if (int.Parse(sVersion[i]) > int.Parse(cVersion[i])) {
                warningText.text += "You must update your game.";
                break;
            } else if (int.Parse(sVersion[i]) < int.Parse(cVersion[i])) {
                warningText.text += "The server must update their game.";
                break;
            }
        }
        NetworkUIManager.Singleton.LeaveClicked();

    }

    public void Disable() { transform.GetChild(0).gameObject.SetActive(false); }
}
