/*
 * Self-moving creature. Start parents it under ObjParent at a random spot and adds it to
 * BattleTest.listAllRoles. By default it alternates between idle for 3 to 4 seconds and move for 2
 * to 3 seconds. Each switch arms m_atkTimer and loops that state's animation from its CTBLInfo
 * row, and Update advances the state when the timer expires. With bSuperMieMieMie set, W, S, A and
 * D steer it and the battle camera follows. SwitchState reads m_pInfo, so SetInfo must run before
 * any state change.
 */
using UnityEngine;

///*/神兽/*/
public class CBeast : MonoBehaviour {

    protected int m_nID = 0;
    protected CTBLInfo.ST_Beasts m_pInfo = null;

    protected enum EM_BeastState
    { 
        EM_BeastState_Idle = 0,//待机状态
        EM_BeastState_Move = 1,//移动状态

        EM_BeastState_Max,
    }

    protected EM_BeastState m_emState = EM_BeastState.EM_BeastState_Idle;
    /// <summary>
    /// When true, keyboard input drives the creature and the battle camera follows it, in place of
    /// the timed wandering.
    /// </summary>
    public bool bSuperMieMieMie = false;

    protected CGameTimeout m_atkTimer = new CGameTimeout(0,false);

    protected Vector3 m_vCurFoward = Vector3.zero;
    protected float m_fMoveSpeed = 20f;

    protected GestureCamera m_pBattleCamera = null;

    void Start () 
    {
        transform.parent = GameObject.Find("ObjParent").transform;
        transform.localScale = new Vector3( 0.4f , 0.4f ,0.4f);
        // Integer Random.Range excludes the top value, so x lands in -500 to 499 and y in -300 to
        // 299 local units.
        transform.localPosition = new Vector3(Random.Range(-500, 500) , Random.Range(-300, 300) , 0f);
        BattleTest.listAllRoles.Add(gameObject);

        if (bSuperMieMieMie)
        {
            m_pBattleCamera = GameObject.Find("Battle Camera").GetComponent<GestureCamera>();
            m_pBattleCamera.transform.position = transform.position;
        }
	}
	
	// Update is called once per frame
	void Update () 
    {
        if (bSuperMieMieMie)
        {
            bool bMove = false;
            if (Input.GetKey(KeyCode.W))
            {
                bMove = true;
                m_vCurFoward = Vector3.up;
            }
            else if (Input.GetKey(KeyCode.S))
            {
                bMove = true;
                m_vCurFoward = Vector3.down;
            }
            else if (Input.GetKey(KeyCode.A))
            {
                bMove = true;
                m_vCurFoward = Vector3.left;
            }
            else if (Input.GetKey(KeyCode.D))
            {
                bMove = true;
                m_vCurFoward = Vector3.right;
            }
            else if (m_emState != EM_BeastState.EM_BeastState_Idle)
            {
                m_emState = EM_BeastState.EM_BeastState_Idle;
                SwitchState(m_emState);
            }

            // The flip and the speed of 80 are set only on entering move. Turning while already
            // moving changes direction without flipping the sprite.
            if (bMove && m_emState != EM_BeastState.EM_BeastState_Move)
            {
                if (m_vCurFoward.x < 0)
                {
                    transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x), transform.localScale.y, transform.localScale.z);
                }
                else
                {
                    transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x) * -1f, transform.localScale.y, transform.localScale.z);
                } 

                m_fMoveSpeed = 80;
                m_emState = EM_BeastState.EM_BeastState_Move;
                SwitchState(m_emState);
            }
            

            if (m_emState == EM_BeastState.EM_BeastState_Move)
            {
                transform.localPosition += (m_vCurFoward * m_fMoveSpeed * Time.deltaTime);
            }

            CheckCamera();
            // The camera is found if needed and moved onto the creature every frame, then asked to
            // check its position.
            m_pBattleCamera.transform.position = transform.position;
            m_pBattleCamera.CheckCameraPotion();
        }
        else 
        {
            if (m_emState == EM_BeastState.EM_BeastState_Move)
            {
                transform.localPosition += (m_vCurFoward * m_fMoveSpeed * Time.deltaTime);
            }

            if (m_atkTimer.IsActive() && m_atkTimer.IsTimeOut())
            {
                m_atkTimer.Clear();

                // (state + 1) % 2 alternates the two states: idle 0 becomes move 1, and move 1
                // becomes idle 0.
                m_emState = (EM_BeastState)(((int)m_emState + 1) % (int)(EM_BeastState.EM_BeastState_Move + 1));
                SwitchState(m_emState);
            }
        }
	}

    public void SetInfo(int nId)
    {
        m_nID = nId;
        m_pInfo = CTBLInfo.Inst.GetBeasts(m_nID);

        SwitchState(EM_BeastState.EM_BeastState_Idle);
    }

    protected void SwitchState(EM_BeastState state)
    {
        m_emState = state;
        SpriteAtlas pAniHandle = GetComponent<SpriteAtlas>();

        switch (state)
        {
            case EM_BeastState.EM_BeastState_Idle:
                float fTime = Random.Range(3.0f, 4.0f);
                // Durations become milliseconds for CGameTimeout, e.g. 3.4 s gives 3400.
                m_atkTimer.Startup((int)(fTime * 1000));
                pAniHandle.PlayRoleAni(m_pInfo.szIdleAnimation, true);
                break;
            case EM_BeastState.EM_BeastState_Move:
                fTime = Random.Range(2.0f, 3.0f);
                m_atkTimer.Startup((int)(fTime * 1000));
                pAniHandle.PlayRoleAni(m_pInfo.szMoveAnimation, true);
                if (!bSuperMieMieMie)
                {
                    // Rotates the object's right axis by a random whole angle from 0 to 359
                    // degrees, then flattens and normalizes it into a unit direction in the x-y
                    // plane.
                    m_vCurFoward = Quaternion.Euler(0f, 0f, Random.Range(0, 360)) * transform.right;    // get direction
                    m_vCurFoward = new Vector3(m_vCurFoward.x, m_vCurFoward.y, 0);  // reset z-axis
                    m_vCurFoward = m_vCurFoward.normalized;  // regularize vector
                    // Positive x scale while heading left and negative otherwise, the same rule
                    // the keyboard path uses.
                    if (m_vCurFoward.x < 0)
                    {
                        transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x), transform.localScale.y, transform.localScale.z);
                    }
                    else
                    {
                        transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x) * -1f, transform.localScale.y, transform.localScale.z);
                    }
                }
                
                break;
        }
    }

    /// <summary>
    /// Looks up the camera by name only when none is held, and snaps it to the creature.
    /// </summary>
    public void CheckCamera()
    {
        if (m_pBattleCamera == null)
        {
            m_pBattleCamera = GameObject.Find("Battle Camera").GetComponent<GestureCamera>();
            m_pBattleCamera.transform.position = transform.position;
        }
    }
}
