/*
 * Holds a speaker's Name, facing Direction, Exp, Level and IsRole flag; a new instance faces left
 * with Exp -1 and IsRole false.
 */
using UnityEngine;
public class Talker
{
	public Talker()
	{
		Direction = Dir.left;
		Exp = -1;
		IsRole = false;
	}
	public enum Attr
	{
		say,
		askA,
		askB,
		role,
		name,
		dir,
		exp,
		level,
	}
	public enum Select
	{
		select_nothing = -1,
		select_a,
		select_b,
	}
	public enum Dir
	{
		left,
		right,
		max,
	}
    public string Name
    {
        get;
        set;
    }
    /// <summary>
    /// 0-left, 1-right; 
    /// </summary>
    public Dir Direction
    {
        get;
        set;
    }
    public int Exp
    {
        get;
        set;
    }
    public int Level
    {
        get;
        set;
    }
    public bool IsRole
    {
        get;
        set;
    }
}
