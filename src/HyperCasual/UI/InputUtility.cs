using UnityEngine;
using UnityEngine.EventSystems;

namespace HyperCasual.UI
{
    public static class InputUtility
    {
        /// <summary>
        /// Makes sure the scene has an event system (creating one when there is none) and sets
        /// how far, in pixels, a pointer must move before it counts as a drag.
        /// </summary>
        public static EventSystem CreateEventSystem(int dragThreshold)
        {
            EventSystem eventSystem = Object.FindObjectOfType<EventSystem>();
            if (eventSystem == null)
            {
                eventSystem = new GameObject("EventSystem").AddComponent<EventSystem>();
            }
            eventSystem.pixelDragThreshold = dragThreshold;
            return eventSystem;
        }
    }
}
