/*
 * Puts the application version into this object's TMP text on Awake.
 */
using TMPro;
using UnityEngine;

public class SetVersionText : MonoBehaviour
{
    private void Awake() {
        GetComponent<TMP_Text>().text = Application.version;
    }
}
