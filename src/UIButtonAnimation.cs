/*
 * Gives buttons hover and click feedback through DOTween. Enter scales up from the scale saved at
 * Start and exit returns to it. A press plays a short rotation punch and a sound.
 */
using UnityEngine;
using DG.Tweening;

public class UIButtonAnimation : MonoBehaviour
{
    [SerializeField] float scaleMultiplier;
    [SerializeField] float duration;

    Vector3 scaleOnStart;

    void Start()
    {
        scaleOnStart = transform.localScale;
    }

    public void MouseEnter()
    {
        transform.DOScale(scaleOnStart * scaleMultiplier, duration).SetEase(Ease.OutExpo);
        NetworkUIManager.Singleton.PlayButtonSound();
    }

    public void MouseExit()
    {
        transform.DOScale(scaleOnStart, duration).SetEase(Ease.OutExpo);
    }

    public void MouseDown()
    {
        // Passing true completes running tweens, so any scale tween snaps to its end before the
        // punch.
        transform.DOKill(true);
        transform.DOPunchRotation(new Vector3(0, 0, 2), duration / 5, 10, 1);
        NetworkUIManager.Singleton.PlayButtonSound();        
    }
}
