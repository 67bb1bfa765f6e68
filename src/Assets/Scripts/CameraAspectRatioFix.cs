/*
 * Letterboxes or pillarboxes the attached camera's viewport so it keeps a 16:9 shape, once at
 * Start and again whenever Adjust is called.
 */
using UnityEngine;

public class CameraAspectRatioFix : MonoBehaviour
{
    void Start()
    {
        Adjust();
    }

    public void Adjust()
    {
        Camera cam = GetComponent<Camera>();
        float targetAspect = 16f / 9f;
        float windowAspect = (float)Screen.width / Screen.height;
        // Example: a 4:3 window gives 1.333 / 1.778 = 0.75, so the viewport is full width, 0.75
        // high and raised 0.125 from the bottom.
        float scaleHeight = windowAspect / targetAspect;

        if (scaleHeight < 1.0f)
        {
            Rect rect = cam.rect;
            rect.width = 1.0f;
            rect.height = scaleHeight;
            rect.x = 0;
            rect.y = (1.0f - scaleHeight) / 2.0f;
            cam.rect = rect;
        }
        else
        {
            float scaleWidth = 1.0f / scaleHeight;

            Rect rect = cam.rect;
            rect.width = scaleWidth;
            rect.height = 1.0f;
            rect.x = (1.0f - scaleWidth) / 2.0f;
            rect.y = 0;
            cam.rect = rect;
        }
    }
}
