// Stands in for NGUI's UIInput: holds the typed value and shows it, or defaultText when empty, on its label.
using UnityEngine;

public class UIInput : MonoBehaviour
{
    public enum Validation
    {
        None,
        Integer,
        Float,
        Alphanumeric,
        Username,
        Name,
    }

    public UILabel label;
    public Validation validation = Validation.None;
    string m_strValue = "";
    string m_strDefault = "";

    protected void Awake()
    {
        if (label == null)
        {
            label = GetComponentInChildren<UILabel>();
        }
    }

    public string value
    {
        get
        {
            return m_strValue;
        }
        // Unlike NGUI, which raises onChange on a new value, this setter only stores it and
        // refreshes the label.
        set
        {
            m_strValue = value == null ? "" : value;
            UpdateLabel();
        }
    }

    public string defaultText
    {
        get
        {
            return m_strDefault;
        }
        set
        {
            m_strDefault = value;
            UpdateLabel();
        }
    }

    void UpdateLabel()
    {
        if (label != null)
        {
            label.text = m_strValue.Length > 0 ? m_strValue : m_strDefault;
        }
    }
}
