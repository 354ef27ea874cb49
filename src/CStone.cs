/*
 * Throws a stone from an attacker to its target along a downward-opening parabola and deals area
 * damage on arrival. Init, which needs ani with attacker and target set, fixes the direction,
 * start point and the curve y = ax² + bx + c through both points. Update then steps the stone
 * along that curve, turns it toward its heading and, on reaching the target, hits nearby roles of
 * the target's side and spawns a hit effect.
 */
using UnityEngine;

public class CStone : MonoBehaviour
{

    public CSkillAni ani;
    float vx = 6f;
    float vy = 4;
    float vrad = 20;
    float g = 2;
    float angle = Mathf.PI / 4;
    private Vector3 highPosition;
    private float highDistance;
    private float distance;
    private float a = -0.8f;
    private float b;
    private float c;
    private float k; //一次项的系数
    private Vector3 startPosition;
    private float highX;
    private float highY;
    private int toward; //-1左1右
    private Vector3 finalPosition;
    private SpriteRenderer sRenderer;
    // Use this for initialization
    void Start()
    {
        CheckComponent();
    }
    public void Init()
    {
        toward = ani.m_target.ObjRole.transform.position.x - ani.m_atker.ObjRole.transform.position.x > 0 ? 1 : -1; //更具目标的位置此时确定方向
        finalPosition = ani.m_target.ObjRole.transform.position;
        CheckComponent();
        distance = 0;
        // The stone starts 1.5 units behind the attacker, away from the target, and 0.5 up;
        // finalPosition is fixed here, so later target movement is not followed.
        gameObject.transform.position = ani.m_atker.ObjRole.transform.position + new Vector3(-1.5f * toward, 0.5f, 0);
        startPosition = gameObject.transform.position;
        float x1 = gameObject.transform.position.x;
        float y1 = gameObject.transform.position.y;
        float x2 = ani.m_target.ObjRole.transform.position.x;
        float y2 = ani.m_target.ObjRole.transform.position.y;
        k = (y2 - y1) / (x2 - x1);
        if ((k > 0.8f && x2 > x1) || (k < -0.8f && x2 < x1))
        {
            a = -0.5f;
        }
        else
        {
            a = -0.4f;
        }
        a = -0.2f;
        //求抛物线方程 y=ax^2+bx+c (a,b,c)
        b = (y1 - y2 + a * Mathf.Pow(x2, 2) - a * Mathf.Pow(x1, 2)) / (x1 - x2);
        c = y1 - a * Mathf.Pow(x1, 2) - b * x1;
        highDistance = Mathf.Abs(x1 - x2) / 2;
        highPosition = new Vector3(highDistance + startPosition.x, a * Mathf.Pow((highDistance + startPosition.x), 2) + b * (highDistance + startPosition.x) + c, gameObject.transform.position.z);
    }
    // Update is called once per frame
    void Update()
    {
        // The curve point one x step ahead in the travel direction only serves as an aim point;
        // the stone itself moves by the Lerp below.
        distance = vx * Time.deltaTime;
        Vector3 curPosition = new Vector3(this.gameObject.transform.position.x + distance*toward, a * Mathf.Pow(this.gameObject.transform.position.x + distance*toward, 2) + b * (this.gameObject.transform.position.x + distance*toward) + c, 0);
        // Arrival needs both: the stone at most 0.1 above the target's y, and within 0.1 of or
        // past the target's x in its travel direction.
        if (gameObject.transform.position.y <= finalPosition.y + 0.1f)
        {            
            if ((toward > 0 && gameObject.transform.position.x >= (finalPosition.x - 0.1f))
                || (toward < 0 && gameObject.transform.position.x <= finalPosition.x + 0.1f))
            {
                //销毁该石头
                DestroyEffect();
                //范围攻击
                CArmyGroup temp = BattleTest.GetArmyGroup(ani.m_target.m_isRed);
                // Every role of the target's side within the skill's choose range around the
                // target's local position takes the stone's damage, with counters and crit.
                int damage = CFight.CalcCrit(ani, CFight.CalcFinalDamage(ani));
                foreach (CArmyGroup.ST_FormationNode st in temp.GetAllFormation())
                {
                    st.formation.Roles.ForEach(role => {
                        if (CFight.Instance.IsInSkill(role.ObjRole.gameObject.transform.localPosition, ani.m_target.ObjRole.gameObject.transform.localPosition, ani.m_cSkill.nChooseRange))
                        {
                            role.BeAttacked(ani.m_atker, damage, true);
                        }
                    });
                }
                //在此位置产生一个爆炸效果
                GameObject obj = null;
                PartInfo partinfo = FactoryManager.Instance.Load("SpriteDatabase/Effect/Prefab","toushiche_hit",FactoryManager.FactoryType.Type_FactoryLocalRes,null,null,typeof(GameObject));
                obj = (GameObject)(object)partinfo.data;
                obj.transform.localScale = new UnityEngine.Vector3(1f, 1f, 1f);
                obj.transform.localPosition = finalPosition;
                obj.GetComponent<EffectTimeLine>().Play();
                return;         
            }
        }
        Vector3 direction = (curPosition - this.gameObject.transform.position);
        direction.z = 0;
        direction.Normalize();
        Vector3 targetPosition = direction * vx + this.gameObject.transform.position;
        // Lerp by deltaTime covers that fraction of a vx-long step: at 0.02 s and vx 6 the stone
        // moves 0.12 units.
        this.gameObject.transform.position = Vector3.Lerp(this.gameObject.transform.position, targetPosition, Time.deltaTime);
        // Atan2 gives radians; the factor turns them into the degrees Quaternion.Euler takes, and
        // Slerp at vrad·deltaTime eases the turn.
        float angle = Mathf.Atan2(direction.y, direction.x) * 57.29578f;
        this.gameObject.transform.rotation = Quaternion.Slerp(this.gameObject.transform.rotation, Quaternion.Euler(0, 0, angle), vrad * Time.deltaTime);	
    }

    /// <summary>
    /// check component
    /// </summary>
    private void CheckComponent()
    {
        if (sRenderer == null)
        {
            sRenderer = gameObject.GetComponent<SpriteRenderer>();
        }
        if (sRenderer == null)
            sRenderer = gameObject.AddComponent<SpriteRenderer>();

        // The material is replaced when missing or differently named; the cached one is created
        // and stored only if the cache has none.
        if (sRenderer.sharedMaterial == null || sRenderer.sharedMaterial.name != "Mobile/Transparent_Fast")
        {
            string resPath = ("Mobile/Transparent_Fast");
            Material mat = DynamicObject.Instance.GetMaterial(resPath.GetHashCode());
            if (mat == null)
            {
                Debug.Log(resPath);
                mat = new Material(Shader.Find(resPath));    //必须重新new一次。
                mat.mainTexture = null;
                DynamicObject.Instance.StorageMaterial(resPath.GetHashCode(), ref mat);
            }

            sRenderer.sharedMaterial = mat;
        }
    }

    /// <summary>
    /// Hands the object to the effect manager, drops it from BattleTest.listAllRoles and
    /// deactivates it, which also stops its Update.
    /// </summary>
    public void DestroyEffect()
    {
        CEffectManager.Instance.Desotry(gameObject);
        BattleTest.listAllRoles.Remove(gameObject);
        gameObject.SetActive(false);
    }
}
