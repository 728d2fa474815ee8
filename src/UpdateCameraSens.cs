/*
 * Applies and stores the sensitivity under "Sens", but only once a local player exists.
 */
using UnityEngine;

public class UpdateCameraSens : MonoBehaviour
{
    public void UpdateSens(float val)
    {
        if (ClientPlayer.localPlayer == null)
            return;

        CameraController.sensMultiplier = val;
        PlayerPrefs.SetFloat("Sens", val);
    }
}
