/// <summary>
/// Carries one skill hit from stage to stage: the attacker, the target, the skill entry and the
/// damage.
/// </summary>
public class CSkillAni
{
	public CRole m_atker { get; set; }

	public CRole m_target { get; set; }

	public CTBLInfo.CSkillInfo m_cSkill { get; set; }

	public float m_fDamage { get; set; }
}
