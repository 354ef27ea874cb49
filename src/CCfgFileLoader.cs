/*
 * Parses a text resource in an INI-like form into named sections of string key/value pairs. Load
 * ends with no section selected, so OpenSession must pick one before the typed getters are used,
 * since they all read from the selected section.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CCfgFileLoader {
  public Dictionary<string, Dictionary<string, string>> m_mapSessions = new Dictionary<string, Dictionary<string, string>>();
  public Dictionary<string, string> m_mapNowSession;

  public CCfgFileLoader() { }

  public void Load(string strFileName) {
    TextAsset textFile = (TextAsset)Resources.Load(strFileName, typeof(TextAsset));
    string startText = textFile.text;
    // Splitting on both line-break characters and dropping empty entries discards blank lines and
    // CRLF pairs.
    string[] wordLine = startText.Split("\n\r".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

    for (int i = 0, iMax = wordLine.Length; i < iMax; i++) {
      string strTemp = wordLine[i].Trim();

      if (strTemp.Length < 1) continue;
      if (strTemp.StartsWith("[") && strTemp.EndsWith("]")) {
        // "[Hero]" becomes "Hero"; a repeated section name makes Dictionary.Add throw.
        string[] session = strTemp.Split(new char[] { '[', ']' }, StringSplitOptions.RemoveEmptyEntries);
        m_mapNowSession = new Dictionary<string, string>();
        m_mapSessions.Add(session[0], m_mapNowSession);
      } else if (strTemp.StartsWith("//")) {
        continue;
      } else if (m_mapNowSession != null) {
        // Spaces and '=' both split, so "Speed = 12" gives Speed and 12, and a value stops at its
        // first space.
        string[] tokens = strTemp.Split(new char[] { ' ', '=' }, StringSplitOptions.RemoveEmptyEntries);
        if (tokens.Length < 2) continue;
        if (!m_mapNowSession.ContainsKey(tokens[0])) {
          m_mapNowSession.Add(tokens[0], tokens[1]);
        } else {
          Debug.LogError(tokens[0] + "appeared more than 1 times.");
        }
      }
    }

    m_mapNowSession = null;
  }

  /// <summary>
  /// Returns int.MinValue when no section is open or the key is absent; int.Parse throws on
  /// non-numeric text.
  /// </summary>
  public int GetInt(string paramName) {
    if (m_mapNowSession != null) {
      string strValue = string.Empty;
      if (m_mapNowSession.TryGetValue(paramName, out strValue)) {
        return int.Parse(strValue);
      }
    }

    return int.MinValue;
  }

  public float GetFloat(string paramName) {
    if (m_mapNowSession != null) {
      string strValue = string.Empty;
      if (m_mapNowSession.TryGetValue(paramName, out strValue)) {
        // The invariant culture reads "1.5" the same way in every locale.
        return float.Parse(strValue, System.Globalization.CultureInfo.InvariantCulture);
      }
    }

    return float.MinValue;
  }

  /// <summary>
  /// The value is read as an integer: 0 is false and any other integer is true.
  /// </summary>
  public bool GetBool(string paramName) {
    if (m_mapNowSession != null) {
      string strValue = string.Empty;
      if (m_mapNowSession.TryGetValue(paramName, out strValue)) {
        int nTemp = int.Parse(strValue);
        return Convert.ToBoolean(nTemp);
      }
    }

    return false;
  }

  public string GetString(string paramName) {
    if (m_mapNowSession != null) {
      string strValue = string.Empty;
      if (m_mapNowSession.TryGetValue(paramName, out strValue)) {
        return strValue;
      }
    }

    return null;
  }

  /// <summary>
  /// An unknown name returns null and leaves the previous selection open.
  /// </summary>
  public Dictionary<string, string> OpenSession(string strSession) {
    Dictionary<string, string> dicRet = null;
    if (m_mapSessions.TryGetValue(strSession, out dicRet)) {
      m_mapNowSession = dicRet;
      return m_mapNowSession;
    }
    else {
      return null;
    }
  }

  public int GetSessionCount() {
    return m_mapSessions.Count;
  }
}
