/*
 * Passes pointer down, up and click events that reach this object on to target1, but only when
 * target1 is among the raycast hits under the pointer, so a covering layer can still let input
 * through to one chosen object.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class EventPermeate : MonoBehaviour, IPointerClickHandler,IPointerDownHandler,IPointerUpHandler
{
    [HideInInspector]
    public GameObject target1;
    [HideInInspector]
    public GameObject target2;
    public void OnPointerDown(PointerEventData eventData)
    {
       PassEvent(eventData, ExecuteEvents.pointerDownHandler);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        PassEvent(eventData, ExecuteEvents.pointerUpHandler);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        PassEvent(eventData, ExecuteEvents.pointerClickHandler);

    }

    public void PassEvent<T>(PointerEventData data, ExecuteEvents.EventFunction<T> function)
        where T : IEventSystemHandler
    {
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(data, results);
        for (int i = 0; i < results.Count; i++)
        {
            // Stops at the first hit that is target1; when target1 is null or not under the
            // pointer, nothing is forwarded.
            if (target1 == results[i].gameObject)
            {
                ExecuteEvents.Execute(results[i].gameObject, data, function);
                return;
            }
        }
    }
}
