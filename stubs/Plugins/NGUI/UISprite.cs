// Stand-in for NGUI's UISprite: a widget with a pixel width and height (no atlas is drawn).
using UnityEngine;

public class UISprite : MonoBehaviour
{
    public int width = 100;
    public int height = 100;

    // Snaps the sprite's local position to whole pixels.
    public void MakePixelPerfect()
    {
        // Unlike NGUI, width and height are not resized to the sprite.
        Vector3 pos = transform.localPosition;
        pos.x = Mathf.Round(pos.x);
        pos.y = Mathf.Round(pos.y);
        transform.localPosition = pos;
    }
}
