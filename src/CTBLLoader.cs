/*
 * Loads a table from Resources, the config folder or a TextAsset. Every path ends in LoadFromText,
 * which clears the previous table, takes the first non-blank row as the column map, keeps the
 * remaining rows and then calls DlgLoaded. Readers move a cursor with GoToLineByIndex or
 * GoToLineByID and read its cells by column name, so a Get before a successful GoTo returns false.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using LoadingUtility;

// Reads a table: tab-separated text whose first row names the columns. Blank rows and rows whose
// first cell starts with "//" are skipped; the rest are the data rows, found by index or by the
// number in their first column.
public class CTBLLoader : ILoaderBase<CTBLLoader, string>
{
    private Dictionary<string, int> m_mColumn = new Dictionary<string, int>();
    private List<string[]> m_listLine = new List<string[]>();
    private Dictionary<int, int> m_mLineByID = new Dictionary<int, int>();
    private string[] m_szCurLine;

    public LoadingBase<CTBLLoader, string>.DlgLoaded DlgLoaded
    {
        get;
        set;
    }

    // Resources 下的表
    public bool LoadFromFile(string strFileName)
    {
        TextAsset res = (TextAsset)Resources.Load(strFileName, typeof(TextAsset));
        return LoadFromText(res == null ? null : res.text);
    }

    // 配置目录下的表
    public bool LoadFromFileCfg(string strFileName)
    {
        return LoadFromFileEx(XTAppPath.ConfigPath + strFileName);
    }

    public bool LoadFromFileEx(string strFileName)
    {
        MemoryStream ms = XTFile.Instance.ReadCfgFile(strFileName);
        if (ms == null)
        {
            // A missing file still clears the old table, fires DlgLoaded and returns false.
            return LoadFromText(null);
        }
        byte[] buf = ms.ToArray();
        // UTF-16LE with a BOM, else UTF-8 (with or without its BOM)
        if (buf.Length >= 2 && buf[0] == 0xFF && buf[1] == 0xFE)
        {
            return LoadFromText(Encoding.Unicode.GetString(buf, 2, buf.Length - 2));
        }
        return LoadFromText(Encoding.UTF8.GetString(buf).TrimStart('\uFEFF'));
    }

    public bool LoadFromTextAsset(TextAsset res)
    {
        return LoadFromText(res == null ? null : res.text);
    }

    private bool LoadFromText(string strText)
    {
        m_mColumn.Clear();
        m_listLine.Clear();
        m_mLineByID.Clear();
        m_szCurLine = null;

        bool bHeader = false;
        if (strText != null)
        {
            foreach (string strLine in strText.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // The "//" test applies only after the header, so the first non-blank row is
                // always taken as the header.
                if (strLine.Trim().Length == 0 || (bHeader && strLine.StartsWith("//", StringComparison.Ordinal)))
                {
                    continue;
                }
                string[] szCell = strLine.Split('\t');
                if (!bHeader)
                {
                    for (int i = 0; i < szCell.Length; i++)
                    {
                        // A repeated column name maps to its last position.
                        m_mColumn[szCell[i].Trim()] = i;
                    }
                    bHeader = true;
                    continue;
                }
                int nID;
                // For a repeated ID, GoToLineByID keeps the first row. A row whose first cell is
                // not a number is still kept, but only GoToLineByIndex can reach it. Example: rows
                // "5 A" and "5 B" make GoToLineByID(5) land on the row with A.
                if (int.TryParse(szCell[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out nID) && !m_mLineByID.ContainsKey(nID))
                {
                    m_mLineByID.Add(nID, m_listLine.Count);
                }
                m_listLine.Add(szCell);
            }
        }

        if (DlgLoaded != null)
        {
            DlgLoaded(this);
        }
        // True when a header was found, even if there are no data rows.
        return bHeader;
    }

    public int GetLineCount()
    {
        return m_listLine.Count;
    }

    public bool GoToLineByIndex(int nIndex)
    {
        // An index out of range clears the cursor, so reads fail until a line is found again.
        m_szCurLine = (nIndex >= 0 && nIndex < m_listLine.Count) ? m_listLine[nIndex] : null;
        return m_szCurLine != null;
    }

    public bool GoToLineByID(int nID)
    {
        int nIndex;
        return GoToLineByIndex(m_mLineByID.TryGetValue(nID, out nIndex) ? nIndex : -1);
    }

    // 缺少的列返回false，空格子得到空串
    public bool GetStringByName(string strName, out string strValue)
    {
        strValue = string.Empty;
        int nColumn;
        if (m_szCurLine == null || !m_mColumn.TryGetValue(strName, out nColumn))
        {
            return false;
        }
        // A row shorter than the header gives an empty string for its missing cells and still
        // returns true.
        if (nColumn < m_szCurLine.Length)
        {
            strValue = m_szCurLine[nColumn];
        }
        return true;
    }

    public bool GetIntByName(string strName, out int nValue)
    {
        string strValue;
        nValue = 0;
        // An empty or non-numeric cell returns false with 0.
        return GetStringByName(strName, out strValue) && int.TryParse(strValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out nValue);
    }

    public bool GetFloatByName(string strName, out float fValue)
    {
        string strValue;
        fValue = 0f;
        return GetStringByName(strName, out strValue) && float.TryParse(strValue, NumberStyles.Float, CultureInfo.InvariantCulture, out fValue);
    }
}
