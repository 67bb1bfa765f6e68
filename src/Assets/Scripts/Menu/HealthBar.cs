/*
 * Each frame copies the static player health into a slider and a truncated integer label.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HealthBar : MonoBehaviour
{
    public Slider slider;
    public TextMeshProUGUI healthText;
    void Update()
    {
        slider.value = PlayerHealth.health;
        healthText.text = string.Format("{0}", (int)PlayerHealth.health);
    }
}
