/*
 * Button handlers that open external pages; Sellout also saves 1 under "Sellout" in PlayerPrefs
 * before opening its page.
 */
using UnityEngine;

public class link : MonoBehaviour
{
    public void Click()
    {
        Application.OpenURL("https://video.example/watch/trailer");
    }
    public void Discord()
    {
        Application.OpenURL("https://chat.example/invite/community");
    }
    public void Sellout()
    {
        PlayerPrefs.SetInt("Sellout", 1);
        Application.OpenURL("https://video.example/watch/sponsor");
    }
}
