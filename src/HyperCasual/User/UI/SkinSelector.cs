/*
 * Singleton screen that lists skin groups as buttons and shows the skins of the current group.
 * Show activates the screen and calls Init, which hides the dialog, loads groups from SkinManager,
 * rebuilds the group buttons and shows the first group. Choosing a group rebuilds the skin items
 * only when the group changes. Clicking an available skin selects it, and clicking an unavailable
 * one opens the dialog. The colour properties are read by SkinItem and SkinGroupItem.
 */
using System.Collections.Generic;
using UnityEngine;
using HyperCasual.UI;
using UnityEngine.UI;

namespace HyperCasual.User.UI 
{
    public class SkinSelector : SingletonMonoBehaviour<SkinSelector>
    {
	    [SerializeField]
	    [Header("Skin Groups")]
	    private RectTransform skinGroupsContent = default;

	    [SerializeField]
	    private GameObject skinGroupItemprefab = default;

	    [SerializeField]
	    [Header("Skins")]
	    private RectTransform skinsContent = default;
	    
	    
	    [SerializeField]
	    private GameObject skinItemPrefab = default;

	    [SerializeField]
	    private ScrollRect scroll = default;

	    [SerializeField]
	    private Gauge skinsGauge = default;

	    [SerializeField]
	    [Header("Dialog")]
	    private SkinSelectorDialog dialog = default;

	    [SerializeField]
	    private Text achievementText = default;

	    [SerializeField]
	    private Color selectedColor = Color.green;
	    public Color SelectedColor => selectedColor;

	    [SerializeField]
	    private Color unselectedColor = Color.white;
	    public Color UnselectedColor => unselectedColor;

	    [SerializeField]
	    private Color availableColor = Color.white;
	    public Color AvailableColor => availableColor;

	    [SerializeField]
	    private Color unavailableColor = Color.black;
	    public Color UnavailableColor => unavailableColor;

	    /// <summary>
	    /// Passed to InputUtility.CreateEventSystem in AwakeValidly.
	    /// </summary>
	    [SerializeField]
	    [Header("Event System")]
	    private int dragThreshold = 15;
	    
	    private List<SkinGroup> skinGroups = default;
	    /// <summary>
	    /// Null means no group is shown yet, which forces the next CreateSkinItems call to rebuild.
	    /// </summary>
	    private SkinGroup currentSkinGroup = default;

	    private List<SkinGroupItem> skinGroupItems = default;
	    private List<SkinItem> skinItems = default;

	    protected override void AwakeValidly()
	    {
		    InputUtility.CreateEventSystem(dragThreshold);
	    }

	    public virtual void Show()
	    {
		    gameObject.SetActive(true);
		    
		    Init();
	    }
	    
	    public virtual void Hide()
	    {
		    gameObject.SetActive(false);
	    }

	    public void Init()
	    {
		    if (dialog)
		    {
			    dialog.Hide();
		    }
		    
		    skinGroups = SettingsObject<SkinManager>.Instance.GetSkinGroups();

		    // With no groups, Init returns early and any existing item objects are left in place.
		    if (skinGroups.Count == 0)
		    {
			    return;
		    }
		    
		    // Cleared so that the call below rebuilds even when the first group is the one already
		    // shown.
		    currentSkinGroup = null;
		    
		    // Group items must exist first, because CreateSkinItems walks skinGroupItems to mark
		    // the current group.
		    CreateSkinGroupItems();
		    CreateSkinItems(skinGroups[0]);
	    }

	    public void DestroyItems()
	    {
		    currentSkinGroup = null;

		    DestroyAllChildren(skinGroupsContent);
		    DestroyAllChildren(skinsContent);
	    }
	    
	    private void CreateSkinGroupItems()
	    {
			//버튼 오브젝트들 삭제
            DestroyAllChildren(skinGroupsContent);
		    
		    skinGroupItems = new List<SkinGroupItem>();
            
		    foreach (SkinGroup group in skinGroups)
		    {
			    SkinGroupItem item = Instantiate(skinGroupItemprefab).GetComponent<SkinGroupItem>();
			    item.SetSkinGroup(group);
			    // Passing false keeps the prefab's local layout values under the new parent.
			    item.transform.SetParent(skinGroupsContent, false);
			    skinGroupItems.Add(item);
		    }
	    }

	    private void CreateSkinItems(SkinGroup group)
	    {
		    // Choosing the group that is already shown does nothing.
		    if (currentSkinGroup != group)
		    {
			    currentSkinGroup = group;

			    foreach (SkinGroupItem item in skinGroupItems)
			    {
				    item.SetSelected(item.SkinGroup == currentSkinGroup);
			    }

			    DestroyAllChildren(skinsContent);
			    skinItems = new List<SkinItem>();

			    Skin selectedSkin = null;
			    
			    foreach (var skin in group.Skins)
			    {
				    SkinItem item = Instantiate(skinItemPrefab).GetComponent<SkinItem>();
				    item.SetSkin(skin);
				    item.transform.SetParent(skinsContent, false);
				    skinItems.Add(item);

				    if (skin.IsSelected)
				    {
					    selectedSkin = skin;
				    }
			    }

			    if (scroll != null && selectedSkin != null && group.Skins.Count > 1)
			    {
				    // For example, 5 skins with the selected one at index 3 give 3 / 4 = 0.75. A
				    // horizontal scroll moves to (0.75, 0); a vertical one moves to (0, 0.25),
				    // because a vertical value of 1 is the top. The check that there is more than
				    // one skin avoids dividing by zero.
				    float normalizedPosition = (float)group.Skins.IndexOf(selectedSkin) / (group.Skins.Count - 1);
				    scroll.normalizedPosition = scroll.horizontal ? new Vector2(normalizedPosition, 0) : new Vector2(0, 1 - normalizedPosition);
			    }

			    if (skinsGauge != null)
			    {
				    skinsGauge.SetRatio(group.GetAvailableRatio());
				    skinsGauge.SetLabel(group.GetAvailableRatioText());
			    }
		    }
	    }
	    
	    private void DestroyAllChildren(Transform parent)
	    {
		    // Destroy takes effect only after the current frame's update, so children keep their
		    // indices during the loop. Walking backwards visits every child.
		    for (int i = parent.childCount - 1; i >= 0; i--)
		    {
			    Destroy(parent.GetChild(i).gameObject);
		    }
	    }

	    public void OnClickReturnButton()
	    {
		    Hide();
	    }

	    public void OnClickSkinGroup(SkinGroup group)
	    {
		    CreateSkinItems(group);
	    }

	    public void OnClickSkin(Skin skin)
	    {
		    // The selected skin is applyed to the caracter.
		    if (skin.IsAvailable())
		    {
			    SettingsObject<SkinManager>.Instance.SelectSkin(skin);
			    
			    // All items are refreshed because the selected mark moves from the old skin to the
			    // new one.
			    foreach (SkinItem item in skinItems)
			    {
				    item.Refresh();
			    }
		    }
		    // open dialog to get the selected skin
		    else if (dialog)
		    {
			    dialog.Show(skin);
		    }

		    // Updated on every click, whether or not the skin is available.
		    if (achievementText)
		    {
			    achievementText.text = skin.GetAchievementText();
		    }
	    }

	    public void OnLongPressSkin(Skin skin)
	    {
		    // A long press opens the dialog even for skins that are already available.
		    if (dialog)
		    {
			    dialog.Show(skin);
		    }
	    }
    }
}
