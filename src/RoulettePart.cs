/*
 * Configures one coloured slice of the roulette wheel from its reward data. The fill amount is the
 * slice's share of the circle, the base is turned clockwise by the combined share of all earlier
 * slices, and the label, sub-label and icon are tinted and turned toward the slice's middle.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoulettePart : MonoBehaviour
{
    [SerializeField]
    private Image Base;
    [SerializeField]
    private Text message;
    [SerializeField]
    private Image icon;
    [SerializeField]
    private Text subText;
    
    public void Set(RouletteUI.RewardData reward)
    {
        float offset = -reward.accumulationProb * 360f;
        // Simplifies to -probability * 180, half the slice's sweep; a probability of 0.25 covers
        // 90 degrees and turns the labels by -45.
        float textRotation = (-(reward.accumulationProb + reward.probability) * 360f - offset) * 0.5f;
        Base.fillAmount = reward.probability;
        Base.transform.localRotation = Quaternion.Euler(0, 0, (-reward.accumulationProb) * 360f);
        Base.color = reward.baseColor;
        
        icon.sprite = reward.icon;
        message.text = !string.IsNullOrEmpty(reward.text) ? LangLocalizer.Loc(reward.text) : string.Empty;
        subText.text = !string.IsNullOrEmpty(reward.subText) ? LangLocalizer.Loc(reward.subText) : string.Empty;
        message.color = reward.textColor;
        subText.color = reward.textColor;
        icon.color = reward.textColor;
        
        message.transform.localRotation = Quaternion.Euler(0, 0, textRotation);
        subText.transform.localRotation = Quaternion.Euler(0, 0, textRotation);
        icon.transform.localRotation = Quaternion.Euler(0, 0, textRotation);
    }
}
