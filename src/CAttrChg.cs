/*
 * Defines icon ids for money, gold and experience, and a callback type that receives a changed
 * attribute's value.
 */
using UnityEngine;


public class CAttrChg
{
    public const int moneyIconId = 1000;
    public const int goldIconId = 1001;
    public const int expIconId = 1002;

    public delegate void FDAttrChg(double fCurValue);
}
