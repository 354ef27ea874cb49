/*
 * Base for the INI parsers. Parse clears previous state, trims the text in place when asked, then
 * hands it to the subclass's _Parse and returns its result. The constants give the comment
 * markers, section brackets, default separator, the start index 0 and the -1 that means up to the
 * last value.
 */
using System;

public abstract class IniComponent
{
    public const string _INICOMMENT = "//";
    public const string _INICOMMENT2 = "--";
    public const string _INIOPR = "=";
    public const string _INISESSIONLEFT = "[";
    public const string _INISESSIONRIGHT = "]";
    public const char _INISEP = ' ';
    public const int _SPOS = 0;
    public const int _NOPS = -1;

    protected IniComponent()
    {

    }

    public bool Parse(ref string info, bool trim)
    {
        Clear();

        if (trim)
        {
            info = info.Trim();
        }

        return _Parse(ref info);
    }

    protected abstract bool _Parse(ref string info);

    public virtual void Clear()
    {

    }
}
