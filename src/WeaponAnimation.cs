/*
 * Drives first-person weapon motion each frame: a sine bob on local position, a mouse-driven tilt
 * that eases toward a clamped target rotation, and camera recoil. Recoil adds kicks to targetRot,
 * which decays toward zero every frame while currentRot chases it, and the result is written to
 * recoilCameraTransform.
 */
using UnityEngine;
using DG.Tweening;

public class WeaponAnimation : MonoBehaviour
{
    [Header("Position")]
    public float speed = 99;

    [Header("Rotation")]
    public float rotationAmount = 9999;
    public float maxRotationAmount = 9999;
    public float smoothRotation = 9999;

    private float elapsedTime;

    [Space]
    public bool rotationX;
    public bool rotationY;
    public bool rotationZ;

    Vector3 initialPosition;
    Quaternion initialRotation;

    float inputX;
    float inputY;

    [Space, Header("Recoil")]
    [SerializeField] Transform recoilAnimationTransform;
    [SerializeField] Transform recoilCameraTransform;

    Vector3 currentRot;
    Vector3 targetRot;

    [SerializeField] float recoilX;
    [SerializeField] float recoilY;
    [SerializeField] float recoilZ;
    [SerializeField] float snappiness;
    [SerializeField] float returnSpeed;

    private void Start()
    {
        initialRotation = transform.localRotation;
        initialPosition = transform.localPosition;
    }

    private void Update()
    {
        CalculateSway();
        TiltSway();
        MoveSway();

        // Two-stage smoothing: returnSpeed sets how fast the kick fades, snappiness how fast the
        // camera follows; with deltaTime 0.02 and returnSpeed 5, targetRot loses 10% that frame.
        targetRot = Vector3.Lerp(targetRot, Vector3.zero, Time.deltaTime * returnSpeed);
        currentRot = Vector3.Slerp(currentRot, targetRot, Time.deltaTime * snappiness);
        recoilCameraTransform.localRotation = Quaternion.Euler(currentRot);
    }

    void CalculateSway()
    {

        inputX = -Input.GetAxis("Mouse X");
        inputY = -Input.GetAxis("Mouse Y");
    }

    void MoveSway()
    {
        elapsedTime += Time.deltaTime * speed;
        // Bob amplitude is fixed at 0.01 local units; speed only changes its frequency.
        transform.localPosition = initialPosition + (Vector3.up * Mathf.Sin(elapsedTime) * 0.01f);

    }

    void TiltSway()
    {
        var tiltX = Mathf.Clamp(inputX * rotationAmount, -maxRotationAmount, maxRotationAmount);
        var tiltY = Mathf.Clamp(inputY * rotationAmount, -maxRotationAmount, maxRotationAmount);
        // Vertical mouse movement drives X tilt and horizontal movement drives Y and Z, each only
        // when its toggle is set; the tilt is applied on top of the starting rotation.
        Quaternion target = Quaternion.Euler(new Vector3(rotationX ? tiltY : 0, rotationY ? tiltX : 0, rotationZ ? tiltX : 0));
        transform.localRotation = Quaternion.Slerp(transform.localRotation, target * initialRotation, Time.deltaTime * smoothRotation);
    }

    public void Recoil(float duration, float recoilMultiplier = 1f)
    {
        recoilAnimationTransform.DOPunchPosition(-Vector3.forward * 0, duration, 0, 0).SetEase(Ease.OutQuint);
        recoilAnimationTransform.DOPunchRotation(new Vector3(0, 0, 0) * recoilMultiplier, duration, 0, 0).SetEase(Ease.OutQuint);
        print(recoilMultiplier);
        // Example: recoilX 2 with multiplier 1.5 adds 3 degrees of pitch, plus random yaw and roll
        // within ±recoilY and ±recoilZ scaled the same way.
        targetRot += new Vector3(recoilX * recoilMultiplier, Random.Range(-recoilY, recoilY) * recoilMultiplier, Random.Range(-recoilZ, recoilZ) * recoilMultiplier);
    }

}
