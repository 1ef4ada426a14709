/*
 * Settings panel that binds its toggles and language tab to SettingManager's reactive properties,
 * so a tap changes the shared value and SettingManager's handlers apply and save it. The panel
 * starts hidden and off to the right; entering the SettingUI state activates it and slides it in,
 * leaving that state slides it out and deactivates it when the tween ends. Text labels are
 * refreshed whenever the localizer changes the active language.
 */
using DG.Tweening;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

public class SettingUI : MonoBehaviour
{
    [SerializeField] private Button BackButton;
    [SerializeField] private EffectButtonToggle VibrationButton;
    [SerializeField] private EffectButtonToggle musicButton;
    [SerializeField] private EffectButtonToggle BatterySaverButton;
    [SerializeField] private ButtonTabController LanguageTab;
    [SerializeField] private Transform Base;

    [SerializeField] private Text AttentionText;

    [Space, SerializeField] private Text textQuality;
    [SerializeField] private Text textQualityHigh;
    [SerializeField] private Text textQualityLow;

    private void Start()
    {
        // The rest of Start still runs after the object is deactivated, so all the listeners below
        // are in place while the panel is hidden.
        gameObject.SetActive(false);

        LangLocalizer.AddActiveChangeListener(() =>
        {
            AttentionText.text = LangLocalizer.Loc("setting.requirereboot");

            textQuality.text = LangLocalizer.Loc("setting.quality");
            textQualityHigh.text = LangLocalizer.Loc("setting.quality.high");
            textQualityLow.text = LangLocalizer.Loc("setting.quality.low");
        });

        // Moves the panel 800 units to the right; the open and close tweens are relative ±800, so
        // x goes 0 → 800 → 0 → 800 across a show and hide.
        Base.localPosition += Vector3.right * 800;
        StateManager.SettingUI.OnStart.Subscribe(_ =>
        {
            // Clears the flag so changes made during this visit can be detected.
            SettingManager.Instance.isExistChanges = false;
            gameObject.SetActive(true);
            Base.DOLocalMoveX(-800, 0.5f).SetRelative().SetEase(Ease.OutBack);
        });

        StateManager.SettingUI.OnEnd.Subscribe(_ =>
        {
            Base.DOLocalMoveX(800, 0.5f).SetRelative().SetEase(Ease.InBack).OnComplete(() =>
            {
                gameObject.SetActive(false);
            });
        });

        BackButton.onClick.AddListener(() =>
        {
            StateManager.Instance.ShiftTo(StateManager.Title);
        });

        VibrationButton.Init(SettingManager.Instance.RPEnableVibration);
        BatterySaverButton.Init(SettingManager.Instance.RPEnableBatterySaver);

        musicButton.Init(SettingManager.Instance.RPEnableMusic);
        // The int values of the selectable languages, matching the int form kept in
        // RPLanguageSetting.
        LanguageTab.Init(SettingManager.Instance.RPLanguageSetting, new[]{
            (int)SystemLanguage.English,
            (int)SystemLanguage.Japanese,
            (int)SystemLanguage.ChineseSimplified
        });
    }
}
