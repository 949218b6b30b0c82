/*
 * Relays each Unity EventSystem pointer callback this object receives (down, up, enter, exit,
 * click) to a matching public Action. Other code can then react by assigning delegates instead of
 * implementing the handler interfaces.
 */
#region Using Declarations
using UnityEngine;
using UnityEngine.EventSystems;

#endregion

public class PointerEventHandlerHelper : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler  {
    #region Delegates

    /// <summary>
    /// These are plain delegate fields: assigning with = replaces earlier handlers, while += adds
    /// to them.
    /// </summary>
    public System.Action<PointerEventData> OnPointerDownEvent;
    public System.Action<PointerEventData> OnPointerUpEvent;
    public System.Action<PointerEventData> OnPointerEnterEvent;
    public System.Action<PointerEventData> OnPointerExitEvent;
    public System.Action<PointerEventData> OnPointerClickEvent;
    
    #endregion

    /// <summary>
    /// Each handler skips the call when no delegate is set.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData) {
        if (OnPointerDownEvent != null) {
            OnPointerDownEvent(eventData);
        }
    }
    
    public void OnPointerUp(PointerEventData eventData) {
        if (OnPointerUpEvent != null) {
            OnPointerUpEvent(eventData);
        }
    }
    
    public void OnPointerEnter(PointerEventData eventData) {
        if (OnPointerEnterEvent != null) {
            OnPointerEnterEvent(eventData);
        }
    }
    
    public void OnPointerExit(PointerEventData eventData) {
        if (OnPointerExitEvent != null) {
            OnPointerExitEvent(eventData);
        }
    }
    
    public void OnPointerClick(PointerEventData eventData) {
        if (OnPointerClickEvent != null) {
            OnPointerClickEvent(eventData);
        }
    }
}
