/*
 * Static editor helpers that turn file paths into directory, file-name and extension-free forms,
 * and into paths relative to a Resources or Assets folder. They also draw IMGUI elements: a
 * sprite's region of its texture, a tiled texture and a drop-down styled button. Both sprite
 * drawers go through ConvertToTexCoords, which maps a pixel rect to the 0..1 coordinates that
 * GUI.DrawTextureWithTexCoords expects.
 */
using System.IO;
using UnityEngine;

public class EditorTools
{
    public static string[] errorInfo = new string[1] { "Please select a vlid file!" };
    public static string[] nullAniList = new string[1] { "Animation list is NULL" };

    public static string GetDirectoryName(string path)
    {
        // Each path helper returns null for a null or empty path instead of passing it on to
        // System.IO.Path.
        if (string.IsNullOrEmpty(path))
        {
            return null;
        }
        return Path.GetDirectoryName(path);
    }
    public static string GetFileNameWithoutExtension(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return null;
        }
        return Path.GetFileNameWithoutExtension(path);
    }

    public static string GetFileName(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return null;
        }
        return Path.GetFileName(path);
    }

    public static string GetPathWithoutExtension(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return null;
        }
        // An existing directory is returned unchanged, so a dot in a folder name is not cut off as
        // if it were an extension.
        if (Directory.Exists(path))
        {
            return path;
        }
        // Cuts at the last dot, e.g. "Assets/Res/hero.png" gives "Assets/Res/hero".
        int index = path.LastIndexOf('.');
        return path.Substring(0, index);
    }

    public static string GetVirtualPathWithoutExtension(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return null;
        }
        string virtualPath = GetVirtualPath(path);
        // The directory test runs on the original path, not on the shortened relative one.
        if (Directory.Exists(path))
        {
            return virtualPath;
        }
        int index = virtualPath.LastIndexOf('.');
        return virtualPath.Substring(0, index);
    }

    public static string GetVirtualPath(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return null;
        }
        // The part after "Assets/Resources/" (17 characters) wins, then the part after "Assets/"
        // (7 characters), and a path with neither comes back unchanged. Example:
        // "Proj/Assets/Resources/ui/a.png" gives "ui/a.png", and "Assets/Art/b.png" gives
        // "Art/b.png".
        int nIdx = path.IndexOf("Assets/Resources/");
        if (nIdx < 0)
        {
            nIdx = path.IndexOf("Assets/");
            if (nIdx < 0)
            {
                return path;
            }
            return path.Substring(nIdx + 7);
        }
        return path.Substring(nIdx + 17);
    }

    // 非关键点控制 使用这个
    public static void DrawFrame(int x, int y, float scale,ref Sprite sprite)
    {
        Texture2D texture = sprite.texture;
        Rect rect = new Rect();
        // Draws the sprite at its scaled size, placing it so that its pivot, taken as a 0..1
        // fraction of the size, lands on (x, y). The y offset uses 1 - pivot.y because GUI y grows
        // downward. Example: a 100x50 sprite at scale 1 with pivot (0.5, 0) gets rect.x = x - 50
        // and rect.y = y - 50, so its bottom centre sits on (x, y).
        Vector2 vecSize = Unity2DTool.SpriteSize(sprite) * scale;
        Vector2 vecOffset = Unity2DTool.SpritePivot(ref sprite);
        rect.x = x - vecSize.x * (vecOffset.x);
        rect.y = y - vecSize.y * (1 - vecOffset.y);
        rect.width = vecSize.x;
        rect.height = vecSize.y;

        // sprite.rect is in texture pixels, and converting it to fractions selects only this
        // sprite's region of a texture it may share with other sprites.
        Rect texCoords = new Rect(sprite.rect.x, sprite.rect.y, sprite.rect.width, sprite.rect.height);
        texCoords = ConvertToTexCoords(texCoords, texture.width, texture.height);
        GUI.DrawTextureWithTexCoords(rect, texture, texCoords);
    }
    // 预览界面使用这个
    public static void DrawFrame(int x, int y, int size, Sprite sprite)
    {
        float winSize = size + 10;
        Texture2D texture = sprite.texture;
        // Fits the sprite into a size x size square while keeping its aspect ratio.
        Rect rect = new Rect(x, y, size, size);
        Rect texCoords = new Rect(sprite.rect.x, sprite.rect.y, sprite.rect.width, sprite.rect.height);
        texCoords = ConvertToTexCoords(texCoords, texture.width, texture.height);
        float widthScale = rect.width / texCoords.width;   //获取宽度缩放比
        float heightScale = rect.height / texCoords.height;
        // This works out to the sprite's pixel width divided by its pixel height, because the
        // normalised coordinates are multiplied back by the texture's width and height.
        float heightScaleBywidthScale = heightScale / widthScale / ((float)texture.height / (float)texture.width);//高度以宽度为基准的缩放比
        Rect rcResult = rect;
        if (heightScaleBywidthScale != 1.0f)
        {
            // 按最小尺寸进行缩放
            if (heightScaleBywidthScale < 1.0f)
            {
                // A tall sprite narrows the square to size * ratio, centred. Example: size 100 and
                // a 50x100 sprite give ratio 0.5 and offset 25, so the drawn rect is 50 wide.
                float offset = size * (1.0f - heightScaleBywidthScale) * 0.5f;
                rcResult.xMin += offset;
                rcResult.xMax -= offset;
            }
            else
            {
                // A wide sprite makes the square size / ratio high, centred. Example: size 100 and
                // a 200x100 sprite give ratio 2 and offset 25, so the drawn rect is 50 high.
                float offset = size * (1.0f - (1.0f / heightScaleBywidthScale)) * 0.5f;
                rcResult.yMin += offset;
                rcResult.yMax -= offset;
            }
        }
        GUI.DrawTextureWithTexCoords(rcResult, texture, texCoords);
    }

    /// <summary>
    /// Divides the pixel rect by the texture size. When the width or height is zero the rect is
    /// returned unchanged, which avoids a division by zero. Example: (32, 0, 64, 64) in a 256x128
    /// texture gives (0.125, 0, 0.25, 0.5).
    /// </summary>
    public static Rect ConvertToTexCoords(Rect rect, int width, int height)
    {
        Rect final = rect;

        if (width != 0f && height != 0f)
        {
            final.x = rect.x / width;
            final.y = rect.y / height;
            final.width = rect.width / width;
            final.height = rect.height / height;
        }
        return final;
    }

    public static void DrawTiledTexture(Rect rect, Texture tex)
    {
        // Inside the group, tile positions are relative to rect and anything beyond its edges is
        // clipped.
        GUI.BeginGroup(rect);
        {
            int width = Mathf.RoundToInt(rect.width);
            int height = Mathf.RoundToInt(rect.height);

            // Tiles start at the top-left and repeat every texture width and height. Example: a
            // 200x100 rect with a 64x64 texture draws 4 columns and 2 rows, and the last column
            // and row are partly cut off.
            for (int y = 0; y < height; y += tex.height)
            {
                for (int x = 0; x < width; x += tex.width)
                {
                    GUI.DrawTexture(new Rect(x, y, tex.width, tex.height), tex);
                }
            }
        }
        GUI.EndGroup();
    }



    public static bool DrawPrefixButton(string text)
    {
        return DrawPrefixButton(text, 76f);
    }

    /// <summary>
    /// Uses the built-in "DropDown" GUI style at a fixed width (76 pixels in the one-argument
    /// overload), and returns true on the frame the button is clicked.
    /// </summary>
    public static bool DrawPrefixButton(string text, float pixel)
    {
        return GUILayout.Button(text, "DropDown", GUILayout.Width(pixel));
    }
}
