using UnityEngine;

/// <summary>
/// 角色控制器
/// </summary>
public class RoleController
{
    /// <summary>
    /// 闲置动画
    /// </summary>
    protected AnimationClip m_AnimationClip_Stayp;
    /// <summary>
    /// 行走动画
    /// </summary>
    protected AnimationClip m_AnimationClip_Move;
    /// <summary>
    /// 攻击动画
    /// </summary>
    protected AnimationClip m_AnimationClip_Attack;

    /// <summary>
    /// 构造函数
    /// </summary>
    public RoleController()
    {

    }

    private void SetAnimation()
    {
    }
}
