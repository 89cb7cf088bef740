/*
 * Remembers where a press starts, and on release during play measures the vertical drag from there
 * in units of 100 pixels.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ScrollZone : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    Vector3 start;

    public void OnPointerDown(PointerEventData eventData)
    {
        start = eventData.position;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (!GameScript.Playing)
            return;

        float diff = (eventData.position.y - start.y) / 100f;
    }
}
