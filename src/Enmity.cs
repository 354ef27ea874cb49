/*
 * Keeps per-role hatred values. Each Enmity holds one role's value, never below 0, with
 * int.MaxValue as a locked maximum; EnmityList holds at most one Enmity per role, changes or
 * removes entries by role and sorts them by value.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class Enmity
{
    public CRole Role { get; set; }
    private int m_enmity = 0;

    public Enmity(CRole role, int enmity, bool isMax)
    {
        Role = role;
        if (isMax)
        {
            SetMaxEnmity();
        }
        else
        {
            SetEnmity(enmity);
        }
    }

    public void AddEnmity(int enmity)
    {
        if (IsValid(enmity))
        {
            // At the maximum the sum is refused: AddEnmity(-10) builds int.MaxValue - 10, a
            // positive value IsValid rejects, so the value stays at the maximum.
            SetEnmity(GetEnmity() + enmity);
        }
    }

    public void SetEnmity(int enmity)
    {
        if (IsValid(enmity))
        {
            m_enmity = enmity;
            // Negative input becomes 0: SetEnmity(-5) stores 0. At the maximum only 0 or a
            // negative value gets through, which resets it to 0.
            m_enmity = Math.Max(0, m_enmity);
        }
    }

    public int GetEnmity()
    {
        return m_enmity;
    }

    public void SetMaxEnmity()
    {
        SetEnmity(int.MaxValue);
    }

    public bool IsMaxEnmity()
    {
        return GetEnmity() == int.MaxValue;
    }

    bool IsValid(int enmity)
    {
        if (enmity == int.MinValue)
        {
            return false;
        }
        if (IsMaxEnmity() && enmity > 0)
        {
            return false;
        }
        return true;
    }
}

public class EnmityList : IEnumerable
{
    List<Enmity> m_lstEnmity = new List<Enmity>();

    public EnmityList()
    {

    }

    public Enmity GetEnmity(CRole role)
    {
        foreach (Enmity elt in m_lstEnmity)
        {
            if (elt.Role == role)
            {
                return elt;
            }
        }
        return null;
    }

    public IEnumerator GetEnumerator()
    {
        for (int i = 0; i < m_lstEnmity.Count; i++)
        {
            yield return m_lstEnmity[i];
        }
    }

    /// <summary>
    /// An existing entry for the role is kept unchanged; duplicates are ignored.
    /// </summary>
    public void CreateEnmity(CRole role, int enmity, bool isMax = false)
    {
        Enmity e = GetEnmity(role);
        if (e == null)
        {
            e = new Enmity(role, enmity, isMax);
            m_lstEnmity.Add(e);
        }
    }

    /// <summary>
    /// A null role clears the whole list.
    /// </summary>
    public void RemoveEnmity(CRole role = null)
    {
        if (role == null)
        {
            m_lstEnmity.Clear();
        }
        else
        {
            Enmity e = GetEnmity(role);
            if (e != null)
            {
                m_lstEnmity.Remove(e);
            }
        }
    }

    public void AddEnmity(CRole role, int enmity)
    {
        Enmity e = GetEnmity(role);
        if (e != null)
        {
            e.AddEnmity(enmity);
        }
    }

    public void SetEnmity(CRole role, int enmity, bool isMax = false)
    {
        Enmity e = GetEnmity(role);
        if (e != null)
        {
            if (isMax)
            {
                e.SetMaxEnmity();
            }
            else
            {
                e.SetEnmity(enmity);
            }
        }
    }

    public int GetEnmitySize()
    {
        return m_lstEnmity.Count;
    }

    /// <summary>
    /// Descending by default, so the highest enmity comes first.
    /// </summary>
    public void SortEnmity(bool sortWithDesc = true)
    {
        if (sortWithDesc)
        {
            m_lstEnmity.Sort(EnmityCmp_DESC);
        }
        else
        {
            m_lstEnmity.Sort(EnmityCmp_ASC);
        }
    }

    //智能仇恨由小到大排序
    int EnmityCmp_ASC(Enmity lhs, Enmity rhs)
    {
        return (lhs.GetEnmity().CompareTo(rhs.GetEnmity()));
    }

    //智能仇恨由大到小排序
    int EnmityCmp_DESC(Enmity lhs, Enmity rhs)
    {
        return (rhs.GetEnmity().CompareTo(lhs.GetEnmity()));
    }

    public void CopyList(out List<Enmity> lst)
    {
        // The new list holds the same Enmity objects, so changing an entry through it changes this
        // list's entry, while adding or removing does not.
        lst = new List<Enmity>(m_lstEnmity.ToArray());
    }
}
