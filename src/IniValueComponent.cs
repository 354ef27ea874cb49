/*
 * Splits a value text on one separator character, dropping empty fields so repeated separators
 * collapse, and also keeps the unsplit text. GetValue rejoins a range of fields with the
 * separator, or returns the raw text.
 */
using System.Collections.Generic;

public class IniValueComponent : IniComponent
{
    private char m_chSep;
    private string m_strValueWithoutSplit;
    private List<string> m_vtValue = new List<string>();

    public IniValueComponent(char sep)
    {
        m_chSep = sep;
    }

    public int GetValueSize()
    {
        return m_vtValue.Count;
    }

    public string GetValue(int lower, int upper)
    {
        if (lower == _SPOS && upper == _NOPS)
        {
            return m_strValueWithoutSplit;
        }
        // An upper of -1 means the last field, and out-of-range or reversed bounds give an empty
        // string. With fields a, b, c and a space separator, GetValue(1, 2) returns "b c".
        if (upper == _NOPS) upper = m_vtValue.Count - 1;
        if (upper < lower || upper >= m_vtValue.Count)
        {
            return System.String.Empty;
        }

        if (lower < _SPOS || lower > upper)
        {
            return System.String.Empty;
        }

        int iSearched = upper - lower + 1;
        //final val
        string finalVal = System.String.Empty;
        string[] tmpArr = m_vtValue.ToArray();
        finalVal = System.String.Join(m_chSep.ToString(), tmpArr, lower, iSearched);

        return finalVal;
    }

    protected override bool _Parse(ref string val)
    {
        Clear();

        m_strValueWithoutSplit = val;

        char[] seps = { m_chSep };
        string[] bucket = val.Split(seps, System.StringSplitOptions.RemoveEmptyEntries);
        // Text with no non-empty field fails, so an empty value is rejected.
        if (bucket.Length == 0)
        {
            return false;
        }

        m_vtValue.AddRange(bucket);

        return true;
    }

    public override void Clear()
    {
        m_strValueWithoutSplit = System.String.Empty;
        m_vtValue.Clear();
    }
}
