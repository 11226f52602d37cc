/*
 * A ScrollRect whose three drag handlers are empty overrides, so dragging with the pointer never
 * moves its content.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DisabledDragScrollRect : ScrollRect
{
    public override void OnBeginDrag(PointerEventData eventData)
    {
        return;
    }

    public override void OnDrag(PointerEventData eventData)
    {
        return;
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        return;
    }
}
