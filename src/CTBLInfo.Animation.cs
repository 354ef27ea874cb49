/*
 * Maps each character type to the animation clip names and after-effect resource names from one
 * table row. The Type cell is parsed into EM_CharType and becomes the key, so each type may have
 * only one row. GetAnimationByType returns null for a type that has no row.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class CTBLInfo
{
    public class ST_Animation
    {
        /// <summary>
        /// These empty-string initialisers matter only for an instance built outside the loader.
        /// Out arguments must be assigned by the callee, so loading overwrites every field.
        /// </summary>
        public string strIdle = string.Empty;          // idle
        public string strMove = string.Empty;          // move or walk
        public string strRun = string.Empty;           // run
        public string strAttack = string.Empty;        // attack
        public string strAttack1 = string.Empty;       // attack
        public string strDead = string.Empty;          // Dead
        public string strAEPath;             //after-effect path
        public string strAERes;              //after-effect res
        public string strAERun;              //after-effect animization name "Run"
    };

    private Dictionary<EM_CharType, ST_Animation> m_mAnimation = new Dictionary<EM_CharType, ST_Animation>();

    public void LoadAnimationByLoader(CTBLLoader loader, int nFileIndex = 0)
    {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++)
        {
            loader.GoToLineByIndex(nLine);
            string strType;
            loader.GetStringByName("Type", out strType);
            // Enum.Parse throws an ArgumentException when the text is neither an EM_CharType name
            // nor a number.
            EM_CharType emType = (EM_CharType)Enum.Parse(typeof(EM_CharType), strType);
            ST_Animation animation = new ST_Animation();
            loader.GetStringByName("Idle", out animation.strIdle);
            loader.GetStringByName("Move", out animation.strMove);
            loader.GetStringByName("Run", out animation.strRun);
            loader.GetStringByName("Attack", out animation.strAttack);
            loader.GetStringByName("Attack1", out animation.strAttack1);
            loader.GetStringByName("Dead", out animation.strDead);
            loader.GetStringByName("AEPath", out animation.strAEPath);
            loader.GetStringByName("AERes", out animation.strAERes);
            loader.GetStringByName("AEAnime_Run", out animation.strAERun);
            // A second row for the same character type makes Dictionary.Add throw.
            m_mAnimation.Add(emType, animation);
        }
    }

    public ST_Animation GetAnimationByType(EM_CharType type)
    {
        ST_Animation animation = null;
        if (m_mAnimation.TryGetValue(type, out animation))
            return animation;
        return null;
    }
}
