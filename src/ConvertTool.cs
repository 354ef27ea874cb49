/*
 * Exposes a shared Converter<string,int> that parses a string to an int and yields 0 when parsing
 * fails, so "42" gives 42 and "4x" gives 0.
 */
using UnityEngine;
using System;

public class ConvertTool
{
    private static ConvertTool _instance = new ConvertTool();
    public static ConvertTool Instance
    {
        get { return ConvertTool._instance; }
    }

    public Converter<string, int> cSTRINGARRAY_2_INTARRAY_CONVERTER;

    private ConvertTool()
    {
        cSTRINGARRAY_2_INTARRAY_CONVERTER = StringArray2IntArrayConverter;
    }

    private int StringArray2IntArrayConverter(string s)
    {
        int result = 0;
        int.TryParse(s, out result);
        return result;
    }
}
