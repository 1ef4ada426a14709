/*
 * Fills one row of a ranking list: placement text and colour, player name, experience, rank icon
 * and mythic rank number. Reset clears the row to the enemy background with empty texts and a
 * fully transparent icon. SetIsPlayer switches to the player background and the local player's
 * rank icon. SetIcon is what makes the icon visible again, by setting its colour to white.
 */
using UnityEngine;
using UnityEngine.UI;

public class Order : MonoBehaviour
{
    /// <summary>
    /// Sum of the experience text's local position and this row's local position.
    /// </summary>
    public Vector3 StarPos => this.expText.transform.localPosition + this.transform.localPosition;

    [SerializeField] private Sprite BaseImageForPlayer;
    [SerializeField] private Sprite BaseImageForEnemy;
    [SerializeField] private Image Base;
    [SerializeField] private Text orderText;
    [SerializeField] private Image rankIcon;
    [SerializeField] private Text playerName;
    [SerializeField] private Text expText;
    [SerializeField] private Text mythicRank;

    public void Reset()
    {
        this.Base.sprite = BaseImageForEnemy;
        this.playerName.text = string.Empty;
        this.expText.text = string.Empty;
        this.mythicRank.text = string.Empty;
        // Alpha 0 hides the icon while keeping its sprite, so hiding it needs no deactivation.
        this.rankIcon.color = new Color(0, 0, 0, 0);
    }

    public void SetIsPlayer()
    {
        this.Base.sprite = BaseImageForPlayer;
        this.rankIcon.sprite = RankIcons.Instance.GetImageFromIdx(ScoreManager.Instance.Rank);

    }

    public void SetOrder(int order, Color color)
    {
        // Places 4 and beyond ignore the passed colour. For example, order 5 is drawn in white
        // while order 1 keeps the given colour.
        if (order >= 4)
        {
            color = Color.white;
        }

        this.orderText.text = ResultUI.NumToOrderText(order);
        this.orderText.color = color;
    }

    public void SetName(string name)
    {
        this.playerName.text = name;
    }

    public void SetIcon(int rank)
    {
        this.rankIcon.sprite = RankIcons.Instance.GetImageFromIdx(rank);
        this.rankIcon.color = Color.white;
        // The mythic number object is shown only for mythic ranks, so any old text from a
        // non-mythic rank stays hidden.
        this.mythicRank.gameObject.SetActive(RankIcons.Instance.IsMythic(rank));
        if (RankIcons.Instance.IsMythic(rank))
        {
            this.mythicRank.text = RankIcons.Instance.MythicRankFromRank(rank).ToString();
        }
    }

    public void SetExp(int exp)
    {
        this.expText.text = exp.ToString();
    }

}
