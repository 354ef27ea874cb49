/*
 * Plays a sprite-sheet flipbook on the material that EffectAnim.CheckMaterial finds, by rewriting
 * its main texture scale and offset when the integer part of Frame changes. Update turns Frame
 * into a 1-based cell index in a Row by Col grid, sets the tiling to one cell and moves the offset
 * onto that cell. metTiling and metOffset keep the last values written and skip writes that would
 * not change them.
 */
using UnityEngine;

/// <summary>
/// Animates a texture offset property.
/// </summary>
[AddComponentMenu("Animation/UV")]
[ExecuteInEditMode]
public class AnimUV : MonoBehaviour
{
    private Material m_Material;

    public float Frame = 1;

    public int Row = 1;
    public int Col = 1;

    Vector2 m_Scale = Vector2.one;
    Vector2 m_UV = Vector2.zero;
    public Vector2 metTiling
    {
        set
        {
            if (m_Material == null)
            {
                m_Material = EffectAnim.CheckMaterial(this.gameObject);
            }
            if (m_Material != null && metTiling != value)
            {
                m_Scale = value;
                m_Material.mainTextureScale = m_Scale;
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
                return Vector2.one;
            }
            return m_Scale;
        }
    }
    public Vector2 metOffset
    {
        set
        {
            if (m_Material == null)
            {
                m_Material = EffectAnim.CheckMaterial(this.gameObject);
            }
            if (m_Material != null && metOffset != value)
            {
                m_UV = value;
                m_Material.mainTextureOffset = m_UV;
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
                return Vector2.zero;
            }
            return m_UV;
        }
    }
    Vector2 tempVector2 = Vector2.zero;
    int LastFrame = -1;
    void Update()
    {
        // Compares the truncated Frame before clamping, so an out-of-range Frame is clamped again
        // on every call but writes nothing once LastFrame already holds the clamped index.
        if (LastFrame == (int)Frame)
        {
            return;
        }
        int curFrame = Mathf.Clamp((int)Frame, 1, Row * Col);
        if (LastFrame != curFrame)
        {
            Row = Row < 1 ? 1 : Row;
            Col = Col < 1 ? 1 : Col;
            // The x scale is negative, which mirrors the texture horizontally; with Row = 4 and
            // Col = 2 the tiling is (-0.25, 0.5).
            tempVector2.x = -1 / ((float)Row);
            tempVector2.y = 1 / ((float)Col);
            metTiling = tempVector2;
            // A 1 by 1 grid shows the whole texture at offset zero.
            if (LastFrame == 0 || (Row == 1 && Col == 1))
            {
                metOffset = Vector2.zero;
            }
            else
            {
                // Subtracting the negative x scale shifts the offset one cell right to make up for
                // the mirroring. With Row = 4, Col = 2 and frame 6: x = (5 % 4) / 4 + 0.25 = 0.5,
                // and y = 1 - (5 / 4) / 2 - 0.5 = 0, so cells are counted left to right, then
                // downward from the top.
                tempVector2.x = ((float)((curFrame - 1) % Row)) / ((float)Row) - tempVector2.x;
                tempVector2.y = 1.0f - ((float)((curFrame - 1) / Row)) / ((float)Col) - tempVector2.y;
                metOffset = tempVector2;
            }
            // Stores the clamped index, which the early return at the top compares against.
            LastFrame = curFrame;
        }
    }
}
