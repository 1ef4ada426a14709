/*
 * Maps a numeric rank to its icon, tier name and number within the tier. Every five ranks form one
 * named tier. Ranks at or past the last icon index count as mythic and carry their own count.
 */
using UnityEngine;
using HyperCasual;

public class RankIcons : SingletonMonoBehaviour<RankIcons>
{
    [SerializeField]
    Sprite[] rankIcons;

    public Sprite GetImageFromIdx(int rank)
    {
        return rankIcons[Mathf.Clamp(rank, 0, rankIcons.Length - 1)];
    }
    
    public bool IsMythic(int rank){
        return rank >= rankIcons.Length - 1;
    }
    public int MythicRankFromRank(int rank){
        // Example with 11 icons: rank 10 is the first mythic rank and gives 0, and rank 12 gives
        // 2.
        return rank - rankIcons.Length + 1;
    }

    /// return ex: "Rookie"
    public string RankNameFromRank(int rank)
    {
        // Clamped to the last name, so ranks past the final tier keep that tier's name.
        return ScoreManager.RankNames[Mathf.Min(rank / 5, ScoreManager.RankNames.Length - 1)];
    }
    public string LocalizedRankName(int rank){
        return LocalizedRankName(RankNameFromRank(rank));
    }
    public string LocalizedRankName(string rankName){
        return LangLocalizer.Loc("common.rank." + rankName);
    }

    /// rankをわかりやすくした数
    /// (a.rank5 -> 1, b.rank23 -> 4)
    public int partialRankFromRank(int rank){
        if(IsMythic(rank)){
            return MythicRankFromRank(rank);
        }
        return (rank % 5) + 1;
    }

    /// return ex: "Rookie 3"
    public string LocalizedCompleteRankName(int rank)
    {
        string rankName = RankNameFromRank(rank);
        int rankIdx = partialRankFromRank(rank);
        return $"{LocalizedRankName(rankName)} {rankIdx}";
    }


}
