/*
 * Reselects the assigned button whenever the application regains focus.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class FocusButtonSelector : MonoBehaviour
{
    public GameObject buttonToSelect;

    void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus)
        {
            SelectButton();
        }
    }

    void SelectButton()
    {
        // Clearing first forces a fresh selection event when that same button was already
        // selected.
        EventSystem.current.SetSelectedGameObject(null);
        EventSystem.current.SetSelectedGameObject(buttonToSelect);
    }
}
