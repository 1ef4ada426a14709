/*
 * Shows an achievement's description, progress text and fill ratio. The gauge bar and ratio text
 * can be hidden while the description stays visible.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementGauge : MonoBehaviour
{
    [SerializeField] private GameObject gaugeBase;
    [SerializeField] private Image gauge;
    [SerializeField] private Text descriptionText;
    [SerializeField] private Text ratioText;

    public void UpdateStatus(SkinUI.SkinUIData uiData)
    {
        descriptionText.text = uiData.achievement.Description;
        ratioText.text = uiData.achievement.RatioText;
        gauge.fillAmount = uiData.achievement.Ratio;
    }

    public void SetGaugeActive(bool enabled)
    {
        gaugeBase.SetActive(enabled);
        ratioText.gameObject.SetActive(enabled);
    }
}
