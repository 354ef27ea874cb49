using UnityEngine;

// Holds an effect prefab for a screen to instantiate.
public class EffectRoot : MonoBehaviour
{
    public GameObject m_objEffect;
}
