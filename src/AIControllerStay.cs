/*
 * Keeps the AI character still by zeroing its direction every frame, with nothing else running.
 */
using UnityEngine;
using HyperCasual;
using HyperCasual.Gameplay.SnowballThrow;

public class AIControllerStay : AIControllerRandomWalk
{
    public override void Update()
    {
        input.Direction = Vector2.zero;
    }
}
