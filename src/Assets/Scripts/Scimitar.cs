/*
 * Runs a scimitar combo from repeated PlayAnimation calls. The first call from idle plays the
 * draw, and later calls alternate down and up strikes. Each accepted call plays the swing clip
 * with minPitch and maxPitch, then switches state at once. A call in any state not checked here
 * does nothing.
 */
using UnityEngine;

public class Scimitar : MonoBehaviour, IWeapon
{
    public Animator animator;

    [Header("---- Audio ----")]
    public AudioClip swing;
    public float minPitch;
    public float maxPitch;

    public void PlayAnimation()
    {
        // Only layer 0 is read, so states on other layers never move the combo forward.
        AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
        if (info.IsName("ScimitarIdle"))
        {
            MusicManager.PlaySFX(swing, minPitch, maxPitch);
            animator.CrossFade("ScimitarDraw", 0f);
        }
        else if (info.IsName("ScimitarDraw"))
        {
            MusicManager.PlaySFX(swing, minPitch, maxPitch);
            animator.CrossFade("ScimitarDown", 0f);
        }
        else if (info.IsName("ScimitarDown"))
        {
            MusicManager.PlaySFX(swing, minPitch, maxPitch);
            animator.CrossFade("ScimitarUp", 0f);
        }
        else if (info.IsName("ScimitarUp"))
        {
            MusicManager.PlaySFX(swing, minPitch, maxPitch);
            // Returning to ScimitarDown makes down and up a loop, so the draw plays only once each
            // time the combo starts from idle.
            animator.CrossFade("ScimitarDown", 0f);
        }
    }
}
