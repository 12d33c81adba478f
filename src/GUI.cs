/*
 * Extends UnityEngine.GUI with a retina mode that doubles IMGUI drawing on large mobile screens,
 * and adds helpers for drawing sprites. EnableRetina sets the shared flag and GUI.matrix. Scale,
 * Width and Height then report the logical GUI size that other code uses for layout. The drawing
 * helpers map a sprite's region of its texture into 0..1 coordinates for DrawTextureWithTexCoords.
 */
using UnityEngine;
using Tiny;

public class GUI : UnityEngine.GUI
{

    static bool retina = false;
    static Matrix4x4 retinaMatrix = Matrix4x4.zero;

    public static Matrix4x4 RetinaMatrix
    {
        get
        {
            // Built lazily once: ScaleAroundPivot multiplies the current GUI.matrix by a 2x scale
            // about the origin, the result is read back and cached, and GUI.matrix stays scaled
            // afterwards.
            if (retinaMatrix == Matrix4x4.zero)
            {
                GUIUtility.ScaleAroundPivot(Vector2.one * 2f, Vector2.zero);
                retinaMatrix = GUI.matrix;
            }
            return retinaMatrix;
        }
    }

    public static void EnableRetina()
    {
        // Non-mobile platforms leave the flag as it is; on mobile, either side above 1024 pixels
        // turns retina on, e.g. 1536x2048.
        if (Application.isMobilePlatform)
        {
            if (Screen.width > 1024 || Screen.height > 1024)
            {
                retina = true;
                GUI.matrix = RetinaMatrix;
            }
            else
            {
                retina = false;
            }
        }
    }

    public static bool IsRetinaEnabled
    {
        get
        {
            return retina;
        }
    }

    public static float Scale
    {
        get { return retina ? 2 : 1; }
    }

    public static int Width
    {
        // Integer division, so an odd width loses half a pixel, e.g. 1125 on retina gives 562.
        get { return Screen.width / (int)Scale; }
    }

    public static int Height
    {
        get { return Screen.height / (int)Scale; }
    }

    public static void DrawSprite(Rect rect, Sprite sprite)
    {
        // Calculate texture space of the sprite
        var t = sprite.texture;
        var r = sprite.textureRect;
        // Normalises the sprite's pixel rect by the texture size; a 64x64 sprite at (128, 0) in a
        // 512x256 texture gives (0.25, 0, 0.125, 0.25).
        var texSprite = new Rect(r.x / t.width, r.y / t.height, r.width / t.width, r.height / t.height);

        GUI.DrawTextureWithTexCoords(rect, t, texSprite);
    }

    public static bool Button(Rect rect, Sprite sprite, GUIStyle style = null)
    {
        DrawSprite(rect, sprite);
        // The button has no content of its own and lies over the drawn sprite, supplying only the
        // click result.
        return GUI.Button(rect, string.Empty, style);

    }


    public static void DrawSpriteWithTexOffset(Rect rect, Sprite sprite, Vector2 texOffset)
    {
        // Calculate texture space of the sprite
        var t = sprite.texture;
        var r = sprite.textureRect;
        var texSprite = new Rect(r.x / t.width, r.y / t.height, r.width / t.width, r.height / t.height);
        // The offset is measured in sprite sizes, so x = 1 moves the sampled window one full
        // sprite width across the texture.
        var texSpriteWithOffset = new Rect(texSprite.position.x + texOffset.x * texSprite.width, texSprite.position.y + texOffset.y * texSprite.height, texSprite.width, texSprite.height);        

        GUI.DrawTextureWithTexCoords(rect, t, texSpriteWithOffset);
    }

    public static void Label(Rect rect, string text, Vector2 shadowOffset, Color shadowColor, GUIStyle style)
    {
        // Draws the shadow first so the main text lands on top; the colour is put back before the
        // second draw because the same style object is changed in place.
        var prevColor = style.normal.textColor;
        style.normal.textColor = shadowColor;
        var shadowRect = rect;
        shadowRect.position += shadowOffset;
        GUI.Label(shadowRect, text, style);

        style.normal.textColor = prevColor;
        GUI.Label(rect, text, style);
    }
}
