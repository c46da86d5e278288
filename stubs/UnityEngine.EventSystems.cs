// Stands in for UnityEngine.EventSystems: UI raycasts, which find nothing here (no UI is laid out).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        private static EventSystem s_current;

        /// <summary>The scene's event system; made on first use, as a scene would hold one.</summary>
        public static EventSystem current => s_current ? s_current : (s_current = new GameObject("EventSystem").AddComponent<EventSystem>());

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
        }
    }

    public class PointerEventData
    {
        public Vector2 position { get; set; }

        public PointerEventData(EventSystem eventSystem)
        {
        }
    }

    public struct RaycastResult
    {
    }
}
