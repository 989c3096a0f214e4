/*
 * Reports a BI event on each pointer click, keyed as the scene name and id joined by a dot, e.g.
 * "Menu.play".
 */
using Ixvelor.Bi;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class BIButton : MonoBehaviour, IPointerClickHandler
{
    public string id;
    public void OnPointerClick(PointerEventData eventData)
    {
        var evtId = string.Format("{0}.{1}", Application.loadedLevelName, id);
        
        BI.reportEvent(evtId, new Hashtable());
    }
}
