/*
 * Reads the activity table into CActivity entries keyed by ID. Scalar columns are copied straight
 * across. Reward, Children and Pic are '|'-separated integer lists; each list starts empty and is
 * replaced only when its cell has text. After the last row the emActivity slot of m_bInited is
 * set. GetActivityInfo returns null for IDs that are not in the table.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class CTBLInfo
{
    public class CActivity
    {
        public int nID;
        public string strIcon;
        public string strName;
        public string strComment;
        public int nIsOpen;
        public int nUnlockLevel;
        public int nMarkType;
        public int nAlwaysShow;
        public string strOpenDays;
        /// <summary>
        /// All three list fields start empty rather than null, so callers can iterate them even
        /// when a cell was blank.
        /// </summary>
        public List<int> listReward = new List<int>();
        public int nShowMode;
        public int nHasChild;
        /// <summary>
        /// Holds the IDs from the Children cell. nHasChild is read from its own column and is not
        /// derived from this list.
        /// </summary>
        public List<int> listChildren = new List<int>();
        public List<int> listPic = new List<int>();
    }

    private Dictionary<int, CActivity> m_mActivity = new Dictionary<int, CActivity>();

    private void LoadActivityInfoByLoader(CTBLLoader loader, int nFileIndex = 0)
    {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++)
        {
            loader.GoToLineByIndex(nLine);
            CActivity activity = new CActivity();
            loader.GetIntByName("ID", out activity.nID);
            loader.GetStringByName("Icon", out activity.strIcon);
            loader.GetStringByName("Name", out activity.strName);
            loader.GetStringByName("Comment", out activity.strComment);
            loader.GetIntByName("UnlockLevel", out activity.nUnlockLevel);
            loader.GetIntByName("MarkType", out activity.nMarkType);
            loader.GetIntByName("AlwaysShow", out activity.nAlwaysShow);
            // Kept as the raw cell text; no day parsing happens while loading.
            loader.GetStringByName("OpenDays", out activity.strOpenDays);

            string strReward = string.Empty;
            loader.GetStringByName("Reward", out strReward);
            // Example: "1001|1002" gives listReward [1001, 1002]. An empty cell keeps the initial
            // empty list.
            if (strReward.Length > 0)
            {
                activity.listReward = new List<int>();
                string[] arrValue = strReward.Split('|');
                for (int i = 0; i < arrValue.Length; i++)
                    activity.listReward.Add(Convert.ToInt32(arrValue[i]));
            }

            loader.GetIntByName("ShowMode", out activity.nShowMode);
            loader.GetIntByName("HasChild", out activity.nHasChild);

            string strChildren = string.Empty;
            loader.GetStringByName("Children", out strChildren);
            if (strChildren.Length > 0)
            {
                // Parsed the same way as Reward. An empty part from a stray '|' makes
                // Convert.ToInt32 throw a FormatException.
                activity.listChildren = new List<int>();
                string[] arrValue = strChildren.Split('|');
                for (int i = 0; i < arrValue.Length; i++)
                    activity.listChildren.Add(Convert.ToInt32(arrValue[i]));
            }

            string strPic = string.Empty;
            loader.GetStringByName("Pic", out strPic);
            if (strPic.Length > 0)
            {
                activity.listPic = new List<int>();
                string[] arrValue = strPic.Split('|');
                for (int i = 0; i < arrValue.Length; i++)
                    activity.listPic.Add(Convert.ToInt32(arrValue[i]));
            }
            // Dictionary.Add throws if two rows share an ID.
            m_mActivity.Add(activity.nID, activity);
        }
        m_bInited[(int)emFileUse.emActivity] = true;
    }

    public CActivity GetActivityInfo(int nID)
    {
        CActivity activity;
        if (m_mActivity.TryGetValue(nID, out activity))
            return activity;
        return null;
    }
}
