using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// A button with an on and an off look; bound to a setting, each click flips it.
/// </summary>
public class EffectButtonToggle : MonoBehaviour
{
    [SerializeField] private GameObject onContents;
    [SerializeField] private GameObject offContents;

    // The Button on this same object.
    public UnityEvent onClick => GetComponent<Button>().onClick;

    /// <summary>
    /// Shows the property's value, now and whenever it changes, and flips it on each click.
    /// </summary>
    public void Init(ReactiveProperty<bool> setting)
    {
        setting.Subscribe(ChangeContents);
        onClick.AddListener(() => setting.Value = !setting.Value);
    }

    public void ChangeContents(bool on)
    {
        onContents.SetActive(on);
        offContents.SetActive(!on);
    }
}
