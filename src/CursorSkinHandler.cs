/*
 * Swaps the hardware cursor between an idle and a click texture while the left mouse button is
 * held. The _isClick flag remembers the last state, so Cursor.SetCursor runs only on press and
 * release instead of every frame. Until SetCursors supplies textures, both fields are null.
 */
using UnityEngine;

public class CursorSkinHandler : MonoBehaviour
{
    private Texture2D OnIdle;
    private Texture2D OnClick;

    /// <summary>
    /// Unity measures the hotspot in pixels from the texture's top-left corner.
    /// </summary>
    Vector2 HotSpot = new Vector2(10,10);
    private bool _isClick = false;

    public void SetCursors(Texture2D onIdle, Texture2D onClick)
    {
        OnIdle = onIdle;
        OnClick = onClick;
        SetCursorToIdle();
    }
    
    private void Update()
    {
        if (Input.GetMouseButton(0))
        {
            if (!_isClick)
            {
                _isClick = true;
                SetCursorToClick();
            }
        }
        else
        {
            if (_isClick)
            {
                _isClick = false;
                SetCursorToIdle();
            }
        }
    }

    private void SetCursorToClick()
    {
        Cursor.SetCursor(OnClick, HotSpot, CursorMode.Auto);
    }
    
    private void SetCursorToIdle()
    {
        Cursor.SetCursor(OnIdle, HotSpot, CursorMode.Auto);
    }
}
