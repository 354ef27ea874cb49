/*
 * Shows a role's health as a sprite bar: Start gives every listed renderer one shared material
 * cached under the hash of its shader path, SetMaxHP records the bar's current x scale as full
 * width, and SetCurHP shrinks x to the health fraction.
 */
using UnityEngine;

public class CRoleHPBar : MonoBehaviour
{
    public Transform pSpriterTrans;
    public SpriteRenderer[] pRender;
    protected float m_nMaxHP;
    protected float m_nCurHP;
    protected float fDefScale = 5.0f;

    private void Awake()
    {
    }

    void Start()
    {
        foreach (SpriteRenderer sprite in pRender)
        { 
            string resPath = ("Mobile/Transparent_Fast");
            Material mat = DynamicObject.Instance.GetMaterial(resPath.GetHashCode());
            if (mat == null)
            {
                mat = new Material(Shader.Find(resPath));    //必须重新new一次。
                mat.mainTexture = null;
                DynamicObject.Instance.StorageMaterial(resPath.GetHashCode(), ref mat);
            }
            sprite.sharedMaterial = mat;
        }
    }

    public void SetMaxHP(float HP)
    {
        m_nMaxHP = HP;
        fDefScale = pSpriterTrans.localScale.x;
    }

    public void SetCurHP(float HP)
    {
        m_nCurHP = HP;
        // SetMaxHP has to run first; with max 200, current 50 and a recorded width of 2, the x
        // scale becomes 0.5.
        float v = m_nCurHP / m_nMaxHP;
        pSpriterTrans.localScale = new Vector3(v * fDefScale, pSpriterTrans.localScale.y, pSpriterTrans.localScale.z);
    }
}
