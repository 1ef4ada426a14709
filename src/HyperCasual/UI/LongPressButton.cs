/*
 * Raises onLongPress once a pointer has stayed down for one second, summed from frame times;
 * releasing the pointer earlier cancels it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace HyperCasual.UI
{
    [RequireComponent(typeof(Button))]
    public class LongPressButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
	    public UnityEvent onLongPress = new UnityEvent();

	    private bool isPressed;
	    private float pressedTime;

	    private void Update()
	    {
		    if (isPressed && Time.time >= pressedTime)
		    {
			    pressedTime += Time.deltaTime;
			    if (pressedTime >= 1.0f)
			    {
				    // The flag is cleared before the event is invoked, so each press fires the
				    // event at most once.
				    isPressed = false;
				    onLongPress?.Invoke();
			    }
		    }
	    }

	    public void OnPointerDown(PointerEventData eventData)
	    {
		    isPressed = true;
		    pressedTime = 0;
	    }

	    public void OnPointerUp(PointerEventData eventData)
	    {
		    isPressed = false;
	    }
    }
}
