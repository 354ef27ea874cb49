/*
 * Provides a fixed sprite-frame setup: a map from frame index to sprite pack path and sprite name,
 * plus two index sequences for walking and attacking. InifoSpriteInfo fills the map with frames 0
 * to 12. It must run before GetAnimationFrameInfo, which resolves a sequence into a pack path and
 * per-frame sprite names. IsLongRange is a separate check on character type.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class CTBLInfo
{
    public class SpriteInfo
    {
        public string packPath = string.Empty;
        public string spriteName = string.Empty;
        public SpriteInfo()
        {
            packPath = string.Empty;
            spriteName = string.Empty;
        }
        public SpriteInfo(string path, string name)
        {
            packPath = path;
            spriteName = name;
        }
    }

    /// <summary>
    /// Plays frames 0 up to 6 and back down to 1 in twelve entries, so looping it swings forward
    /// and back without doubling the end frames.
    /// </summary>
    private int[] walkFrames = { 0, 1, 2, 3, 4, 5, 6, 5, 4, 3, 2, 1 };
    /// <summary>
    /// Frames 7 up to 12 and back down to 8 in ten entries, in the same back-and-forth pattern.
    /// </summary>
    private int[] attackFrames = { 7, 8, 9, 10, 11, 12, 11, 10, 9, 8 };
    private Dictionary<int, SpriteInfo> spriteInfoData = new Dictionary<int, SpriteInfo>();

    /// <summary>
    /// Uses Dictionary.Add, so a second call throws on the repeated keys.
    /// </summary>
    public void InifoSpriteInfo()
    {
        spriteInfoData.Add(0, new SpriteInfo("Textures/Blue", "SX_Blue_Walk_0"));
        spriteInfoData.Add(1, new SpriteInfo("Textures/Blue", "SX_Blue_Walk_1"));
        spriteInfoData.Add(2, new SpriteInfo("Textures/Blue", "SX_Blue_Walk_2"));
        spriteInfoData.Add(3, new SpriteInfo("Textures/Blue", "SX_Blue_Walk_3"));
        spriteInfoData.Add(4, new SpriteInfo("Textures/Blue", "SX_Blue_Walk_4"));
        spriteInfoData.Add(5, new SpriteInfo("Textures/Blue", "SX_Blue_Walk_5"));
        spriteInfoData.Add(6, new SpriteInfo("Textures/Blue", "SX_Blue_Walk_6"));
        spriteInfoData.Add(7, new SpriteInfo("Textures/Blue", "Blue_7"));
        spriteInfoData.Add(8, new SpriteInfo("Textures/Blue", "Blue_8"));
        spriteInfoData.Add(9, new SpriteInfo("Textures/Blue", "Blue_9"));
        spriteInfoData.Add(10, new SpriteInfo("Textures/Blue", "Blue_10"));
        spriteInfoData.Add(11, new SpriteInfo("Textures/Blue", "Blue_11"));
        spriteInfoData.Add(12, new SpriteInfo("Textures/Blue", "Blue_12"));
    }

    /// <summary>
    /// Returns the shared arrays themselves, so a caller that edits one changes it for every later
    /// call.
    /// </summary>
    public int[] GetAnimationFrame(bool attack)
    {
        return attack ? attackFrames : walkFrames;
    }

    public void GetAnimationFrameInfo(int[] sequence, out string path, out string[] spriteName)
    {
        if (sequence != null)
        {
            // The pack path comes from the first frame alone, so every frame in a sequence is
            // expected to live in the same pack.
            path = spriteInfoData[sequence[0]].packPath;
            spriteName = new string[sequence.Length];
            for (int i = 0; i < sequence.Length; i++)
            {
                // Each index must be a key from 0 to 12 in spriteInfoData, or the indexer throws
                // KeyNotFoundException. Example: the attack sequence yields Blue_7 through Blue_12
                // and back to Blue_8.
                spriteName[i] = spriteInfoData[sequence[i]].spriteName;
            }
        }
        else
        {
            // A null sequence yields null for both outputs instead of throwing.
            path = null;
            spriteName = null;
        }
    }

    public static bool IsLongRange(EM_CharType emType)
    {
        // True only for Archar and Catapult.
        return emType == EM_CharType.EM_CharType_Archar || emType == EM_CharType.EM_CharType_Catapult;
    }
}
