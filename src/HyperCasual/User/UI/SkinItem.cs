/*
 * Shows one skin as a thumbnail button. SetSkin stores the skin, and Refresh redraws the sprite,
 * the colours and the selected and new marks using the colours held by the SkinSelector singleton.
 * Clicks and long presses are forwarded to that singleton.
 */
using UnityEngine;
using UnityEngine.UI;

namespace HyperCasual.User.UI 
{
    public class SkinItem : MonoBehaviour
    {
	    [SerializeField]
	    private Button thumbnail = default;
	    
	    [SerializeField]
	    private GameObject selectedMark = default;

	    [SerializeField]
	    private GameObject newMark = default;

	    // skin that has information.
	    [System.NonSerialized]
	    private Skin skin = default;

	    public void SetSkin(Skin skin)
	    {
		    this.skin = skin;
		    Refresh();
	    }

	    public void Refresh()
	    {
		    // Unavailable skins stay clickable as well, because SkinSelector opens the dialog for
		    // them.
		    thumbnail.interactable = true;
		    var info = SkinSelector.Instance;
		    var available = info.AvailableColor;
		    var unavailable = info.UnavailableColor;

		    thumbnail.image.sprite = skin.Thumbnail;
		    var colors = thumbnail.colors;

		    // The new colours are assigned with a fade duration of zero. The original duration is
		    // then put back for later state changes.
		    float fadeDuration = colors.fadeDuration;
		    colors.fadeDuration = 0;
                
		    if (skin.IsAvailable())
		    {
			    colors.normalColor = available;
			    // For example, white available and black unavailable colours give a pressed colour
			    // of (0.9, 0.9, 0.9) with alpha 1.
			    colors.pressedColor = 0.9f * available + 0.1f * unavailable;
		    }
		    else
		    {
			    colors.normalColor = unavailable;
			    colors.pressedColor = unavailable;
		    }
		    colors.highlightedColor = colors.normalColor;
		    thumbnail.colors = colors;
		    
		    colors = thumbnail.colors;
		    colors.fadeDuration = fadeDuration;
		    thumbnail.colors = colors;

		    selectedMark.SetActive(skin.IsSelected);
		    newMark.SetActive(skin.IsNew());
	    }

	    public void OnClickButton()
	    {
		    SkinSelector.Instance.OnClickSkin(skin);
	    }

	    public void OnLongPressButton()
	    {
		    SkinSelector.Instance.OnLongPressSkin(skin);
	    }
    }
}
