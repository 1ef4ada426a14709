/*
 * Shows one label and value pair in the statistics panel, set together by UpdateStatus.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatisticsElement : MonoBehaviour
{
    [SerializeField] Text Key;
    [SerializeField] Text Value;

    public void UpdateStatus(string key, string value)
    {
        Key.text = key;
        Value.text = value;
    }
}
