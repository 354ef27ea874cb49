/*
 * Loads INI-style text, decoded from UTF-16 bytes of a file or taken from a Unity text resource,
 * into named sections of key = value expressions. ReadLine drops comment and blank lines and flags
 * section headers. LoadLine then either makes that header the section for later lines or parses
 * the line as an expression into it, and fails the whole load on any line it cannot place. After
 * loading, OpenSession picks a section and the Get methods read from it; PushCurSessionEqvntKey,
 * NextEqvntKey and PopCurSessionEqvntKey step through every expression sharing one key.
 */
using System;
using System.IO;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// [session]
/// <exp1, val1, val2,..., valn>
/// <exp2, val21,val22, val2m>
/// <exp3, null>
/// <session2>
/// </summary>
public class IniLoader
{
    /// <summary>
    /// Parser object reused to detect headers. Once a header is stored, this is set to null so
    /// ReadLine makes a fresh one and the stored section keeps its name and expressions.
    /// </summary>
    private IniSessionComponent m_TheSession;
    /// <summary>
    /// The section that receives expressions while loading, and the section read after OpenSession.
    /// It is null after a load, so OpenSession must come before any read.
    /// </summary>
    private IniSessionComponent m_CurSession;
    private IniCommentComponent m_TheComment;

    private readonly bool m_bMulti;
    private readonly bool m_bTrim;

    private bool m_bNewSession;

    private Dictionary<string, IniSessionComponent> m_mapSession = new Dictionary<string, IniSessionComponent>();
    /// <summary>
    /// Expressions matching the key given to PushCurSessionEqvntKey. m_iCurExp indexes into them,
    /// and -1 means the Get methods look keys up in the current section instead.
    /// </summary>
    private List<IniExpComponent> m_vtMiltiExps = new List<IniExpComponent>();
    private int m_iCurExp;//!for multi-exps

    public IniLoader(bool bTrim = true, bool bMulti = true)
    {
        this.m_bTrim = bTrim;
        this.m_bMulti = bMulti;
        this.m_bNewSession = false;
        m_iCurExp = -1;
    }
    /// <summary>
    /// from config file
    /// </summary>
    /// <param name="strFileName"></param>
    /// <returns></returns>
    public bool LoadFromFileCfg(string strFileName)
    {
        MemoryStream ms = XTFile.Instance.ReadCfgFile(XTAppPath.ConfigPath + strFileName);
        return LoadFromMem(ms, XTAppPath.ConfigPath + strFileName);
    }

    /// <summary>
    /// c:/file or /data/base/com./file etc...
    /// </summary>
    /// <param name="strFileName"></param>
    /// <returns></returns>
    public bool LoadFromFileEx(string strFileName)
    {
        MemoryStream ms = XTFile.Instance.ReadCfgFile(strFileName);
        return LoadFromMem(ms, strFileName);
    }
    /// <summary>
    /// 加载UNICODE
    /// </summary>
    /// <param name="ms"></param>
    /// <param name="filename"></param>
    /// <returns></returns>
    public bool LoadFromMem(MemoryStream ms, string filename)
    {
        if (ms == null) return false; 
        // Bytes are decoded as UTF-16 little-endian, up to the stream's Length rather than its
        // whole buffer.
        string str = System.Text.Encoding.Unicode.GetString(ms.GetBuffer(), 0, (int)ms.Length);
        return LoadLine(str, filename);
    }

    /// <summary>
    /// build in file
    /// </summary>
    /// <param name="filename"></param>
    /// <returns></returns>
    public bool LoadFromFile(string filename)
    {
        UnityEngine.TextAsset res = (UnityEngine.TextAsset)UnityEngine.Resources.Load(filename, typeof(UnityEngine.TextAsset));
        if (res == null)
        {
            return false;
        }

        return LoadLine(res.text, filename);
    }

    private bool LoadLine(string line, string filename)
    {
        // A new load drops all sections from the previous one.
        Cleanup();

        try
        {
            StringReader reader = new StringReader(line);
            string strLine = String.Empty;

            while (ReadLine(reader, ref strLine))
            {
                if (m_bNewSession)
                {
                    // A section name seen twice continues the section already loaded.
                    IniSessionComponent existing;
                    if (!m_mapSession.TryGetValue(m_TheSession.GetName(), out existing))
                    {
                        m_mapSession.Add(m_TheSession.GetName(), m_TheSession);
                        existing = m_TheSession;
                    }
                    m_CurSession = existing;
                    m_TheSession = null;
                }
                else
                {
                    IniExpComponent ie = new IniExpComponent();
                    
                    bool bExist = false;
                    if (ie.Parse(ref strLine, m_bTrim))
                    {
                        //add after the session had founed
                        if (m_CurSession != null)
                        {
                            bExist = m_CurSession.AddExp(ie, m_bMulti);
                        }
                    }

                    // An expression line before any section header, or one that fails to parse or
                    // is refused by AddExp, stops the load with false; sections read so far stay
                    // in the map.
                    if (!bExist)
                    {
                        Debug.LogError(String.Format("It was found an undefine line {0} while Loading the INI file {1}", strLine, filename));
                        return false;
                    }
                }
            }

            reader.Close();
            m_CurSession = null;
            return true;
        }
        catch (System.IO.IOException e)
        {
            // Only I/O errors are caught; other exceptions reach the caller.
            Debug.Log(e.Message);
            return false;
        }
    }

