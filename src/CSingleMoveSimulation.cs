/*
 * Moves only object A toward or alongside object B, which acts as a target that may itself move.
 * LocateSoloPosition computes A's target much like the pair version but steps only A away from the
 * meeting point. _TryMove requests a fresh location whenever B is moving, so the target follows B.
 */
using UnityEngine;

public class CSingleMoveSimulation : CMoveSimulation
{
    /// <summary>
    /// Only A's callback is passed; B gets none.
    /// </summary>
    public CSingleMoveSimulation(EM_Align emAlign, IMovableObj objA, IMovableObj objB, Dlg_OnMoveOver dlgA)
        : base(emAlign, objA, objB, dlgA, null)
    {
    }

    public override CMoveSimulation.EM_Type GetMoveType()
    {
        return CMoveSimulation.EM_Type.EM_Type_Single;
    }

    protected override void LocateSoloPosition()
    {
        IMovableObj soloA = m_soloThreadA.MoveObj;
        IMovableObj soloB = m_soloThreadB.MoveObj;

        soloA.CheckForward(soloB.CurrentPosition);

        // 位置关系不变时，也不需要重新计算定位
        if (soloA.IsInLine(soloB) && TestHorizontalDistance(soloA, soloB) <= 0)
        {
            // Skipping leaves A's thread as it was; a fresh thread is still ready, so the next
            // _TryMove reports arrival.
            return;
        }

        m_soloThreadA.Reset();

        Vector3 curPos = soloA.CurrentPosition;
        Vector3 intPos = soloB.CurrentPosition;

        float x_offset = m_offset.x;
        float y_offset = m_offset.y;
        Vector3 medPos;
        // 取二者之间某个位置
        if (m_align == EM_Align.EM_Align_Boundary)
        {
            // Here only Boundary uses the midpoint. Default falls through to the last branch and
            // aligns with B, unlike in the pair version.
            medPos = (curPos + intPos) * 0.5f;
            medPos.x = MathCommon.CommonMath.GetIns().AutoClamp(medPos.x + m_offset.x, curPos.x, intPos.x);
            medPos.y = MathCommon.CommonMath.GetIns().AutoClamp(medPos.y + m_offset.y, curPos.y, intPos.y);
        }
        else if (m_align == EM_Align.EM_Align_WithA)    // align with soloA's pos
        {
            if (curPos.x > intPos.x) x_offset = -x_offset;
            float x_pos = MathCommon.CommonMath.GetIns().AutoClamp(curPos.x + x_offset, curPos.x, intPos.x);

            if (curPos.y > intPos.y) y_offset = -y_offset;
            float y_pos = MathCommon.CommonMath.GetIns().AutoClamp(curPos.y + y_offset, curPos.y, intPos.y);

            medPos = new Vector3(x_pos, y_pos, curPos.z);
        }
        else    // align with soloB's pos
        {
            if (intPos.x > curPos.x) x_offset = -x_offset;
            float x_pos = MathCommon.CommonMath.GetIns().AutoClamp(intPos.x + x_offset, curPos.x, intPos.x);

            if (intPos.y > curPos.y) y_offset = -y_offset;
            float y_pos = MathCommon.CommonMath.GetIns().AutoClamp(intPos.y + y_offset, curPos.y, intPos.y);

            medPos = new Vector3(x_pos, y_pos, intPos.z);
        }

        // Only A is placed on the meeting point for the trial while B stays put, so each step
        // widens the gap by 5.
        soloA.CurrentPosition = medPos;

        // A steps away from B, so if A starts left of B the step is -5.
        float approachStep = c_approachStep;
        if (curPos.x < intPos.x)
        {
            approachStep = -approachStep;
        }

        int approachCounter = c_approachCounter;
        while (approachCounter -- > 0)
        {
            if (TestHorizontalDistance(soloA, soloB) >= 0)
            {
                m_soloThreadA.SetPos(soloA.CurrentPosition);
                break;
            }

            soloA.CurrentPosition = new Vector3(soloA.CurrentPosition.x + approachStep, soloA.CurrentPosition.y, soloA.CurrentPosition.z);
        }
        // Asserts that a target was found within 200 steps.
        CTCheck.CHECK(approachCounter > 0);

        soloA.CurrentPosition = curPos;
    }

    protected override void _TryMove()
    {
        if (m_soloThreadA.IsReady)
        {
            m_state = EM_State.EM_State_Arrived;
            return;
        }
        // A moves without the bMoveAble check that the pair version makes.
        m_soloThreadA.Move();
        // While B is moving, NeedLocate makes the next TryMove recompute A's target from B's new
        // position.
        if (m_soloThreadB.MoveObj.IsMoving())
        {
            NeedLocate = true;
        }
    }
}
