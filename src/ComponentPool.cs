using UnityEngine;
using UniRx.Toolkit;
using Object = UnityEngine.Object;

/// <summary>
/// コンポーネント汎用プールクラス
/// プール解放時にはRentしたいGameObjectに
/// Tを継承させたコンポーネントを当然ながらもたせる必要がある
/// @param T コンポーネント
/// </summary>
public class ComponentPool<T> : ObjectPool<T> where T : Component
{
    /// <summary>
    /// 解放PrefabのClone元
    /// </summary>
    private readonly T prefab;

    /// <summary>
    /// 解放時の親プレハブ
    /// </summary>
    private readonly Transform parentTransform;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="parentTransform">親Transform</param>
    /// <param name="prefab">直属のPrefab</param>
    public ComponentPool(Transform parentTransform, T prefab)
    {
        this.parentTransform = parentTransform;
        this.prefab = prefab;
    }

    /// <summary>
    /// 解放インスタンスでオーバーライドするCreate関数
    /// </summary>
    /// <returns>作成したインスタンス</returns>
    protected override T CreateInstance()
    {
        //インスタンスを作成
        var result = Object.Instantiate(prefab);
        //親を特定
        result.transform.SetParent(parentTransform);
        //結果を返す
        return result;
    }
}
