/*
 * Reports whether a pointer is held on this UI element, set on press and cleared on release.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonDown : MonoBehaviour, IPointerDownHandler,IPointerUpHandler
{
    public bool buttonPressed;
    
    public void OnPointerDown(PointerEventData eventData)
    {
        buttonPressed = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        buttonPressed = false;
    }
}
