// Stands in for the small XMLParser snippet: reads a document into XMLNode trees (System.Xml underneath).
using System.Xml;

public class XMLParser
{
    // The returned node holds the document element as its only child, so paths start at the root tag ("Msg>0>Param").
    public XMLNode Parse(string strContent)
    {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(strContent.TrimStart('\uFEFF'));
        XMLNode root = new XMLNode("");
        root.AddChild(Read(doc.DocumentElement));
        return root;
    }

    XMLNode Read(XmlElement elem)
    {
        XMLNode node = new XMLNode(elem.Name);
        foreach (XmlAttribute attr in elem.Attributes)
        {
            node.m_dicAttr[attr.Name] = attr.Value;
        }
        foreach (XmlNode child in elem.ChildNodes)
        {
            if (child.NodeType == XmlNodeType.Element)
            {
                node.AddChild(Read((XmlElement)child));
            }
        }
        return node;
    }
}
