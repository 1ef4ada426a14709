/*
 * Keeps a screen-space label with a player's name, rank icon and mythic rank number over that
 * player's object. Start subscribes the same position update to the late-update streams of the
 * CountDown, Game, LosePlayer and Result states, so the label follows the player after movement in
 * those states. SetPlayer must be called to supply the player. Until then, or once the player is
 * dead, the label is parked far off screen.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class NameAnchor : MonoBehaviour
{
    public Camera Camera;
    [SerializeField] private Text text;

    [SerializeField] private Image rankIcon;
    [SerializeField] private Text mythicRank;

    BallHolderController Player;
    private Transform Target;

    private void Start()
    {
        StateManager.CountDown.OnLateUpdate
            .Subscribe(a =>
            {
                updatePos();
            });

        StateManager.Game.OnLateUpdate
            .Subscribe(a =>
            {
                updatePos();
            });

        StateManager.LosePlayer.OnLateUpdate
           .Subscribe(a =>
            {
                updatePos();
            });

        StateManager.Result.OnLateUpdate
            .Subscribe(a =>
            {
                updatePos();
            });

    }

    private void updatePos()
    {
        if (Player == null || Player.isDead)
        {
            // Setting every axis to -10000 moves the label well outside the visible screen without
            // deactivating it.
            this.transform.position = Vector3.one * -10000;
            return;
        }

        Vector3 pos = RectTransformUtility.WorldToScreenPoint(Camera, Target.position);
        // The offset grows with the target's Y scale. For example, localScale.y 1.5 lifts the
        // label 120 pixels above the projected point.
        pos.y += 80 * Target.localScale.y;
        this.transform.position = pos;
    }

    public void SetPlayer(BallHolderController player)
    {
        Player = player;
        Target = player.transform;
        text.text = Player.PlayerName;
        rankIcon.sprite = RankIcons.Instance.GetImageFromIdx(player.Rank);
        // The mythic number is shown only for mythic ranks, and its text is filled in only in that
        // case.
        mythicRank.gameObject.SetActive(RankIcons.Instance.IsMythic(player.Rank));
        if (RankIcons.Instance.IsMythic(player.Rank))
        {
            mythicRank.text = RankIcons.Instance.MythicRankFromRank(player.Rank).ToString();
        }
    }

}
