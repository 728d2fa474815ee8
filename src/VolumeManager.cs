/*
 * Keeps one scene instance that stores a slider volume and applies it to the mixer.
 */
using UnityEngine;
using UnityEngine.Audio;

public class VolumeManager : MonoBehaviour
{
    public static VolumeManager Singleton;

    public AudioMixer mixer;

    private void Awake() {
        if (Singleton) {
            Destroy(this);
            return;
        }
        Singleton = this;
    }

    public void SetLevel(float sliderValue) {
        // 20·log10 maps a linear 0.1 to -20 dB and 1 to 0 dB, and a slider value of 0 gives
        // negative infinity.
        PlayerPrefs.SetFloat("Vol", Mathf.Log10(sliderValue) * 20);
        mixer.SetFloat("Vol", Mathf.Log10(sliderValue) * 20);
    }

}
