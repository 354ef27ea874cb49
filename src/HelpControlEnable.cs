/*
 * Carries a single public flag, true by default, and has no behavior of its own.
 */
using UnityEngine;

public class HelpControlEnable : MonoBehaviour {

    public bool m_bEnable = true;

}
