/*
 * Holds a float clamped to 0..max on each SetValue; SetMaxValue does not re-clamp the stored
 * value.
 */
using UnityEngine;

public class CBar {
  private float m_fValue;
  private float m_fMaxValue;

  public CBar() { }

  public float SetValue(float fValue) {
    m_fValue = Mathf.Clamp(fValue, 0, m_fMaxValue);
    return GetValue();
  }

  public float GetValue() {
    return m_fValue;
  }

  public float GetMaxValue() {
    return m_fMaxValue;
  }

  public void SetMaxValue(float fMaxValue) {
    m_fMaxValue = fMaxValue;
  }

}
