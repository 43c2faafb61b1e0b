/*
 * Forwards pointer down, up and click from this object to target1 when target1 is among all UI
 * objects under the pointer, so the event can reach an object this one covers.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class EventPermeate : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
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
        GameObject current = data.pointerCurrentRaycast.gameObject;        
        for (int i = 0; i < results.Count; i++)
        {
            // Hits are scanned in raycast order and only target1 receives the event, once, even if
            // it appears again further down.
            if(target1 == results[i].gameObject)
            {			
				ExecuteEvents.Execute(results[i].gameObject, data, function);
				return;
            }
        }
    }
}
