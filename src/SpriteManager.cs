/*
 * Singleton that reads a tab-separated sprite table from Resources when built, loads sprites per
 * path on first request and counts uses per sprite instance. LoadSprite caches every sprite of a
 * path in a nested dictionary keyed by string hash codes and bumps a count tied to the sprite's
 * instance ID; Destroy(ref) lowers it and clears the caller's reference. Nothing shown removes
 * cached sprites.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpriteManager
{
    public class SpriteInfo
    {
        public string _Texrure = null;   // sprite的图片路径
        public string _SpriteName = null;
        public Vector2 _Pivot;//Sprite的锚点
        public Rect _Rect;//Sprite的大小
    }
    /// <summary>
    /// baseKey is the hash of the path the sprite came from; count rises per LoadSprite and falls
    /// per Destroy.
    /// </summary>
    public class RefCount
    {
        public int baseKey;
        public int count;
    }

    public void LoadSpriteInfo()
    {
        TextAsset textAss = Resources.Load("config/tbl/SpritePack", typeof(TextAsset)) as TextAsset;
        if (textAss != null)
        {
            // The split drops blank lines, so iLine counts only non-empty lines and can differ
            // from the file's own line numbers.
            string[] infoArray = textAss.text.Split(new char[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
            int key = 0;
            int iLine = 0;
            SpriteInfo info = null;
            foreach (string str in infoArray)
            {
                ++iLine;
                string[] propertyArr = str.Split(new char[] { '\t' });
                // A valid row has nine tab-separated columns: 1 the texture path, 2 the sprite
                // name, 3–4 the pivot, 5–8 the rect bounds, parsed culture-independently; column 0
                // is not read.
                if (propertyArr != null && propertyArr.Length == 9)
                {
                    // Rows are keyed by the hash of path/name, so a repeated pair keeps its first
                    // row and logs an error.
                    key = (propertyArr[1] + "/" + propertyArr[2]).GetHashCode();
                    if (!spriteInfo.ContainsKey(key))
                    {
                        info = new SpriteInfo();
                        info._Texrure = propertyArr[1];
                        info._SpriteName = propertyArr[2];
                        float x = float.Parse(propertyArr[3], System.Globalization.CultureInfo.InvariantCulture);
                        float y = float.Parse(propertyArr[4], System.Globalization.CultureInfo.InvariantCulture);
                        float xMin = float.Parse(propertyArr[5], System.Globalization.CultureInfo.InvariantCulture);
                        float yMin = float.Parse(propertyArr[6], System.Globalization.CultureInfo.InvariantCulture);
                        float xMax = float.Parse(propertyArr[7], System.Globalization.CultureInfo.InvariantCulture);
                        float yMax = float.Parse(propertyArr[8], System.Globalization.CultureInfo.InvariantCulture);
                        info._Pivot = new Vector2(x, y);
                        info._Rect = new Rect();
                        info._Rect.xMin = xMin;
                        info._Rect.yMin = yMin;
                        info._Rect.xMax = xMax;
                        info._Rect.yMax = yMax;

                        spriteInfo.Add(key, info);
                    }
                    else
                    {
                        Debug.LogError(string.Empty);
                    }
                }
                else
                {
                    Debug.LogError("Please check line " + iLine);
                }
            }
            textAss = null;
        }
    }


    public Sprite LoadSprite(string path, string SpriteName)
    {
        Sprite sp = null;
        int nPathKey = path.GetHashCode();
        int spKey = SpriteName.GetHashCode();
        // The first request for a path loads all sprites under it; a path yielding none returns
        // null and caches nothing, so it is tried again next call.
        if (!spriteDictionary.ContainsKey(nPathKey))
        {
            Sprite[] sprites = Resources.LoadAll<Sprite>(path);
            if (sprites == null || sprites.Length == 0)
            {
                return sp;
            }
            Dictionary<int, Sprite> sprDic = new Dictionary<int, Sprite>();
            spriteDictionary.Add(nPathKey, sprDic);
            foreach (Sprite spr in sprites)
            {
                spriteDictionary[nPathKey].Add(spr.name.GetHashCode(), spr);
            }
        }
        // An unknown sprite name returns null and counts nothing.
        if (!spriteDictionary[nPathKey].TryGetValue(spKey, out sp))
        {
            return sp;
        }
        // Keyed by instance ID, so repeated loads of one sprite share an entry: two loads give
        // count 2.
        if (!useInfo.ContainsKey(sp.GetInstanceID()))
        {
            RefCount count = new RefCount();
            useInfo.Add(sp.GetInstanceID(), count);
            useInfo[sp.GetInstanceID()].baseKey = nPathKey;
        }
        useInfo[sp.GetInstanceID()].count ++;
        return sp;
    }

    public void Destroy(ref Sprite sprite)
    {
        RefCount rCount = null;
        Debug.Log("Destory " + sprite.name);
        // Only sprites counted by LoadSprite are decremented; any other is still logged and
        // cleared.
        if (useInfo.TryGetValue(sprite.GetInstanceID(), out rCount))
        {
            rCount.count--;
        }
        sprite = null;
    }

    public void ClearUp()
    {
    }

    private SpriteManager()
    {
        LoadSpriteInfo();
    }
    private static SpriteManager m_Instance = null;
    public static SpriteManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new SpriteManager();
            }
            return m_Instance;
        }
    }
    /// <summary>
    /// Drops the singleton so the next Instance access builds a new one and rereads the table.
    /// </summary>
    public static void Destroy()
    {
        m_Instance = null;
    }

    Dictionary<int, SpriteInfo> spriteInfo = new Dictionary<int, SpriteInfo>();
    Dictionary<int, Dictionary<int, Sprite>> spriteDictionary = new Dictionary<int, Dictionary<int, Sprite>>();
    Dictionary<int, RefCount> useInfo = new Dictionary<int, RefCount>();
}
