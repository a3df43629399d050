/*
 * Tracks whether the pointer is held down on this object through a static flag. The flag is set on
 * press, cleared on release, and shared by every instance.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace StrandedMod;

[RequireComponent(typeof(EventTrigger))]
public class WeatherSlider : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public static bool Drag;

    public void OnPointerDown(PointerEventData eventData)
    {
        Drag = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        Drag = false;
    }
}
