/*
 * Shakes the object's local position around a stored rest position for a given time, after playing
 * the damage sound. UpdateOriginalPosition must be called before shaking, because both Shake and
 * StopShake return the object to that stored position. The isShaking flag lets only one shake run
 * at a time.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CameraShake : MonoBehaviour
{
    public bool isShaking;
    private Vector3 originalPos;

    public AudioClip playerDamage;
    public void CallCameraShake(float duration, float magnitude)
    {
        MusicManager.PlaySFX(playerDamage, 0.9f, 1.1f);
        StartCoroutine(Shake(duration, magnitude));
    }

    public void UpdateOriginalPosition()
    {
        originalPos = transform.localPosition;
    }

    IEnumerator Shake(float duration, float magnitude)
    {
        // A call made while a shake is running is ignored rather than restarted or extended.
        if (isShaking)
            yield break;

        isShaking = true;
        float elapsed = 0.0f;

        while (elapsed < duration)
        {
            if (PlayerHealth.isDead)
            {
                yield break;
            }
            float x = Random.Range(-1f, 1f) * magnitude;
            float y = Random.Range(-1f, 1f) * magnitude;

            transform.localPosition = originalPos + new Vector3(x, y, 0);

            elapsed += Time.deltaTime;

            yield return null;
        }

        transform.localPosition = originalPos;
        isShaking = false;
    }

    public void StopShake()
    {
        StopAllCoroutines();
        isShaking = false;
        transform.localPosition = originalPos;
        // After the rest position is restored, z is pinned to -10 whatever the stored value was.
        gameObject.transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, -10);
    }
}
