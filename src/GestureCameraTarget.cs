/*
 * Marks a scene's scrollable area by two corner transforms, registers itself with the
 * GestureCamera on the object named "Battle Camera", and drifts decorative clouds across that
 * area. Clouds are instantiated once from m_objCloudAsset, hidden, and shown one after another on
 * a timer. Each visible cloud moves left every frame and is hidden again once past the left bound,
 * so the same instances are reused.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GestureCameraTarget : MonoBehaviour {

    // 滚到左下角
    public Transform m_tranLeftBottom;
    // 滚到的右上角
    public Transform m_tranRightTop;
    // 飘云
    public GameObject []m_objCloudAsset;

    /// <summary>
    /// One instance per asset, created in Start and reused in turn.
    /// </summary>
    protected GameObject[] m_objClouds;
    // 当前云
    protected int m_nCurCloudInx;

    // 飘云间隔
    protected float m_fCloudLerp = 12.0f;
    // 飘云速度
    protected float m_fCloudSpeed = 1.4f;
    protected CGameTimeout m_pTimer = new CGameTimeout();
    // 场景上飘的云
    protected List<GameObject> m_listActiveCloud = new List<GameObject>();

	// Use this for initialization
	void Start () 
    {
        // 加载摄像机
        GameObject objCamera = GameObject.Find("Battle Camera");
        if (objCamera != null)
        {
            GestureCamera pGestureCamera = objCamera.GetComponent<GestureCamera>();
            if (pGestureCamera != null)
            {
                // 设置渲染目标
                pGestureCamera.SetSpriteTarget(this);
            }
        }

        m_objClouds = new GameObject[m_objCloudAsset.Length];
        for (int i = 0; i < m_objCloudAsset.Length; ++i)
        {
            // 生成云的实例
            m_objClouds[i] = GameObject.Instantiate(m_objCloudAsset[i]) as GameObject;
            NGUITools.SetActive(m_objClouds[i], false);
        }
        m_nCurCloudInx = 0;
        // The first cloud is tried after 1000 timer units.
        m_pTimer.Startup(1000);
	}
	
	// Update is called once per frame
	void Update () 
    {
        // 每间隔一定的时间其放一个云
        if (m_pTimer.IsActive() && m_pTimer.IsTimeOut() )
        {
            m_pTimer.Clear();
            // If the next cloud in turn is still on screen, nothing spawns and the check repeats
            // after 1000 instead of moving to another cloud.
            if (!NGUITools.GetActive(m_objClouds[m_nCurCloudInx]))
            {
                NGUITools.SetActive(m_objClouds[m_nCurCloudInx], true);
                // Spawns 2 units right of the area, at a random height kept 1 unit inside the top
                // and bottom.
                m_objClouds[m_nCurCloudInx].transform.position = new Vector3(
                    m_tranRightTop.position.x + 2.0f , UnityEngine.Random.Range(m_tranLeftBottom.position.y+1.0f , m_tranRightTop.position.y - 1.0f )   , 0);
                // The index then advances round-robin, and the wait is (int)m_fCloudLerp*1000,
                // where the cast binds first: 12.0 gives 12000 and any fraction is dropped.
                m_listActiveCloud.Add(m_objClouds[m_nCurCloudInx]);

                // 轮播方式生成云
                m_nCurCloudInx = (m_nCurCloudInx + 1) % (m_objClouds.Length);
                //  设置生成时间
                m_pTimer.Startup((int)m_fCloudLerp*1000);
            }
            else
            {
                m_pTimer.Startup(1000);
            }
        }

        int i = 0;
        while (i < m_listActiveCloud.Count)
        {
            // Moves left at m_fCloudSpeed units per second, independent of frame rate.
            m_listActiveCloud[i].transform.position -= new Vector3(m_fCloudSpeed * Time.deltaTime, 0, 0);

            // Once 2 units left of the area, the cloud is hidden and removed. i stays put because
            // the next cloud has shifted into index i.
            if (m_listActiveCloud[i].transform.position.x < m_tranLeftBottom.position.x - 2.0f)
            {
                NGUITools.SetActive(m_listActiveCloud[i], false);
                m_listActiveCloud.Remove(m_listActiveCloud[i]);
            }
            else
            {
                i++;
            }
        }
	}

}
