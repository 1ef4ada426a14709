/*
 * Popup for a single skin that shows its thumbnail and achievement text. When the skin has an
 * achievement, a gauge shows that achievement's progress. Otherwise the gauge is hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using HyperCasual.UI;

namespace HyperCasual.User.UI 
{
    public class SkinSelectorDialog : MonoBehaviour
    {
	    [SerializeField]
	    private Image thumbnail = default;

	    [SerializeField]
	    private Text label = default;

	    [SerializeField]
	    private Gauge gauge = default;

	    public void Show(Skin skin)
	    {
		    gameObject.SetActive(true);

		    thumbnail.sprite = skin.Thumbnail;
		    label.text = skin.GetAchievementText();
			if (skin.Achievement != null)
			{
				gauge.gameObject.SetActive(true);
				// Gauge.SetRatio clamps the value into the 0–1 range.
				gauge.SetRatio(skin.Achievement.GetRatio());
				gauge.SetLabel(skin.Achievement.GetRatioText());
			}
			else
			{
				gauge.gameObject.SetActive(false);
			}
		}

	    public void Hide()
	    {
		    gameObject.SetActive(false);
	    }
    }
}
