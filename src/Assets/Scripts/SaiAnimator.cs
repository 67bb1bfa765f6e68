/*
 * Runs a two-step sai combo, one step per PlayAnimation call: idle goes to SaiDown, then SaiDown
 * goes to SaiForward. Each step plays the swing clip through MusicManager.PlaySFX with minPitch
 * and maxPitch.
 */
using UnityEngine;

public class SaiAnimator : MonoBehaviour, IWeapon
{
    public Animator animator;

    [Header("---- Audio ----")]
    public AudioClip swing;
    public float minPitch;
    public float maxPitch;

    public void PlayAnimation()
    {
        AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
        // A call while the animator is in any other state, SaiForward included, plays nothing.
        if (info.IsName("SaiIdle"))
        {
            MusicManager.PlaySFX(swing, minPitch, maxPitch);
            animator.CrossFade("SaiDown", 0f);
        }
        else if (info.IsName("SaiDown"))
        {
            MusicManager.PlaySFX(swing, minPitch, maxPitch);
            animator.CrossFade("SaiForward", 0f);
        }
    }
}
