/*
 * Debug GUI with two buttons that request the same atlas, one asynchronously through
 * FactoryManager and one through PartsWarehouse.
 */
using UnityEngine;

public class Load : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	
	}
	void OnGUI()
	{
		if(GUI.Button(new Rect(100f, 100f, 120f, 32f), "CNM"))
		{
			FactoryManager.Instance.LoadAsync(
				"UI/Atlases/Card_Animation",
				"card_animation",
				FactoryManager.FactoryType.Type_FactoryBaseObj,
		        new Factory.BaseCallBack(abc),null,typeof(UIAtlas)); 
 
		}
		
		if(GUI.Button(new Rect(100f, 150f, 120f, 32f), "WTF"))
		{
			PartsWarehouse.Instance.Produce("UI/Atlases/Card_Animation",
				"card_animation");
		}
	}
	
	/// <summary>
	/// Completion callback for the async request; it only logs whether the loaded object arrived as
	/// null.
	/// </summary>
	void abc(UnityEngine.Object obj,object data)
	{
		Debug.Log(obj == null);
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
