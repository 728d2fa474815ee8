/*
 * Sets the attached slider from the saved "Sens" value, or to 0.5 when that value is zero or
 * unsaved, but only while a local player exists.
 */
using UnityEngine;
using UnityEngine.UI;
public class ApplySens : MonoBehaviour
{
    private void OnEnable()
    {
        if (ClientPlayer.localPlayer == null)
            return;

        if (PlayerPrefs.GetFloat("Sens") != 0)
            GetComponent<Slider>().value = PlayerPrefs.GetFloat("Sens");
        else
            GetComponent<Slider>().value = 0.5f;
    }
}
