using UnityEngine;
using UnityEngine.UI;

namespace HyperCasual.Store.Purchase
{
    /// <summary>
    /// The button that buys a product; others listen to its clicks through _button.
    /// </summary>
    public class PurchaseButton : MonoBehaviour
    {
        public Button _button;

        private void Awake()
        {
            // Falls back to the Button on the same object when none was assigned.
            if (_button == null)
            {
                _button = GetComponent<Button>();
            }
        }
    }
}
