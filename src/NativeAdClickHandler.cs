/*
 * Receives pointer-down events through the EventSystem, and its handler runs no code.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class NativeAdClickHandler : MonoBehaviour, IPointerDownHandler {

    public void OnPointerDown(PointerEventData eventData) {

    }

}
