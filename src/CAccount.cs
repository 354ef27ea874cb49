/// <summary>
/// Lazily created shared holder for an account ID and reconnect flag; Destroy clears it so the next
/// access makes a new one.
/// </summary>
class CAccount
{
    private static CAccount m_Instance;

    public int m_AccountID;
	
	public bool m_bReConn;

    private CAccount()
    {
    }

	public static CAccount Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = new CAccount();
			}
			return m_Instance;
		}
	}

	public static void Destroy()
	{
		m_Instance = null;
	}
}
