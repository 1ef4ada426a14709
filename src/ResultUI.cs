/*
 * Drives the end-of-match result screen. It stays hidden until the Result state starts. One frame
 * later it chooses between the ranking layout and the kill-cam layout, fills the header,
 * experience and kill texts, and runs two coroutines in parallel: one pops in the buttons and the
 * other flies experience stars to the rank gauge. Ranking rows are created once in Start and
 * filled from the bottom up as ScoreManager reports player names, with confirmedTopOrder as the
 * shared index. Result end and CountDown start reset that index so the next match fills the rows
 * again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;
using HyperCasual;

/// <summary>
/// 試合終了時のリザルト画面
/// 
/// 一位のプレイヤー名
/// 自身の順位
/// 
/// 経験値の表示
/// </summary>

public class ResultUI : MonoBehaviour
{
    [SerializeField]
    private BallHolderController player;

    [SerializeField]
    private GameObject UIforTop;
    [SerializeField]
    private GameObject UIforUnder2;
    [SerializeField]
    private Transform orderListBase;
    [SerializeField]
    private Order orderItemPrefab;

    [SerializeField]
    private Image OrderHeaderBase;
    [SerializeField]
    private Text OrderHeaderText;
    [SerializeField]
    private Text ExpText;
    [SerializeField]
    private Text KillCount;
    [SerializeField]
    private Text PlayerKillerName;
    [SerializeField]
    private Sprite HeaderImageTop3;
    [SerializeField]
    private Sprite HeaderImageUnder4;

    [SerializeField]
    private StarAnimation ExpStarPrefab;

    [SerializeField]
    private Button RewardRouletteButton;
    [SerializeField]
    private Button RewardGetLifeSaverButton;
    [SerializeField]
    private Button ContinueButton;

    [SerializeField]
    private Transform RouletteButotnIcon;

    // 言語-ここから----
    [SerializeField, Space()]
    private Text textContinueButton;
    [SerializeField]
    private Text textFreeRouletteButton;
    [SerializeField]
    private Text textRewardLifeSaverButton;
    // 言語-ここまで----

    [SerializeField]
    private Color[] orderColor;

    /// <summary>
    /// One row per player, created once in Start; index i shows place i + 1.
    /// </summary>
    private List<Order> orders = new List<Order>();

    /// <summary>
    /// The local player's row, set when its name is reported; the star animation starts from it
    /// when kill-cam mode is off.
    /// </summary>
    private Order playersElement;

    /// <summary>
    /// Zero-based index of the last row filled. It starts at the player count and is decremented
    /// before each fill, so the first name reported lands in the last place.
    /// </summary>
    private int confirmedTopOrder;

    /// <summary>
    /// Set by the double-exp button so that Continue skips the interstitial ad; cleared when Result
    /// ends.
    /// </summary>
    private bool watchReward;

    /// <summary>
    /// True only for a player who did not finish first while the kill-camera result setting is on,
    /// so first place always gets the ranking layout.
    /// </summary>
    bool isKillCamMode => SettingManager.Instance.EnableKillCameraResult && ScoreManager.Instance.playerOrder >= 2;

    // Start is called before the first frame update
    void Start()
    {
        // Hidden at startup; only the delayed Result start handler shows it.
        gameObject.SetActive(false);

        confirmedTopOrder = GameRuleController.Instance.PlayerNum;
        RewardRouletteButton.gameObject.SetActive(false);
        RewardGetLifeSaverButton.gameObject.SetActive(false);
        ContinueButton.gameObject.SetActive(false);

        // 言語-ここから----
        LangLocalizer.AddActiveChangeListener(
            () =>
            {
                textContinueButton.text = LangLocalizer.Loc("result.continue");
                textFreeRouletteButton.text = LangLocalizer.Loc("result.freeroulette");
                textRewardLifeSaverButton.text = LangLocalizer.Loc("result.getlifesaver");
            }
        );
        // 言語-ここまで----

        StateManager.CountDown.OnStart.Subscribe(
            a => { confirmedTopOrder = GameRuleController.Instance.PlayerNum; });
        
        // Delayed by one frame after the Result state starts, so the score and order values read
        // here are the ones as they stand a frame later.
        StateManager.Result.OnStart.DelayFrame(1).Subscribe(a =>
        {
            // Read once so that both layout toggles use the same value.
            bool killCamMode = isKillCamMode;

            UIforTop.SetActive(!killCamMode);
            UIforUnder2.SetActive(killCamMode);

            SetHeaderImage();
            gameObject.SetActive(true);

            StartCoroutine(ShowButtonAnimation());
            StartCoroutine(CollectingStarsAnimation());      

            ExpText.text = $"+{ScoreManager.Instance.currentExp}";
            KillCount.text = $" x {ScoreManager.Instance.KillPerOneGame}";
            // Empty when nobody landed the last blow on the player.
            PlayerKillerName.text = player.lastBlowPlayer != null ? LangLocalizer.Loc("result.killedby", player.lastBlowPlayer.PlayerName) : string.Empty;

            // 参加人数分のOrderを表示
            int playerNum = GameRuleController.Instance.PlayerNum;
            // Only as many rows as the current player count are shown. The rows themselves are
            // created once in Start, using the count at that time.
            for (int i = 0; i < playerNum; i++)
                orders[i].gameObject.SetActive(true);
            for (int i=playerNum; i<orders.Count; i++)
                orders[i].gameObject.SetActive(false);
        });

        StateManager.Result.OnEnd.Subscribe
        (
            a => {
                watchReward = false;
                gameObject.SetActive(false);
                RewardRouletteButton.gameObject.SetActive(false);
                RewardGetLifeSaverButton.gameObject.SetActive(false);
                ContinueButton.gameObject.SetActive(false);
                // Restores the starting index so the next match's first reported name fills the
                // last row again.
                confirmedTopOrder = GameRuleController.Instance.PlayerNum;

                // Rows are reset here and also once right after creation in Start, so every match
                // starts from the same row state.
                foreach (var order in orders)
                    order.Reset();
            }
        );

        // Called once per reported player, and names arrive from last place up. With 8 players,
        // the first call fills orders[7] (place 8) and the eighth call fills orders[0].
        ScoreManager.Instance.OnAddPlayerName += (player) =>
        {
            SetComfirmedOrderData(player);

            // 自分がPlayerだったら
            if (player.PlayerName == this.player.PlayerName)
            {
                // Uses the index that SetComfirmedOrderData has just decremented, which is the row
                // this name was written to.
                playersElement = orders[confirmedTopOrder];
                playersElement.SetIsPlayer();
            }
        };

        for (int i = 0; i < GameRuleController.Instance.PlayerNum; i++)
        {
            Order item = Instantiate(orderItemPrefab, orderListBase);
            orders.Add(item);
            // Places 1 to 3 get their own colours and every later place shares orderColor[3], so
            // that array needs at least four entries.
            item.SetOrder(i + 1, orderColor[Mathf.Min(i, 3)]);
        }

        // 言語-ここから----
        LangLocalizer.AddActiveChangeListener(() => {
            // Relabels the rows by their child order, which matches the orders list because they
            // are created under orderListBase in sequence; inactive rows count too, as the screen is
            // mostly hidden.
            int j = 0;
            foreach (var order in orderListBase.GetComponentsInChildren<Order>(true))
            {
                order.SetOrder(j + 1, orderColor[Mathf.Min(j, 3)]);
                j++;
            }
        });
        // 言語-ここまで----

        RewardRouletteButton.onClick.AddListener(() =>
        {
            // The roulette opens only from the ad's first callback; the second callback leaves the
            // screen as it is.
            AdController.Instance.ShowRewardBeforeSpineRoulette(
                () => StateManager.Instance.ShiftTo(StateManager.RouletteUI),
                () => { }
            );
        });

        RewardGetLifeSaverButton.onClick.AddListener(() =>
        {
            AdController.Instance.ShowRewardBeforeGetLifeSaverWhenResult(
                () =>
                {
                    // Grants one extra life and leaves the result screen without going through
                    // Continue.
                    player.LifeCount++;
                    StateManager.Instance.ShiftTo(StateManager.Back);
                },
                () => { }
            );
        });

        // Spins the roulette button icon at 180 degrees per second while Result is active.
        StateManager.Result.OnUpdate.Subscribe(
            a => { RouletteButotnIcon.Rotate(0, 0, 180 * Time.deltaTime); }
        );

        foreach (var order in orders)
            order.Reset();
    }

    /// <summary>
    /// Staggers the buttons. When the random check passes, a player at or above the configured
    /// place gets the roulette button after 1.7 s. A lower player gets the life-saver button after
    /// 1.95 s if that option is on; otherwise the coroutine waits 1.3 s. Continue appears 0.6 s
    /// later, so a third-place player with a threshold of 3 sees it after 2.3 s.
    /// </summary>
    private System.Collections.IEnumerator ShowButtonAnimation()
    {
        if(shouldViewRewardButton())
        {
            Button activeButton = null;

            if (ScoreManager.Instance.playerOrder <= SettingManager.Instance.OrderOfViewingRewardWithinThis)
            {
                yield return new WaitForSeconds(1.7f);
                activeButton = RewardRouletteButton;
            }
            else if(SettingManager.Instance.EnablePresentLifeSaverWhenLowOrder)
            {
                yield return new WaitForSeconds(1.95f);
                activeButton = RewardGetLifeSaverButton;
            }

            if (activeButton != null)
            {
                activeButton.gameObject.SetActive(true);
                // Starts from zero scale so the OutBack ease pops the button in with a slight
                // overshoot.
                activeButton.transform.localScale = Vector3.zero;
                activeButton.transform.DOScale(Vector3.one, 0.4f).SetEase(Ease.OutBack);
            }
            else
                yield return new WaitForSeconds(1.3f);

        }
        else
        {
            yield return new WaitForSeconds(1.3f);
        }

        yield return new WaitForSeconds(0.6f);

        ContinueButton.transform.localScale = Vector3.zero;
        ContinueButton.transform.DOScale(Vector3.one, 0.4f);
        ContinueButton.gameObject.SetActive(true);
    }

    private bool shouldViewRewardButton()
    {
        // Random.value lies in 0..1, so a frequency of 0.3 shows a reward button in about 30% of
        // results, and 0 shows none.
        return UnityEngine.Random.value < SettingManager.Instance.ResultRewardFrequency;
    }

    /// <summary>
    /// When more names arrive than there are places, the index drops below zero and the extra name
    /// writes nothing. Experience for a row is computed from that player's kill count and its
    /// place, confirmedTopOrder + 1.
    /// </summary>
    private void SetComfirmedOrderData(BallHolderController player)
    {
        // 人数分の１位から確定していく
        --confirmedTopOrder;

        if (confirmedTopOrder >= 0)
        {
            Order order = orders[confirmedTopOrder];

            order.SetName(player.PlayerName);
            order.SetIcon(player.Rank);
            order.SetExp(ScoreManager.CalcExp(player.killCount, confirmedTopOrder + 1));       
        }
    }

    private void SetHeaderImage()
    {
        int playerOrder = ScoreManager.Instance.playerOrder;
        OrderHeaderText.text = NumToOrderText(playerOrder);
        // The clamp maps places above 4 onto colour index 3 and maps 0 or less onto index 0. For
        // example, place 6 gets orderColor[3], the Under4 sprite and the generic ordinal text.
        OrderHeaderBase.color = orderColor[Mathf.Clamp(playerOrder-1, 0,3)];
        OrderHeaderBase.sprite = playerOrder >= 4 ? HeaderImageUnder4 : HeaderImageTop3;
    }

    private void backToTitle()
    {
        StateManager.Instance.ShiftTo(StateManager.Back);
    }

    /// <summary>
    /// After 0.6 s, one lead star flies to the rank gauge, starting from the experience text in
    /// kill-cam mode or from the player's row otherwise. The gauge refreshes only when that star
    /// arrives. Extra stars number currentExp - 1, clamped to 0..30, so 10 exp gives 10 stars in
    /// all and 50 exp gives 31.
    /// </summary>
    private System.Collections.IEnumerator CollectingStarsAnimation()
    {
        yield return new WaitForSeconds(0.6f);

        StarAnimation star = Instantiate(ExpStarPrefab, transform);
        star.gameObject.SetActive(true);

        Vector3 starPos;
        if (isKillCamMode)
            starPos = ExpText.transform.localPosition;
        else
            starPos = playersElement.StarPos + orderListBase.localPosition;

        Vector3 expPos = RankGauge.Instance.transform.localPosition;
        int count = Mathf.Clamp(ScoreManager.Instance.currentExp - 1, 0, 30);

        star.PlayLocal(starPos, expPos);
        star.OnComplete += () =>
        {
            RankGauge.Instance.OnUpdateView(ScoreManager.Instance.Exp);
        };

        StartCoroutine(AddExternalStar(count, starPos, expPos));
    }

    /// <summary>
    /// Spawns one star per frame, so 30 stars take 30 frames; zero or negative counts spawn
    /// nothing.
    /// </summary>
    private System.Collections.IEnumerator AddExternalStar(int count, Vector3 start, Vector3 goal)
    {
        while (count > 0)
        {
            count--;
            StarAnimation star = Instantiate(ExpStarPrefab, transform);
            star.gameObject.SetActive(true);
            star.PlayLocal(start, goal);
            yield return null;
        }
    }

    /// <summary>
    /// Places 1 to 3 have their own localized words; any other value, including 0 or negatives,
    /// goes through the generic key with the number inserted.
    /// </summary>
    public static string NumToOrderText(int order)
    {
        switch (order)
        {
            case 1:
                return LangLocalizer.Loc("order.first");
            case 2:
                return LangLocalizer.Loc("order.second");
            case 3:
                return LangLocalizer.Loc("order.third");
            default:
                return LangLocalizer.Loc("order.other", order.ToString());
        }
    }

    #region PublicButtonMethods
    /// <summary>
    /// Once the double-exp ad flow has been started, Continue returns at once. Otherwise the
    /// interstitial ad plays first, and the screen leaves only in its callback.
    /// </summary>
    public void OnClickContinueButton()
    {
        if (watchReward)
        {
            backToTitle();
            return;
        }

        AdController.Instance.ShowIntersticialWhenGameEnd(
            () =>
            {
                backToTitle();
            });
    }

    public void OnClickDoubleExpButton()
    {
        // Marked before the ad runs. The text shows double the experience at once, but the extra
        // experience is added only in the ad's first callback.
        watchReward = true;
        ExpText.text = $"+{ScoreManager.Instance.currentExp * 2}exp";

        AdController.Instance.ShowRewardWhenDoubleExp(
            () =>{ ScoreManager.Instance.AddExtExp(2); },
            () => { }
            );
    }
    #endregion
}
