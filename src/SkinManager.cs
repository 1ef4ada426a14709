/*
 * SkinData is an asset linking a skin prefab with colour and VIP flags. SkinManager creates Model
 * instances from its prefab and colour arrays: random ones, optionally limited by rank, and the
 * player's own, whose skin comes from the HyperCasual.User skin settings and whose colour comes
 * from its own store. On Start it applies the saved choice to the player and plays a scale
 * animation that swaps the model shown in the title viewer.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using HyperCasual.User;
using HyperCasual.Storages;
using HyperCasual;

[CreateAssetMenu(menuName = "Snowballio/Create SkinData", fileName = "SkinData")]
public class SkinData : ScriptableObject
{
    public Model SkinPrefab;
    /// <summary>色を変えられるかどうか</summary>
    public bool CanChangeColor;
    /// <summary>Vip専用</summary>
    public bool isForVip;
}
public class SkinManager : SingletonMonoBehaviour<SkinManager>
{
    /// <summary>
    /// Lazy, so the store is opened on first use rather than when the component is created.
    /// </summary>
    private Lazy<KeyValueStore> kvs
       = new Lazy<KeyValueStore>(() => KeyValueStore.Get("SkinManagerSetting"));

    [SerializeField]
    private PlayerStateController PlayerState;

    [SerializeField]
    private Transform TitleSkinViewer;

    /// <summary>
    /// スキン
    /// 詳細はスキンのScriptを見ろ
    /// </summary>
    [SerializeField]
    private Model[] SkinPrefabs;

    /// <summary>
    /// 選択できる色
    /// </summary>
    public Color[] Colors;

    void Start()
    {
        var selectedSkin = GetSelectedSkin();
        ChangeSkin(selectedSkin, GetSelectedColor(selectedSkin.GetColor()));
    }

    /// <summary>
    /// ランダムなスキンを生成する
    /// </summary>
    public Model GetRandomSkin()
    {
        return GetSkin(UnityEngine.Random.Range(0, SkinPrefabs.Length), UnityEngine.Random.Range(0, Colors.Length));
    }

    /// <summary>
    /// ランク内の範囲でランダムなスキンを生成する
    /// </summary>
    public Model GetRandomSkin(int rank)
    {
        int Range = 0;
        // Random.Range with ints excludes the upper bound: rank 2 or lower picks from indices 0–7,
        // ranks 3–6 from 0–18 (so at least 19 prefabs are needed), and above 6 from all prefabs.
        if (rank <= 2)
        {
            Range = 8;
        }
        else if (rank > 6)
        {
            Range = SkinPrefabs.Length;
        }
        else
        {
            Range = 19;
        }
        return GetSkin(UnityEngine.Random.Range(0, Range), UnityEngine.Random.Range(0, Colors.Length));
    }

    public Model GetSkin(int skinIndex, int colorIndex)
    {
        // Each call makes a new instance, which the caller then owns.
        var skin = Instantiate(SkinPrefabs[skinIndex]);
        skin.SetColor(Colors[colorIndex]);
        return skin;
    }

    public Model GetSelectedSkin()
    {
        var skin = SettingsObject<HyperCasual.User.SkinManager>.Instance.GetSelectedSkin("Character");
        SkinData s = skin.Obj as SkinData;
        // Falls back to the first skin of the "Character" group when the selected entry is not
        // SkinData or has no prefab.
        if (s == null || s.SkinPrefab == null)
        {
            skin = SettingsObject<HyperCasual.User.SkinManager>.Instance.GetSkinGroup("Character").Skins[0];
            s = skin.Obj as SkinData;

        }
        return Instantiate(s.SkinPrefab);
    }

    /// <summary>
    /// カラーを取得する
    /// </summary>
    /// <param name="idx"></param>
    /// <returns></returns>
    public Color GetColorByIndex(int idx)
    {
        // The modulo wraps the index; for example idx 7 with 5 colours gives colour 2.
        return Colors[idx % Colors.Length];
    }

    public Color GetSelectedColor(Color defColor)
    {
        // With no saved colour the caller's default is used; Start passes the skin's own colour.
        if (!kvs.Value.HasKey("selectedColor"))
        {
            return defColor;
        }
        return kvs.Value.Get<Color>("selectedColor");
    }


    /// <summary>
    /// スキンをきるよ
    /// </summary>
    /// <param name="skin"></param>
    /// <param name="color"></param>
    public void SelectSkin(Skin skin, Color color)
    {
        // The skin choice is saved by the user settings object and the colour in this store; Start
        // needs both to restore the look.
        SettingsObject<HyperCasual.User.SkinManager>.Instance.SelectSkin(skin);
        kvs.Value.Set("selectedColor", color);
        kvs.Value.Save();
    }

    /// <summary>
    /// スキンを変更する
    /// </summary>
    /// <param name="model"></param>
    public void ChangeSkin(Model model, Color color)
    {
        // The given model goes to the player; the viewer animation creates its own copy of it.
        model.SetColor(color);
        PlayerState.ChangeSkin(model);
        StartCoroutine(SkinChangeAnimation(model));
    }


    /// <summary>
    /// スキンチェンジのアニメーション
    /// </summary>
    /// <param name="model"></param>
    /// <returns></returns>
    IEnumerator SkinChangeAnimation(Model model)
    {
        // Shrinks the viewer to zero over 0.3 s, then destroys the old model; an empty viewer
        // waits the same 0.3 s so the grow-back starts at the same time in both cases.
        if (TitleSkinViewer.childCount != 0)
        {
            TitleSkinViewer.transform.DOScaleY(0, 0.3f).SetEase(Ease.InCubic);
            TitleSkinViewer.transform.DOScaleX(0, 0.3f).SetEase(Ease.InCubic);
            TitleSkinViewer.transform.DOScaleZ(0, 0.3f).SetEase(Ease.InCubic);
            yield return new WaitForSeconds(0.3f);
            Destroy(TitleSkinViewer.GetChild(0).gameObject);
        }
        else
        {
            yield return new WaitForSeconds(0.3f);
        }
        // The new copy appears while the viewer is still at scale zero, so it is hidden until the
        // tweens below grow it.
        Instantiate(model, TitleSkinViewer, false);

        // Height springs back over 1.3 s while width and depth settle in 0.7 s; the coroutine ends
        // after 0.4 s and leaves the tweens running.
        TitleSkinViewer.transform.DOScaleY(1, 1.3f).SetEase(Ease.OutElastic);
        TitleSkinViewer.transform.DOScaleX(1, 0.7f).SetEase(Ease.OutQuint);
        TitleSkinViewer.transform.DOScaleZ(1, 0.7f).SetEase(Ease.OutQuint);
        yield return new WaitForSeconds(0.4f);
    }

    /// <summary>
    /// Clears only the saved colour, since the skin choice lives in the user settings; Unity also
    /// calls a method named Reset in the editor when the component is reset.
    /// </summary>
    [ContextMenu("Reset")]
    public void Reset()
    {
        kvs.Value.RemoveAll();
    }
}
