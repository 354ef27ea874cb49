/*
 * Clears DynamicObject both when this component wakes and when the application quits.
 */
using UnityEngine;

public class Effect : MonoBehaviour
{
    // Use this for initialization
    void Awake()
    {
        Debug.Log("Awake");
        DynamicObject.Instance.ClearUp();
    }

    [ExecuteInEditMode]
    void OnApplicationQuit()
    {
        Debug.Log("OnApplicationQuit");
        DynamicObject.Instance.ClearUp();
    }
}
