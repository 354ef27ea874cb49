/*
 * Loads currency exchange rates through the LoadingUtility task framework and keys them by
 * platform. LoadCurrencyExchangeRate builds one LD_CurrencyExchangeRate task over a new
 * CTBLLoader, adds it to a LoadingMgr and calls Load. The task's SyncLoading reads the file, and
 * OnLoaded turns each row into a CurrencyExchangeRate stored in the owning CTBLInfo.
 * GetCurrencyExchangeRate then returns the rate for a platform, or null.
 */
using System.Collections.Generic;
using LoadingUtility;

public partial class CTBLInfo
{
    public enum emCurrencyType
    {
        RMB = 0,
        USD,
    }

    public class CurrencyExchangeRate
    {
        public int Id;
        public int platform;
        public emCurrencyType emCurrrencyType;
        public float fRate;
    }

    /// <summary>
    /// Keyed by the Platform column, not by Id.
    /// </summary>
    private Dictionary<int, CurrencyExchangeRate> m_dicCurrencyExchangeRateInfo = new Dictionary<int, CurrencyExchangeRate>();

    /// <summary>
    /// The argument is a platform value, which is the key OnLoaded uses.
    /// </summary>
    public CurrencyExchangeRate GetCurrencyExchangeRate(int platform)
    {
        CurrencyExchangeRate rate = null;
        m_dicCurrencyExchangeRateInfo.TryGetValue(platform, out rate);
        return rate;
    }

    public class LD_CurrencyExchangeRate : LoadingBase<CTBLLoader, string>
    {
        private CTBLInfo m_info;

        public LD_CurrencyExchangeRate(CTBLLoader loader, string file, CTBLInfo info)
            : base(loader, file, false)
        {
            m_info = info;
        }

        /// <summary>
        /// Empty; this task reads its file in SyncLoading.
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

                CurrencyExchangeRate exchangeRateInfo = new CurrencyExchangeRate();

                loader.GetIntByName("Id", out exchangeRateInfo.Id);

                loader.GetIntByName("Platform", out exchangeRateInfo.platform);

                string inname;
                loader.GetStringByName("CurrencyType", out inname);
                // The CurrencyType text becomes an emCurrencyType, whose members are RMB (0) and
                // USD (1).
                exchangeRateInfo.emCurrrencyType = (emCurrencyType)StrToEnum<emCurrencyType>.Parse(inname);

                loader.GetFloatByName("Rate", out exchangeRateInfo.fRate);
                // Each platform may appear once. A repeated platform fails this check before Add
                // is reached.
                CTCheck.CHECK(!m_info.m_dicCurrencyExchangeRateInfo.ContainsKey(exchangeRateInfo.platform));
                m_info.m_dicCurrencyExchangeRateInfo.Add(exchangeRateInfo.platform, exchangeRateInfo);
            }

            // Sets the flag through m_info because this nested task fills fields of the CTBLInfo
            // that was passed to it.
            m_info.m_bInited[(int)emFileUse.emCurrencyExchangeRate] = true;
        }

        public static void LoadCurrencyExchangeRate(CTBLInfo info)
        {
            CTBLLoader loader = new CTBLLoader();
            LD_CurrencyExchangeRate cl_cer =
                new LD_CurrencyExchangeRate(loader, "Config/tbl/CurrencyExchangeRate", info);
            LoadingMgr<CTBLLoader,
                string> ldMgrExchgRate = new LoadingMgr<CTBLLoader, string>();
            ldMgrExchgRate.AddTask(cl_cer);
            ldMgrExchgRate.Load();
        }
    }
}
