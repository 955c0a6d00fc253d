/*
 * Wraps a frame of type 0 whose payload is raw body bytes; because there is no EncodePayload
 * override, the bytes given to SetData are written unchanged.
 */
using System.Text;
using Asn1Support;

namespace CertificateTools {
internal class DataFrame : Http3Frame
{
    public DataFrame()
    {
        frameType = 0L;
    }

    public byte[] GetData()
    {
        return payload;
    }

    public void SetData(byte[] data)
    {
        SetEncodedPayload(data);
    }

    public override string ToString()
    {
        StringBuilder text = new StringBuilder();
        text.Append("[Http3.Data] Length(" + payload.Length.ToString() + "), Payload(" + StringUtil.ToHex(payload) + ")");
        return text.ToString();
    }
}
}
