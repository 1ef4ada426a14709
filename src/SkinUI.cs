/*
 * Builds and drives a skin-selection screen. At startup it creates a preview button for each
 * eligible character skin and a button for each palette color, records every preview in a list of
 * SkinUIData, and wires a snapping scroller so that landing on a page updates the achievement
 * gauge, the color row, the select button and the premium button. State machine events open and
 * close the panel and refresh the lock and new markers. currentIndex and selectedColor are shared
 * between the snap handler, the color buttons and the select action, which applies the skin and
 * returns to the title state.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using HyperCasual.User;
using HyperCasual.User.AchievementSystem;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class SkinUI : HyperCasual.SingletonMonoBehaviour<SkinUI>
{
    [SerializeField]
    private ScrollSnap scrollSnap = null;

    [SerializeField]
    private Transform wrap = null;

    [SerializeField]
    private Transform SkinSelectorBase = null;

    [SerializeField]
    private Transform SkinSelectButtonPrefab = null;

    [SerializeField]
    private Transform ColorSelectorBase = null;

    [SerializeField]
    private EffectButton ColorSelectButtonPrefab = null;

    [SerializeField]
    private AchievementGauge achievementGauge = null;

    [SerializeField]
    private Button SelectSkinButton = null;

    [SerializeField]
    private Button OpenVipButton = null;

    [Space]
    [SerializeField]
    private Text textSelectButton = null;

    [SerializeField]
    private Text textOpenVipButton = null;

    [SerializeField]
    private Sprite PremiumRibbonEn = null;

    [SerializeField]
    private Sprite PremiumRibbonZh = null;

    private SkinGroup CharacterSkinGroup;
    /// <summary>
    /// Color applied when the select button is pressed. It is set by the color buttons, by the snap
    /// handler from the preview's current color, and at startup from the saved choice.
    /// </summary>
    private Color selectedColor;

    /// <summary>
    /// Index into skinDataList of the page currently shown. It is reset to 0 when the saved skin
    /// has no entry.
    /// </summary>
    private int currentIndex;

    /// <summary>
    /// Recomputed on every UpdateSkinUIFromStatus call. It is true when at least one listed skin
    /// reports IsNew.
    /// </summary>
    public bool HasUnusedSkin { get; private set; }

    private void Start()
    {
        // Both button labels are set from the localizer each time the active language changes.
        LangLocalizer.AddActiveChangeListener(
            () =>
            {
                textSelectButton.text = LangLocalizer.Loc("skin.select");
                textOpenVipButton.text = LangLocalizer.Loc("skin.buypremium");
            });

        StateManager.Title.OnStart.Subscribe(
            a =>
            {
                UpdateSkinUIFromStatus();
            });

        StateManager.SkinUI.OnStart.Subscribe(
            a =>
            {
                OpenUI();
            });

        StateManager.SkinUI.OnEnd.Subscribe(
            a =>
            {
                CloseUI();
            });

        // Stays hidden until the snap handler lands on a locked VIP skin.
        OpenVipButton.gameObject.SetActive(false);
        OpenVipButton.onClick.AddListener(() =>
        {
            TitleUI.Instance.OpenVipUI();
        });

        // The panel starts inactive and collapsed to near-zero height. OpenUI tweens it back to
        // full height.
        wrap.localScale = new Vector3(1, 0.001f, 1);
        gameObject.SetActive(false);

        var skinManager = HyperCasual.SettingsObject<HyperCasual.User.SkinManager>.Instance;

        var selectedSkin = skinManager.GetSelectedSkin("Character");

        CharacterSkinGroup = skinManager.GetSkinGroup("Character");

        // Counts only skins that get a button, so skipped skins use no palette color. For example,
        // if the second skin has no prefab, the third skin gets color index 1.
        var colorIndex = 0;
        foreach (var skin in CharacterSkinGroup.Skins)
        {
            var data = skin.Obj as SkinData;
            // Skins without a prefab, and VIP skins while the VIP route is off, get no button and
            // no list entry. List indexes therefore follow page order, not group order.
            if(data.SkinPrefab == null)
            {
                continue;
            }

            if(data.isForVip && SettingManager.Instance.EnableVipRoute == false)
            {
                continue;
            }

            var skinSelectButtonInstance = Instantiate(SkinSelectButtonPrefab, SkinSelectorBase);
            skinSelectButtonInstance.gameObject.SetActive(true);

            // The preview model is parented to the button, pushed back 50, turned 145 degrees and
            // scaled by 180 to sit inside the UI button. Shadows are turned off on the root
            // renderer and on every child renderer.
            var model = Instantiate(data.SkinPrefab, skinSelectButtonInstance);
            model.transform.localPosition = Vector3.back * 50;
            model.transform.rotation = Quaternion.Euler(0, 145, 0);
            model.transform.localScale = Vector3.one * 180;
            var modelRenderer = model.GetComponent<MeshRenderer>();
            if (modelRenderer != null)
            {
                modelRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            }
            foreach (var renderer in model.GetComponentsInChildren<MeshRenderer>())
            {
                renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            }

			model.SetColor(SkinManager.Instance.GetColorByIndex(colorIndex++));

			// Child 1 of the button is taken as the premium ribbon and child 0 as the new-skin
			// icon, so the prefab must keep that child order. Simplified Chinese gets the Zh
			// sprite and every other language gets the En sprite.
			var ribbon = skinSelectButtonInstance.transform.GetChild(1).GetComponent<Image>();
			ribbon.sprite = LangLocalizer.GetLang() switch
			{
				SystemLanguage.ChineseSimplified => PremiumRibbonZh,
				_ => PremiumRibbonEn
			};


			if (data.isForVip)
            {
				ribbon.gameObject.SetActive(true);
            }
            else
            {
                Destroy(ribbon.gameObject);
            }

            // The achievement is matched by checking whether the skin object's name contains an
            // achievement key. The search is skipped when the skin has no Achievement of its own.
            var achievements = SnowballAchievement.Instance.achievements;
            Achievement achievement = null;
            foreach(var a in achievements)
            {
                if(skin.Achievement == null)
                {
                    break;
                }

                if (skin.Obj.name.Contains(a.Key))
                {
                    achievement = a;
                    break;
                }
            }

			// When no key matches, the skin's own NewAchievement is used. If that is also missing,
			// the entry's achievement is null, which means no gauge and never locked.
			skinDataList.Add(new SkinUIData
            {
                achievement = achievement ?? skin.Achievement?.NewAchievement,
                skinUiInstance = model,
                skin = skin,
                skinData = skin.Obj as SkinData,
                newSkinIcon = skinSelectButtonInstance.transform.GetChild(0).gameObject,
                PremiumRibbon = ribbon,
            });
        }

        // Restores the page of the saved skin. A skin that is not listed gives -1, for example a
        // VIP skin while the route is off, and this falls back to the first page.
        currentIndex = skinDataList.FindIndex(d => d.skin == selectedSkin);
        if (currentIndex < 0 || skinDataList.Count <= currentIndex)
        {
            currentIndex = 0;
        }

        // 立方体スキンの色ボタン生成と登録
        foreach (var color in SkinManager.Instance.Colors)
        {
            var effectButton = Instantiate(ColorSelectButtonPrefab, ColorSelectorBase);
            effectButton.gameObject.SetActive(true);
            effectButton.SetColor(color);
            effectButton.onClick.AddListener(() => ChangeColor(color));
        }

        scrollSnap.InitPages(skinDataList.Count, 0);

        // Dragging hides the color row and the gauge until the next snap decides what to show.
        scrollSnap.OnStartDrag += () =>
        {
            ColorSelectorBase.gameObject.SetActive(false);

			achievementGauge.gameObject.SetActive(false);
		};

        scrollSnap.OnFinishSnap += (index) =>
        {
            var skinData = skinDataList[index];
            // Locked means an achievement exists and is not yet achieved. Example: a locked VIP
            // skin shows the gauge with its fill inactive, hides colors and the select button, and
            // shows the premium button when the VIP route is enabled.
            var locked = skinData.achievement != null && !skinData.achievement.IsAchieved;
            var hideGauge = skinData.achievement == null;

            achievementGauge.gameObject.SetActive(!hideGauge);
            if (!hideGauge)
            {
                achievementGauge.UpdateStatus(skinData);
                achievementGauge.SetGaugeActive(locked && !skinData.skinData.isForVip);
            }

            ColorSelectorBase.gameObject.SetActive(!locked && skinData.skinData.CanChangeColor);

            SelectSkinButton.gameObject.SetActive(!locked);

            currentIndex = index;

            // The selected color follows the color the preview already has, so a color picked on
            // another page is not carried over.
            if (skinData.skinData.CanChangeColor)
            {
                selectedColor = skinData.skinUiInstance.GetColor();
            }

            OpenVipButton.gameObject.SetActive(skinData.skinData.isForVip & locked && SettingManager.Instance.EnableVipRoute);
        };

        // The snap handler has not run yet, so the saved color for the current skin is applied
        // here. The color row visibility is also set here.
        var currentColor = skinDataList[currentIndex].skinUiInstance.GetColor();
        if(skinDataList[currentIndex].skinData.CanChangeColor)
        {
            selectedColor = SkinManager.Instance.GetSelectedColor(currentColor);
            skinDataList[currentIndex].skinUiInstance.SetColor(selectedColor);
        }
        ColorSelectorBase.gameObject.SetActive(skinDataList[currentIndex].skinData.CanChangeColor);
    }

    private List<SkinUIData> skinDataList = new List<SkinUIData>();

    /// <summary>
    /// Per-page record linking a skin, its data, its preview model, its marker objects and the
    /// achievement that decides whether it is locked.
    /// </summary>
    public class SkinUIData
    {
        public Achievement achievement;
        public Model skinUiInstance;
        public Skin skin;
        public SkinData skinData;

        public GameObject newSkinIcon;
        public Image PremiumRibbon;
    }

    private void UpdateSkinUIFromStatus()
    {
        HasUnusedSkin = false;

		foreach (var skinData in skinDataList)
        {
            // A null achievement compares as null rather than false, so it counts as unlocked.
            // Locked previews move to z +200 and unlocked ones to -100.
            var locked = skinData.achievement?.IsAchieved == false;
            skinData.skinUiInstance.transform.localPosition = locked ? Vector3.forward * 200 : Vector3.back * 100;
            skinData.newSkinIcon.SetActive(skinData.skin.IsNew());

            HasUnusedSkin |= skinData.skin.IsNew();
        }
    }

    /// <summary>
    /// Recolors only the current preview and stores the color for the select action.
    /// </summary>
    private void ChangeColor(Color color)
    {
        selectedColor = color;
        skinDataList[currentIndex].skinUiInstance.SetColor(color);
        UpdateSkinUIFromStatus();
    }

    /// <summary>
    /// Activates the panel before the tween and the refresh, then jumps to the saved page. The
    /// gauge for that page is set directly here.
    /// </summary>
    private void OpenUI()
    {
        gameObject.SetActive(true);
        UpdateSkinUIFromStatus();
        scrollSnap.SetPagePosition(currentIndex, 0);

        wrap.DOScaleY(1, 0.3f)
            .SetEase(Ease.OutBack);

        var hideGauge = skinDataList[currentIndex].achievement == null;
		achievementGauge.gameObject.SetActive(!hideGauge);
		if (!hideGauge)
		{
            achievementGauge.UpdateStatus(skinDataList[currentIndex]);
			achievementGauge.SetGaugeActive(skinDataList[currentIndex].achievement?.IsAchieved == false);
		}
	}

    private void CloseUI()
    {
        // Collapses the panel to the same height Start uses and deactivates it once the tween
        // completes.
        wrap.DOScaleY(0.001f, 0.3f)
        .SetEase(Ease.InBack)
        .OnComplete(() =>
        {
            gameObject.SetActive(false);
        });
    }

    public void OnClickCancelButton()
    {
        StateManager.Instance.ShiftTo(StateManager.Title);
    }

    /// <summary>
    /// Acts on the current page. A fresh copy of its prefab goes to SkinManager with selectedColor,
    /// an event is sent with the prefab name, the choice is saved, and the screen returns to title.
    /// </summary>
    public void OnClickSelectSekinButton()
    {
        var prefab = skinDataList[currentIndex].skinData.SkinPrefab;

        // 所得できるスキンをTitle.Playerインスタンスに反映する
        var instance = Object.Instantiate(prefab);
        SkinManager.Instance.ChangeSkin(instance, selectedColor);

        SnowballEventManager.SendEventChangeSkin(prefab.name);

        UpdateSkinUIFromStatus();

        SkinManager.Instance.SelectSkin(skinDataList[currentIndex].skin, selectedColor);

        StateManager.Instance.ShiftTo(StateManager.Title);
    }

    /// <summary>
    /// Compares achievements by reference and returns the first matching entry, or null if no entry
    /// matches.
    /// </summary>
    public SkinUIData GetSkinFromAchievement(Achievement achievement)
    {
        return skinDataList.FirstOrDefault(data =>
        {
            return data.achievement == achievement;
        });
    }
}
