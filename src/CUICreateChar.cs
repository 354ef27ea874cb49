/*
 * Runs the character-creation screen. Awake reads the random-name table into three pools: key 0
 * holds the FirstName column, key 1 Male and key 2 Female, with empty cells skipped so pools can
 * differ in length. Rolling joins one pool-0 entry with one male or female entry and records the
 * matching sex. Confirm passes the name field and that sex to LoginUtility.CreateChar.
 */
using EM_Sex = GameDef.EM_Sex;
using UnityEngine;
using System.Collections.Generic;

public class CUICreateChar : MonoBehaviour {
	public UIInput m_uiCharName;

	public UIButton m_uiRoll;
	public UIImageButton m_uiConfirm;

	private Dictionary<int, List<string>> m_randomName = new Dictionary<int, List<string>>();
	/// <summary>
	/// Stays male unless a roll picks a female name, so a typed name confirmed without rolling is
	/// sent as male.
	/// </summary>
	private EM_Sex m_emSex = EM_Sex.EM_Sex_Male;

	// Use this for initialization
	void Awake () {
		CTBLLoader loader = new CTBLLoader();
		if( m_randomName.Count == 0 )
		{
			loader.LoadFromFile("config/tbl/RandomName");
		    AnalyzeRandomName(loader);
		}
	}

	void AnalyzeRandomName( CTBLLoader loader )
	{
		int iNumLines;
		iNumLines = loader.GetLineCount();
		for(int i = 0; i < iNumLines; i++)
		{
			loader.GoToLineByIndex(i);
			string szFirstName;
			loader.GetStringByName("FirstName",out szFirstName);
			if(m_randomName.ContainsKey(0) == false )
			{
				m_randomName.Add(0,new List<string>());
			}
			if(string.IsNullOrEmpty( szFirstName ) == false )
			m_randomName[0].Add( szFirstName );
			
			string szMaleName;
			loader.GetStringByName("Male",out szMaleName);
			if(m_randomName.ContainsKey(1) == false )
			{
				m_randomName.Add(1,new List<string>());
			}
			if(string.IsNullOrEmpty(szMaleName) == false )
				m_randomName[1].Add( szMaleName );
			
			string szFemaleName;
			loader.GetStringByName("Female",out szFemaleName);
			if(m_randomName.ContainsKey(2) == false )
			{
				m_randomName.Add(2,new List<string>());
			}
			if(string.IsNullOrEmpty(szFemaleName) == false )
				m_randomName[2].Add( szFemaleName );
		}
	}


	void Start () {
		UIEventListener listener = UIEventListener.Get(m_uiRoll.gameObject);
		listener.onClick += OnRoll;

		listener = UIEventListener.Get(m_uiConfirm.gameObject);
		listener.onClick += OnConfirm;

        ProjectAnalytics.SignIn(ProjectAnalytics.LoginType.PlayerName);
	}

	// Update is called once per frame
	void Update () {
	}
	
	void OnRoll( GameObject go )
	{
			int iFirstNameIdx = UnityEngine.Random.Range( 0, m_randomName[0].Count );
			// the given name comes from the male (1) or the female (2) pool, and the sex with it
			int iSecondNameIdx= UnityEngine.Random.Range( 1,3 );
			m_emSex = iSecondNameIdx == 1 ? EM_Sex.EM_Sex_Male : EM_Sex.EM_Sex_Female;


		// Picks from the chosen given-name pool. The two parts are joined with no separator.
		int third = UnityEngine.Random.Range( 0, m_randomName[iSecondNameIdx].Count );

		m_uiCharName.value = m_randomName[0][iFirstNameIdx] + m_randomName[iSecondNameIdx][third];

	}

	void OnConfirm( GameObject go )
	{
        LoginUtility.CreateChar(m_uiCharName.value, m_emSex);
	}
}
