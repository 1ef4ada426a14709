/*
 * Runs the pre-match lobby: when the Matching state starts it fills pre-built slots with the
 * player and the active enemies, reveals the slots one at a time with random delays, then shifts
 * the state machine to CountDown. Start builds the slots once. joinedIndex is the shared cursor
 * that AddPlayer advances and the Matching start handler resets. When the setting disables this
 * UI, the lobby is skipped and the game goes straight to CountDown.
 */
using System.Collections;
using System.Collections.Generic;
using UniRx;
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class MatchingUI : MonoBehaviour
{
    [SerializeField] BallHolderController Player;
    [SerializeField] Transform matchingPlayersBase;
    [SerializeField] Transform matchingPlayerObj;
    [SerializeField] Transform joinedPlayerNameBase;
    [SerializeField] Text joinedPlayerNameText;
    [Space]
    [SerializeField] Text textMatching;

    List<Transform> matchingPlayerUIs = new();
    List<Text> joinedPlayerNames = new();

    int joinedIndex;

    void Start()
    {
        // Hidden until the Matching state starts; the handlers below toggle it.
        this.gameObject.SetActive(false);

        // Re-sets the title on every language change so the heading follows the current locale.
        LangLocalizer.AddActiveChangeListener(() =>
        {
            textMatching.text = LangLocalizer.Loc("matching.title");
        });

        // Slots are created once and sized by PlayerNum. The player plus the active enemies must
        // fit, or AddPlayer indexes past the lists.
        InitUI(GameRuleController.Instance.PlayerNum);

        // Two subscriptions to the same event: this one resets the cursor and shows the panel at
        // once, and the next one waits two frames before filling slots, so the panel is already
        // active when StartCoroutine runs.
        StateManager.Matching.OnStart
            .Subscribe(a =>
            {
                if (!SettingManager.Instance.EnableMatchingUI)
                {
                    this.gameObject.SetActive(false);
                    return;
                }
                joinedIndex = 0;
                this.gameObject.SetActive(true);
            });

        StateManager.Matching.OnStart
            .DelayFrame(2)
            .Subscribe(a =>
            {
                if (!SettingManager.Instance.EnableMatchingUI)
                {
                    // With the UI disabled, no slot is filled and matching ends straight away.
                    StateManager.Instance.ShiftTo(StateManager.CountDown);
                    return;
                }
                // The local player always takes slot 0, which the animation reveals first; enemies
                // follow in ActiveEnemies order.
                AddPlayer(Player, true);
                foreach (BallHolderController enemy in GameRuleController.Instance.ActiveEnemies)
                {
                    AddPlayer(enemy);
                }

                StartCoroutine(StartMatchingAnimation());
            });

        StateManager.Matching.OnEnd
            .Subscribe(a =>
            {
                this.gameObject.SetActive(false);
            });
    }

    void InitUI(int playerNum)
    {
        for (int i = 0; i < playerNum; i++)
        {
            var ui = Instantiate(matchingPlayerObj, matchingPlayersBase);
            var text = Instantiate(joinedPlayerNameText, joinedPlayerNameBase);
            ui.gameObject.SetActive(false);
            text.gameObject.SetActive(false);
            matchingPlayerUIs.Add(ui);
            joinedPlayerNames.Add(text);
        }
    }

    /// <summary>
    /// Puts the given model into the next free slot. It sets the rank icon, reparents the model
    /// under the slot with a fixed local pose, collapses the slot so the animation can grow it, and
    /// writes a join message that stays hidden. The player and the enemies get mirrored Y and Z
    /// rotations (150 vs -150).
    /// </summary>
    void AddPlayer(BallHolderController player, bool isPlayer = false)
    {
        Transform matchingUI = matchingPlayerUIs[joinedIndex];

        matchingUI.GetComponentInChildren<Image>(true).sprite
            = RankIcons.Instance.GetImageFromIdx(player.Rank);

        player.transform.SetParent(matchingUI.transform, false);
        player.transform.localPosition = new Vector3(0, 60, -50);
        player.transform.localRotation = isPlayer ? Quaternion.Euler(10, 150, -5) : Quaternion.Euler(10, -150, 5);
        player.transform.localScale = Vector3.one * 40;
        player.gameObject.SetActive(true);

        // Nearly flat rather than zero; StartMatchingAnimation overwrites this scale before
        // tweening Y back to 1.
        matchingUI.localScale = new Vector3(1, 0.001f, 0.001f);

        joinedPlayerNames[joinedIndex].text = LangLocalizer.Loc("matching.joined", player.PlayerName);
        joinedPlayerNames[joinedIndex].gameObject.SetActive(false);

        joinedIndex++;
    }

    /// <summary>
    /// Reveals slot 0 at once, then each later slot that InitUI created after a random delay, waits
    /// 1.3 s and hands over to CountDown.
    /// </summary>
    IEnumerator StartMatchingAnimation()
    {
        yield return new WaitForEndOfFrame();
        matchingPlayerUIs[0].localScale = new Vector3(1, 0f, 0.4f);
        matchingPlayerUIs[0].DOScaleY(1, 0.2f).SetEase(Ease.OutBack);
        matchingPlayerUIs[0].gameObject.SetActive(true);
        joinedPlayerNames[0].gameObject.SetActive(true);

        for (int i = 1; i < matchingPlayerUIs.Count; i++)
        {
            // Squaring favours short gaps: a value of 0.5 becomes 0.25, so the wait is 0.25 × 1.4
            // + 0.01 = 0.36 s. Every wait falls between 0.01 and 1.41 s.
            float randTime = UnityEngine.Random.value;
            randTime *= randTime;
            yield return new WaitForSeconds(randTime * 1.4f + 0.01f);

            matchingPlayerUIs[i].localScale = new Vector3(1, 0.001f, 0.4f);
            matchingPlayerUIs[i].DOScaleY(1, 0.2f).SetEase(Ease.OutBack);
            matchingPlayerUIs[i].gameObject.SetActive(true);
            joinedPlayerNames[i].gameObject.SetActive(true);
        }

        yield return new WaitForSeconds(1.3f);

        StateManager.Instance.ShiftTo(StateManager.CountDown);
    }
}
