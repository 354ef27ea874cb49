// Stands in for the XMLParser snippet's node list: the nodes of one tag in document order.
using System.Collections.Generic;

public class XMLNodeList : List<XMLNode>
{
    public XMLNode PopFront()
    {
        if (Count == 0)
        {
            return null;
        }
        XMLNode node = this[0];
        RemoveAt(0);
        return node;
    }
}
