/*
 * Passes its Grade to ChangeStar on this object or its parents whenever the pointer enters it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class StarClickHandler : MonoBehaviour, IPointerEnterHandler
{
    public int Grade;
    public void OnPointerEnter(PointerEventData eventData)
    {
        SendMessageUpwards("ChangeStar", Grade);
    }
}
