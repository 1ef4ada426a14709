/*
 * Drives the title screen. Start wires the buttons, localized texts and VIP panel once, and
 * UpdateTitleUI redraws everything each time the state machine enters Title. StateManager
 * subscriptions hide this screen when matching starts, hide the 3D title scene at countdown and
 * show the screen again after Back ends. The player name is loaded from and saved to the
 * "DefaultKVS" store, and the life-saver count lives on the Player controller. UpdateTitleUI and
 * the Matching handler share timerCoroutine, so a new countdown starts only while no handle is
 * held.
 */
using System;
using HyperCasual;
using HyperCasual.CrossPromotion;
using HyperCasual.Storages;
using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TitleUI : SingletonMonoBehaviour<TitleUI>
{
  [SerializeField] private Image TitleImage = default;
  [SerializeField] private Image TitleImageBase = default;
  [SerializeField] private Button TitleLogoButton = default;
  [SerializeField] private Sprite TitleNormal = default;
  [SerializeField] private Sprite TitleChinese = default;
  [SerializeField] private Sprite TitleNormalBase = default;
  [SerializeField] private Sprite TitleChineseBase = default;
  [SerializeField] private BallHolderController Player = default;
  [SerializeField] private InputField PlayerNameField = default;
  [SerializeField] private Image Blind = default;
  [SerializeField] private GameObject TitleScene = default;
  [SerializeField] private GameObject hasNewSkinIcon = default;
  [SerializeField] private Button OpenSettingButton = default;
  [SerializeField] private Button OpenStatisticsButton = default;
  [SerializeField] private Button PreviousRewardButton = default;
  [SerializeField] private GameObject ExtendLifeViewer = default;
  [SerializeField] private Transform NinjaAnchor = default;
  [SerializeField] private SkinData NinjaSkinData = default;
  
  [Space]
  [SerializeField] private Button TournamentButton = default;
  [SerializeField] private Text TournamentTimer = default;
  [SerializeField] private Text TournamentStatusText = default;

  [Space]
  [SerializeField] private Text textGetLifeSaver = default;
  [SerializeField] private Text textStartButton = default;
  [SerializeField] private Text textSkinButton = default;
  [SerializeField] private Text textNameFieldPlaceHolder = default;

  [Space]
  [SerializeField] private GameObject NoAdsButton = default;
  [SerializeField] private Button VipButton = default;
  [SerializeField] private CrossPromotionAdPlayer CrossPromoVideo = default;
  [Space]
  [SerializeField] private GameObject VipUIBase = default;
  [SerializeField] private Button VipCloseButton = default;
  [SerializeField] private Text textVipStartButton = default;
  [SerializeField] private Text textVipCloseButton = default;
  [SerializeField] private Text vipTitle = default;
  [SerializeField] private Text vipTitle2 = default;
  [SerializeField] private Text vipText1 = default;
  [SerializeField] private Text vipText2 = default;
  [SerializeField] private Text vipText3 = default;
  [SerializeField] private Text vipDesc = default;
  [SerializeField] private Text vipTextPrice = default;
  [SerializeField] private Button TermsOfUseButton = default;
  [SerializeField] private Button PrivacyPolicyButon = default;
  [SerializeField] private Sprite PremiumRibbonEn = default;
  [SerializeField] private Sprite PremiumRibbonZh = default;

  public event Action OnClickTitleLogo;

  /// <summary>
  /// Handle of the running TimerUpdater, or null. UpdateTitleUI starts a timer only while this is
  /// null, so every stop must also reset it.
  /// </summary>
  private Coroutine timerCoroutine;
  private KeyValueStore dataStore;
  /// <summary>
  /// Rest poses are captured in Start and restored by UpdateTitleUI after the logo-click animation
  /// has moved the logo and the ninja.
  /// </summary>
  private Vector3 titleLogoDefPos;
  private Transform ninjaTransform;
  private Vector3 ninjaDefPos;
  private Quaternion ninjaDefRot;

  void Start()
  {
    Blind.gameObject.SetActive(true);
    TitleScene.SetActive(true);
    VipUIBase.SetActive(false);

    InitVipUI();

    titleLogoDefPos = TitleLogoButton.transform.localPosition;

    // The registered callback uses the Simplified Chinese title sprites when that language is
    // active and the default sprites otherwise. It then refills the button texts from localization
    // keys.
    LangLocalizer.AddActiveChangeListener(() => {
      TitleImage.sprite = LangLocalizer.GetLang() == SystemLanguage.ChineseSimplified ? TitleChinese : TitleNormal;
      TitleImageBase.sprite = LangLocalizer.GetLang() == SystemLanguage.ChineseSimplified ? TitleChineseBase : TitleNormalBase;
      textGetLifeSaver.text = LangLocalizer.Loc("title.getlifesaver");
      textStartButton.text = LangLocalizer.Loc("title.start");
      textSkinButton.text = LangLocalizer.Loc("title.selectskin");
      textNameFieldPlaceHolder.text = LangLocalizer.Loc("title.nickname");
    });

    // Clicking the logo turns on its 2D physics and knocks the logo away at 0.9 s. At 2.5 s the
    // ninja jumps and dashes off. OnClickTitleLogo fires only when the dash ends, about 3.8 s
    // after the click (2.5 + 0.6 delay + 0.7 move). The logo and ninja stay displaced until
    // UpdateTitleUI puts them back.
    TitleLogoButton.onClick.AddListener(() => {
      var rigid = TitleLogoButton.GetComponent<Rigidbody2D>();
      rigid.simulated = true;

      DOVirtual.DelayedCall(0.9f, () => {
        rigid.AddForce(new Vector3(-100, 100, 0));
        // The second push is applied away from the body's centre, so it adds spin as well as
        // movement.
        rigid.AddForceAtPosition(new Vector3(-1, 1, 0), rigid.position + new Vector2(140, 140));
      });
      DOVirtual.DelayedCall(2.5f, () => {
        ninjaTransform.localRotation = Quaternion.Euler(10, 180, 0);
        ninjaTransform.DOLocalJump(ninjaTransform.localPosition, 100, 1, 0.6f).OnComplete(() => {
          ninjaTransform.localRotation = Quaternion.Euler(10, -150, 0);
        });
        // SetRelative makes -900 an offset, so the ninja moves 900 units left of wherever it
        // stands.
        ninjaTransform.DOLocalMoveX(-900, 0.7f).SetRelative().SetEase(Ease.InBack).SetDelay(0.6f).OnComplete(() => {
          OnClickTitleLogo?.Invoke();

          rigid.simulated = false;
          rigid.velocity = Vector2.zero;
          rigid.angularVelocity = 0;
        });
      });
    });

    dataStore = KeyValueStore.Get("DefaultKVS");
    Player.PlayerName = dataStore.Get<string>("PlayerName");
    PlayerNameField.text = Player.PlayerName;

    StateManager.Title.OnStart.Subscribe(a => UpdateTitleUI());
    // Clearing timerCoroutine here lets UpdateTitleUI start a fresh timer on the next Title entry.
    StateManager.Matching.OnStart.Subscribe(a => {
      gameObject.SetActive(false);
      CrossPromoVideo.Hide();
      if (timerCoroutine != null) {
        StopCoroutine(timerCoroutine);
        timerCoroutine = null;
      }
    });
    StateManager.CountDown.OnStart.Subscribe(a => {
      SDK.ShowAD(ADType.AD_Screen_Play);
      TitleScene.SetActive(false);
    });
    StateManager.Back.OnEnd.Subscribe(a => {
      gameObject.SetActive(true);
      if (SingletonMonoBehaviour<SettingManager>.Instance.EnableCrossPlatform) {
        CrossPromoVideo.Play();
      }
      else {
        CrossPromoVideo.Hide();
      }
    });
    OpenSettingButton.onClick.AddListener(() => {
      SDK.ShowAD(ADType.AD_Screen_Setting);
      SingletonMonoBehaviour<StateManager>.Instance.ShiftTo(StateManager.SettingUI);
    });
    OpenStatisticsButton.onClick.AddListener(() => {
      SDK.ShowAD(ADType.AD_Screen_Statistics);
      SingletonMonoBehaviour<StateManager>.Instance.ShiftTo(StateManager.StatisticsUI);
    });
    // The success callback grants a life saver only when the player has none, so this path only
    // ever raises the count from zero to one. The icon starts one unit above its position and
    // springs back down. The failure callback does nothing.
    PreviousRewardButton.onClick.AddListener(() => {
      SingletonMonoBehaviour<AdController>.Instance.ShowRewardWhenGetExtendLife(()=> {
        if (Player.LifeCount == 0) {
          var lastItemPos = ExtendLifeViewer.transform.position;
          ExtendLifeViewer.transform.position = lastItemPos + Vector3.up;
          ExtendLifeViewer.SetActive(true);
          ExtendLifeViewer.transform.DOMoveY(lastItemPos.y, 1.2f).SetEase(Ease.OutElastic);
          Player.LifeCount++;
          PreviousRewardButton.gameObject.SetActive(false);
        }
      }, () => {});
    });

    TournamentButton.onClick.AddListener(() => {
      SingletonMonoBehaviour<StateManager>.Instance.ShiftTo(StateManager.TournamentUI);
    });
    VipButton.onClick.AddListener(() => {
      OpenVipUI();
    });
    VipCloseButton.onClick.AddListener(() => {
      VipUIBase.SetActive(false);
    });
    TermsOfUseButton.onClick.AddListener(() => {
      Application.OpenURL(HyperCasual.Consent.ConsentManager.TermsURL);
    });
    PrivacyPolicyButon.onClick.AddListener(() => {
      Application.OpenURL(HyperCasual.Consent.ConsentManager.PrivacyPolicyURL);
    });
    SingletonMonoBehaviour<VipManager>.Instance.OnActiveNoAds += () => {
    };
    SingletonMonoBehaviour<VipManager>.Instance.OnActiveVip += CompletePurchasingVip;

    // The ninja model is built from the skin prefab under NinjaAnchor, scaled by 80 and pushed 100
    // units forward with shadows off. Its resulting pose is then saved as the rest pose.
    var ninja = Instantiate(NinjaSkinData.SkinPrefab, NinjaAnchor);
    ninja.transform.localScale *= 80;
    ninja.transform.localPosition += Vector3.forward * 100;
    foreach (var item in ninja.GetComponentsInChildren<MeshRenderer>()) {
      item.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
    }
    ninjaTransform = ninja.transform;
    ninjaDefPos = ninjaTransform.localPosition;
    ninjaDefRot = ninjaTransform.localRotation;

    // This shift must stay last. It fires Title.OnStart, and the UpdateTitleUI call that follows
    // reads ninjaTransform and the rest poses set above.
    StateManager.Instance.ShiftTo(StateManager.Title);
  }

  /// <summary>
  /// Rewrites the tournament countdown once per second until stopped. When the tournament is
  /// finished, it counts to the next local midnight; for example, at 22:15:30 it shows 01:44:30.
  /// Otherwise it counts down to FinishTime.
  /// </summary>
  IEnumerator TimerUpdater()
  {
    var waiter = new WaitForSeconds(1);
    while (true) {
      if (TournamentManager.Instance.isFinished) {
        var timeSpan = DateTime.Today + TimeSpan.FromDays(1) - DateTime.Now;
        TournamentTimer.text = timeSpan.ToString(@"hh\:mm\:ss");
      }
      else {
        var timeSpan = TournamentManager.Instance.FinishTime - DateTime.Now;
        TournamentTimer.text = timeSpan.ToString(@"hh\:mm\:ss");
      }
      yield return waiter;
    }
  }

  /// <summary>
  /// Puts the title screen back in its idle state on each Title entry. It restores the logo and
  /// ninja poses with physics off and asks VipManager for the login bonus. It then sets which
  /// purchase, reward and tournament items are visible.
  /// </summary>
  private void UpdateTitleUI()
  {
    TitleScene.SetActive(true);
    Blind.gameObject.SetActive(false);

    hasNewSkinIcon.SetActive( SkinUI.Instance.HasUnusedSkin );

    TitleLogoButton.transform.localPosition = titleLogoDefPos;
    TitleLogoButton.transform.localRotation = Quaternion.identity;
    ninjaTransform.localPosition = ninjaDefPos;
    ninjaTransform.localRotation = ninjaDefRot;
    var rigid = TitleLogoButton.GetComponent<Rigidbody2D>();
    rigid.simulated = false;
    rigid.velocity = Vector2.zero;
    rigid.angularVelocity = 0;

    VipUIBase.SetActive(false);
    SingletonMonoBehaviour<VipManager>.Instance.GetLoginBonus();

    var hasLifeSaver = Player.LifeCount > 0;
    // The previous-reward button shows only when the player has no life saver and SettingManager
    // enables that reward. A player who has one sees the life-saver icon drop in instead.
    PreviousRewardButton.gameObject.SetActive(!hasLifeSaver && SingletonMonoBehaviour<SettingManager>.Instance.EnablePrevLifeSaverReward);
    ExtendLifeViewer.SetActive(hasLifeSaver);
    if (hasLifeSaver) {
      var lastItemPos = ExtendLifeViewer.transform.position;
      ExtendLifeViewer.transform.position = lastItemPos + Vector3.up;
      ExtendLifeViewer.transform.DOMoveY(lastItemPos.y, 1.2f).SetEase(Ease.OutElastic);
    }

    // No-ads is offered only when neither no-ads nor VIP is owned. VIP is offered only when it is
    // not owned and the VIP route is enabled.
    NoAdsButton.SetActive(!SingletonMonoBehaviour<VipManager>.Instance.enableNoAds && !SingletonMonoBehaviour<VipManager>.Instance.enableVIP);
    VipButton.gameObject.SetActive(!SingletonMonoBehaviour<VipManager>.Instance.enableVIP && SingletonMonoBehaviour<SettingManager>.Instance.EnableVipRoute);

    // Coming back from a tournament battle sends the player straight to the tournament screen. The
    // rest of this method still runs after the shift.
    if (TournamentManager.Instance.isTournamentBattle) {
      StateManager.Instance.ShiftTo(StateManager.TournamentUI);
    }

    // Before round 1 has been played, no window has started, so the timer is stopped and the ready
    // text is shown. In every other case the timer runs.
    if (TournamentManager.Instance.currentRound == 1 && !TournamentManager.Instance.isFinished)
    {
      TournamentStatusText.text = string.Empty;
      TournamentTimer.text = LangLocalizer.Loc("tournament.canplay");
      if (timerCoroutine != null) {
        StopCoroutine(timerCoroutine);
        timerCoroutine = null;
      }
    }
    else
    {
      TournamentStatusText.text = TournamentManager.Instance.isFinished ? LangLocalizer.Loc("tournament.next") : LangLocalizer.Loc("tournament.canplay");
      if (timerCoroutine == null) {
        timerCoroutine = StartCoroutine(TimerUpdater());
      }
    }
  }

  public void OnClickStartButton()
  {
    StateManager.Instance.ShiftTo(StateManager.Matching);
  }

  /// <summary>
  /// Saves each edit of the name field to the store and to the Player. The name is also sent as an
  /// event, but only when SettingManager enables name collection.
  /// </summary>
  public void OnChangedName()
  {
    Player.PlayerName = PlayerNameField.text;
    dataStore.Set("PlayerName", Player.PlayerName);

    if (SingletonMonoBehaviour<SettingManager>.Instance.EnableCollectName) {
      SnowballEventManager.SendEventCollectPlayerName(PlayerNameField.text);
    }
  }

  public void OnClickSkinButton()
  {
    SDK.ShowAD(ADType.AD_Screen_Store);
    SingletonMonoBehaviour<StateManager>.Instance.ShiftTo(StateManager.SkinUI);
  }
  
  /// <summary>
  /// Registers the VIP panel's localized texts, passing 3 as the format argument of the skin line.
  /// The price text starts as "...".
  /// </summary>
  public void InitVipUI()
  {
    LangLocalizer.AddActiveChangeListener(() => {
      vipTitle.text = LangLocalizer.Loc("vip.title");
      vipTitle2.text = LangLocalizer.Loc("vip.title");
      vipText1.text = LangLocalizer.Loc("vip.skin", 3.ToString());
      vipText2.text = LangLocalizer.Loc("vip.ads");
      vipText3.text = LangLocalizer.Loc("vip.login");
      vipDesc.text = LangLocalizer.Loc("vip.description");
      textVipCloseButton.text = LangLocalizer.Loc("vip.no");
    });
    vipTextPrice.text = "...";
  }
  
  public void OpenVipUI()
  {
    VipUIBase.SetActive(true);
  }
  
  /// <summary>
  /// Applies a completed VIP purchase. The explicit UpdateTitleUI call comes after LifeCount is set
  /// to 1, so this redraw shows the life saver even when leaving the skin screen already redrew
  /// Title once.
  /// </summary>
  public void CompletePurchasingVip() 
  {
    if (SingletonMonoBehaviour<StateManager>.Instance.NowStateIs(StateManager.SkinUI)) {
      SingletonMonoBehaviour<StateManager>.Instance.ShiftTo(StateManager.Title);
    }
    VipUIBase.SetActive(false);
    NoAdsButton.SetActive(false);
    VipButton.gameObject.SetActive(false);
    Player.LifeCount = 1;
    UpdateTitleUI();
  }
}
