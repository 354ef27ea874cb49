/*
 * Loads one asset asynchronously through LoadManager, then produces instances of it from
 * PartsWarehouse. StartLoad stores path, name and the caller's callback, then starts the load.
 * LoadManager calls back into Compalte, which raises that callback and sets Done. Install records
 * each produced PartInfo in userPart so that Destory can later find and release it.
 */
using UnityEngine;
using System.Collections.Generic;

//负责基础对象加载的worker
public class WorkerBaseObj : Worker
{
    public List<PartInfo> userPart = new List<PartInfo>();
    public string path;
    public string name;
    private OnComplate complate;
	public WorkerBaseObj(){
	}
	public override Object Install ()
	{
		PartInfo buff = PartsWarehouse.Instance.Produce(path,name);
		if(buff != null)
		{
			userPart.Add(buff);
			return buff.data;
		}
		else return null;
	}
    public bool Destory(Object obj)
    {
        for (int i = 0; i < userPart.Count; ++i)
        {
            // Matching is by instance ID against the ID stored in each PartInfo, so an object not
            // recorded in userPart is left alone and false is returned.
            if (obj.GetInstanceID() == userPart[i].InstanceID)
            {
                PartsWarehouse.Instance.DestroyObject(userPart[i]);
                if (userPart[i] != null &&  userPart[i].data != null)
				{
					Object.Destroy(userPart[i].data);
				}
                userPart[i] = null;
                userPart.RemoveAt(i);
				Object.Destroy(obj);
				obj = null;
				return true;
            }
        }
        return false;
    }
	public override void Uninstall ()
	{
		
	}
	public override void Free ()
	{
		
	}
	public override float GetProgress ()
	{
        return 0;
	}

	public override void Compalte(int key)
	{	
		if (complate != null)
		{
            // The key passed on is the hash of path + name, not the key LoadManager supplied, so
            // callers get one key per asset.
            complate((path + name).GetHashCode());
		}
		Done = true;
	}
	//开始加载
	public override bool StartLoad (string path, string name, System.Type type, Worker.OnComplate complate)
	{
		this.path = path;
		this.name = name;
		this.complate = complate;
		LoadManager.Instance.LoadAsync(path, name, type, Compalte);
        return false;
	} 
	
	public override void ChgLevel ()
	{
		
	}
	public override bool Validity ()
	{
		return false;
	}
	public override Object GetObjFromMem ()
	{
		return null;
	}
}
