/*
 * Holds all live darts in one shared list. AddBullet loads a dart, starts it and parents it under
 * the object given to SetRoleObjParent, which must be set first. Update steps each dart and drops
 * the ended ones.
 */
using System.Collections.Generic;
using UnityEngine;

public class BulletPool
{
    GameObject m_objParent;

    List<CDart> darts = new List< CDart>();

    BulletPool() 
    {

    }

    static BulletPool instance = new BulletPool();
    public void AddBullet(Vector3 src, Vector3 dst) 
    {
        CDart t = (CDart)FactoryManager.Instance.Load("Prefab", "dart", FactoryManager.FactoryType.Type_FactoryLocalRes, type: typeof(CDart)).data;
        t.Init(src, dst);
        t.transform.parent = m_objParent.transform;
        darts.Add(t);
    }

    public void Update()
    { 
        // Ended darts are removed from a copy, since the foreach over darts cannot change the list
        // it walks.
        var list = new List<CDart>(darts);
        foreach (var t in darts)
        {
            t.Update();
            if (t.isEnd)
            {
                list.Remove(t);
            }
        }
        darts= list;
    }

    public static BulletPool Instance
    {
        get
        {
            return instance;
        }
    }

    public void SetRoleObjParent(GameObject obj) 
    {
        m_objParent = obj;
    }
}
