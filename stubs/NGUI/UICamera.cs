// Stands in for NGUI's UICamera: the event camera and the touch being handled; Notify delivers an event message to an object.
// As in NGUI, current is the camera only while it delivers an event, and null between events.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public class MouseOrTouch
    {
        public Vector2 pos;
        public Vector2 delta;
        public GameObject current;
        public GameObject pressed;
        public Camera pressedCam;
    }

    public static List<UICamera> list = new List<UICamera>();
    public static UICamera current;
    public static Camera currentCamera;
    public static MouseOrTouch currentTouch;
    public static int currentTouchID = -1;

    public static Camera mainCamera
    {
        get
        {
            return list.Count > 0 ? list[0].camera : null;
        }
    }

    protected void Awake()
    {
        list.Add(this);
        if (currentCamera == null)
        {
            currentCamera = camera;
        }
    }

    protected void OnDestroy()
    {
        list.Remove(this);
        if (currentCamera == camera)
        {
            currentCamera = list.Count > 0 ? list[0].camera : null;
        }
    }

    // Sends funcName (OnClick, OnPress, OnDrag, ...) with obj to the scripts on go; inactive objects get nothing.
    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (NGUITools.GetActive(go))
        {
            UICamera prev = current;
            current = current != null || list.Count == 0 ? current : list[0];
            go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
            current = prev;
        }
    }
}
