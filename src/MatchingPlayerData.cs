/*
 * Hosts a player's model on a matching-screen entry and pops the entry open by scaling it from
 * flat to full height.
 */
using UnityEngine;
using UnityEngine.UI;
using HyperCasual;
using DG.Tweening;

public class MatchingPlayerData : MonoBehaviour{
    [SerializeField] private Image rankIcon;

    public void SetModel(Model modelInstance)
    {
        modelInstance.transform.SetParent(this.transform);
        //	ブレンドシェイプ、エフェクトの座標、回転が変わってしまう
        modelInstance.transform.localPosition = new Vector3(0f, 80f, -50f);
        modelInstance.transform.rotation = Quaternion.Euler(4f, 145f, -4f);
        modelInstance.transform.localScale = new Vector3(60f, 60f, 60f);
    }

    public void Open()
    {
        transform.localScale = new Vector3(1f, 0f, 1f);
        // Over 0.2 s; OutBack overshoots slightly past 1 before settling.
        transform.DOScaleY(1f, 0.2f).SetEase(Ease.OutBack);
    }
}
