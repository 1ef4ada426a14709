/*
 * Builds one pool per pooled prefab (snowballs, crash, blow and knock-out particle effects, and
 * wheel trails) under this object's transform, then starts preloading each pool in Awake. Each
 * preload size is scaled by the player count from GameRuleController. Other code reaches the pools
 * through the read-only properties on the singleton instance.
 */
using UnityEngine;
using UniRx;

public class PoolManager : HyperCasual.SingletonMonoBehaviour<PoolManager>
{
    /// <summary>
    /// 生成するもの
    /// </summary>
    [SerializeField]
    SnowBall snowballPrefab;
    [SerializeField]
    ParticleForPool snowballCrashEffectPrefab;
    [SerializeField]
    ParticleForPool blowEffectPrefab;
    [SerializeField]
    ParticleForPool knockOutEffectPrefab;
    [SerializeField]
    TrailForPool wheelTrailPrefab;

    public ComponentPool<SnowBall> snowballPool { get; private set; }
    public ComponentPool<ParticleForPool> crashEffectPool { get; private set; }
    public ComponentPool<ParticleForPool> blowEffectPool { get; private set; }
    public ComponentPool<ParticleForPool> knockOutEffectPool { get; private set; }
    public ComponentPool<TrailForPool> wheelTrailPool { get; private set; }

    void Awake()
    {
        snowballPool = new ComponentPool<SnowBall>(transform, snowballPrefab);
        crashEffectPool = new ComponentPool<ParticleForPool>(transform, snowballCrashEffectPrefab);
        blowEffectPool = new ComponentPool<ParticleForPool>(transform, blowEffectPrefab);
        knockOutEffectPool = new ComponentPool<ParticleForPool>(transform, knockOutEffectPrefab);
        wheelTrailPool = new ComponentPool<TrailForPool>(transform, wheelTrailPrefab);

        // Preload sizes scale with PlayerNum. With 4 players this asks for 20 snowballs, 20 crash
        // effects, 12 blow effects, 4 knock-out effects and 24 trails. Each returned observable
        // gets an empty handler, so anything it emits is ignored. Awake relies on
        // GameRuleController.Instance already existing.
        snowballPool.PreloadAsync(GameRuleController.Instance.PlayerNum * 5, 1).Subscribe(a => { });
        crashEffectPool.PreloadAsync(GameRuleController.Instance.PlayerNum * 5, 1).Subscribe(a => { });
        blowEffectPool.PreloadAsync(GameRuleController.Instance.PlayerNum * 3, 1).Subscribe(a => { });
        knockOutEffectPool.PreloadAsync(GameRuleController.Instance.PlayerNum, 1).Subscribe(a => { });
        wheelTrailPool.PreloadAsync(GameRuleController.Instance.PlayerNum * 3 * 2, 1).Subscribe(a => { });
    }

}
