/*
 * Picks and runs a behaviour controller for a computer-driven snowball holder. Start reads the
 * holder component on the same object and two ground masks, then ChangeAI builds a fresh
 * controller for the chosen type. Each Update forwards to the current controller, and a holder
 * left in Wait is re-rolled into a random type once the Game state is active.
 */
using UnityEngine;
using HyperCasual;
using HyperCasual.Gameplay.SnowballThrow;

/// <summary>
/// SnowBallInputを継承しつつ
/// 各種AIの処理をラップするクラス
/// </summary>
public class AIInputWrapper : ISnowBallInput
{
    //! AIの種類
    public enum AiType : int
    {
        Random = 0,
        Stay,
        RandomWalk,
        AttackPlayer,
        Wait
    }

    private int normalMask; //!< 通常走行時の設置判定用レイヤーマスク
    private int fieldMask; //!< 崩壊するフィールド上での設置判定用レイヤーマスク
    private BallHolderController character; //!<プレイヤー

    //! インスタンスごとに固有の操作方向値を返す
    public override Vector3 Direction
    {
        get { return base.Direction; }
        set { base.Direction = value; }
    }

    private AIController ai = new AIControllerRandomWalk();
    private bool waiting; //!< Wait: an opening pause until the match begins
    private void Start()
    {
        character = GetComponent<BallHolderController>();
        normalMask = LayerMask.GetMask("FieldCollider");
        fieldMask = LayerMask.GetMask("FieldCollider", "BreakingField");

        //AIタイプランダムを用いることで初期化
        ChangeAI();
    }

    private void Update()
    {
        // Once the match begins, an enemy still in Wait takes up the AI that ChangeAI() picks.
        if (waiting && StateManager.Instance.NowStateIs(StateManager.Game)) ChangeAI();
        //AIの更新
        ai.Update();
    }

    /// <summary>
    /// インスタンスのAIを変更する
    /// </summary>
    public void ChangeAI(AiType type = AiType.Random)
    {
        // Only Wait sets the flag, so any other choice, including the re-roll made from Update,
        // clears it and stops further re-rolls.
        waiting = type == AiType.Wait;
        if (type == AiType.Random)
        {
            // Random never resolves to Stay or Wait. Early plays (PlayCount below 3) with the
            // setting on always get RandomWalk.
            if (SingletonMonoBehaviour<ScoreManager>.Instance.PlayCount < 3 && SingletonMonoBehaviour<SettingManager>.Instance.EnableSontakuAI) type = AiType.RandomWalk;
            else
            {
                // AttackPlayer chance: 0.5 in tournament rounds above 2, 0.1 in earlier rounds,
                // 0.4 outside tournaments.
                float prob;
                if (SingletonMonoBehaviour<TournamentManager>.Instance.isTournamentBattle)
                    prob = SingletonMonoBehaviour<TournamentManager>.Instance.currentRound > 2 ? 0.5f : 0.1f;
                else
                    prob = 0.4f;
                // Example: outside a tournament, VictoryRate 0.5 and magnification 2 give 0.4 ×
                // 0.5 × 2 = 0.4.
                if (SingletonMonoBehaviour<SettingManager>.Instance.EnableIndividualDifficulty)
                    prob *= SingletonMonoBehaviour<ScoreManager>.Instance.VictoryRate * SingletonMonoBehaviour<SettingManager>.Instance.AttackPlayerAiMagnification; //各プレイヤーの勝率と攻撃AI補正に応じて攻撃AIが発生する確率を補正
                type = Random.value < prob ? AiType.AttackPlayer : AiType.RandomWalk; //Stayは処理が異なる
            }
        }

        //タイプ判定後、該当するAIを作成
        switch (type)
        {
            case AiType.RandomWalk:
                ai = new AIControllerRandomWalk();
                break;
            case AiType.AttackPlayer:
                ai = new AIControllerAttackPlayer();
                break;
            // Wait shares the Stay controller and differs only by the waiting flag.
            case AiType.Wait:
            case AiType.Stay:
                ai = new AIControllerStay();
                break;
        }

        //作成したAIを初期化して本AIラッパーのAIを置き換える
        ai.Init(this, character, normalMask, fieldMask);
    }
}