    public bool OpenSession(string name)
    {
        // With no sections loaded, the current section is left unchanged. Otherwise a missing name
        // sets it to null, since TryGetValue clears the out value.
        if (m_mapSession.Count == 0)
        {
            return false;
        }

        return m_mapSession.TryGetValue(name, out m_CurSession);
    }

    public int GetCurSessionExpSize()
    {
        if (m_CurSession != null)
        {
            return m_CurSession.GetExpSize();
        }
        return 0;
    }
    public bool HasKey(string key)
    {
        if(m_CurSession != null)
        {
            return (m_CurSession.GetExp(key) != null);
        }
        return false;
    }

    public bool GetString(out string val, string key, int lower, int upper = IniComponent._NOPS)
    {
        val = string.Empty;

        IniExpComponent iec = null;
        // While a multi-key walk is active, the current matched expression is read, and the key
        // must still equal the pushed one.
        if (m_iCurExp != -1)
        {
            iec = m_vtMiltiExps[m_iCurExp];
        }
        else
        {
            iec = m_CurSession.GetExp(key);
        }

        if (iec == null)
        {
            return false;
        }

        // For the line pos = 1 2 3: lower 0 with upper -1 gives the raw text "1 2 3", lower 1
        // gives "2 3", and lower 0 with upper 0 gives "1". An empty result counts as not found.
        string strVal = iec.GetValue(key, lower, upper);
        if (strVal == "")
        {
            return false;
        }

        val = strVal;
        return true;
    }

    public bool GetBoolean(out bool val, string key, int lower, int upper = IniComponent._NOPS)
    {
        val = false;
        string strVal;
        if (!GetString(out strVal, key, lower, upper))
        {
            return false;
        }

        // Accepts true or false in any letter case and throws on other text.
        val = System.Convert.ToBoolean(strVal);
        return true;
    }

    public bool GetInt(out int val, string key, int lower, int upper = IniComponent._NOPS)
    {
        val = 0;
        string strVal;
        if (!GetString(out strVal, key, lower, upper))
        {
            return false;
        }

        // Throws on text that is not a plain integer, such as "1.5".
        val = System.Convert.ToInt32(strVal);
        return true;
    }

    public bool GetDouble(out double val, string key, int lower, int upper = IniComponent._NOPS)
    {
        val = 0;
        string strVal;
        if (!GetString(out strVal, key, lower, upper))
        {
            return false;
        }

        // Invariant culture fixes '.' as the decimal point whatever the device locale.
        val = System.Convert.ToDouble(strVal, System.Globalization.CultureInfo.InvariantCulture);
        return true;
    }

    public int GetExpValueSize(string key)
    {
        if (m_CurSession == null)
        {
            return 0;
        }
        IniExpComponent exp = m_CurSession.GetExp(key);
        if (exp == null)
        {
            return 0;
        }
        // The count of space-separated values on the line.
        return exp.GetValueSize();
    }

    public int GetExpValueSize(int idx)
    {
        if (m_CurSession == null)
        {
            return 0;
        }

        IniExpComponent exp = m_CurSession.GetExp(idx);
        if (exp == null)
        {
            return 0;
        }

        return exp.GetValueSize();
    }

    public bool PushCurSessionEqvntKey(string key)
    {
        // Any previous walk is discarded first. Matches are gathered in file order and the cursor
        // stays at -1, so NextEqvntKey must be called before the first read.
        PopCurSessionEqvntKey();

        if (m_CurSession == null)
        {
            return false;
        }
        bool bSuc = false;
        for (int i = 0; i < m_CurSession.GetExpSize(); ++i)
        {
            IniExpComponent e = m_CurSession.GetExp(i);
            if (e.GetKey() == key)
            {
                m_vtMiltiExps.Add(e);
                bSuc = true;
            }
        }

        return bSuc;
    }

    // for multi exp

    public bool NextEqvntKey()
    {
        // With three matches, the calls return true for indexes 0, 1 and 2. The fourth call
        // reaches the count, resets the cursor to -1 and returns false; the matches stay until
        // PopCurSessionEqvntKey.
        m_iCurExp++;
        if (m_iCurExp == m_vtMiltiExps.Count)
        {
            m_iCurExp = -1;

            return false;
        }
        return true;
    }

    public void PopCurSessionEqvntKey()
    {
        m_vtMiltiExps.Clear();
        m_iCurExp = -1;
    }

    /// <summary>
    /// Returns true for each line that is neither blank nor a comment, with any trailing comment
    /// already removed, and sets m_bNewSession when that line is a section header; returns false at
    /// the end of the text.
    /// </summary>
    private bool ReadLine(StringReader reader, ref string line)
    {
        if (m_TheComment == null)
        {
            m_TheComment = new IniCommentComponent();
        }

        if (m_TheSession == null)
        {
            m_TheSession = new IniSessionComponent();
        }

        while ((line = reader.ReadLine()) != null)
        {
            // Reset for every line, so only a header just read is flagged.
            m_bNewSession = false;

            if (m_TheComment.Parse(ref line, m_bTrim))
            {
                continue;
            }
            else if (m_TheSession.Parse(ref line, m_bTrim))
            {
                m_bNewSession = true;
                return true;//include setssion info!end of session
            }

            return true;
        }

        return false;
    }

    private void Cleanup()
    {
        m_CurSession = null;
        m_TheComment = null;
        m_bNewSession = false;

        m_iCurExp = -1;//for multi

        m_mapSession.Clear();
    }

}
