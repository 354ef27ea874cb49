/*
 * On start, writes the saved login info through the platform SDK, choosing the path by platform:
 * GF adjusts the auto-login cookie, while UC saves only the auto-login record.
 */
using UnityEngine;


public class CMNSavingObj : MonoBehaviour
{

    void Start()
    {
        GameDef.emPlatformType pt = PlatformSdk.GetPlatform();
        if (pt == GameDef.emPlatformType.emPlatformType_GF)
        {
            StartGF();
        }
		else if (pt == GameDef.emPlatformType.emPlatformType_UC)
		{
			StartAnySDK();
		}
    }

    private void StartGF()
    {
        // True only when cookie is 3. The record is then saved with 4, saved again with -1, and
        // left at 4 in memory.
        if (LoginUtility.s_userAutoInfo.cookie > 1 && LoginUtility.s_userAutoInfo.cookie <= 3 && LoginUtility.s_userAutoInfo.cookie == 3)
        {
            //cookie根据之前记录进行调整，防止没有正常退出时有锁判断
            LoginUtility.s_userAutoInfo.cookie = 4;
            PlatformSdk.SaveUserInfo(ref LoginUtility.s_userAutoInfo);

            LoginUtility.s_userAutoInfo.cookie = -1;
            PlatformSdk.SaveUserInfo(ref LoginUtility.s_userAutoInfo);
            LoginUtility.s_userAutoInfo.cookie = 4;
        }
        else
        {
            // Otherwise both the auto and the manual login records are saved unchanged.
            PlatformSdk.SaveUserInfo(ref LoginUtility.s_userAutoInfo);
            PlatformSdk.SaveUserInfo(ref LoginUtility.s_userManualInfo);
        }
    }

	private void StartAnySDK()
	{
		PlatformSdk.SaveUserInfo (ref LoginUtility.s_userAutoInfo);
	}

    void Update()
    {

    }
}
