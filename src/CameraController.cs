/*
 * Drives the first-person camera: it eases toward a head target, turns with the mouse, and toggles
 * between a locked cursor and the pause menu. While the local player is dead, it instead enables a
 * Cinemachine free-look rig that follows a chosen living player, and the mouse buttons step
 * through ClientPlayer.List. Both modes set the spectator and first-person objects every frame in
 * LateUpdate. It reads ClientPlayer.localPlayer and LobbyMenu.Singleton, so both must exist while
 * it runs.
 */
using System;
using System.Linq;
using UnityEngine;
using Cinemachine;

public class CameraController : MonoBehaviour
{
    #region Fields
    public static float sensMultiplier { get; set; } = 1f;
    [SerializeField] private float sensitivity = 100;
    [SerializeField] private Transform headTarget;
    [SerializeField] private float followSmoothing = 5f;
    [SerializeField] private Transform camChild;
    /// <summary>
    /// canMoveCursor and canRotate start opposite and are always flipped together, so exactly one
    /// of them is true.
    /// </summary>
    private bool canMoveCursor = true;
    private bool canRotate = false;
    public bool scoped;
    #endregion

    #region Spectator
    bool spectatorMode { get { return ClientPlayer.localPlayer.isDead; } }
    [Space]
    [Header("Spectator")]
    [SerializeField] private Transform spectatorCam;
    [SerializeField] private CinemachineFreeLook spectatorRig;
    /// <summary>
    /// Id of the spectated player; it stays 1 until a living player is picked.
    /// </summary>
    private ushort currentPlayer = 1;
    #endregion

    #region MonoBehaviour
    private Vector3 posLastFrame;
    float xRot = 0f;
    public void Start()
    {
        posLastFrame = transform.position;
        // The first toggle locks and hides the cursor and enables rotation, because the flags
        // start unlocked and non-rotating.
        SwitchCursorState();
    }

    private void OnDestroy()
    {
        LobbyMenu.Singleton.DisablePauseMenu();
    }

    private void LateUpdate()
    {
        if(spectatorMode)
        {
            if(!spectatorCam.gameObject.activeSelf || !ClientPlayer.List.ContainsKey(currentPlayer))
            {
                // The last living player in list order becomes the spectated target whenever the
                // spectator camera is off or the spectated player has left.
                foreach (ClientPlayer player in ClientPlayer.List.Values)
                {
                    if (!player.isDead)
                        currentPlayer = player.id;
                }
            }

            if(Input.GetKeyDown(KeyCode.Mouse1))
            {
                bool passedCurrent = false;
                // Goes forward from the current target to the next living player after it.
                foreach(ClientPlayer player in ClientPlayer.List.Values)
                {
                    if (passedCurrent)
                        if (!player.isDead)
                        { currentPlayer = player.id; break; }
                    // The flag is set after the check, so the current player itself is skipped; if
                    // no living player follows it, the target stays the same.
                    if (player.id == currentPlayer) passedCurrent = true;
                }
            }

            if(Input.GetKeyDown(KeyCode.Mouse0))
            {
                bool passedCurrent = false;
                // Same walk in reverse order, picking the nearest living player before the
                // current one.
                foreach(ClientPlayer player in ClientPlayer.List.Values.Reverse())
                {
                    if (passedCurrent)
                        if (!player.isDead)
                        { currentPlayer = player.id; break; }
                    if (player.id == currentPlayer) passedCurrent = true;
                }
            }

            spectatorCam.gameObject.SetActive(true);
            camChild.gameObject.SetActive(false);
            spectatorRig.gameObject.SetActive(true);

            // With no living player left to pick, the rig stays where it was.
            if (ClientPlayer.List.TryGetValue(currentPlayer, out ClientPlayer spectated))
            {
                spectatorRig.Follow = spectated.transform;
                spectatorRig.LookAt = spectated.transform;
            }
        }
        else
        {
            spectatorCam.gameObject.SetActive(false);
            camChild.gameObject.SetActive(true);
            spectatorRig.gameObject.SetActive(false);

            if (headTarget == null)
                return;

            // Eases from last frame's position by deltaTime × followSmoothing: at 60 fps and a
            // smoothing of 5, that is about 0.083 of the remaining gap per frame.
            transform.position = Vector3.Lerp(posLastFrame, headTarget.transform.position, Time.deltaTime * followSmoothing);
            posLastFrame = transform.position;

            Debug.DrawRay(transform.position, transform.forward * 2f, Color.green);

            Look();

            // Escape or B toggles between playing with a locked cursor and the pause menu.
            if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.B))
                SwitchCursorState();
        }
    }
    #endregion

    #region Rotation
    private void Look()
    {
        if (canRotate == false)
            return;

        // Scoping halves the turn speed: a Mouse X of 0.2 × 100 × 1 × 0.5 turns 10 degrees.
        float mouseX = Input.GetAxis("Mouse X") * sensitivity * sensMultiplier * (scoped ? 0.5f : 1f);
        float mouseY = Input.GetAxis("Mouse Y") * sensitivity * sensMultiplier * (scoped ? 0.5f : 1f);

        xRot -= mouseY;
        // Pitch is kept within 85 degrees up or down, so the view cannot flip over.
        xRot = Mathf.Clamp(xRot, -85f, 85f);

        camChild.transform.localRotation = Quaternion.Euler(xRot, 0f, 0f);

        // Pitch goes on the child camera and yaw on this object, so sideways turning is not tilted
        // by pitch.
        transform.Rotate(Vector3.up * mouseX);
    }
    #endregion
    #region Cursor
    private void SwitchCursorState()
    {
        canMoveCursor = !canMoveCursor;
        canRotate = !canRotate;

        if (!canMoveCursor)//if false
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
            LobbyMenu.Singleton.DisablePauseMenu();
        }
        else//if true
        {
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            LobbyMenu.Singleton.EnablePauseMenu();
        }
    }
    #endregion
}
