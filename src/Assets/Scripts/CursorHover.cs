/*
 * Shows hoverCursor while the pointer is over this element and defaultCursor otherwise, both with
 * the same hotSpot; Start applies the default before any hover.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CursorHover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [Header("Nastavení kurzorů")]
    public Texture2D defaultCursor;
    public Texture2D hoverCursor;

    public Vector2 hotSpot = Vector2.zero;

    void Start()
    {
        SetDefault();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        Cursor.SetCursor(hoverCursor, hotSpot, CursorMode.Auto);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        SetDefault();
    }

    void SetDefault()
    {
        Cursor.SetCursor(defaultCursor, hotSpot, CursorMode.Auto);
    }
}
