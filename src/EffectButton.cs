using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// A button drawn as a base and a cap image, both of which can be coloured.
/// </summary>
public class EffectButton : MonoBehaviour
{
    [SerializeField] private Image baseImage;
    [SerializeField] private Image capImage;

    // The Button on this same object.
    public UnityEvent onClick => GetComponent<Button>().onClick;

    /// <summary>
    /// One colour for the whole button, as the skin screen's colour swatches use it.
    /// </summary>
    public void SetColor(Color color)
    {
        SetColor(color, color);
    }

    public void SetColor(Color baseColor, Color capColor)
    {
        baseImage.color = baseColor;
        capImage.color = capColor;
    }
}
