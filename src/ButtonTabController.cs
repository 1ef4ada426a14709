/*
 * Binds a list of toggle buttons to one integer setting. A click writes that button's value and
 * highlights it alone, and Init highlights the button whose value matches the setting.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;

/// <summary>
/// ボタンの切り替えタブのコントローラー
/// </summary>
public class ButtonTabController : MonoBehaviour
{

    /// <summary>
    /// タブの切り替えイベント
    /// </summary>
    [SerializeField] private List<EffectButtonToggle> buttons;

    /// <summary>
    /// イベントのセットアップ
    /// </summary>
    public void Init(ReactiveProperty<int> setting, int[] customDefault = null)
    {
        int count = 0;
        foreach (var button in buttons)
        {
            // Without customDefault a button's value is its index; with it, the array must hold at
            // least one entry per button.
            int idx = customDefault == null ? count : customDefault[count];
            button.onClick.AddListener(() =>
            {           //もしボタンがおされたら
                setting.Value = idx;
                ChangeState(button);    //状態を変更、値を保存
            });

            if (setting.Value == idx) ChangeState(button);    //セットアップ
            count++;
        }
    }

    private void ChangeState(EffectButtonToggle clicked)
    {
        //まずすべてのグッズをデフォルト状態へ
        foreach (var button in buttons)
        {
            button.ChangeContents(false);
        }
        //好みのグッズ画像だけフォーカストへ
        clicked.ChangeContents(true);
    }
}
