/*
 * Aims and shoots: direction points at the closest non-null entry in enemies, or, with none, along
 * the sign of the world x-scale; PlayAnimation plays a pitched sound and jumps to BowShoot only
 * from BowIdle, so calls made mid-shot do nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class BowAnimator : MonoBehaviour, IWeapon
{
    public Animator animator;
    public List<GameObject> enemies = new List<GameObject>();

    [Header("---- Audio ----")]
    public AudioClip swing;
    public float minPitch;
    public float maxPitch;

    // Towards the nearest living enemy, else the way Cyrus faces
    public Vector2 direction
    {
        get
        {
            GameObject nearest = null;
            foreach (var enemy in enemies)
            {
                // Destroyed enemies compare equal to null in Unity, so they are skipped though
                // they stay in the list.
                if (enemy != null && (nearest == null ||
                    Vector2.Distance(enemy.transform.position, transform.position) < Vector2.Distance(nearest.transform.position, transform.position)))
                {
                    nearest = enemy;
                }
            }
            return nearest != null
                ? ((Vector2)(nearest.transform.position - transform.position)).normalized
                : new Vector2(Mathf.Sign(transform.lossyScale.x), 0f);
        }
    }

    public void PlayAnimation()
    {
        AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
        if (info.IsName("BowIdle"))
        {
            MusicManager.PlaySFX(swing, minPitch, maxPitch);
            animator.CrossFade("BowShoot", 0f);
        }
    }
}
