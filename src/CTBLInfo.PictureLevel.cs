/*
 * Holds the picture table and the level table. LoadTextureInfo parses each picture's type by name
 * and stores the picture by ID. LoadLevelList stores each level by ID and also builds a
 * QuestIdx-to-level-ID index, so GetLevelInfoByQuestID resolves a quest index in two lookups. A
 * repeated level ID is logged and skipped instead of throwing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class CTBLInfo
{
    public enum PictureType
    {
        Texture = 0,    //texture
        Atlas = 1,      //altas
        AtlasAni = 2,   //atlas animation
    };

    public class PictureInfo
    {
        public int ID;
        public PictureType Type;
        public string Path;
        public string Name;
    };

    public class Corps
    {
        public int X;
        public int Y;
        public int HeroID;
        public int HeroLV;
        public int SoldierID;
        public int[] SkillLV = new int[4];
    };

    public class LevelInfo
    {
        public int nID;
        /// <summary>
        /// The quest index that m_questID maps to this level.
        /// </summary>
        public int nQuestIdx;

        public int nStamina;
        public int nJoinCount;
        public int nGlod;
        public int nSoul;
        public int nExp;                //reward exp
        public int nDrop;               //reward drop ID
        public int nCombat;             //combat score
        /// <summary>
        /// Read from the Correction column as a float.
        /// </summary>
        public float fCorrection;       // combat score correct

        //monster campid and poses
        public int nMonsterTeamID;
        public string strLevelName;
        public string strMapName;
    }

    private Dictionary<int, PictureInfo> m_PicturesInfo = new Dictionary<int, PictureInfo>();
    /// <summary>
    /// QuestIdx to level ID, filled next to m_questLevel.
    /// </summary>
    private Dictionary<int, int> m_questID = new Dictionary<int, int>();
    private Dictionary<int, LevelInfo> m_questLevel = new Dictionary<int, LevelInfo>();

    public void LoadTextureInfo(CTBLLoader loader, int nFileIndex = 0)
    {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++)
        {
            loader.GoToLineByIndex(nLine);
            int nID = 0;
            loader.GetIntByName("ID", out nID);
            PictureInfo picture = new PictureInfo();
            picture.ID = nID;
            string strType;
            loader.GetStringByName("Type", out strType);
            // The Type cell must be Texture, Atlas or AtlasAni, or 0 to 2; any other text makes
            // Enum.Parse throw.
            picture.Type = (PictureType)Enum.Parse(typeof(PictureType), strType);
            loader.GetStringByName("Path", out picture.Path);
            loader.GetStringByName("Name", out picture.Name);
            m_PicturesInfo.Add(nID, picture);
        }
    }

    /// <summary>
    /// Builds a new array on each call, so callers may reorder it; the PictureInfo objects inside
    /// are shared with the table.
    /// </summary>
    public PictureInfo[] GetPictureAll()
    {
        List<PictureInfo> listPicture = new List<PictureInfo>();
        foreach (PictureInfo picture in m_PicturesInfo.Values)
            listPicture.Add(picture);
        return listPicture.ToArray();
    }

    public PictureInfo GetPictureInfo(int nId)
    {
        PictureInfo picture = null;
        m_PicturesInfo.TryGetValue(nId, out picture);
        return picture;
    }

    public void LoadLevelList(CTBLLoader loader, int nFileIndex = 0)
    {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++)
        {
            loader.GoToLineByIndex(nLine);
            int nID = 0;
            loader.GetIntByName("ID", out nID);
            // A repeated level ID is logged and its row skipped, so the first row for an ID is
            // kept.
            if (m_questLevel.ContainsKey(nID))
            {
                Debug.LogError("ArgumentException: An element with the same key[ " + nID + " ] already exists in the dictionary.");
                continue;
            }

            LevelInfo level = new LevelInfo();
            level.nID = nID;
            loader.GetIntByName("QuestIdx", out level.nQuestIdx);
            loader.GetStringByName("LevelName", out level.strLevelName);
            loader.GetStringByName("MapName", out level.strMapName);
            loader.GetIntByName("Stamina", out level.nStamina);
            loader.GetIntByName("JoinCount", out level.nJoinCount);
            // The column is spelled Glod, like the field.
            loader.GetIntByName("Glod", out level.nGlod);
            loader.GetIntByName("Exp", out level.nExp);
            loader.GetIntByName("Soul", out level.nSoul);
            loader.GetIntByName("Combat", out level.nCombat);
            loader.GetIntByName("DropItem", out level.nDrop);
            loader.GetFloatByName("Correction", out level.fCorrection);
            loader.GetIntByName("Corps", out level.nMonsterTeamID);
            // Added before the level itself. QuestIdx values must be distinct, since
            // Dictionary.Add throws on a repeated key.
            m_questID.Add(level.nQuestIdx, nID);
            m_questLevel.Add(nID, level);
        }
    }

    public LevelInfo GetLevelInfo(int level)
    {
        LevelInfo info = null;
        m_questLevel.TryGetValue(level, out info);
        return info;
    }

    /// <summary>
    /// Example: if quest 12 maps to level 1003, the LevelInfo for 1003 is returned. An unknown
    /// quest gives null.
    /// </summary>
    public LevelInfo GetLevelInfoByQuestID(int questID)
    {
        LevelInfo info = null;
        int nLevelID = 0;
        if (m_questID.TryGetValue(questID, out nLevelID))
            m_questLevel.TryGetValue(nLevelID, out info);
        return info;
    }
}
