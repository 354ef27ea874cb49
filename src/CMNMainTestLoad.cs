/*
 * Test component whose on-screen buttons load sprites through FactoryManager into the assigned
 * SpriteRenderers, release them again, and run a PartsWarehouse check. Start sizes both holder
 * arrays to parts.Length, so the buttons rely on it having run first.
 */
using UnityEngine;

public class CMNMainTestLoad : MonoBehaviour 
{

	public SpriteRenderer[] parts;
	private PartInfo[] objs;
	private Sprite[] sobjs;
	private string log;
	// Use this for initialization
	void Start () 
	{
		objs = new PartInfo[parts.Length];
		sobjs = new Sprite[parts.Length];
	}

	/// <summary>
	/// Expects exactly five renderers in parts, ordered body, foot, foot, hand, hand, matching the
	/// five fixed loads and the index-by-index assignment below.
	/// </summary>
	void  LoadRes()
	{
        //魔将资源 

		objs[0] = FactoryManager.Instance.Load("Character","gold-body", FactoryManager.FactoryType.Type_FactoryLocalRes, null, null, typeof(Sprite));
		objs[1] = FactoryManager.Instance.Load("Character","gold-foot",FactoryManager.FactoryType.Type_FactoryLocalRes, null, null, typeof(Sprite));
		objs[2] = FactoryManager.Instance.Load("Character","gold-foot",FactoryManager.FactoryType.Type_FactoryLocalRes, null, null, typeof(Sprite));
		objs[3] = FactoryManager.Instance.Load("Character","gold-hand",FactoryManager.FactoryType.Type_FactoryLocalRes, null, null, typeof(Sprite));
		objs[4] = FactoryManager.Instance.Load("Character","gold-hand",FactoryManager.FactoryType.Type_FactoryLocalRes, null, null, typeof(Sprite));

		for(int i=0;i<parts.Length;++i)
		{
			parts[i].sprite = (Sprite)objs[i].data;
		}
	}
	/// <summary>
	/// Clears each renderer before handing its loaded part back through DestroyObject, which
	/// receives the array slot by reference.
	/// </summary>
	void Destroy()
	{
		for(int i=0;i<parts.Length;++i)
		{
			parts[i].sprite = null;
			FactoryManager.Instance.DestroyObject(ref objs[i]);
		}
	} 
    void Checkup()
    {
        PartsWarehouse.Instance.Checkup();
    }
	void OnGUI()
	{
		if(GUI.Button(new Rect(30,30,120,32),"Load"))
		{
			LoadRes();
		}
		if(GUI.Button(new Rect(30,70,120,32),"Destroy"))
		{
			Destroy();
		}
        if (GUI.Button(new Rect(30, 110, 120, 32), "Checkup"))
        {
            Checkup();
        }
        if (GUI.Button(new Rect(30, 150, 120, 32), "Log"))
        {
            Object[] sceneObjs = GameObject.FindSceneObjectsOfType(typeof(Sprite));
        }
		GUI.Label(new Rect(Screen.width*0.5f,50,Screen.width*0.2f,Screen.height*0.5f),log);
	}
	// Update is called once per frame
	void Update () 
	{
	}
}
