/*
 * Moves an effect from the attacker toward the target along a curve, then homes in and deals
 * damage. Init fits y = a·x² + b·x + c through the attacker's and the target's x, and picks a
 * steeper curve when the target is clearly higher. Update follows the curve until the travelled
 * distance passes the apex, then steers straight at the target. Within 0.1 on both axes it removes
 * the effect and applies CFight damage and crit. It removes itself early if the target object is
 * missing or inactive.
 */
using UnityEngine;

public class CArchery : MonoBehaviour {
	public CSkillAni ani;

    //飞行速度
    float vx = 4f;
    float vy = 2f;
    float vrad = 100f;//角度变化速度
    //重力加速度
    float g = 2.0f;
    //起始角度
    float angle = 0.7853982f;

	Vector3 highPosition;
	float highDistance;
	float distance;

	float b;
	float c;
    //曲线变化值，正值向上弯曲，负值相反
    float a = -0.2f;
    float k;

    Vector3 startPosition;

	float highX;
	float highY;
	int toward;

    SpriteRenderer sRenderer = null;


    void Start()
    {
        CheckComponent();
    }

    public void Init()
    {
        CheckComponent();
        distance = 0;
        this.gameObject.transform.position = ani.m_atker.ObjRole.transform.position;
        startPosition = ani.m_atker.ObjRole.transform.position;
        // Negative x scale mirrors the sprite; the 0.2 by 0.4 size is reapplied every time Init
        // runs.
        this.gameObject.transform.localScale = new Vector3(-0.2f, 0.4f, this.gameObject.transform.localScale.z);

        #region calculateA
        float tmpX1 = ani.m_atker.ObjRole.transform.position.x;
        float tmpY1 = ani.m_atker.ObjRole.transform.position.y;

        float tmpX2 = ani.m_target.ObjRole.transform.position.x;
        float tmpY2 = ani.m_target.ObjRole.transform.position.y;

        // k is the slope of the attacker-to-target line; Update adds k times the travelled x
        // offset, so the arc tilts from the attacker's height toward the target's.
        k = (tmpY2 - tmpY1) / (tmpX2 - tmpX1);
        // Both tests mean the target is above the attacker by more than 0.8 per unit of horizontal
        // gap, which gets the steeper -0.4 curve.
        if ((k > 0.8f && tmpX2 > tmpX1) || (k < -0.8f && tmpX2 < tmpX1))
        {
            a = -0.4f;
        }
        else
        {
            a = -0.2f;
        }
        #endregion
        // With this b and c the curve has the attacker's y at both x1 and x2 and peaks midway. For
        // example x1 = 0, x2 = 4 and a = -0.2 give b = 0.8, an apex at x = 2 and a height 0.8
        // above the start.
        b = (tmpX1 + tmpX2) * -a;
		c = tmpY1 - a * Mathf.Pow (tmpX1, 2) - b * tmpX1;
        // The horizontal run to the apex is half the attacker-target gap (2 in that example);
        // Update switches to homing once distance passes it.
        highDistance = Mathf.Abs((-b / (2f * a)) - startPosition.x);
		highPosition = new Vector3 (-b / (2f * a), a * Mathf.Pow (-b / (2f * a), 2) + b * (-b / (2f * a)) + c + k * (-b / (2f * a)), this.gameObject.transform.position.z);
    }

