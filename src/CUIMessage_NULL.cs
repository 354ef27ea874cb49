/*
 * Waiting panel: Update spins the wait sprite by a rotation fixed in Start and adds one to three
 * dots after the label's starting text. Clicking back hides the panel.
 */
using UnityEngine;

public class CUIMessage_NULL : MonoBehaviour
{
    public UILabel label;
    public UISprite back;
    public UISprite wait;
	private Transform tranfWait = null;
	Quaternion Rotation = Quaternion.identity;
	int count = 0;
	int len = 0;
	string baseDes = string.Empty;

    void Start()
    {
		tranfWait = wait.transform;
		UIEventListener.Get(back.gameObject).onClick = OnBack;
		baseDes = label.text;
		// Fixed once from the first frame's deltaTime, then applied every frame.
		Rotation = Quaternion.AngleAxis(Time.deltaTime*360f, Vector3.forward);
    }
  
    void OnBack(GameObject go)
    {
        if (go.GetInstanceID() == back.gameObject.GetInstanceID())
        {
            CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_Null, false);
        }
    }

    void Update()
    {
		++count;
		// Every 10th frame len advances, so frame 10 shows two dots, frame 20 three and frame 30
		// one.
		if(count%10 == 0)
		{
			++len;
			len = len%3;
			switch(len)
			{
			case 0:{
				label.text = baseDes+"·";
				break;
			}
			case 1:{
				label.text = baseDes+"··";
				break;
			}
			case 2:{
				label.text = baseDes+"···";
				break;
			}
			}
		}
		tranfWait.localRotation *= Rotation;
    }
}
