/*
 * Routes per-frame keyboard and pointer events to the UI manager. Key presses can close the
 * movable layer or show the GM box, and presses on the UI camera switch the manager's UI input
 * state.
 */
using UnityEngine;
public static class InputHelper
{
    public static void ProcKeyInput()
    {
        // The branches exclude each other, so a frame with Escape pressed ignores the Alt and
        // Enter checks.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
        }
        else if (Input.GetKeyDown(KeyCode.LeftAlt) && Input.GetKeyDown(KeyCode.RightAlt))
        {
            // Both Alt keys must go down in the same frame, since GetKeyDown is true only on the
            // frame a key is pressed.
            CUIManager.Instance.TryCloseMoveLayer_Whole();
        }
        else if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            // Shows the GM box when it exists but is hidden, creates it when it isn't loaded, and
            // leaves it alone when already visible.
            CUIBase kGmBox = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIGMBox);
            if (kGmBox != null)
            {
                bool bVisible = kGmBox.GetVisiable();

                if (!bVisible)
                {
                    CUIManager.Instance.ChangeUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIGMBox);
                }
            }
            else
            {
                CLoadReq_UIGMBox kLoadReq = new CLoadReq_UIGMBox();

                CUIManager.Instance.CreateUI(CClientPreload_UI.UIIdentity.UIIdentity_UIGMBox, true, kLoadReq.OnLoadComplete, kLoadReq);
            }
        }
    }

    public static void ProcMouseInput(UICamera.MouseOrTouch pointer, bool bPressed)
    {
        if (bPressed && pointer.pressedCam == CWorld.Instance.GetUICamera())
        {  
            if (pointer.current != null)
            {
                CUIManager.Instance.SetUIInput(true);
            }
        }
        else if (!bPressed && pointer.pressedCam == CWorld.Instance.GetUICamera())
        {
            // Release clears UI input even when pointer.current is null, unlike the press branch.
            CUIManager.Instance.SetUIInput(false);
        }
    }

    #region Load Req CallBack

    public class CLoadReq_UIGMBox : ILoadReq
    {
        public void OnLoadComplete(UnityEngine.Object obj, object data)
        {
            GameObject kGo = (GameObject)obj;
        }

    }

    #endregion


}