	void Update()
	{
        if (ani.m_target.ObjRole == null || !ani.m_target.ObjRole.activeSelf)
        {
            DestroyEffect();
            return;
        }
        
        toward = ani.m_target.ObjRole.transform.position.x - ani.m_atker.ObjRole.transform.position.x > 0 ? 1 : -1;
        distance += vx * Time.deltaTime;
        
        Vector3 targetPosition;
        if (distance < highDistance)
        {
            targetPosition =
                new Vector3(
                    this.gameObject.transform.position.x + distance * toward,
                    a * Mathf.Pow(this.gameObject.transform.position.x + distance * toward, 2) + b * (this.gameObject.transform.position.x + distance * toward) + c + k * (distance * toward),
                    0);
            Vector3 dis = targetPosition - this.gameObject.transform.position;
            dis.z = 0;
            dis.Normalize();
            Vector3 newPos = dis * vx + this.gameObject.transform.position;
            // Lerp by Time.deltaTime toward a point vx ahead moves vx·deltaTime per frame, e.g. 4
            // × 0.02 = 0.08 units.
            this.gameObject.transform.position = Vector3.Lerp(this.gameObject.transform.position, newPos, Time.deltaTime);
            float angle = Mathf.Atan2(dis.y, dis.x) * Mathf.Rad2Deg;
            // The Slerp factor vrad·deltaTime is 100 × 0.02 = 2 at 50 fps, which Slerp clamps to
            // 1, so the rotation snaps to the flight direction.
            this.gameObject.transform.rotation = Quaternion.Slerp(this.gameObject.transform.rotation,
                                                Quaternion.Euler(0, 0, angle), vrad * Time.deltaTime);
        }
        else
        {
            targetPosition = ani.m_target.ObjRole.transform.position;
            // Arrival is a 0.2-by-0.2 box around the target; the effect is removed before damage
            // is computed and applied.
            if (this.gameObject.transform.position.y <= targetPosition.y + 0.1f &&
                this.gameObject.transform.position.y >= targetPosition.y - 0.1f &&
                this.gameObject.transform.position.x <= targetPosition.x + 0.1f &&
                this.gameObject.transform.position.x >= targetPosition.x - 0.1f)
            {
                DestroyEffect();
                int damage = CFight.CalcFinalDamage(ani);
                damage = CFight.CalcCrit(ani, damage);
                ani.m_target.BeAttacked(ani.m_atker, damage, false);
            }
            else
            {
                Vector3 dis = targetPosition - this.gameObject.transform.position;
                dis.z = 0;
                dis.Normalize();
                Vector3 newPos = dis * vx + this.gameObject.transform.position;
                this.gameObject.transform.position = Vector3.Lerp(this.gameObject.transform.position, newPos, Time.deltaTime);
                float angle = Mathf.Atan2(ani.m_target.ObjRole.transform.position.y - this.gameObject.transform.position.y, ani.m_target.ObjRole.transform.position.x - this.gameObject.transform.position.x) * Mathf.Rad2Deg;
                this.gameObject.transform.rotation = Quaternion.Slerp(this.gameObject.transform.rotation,
                                                Quaternion.Euler(0, 0, angle), vrad * Time.deltaTime);
            }
        }
	}

    void CheckComponent()
    {
        if (sRenderer == null)
            sRenderer = gameObject.GetComponent<SpriteRenderer>();
        if (sRenderer == null)
            sRenderer = gameObject.AddComponent<SpriteRenderer>();
        

        // The material is shared through DynamicObject, keyed by the shader name's hash; a new one
        // is made and stored only when none is cached.
        if (sRenderer.sharedMaterial == null || sRenderer.sharedMaterial.name != "Mobile/Transparent_Fast")
        {
            string shaderName = "Mobile/Transparent_Fast";
            Material m = DynamicObject.Instance.GetMaterial(shaderName.GetHashCode());
            if (m == null)
            {
                Debug.Log(shaderName);
                m = new Material(Shader.Find(shaderName));
                m.mainTexture = null;
                DynamicObject.Instance.StorageMaterial(shaderName.GetHashCode(), ref m);
            }
            sRenderer.sharedMaterial = m;
        }
    }

    /// <summary>
    /// Besides handing the object to CEffectManager, it is taken out of BattleTest.listAllRoles and
    /// deactivated, so its Update no longer runs.
    /// </summary>
    public void DestroyEffect()
    {
        CEffectManager.Instance.Desotry(this.gameObject);
        BattleTest.listAllRoles.Remove(gameObject);
        this.gameObject.SetActive(false);
    }
}
