/*
 * Restores the mixer's "Vol" level from saved prefs and shows that level on a slider.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

public class ApplyVolume: MonoBehaviour
{
    [SerializeField] private AudioMixer mixer;

    private void Awake()
    {
        // A saved 0 counts as unset and gives 10.
        if (PlayerPrefs.GetFloat("Vol") != 0)
            mixer.SetFloat("Vol", PlayerPrefs.GetFloat("Vol"));
        else
            mixer.SetFloat("Vol", 10f);
    }

    private void OnEnable()
    {
        float volumeValue;
        mixer.GetFloat("Vol", out volumeValue);
        // Turns the mixer's decibels into a linear slider value: -20 dB gives 10^(-1) = 0.1, and 0
        // dB gives 1.
        GetComponent<Slider>().value = Mathf.Pow(10, volumeValue/ 20);
    }
}
