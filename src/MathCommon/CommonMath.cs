/*
 * Keeps one lazily created instance that groups numeric and string helpers. They cover rounding
 * up, a countdown label showing only the largest whole unit, and conversion of days, hours,
 * minutes and seconds to seconds. They also build random codes from a comma-separated symbol list,
 * clamp with bounds in either order, test a UTF-8 byte-length range and check alphanumeric input
 * with a required first-character class.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using System.Text.RegularExpressions;
using System.Security.Cryptography;

namespace MathCommon
{
    public class CommonMath
    {
        private static CommonMath m_Ins;
        private CommonMath() { }
        public static CommonMath GetIns()
        {
            if (m_Ins == null)
            {
                m_Ins = new CommonMath();
            }
            return m_Ins;
        }

        public int Celling(double fValue)
        {
            // Examples: 2.3 has a fraction and is positive, giving 3. -2.3 truncates to -2, which
            // already rounds up. 4.0 stays 4.
            double fDelt = fValue - (int)(fValue);
            if (fDelt != 0)
            {
                if (fValue > 0)
                {
                    return (int)(fValue + 1);
                }
                else
                {
                    return (int)(fValue);
                }
            }
            else
            {
                return (int)fValue;
            }
        }

        public string GetCountDownTime(double fTime, double nSpan = 0.0f)
        {
            string strTime = string.Empty;

            // Only the largest whole unit is shown: 90000 gives "1D", 7200 gives "2H", 150 gives
            // "2M" and 59.5 gives "60S". A positive nSpan adds one second first, so 59.5 gives
            // "61S". Negative times fall through to seconds.
            double fValue = fTime / (3600 * 24);
            int nValue = (int)fValue;
            if (nValue > 0)
            {
                strTime = strTime + (int)(fValue) + "D";
            }
            else
            {
                fValue = fTime / 3600;
                nValue = (int)fValue;
                if (nValue > 0)
                {
                    strTime = strTime + (int)(fValue) + "H";
                }
                else
                {
                    fValue = fTime / 60;
                    nValue = (int)fValue;
                    if (nValue > 0)
                    {
                        strTime = strTime + (int)(fValue) + "M";
                    }
                    else
                    {

                        if (nSpan > 0.0f)
                        {
                            strTime = strTime + Celling(fTime + 1) + "S";
                        }
                        else
                        {
                            strTime = strTime + Celling(fTime) + "S";
                        }
                    }
                }
            }

            return strTime;
        }

        public double GetSecondTime(double fDay, double fHour, double fMinite, double fSecond)
        {
            // Example: 1 day, 2 hours, 3 minutes and 4 seconds give ((24 + 2) * 60 + 3) * 60 + 4 =
            // 93784.
            return ((fDay * 24 + fHour) * 60 + fMinite) * 60 + fSecond;
        }

        public string CreateRandomCode(ref string codeMask, int codeCount, int iterCount)
        {
            // Symbols come from the comma-separated mask. Draws pick among its first codeCount
            // entries, so codeCount must not exceed the entry count.
            string[] arr = codeMask.Split(',');
            string code = string.Empty;
            int randNum = -1;
            System.Random rand = new System.Random();
            // The bound i keeps the starting count, while iterCount is decremented to track how
            // many symbols remain for a recursive call.
            for (int i = iterCount, j = 0; j < i; j++)
            {
                if (randNum != -1)
                {
                    // After the first draw, the generator is reseeded from j, the previous draw
                    // and the current tick count truncated to int.
                    rand = new System.Random(j * (randNum + 1) * (int)System.DateTime.Now.Ticks);
                }

                int newRandNum = rand.Next(codeCount);
                if (randNum == newRandNum)
                {
                    // When a draw repeats the previous index, a recursive call supplies the
                    // remaining symbols. With iterCount 4, two symbols appended and a repeat on
                    // the third draw, the call makes the last 2.
                    return code += CreateRandomCode(ref codeMask, codeCount, iterCount);
                }

                randNum = newRandNum;
                code += arr[newRandNum];
                iterCount--;
            }
            return code;
        }

        /// <summary>
        /// Ten digits followed by 26 lowercase letters, 36 entries in all; a length of 10 limits
        /// draws to the digits.
        /// </summary>
        static string s_codeBase = "0,1,2,3,4,5,6,7,8,9,a,b,c,d,e,f,g,h,i,j,k,l,m,n,o,p,q,r,s,t,u,v,w,x,y,z";
        public string CreateBaseRandomCode(int iterCount, bool allowLetters)
        {
            int length = 0;
            if (allowLetters)
            {
                length = 36;
            }
            else
            {
                length = 10;
            }

            return CreateRandomCode(ref s_codeBase, length, iterCount);
        }

        public string CreateBaseRandomCodeWithLetterAhead(int iterCount)
        {
            string code = CreateBaseRandomCode(iterCount, true);

            // code[0] throws IndexOutOfRangeException when iterCount is 0 or less, because the
            // code is then empty.
            char first = code[0];
            if ((first >= 'a' && first <= 'z') || (first >= 'A' && first <= 'Z'))
            {
                return code;
            }
            else
            {
                string[] arr = s_codeBase.Split(',');
                // UnityEngine.Random.Range with ints excludes the maximum, so indices run from 10
                // to 34, which are letters a to y. The replacement below keeps the code length.
                int index = UnityEngine.Random.Range(10, arr.Length - 1);
                code = code.Remove(0, 1);
                code = code.Insert(0, arr[index].ToString());
                return code;
            }

        }

        public float AutoClamp(float v, float a, float b)
        {
            // Bounds may come in either order: v 12 with a 10 and b 0 clamps to 10. Equal bounds
            // return a whatever v is.
            if (a > b)
            {
                return Mathf.Clamp(v, b, a);
            }
            else if (a == b)
            {
                return a;
            }
            else
            {
                return Mathf.Clamp(v, a, b);
            }
        }

        /// <summary>
        /// 检查字符串的字节范围。若是null,则返回false
        /// </summary>
        public bool CheckStringByteRange(string content, uint lower, uint upper)
        {
            if (string.IsNullOrEmpty(content)) return false;
            if (lower > upper) return false;

            // Counts UTF-8 bytes, not characters: "ab中" is 2 + 3 = 5 bytes, so it passes a range
            // of 1 to 5 but not 1 to 4.
            int length = Encoding.UTF8.GetByteCount(content);
            if (length < lower || length > upper)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public enum EM_AheadType
        {
            EM_AheadType_Default,   // 数字、字母
            EM_AheadType_Digit,     // 首字符必须是数字
            EM_AheadType_Letter,    // 首字符必须是字母 
        }

        /// <summary>
        /// 检查输入返回是否满足条件
        /// 可以是数字和字母构成
        /// 可以要求首字符是数字或者字母
        /// </summary>
        public bool CheckInputWithAhead(string input, EM_AheadType aheadType = EM_AheadType.EM_AheadType_Default)
        {
            // All three patterns accept only ASCII letters and digits and need at least one
            // character, so the default case accepts any such non-empty string. For example,
            // "9abc" passes Digit and Default but fails Letter.
            string pattern = string.Empty;

            if (aheadType == EM_AheadType.EM_AheadType_Digit)
            {
                pattern = @"^[0-9][A-Za-z0-9]*$";
            }
            else if (aheadType == EM_AheadType.EM_AheadType_Letter)
            {
                pattern = @"^[a-zA-Z][A-Za-z0-9]*$";
            }
            else
            {
                pattern = @"^[a-zA-Z0-9][A-Za-z0-9]*$";
            }

            if (string.IsNullOrEmpty(input)) return false;
            return Regex.IsMatch(input, pattern);
        }

    }
}
