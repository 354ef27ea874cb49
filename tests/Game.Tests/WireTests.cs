using System.Text;
using Xunit;

public class WireTests
{
    // Every message to the server is LZO-packed, then each byte is mapped b -> 254-b (ITMsgProc.SendTMsg);
    // the reader maps it back and unpacks (ITMsgProc.ProcRead / ProcMsg).
    [Fact]
    public void PackedMessageComesBackUnchanged()
    {
        byte[] raw = Encoding.Unicode.GetBytes("MsgLogin szName=player01 szPWD=secret MsgLogin szName=player01 " + new string('x', 200));
        byte[] comp = new byte[raw.Length + raw.Length / 16 + 64 + 3];
        int nLen = CTEncrypt.Instance.lzo_compress(ref raw, raw.Length, ref comp);
        Assert.True(nLen < raw.Length);

        byte[] wire = new byte[nLen + 9];
        System.Array.Copy(comp, 0, wire, 9, nLen);
        CTEncrypt.Instance.Code_ShiftByte(ref wire, wire.Length);
        Assert.Equal((byte)(254 - comp[0]), wire[9]);

        CTEncrypt.Instance.Decode_ShiftByte(ref wire, 0, wire.Length);
        byte[] back = new byte[raw.Length];
        CTEncrypt.Instance.lzo_decompress(ref wire, 9, ref back);
        Assert.Equal(raw, back);
    }
}
