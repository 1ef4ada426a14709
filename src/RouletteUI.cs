/*
 * Runs the reward roulette that opens from the result screen. When the Init state ends, it builds
 * the wheel once from the chosen reward table, giving each entry its cumulative start. Each spin
 * draws a random number, picks the entry whose range holds it, and tweens the wheel to an angle
 * inside that slice. It then shows the reward, invokes its action and staggers in the respin and
 * end buttons. Respin goes through a rewarded ad, and End returns via the Back state.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using LitJson;
using UniRx;
using HyperCasual;

/// <summary>
/// リザルト画面のルーレット
/// 
/// 報酬内容の記憶
/// </summary>
public class RouletteUI : MonoBehaviour
{
    /// <summary>
    /// One wheel entry. Probability is its share of the wheel in 0..1, and action runs when the
    /// wheel stops on it.
    /// </summary>
    [System.Serializable]
    public class RewardData
    {
        public float probability;
        public string text;
        public string subText;
        public Sprite icon;
        public Color baseColor;
        public Color textColor;
        public RoulettePart PartBasePrefab;
        public UnityEvent action;
        /// <summary>
        /// Computed at runtime by InitRouletteParts as the sum of all earlier probabilities, so it
        /// is not saved with the inspector data.
        /// </summary>
        [NonSerialized]
        public float accumulationProb;
    }

    [SerializeField]
    private BallHolderController player;

    [SerializeField]
    private Button StartSpinButton;
    [SerializeField]
    private Button ReSpinButton;
    [SerializeField]
    private Button EndButton;

    [SerializeField]
    private Transform rouletteRotaterBase;

    [SerializeField]
    private Image roulettePartitionPrefab;

    [SerializeField]
    private Transform RewardViewBase;
    [SerializeField]
    private Transform RewardViewLight;
    [SerializeField]
    private Image RewardViewIcon;
    [SerializeField]
    private Text RewardViewName;

    [SerializeField]
    private StarAnimation ExpStarPrefab;

    // 言語-ここから----
    [SerializeField, Space()]
    private Text textStartSpinButton;
    [SerializeField]
    private Text textReSpinButton;
    [SerializeField]
    private Text textNoThanksButton;
    // 言語-ここまで----
    [UnityEngine.SerializeField]
    private UnityAction test;

    [SerializeField]
    private RewardData[] rewards;

    [SerializeField]
    private RewardData[] rewardsForTest;

    /// <summary>
    /// The table actually in use, chosen once; being non-null also marks that the wheel has been
    /// built.
    /// </summary>
    private RewardData[] _rewards;

    /// <summary>
    /// Tracks the reveal coroutine so a new spin can stop it before the previous result's buttons
    /// appear.
    /// </summary>
    Coroutine buttonAnimationCoroutine;

    // Start is called before the first frame update
    private void Start()
    {
        gameObject.SetActive(false);

        // 言語-ここから----
        LangLocalizer.AddActiveChangeListener(() =>
        {
            textStartSpinButton.text = LangLocalizer.Loc("roulette.startspin");
            textReSpinButton.text = LangLocalizer.Loc("roulette.respin");
            textNoThanksButton.text = LangLocalizer.Loc("roulette.nothanks");
        });
        // 言語-ここまで----

        StateManager.RouletteUI.OnStart.Subscribe(a =>
        {
            gameObject.SetActive(true);

            EndButton.gameObject.SetActive(false);
            ReSpinButton.gameObject.SetActive(false);
            StartSpinButton.gameObject.SetActive(false);
            RewardViewBase.gameObject.SetActive(false);

            StartCoroutine(ShowStartButtonAnimation());
        });

        StateManager.RouletteUI.OnEnd.Subscribe(
            a => { gameObject.SetActive(false); }
            );

        // Turns the light behind the reward view while the roulette state is active.
        StateManager.RouletteUI.OnFixedUpdate.Subscribe(
            a => { RewardViewLight.Rotate(0, 0, -100 * Time.deltaTime); }
            );

        // The wheel is built when Init ends; the null guard inside makes any later Init end do
        // nothing.
        StateManager.Init.OnEnd.Subscribe(a => { InitRouletteParts(); });

        StartSpinButton.onClick.AddListener(() => { StartSpinRoulette(); });
        EndButton.onClick.AddListener(() => { StateManager.Instance.ShiftTo(StateManager.Back); });
        ReSpinButton.onClick.AddListener(() =>
        {
            AdController.Instance.ShowRewardBeforeSpineRoulette(
                () => StartSpinRoulette(),
                () => { }
            );
        });
    }

    // 大量に作成されるObjectが1F内で終われるようにするのに1F使ってOnUpdate入らないのに注意
    private void InitRouletteParts()
    {
        if (_rewards == null)
        {
            // The test table replaces the normal one when ConfirmedResultReward is set.
            _rewards = SettingManager.Instance.ConfirmedResultReward ? rewardsForTest : rewards;

            float sum = 0;
            for (int i = 0; i < _rewards.Length; i++)
            {
                // For probabilities 0.5, 0.3 and 0.2, this gives starts of 0, 0.5 and 0.8.
                _rewards[i].accumulationProb = sum;
                sum += _rewards[i].probability;
            }

            foreach (RewardData reward in _rewards)
            {
                RoulettePart roulettePartBase = Instantiate(reward.PartBasePrefab, rouletteRotaterBase);
                roulettePartBase.gameObject.SetActive(true);
                roulettePartBase.Set(reward);
            }

            // Partitions are created after all slices, so as later siblings they draw over them,
            // one at each slice's start angle.
            foreach (RewardData reward in _rewards)
            {
                Image roulettePartition = Instantiate(roulettePartitionPrefab, rouletteRotaterBase);
                roulettePartition.gameObject.SetActive(true);
                roulettePartition.transform.localRotation = Quaternion.Euler(0, 0, (-reward.accumulationProb) * 360f);
            }
        }
    }
    private void StartSpinRoulette()
    {
        // Stops a pending reveal so the previous result's respin and end buttons do not pop in
        // during this spin.
        if (buttonAnimationCoroutine != null)
            StopCoroutine(buttonAnimationCoroutine);

        ReSpinButton.gameObject.SetActive(false);
        EndButton.gameObject.SetActive(false);
        RewardViewBase.gameObject.SetActive(false);
        // Still showing while it slides out, so it takes no second tap meanwhile.
        StartSpinButton.interactable = false;

        StartSpinButton.transform.DOLocalMoveY(
            -600,
            0.8f
        )
        .SetRelative()
        .SetEase(Ease.InBack)
        .OnComplete(
            () =>
            {
                // Undoes the 600-unit drop after the button is hidden, so the next entry animation
                // starts from the original position.
                StartSpinButton.transform.localPosition += Vector3.up * 600;
                StartSpinButton.gameObject.SetActive(false);
            }
        );

        SpinRoulette();
    }

    private void SpinRoulette()
    {
        float p = UnityEngine.Random.value;

        // Takes the first entry whose end reaches p: with starts 0, 0.5 and 0.8 and p = 0.65, the
        // second entry wins. If the probabilities total less than 1 and p lands above the total,
        // nothing matches and the first entry is used.
        RewardData reward = _rewards.FirstOrDefault(r => r.accumulationProb + r.probability >= p) ?? _rewards[0];


        // The final angle is 12 to 17 full turns (integer Range excludes 18) plus a point 10% to
        // 90% across the slice, which keeps clear of partition lines. For a slice starting at 180
        // degrees and 108 wide, 12 turns and a draw of 0.5 give 4320 + 234 = 4554.
        float pos = reward.accumulationProb * 360;
        float angleLength = reward.probability * 360;

        // 後半はランダムで抽せれた報酬の分割線を決定する計算
        float targetAngle = UnityEngine.Random.Range(12, 18) * 360 + Mathf.Lerp(pos, pos + angleLength, UnityEngine.Random.value * 0.8f + 0.1f);
        // Starts from the wheel's current angle in 0..360, so each spin continues from where the
        // last one stopped.
        float angle = rouletteRotaterBase.localRotation.eulerAngles.z;

        // Accelerates to 40% of the target over 1.4 s. Both tweens write the shared angle, so the
        // second tween, delayed by the same 1.4 s, carries on from there and eases out over 7 s.
        DOTween.To(() => angle, n =>
        {
            angle = n;
            rouletteRotaterBase.localRotation = Quaternion.Euler(0, 0, n);
        }, targetAngle * 0.4f, 1.4f)
                .SetEase(Ease.InQuad);

        //7秒掛けて回転する
        DOTween.To(() => angle, n =>
        {
            angle = n;
            rouletteRotaterBase.localRotation = Quaternion.Euler(0, 0, n);
        }, targetAngle, 7.0f)
            .SetEase(Ease.OutExpo)
            .SetDelay(1.4f)
            // ルーレットが止まったら、値の増加・減少を行う
            .OnComplete(() =>
            {
                // The reveal and the reward happen only after the decelerating tween has
                // completed.
                buttonAnimationCoroutine = StartCoroutine(ShowButtonAnimation(reward));

                // 報酬を渡す
                reward.action.Invoke();
            });
    }

    /// <summary>
    /// After 0.4 s, the button is shown 80 units low and slides up 80 with an overshoot, ending
    /// where it was. It is made interactable again because a spin disables it.
    /// </summary>
    private System.Collections.IEnumerator ShowStartButtonAnimation()
    {
        yield return new WaitForSeconds(0.4f);
        StartSpinButton.gameObject.SetActive(true);
        StartSpinButton.interactable = true;
        StartSpinButton.transform.localPosition -= Vector3.up * 80;
        StartSpinButton.transform.DOLocalMoveY(
            80,
            0.8f
        )
        .SetRelative()
        .SetEase(Ease.OutBack);
    }

    private System.Collections.IEnumerator ShowButtonAnimation(RewardData reward)
    {
        RewardViewIcon.sprite = reward.icon;
        RewardViewIcon.gameObject.SetActive(false);
        
        // The localized sub-text comes first, followed by a space only when it is non-empty, then
        // the main text.
        RewardViewName.text = LangLocalizer.Loc(reward.subText) + (!string.IsNullOrEmpty(reward.subText) ? " " : string.Empty) + LangLocalizer.Loc(reward.text);
        RewardViewBase.gameObject.SetActive(true);
        RewardViewBase.localScale = Vector3.one * 0.5f;
        RewardViewBase.DOScale(1f, 1.2f)
            .SetEase(Ease.OutElastic);

        RewardViewIcon.gameObject.SetActive(true);
        RewardViewIcon.transform.DOScale(1, 0.7f)
            .SetDelay(0.45f)
            .SetEase(Ease.OutBack);

        // Respin appears 1.5 s into the reveal, and End 1 s after that.
        yield return new WaitForSeconds(1.5f);

        ReSpinButton.transform.localScale = Vector3.zero;
        ReSpinButton.transform.DOScale(Vector3.one, 0.4f)
            .SetEase(Ease.OutBack);
        ReSpinButton.gameObject.SetActive(true);

        yield return new WaitForSeconds(1f);

        EndButton.transform.localScale = Vector3.zero;
        EndButton.transform.DOScale(Vector3.one, 0.4f);
        EndButton.gameObject.SetActive(true);
        // Cleared so a later spin does not try to stop a coroutine that has already finished.
        buttonAnimationCoroutine = null;
    }

    /// <summary>
    /// Adds one life to the player. Being public and parameterless, it can be chosen as a reward's
    /// UnityEvent action.
    /// </summary>
    public void RewardOfAddLife()
    {
        player.LifeCount++;
    }

    /// <summary>
    /// Adds extra experience scaled by mul, then flies stars from the reward view to the rank
    /// gauge.
    /// </summary>
    public void RewardOfAddExp(float mul)
    {
        ScoreManager.Instance.AddExtExp(mul);
        StartCoroutine(CollectingStarsAnimation());
    }

    /// <summary>
    /// One lead star leaves after 0.6 s and refreshes the gauge when it arrives. It is followed by
    /// currentExp - 1 extra stars, clamped to 0..30.
    /// </summary>
    private System.Collections.IEnumerator CollectingStarsAnimation()
    {
        yield return new WaitForSeconds(0.6f);

        StarAnimation star = Instantiate(ExpStarPrefab, transform);
        star.gameObject.SetActive(true);

        Vector3 starPos = RewardViewBase.localPosition;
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
    /// Spawns one star per frame until count runs out; zero or negative counts spawn nothing.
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
}
