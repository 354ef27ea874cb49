/*
 * Stores stepped conversion tables loaded through the LoadingUtility task framework. Each
 * ExchangeInfo row has a type and five source-to-destination pairs read from columns Src0 to Src4
 * and Dst0 to Dst4. GetExchangeDst looks through every row of a type for an exact source match.
 * Failing that, it takes the largest source below the input and returns that pair's destination.
 */
using System;
using System.Collections.Generic;
using LoadingUtility;

public partial class CTBLInfo
{
    public enum EM_ExchangeType
    {
        EM_ExchangeType_Test = 0,
    }

    public class ExchangeInfo
    {

        public struct Src2Dst{
            public float exchgSrc;
            public float exchgDst;
        }

        public int Id;
        public EM_ExchangeType emType;
        /// <summary>
        /// Five fixed pairs. A pair left at 0 and 0 counts as unused, and GetExchangeDst skips it.
        /// </summary>
        public Src2Dst[] szExchg = new Src2Dst[5];
    }

    private Dictionary<int, ExchangeInfo> m_dicExchangeInfo = new Dictionary<int, ExchangeInfo>();

    /// <summary>
    /// Returns the exact match's destination when one exists. Otherwise it returns the destination
    /// of the largest source strictly below exchgSrc across all rows of this type, or 0 if there is
    /// none. Example with pairs (10, 1), (50, 6), (100, 15): input 100 gives 15, 70 gives 6 and 5
    /// gives 0.
    /// </summary>
    public float GetExchangeDst(EM_ExchangeType emType, float exchgSrc)
    {
        ExchangeInfo nearestInfo = null;
        int nNearestIndex = -1;
        foreach (ExchangeInfo exchgInfo in m_dicExchangeInfo.Values)
        {
            if (exchgInfo.emType != emType)
                continue;

            for (int i = 0; i < exchgInfo.szExchg.Length; ++i)
            {
                // Skips unused pairs so that zero-filled columns never take part in matching.
                if (exchgInfo.szExchg[i].exchgSrc == 0f && exchgInfo.szExchg[i].exchgDst == 0f)
                    continue;

                int nCompare = exchgInfo.szExchg[i].exchgSrc.CompareTo(exchgSrc);
                if (nCompare == 0)
                {
                    if (exchgInfo.szExchg[i].exchgSrc > 0f || exchgInfo.szExchg[i].exchgDst > 0f)
                        return exchgInfo.szExchg[i].exchgDst;
                }
                else if (nCompare < 0)
                {
                    if (nearestInfo != null)
                    {
                        // Keeps the candidate with the highest source so far, so the result is the
                        // step just below the input.
                        if (exchgInfo.szExchg[i].exchgSrc.CompareTo(nearestInfo.szExchg[nNearestIndex].exchgSrc) > 0)
                        {
                            nearestInfo = exchgInfo;
                            nNearestIndex = i;
                        }
                    }
                    else
                    {
                        nearestInfo = exchgInfo;
                        nNearestIndex = i;
                    }
                }
            }
        }

        if (nearestInfo != null && nNearestIndex != -1)
            return nearestInfo.szExchg[nNearestIndex].exchgDst;
        return 0f;
    }

    public class LD_LoadExchange : LoadingBase<CTBLLoader, string>
    {
        private CTBLInfo m_info;

        public LD_LoadExchange(CTBLLoader loader, string file, CTBLInfo info) : base(loader, file, false)
        {
            m_info = info;
        }

        protected override void AsyncLoading()
        {
            
        }

        protected override void SyncLoading()
        {
            m_loader.LoadFromFile(m_media);
        }

        protected override void OnLoaded(CTBLLoader loaderExchg)
        {
            for (int recordIndex = 0; recordIndex < loaderExchg.GetLineCount(); ++recordIndex)
            {
                loaderExchg.GoToLineByIndex(recordIndex);

                ExchangeInfo exchgInfo = new ExchangeInfo();

                //this is the ID in total table
                loaderExchg.GetIntByName("Id", out exchgInfo.Id);

                int type;
                //this is the ID in exchange table
                loaderExchg.GetIntByName("Type", out type);
                exchgInfo.emType = (EM_ExchangeType)type;

                for(int i = 0; i < exchgInfo.szExchg.Length; ++i)
                {
                    // Pair i reads columns Src{i} and Dst{i}, numbered from 0.
                    string exchgSrcKey = string.Format("Src{0}", i);
                    string exchgDstKey = string.Format("Dst{0}", i);

                    loaderExchg.GetFloatByName(exchgSrcKey, out exchgInfo.szExchg[i].exchgSrc);
                    loaderExchg.GetFloatByName(exchgDstKey, out exchgInfo.szExchg[i].exchgDst);
                }

                // Keyed by Id; a repeated Id makes Add throw.
                m_info.m_dicExchangeInfo.Add(exchgInfo.Id, exchgInfo);
            }

            m_info.m_bInited[(int)emFileUse.emExchange] = true;
        }

        public static void LoadExchange(CTBLInfo info)
        {
            CTBLLoader loader = new CTBLLoader();
            LD_LoadExchange ld_exchg = new LD_LoadExchange(loader, "Config/tbl/Exchange", info);
            LoadingMgr<CTBLLoader, string> ldMgr = new LoadingMgr<CTBLLoader, string>();
            ldMgr.AddTask(ld_exchg);
            ldMgr.Load();
        }
    }
}
