/*
 * Loads title rows keyed by ID, each with an inclusive rank range, a money value and a name.
 * GetTitleData looks up by ID, and GetTileDataByRank scans every row for one whose range contains
 * a rank. The loader sets the emTitleData flag when done.
 */
using System.Collections.Generic;

public partial class CTBLInfo {
	public class ST_TitleData
	{
        public enum em_TitleType
        {
            em_TitleType_None = 0,
            em_TitleType_First,             //vs server player ranking No.1
            em_TitleType_Ten,               //vs server player ranking No.10+
            em_TitleType_Hundred,           //vs server player ranking No.100+
            em_TitleType_FiveHundred,		//vs server player ranking No.500+
            em_TitleType_Thousand,			//vs server player ranking No.1000+
            em_TitleType_TwoThousand,		//vs server player ranking No.2000+
            em_TitleType_Noob,				//no title because of new player
        }

        public int nID;
        public int nMinRank;
        public int nMaxRank;
        public int nMoney;
        public string strName;
	};

    protected Dictionary<int, ST_TitleData> m_mTitleData = new Dictionary<int, ST_TitleData>();

    public void LoadTitleDataByLoader(CTBLLoader loader, int nFileIndex = 0)
    {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++)
        {
            loader.GoToLineByIndex(nLine);
            ST_TitleData data = new ST_TitleData();
            loader.GetIntByName("ID", out data.nID);
            loader.GetIntByName("MinRank", out data.nMinRank);
            loader.GetIntByName("MaxRank", out data.nMaxRank);
            loader.GetIntByName("Money", out data.nMoney);
            loader.GetStringByName("Name", out data.strName);
            m_mTitleData.Add(data.nID, data);
        }
        m_bInited[(int)emFileUse.emTitleData] = true;
    }

    public ST_TitleData GetTitleData(int id)
    {
        ST_TitleData data;
        if (m_mTitleData.TryGetValue(id, out data))
            return data;
        return null;
    }

    /// <summary>
    /// Both ends of a range are inclusive, and null is returned when no range contains the rank.
    /// Example: a row with 11 to 100 matches ranks 11 and 100. If ranges overlap, the dictionary's
    /// enumeration order decides which row is returned.
    /// </summary>
    public ST_TitleData GetTileDataByRank(int nRank)
    {
        foreach (KeyValuePair<int, ST_TitleData> pair in m_mTitleData)
        {
            ST_TitleData data = pair.Value;
            if (nRank >= data.nMinRank && nRank <= data.nMaxRank)
                return data;
        }
        return null;
    }
}
