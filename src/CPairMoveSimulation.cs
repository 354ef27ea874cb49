/*
 * Moves two objects toward each other until they stand a threshold distance apart around a chosen
 * meeting point. LocateSoloPosition picks that point from the alignment mode and offset. It then
 * places both objects there for a trial and steps them apart along x until TestHorizontalDistance
 * is satisfied, stores those spots as targets and restores the real positions. _TryMove then
 * advances each unfinished, movable side every frame until both report ready.
 */
using UnityEngine;
using MathCommon;

public class CPairMoveSimulation : CMoveSimulation
{
    public CPairMoveSimulation(EM_Align emAlign, IMovableObj objA, IMovableObj objB, Dlg_OnMoveOver dlgA, Dlg_OnMoveOver dlgB)
        : base(emAlign, objA, objB, dlgA, dlgB)
    {
    }

    public override CMoveSimulation.EM_Type GetMoveType()
    {
        return CMoveSimulation.EM_Type.EM_Type_Pair;
    }

    protected override void LocateSoloPosition()
    {
        IMovableObj soloA = m_soloThreadA.MoveObj;
        IMovableObj soloB = m_soloThreadB.MoveObj;

        // Both objects turn to face each other before the skip test.
        soloA.CheckForward(soloB.CurrentPosition);
        soloB.CheckForward(soloA.CurrentPosition);

        // 位置关系不变时，也不需要重新计算定位
        if (soloA.IsInLine(soloB) && TestHorizontalDistance(soloA, soloB) <= 0)
        {
            // No Reset happens on this path, and fresh threads are still ready from construction,
            // so _TryMove reports arrival right away.
            return;
        }

        m_soloThreadA.Reset();
        m_soloThreadB.Reset();

        Vector3 curPos = soloA.CurrentPosition;
        Vector3 intPos = soloB.CurrentPosition;

        float x_offset = m_offset.x;
        float y_offset = m_offset.y;

        Vector3 medPos;
        // 取二者之间某个位置
        if (m_align == EM_Align.EM_Align_WithA) // a as reference
        {
            // The offset points from A toward B, so if A is right of B an offset of 3 becomes -3.
            // AutoClamp gets A's and B's coordinates as bounds.
            if (curPos.x > intPos.x) x_offset = -x_offset;
            float x_pos = CommonMath.GetIns().AutoClamp(curPos.x + x_offset, curPos.x, intPos.x);

            if (curPos.y > intPos.y) y_offset = -y_offset;
            float y_pos = CommonMath.GetIns().AutoClamp(curPos.y + y_offset, curPos.y, intPos.y);

            medPos = new Vector3(x_pos, y_pos, curPos.z);
        }
        else if (m_align == EM_Align.EM_Align_WithB) // b as reference
        {
            if (intPos.x > curPos.x) x_offset = -x_offset;
            float x_pos = CommonMath.GetIns().AutoClamp(intPos.x + x_offset, curPos.x, intPos.x);

            if (intPos.y > curPos.y) y_offset = -y_offset;
            float y_pos = CommonMath.GetIns().AutoClamp(intPos.y + y_offset, curPos.y, intPos.y);

            medPos = new Vector3(x_pos, y_pos, intPos.z);
        }
        else     // 取二者之间某个位置
        {
            // Boundary and Default both start from the midpoint and add the offset unsigned.
            medPos = (curPos + intPos) * 0.5f;

            medPos.x = CommonMath.GetIns().AutoClamp(medPos.x + m_offset.x, curPos.x, intPos.x);
            medPos.y = CommonMath.GetIns().AutoClamp(medPos.y + m_offset.y, curPos.y, intPos.y);
        }

        // Both objects stand on the meeting point only while distances are measured; their real
        // positions are restored at the end.
        soloA.CurrentPosition = medPos;
        soloB.CurrentPosition = medPos;

        // A steps away from B's side and B the opposite way, so each iteration widens the gap by
        // 10 along x. With a threshold of 30, the fourth check (gap 30) compares equal and the
        // targets are stored.
        float approachStepA = c_approachStep;
        float approachStepB = c_approachStep;
        if (curPos.x < intPos.x)
        {
            approachStepA = -approachStepA;
        }
        else
        {
            approachStepB = -approachStepB;
        }
            

        int approachCounter = c_approachCounter;
        while (approachCounter -- > 0)
        {
            if (TestHorizontalDistance(soloA, soloB) >= 0)
            {
                m_soloThreadA.SetPos(soloA.CurrentPosition);
                m_soloThreadB.SetPos(soloB.CurrentPosition);
                break;
            }

            soloA.CurrentPosition = new Vector3(soloA.CurrentPosition.x + approachStepA, soloA.CurrentPosition.y, soloA.CurrentPosition.z);
            soloB.CurrentPosition = new Vector3(soloB.CurrentPosition.x + approachStepB, soloB.CurrentPosition.y, soloB.CurrentPosition.z);
        }
        // Asserts that the threshold was reached within 200 iterations.
        CTCheck.CHECK(approachCounter > 0);

        soloA.CurrentPosition = curPos;
        soloB.CurrentPosition = intPos;
    }

    protected override void _TryMove()
    {
        // Arrival needs both sides ready. A thread whose object is not bMoveAble is skipped this
        // frame but still counts as not ready.
        if (m_soloThreadA.IsReady && m_soloThreadB.IsReady)
        {
            m_state = EM_State.EM_State_Arrived;
            return;
        }
        if (!m_soloThreadA.IsReady && m_soloThreadA.MoveObj.bMoveAble)
        {
            m_soloThreadA.Move();
        }
        if (!m_soloThreadB.IsReady && m_soloThreadB.MoveObj.bMoveAble)
        {
            m_soloThreadB.Move();
        }
    }
}
