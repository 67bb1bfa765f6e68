/*
 * Binds a dropdown to the frame-rate cap and stores the choice in PlayerPrefs under FPSSetting.
 * Start restores the saved index before it adds the change listener. loadingPrefs stays true until
 * one frame later, so PlaySFX stays silent during that setup.
 */
using UnityEngine;
using TMPro;
using System.Collections;

public class DropdownFPS : MonoBehaviour
{
    [SerializeField] private TMP_Dropdown dropdown;
    private bool loadingPrefs = true;

    void Start()
    {
        int saved = PlayerPrefs.GetInt("FPSSetting", 0);
        dropdown.value = saved;
        dropdown.RefreshShownValue();
        ChangeFPS(saved);

        dropdown.onValueChanged.AddListener(ChangeFPS);
        StartCoroutine(UpdateSound());
    }

    public void ChangeFPS(int index)
    {
        // Index 0 removes the cap (-1); an index outside 0–2 leaves the rate unchanged but is
        // still saved.
        switch (index)
        {
            case 0:
                Application.targetFrameRate = -1;
                break;
            case 1:
                Application.targetFrameRate = 60;
                break;
            case 2:
                Application.targetFrameRate = 30;
                break;
        }
        PlayerPrefs.SetInt("FPSSetting", index);
        PlayerPrefs.Save();
    }
    private IEnumerator UpdateSound()
    {
        yield return null;
        loadingPrefs = false;
    }

    public void PlaySFX()
    {
        if (loadingPrefs)
        {
            return;
        }
        MusicManager.MenuSFX(true);
    }
}
