using UnityEngine;
using System.Collections.Generic;
public class C_CheckUndueWord : MonoBehaviour {
	private List<string> m_listUndueWord = new List<string>();
	// Use this for initialization
	void Start () {
		//应跳过Tab符 空格 换行符
		string strTemp = "   ";
		string str2 = " ";
		
		m_listUndueWord.Add("\t");
		m_listUndueWord.Add(" ");
		m_listUndueWord.Add("\r");
		m_listUndueWord.Add("\n");
		// Logs each whitespace token's index in strTemp; -1 means it is absent.
		foreach (string uw in m_listUndueWord)
		{
			Debug.Log(strTemp.IndexOf(uw));
		}
		
	}
	

	// Update is called once per frame
	void Update () {
	
	}
}
