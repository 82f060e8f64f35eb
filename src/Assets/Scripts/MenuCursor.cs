/*
 * Swaps the mouse cursor texture while the pointer is over this UI element, using one shared
 * hotspot for both textures.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MenuCursor : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [Header("Nastavení kurzorů")]
    public Texture2D defaultCursor;
    public Texture2D hoverCursor;
    /// <summary>
    /// The click point's offset from the texture's top-left corner; zero means the top-left pixel.
    /// </summary>
    public Vector2 hotSpot = Vector2.zero;

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (hoverCursor != null)
        {
            Cursor.SetCursor(hoverCursor, hotSpot, CursorMode.Auto);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (defaultCursor != null)
        {
            Cursor.SetCursor(defaultCursor, hotSpot, CursorMode.Auto);
        }
    }
}
