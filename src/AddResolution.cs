/*
 * Keeps the screen resolution, a label and a slider in step with an index saved under the "Res"
 * key. On enable the saved index, 0 when none is stored, is put on the slider and applied.
 * ApplyResolution then sets the fullscreen resolution, the label and the saved index together.
 */
using UnityEngine;
using UnityEngine.UI;
public class AddResolution : MonoBehaviour
{
    [SerializeField] private TMPro.TMP_Text resolutionTxt;
    Slider slider;

    private void OnEnable()
    {
        slider = GetComponent<Slider>();
        slider.value = PlayerPrefs.GetInt("Res");
        ApplyResolution((int)slider.value);
    }


    public void ApplyResolution(float index)
    {
        // Only the exact values 0 to 3 match a case: 2 gives 2560x1440, while 1.5 or 4 changes and
        // saves nothing.
        switch (index)
        {
            case 0:
                //switch to fullscreen
                Screen.SetResolution(1280, 720, true);
                resolutionTxt.text = "1280x720";
                PlayerPrefs.SetInt("Res", 0);
                break;
            case 1:
                Screen.SetResolution(1920, 1080, true);
                resolutionTxt.text = "1920x1080";
                PlayerPrefs.SetInt("Res", 1);
                break;
            case 2:
                Screen.SetResolution(2560, 1440, true);
                resolutionTxt.text = "2560x1440";
                PlayerPrefs.SetInt("Res", 2);
                break;
            case 3:
                Screen.SetResolution(3840, 2160, true);
                resolutionTxt.text = "3840x2160";
                PlayerPrefs.SetInt("Res", 3);
                break;
        }
    }
}
