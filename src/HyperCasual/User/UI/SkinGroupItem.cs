using UnityEngine;
using UnityEngine.UI;

namespace HyperCasual.User.UI 
{
    public class SkinGroupItem : MonoBehaviour
    {
	    [SerializeField]
	    private Button button = default;

	    [SerializeField]
	    private Text label = default;

	    // the skin group that will be applyed to the skin selector when this button is pressed.
	    [System.NonSerialized]
	    private SkinGroup group = default;
	    public SkinGroup SkinGroup => group;

	    /// <summary>
	    /// The group field is not serialized, so it must be set after each Instantiate before the
	    /// label or clicks are used.
	    /// </summary>
	    public void SetSkinGroup(SkinGroup group)
	    {
		    this.group = group;
		    label.text = group.Part;
	    }

	    public void SetSelected(bool selected)
	    {

		    // Colors are read from the selector singleton, so a SkinSelector instance must exist
		    // when this is called.
		    button.image.color = selected ? SkinSelector.Instance.SelectedColor : SkinSelector.Instance.UnselectedColor;
	    }

	    public void OnClickButton()
	    {
		    SkinSelector.Instance.OnClickSkinGroup(group);
	    }
    }
}
