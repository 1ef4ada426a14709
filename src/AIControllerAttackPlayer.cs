using UnityEngine;
using HyperCasual;
using HyperCasual.Gameplay.SnowballThrow;

public class AIControllerAttackPlayer : AIControllerRandomWalk
{
    protected override void UpdateAiStatus()
    {
        // If you don't hold a ball, act in the same way as AIControllerRandomWalk. 
        if (character.heldBall == null)
        {
            base.UpdateAiStatus();
            return;
        }

        // If the ball is too small, ignore the player and return the AIControllerRandomWalk operation.
        if (character.heldBall.Size < UnityEngine.Random.Range(1.5f, 2.5f))
        {
            UpdateIntervalTime = UnityEngine.Random.Range(1.0f, 2.5f);

            // Points from the player to this AI, so within 3 units it flees, with up to ±0.3 of
            // jitter on x and z.
            var difPos = input.transform.position - GameRuleController.Instance.Player.transform.position;            
            if (difPos.magnitude < 3)
            {
                input.Direction = difPos + new Vector3(UnityEngine.Random.Range(-0.3f, 0.3f), 0, UnityEngine.Random.Range(-0.3f, 0.3f));
            }
            else
            {
                base.UpdateAiStatus();
            }
            return;
        }
            
        // attack the player
        UpdateIntervalTime = UnityEngine.Random.Range(0.1f, 0.7f);
        var dif = GameRuleController.Instance.Player.transform.position - input.transform.position;
        // Flattened so height differences don't tilt the heading; normalized for full input.
        dif.y = 0;
        dif = dif.normalized;
        input.Direction = dif;
    }

    
    protected override void ThoughtShooting()
    {
        if (this.character?.heldBall == null) return;
        // Drawn separately from the movement gate, so a ball of size 2 may chase the player yet
        // not shoot.
        if (this.character.heldBall.Size < UnityEngine.Random.Range(1.5f, 2.5f)) return;

        float threshold = 0;
        // Threshold on facing versus player direction: 0.95 needs about 18° or less, while -0.7
        // fires at anything within about 134°.
        if (ScoreManager.Instance.currentPlayTime < 5 && SettingManager.Instance.EnableSontakuAI)
        {                
            // This is the opening of the game. For tutorial sontaku, the winner will actively hit the opponent.
            threshold = -0.7f;
        }
        else
        {
            threshold = 0.95f;
        }
            
        // prediction the appropriate time to shoot
        if (Vector3.Dot((GameRuleController.Instance.Player.transform.position - input.transform.position).normalized, input.transform.forward) > threshold)
        {
            character.Shoot();
        }

        // Runs after UpdateAiStatus, so it overrides the 0.1–0.7 s attack interval chosen in the
        // same tick.
        UpdateIntervalTime = UnityEngine.Random.Range(1.0f, 2.5f);
    }
}
