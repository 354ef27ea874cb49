/// <summary>
/// Returns true for blank and comment-only lines, and cuts any trailing comment off the line passed
/// in, so later parsers see only the part before it.
/// </summary>
public class IniCommentComponent : IniComponent
{
    public IniCommentComponent()
    {
    }

    protected override bool _Parse(ref string cmnt)
    {
        if (cmnt.Length == 0)
        {
            return true;
        }

        bool bCmnt = false;
        // "//" is checked before "--", so "a = 1 // x" is cut to "a = 1 " and returns false, which
        // lets the loader parse the rest.
        int iPos = cmnt.IndexOf(_INICOMMENT);
        if (iPos != -1)
        {
            bCmnt = true;/* 注释*/
        }
        else if ((iPos = cmnt.IndexOf(_INICOMMENT2)) != -1)
        {
            bCmnt = true;
        }

        if (bCmnt)
        {
            /*删除注释行后，判断是否变成空白行*/
            /*删除注释后面的字符*/
            cmnt = cmnt.Substring(0, iPos);
        }

        if (cmnt.Trim().Length == 0)
        {
            return true;
        }

        return false;
    }
}
