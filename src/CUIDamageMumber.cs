/*
 * Shows a floating combat number. SetDamage lays out one sprite per character of the string,
 * staggered up and down, puts a flag sprite before them, and parents the object to the role.
 * Update then moves it up with a speed that falls each frame and fades it over the last part of
 * its lifetime. It deactivates itself after m_fActiveTime seconds.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class CUIDamageMumber : MonoBehaviour {
	public enum DamageMode {
		Damage,
		Recovery,
		Critical,
		Miss
	}
	public UISprite imgFlag;
	public UISprite[] imgDamage;
	public Transform transfParent;

	float m_fCurForce;
	float m_fStartTime;
	Vector3? m_vParentStart;
	public float m_fActiveTime = 1f;
	public float m_fDissipate = 0.8f;
	public float m_fGravity = 0.098f;
	public float m_fStartForce = 0.01f;
	public float siteWidth = 26f;
	public float siteHeight = 26f;
	

	[ContextMenu("Show Damage")]
	void ShowDamage() {
		string damage = Random.Range(1,9999).ToString();
		int index = Random.Range(0,4);
	}

	void SetFlag(DamageMode mode, float x) {
		switch(mode) {
			case DamageMode.Damage:
				imgFlag.spriteName = "-";
				imgFlag.color = Color.yellow;
				NumColor = Color.yellow;
			break;
			case DamageMode.Recovery:
				imgFlag.spriteName = "+";
				imgFlag.color = Color.green;
				NumColor = Color.green;
			break;
			case DamageMode.Critical:
				imgFlag.spriteName = "critical";
				imgFlag.color = Color.white;
				NumColor = Color.red;
			break;
			case DamageMode.Miss:
				imgFlag.spriteName = "miss";
				imgFlag.color = Color.white;
			break;
		}
		imgFlag.MakePixelPerfect();
		Vector3 localPos = imgFlag.transform.localPosition;
		// Places the flag just left of the first digit. With 3 digits, siteWidth 26 and a 20-wide
		// flag, x is -39 and the flag sits at -39 - 23 = -62. Miss centres the flag and leaves the
		// digit colour unchanged, since it shows no digits.
		localPos.x = x - (imgFlag.width+siteWidth)*0.5f;
		localPos.y = 0;
		localPos.z = 0;
		imgFlag.transform.localPosition = mode == DamageMode.Miss ? Vector3.zero : localPos;
	}

	public float Scale {
		set {
			transfParent.localScale = new Vector3(value, value, value);
		}
	}

	public void SetDamage(string strDamage, CRole objRole, DamageMode mode = DamageMode.Damage) {
		m_fStartTime = Time.time;
		Alpha = 1;
		this.gameObject.SetActive(true);
		int castLength = strDamage.Length;
		// Centres the digits: 3 digits at width 26 start at -39, then -13 and 13. yMark alternates
		// between -1 and 1, so digits zigzag by siteHeight.
		float startX = siteWidth * castLength * -0.5f;
		SetFlag(mode, startX);
		int yMark = -1;
		for(int i=0; i<imgDamage.Length; i++) {
			if(i<castLength && mode != DamageMode.Miss) {
				imgDamage[i].gameObject.SetActive(true);
				imgDamage[i].spriteName = strDamage[i].ToString();
				imgDamage[i].transform.localPosition = new Vector3(startX+siteWidth*i, siteHeight*yMark, 0);
				yMark *= -1;
			}
			else {
				imgDamage[i].gameObject.SetActive(false);
			}
		}
		m_fCurForce = m_fStartForce;
		// The first start position is kept so that each reuse starts from it rather than from
		// where the last rise ended.
		if(m_vParentStart == null)
			m_vParentStart = transfParent.localPosition;
		transfParent.localPosition = m_vParentStart.Value;
		this.transform.parent = objRole.ObjRole.transform;
		// A negative x scale here cancels a flipped role, so the text reads the same way whichever
		// side the role faces.
		this.transform.localScale = new Vector3(objRole.ObjRole.transform.localScale.x > 0 ? 1 : -1, 1, 1);
		this.transform.localPosition = new Vector3(0, 1f, 0);
	}

	public float Alpha {
		set {
			if(imgFlag != null)
				imgFlag.alpha = value;
			if(imgDamage != null && imgDamage.Length > 0) {
				foreach(var each in imgDamage) {
					each.alpha = value;
				}
			}
		}
	}

	public Color NumColor {
		set {
			if(imgDamage != null && imgDamage.Length > 0) {
				foreach(var each in imgDamage) {
					each.color = value;
				}
			}
		}
	}

	void Update () {
		float timeInk = Time.time;
		if(timeInk - m_fStartTime >= m_fActiveTime) {
			Alpha = 0f;
			m_fStartTime = 0;
			this.gameObject.SetActive(false);
			return;
		}
		
		// The fade starts at m_fDissipate of the lifetime. With 1 second and 0.8, diff is above 1
		// until 0.8 seconds and is 0.5 at 0.9 seconds.
		float diff = 1 - (timeInk - m_fStartTime - m_fActiveTime*m_fDissipate)/(m_fActiveTime*(1-m_fDissipate));
		if(diff > 0) {
			Alpha = diff;
		}
		// With a start speed of 0.01 and gravity 0.098, the speed reaches zero after about 0.1
		// seconds and then turns downward.
		m_fCurForce -= m_fGravity*Time.deltaTime;
		transfParent.Translate(new Vector3(0, m_fCurForce, 0));
	}
}
