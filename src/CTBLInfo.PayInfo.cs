/*
 * Loads payment entries keyed by Id through the LoadingUtility framework. LoadPayInfo queues one
 * LD_PayInfo task on a LoadingMgr. SyncLoading reads the file, and OnLoaded fills a PayInfo per
 * row with a description, an amount and three extra strings. GetPayInfo returns null for an
 * unknown id.
 */
using System.Collections.Generic;
using LoadingUtility;

public partial class CTBLInfo
{
    public class PayInfo
    {
        public int Id;
        public string desc;
        public float fCurrency;

        /// <summary>
        /// Three slots read from columns Addi_0 to Addi_2. Each slot is passed as an out argument,
        /// so loading replaces all three "NULL" defaults.
        /// </summary>
        public string[] szAddi = { "NULL", "NULL", "NULL" };
    }

    private Dictionary<int, PayInfo> m_dicPayInfo = new Dictionary<int, PayInfo>();

    public PayInfo GetPayInfo(int id)
    {
        PayInfo payInfo = null;
        m_dicPayInfo.TryGetValue(id, out payInfo);
        return payInfo;
    }

    public class LD_PayInfo : LoadingBase<CTBLLoader, string>
    {
        private CTBLInfo m_info;

        public LD_PayInfo(CTBLLoader loader, string file, CTBLInfo info)
            : base(loader, file, false)
        {
            m_info = info;
        }

        /// <summary>
        /// Empty; this task does its file reading in SyncLoading.
        /// </summary>
        protected override void AsyncLoading()
        {

        }

        protected override void SyncLoading()
        {
            m_loader.LoadFromFile(m_media);
        }

        protected override void OnLoaded(CTBLLoader loader)
        {
            for (int recordIndex = 0; recordIndex < loader.GetLineCount(); ++recordIndex)
            {
                loader.GoToLineByIndex(recordIndex);

                PayInfo payInfo = new PayInfo();

                loader.GetIntByName("Id", out payInfo.Id);

                loader.GetStringByName("Desc", out payInfo.desc);

                loader.GetFloatByName("Currency", out payInfo.fCurrency);

                for (int i = 0; i < payInfo.szAddi.Length; ++i)
                {
                    // Slot i reads column Addi_{i}, numbered from 0.
                    string aAddiKey = string.Format("Addi_{0}", i);
                    loader.GetStringByName(aAddiKey, out payInfo.szAddi[i]);
                }

                // Add throws on a repeated Id.
                m_info.m_dicPayInfo.Add(payInfo.Id, payInfo);
            }
            // Set through m_info because the task fills the CTBLInfo that was passed to it.
            m_info.m_bInited[(int)emFileUse.emPayInfo] = true;
        }

        public static void LoadPayInfo(CTBLInfo info)
        {
            CTBLLoader loader = new CTBLLoader();
            LD_PayInfo ld_payinfo = new LD_PayInfo(loader, "Config/tbl/PayInfo", info);
            LoadingMgr<CTBLLoader, string> ldMgrwxInfo = new LoadingMgr<CTBLLoader, string>();
            ldMgrwxInfo.AddTask(ld_payinfo);
            ldMgrwxInfo.Load();
        }
    }
}
