// The touch screen's stand-in: commands typed one a line, each delivered as NGUI's UICamera delivers a touch to the
// object at a hierarchy path.
//   click PATH        press, release and click on the object (it needs an enabled collider, as a touch does)
//   type PATH TEXT    select the input, set its value, leave it
//   drag PATH PATH    press the first object, drag it over the second and release it there
//   slide PATH VALUE  press the slider, drag it to VALUE (0 to 1) and release it
//   key NAME          press a key (a KeyCode name, e.g. Return) for the next frame
//   tap X Y           touch the screen at pixel X, Y (from the bottom left), not on an object, for the next frame
//   frames N          run N frames before the next command
//   show              the open windows: the text of each active label and input in them, their sliders' values
//                     and their buttons
//   quit              stop
// A PATH names an active root object and its children, "UIistar/Panel/Login"; "(Clone)" may be left out of a name,
// and "Item#2" picks the third of the children named Item.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class HostInput
{
    // Runs one command line; returns what it prints, or null when the line is not a command.
    public static string Run(string line, ref int nFrames)
    {
        string[] parts = line.Trim().Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0)
        {
            return "";
        }
        try
        {
            switch (parts[0])
            {
                case "click":
                    return Click(parts[1]);
                case "type":
                    return Type(parts[1], parts.Length > 2 ? parts[2] : "");
                case "drag":
                    return Drag(parts[1], parts[2]);
                case "slide":
                    return Slide(parts[1], float.Parse(parts[2]));
                case "key":
                    Input.Press((KeyCode)Enum.Parse(typeof(KeyCode), parts[1]));
                    return "";
                case "tap":
                    Input.Press(new Vector3(float.Parse(parts[1]), float.Parse(parts[2]), 0f));
                    return "";
                case "frames":
                    nFrames = int.Parse(parts[1]);
                    return "";
                case "show":
                    return Show();
                case "quit":
                    Application.Quit();
                    return "";
            }
        }
        catch (IndexOutOfRangeException)
        {
        }
        return "unknown command: " + line + "\n";
    }

    public static GameObject Find(string path)
    {
        List<GameObject> found = new List<GameObject>();
        string[] names = path.Split('/');
        foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
        {
            if (t.parent == null)
            {
                found.Add(t.gameObject);
            }
        }
        for (int i = 0; i < names.Length; i++)
        {
            string name = names[i];
            int nPick = 0;
            int nHash = name.LastIndexOf('#');
            if (nHash > 0)
            {
                nPick = int.Parse(name.Substring(nHash + 1));
                name = name.Substring(0, nHash);
            }
            List<GameObject> match = found.FindAll(delegate(GameObject go) { return go.activeInHierarchy && (go.name == name || go.name == name + "(Clone)"); });
            if (match.Count <= nPick)
            {
                return null;
            }
            if (i == names.Length - 1)
            {
                return match[nPick];
            }
            found.Clear();
            foreach (Transform child in match[nPick].transform)
            {
                found.Add(child.gameObject);
            }
        }
        return null;
    }

    // A touch reaches an active object's enabled collider, while the UI camera takes input (a waiting window or a fade
    // turns it off).
    static bool Touchable(GameObject go)
    {
        Collider c = go == null ? null : go.GetComponent<Collider>();
        return c != null && c.enabled && go.activeInHierarchy && (UICamera.list.Count == 0 || UICamera.list[0].enabled);
    }

    static void Touch(GameObject go)
    {
        UICamera.currentTouchID = -1;
        UICamera.currentTouch = new UICamera.MouseOrTouch();
        UICamera.currentTouch.current = go;
        UICamera.currentTouch.pressed = go;
        UICamera.currentTouch.pressedCam = UICamera.currentCamera;
    }

    static string Click(string path)
    {
        GameObject go = Find(path);
        if (!Touchable(go))
        {
            return "nothing to click at " + path + "\n";
        }
        Touch(go);
        UICamera.Notify(go, "OnPress", true);
        UICamera.Notify(go, "OnSelect", true);
        UICamera.Notify(go, "OnPress", false);
        UICamera.Notify(go, "OnClick", null);
        UICamera.currentTouch = null;
        return "";
    }

    static string Type(string path, string text)
    {
        GameObject go = Find(path);
        UIInput input = go == null ? null : go.GetComponent<UIInput>();
        if (!Touchable(go) || input == null)
        {
            return "no input at " + path + "\n";
        }
        Touch(go);
        UICamera.Notify(go, "OnPress", true);
        UICamera.Notify(go, "OnSelect", true);
        UICamera.Notify(go, "OnPress", false);
        input.value = text;
        UICamera.Notify(go, "OnSelect", false);
        UICamera.currentTouch = null;
        return "";
    }

    static string Drag(string from, string to)
    {
        GameObject go = Find(from);
        GameObject target = Find(to);
        if (!Touchable(go) || target == null)
        {
            return "nothing to drag from " + from + " to " + to + "\n";
        }
        Touch(go);
        UICamera.Notify(go, "OnPress", true);
        UICamera.Notify(go, "OnDragStart", null);
        Vector3 delta = target.transform.position - go.transform.position;
        UICamera.currentTouch.delta = new Vector2(delta.x, delta.y);
        UICamera.currentTouch.pos = new Vector2(target.transform.position.x, target.transform.position.y);
        UICamera.currentTouch.current = target;
        UICamera.Notify(go, "OnDrag", UICamera.currentTouch.delta);
        // released as NGUI's UICamera releases a drag: the drag's end, the press's, then the drop on the target
        UICamera.Notify(go, "OnDragEnd", null);
        UICamera.Notify(go, "OnPress", false);
        UICamera.Notify(target, "OnDrop", go);
        UICamera.currentTouch = null;
        return "";
    }

    // NGUI's slider takes the value where its touch is pressed and dragged to.
    static string Slide(string path, float fValue)
    {
        GameObject go = Find(path);
        UISlider slider = go == null ? null : go.GetComponent<UISlider>();
        if (!Touchable(go) || slider == null)
        {
            return "no slider at " + path + "\n";
        }
        Touch(go);
        UICamera.Notify(go, "OnPress", true);
        slider.value = fValue;
        UICamera.Notify(go, "OnPress", false);
        UICamera.currentTouch = null;
        return "";
    }

    // Paths are printed as Find takes them: without "(Clone)", and with "#n" after the first of a name.
    public static string Show()
    {
        StringBuilder sb = new StringBuilder();
        foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
        {
            if (t.parent == null && (t.GetComponentsInChildren<UILabel>().Length > 0 || t.GetComponentsInChildren<Collider>().Length > 0))
            {
                sb.Append("== ").Append(Plain(t.name)).Append('\n');
                ShowTree(t, Plain(t.name), sb);
            }
        }
        return sb.ToString();
    }

    static string Plain(string name)
    {
        return name.EndsWith("(Clone)") ? name.Substring(0, name.Length - 7) : name;
    }

    static void ShowTree(Transform t, string path, StringBuilder sb)
    {
        UIInput input = t.GetComponent<UIInput>();
        UILabel label = t.GetComponent<UILabel>();
        UISlider slider = t.GetComponent<UISlider>();
        if (slider != null)
        {
            sb.Append("  ").Append(path).Append(" [slider]: ").Append(slider.value).Append('\n');
        }
        else if (input != null && (input.label == null || input.label.enabled))
        {
            sb.Append("  ").Append(path).Append(" [input]: ").Append(input.value).Append('\n');
        }
        else if (label != null && label.enabled && (t.parent == null || t.parent.GetComponent<UIInput>() == null))
        {
            sb.Append("  ").Append(path).Append(": ").Append(label.text).Append('\n');
        }
        if (input == null && slider == null && Touchable(t.gameObject))
        {
            sb.Append("  ").Append(path).Append(" [button]\n");
        }
        Dictionary<string, int> dicSeen = new Dictionary<string, int>();
        foreach (Transform child in t)
        {
            if (!child.gameObject.activeSelf)
            {
                continue;
            }
            string name = Plain(child.name);
            int nSeen;
            dicSeen.TryGetValue(name, out nSeen);
            dicSeen[name] = nSeen + 1;
            ShowTree(child, path + "/" + name + (nSeen > 0 ? "#" + nSeen : ""), sb);
        }
    }
}
