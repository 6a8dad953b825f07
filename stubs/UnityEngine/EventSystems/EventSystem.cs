// Stand-in for Unity's UnityEngine.EventSystems.EventSystem (the current event system and which UI graphics lie under a screen point).
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        private static readonly List<EventSystem> activeSystems = new List<EventSystem>();

        public EventSystem()
        {
        }

        public static EventSystem current
        {
            get
            {
                activeSystems.RemoveAll(s => s == null);
                return activeSystems.Count > 0 ? activeSystems[0] : null;
            }
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (Graphic graphic in Graphic.AllGraphics())
            {
                if (!graphic.raycastTarget || !graphic.isActiveAndEnabled || !(graphic.transform is RectTransform))
                {
                    continue;
                }
                RectTransform rt = (RectTransform)graphic.transform;
                Rect local = rt.rect;
                Vector3 scale = rt.lossyScale;
                Vector3 origin = rt.position;
                Rect onScreen = new Rect(origin.x + local.x * scale.x, origin.y + local.y * scale.y, local.width * scale.x, local.height * scale.y);
                if (onScreen.Contains(eventData.position))
                {
                    raycastResults.Add(new RaycastResult());
                }
            }
        }

        private void OnEnable()
        {
            activeSystems.Remove(this);
            activeSystems.Add(this);
        }

        private void OnDisable()
        {
            activeSystems.Remove(this);
        }
    }
}
