/*
 * Lets clicks on a UI Image register only where its sprite has visible pixels. Unity's canvas
 * raycaster asks IsRaycastLocationValid about each hit point. The method turns the screen point
 * into a position inside the rect, maps it onto a pixel of the sprite's texture, and accepts the
 * click only if that pixel's alpha is above zero. Sliced images are mapped with nine-slice rules,
 * and every other image type is mapped proportionally.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(Image))]
public class CustomShapeButton : MonoBehaviour, ICanvasRaycastFilter
{
    /// <summary>
    /// Cached once in Start and read on every raycast.
    /// </summary>
    private Image _image;
    private Sprite _sprite;

    void Start()
    {
        _image = GetComponent<Image>();
    }

    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        // Re-read on each call, so a sprite swapped at runtime is tested against its new texture.
        _sprite = _image.sprite;
        // An image with no sprite is drawn as a plain rectangle, so all of it takes the raycast.
        if (_sprite == null)
            return true;

        var local = new Vector2();
        var rectTransform = (RectTransform) transform;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, sp, eventCamera, out local);

        // Moves the origin from the pivot to the bottom-left corner. With pivot 0.5 and width 200,
        // local x runs from -100..100 before this step and 0..200 after it.
        local = new Vector2(local.x + rectTransform.pivot.x*rectTransform.rect.width,
            local.y + rectTransform.pivot.y*rectTransform.rect.height);

        var spriteRect = _sprite.textureRect;
        var rect = rectTransform.rect;

        int x = 0;
        int y = 0;

        // Sliced: the border strips map one to one and the middle is stretched. With rect width
        // 200, left and right borders of 10, a sprite 50 wide and local.x 105, x = spriteRect.x +
        // 10 + 95/180*30, which floors to spriteRect.x + 25.
        switch (_image.type)
        {
            case Image.Type.Sliced:
                Vector4 b = _sprite.border;

                // X position
                if (local.x < b.x)
                {
                    x = Mathf.FloorToInt(spriteRect.x + local.x);
                }
                else if (local.x > rect.width - b.z)
                {
                    x = Mathf.FloorToInt(spriteRect.x + spriteRect.width - (rect.width - local.x));
                }
                else
                {
                    x = Mathf.FloorToInt(spriteRect.x + b.x + (local.x - b.x)/(rect.width - b.x - b.z)*(spriteRect.width - b.x - b.z));
                }

                // Y position
                if (local.y < b.y)
                {
                    y = Mathf.FloorToInt(spriteRect.y + local.y);
                }
                else if (local.y > rect.height - b.w)
                {
                    y = Mathf.FloorToInt(spriteRect.y + spriteRect.height - (rect.height - local.y));
                }
                else
                {
                    y = Mathf.FloorToInt(spriteRect.y + b.y + (local.y - b.y)/(rect.height - b.y - b.w)*(spriteRect.height - b.y - b.w));
                }
                break;
            default:
            {
                // Proportional mapping: local.x 50 in a rect 200 wide, with a sprite 64 wide,
                // gives spriteRect.x + 16.
                x = Mathf.FloorToInt(spriteRect.x + spriteRect.width*local.x/rect.width);
                y = Mathf.FloorToInt(spriteRect.y + spriteRect.height*local.y/rect.height);
                break;
            }
        }

        try
        {
            var color = _sprite.texture.GetPixel(x, y);
            return color.a > 0;
        }
        catch (UnityException)
        {
            // GetPixel throws on a texture that isn't readable. The component then removes itself,
            // so later raycasts are no longer filtered by it.
            Debug.LogError("Mask texture not readable, set your sprite to Texture Type 'Advanced' and check 'Read/Write Enabled'");
            Destroy(this);
            return false;
        }
    }
}
