using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

// Tables are read by CTBLLoader: tab-separated, row 0 the column names, "//" rows and blank rows
// skipped. These go through the game's readers of three tables.
[Collection("Engine")]
public class TableLoaderTests
{
    static string TempFile(string strText, Encoding encoding)
    {
        string strPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        File.WriteAllText(strPath, strText, encoding);
        return strPath;
    }

    // StartUp writes ServerListCfg.txt this way (UTF-16LE, a "//" description row, a blank line);
    // server 0 must be its one data row.
    [Fact]
    public void ServerListCfgGivesOnlyItsDataRow()
    {
        EngineHost.DataFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(XTAppPath.ConfigPath);
        StreamWriter sw = new StreamWriter(XTAppPath.ConfigPath + "ServerListCfg.txt", false, Encoding.Unicode);
        sw.WriteLine("Id\tIp\tPort\tDes");
        sw.WriteLine("//\t\t\t显示描述");
        sw.WriteLine("1\t127.0.0.1\t2121\tftp_server");
        sw.WriteLine(string.Empty);
        sw.Close();

        CTBLInfo.Destroy();
        CTBLInfo.Inst.LoadServerInfoByLoader("ServerListCfg.txt");

        Assert.Equal(1, CTBLInfo.Inst.GetServerInfoCount());
        Assert.Equal("127.0.0.1", CTBLInfo.Inst.GetServerInfo(0).ip);
        Assert.Equal(2121, CTBLInfo.Inst.GetServerInfo(0).port);
    }

    // A column the table lacks reads as 0; an empty cell, or one cut off the end of its row,
    // reads as 0 or "" (callers take .Length of strings).
    [Fact]
    public void MissingColumnAndEmptyCellReadAsZeroAndEmpty()
    {
        CTBLLoader loader = new CTBLLoader();
        loader.LoadFromFileEx(TempFile("Id\tInt\tString\n7\t\tabc\n8\t5\n", new UTF8Encoding(false)));
        GlobalParam.Destroy();
        GlobalParam.Instance.Load(loader);

        Assert.Equal(0, GlobalParam.Instance.GetInt(7));
        Assert.Equal("abc", GlobalParam.Instance.GetString(7));
        Assert.Equal(5, GlobalParam.Instance.GetInt(8));
        Assert.Equal("", GlobalParam.Instance.GetString(8));
        Assert.Equal(0f, GlobalParam.Instance.GetFloat(8));
        GlobalParam.Destroy();
    }

    // Item rows are found by the id in their first column, whatever their order; an unknown id
    // selects no row, so nothing of the row read before leaks into the result.
    [Fact]
    public void ItemRowIsFoundByItsId()
    {
        CTBLLoader loader = new CTBLLoader();
        loader.LoadFromFileEx(TempFile("ID\tAdditionItem\tAdditionItemNum\n//\tcomment\n30\t301\t3\n10\t101\t1\n", new UTF8Encoding(false)));

        CTBLInfo.ST_BagObjInfo info = new CTBLInfo.ST_BagItemInfo();
        CTBLInfo.Inst.LoadItemInfo(10, ref info, ref loader);
        Assert.Equal(101, ((CTBLInfo.ST_BagItemInfo)info).m_nAdditionItem);
        Assert.Equal(1, ((CTBLInfo.ST_BagItemInfo)info).m_nAdditionItemNum);

        CTBLInfo.Inst.LoadItemInfo(20, ref info, ref loader);
        Assert.Equal(0, ((CTBLInfo.ST_BagItemInfo)info).m_nAdditionItem);
    }
}
