using UnityEngine;

public class MaceAnimator : MonoBehaviour, IWeapon
{
    public Animator animator;

    [Header("---- Audio ----")]
    public AudioClip swing;
    public float minPitch;
    public float maxPitch;

    public void PlayAnimation()
    {
        AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
        // Only the idle state accepts a call, so calls during a swing are dropped and play no
        // sound.
        if (info.IsName("MaceIdle"))
        {
            MusicManager.PlaySFX(swing, minPitch, maxPitch);
            // A zero-length crossfade switches straight to the swing state without blending.
            animator.CrossFade("MaceSwing", 0f);
        }
    }
}
