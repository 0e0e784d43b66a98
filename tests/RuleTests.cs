/*
 * Checks alpha hit testing on CustomShapeButton and the text lookup of LanguageController and
 * LocalizeText. The shape helper builds a button whose 4x4 sprite covers a 100x100 rect and runs
 * one frame. tap gives points from the bottom-left corner and moves them to the centre-based
 * coordinates the button receives.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RuleTests : GameTest {
    // A 4x4 sprite on a 100x100 rect whose only opaque pixel is the bottom-left one.
    CustomShapeButton shape(Image.Type type, bool readable = true) {
        var texture = new Texture2D(4, 4);
        texture.SetPixel(0, 0, new Color(1, 1, 1));
        // Apply with its second argument true makes the texture unreadable, which the error test
        // relies on.
        if (!readable) texture.Apply(false, true);
        var button = new GameObject("shape", typeof(RectTransform)).AddComponent<CustomShapeButton>();
        ((RectTransform) button.transform).sizeDelta = new Vector2(100, 100);
        var image = button.GetComponent<Image>();
        image.type = type;
        image.sprite = new Sprite { texture = texture, textureRect = new Rect(0, 0, 4, 4), border = new Vector4(1, 1, 1, 1) };
        Engine.Frame();
        return button;
    }
    /// <summary>
    /// Local coordinates are centred on the rect, so 50 is subtracted on each axis.
    /// </summary>
    static bool tap(CustomShapeButton button, float x, float y) { return button.IsRaycastLocationValid(new Vector2(x - 50, y - 50), null); }

    [Fact]
    public void customShapeAcceptsOnlyOpaquePixels() {
        // Simple stretches each pixel over 25 units, so (10, 0.5) lands on pixel 0,0 and (95, 95)
        // on the clear pixel 3,3.
        Assert.True(tap(shape(Image.Type.Simple), 10, 0.5f));
        Assert.False(tap(shape(Image.Type.Simple), 95, 95));
        // Sliced keeps the 1-pixel border unstretched, so the point still hits at (0.5, 0.5) but
        // no longer at x = 10.
        Assert.True(tap(shape(Image.Type.Sliced), 0.5f, 0.5f));
        Assert.False(tap(shape(Image.Type.Sliced), 10, 0.5f));
    }

    [Fact]
    public void unreadableTextureLogsAndRemovesTheFilter() {
        var button = shape(Image.Type.Simple, false);
        // After a frame, an unreadable texture logs one error and the component is removed from
        // its object.
        Assert.False(tap(button, 0.5f, 0.5f));
        Engine.Frame();
        Assert.Equal(1, count("Error: Mask texture not readable"));
        Assert.Null(button.gameObject.GetComponent<CustomShapeButton>());
    }

    [Fact]
    public void textsFollowTheSystemLanguage() {
        Assert.Equal("Yes", LanguageController.GetString("yes"));
        // An unknown key comes back as the key itself.
        Assert.Equal("no_such_key", LanguageController.GetString("no_such_key"));
        inCulture("ru-RU", () => {
            Assert.Equal("Да", LanguageController.GetString("yes"));
            var o = new GameObject("text", typeof(Text));
            o.SetActive(false);
            // The Russian text is set while the object is inactive; on activation it fills the
            // Text, with NEWLINE replaced by a line break.
            o.AddComponent<LocalizeText>().text_ru = "Раз NEWLINEдва";
            o.SetActive(true);
            Assert.Equal("Раз \nдва", o.GetComponent<Text>().text);
        });
    }
}
