/*
 * Copies the serialized m_Color into a named color property of the material that
 * EffectAnim.CheckMaterial finds on this object, every frame and in edit mode too. The metColor
 * setter reads the material's current value first and writes only when it differs. Without a
 * material, reads return white and writes do nothing.
 */
using UnityEngine;

/// <summary>
/// Animates a material color property.
/// </summary>
[ExecuteInEditMode]
[AddComponentMenu("Animation/Color")]
public class AnimColor : MonoBehaviour
{
    private Material m_Material;

    public string colorName = "_TintColor";

    public Color m_Color = Color.white;

    public Color metColor
    {
        set
        {
            if (m_Material == null)
            {
                m_Material = EffectAnim.CheckMaterial(this.gameObject);
            }
            if (m_Material != null && metColor != value)
            {
                m_Color = value;
                m_Material.SetColor(colorName, m_Color);
            }
        }
        get
        {
            if (m_Material == null)
            {
                m_Material = EffectAnim.CheckMaterial(this.gameObject);
            }
            if (m_Material == null)
            {
                return Color.white;
            }
            return m_Material.GetColor(colorName);
        }
    }
    void Start()
    {

    }
    void Update()
    {
        // Reapplies the field every frame, so inspector or animation changes to m_Color reach the
        // material.
        metColor = m_Color;
    }
}
