// What Unity's EventTrigger does for the scroll arrows and the inventory weapons: a press, a release and the pointer entering, each wired to a handler.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace TankMania.Run
{
    class PointerEvents : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler
    {
        public UnityEvent down = new UnityEvent(), up = new UnityEvent(), enter = new UnityEvent();

        public void OnPointerDown(PointerEventData eventData) => down.Invoke();
        public void OnPointerUp(PointerEventData eventData) => up.Invoke();
        public void OnPointerEnter(PointerEventData eventData) => enter.Invoke();

        public static GameObject Add(GameObject g, UnityAction onDown, UnityAction onUp)
        {
            var p = g.AddComponent<PointerEvents>();
            p.down.AddListener(onDown);
            p.up.AddListener(onUp);
            return g;
        }
    }
}
