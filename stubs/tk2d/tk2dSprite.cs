// Stands in for 2D Toolkit's tk2dSprite and tk2dClippedSprite: sprites; nothing is rendered.
using UnityEngine;

public class tk2dSprite : MonoBehaviour
{
    public int spriteId;

    public void SetSprite(string name)
    {
    }
}

public class tk2dClippedSprite : MonoBehaviour
{
    /// <summary>
    /// The shown part of the sprite, as fractions of its size.
    /// </summary>
    public Rect ClipRect;
    public Vector2 size = Vector2.one;

    /// <summary>
    /// Local bounds of the whole sprite, centred on its transform.
    /// </summary>
    public Bounds GetBounds()
    {
        return new Bounds(Vector3.zero, new Vector3(size.x, size.y, 0f));
    }
}
