/*
 * Reads the drop table row by row from a CTBLLoader into DropInfo records keyed by drop ID, then
 * returns them by ID. Each row's MDrop and Drop cells are split into item lists the same way,
 * fixed items first and then random ones. LoadDrop must run before GetDropInfo can find anything.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class CTBLInfo
{
    public class Item
    {
        public int ObjID;  //道具ID
        public int ObjNum; //道具数量
    }


    public class DropInfo
    {
        public int nDropID; //掉落ID
        public List<Item> lstMDrop = new List<Item>();    //固定掉落
        public List<Item> lstDrop = new List<Item>();     //随机掉落
    }

    /// <summary>
    /// Filled only by LoadDrop. A second row with the same ID makes Dictionary.Add throw, which
    /// stops the load at that row.
    /// </summary>
    protected Dictionary<int, DropInfo> m_mapDropInfo = new Dictionary<int, DropInfo>();

    public void LoadDrop(CTBLLoader loader, int nFileIndex = 0)
    {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++)
        {
            loader.GoToLineByIndex(nLine);
            DropInfo drop = new DropInfo();
            string strDrop = string.Empty;
            loader.GetIntByName("ID", out drop.nDropID);

            loader.GetStringByName("MDrop", out strDrop);
            // Both MDrop and Drop cells hold "id-num" pairs; an empty cell gives no items.
            string[] arrDrop = strDrop.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            if (arrDrop != null && arrDrop.Length > 0)
            {
                for (int i = 0; i < arrDrop.Length; i++)
                {
                    // A piece with no '-' splits into one element, so reading arrPair[1] throws,
                    // and a non-numeric part makes int.Parse throw. Example: "1001-2|1002-1" gives
                    // the items (1001, 2) and (1002, 1).
                    string[] arrPair = arrDrop[i].Split('-');
                    Item item = new Item();
                    item.ObjID = int.Parse(arrPair[0]);
                    item.ObjNum = int.Parse(arrPair[1]);
                    drop.lstMDrop.Add(item);
                }
            }

            loader.GetStringByName("Drop", out strDrop);
            arrDrop = strDrop.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            if (arrDrop != null && arrDrop.Length > 0)
            {
                for (int i = 0; i < arrDrop.Length; i++)
                {
                    string[] arrPair = arrDrop[i].Split('-');
                    Item item = new Item();
                    item.ObjID = int.Parse(arrPair[0]);
                    item.ObjNum = int.Parse(arrPair[1]);
                    drop.lstDrop.Add(item);
                }
            }
            m_mapDropInfo.Add(drop.nDropID, drop);
        }
    }

    /// <summary>
    /// Returns null for an ID the table did not load.
    /// </summary>
    public DropInfo GetDropInfo(int dropID)
    {
        DropInfo drop = null;
        m_mapDropInfo.TryGetValue(dropID, out drop);
        return drop;
    }
}
