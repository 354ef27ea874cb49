// Stands in for the XMLParser snippet's node: tag, attributes and child lists by tag, read with "Tag>index>Tag" and "@attr" paths.
using System.Collections.Generic;

public class XMLNode
{
    public string m_strTag;
    public Dictionary<string, string> m_dicAttr = new Dictionary<string, string>();
    public Dictionary<string, XMLNodeList> m_dicChild = new Dictionary<string, XMLNodeList>();

    public XMLNode(string strTag)
    {
        m_strTag = strTag;
    }

    public void AddChild(XMLNode node)
    {
        XMLNodeList list;
        if (!m_dicChild.TryGetValue(node.m_strTag, out list))
        {
            list = new XMLNodeList();
            m_dicChild[node.m_strTag] = list;
        }
        list.Add(node);
    }

    // Walks tag and index steps; returns the node or list reached, or null when a step is missing.
    object Walk(string[] szStep, int nCount)
    {
        object cur = this;
        for (int i = 0; i < nCount && cur != null; i++)
        {
            int nIdx;
            XMLNode node = cur as XMLNode;
            XMLNodeList list = cur as XMLNodeList;
            if (list != null && int.TryParse(szStep[i], out nIdx))
            {
                cur = (nIdx >= 0 && nIdx < list.Count) ? list[nIdx] : null;
            }
            else if (node != null)
            {
                XMLNodeList child;
                cur = node.m_dicChild.TryGetValue(szStep[i], out child) ? child : null;
            }
            else
            {
                cur = null;
            }
        }
        return cur;
    }

    public XMLNodeList GetNodeList(string strPath)
    {
        string[] szStep = strPath.Split('>');
        XMLNodeList list = Walk(szStep, szStep.Length) as XMLNodeList;
        if (list == null)
        {
            return null;
        }
        XMLNodeList copy = new XMLNodeList();
        copy.AddRange(list);
        return copy;
    }

    // The last step is "@attr" (null when absent); the steps before it lead to a node.
    public string GetValue(string strPath)
    {
        string[] szStep = strPath.Split('>');
        XMLNode node = Walk(szStep, szStep.Length - 1) as XMLNode;
        if (node == null)
        {
            return null;
        }
        string strLast = szStep[szStep.Length - 1];
        string strValue;
        if (strLast.StartsWith("@") && node.m_dicAttr.TryGetValue(strLast.Substring(1), out strValue))
        {
            return strValue;
        }
        return null;
    }
}
