/*
 * Generic helpers that set, clear and test one enum flag on a value by converting both to Int32
 * and combining bits. Each one rejects a flag that isn't a named member of FLAG.
 */
using System;


public static class TestFlag
{
    public static bool SetFlag<VAL, FLAG>(ref VAL val, FLAG flag)
        where VAL : struct
        where FLAG : struct
    {
        // Combinations without their own name are refused: the method returns false and leaves val
        // unchanged. A zero member such as emFlag_Null passes but adds nothing.
        if (!Enum.IsDefined(typeof (FLAG), flag))
        {
            return false;
        }

        Int32 nIBase = Convert.ToInt32(val);
        Int32 nIFlag = Convert.ToInt32(flag);
        nIBase |= nIFlag;

        val = (VAL) Enum.ToObject(typeof (FLAG), nIBase);

        return true;
    }

    public static bool ClrFlag<VAL, FLAG>(ref VAL val, FLAG flag)
        where VAL : struct
        where FLAG : struct
    {
        if (!Enum.IsDefined(typeof (FLAG), flag))
        {
            return false;
        }

        Int32 nIBase = Convert.ToInt32(val);
        Int32 nIFlag = Convert.ToInt32(flag);
        // For val 3 (Account|Password) and flag Password, 3 & ~2 = 1, leaving only Account.
        nIBase &= ~nIFlag;

        val = (VAL) Enum.ToObject(typeof (FLAG), nIBase);

        return true;
    }

    public static bool HasFlag<VAL, FLAG>(VAL val, FLAG flag)
        where VAL : struct
        where FLAG : struct
    {
        if (!Enum.IsDefined(typeof (FLAG), flag))
        {
            return false;
        }

        Int32 nIBase = Convert.ToInt32(val);
        Int32 nIFlag = Convert.ToInt32(flag);

        // True when any bit is shared, so a zero flag always reads false.
        return (nIBase & nIFlag) != 0;
    }
}
