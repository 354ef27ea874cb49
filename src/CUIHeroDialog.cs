/*
 * A speech label parented above a role; it hides itself fExistTime seconds after SetInfo while
 * Update counts the time down.
 */
using UnityEngine;

public class CUIHeroDialog : MonoBehaviour
{

	public UILabel m_uiLabelText;

	public float fExistTime = 0.5f;

	protected float fCurTime;

	protected CRole m_objRole;

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{	
		if (fCurTime > 0f)
		{
			// Mirrors the sign of the role's x scale every frame so that a flipped role does not
			// mirror the text.
			transform.localScale = new Vector3(1.0f * ((m_objRole.ObjRole.transform.localScale.x > 0f) ? 1 : -1), 1.0f, 1.0f);
			
			fCurTime -= Time.deltaTime;
			
			if (fCurTime <= 0f) 
			{
				fCurTime = 0f;				
				NGUITools.SetActive(gameObject, false);
			}	
		}
	}

	public void SetInfo(string info, CRole role)
	{
		transform.parent = role.ObjRole.transform;
		transform.localPosition = new Vector3(0.0f, 105f, 0.0f);
		transform.localScale = new Vector3(1.0f * ((role.ObjRole.transform.localScale.x > 0f) ? 1 : -1), 1.0f, 1.0f);
		m_objRole = role;
		m_uiLabelText.text = info;
		fCurTime = fExistTime;
	}
}
