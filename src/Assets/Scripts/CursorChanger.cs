/*
 * Swaps the system cursor to blackCursor while the pointer is over this UI element, unless
 * RebloomPauseManager.isGamePaused is set. The default cursor comes back on exit or when the
 * component is disabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CursorChanger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [Header("Obrázky Kurzoru")]
    [Tooltip("Černý kurzor pro najetí na bílou plochu")]
    public Texture2D blackCursor;

    public Vector2 hotspot = Vector2.zero;

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (RebloomPauseManager.isGamePaused) return;
        Cursor.SetCursor(blackCursor, hotspot, CursorMode.Auto);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
    }

    void OnDisable()
    {
        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
    }
}
