/*
 * Inspector-driven test harness for the character table: ticking bCreate loads one prefab per ID
 * in CharTBLID and loops its attack animation, and ticking bClear destroys everything created.
 */
using UnityEngine;
using System.Collections.Generic;

public class CreateRole : MonoBehaviour {

	// Use this for initialization
    public bool bCreate = false;
    public bool bClear = false;
    public string CharTBLID = string.Empty;
    public List<GameObject> roles = new List<GameObject>();

	void Start () {
	CTBLInfo.Inst.Init();
	}
	
	// Update is called once per frame
	void Update () {
		if (bCreate)
		{
            // For example "101,102" gives two IDs; an empty CharTBLID gives one empty entry, which
            // int.Parse rejects with an exception.
            string[] strCharIDs = CharTBLID.Split(new char[] { ',' });
            if (strCharIDs != null && strCharIDs.Length > 0)
            {
                foreach (string item in strCharIDs)
                {
                    CTBLInfo.ST_General st = CTBLInfo.Inst.GetGeneralInfo(int.Parse(item));

                    Debug.LogWarning(st.strObjFilePath + "  /  " + st.strObjName);
                    PartInfo prefabData = FactoryManager.Instance.Load(
                        st.strObjFilePath,
                        st.strObjName,
                        FactoryManager.FactoryType.Type_FactoryLocalRes,
                        null,
                        null,
                        typeof(GameObject));
                    // The loaded data is cast straight to GameObject, and a SpriteAtlas component
                    // is expected on it.
                    GameObject role = (GameObject)prefabData.data;
                    roles.Add(role);
                    SpriteAtlas atlas = role.GetComponent<SpriteAtlas>();
                    atlas.Loop = true;
                    atlas.Play = st.strAtk;
                }
            }
            
			// Each flag is reset after it runs, so one tick of the box triggers exactly one pass.
			bCreate = false;
		}

        if (bClear)
		{
            // Objects are destroyed first and the list is cleared afterwards, so no entry is left
            // pointing at a destroyed object.
            for (int i = roles.Count - 1; i >= 0; i--)
                Destroy(roles[i]);
            roles.Clear();
            bClear = false;
		}
	
	}
}
