/*
 * Loads parts synchronously from Resources under the key path + '/' + name. PartsWarehouse is
 * asked first, and only on a miss is the asset loaded with Resources.Load, stored in the warehouse
 * and produced again. The part found gets PackageName and Name set, the optional callback receives
 * its data right away, and the part is returned.
 */
using UnityEngine;

public class FactoryLocalRes : Factory
{
    public override PartInfo Load(string path, string name, System.Type type, BaseCallBack callBack = null, object data = null)
    {
        // Example: ("ui", "Panel") gives "ui/Panel", which Resources.Load reads as a path relative
        // to a Resources folder.
        string str = path + '/' + name;
        PartInfo xtPerfab = null;
        xtPerfab = PartsWarehouse.Instance.Produce(str);
        if (null == xtPerfab)
        {
            Object obj = Resources.Load(str, type);
            if (null != obj)
            {
                PartsWarehouse.Instance.Storage(str, ref obj, type);
                xtPerfab = PartsWarehouse.Instance.Produce(str);
                if (null != xtPerfab)
                {
                    xtPerfab.PackageName = path;
                    xtPerfab.Name = name;
                }
            }
        }
        else
        {
            xtPerfab.PackageName = path;
            xtPerfab.Name = name;
        }
        if (null != callBack)
        {
            callBack(xtPerfab.data, data);
        }
        return xtPerfab;
    }

    public override void Install()
    {

    }

    public override void Destroy()
    {

    }
}
