/*
 * Rocks a UI element around its starting rotation while the pointer is over it or the event system
 * has it selected, and eases it back otherwise. The pointer callbacks only set a flag, and Update
 * does the rotating every frame. It uses unscaled time, so it still moves when Time.timeScale is
 * zero.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonWobble : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    RectTransform rectTransform;
    Quaternion defaultRotation;
    bool isHovered;

    public float rotationAmount = 3f;    // +/- degrees
    public float rotationSpeed = 4f;     // Speed of wobble

    void Start()
    {
        rectTransform = GetComponent<RectTransform>();
        defaultRotation = rectTransform.rotation;
    }

    void Update()
    {
        if (isHovered || EventSystem.current.currentSelectedGameObject == gameObject)
        {
            float angle = Mathf.Sin(Time.unscaledTime * rotationSpeed) * rotationAmount;
            rectTransform.rotation = defaultRotation * Quaternion.Euler(0, 0, angle);
        }
        else
        {
            rectTransform.rotation = Quaternion.Lerp(rectTransform.rotation, defaultRotation, Time.unscaledDeltaTime * 7f);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        isHovered = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isHovered = false;
    }
}
