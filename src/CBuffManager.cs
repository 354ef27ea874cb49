/*
 * Keeps the timed buffs on one role. AddBuff copies a buff row, scales it by skill level, spawns a
 * looping effect on the role and applies multiplicative stat factors. Update expires each buff
 * whose timer has run out: it divides the same factors back out and destroys the effect. The
 * owning role must be set through Initialization before any AddBuff. While a buff lives, every
 * Attack frame event of its animation charges the buff's HP cost to the role.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CBuffManager : MonoBehaviour
    {
        /// <summary>
        /// One active buff holding its level-scaled row, its effect object, its timer and the role
        /// it changes. Start must run once before IsTimeOut and OnComplete mean anything.
        /// </summary>
        public class CBuff
        {
            public CTBLInfo.CBuffInfo m_buffInfo;
            public GameObject m_objBuff;
            private CGameTimeout m_timer = new CGameTimeout();
            public CRole m_role;

            public void Start()
            {
                m_timer.Startup(m_buffInfo.nDuration);
                addBuffRate(m_role, m_buffInfo);
            }

            public bool IsTimeOut()
            {
                return m_timer.IsTimeOut();
            }

            public void OnComplete()
            {
                removeBuffRate(m_role, m_buffInfo);
                CEffectManager.Instance.Desotry(m_objBuff);
            }

            public void OnAtkHandler()
            {
                m_role.BeBuffAttacked(this, m_buffInfo.nHpCost);
            }

            /// <summary>
            /// Multiplies four role stats by the buff's factors, and removeBuffRate divides by the
            /// same factors, so each factor must be nonzero for the stat to come back. Example:
            /// Attack 100 with factor 1.2 becomes 120 and returns to 100 on removal. Because every
            /// change is a product, overlapping buffs can be removed in any order.
            /// </summary>
            void addBuffRate(CRole role, CTBLInfo.CBuffInfo buffInfo)
            {
                role.Attack = role.Attack * buffInfo.fAtkRateAdt;
                role.Def = role.Def * buffInfo.fDefRateAdt;
                role.MoveSpeed = role.MoveSpeed * buffInfo.fRetardRate;
                role.DamageRate = role.DamageRate * buffInfo.fDamageRate;
            }

            void removeBuffRate(CRole role, CTBLInfo.CBuffInfo buffInfo)
            {
                role.Attack = role.Attack / buffInfo.fAtkRateAdt;
                role.Def = role.Def / buffInfo.fDefRateAdt;
                role.MoveSpeed = role.MoveSpeed / buffInfo.fRetardRate;
                role.DamageRate = role.DamageRate / buffInfo.fDamageRate;
            }

        }

        private CRole m_role;

        private bool inited = false;
        private List<CBuff> m_listBuff = new List<CBuff>();

        /// <summary>
        /// Only the first call sets the role; later calls are ignored.
        /// </summary>
        public void Initialization(CRole role)
        {
            if (inited) return;

            inited = true;

            m_role = role;
        }

        public void AddBuff(int buffId, int skillLevel)
        {
            // An unknown id adds nothing.
            CTBLInfo.CBuffInfo buffInfo = CTBLInfo.Inst.GetBuffInfo(buffId);
            if (buffInfo == null) return;
            // The level's increments go on a copy, not on the shared table row.
            buffInfo = buffInfo.Clone();

            #region 计算属性

            // The cast binds to fHpCostUp before the multiply, so its fraction is dropped: 2.5 at
            // level 3 adds 6. The float factors keep fractions: 1.1 plus 0.05 at level 2 gives
            // 1.2.
            buffInfo.nHpCost += (int)buffInfo.fHpCostUp * skillLevel;
            buffInfo.fAtkRateAdt += buffInfo.fAtkRateAdtUp * skillLevel;
            buffInfo.fDefRateAdt += buffInfo.fDefRateAdtUp * skillLevel;
            buffInfo.fDamageRate += buffInfo.fDamageRateUp * skillLevel;
            buffInfo.fRetardRate += buffInfo.fRetardRateUp * skillLevel;

            #endregion

            CBuff buff = new CBuff();
            buff.m_buffInfo = buffInfo;
            buff.m_role = m_role;
            buff.m_objBuff = CEffectManager.Instance.GetEffect(buffInfo.strRes, buffInfo.strPath);
            // The effect is shrunk, parented to the role object and placed at its position, so it
            // follows the role.
            buff.m_objBuff.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
            buff.m_objBuff.transform.parent = m_role.ObjRole.transform;
            buff.m_objBuff.transform.position = m_role.ObjRole.transform.position;
            SpriteAtlas spriteAtlasComponent = buff.m_objBuff.GetComponent<SpriteAtlas>();
            spriteAtlasComponent.Loop = true;
            // Each Attack frame of the looping animation charges the role once, for as long as the
            // buff lives.
            spriteAtlasComponent.CBEvent = (evt) =>
            {
                if (evt == FrameEvent.Attack)
                {
                    buff.OnAtkHandler();
                }
            };

            // Stats change and the timer starts here; the animation index passed afterwards is
            // nAnime - 1, so nAnime counts from 1.
            buff.Start();
            m_listBuff.Add(buff);

            // 播放效果
            spriteAtlasComponent.PlayIndexInAniList(buff.m_buffInfo.nAnime - 1);
        }

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            // Walks a copy so that finished buffs can be removed from m_listBuff inside the loop.
            new List<CBuff>(m_listBuff).ForEach(buff =>
            {
                // Every frame the effect takes the role sprite's draw order.
                buff.m_objBuff.GetComponent<SpriteAtlas>().Order = m_role.ObjRole.GetComponent<SpriteAtlas>().Order;

                if (buff.IsTimeOut())
                {
                    buff.OnComplete();
                    m_listBuff.Remove(buff);
                }
            });
        }
    }
