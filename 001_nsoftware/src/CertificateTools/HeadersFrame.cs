/*
 * Wraps a frame of type 1 holding an encoded field section; the field section codec in
 * Http3Connection produces and consumes these bytes, and this class carries them without
 * interpreting them.
 */
using System.Text;
using Asn1Support;

namespace CertificateTools {
internal class HeadersFrame : Http3Frame
{
    public HeadersFrame()
    {
        frameType = 1L;
    }

    public byte[] GetEncodedFieldSection()
    {
        return payload;
    }

    public void SetEncodedFieldSection(byte[] data)
    {
        SetEncodedPayload(data);
    }

    public override string ToString()
    {
        StringBuilder text = new StringBuilder();
        text.Append("[Http3.Headers] Length(" + payload.Length.ToString() + "), EncodedFieldSection(" + StringUtil.ToHex(payload) + ")");
        return text.ToString();
    }
}
}
