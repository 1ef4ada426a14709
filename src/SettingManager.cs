/*
 * Loads the player's vibration, music and battery-saver choices from the "SnowballSetting" store,
 * exposes them as reactive properties, and applies and saves each change through subscriptions
 * registered in Awake. Because a UniRx ReactiveProperty sends its current value to a new
 * subscriber right away, every handler also runs once during Awake with the loaded value, and the
 * isInInit flag tells those first runs apart from later user changes. The class also holds
 * gameplay and ad tunables marked for remote config and exposes them as read-only properties.
 * After Awake, a coroutine waits until OnRemoteConfigFetched reports that the fetch has ended,
 * then moves the state machine to the title.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using HyperCasual.Storages;
using HyperCasual.User;
using HyperCasual.Vibration;
using HyperCasual;
using HyperCasual.RemoteConfig;

/// <summary>
/// Fields tagged with RemoteConfigValue are tied to the quoted keys; their initializers are the
/// values used in code unless something overwrites them.
/// </summary>
[RemoteConfigurable]
public class SettingManager : SingletonMonoBehaviour<SettingManager>
{
    /// <summary>
    /// Objects shown normally that are hidden while battery saver is on.
    /// </summary>
    [SerializeField]
    private GameObject[] offWhenBatterySaverON;
    /// <summary>
    /// Objects hidden normally that are shown while battery saver is on.
    /// </summary>
    [SerializeField]
    private GameObject[] offWhenBatterySaverOFF;

    /// <summary>
    /// Screen size captured in Awake before battery saver can halve it, so turning the saver off
    /// can restore it.
    /// </summary>
    private int defWidth;
    private int defHeight;

    private KeyValueStore store;

    private bool successFetch;
    private bool finished = false; //データ取得完了フラグ

    /// <summary>
    /// 設定に変更があったかどうか
    /// </summary>
    public bool isExistChanges { get; set; }

    /// <summary>
    /// リモートコンフィグから初期値を受け取ったかどうか
    /// </summary>
    public bool isFetchedRemoteConfigFirst { get; private set; }

    /// <summary>
    /// These initial values are replaced in Awake by the stored ones before any handler is
    /// subscribed.
    /// </summary>
    public ReactiveProperty<bool> RPEnableVibration = new ReactiveProperty<bool>(true);
    public ReactiveProperty<bool> RPEnableMusic = new ReactiveProperty<bool>(true);
    public ReactiveProperty<bool> RPEnableBatterySaver = new ReactiveProperty<bool>();
    public ReactiveProperty<int> RPLanguageSetting = new ReactiveProperty<int>();

    /// <summary>
    /// True only until the end of Awake, so handlers can skip feedback on their first,
    /// subscribe-time call.
    /// </summary>
    private bool isInInit = true;


    #region RemoteConfig
    /// <summary>スノーボールの反射を有効にする</summary>
    [RemoteConfigValue("enable_snowball_bounce")]
    public bool enableSnowballBounce;

    /// <summary>破壊可能なオブジェクトの壊れる処理を有効にする</summary>
    [RemoteConfigValue("enable_break_field")]
    public bool enableBreakField = true;

    /// <summary>命を救った報酬を次の試合へ持ち越す</summary>
    [RemoteConfigValue("enable_prev_life_saver_reward")]
    private bool enablePrevLifeSaverReward = true;

    /// <summary>名前を入力させる</summary>
    [RemoteConfigValue("enable_collect_name")]
    private bool enableCollectName = true;

    /// <summary>マッチングUIを有効にする</summary>
    [RemoteConfigValue("enable_matching_ui")]
    private bool enableMatchingUI;

    /// <summary>KOムービーを結果で実行する。</summary>
    [RemoteConfigValue("enable_kill_camera_result")]
    private bool enableKillCameraResult = true;

    /// <summary>この秒数遊ぶと広告表示フラグが建つ</summary>
    [RemoteConfigValue("intersticial_sec")]
    private int intersticialSec = 30;

    /// <summary>最初のレート依頼をするプレイ数</summary>
    [RemoteConfigValue("play_count_for_first_rate_dialog")]
    private int playCountForFistRating = 5;

    /// <summary>越境対戦ができるかどうか</summary>
    [RemoteConfigValue("enable_cross_platform")]
    private bool enableCrossPlatform;

    /// <summary>VIPルートを有効にする</summary>
    [SerializeField]
    private bool enableVipRoute = false;

    /// <summary>ゲーム内で好意的なレビュー依頼を行う</summary>
    [RemoteConfigValue("enable_ingame_praise")]
    private bool enableInGamePraise;

    /// <summary>敵AIが忖度を行うかどうか</summary>
    [RemoteConfigValue("enable_sontaku_ai")]
    private bool enableSontakuAI = true;

    /// <summary>勝敗の偏りを緩やかにする</summary>
    [RemoteConfigValue("victory_rate_dilution_count")]
    private int victoryRateDilutionCount = 6;

    /// <summary>難易度を個別に調整する</summary>
    [RemoteConfigValue("enable_individual_difficulty")]
    private bool enableIndividualDifficulty = true;

    /// <summary>プレイヤーが負けた時の敵の移動感度</summary>
    [RemoteConfigValue("enemys_move_sensitivity_when_player_lose")]
    private float enemysMoveSensitivityWhenPlayerLose = 0.06f;

    /// <summary>プレイヤーが勝った時の敵の移動感度</summary>
    [RemoteConfigValue("enemys_move_sensitivity_when_player_win")]
    private float enemysMoveSensitivityWhenPlayerWin = 0.13f;

    /// <summary>プレイヤーが負けた時のプレイヤーのふっとばし倍率</summary>
    [RemoteConfigValue("players_blow_power_when_player_lose")]
    private float playersBlowPowerRateWhenPlayerLose = 0.8f;

    /// <summary>プレイヤーが勝った時のプレイヤーのふっとばし倍率</summary>
    [RemoteConfigValue("players_blow_power_when_player_win")]
    private float playersBlowPowerRateWhenPlayerWin = 1.2f;

    /// <summary>プレイヤーが負けた時の敵のふっとばし倍率</summary>
    [RemoteConfigValue("enemys_blow_power_when_player_lose")]
    private float enemysBlowPowerRateWhenPlayerLose = 1.2f;

    /// <summary>プレイヤーが勝った時の敵のふっとばし倍率</summary>
    [RemoteConfigValue("enemys_blow_power_when_player_win")]
    private float enemysBlowPowerRateWhenPlayerWin = 0.8f;

    /// <summary>プレイヤーを狙うAIの倍率</summary>
    [RemoteConfigValue("attack_player_ai_magnification")]
    private float attackPlayerAiMagnification = 1.5f;

    /// <summary>初心者向けのガード壁を有効にする</summary>
    [RemoteConfigValue("guard_wall_for_beginner")]
    private bool guardWallForBeginner;

    /// <summary>ノックアウトがない時はインタースティシャルを出さない</summary>
    [RemoteConfigValue("no_intersticial_when_no_knockout")]
    private bool noIntersticialWhenNoKnockout;

    /// <summary>この回数詳細説明を優先して出す。</summary>
    [RemoteConfigValue("play_count_to_show_detailed_tutorial")]
    private int playCountToShowDetailedTutorial;

    /// <summary>「とじる」ボタンを表示するまでの秒数</summary>
    [RemoteConfigValue("time_to_display_tutorial_close_button")]
    private float timeToDisplayTutorialCloseButton = 6f;

    /// <summary>ノックアウト演出を有効にする</summary>
    [RemoteConfigValue("enable_knockout_effect")]
    private bool enableKnockoutEffect = false;

    /// <summary>初回プレイ時だけは少ない人数から始める。クリアできないのを防ぐ。</summary>
    [RemoteConfigValue("enable_small_number_at_first")]
    private bool enableSmallNumberAtFirst = false;

    /// <summary>初回プレイ時の人数</summary>
    [RemoteConfigValue("number_of_people_at_fist")]
    private int numberOfPeopleAtFirst = 4;

    /// <summary>結果報酬を確定させる</summary>
    [RemoteConfigValue("confirmed_result_reward")]
    private bool confirmedResultReward;

    /// <summary>結果報酬の頻度</summary>
    [RemoteConfigValue("result_reward_frequency")]
    private float resultRewardFrequency = 1;

    /// <summary>報酬視聴のセットの中で何回目の視聴から始めるか</summary>
    [RemoteConfigValue("order_of_viewing_reward_within_this")]
    private int orderOfViewingRewardWithinThis = int.MaxValue;

    /// <summary>順位が低い時にライフセーバーを贈る</summary>
    [RemoteConfigValue("enable_present_lifesaver_when_low_order")]
    private bool enablePresentLifeSaverWhenLowOrder;
    #endregion

    public bool EnableSnowballBounce => enableSnowballBounce;
    public bool EnableBreakField => enableBreakField;
    public bool EnablePrevLifeSaverReward => enablePrevLifeSaverReward;
    public bool EnableCollectName => enableCollectName;
    public bool EnableMatchingUI => enableMatchingUI;
    public bool EnableKillCameraResult => enableKillCameraResult;
    public float IntersticialSec => intersticialSec;
    public int PlayCountForFistRating => playCountForFistRating;
    public bool EnableCrossPlatform => enableCrossPlatform;
    /// <summary>
    /// Unlike its neighbours this value comes from the inspector, not from a remote config key.
    /// </summary>
    public bool EnableVipRoute => enableVipRoute;
    public bool EnableInGamePraise => enableInGamePraise;
    public bool EnableSontakuAI => enableSontakuAI;
    public int VictoryRateDilutionCount => victoryRateDilutionCount;
    public bool EnableIndividualDifficulty => enableIndividualDifficulty;
    public float EnemysMoveSensitivityWhenPlayerLose => enemysMoveSensitivityWhenPlayerLose;
    public float EnemysMoveSensitivityWhenPlayerWin => enemysMoveSensitivityWhenPlayerWin;
    public float PlayersBlowPowerRateWhenPlayerLose => playersBlowPowerRateWhenPlayerLose;
    public float PlayersBlowPowerRateWhenPlayerWin => playersBlowPowerRateWhenPlayerWin;
    public float EnemysBlowPowerRateWhenPlayerLose => enemysBlowPowerRateWhenPlayerLose;
    public float EnemysBlowPowerRateWhenPlayerWin => enemysBlowPowerRateWhenPlayerWin;
    public float AttackPlayerAiMagnification => attackPlayerAiMagnification;
    public bool GuardWallForBeginner => guardWallForBeginner;
    public bool NoIntersticialWhenNoKnockout => noIntersticialWhenNoKnockout;
    public int PlayCountToShowDetailedTutorial => playCountToShowDetailedTutorial;
    public float TimeToDisplayTutorialCloseButton => timeToDisplayTutorialCloseButton;
    public bool EnableKnockoutEffect => enableKnockoutEffect;
    public bool EnableSmallNumberAtFirst => enableSmallNumberAtFirst;
    public int NumberOfPeopleAtFirst => numberOfPeopleAtFirst;
    public bool ConfirmedResultReward => confirmedResultReward;
    public float ResultRewardFrequency => resultRewardFrequency;
    public int OrderOfViewingRewardWithinThis => orderOfViewingRewardWithinThis;
    public bool EnablePresentLifeSaverWhenLowOrder => enablePresentLifeSaverWhenLowOrder;

    private void Awake()
    {
        // With this on, the Android back button quits the app.
        Input.backButtonLeavesApp = true;
        // Every read and write below goes through this one store; the key names live in Keys.
        store = KeyValueStore.Get("SnowballSetting");

        // A missing key means on, so a fresh install starts with vibration and music enabled.
        RPEnableVibration.Value = !store.HasKey(Keys.vibration) || store.GetBool(Keys.vibration);
        RPEnableMusic.Value = !store.HasKey(Keys.music) || store.GetBool(Keys.music);
        // Battery saver is the reverse: off unless it was saved as true.
        RPEnableBatterySaver.Value = store.HasKey(Keys.batterySaver) && store.GetBool(Keys.batterySaver);

        // Kept as an int so the language tab can map it to its int options.
        RPLanguageSetting.Value = (int)LangLocalizer.GetLang();

        // Must run before the battery-saver subscription, whose first call may already halve the
        // resolution; for example 1080x1920 becomes 540x960.
        defWidth = Screen.width;
        defHeight = Screen.height;

        RPEnableMusic.Subscribe(state =>
        {
            if (state)
            {
                Debug.Log("musicon");
                // This handler runs during Awake, so an object named "UI" with an AudioSource has
                // to exist at that point.
                GameObject.Find("UI").GetComponent<AudioSource>().Play();
            }
            else
            {
                GameObject.Find("UI").GetComponent<AudioSource>().Stop();
            }
            store.Set(Keys.music, state);
            store.Save();
        });

        RPEnableVibration.Subscribe(state =>
        {
            VibrationManager.Instance.SetEnable(state);
            store.Set(Keys.vibration, state);
            store.Save();

            // Gives a test buzz only when the user turns vibration on later, not when the stored
            // value is applied at startup.
            if (!isInInit && state)
            {
                VibrationManager.Instance.Vibrate(VibrationManager.VibrationType.UnityVibrate);
            }
        });

        RPEnableBatterySaver.Subscribe(enabled =>
        {
            if (enabled)
            {
                // Saver mode caps the frame rate at 30 and halves both screen dimensions; off mode
                // restores 60 and the captured size.
                Application.targetFrameRate = 30;
                Screen.SetResolution(defWidth / 2, defHeight / 2, true);

                foreach (var item in offWhenBatterySaverON)
                {
                    item.SetActive(false);
                }
                foreach (var item in offWhenBatterySaverOFF)
                {
                    item.SetActive(true);
                }
            }
            else
            {
                Application.targetFrameRate = 60;
                Screen.SetResolution(defWidth, defHeight, true);
                
                foreach (var item in offWhenBatterySaverON)
                {
                    item.SetActive(true);
                }
                foreach (var item in offWhenBatterySaverOFF)
                {
                    item.SetActive(false);
                }
            }
            store.Set(Keys.batterySaver, enabled);
            store.Save();
            // Marks that the setting changed; SettingUI clears this flag each time the panel
            // opens.
            isExistChanges = true;
        });

        // Hands the language chosen on the settings screen to the localizer; the first call, made
        // during Awake with the stored or device language, is skipped.
        RPLanguageSetting.Subscribe(lang => { if (!isInInit) LangLocalizer.SetLangByUser((SystemLanguage)lang); PlayerPrefs.Save(); });
        // The battery-saver handler already set this flag during its subscribe-time call, so it is
        // cleared here to start with no changes.
        isExistChanges = false;
        // From here on, every emission is treated as a user change.
        isInInit = false;
        StartCoroutine(finishChecker());
    }

    // 共通設定の取得終了まで待つコルーチン
    private IEnumerator finishChecker()
    {
        // Only OnRemoteConfigFetched sets finished, so the title is reached only after that
        // callback, whether or not the fetch succeeded.
        yield return new WaitUntil(() => finished);
        StateManager.Instance.ShiftTo(StateManager.Title);
    }

    // Sent by RemoteConfigManager once the fetch has ended and the values are applied.
    private void OnRemoteConfigFetched(bool success)
    {
        successFetch = success;
        // Finished is set even on failure, but this flag is true only after a successful fetch.
        isFetchedRemoteConfigFirst = success;
        finished = true;
    }


    /// <summary>
    /// Clears every stored key; the reactive properties keep their current values until the next
    /// Awake reloads the defaults.
    /// </summary>
    [ContextMenu("DeleteSettingData")]
    public void DeleteSetting()
    {
        KeyValueStore.Get("SnowballSetting").RemoveAll();
    }


    public static void LogFirebaseInstanceID()
    {
    }

    /// <summary>
    /// Key names inside the "SnowballSetting" store; renaming one makes earlier saved values
    /// unreachable.
    /// </summary>
    private static class Keys
    {
        public static string vibration = "vibration";
        public static string music = "music";
        public static string batterySaver = "batterysaver";
    }
}
