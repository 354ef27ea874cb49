/*
 * Holds the single-strengthening effect prefab that both strengthening panels instantiate.
 */
using UnityEngine;

public class CUIEquipStrengthEffectRoot : MonoBehaviour
{
	public	GameObject	m_objOneStrengthEffect;
}
